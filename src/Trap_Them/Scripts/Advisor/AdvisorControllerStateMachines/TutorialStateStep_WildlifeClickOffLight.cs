/*
 * Wildlife tutorial step whose objective 1 depends only on the P key. On entry it sets the
 * description and objective text, and once all objectives are done it shows a continue prompt. On
 * continue it moves to the wildlife end step, and otherwise it returns itself.
 */
using UnityEngine;

public class WildlifeTutorialClickOffWildLifeStep : ITutorialExecuteState
{
	public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
	{
		if (advisorController.CheckAllObjectivesComplete())
		{
			SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceLightCompleteDescriptionText");
		}
		
		if (advisorController.continueToNextStep)
		{
			return advisorController.wildlifeTutorialEndStep;
		}
		return advisorController.wildlifeTutorialClickOffWildLifeStep;
	}

	public bool TutorialExecuteObjetive1(AdvisorController advisorController)
	{
		// Input.GetKey reports a held key, so the objective holds only on checks made while P is
		// down.
		return Input.GetKey("p");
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
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceLightDescriptionText");
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceLightEvent1Text");
	}
}
