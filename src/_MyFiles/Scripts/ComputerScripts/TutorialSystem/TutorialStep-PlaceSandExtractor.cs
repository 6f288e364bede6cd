/*
 * Runs the tutorial step in which a drill extractor is built on the highlighted sand patch, then
 * powered and given oxygen and crew, before moving to the tutorial end step. It shows the sand
 * patch marker on entry and hides it when objective 1 completes.
 */
using UnityEngine;

/***
 * Places a DrillExtractor on a resource to mine constant Sand
 * 
 * **/

public class TutorialPlaceSandExtractorStep : ITutorialExecuteState
{
    /// <summary>
    /// While waiting it returns this instance rather than an advisor field, keeping the current
    /// object as the active state.
    /// </summary>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceSandExtractorCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialEndStep;
        }
        //Continue with current step
        return this;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.DrillExtractor);
        if (advisorController.listOfObjectiveBuildingModules.Count > 0)
        {
            // Looks at the first listed drill extractor only, with no power requirement; an empty
            // list returns false.
            if (advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                // Hides the sand marker shown in TutorialStartState.
                advisorController.sandExtractorPatchHighlighticon.SetActive(false);
                return true;
            }
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        if (advisorController.CheckIfBuildingsArePowered())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        // Oxygen and crew must both hold; the crew check is skipped when oxygen fails.
        if (advisorController.CheckIfBuildingsHaveOxygenSupply() && advisorController.CheckIfCrewAssignedToBuilding())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
            return true;
        }
        return false;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {

    }

    /// <summary>
    /// Sets all three objective texts and shows the marker, with no menu highlights for this step.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceSandExtractorDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceSandExtractorEvent1");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceSandExtractorEvent2");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorPlaceSandExtractorEvent3");
        //Show Highlighted area to place buildings
        advisorController.sandExtractorPatchHighlighticon.SetActive(true);
    }
}
