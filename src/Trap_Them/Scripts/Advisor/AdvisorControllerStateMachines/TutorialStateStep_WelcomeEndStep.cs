/// <summary>
/// Closing step of the introduction, gated only by the advisor's continue flag, with no objective
/// check; on entry it shows the continue prompt at once. On continue it marks the
/// BaseGameplayIntroduction section complete and returns the sonar-tower step; otherwise it returns
/// the end step.
/// </summary>
public class WelcomeTutorialEndStep : ITutorialExecuteState
{
	public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
	{
		if (advisorController.continueToNextStep)
		{
			advisorController.tutorialSectionCompletion[TutorialSectionEnum.BaseGameplayIntroduction] = true;
			return advisorController.tutorialPlaceAndActivateSonarTower;
		}
		return advisorController.tutorialEndStep;
	}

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
		SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorIntroStateCompleteDescriptionText");
	}
}
