using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step that waits for a tunnel connection, then moves to assigning crew to the power generator.
/// </summary>
public class TutorialConnectTunnelToPowerGeneratorStep : ITutorialExecuteState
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
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorTunnelToCoalPowerGenCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            // Leaving this step leads to assigning crew to the power generator.
            return advisorController.tutorialAssignCrewToPowerGeneratorStep;
        }
        return advisorController.tutorialConnectTunnelToPowerGeneratorStep;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // The tunnel connection is the only condition this step checks. The branch runs on every
        // call while it holds.
        if (advisorController.CheckForSuccesfulTunnelConnection())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            // Passes the opposite of active, switching the tunnel highlight turned on with active
            // in TutorialStartState.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(!advisorController.active);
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorTunnelToCoalPowerGenDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorTunnelToCoalPowerGenEvent1Text");
        // This is the only highlight this step owns. Objective 1 switches it back.
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(advisorController.active);
    }
}
