/*
 * Runs the tutorial step in which the player builds a powered sonar tower and then has it ping an
 * area, before moving on to the light-placing step. Objective 1 fetches the sonar towers into the
 * advisor's building list, and objective 2 walks that same stored list, so objective 2 depends on
 * objective 1 having filled it. Highlights pass from the build menu to the sonar scan control when
 * objective 1 completes, and are cleared when objective 2 completes.
 */
using UnityEngine;

/***
 * Players need to build a extended ramge communication device called a sonar tower to explore the map.
 * 
 * It periodically reveaks a cone of tubes in the direction it faces
 * -Drones will reveal adjacent locations when they are powered by the extended range of the sonar tower
 * 
 * 
 * **/

public class TutorialPlaceAndActivateSonarTower : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorSonarTowerScanTerrainCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialPlaceLightStep;
        }
        //Continue with current step
        return advisorController.tutorialPlaceAndActivateSonarTower;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.SonarTower);
        if (advisorController.listOfObjectiveBuildingModules.Count > 0)
        {
            // Only the first tower in the list is checked for finished construction, together with
            // the advisor's power check. An empty list returns false without indexing.
            if (advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && advisorController.CheckIfBuildingsArePowered())
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, !advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.SonarTower, !advisorController.active);
                // The scan highlight is turned on here with the plain flag, while the build
                // highlights are turned off with its negation. This moves the player's attention
                // from building to scanning.
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleSonarScanHighlight(advisorController.active);
                return true;
            }
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // Completes when any tower in the stored list reports pingedArea. The chain
        // sonarModule.sonarTowerManager is dereferenced for each entry.
        for (int i = 0; i < advisorController.listOfObjectiveBuildingModules.Count; i++)
        {
            if (advisorController.listOfObjectiveBuildingModules[i].sonarModule.sonarTowerManager.pingedArea)
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleSonarScanHighlight(!advisorController.active);
                return true;
            }
        }
        return false;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        return true;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {
        
    }

    /// <summary>
    /// Both objective texts are set up front. Objective 3 is left without text, and its check
    /// always returns true.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorBuildSonarTowerDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorBuildSonarTowerEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorSonarTowerScanTerrainEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.SonarTower, advisorController.active);
    }
}
