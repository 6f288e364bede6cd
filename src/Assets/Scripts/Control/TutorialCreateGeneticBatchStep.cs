/*
 * Tutorial step that waits for the cloning menu to be batching. It then shows the completion
 * prompt and marks the genetics section complete, and moves on to the unknown transmission step
 * once the player continues.
 */
using UnityEngine;


/// <summary>
/// Tutorial state object, for info on what all of these functions do, check the bottom
/// of the TutorialResearchTaskStep
/// </summary>
public class TutorialCreateGeneticBatchStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        // Objectives 2 and 3 always return true, so this depends only on objective 1; the prompt
        // and section flag are set again on each tick until the player continues.
        if (advisorController.CheckAllObjectivesComplete() == true)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorCreateGeneticallyModifiedCrewCompleteText");
            advisorController.tutorialSectionCompletion[TutorialSectionEnum.IntroductionToGenetics] = true;
        }
        if (advisorController.continueToNextStep == true)
        {
            return advisorController.tutorialUnknownTranmissionStep;
        }
        return advisorController.tutorialCreateGeneticBatchStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Polled each tick until it first returns true; the advisor's latch then stops further
        // checks.
        if (SceneReferenceController.SR.menuController.menuControllerCloning.batching == true)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        return true;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        return true;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {

    }

    /// <summary>
    /// Only objective 1 gets text, matching the only objective that can be false.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorCreateGeneticallyModifiedCrewDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorCreateGeneticallyModifiedCrewEvent3Text");
    }
}
