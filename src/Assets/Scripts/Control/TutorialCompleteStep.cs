/*
 * Final tutorial step: on start it shows the end text, and it always returns itself as the next
 * step. Once the advisor's five-second timer has fired, every tick reports tutorial completion to
 * the game controller.
 */
using UnityEngine;

/// <summary>
/// Tutorial state object, for info on what all of these functions do, check the bottom
/// of the TutorialResearchTaskStep
/// </summary>
public class TutorialCompleteStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.gameController.TutorialComplete();
        }

       return advisorController.tutorialCompleteStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Objectives 2 and 3 are always true, so this timer alone decides when TutorialComplete
        // runs.
        bool check = advisorController.EndTutorialTimer();
        return check;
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

    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_EndAdvisorDescriptionText");
    }
}
