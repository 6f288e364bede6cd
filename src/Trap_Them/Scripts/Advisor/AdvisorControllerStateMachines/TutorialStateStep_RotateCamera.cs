/*
 * Tutorial step that completes when the player turns the camera. On entry it sets the description
 * and objective text. Once all objectives report done it shows a continue prompt. When the
 * continue flag is set it moves to the place-generator step, and otherwise it returns the
 * advisor's current state.
 */
using UnityEngine;

public class TutorialRotateCameraStep : ITutorialExecuteState
{
	public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
	{
		if (advisorController.CheckAllObjectivesComplete())
		{
			SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPressWASDCompleteDescriptionText");
		}
		
		if (advisorController.continueToNextStep)
		{
			return advisorController.tutorialPlaceTidalGeneratorStep;
		}
		
		return advisorController.currentStateInterface;
	}

	public bool TutorialExecuteObjetive1(AdvisorController advisorController)
	{
		// The middle-mouse value must exceed 0.5, but any nonzero horizontal look input counts,
		// however small.
		if (advisorController.inputController.middleMouseInputValue > 0.5f ||
		    advisorController.inputController.lookVector2.x > 0 || advisorController.inputController.lookVector2.x < 0)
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

	public void TutorialStartState(AdvisorController advisorController)
	{
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPressMiddleMouseCompleteDescriptionText");
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPressMiddleMouseEvent1Text");
	}
}
