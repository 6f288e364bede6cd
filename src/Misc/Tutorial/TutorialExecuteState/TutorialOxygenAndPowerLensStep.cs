using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step that walks through the oxygen, power and resource lenses in that order. Each objective
/// switches its own highlight and lights the next lens's highlight.
/// </summary>
public class TutorialOxygenAndPowerLensStep : ITutorialExecuteState
{
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorToggleOxygenLensCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            // Leaving this step leads to placing a farm.
            return advisorController.tutorialPlaceFarmStep;
        }
        return advisorController.tutorialOxygenAndPowerLensStep;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Reads the lens flag directly, so this check returns false again once the oxygen lens is
        // switched off.
        if (advisorController.lensController.o2LensActive)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            // Switches the oxygen lens highlight from TutorialStartState with the opposite of
            // active. It then lights the power lens highlight for objective 2.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleOxygenLensHighlight(!advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerLensHighlight(advisorController.active);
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
        // Passes on powerLensActive alone, whether or not objective 1 has passed.
        if (advisorController.lensController.powerLensActive)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            // Switches the power lens highlight lit by objective 1 and lights the resource lens
            // highlight for objective 3.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerLensHighlight(!advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleResourceLensHighlight(advisorController.active);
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
        if (advisorController.lensController.resourceLensActive)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
            // Last link in the chain: it only switches its own highlight and lights nothing new.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleResourceLensHighlight(!advisorController.active);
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorToggleOxygenLensDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorToggleOxygenLensEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorTogglePowerLensEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorToggleResourceLensEvent1Text");
        // Only the first lens highlight is lit here. The others are lit one by one as objectives
        // pass.
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleOxygenLensHighlight(advisorController.active);
    }
}
