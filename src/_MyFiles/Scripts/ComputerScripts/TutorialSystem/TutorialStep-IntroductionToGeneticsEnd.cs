/*
 * Ends the tutorial. On entry it shows the final prompt. Once every objective is complete, it
 * tells the game controller the tutorial is done and marks the IntroductionToGenetics section
 * complete. Objective 1 is whatever EndTutorialTimer returns; the other two are fixed at true.
 */
using UnityEngine;
/***
 * Prompts the player to synthesize a SpawnHuntingDrones by assigning the extracted sample into network of Serum Printers (What they just created)
 * 
 * This finishes the game.
 * 
 * **/
public class IntroductionToGeneticsEndStep : ITutorialExecuteState
{
    /// <summary>
    /// Always returns itself, so there is no further step. The completion lines run again on each
    /// call where the check holds.
    /// </summary>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.gameController.TutorialComplete();
            advisorController.tutorialSectionCompletion[TutorialSectionEnum.IntroductionToGenetics] = true;
        }
        return advisorController.introductionToGeneticsEndStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        return advisorController.EndTutorialTimer();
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorCreateGeneticallyModifiedCrewCompleteText");
    }
}
