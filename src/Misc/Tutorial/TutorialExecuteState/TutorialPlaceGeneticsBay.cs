/*
 * Runs the tutorial step in which the player places a cloning lab, powers it, links it by tunnel
 * and assigns crew to it. TutorialStartState fills the advisor panel with the description and
 * three objectives and lights the first hints. Each objective check, once met, marks its objective
 * done, clears its own hints and lights the hint for the next objective. TutorialExecuteStep
 * returns this step until the controller's continueToNextStep flag is set, then returns
 * tutorialCaptureGeneticSampleStep.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPlaceGeneticsBayStep : ITutorialExecuteState
{
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        // When the controller reports every objective done, the advisor shows the completion text
        // and asks the player to continue, but the step does not change here.
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceGeneticsBayCompleteDescriptionText");
        }
        // Only the continueToNextStep flag moves the tutorial forward. While it is false the same
        // step object comes back, so the caller keeps running this step.
        if (advisorController.continueToNextStep)
        {
            return advisorController.tutorialCaptureGeneticSampleStep;
        }
        return advisorController.tutorialPlaceGeneticsBayStep;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Refills the shared listOfObjectiveBuildingModules field with cloning labs on every
        // check, replacing whatever an earlier check stored there.
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.CloningLab);
        // Count is tested first so index 0 is never read from an empty list. Only the first
        // cloning lab is judged: with two labs, where the first is still under construction and
        // the second is finished, the objective stays unmet. The lab must also be powered before
        // it counts.
        if (advisorController.listOfObjectiveBuildingModules.Count > 0 && advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && advisorController.CheckIfBuildingsArePowered())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            // The negated active flag clears the placement and power hints lit at start, and the
            // plain flag then lights the tunnel hint for objective 2.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(3, !advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.CloningLab, !advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(!advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(advisorController.active);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Check the Second Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // Once a tunnel connection is made, the tunnel hint is cleared and the add-crew button
        // hint is lit, which hands the player on to objective 3.
        if (advisorController.CheckForSuccesfulTunnelConnection())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(!advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleAddCrewButtonHighlight(advisorController.active);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Check the Third Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        // Last objective: once crew is assigned, the add-crew hint is cleared and no further hint
        // is lit.
        if (advisorController.CheckIfCrewAssignedToBuilding())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleAddCrewButtonHighlight(!advisorController.active);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Exit the state of this tutorial step
    /// </summary>
    /// <param name="advisorController"></param>
    public void TutorialExitState(AdvisorController advisorController)
    {
        // Unused: This step has no exit functionality.
    }
    /// <summary>
    /// Start the state of this tutorial step
    /// </summary>
    /// <param name="advisorController"></param>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceGeneticsBayDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceGeneticsBayEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceGeneticsBayEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorPlaceGeneticsBayEvent3Text");
        // Lights the hints for objective 1: building category 3, the cloning lab entry and the
        // power generator connections. Objective 1 clears all three once it is met.
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(3, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.CloningLab, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(advisorController.active);
    }
}
