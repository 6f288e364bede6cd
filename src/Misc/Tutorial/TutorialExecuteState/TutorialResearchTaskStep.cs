using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step that sets the research task text and one objective, then moves to tutorialResearchEndStep.
/// </summary>
public class TutorialResearchTaskStep : ITutorialExecuteState
{
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        // The prompt is requested on every call while the objectives count as complete. The state
        // only changes once continueToNextStep is set.
        if (advisorController.CheckAllObjectivesComplete())
        {
            // The prompt uses the same key as the description set in TutorialStartState.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorTechTreeStartResearchTaskDescription");
        }
        if (advisorController.continueToNextStep)
        {
            // Leaving this step leads to the research end step.
            return advisorController.tutorialResearchEndStep;
        }
        return advisorController.tutorialResearchTaskStep;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        return true;
    }
    /// <summary>
    /// Check the Second Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        //unused
        return true;
    }
    /// <summary>
    /// Check the Third Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        //unused
        return true;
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorTechTreeStartResearchTaskDescription");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorTechTreeStartResearchTaskObjective1");
    }
}
