using UnityEngine;


/***
 * Player will learn how to gather resources with Mining Drones
 * 
 * **/

public class ExplorationAndResourceGatheringStep : ITutorialExecuteState
{
    /// <summary>
    /// This step has no completion check. Confirming marks the ExplorationAndResourceGathering
    /// section complete before moving to the tech tree introduction.
    /// </summary>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.continueToNextStep)
        {
            advisorController.tutorialSectionCompletion[TutorialSectionEnum.ExplorationAndResourceGathering] = true;
            //Moving to the next step
            return advisorController.tutorialTechTreeIntroductionStep;
        }
        //Continue with current step
        return advisorController.explorationAndResourceGatheringEndStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        //Description contains the explanation that this section does not need any objectives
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

    /// <summary>
    /// The prompt is shown at once because all three objectives always return true.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorExplorationStateCompleteDescriptionText");
    }
}
