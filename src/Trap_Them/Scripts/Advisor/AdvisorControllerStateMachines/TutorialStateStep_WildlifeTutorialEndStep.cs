/// <summary>
/// Final wildlife step. It never returns another step, and objective 1 waits on the advisor's
/// EndTutorialTimer. Each time all objectives check as done, it calls the game controller's
/// TutorialComplete and marks the Wildlife section complete. On entry it sets only the description
/// text.
/// </summary>
public class WildlifeTutorialEndStep : ITutorialExecuteState
{
	public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
	{
		if (advisorController.CheckAllObjectivesComplete())
		{
			SceneReferenceController.SR.gameController.TutorialComplete();
			advisorController.tutorialSectionCompletion[TutorialSectionEnum.Wildlife] = true;
		}

		
		return advisorController.wildlifeTutorialEndStep;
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
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_EndAdvisorDescriptionText");
	}
}
