/*
 * Runs the tutorial step in which an incandescent light is built farther than 25 units from the
 * central hub and then powered, before moving on to the steel mining step. Objective 1 recomputes
 * the advisor's isLightPlacedOnEdgeOfLitArea flag on every call from the current list of lights.
 */
using UnityEngine;

/***
 * Teaches the player about building lights on the edge of the explored (sonar bubble + power source) area
 * 
 * Lights deactivate when there is no power.
 * 
 * **/

public class TutorialPlaceLightStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceLightCompleteDescriptionText");
        }
        // Hands over to the steel mining step once continueToNextStep is set.
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialMineSteelStep;
        }
        //Continue with current step
        return advisorController.tutorialPlaceLightStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.IncandescentLight);
        //Check if its placed at the edge of the base (25 is the base radius)
        advisorController.isLightPlacedOnEdgeOfLitArea = false;
        // Sets the flag if any light is beyond 25 units. For example, lights at 12 and 30 units
        // set it true, while lights at 12 and 20 leave it false.
        for (int i = 0; i < advisorController.listOfObjectiveBuildingModules.Count; i++)
        {
            if (Vector3.Distance(advisorController.listOfObjectiveBuildingModules[i].transform.position, advisorController.buildingManager.centralHubModule.transform.position) > 25f)
            {
                advisorController.isLightPlacedOnEdgeOfLitArea = true;
            }
        }

        // The flag is tested first, so an empty list never reaches index 0. The construction test
        // looks only at the first listed light, which need not be the one beyond 25 units.
        if (advisorController.isLightPlacedOnEdgeOfLitArea && advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            // Clears the build-menu highlights that TutorialStartState turned on with the
            // unnegated flag.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, !advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.IncandescentLight, !advisorController.active);
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // Uses the advisor's general power check rather than looking at the lights themselves.
        if (advisorController.CheckIfBuildingsArePowered())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            return true;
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

    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceLightDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceLightEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceLightEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.IncandescentLight, advisorController.active);
    }
}
