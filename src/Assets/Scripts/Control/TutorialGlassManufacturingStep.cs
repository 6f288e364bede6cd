/*
 * Tutorial step for building a blast furnace. Objective 1 waits for a fully built, powered
 * furnace, objective 2 for oxygen and crew, and objective 3 for production; then the completion
 * prompt appears and continuing leads to the end step. Objective 1 runs first each tick and fills
 * the advisor's shared list of furnace modules, which the other objectives and the advisor's
 * checks read.
 */
using UnityEngine;

/// <summary>
/// Tutorial state object, for info on what all of these functions do, check the bottom
/// of the TutorialResearchTaskStep
/// </summary>
public class TutorialGlassManufacturingStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete() == true)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceBlastFurnaceCompleteDescriptionText");
        }

        if (advisorController.continueToNextStep == true)
        {
            return advisorController.tutorialEndStep;
        }
        // Returning itself keeps this step current.
        return this;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Refreshed every tick until this objective latches; after that the list keeps the last
        // furnaces found.
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.BlastFurnace);

        // Only the first furnace in the list must be fully built, while the power check accepts
        // any listed furnace.
        if (advisorController.listOfObjectiveBuildingModules.Count > 0 && advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            if (advisorController.CheckIfBuildingsArePowered() == true)
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                return true;
            }
        }

        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // Oxygen and crew may come from different furnaces, since each check passes on any listed
        // module; both are false while the list is empty.
        if (advisorController.CheckIfBuildingsHaveOxygenSupply() == true && advisorController.CheckIfCrewAssignedToBuilding() == true)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        // Waits for objective 1 so the list is known to hold a built furnace before checking
        // production.
        if (advisorController.objective1Complete == true )
        {
            for (int i = 0; i < advisorController.listOfObjectiveBuildingModules.Count; i++)
            {
                if (advisorController.listOfObjectiveBuildingModules[i].productionModule.isProducing == true)
                {
                    SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
                    return true;
                }
            }
        }
        return false;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {
        
    }

    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceBlastFurnaceDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceBlastFurnaceEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceBlastFurnaceEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorPlaceBlastFurnaceEvent3Text");
    }
}
