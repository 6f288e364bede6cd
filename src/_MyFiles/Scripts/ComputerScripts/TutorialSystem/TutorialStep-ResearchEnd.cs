using UnityEngine;

/***
 * Prompts users to enter the tech tree prepare to move on to the next step
 * 
 * **/

public class TutorialResearchEndStep : ITutorialExecuteState
{
    /// <summary>
    /// This step has no completion check. Confirming marks the TechTree section complete and moves
    /// to tutorialPlaceGeneticsBayStep.
    /// </summary>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.continueToNextStep)
        {
            advisorController.tutorialSectionCompletion[TutorialSectionEnum.TechTree] = true;
            //Moving to the next step
            return advisorController.tutorialPlaceGeneticsBayStep;
        }
        //Continue with current step
        return advisorController.tutorialResearchEndStep;
    }

    /// <summary>
    /// All three objectives always pass, so the continue prompt is shown on entry.
    /// </summary>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        return true;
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorTechTreeStateCompleteDescriptionText");
    }
}
