/*
 * Runs the tutorial step that damages the generator on entry, then waits until no steam generator
 * is in the Damaged integrity state. After that it offers to move on to the exploration end step.
 * Only objective 1 does real work; objectives 2 and 3 return true.
 */
using System.Linq;
using UnityEngine;

/***
 * Players will have to repair the damaged power generator, while it is being repaired the lights go out
 * 
 * They then learn about lights, which dont require oxygen
 * 
 * **/

public class TutorialDamagedPowerGeneratorStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPowerGoesOutCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.explorationAndResourceGatheringEndStep;
        }
        //Continue with current step
        return advisorController.tutorialDamagedPowerGeneratorStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.SteamGenerator);

        // Filters the freshly fetched steam generators for the Damaged state, and zero matches
        // completes the objective. This also holds when the list is empty: zero generators give a
        // count of 0, so the method returns true.
        if (advisorController.listOfObjectiveBuildingModules.Where(x => x.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Damaged).ToList().Count == 0)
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
    /// Sets only objective 1's text, then fires the gameplay event that damages the generator.
    /// Objective 1 then waits for no steam generator to be left Damaged.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPowerGoesOutDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPowerGoesOutEvent1Text");
        //Damage Power Generator
        SceneReferenceController.SR.gameplayEventManager.DamagePowerGenWithLight();
    }
}
