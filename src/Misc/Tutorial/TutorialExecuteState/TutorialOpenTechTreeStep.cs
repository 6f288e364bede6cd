using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step that waits for the tech tree canvas to be shown, then moves to the research task step.
/// </summary>
public class TutorialOpenTechTreeStep : ITutorialExecuteState
{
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
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // activeSelf reads only the GameObject's own active flag. The canvas counts as open even
        // while a parent object is inactive.
        if (SceneReferenceController.SR.menuController.menuControllerTechTree.techTreeCanvas.activeSelf)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            // The prompt uses the same key as the description set in TutorialStartState.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorTechTreeOpenTechTreeDescription");
        }
        if (advisorController.continueToNextStep)
        {
            // Leaving this step leads to the research task step.
            return advisorController.tutorialResearchTaskStep;
        }
        return advisorController.tutorialOpenTechTreeStep;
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorTechTreeOpenTechTreeDescription");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorTechTreeOpenTechTreeObjective1");
    }
}
