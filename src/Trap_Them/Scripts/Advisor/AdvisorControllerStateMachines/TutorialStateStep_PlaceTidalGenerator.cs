/*
 * Tutorial step for placing a power generator. On entry it sets the description and objective text
 * and highlights building category 1 and the SteamGenerator entry. Objective 1 completes once the
 * first building module that has a power generator module has finished construction; objectives 2
 * and 3 always report done. When all objectives are done it shows a continue prompt. It hands over
 * to the connect-tunnel step once the advisor's continue flag is set, and otherwise returns
 * itself.
 */
using System.Linq;
using UnityEngine;

public class TutorialPlaceTidalGeneratorStep : ITutorialExecuteState
{
	public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
	{
		if (advisorController.CheckAllObjectivesComplete())
		{
			SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceCoalPowerGenCompleteDescriptionText");
		}

		if (advisorController.continueToNextStep)
		{
			return advisorController.tutorialConnectTunnelToPowerGeneratorStep;
		}

		return advisorController.tutorialPlaceTidalGeneratorStep;
	}

	public bool TutorialExecuteObjetive1(AdvisorController advisorController)
	{
		// The filtered list is stored on the advisor and rebuilt on every check, and only its
		// first entry is tested, so an empty list leaves the objective open.
		advisorController.listOfObjectiveBuildingModules = advisorController.buildingManager.buildingModules.Where((BuildingModule x) => x.powerGeneratorModule != null).ToList();
		if (advisorController.listOfObjectiveBuildingModules.Count > 0 && 
		    advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
		{
			// Highlighting for next step
			SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
			// With active true, the category highlight switched on at entry is switched off here,
			// and the tunnel highlight is switched on for the next step.
			SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, !advisorController.active);
			SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.TidalGenerator, !advisorController.active);
			SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(advisorController.active);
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
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceCoalPowerGenDescriptionText");
		SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceCoalPowerGen1Text");
		
		SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, advisorController.active);
		SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.SteamGenerator, advisorController.active);
	}
}
