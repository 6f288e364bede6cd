using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Three-part step in the cloning lab: open its full-screen panel, create a genetic sequence, then
/// start creating clones. It leads to introductionToGeneticsEndStep.
/// </summary>
public class TutorialCreateGeneticSequenceStep : ITutorialExecuteState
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
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorCreateGeneticallyModifiedCrewCompleteText");
        }
        if (advisorController.continueToNextStep)
        {
            return advisorController.introductionToGeneticsEndStep;
        }
        // Returning this keeps the tutorial on this step.
        return this;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Passes only while the cloning lab panel is open. This check returns false again once the
        // panel is closed.
        if (SceneReferenceController.SR.menuController.menuControllerAdvisor.IsFullScreenPanelOpen(BuildingTypesEnum.CloningLab))
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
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
        // Reads a flag on menuControllerCloning. This step only reads it and never resets it.
        if (SceneReferenceController.SR.menuController.menuControllerCloning.geneticSequenceCreated)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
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
        // Also only read here. It passes whether or not objectives 1 and 2 have passed.
        if (SceneReferenceController.SR.menuController.menuControllerCloning.creatingClones)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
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
        // No highlights are toggled in this step, so nothing needs switching back when objectives
        // pass.
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorOpenEmbryonicsMenuDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorOpenEmbryonicsMenuEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorCreateEmbryonicSequenceEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorCreateGeneticallyModifiedCrewEvent3Text");
    }
}
