/*
 * Runs the tutorial step in which a vehicle manufacturer must be finished and powered, a
 * controllable unit must exist, and one of those units must sit idle. The advisor calls
 * TutorialStartState to write the texts and light the build highlights. The three objective checks
 * then report progress, and TutorialExecuteStep decides whether to stay here or hand over to the
 * extract-genetic-sample step. Objective 1 and objective 2 each store a fresh list on the advisor,
 * and objective 3 reads the unit list that objective 2 stored.
 */
using UnityEngine;
using System.Linq;
using TMPro;

/***
 * Players will learn about the genetic extractors, which takes genetic samples from nearby creatures.
 * 
 * Players will also spawn a hunting drone, to attack an unextracted creuture,  allowing a genetic sample to be obtained
 * 
 * 
 * **/

public class TutorialCaptureGeneticSampleStep : ITutorialExecuteState
{
    /// <summary>
    /// Returns the state to run next, which is this step's own advisor field until
    /// continueToNextStep is set. The completion prompt is raised on every call where
    /// CheckAllObjectivesComplete returns true.
    /// </summary>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorCaptureGeneticsSamplesCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialExtractGeneticSampleStep;
        }
        //Continue with current step
        return advisorController.tutorialCaptureGeneticSampleStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Only the first listed manufacturer's stage is checked, together with the advisor's
        // overall power check. With an empty list the inner test is skipped and the method returns
        // false.
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.VehicleManufacturing);
        if (advisorController.listOfObjectiveBuildingModules.Count > 0)
        {
            if (advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && advisorController.CheckIfBuildingsArePowered())
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                // Start passed advisorController.active to these toggles and completion passes its
                // negation. So with active true, the category 2, manufacturer and
                // generator-connection highlights go on at start and off here.
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(2, !advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.VehicleManufacturing, !advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(!advisorController.active);
                return true;
            }
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // The unit list is kept on the advisor because objective 3 walks the same list. This
        // objective counts as done as soon as the list, filtered with SubmarineType.NULL, has at
        // least one entry.
        advisorController.listOfObjectiveControllableUnits = advisorController.GetListOfObjectiveControllableUnits(SubmarineType.NULL);
        if (advisorController.listOfObjectiveControllableUnits.Count > 0)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            // Hides the hunting-drone highlight with the negated flag; nothing in this step turns
            // it on.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleSpawnHuntingDroneHighlight(!advisorController.active);
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        // Uses the list stored by objective 2 without refreshing it. It completes when any unit in
        // that list has the manager's idle state object as its CurrentState; an empty list returns
        // false.
        for(int i=0; i<advisorController.listOfObjectiveControllableUnits.Count; i++)
        {
            if(advisorController.listOfObjectiveControllableUnits[i].CurrentState == SceneReferenceController.SR.controllableUnitManager.controllableUnitIdleState)
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
                return true;
            }
        }
        return false;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {
        
    }

    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorCaptureGeneticsSamplesDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorCaptureGeneticsSamplesEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorCaptureGeneticsSamplesEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorCaptureGeneticsSamplesEvent3Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(2, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.VehicleManufacturing, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(advisorController.active);
    }
}
