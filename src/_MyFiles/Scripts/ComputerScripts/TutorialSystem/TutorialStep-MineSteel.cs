using UnityEngine;

/***
 * Base tutorial step that is active when the player is first learning how to mine
 * 
 * **/

public interface ITutorialExecuteState
{
    //Checks of the state is complete
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController);
    //Checks if objective 1 is complete
    public bool TutorialExecuteObjetive1(AdvisorController advisorController);
    //Checks if objective 2 is complete
    public bool TutorialExecuteObjective2(AdvisorController advisorController);
    //Checks if objective 3 is complete
    public bool TutorialExecuteObjective3(AdvisorController advisorController);
    //Reset anything that was turned on or off
    public void TutorialExitState(AdvisorController advisorController);
    //Changed the states overall description, sets objectives, and turns on any objects
    public void TutorialStartState(AdvisorController advisorController);
}

/// <summary>
/// Each step hands back the next step from TutorialExecuteStep, and returning its own instance
/// keeps it current.
/// </summary>
public class TutorialMineSteelStep : ITutorialExecuteState
{
    /// <summary>
    /// Once the player confirms, this moves to tutorialDamagedPowerGeneratorStep.
    /// </summary>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorMineSteelCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialDamagedPowerGeneratorStep;
        }
        //Continue with current step
        return advisorController.tutorialMineSteelStep;
    }

    /// <summary>
    /// Every mining drone's held resources are scanned, and the first Steel entry completes the
    /// objective and clears the steel highlights set on entry. With no drones this returns false.
    /// </summary>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveControllableUnits = advisorController.GetListOfObjectiveControllableUnits(SubmarineType.MiningDrone);
        for (int i = 0; i < advisorController.listOfObjectiveControllableUnits.Count; i++)
        {
            for(int j=0; j<advisorController.listOfObjectiveControllableUnits[i].allHoldingResources.Count; j++)
            {
                if (advisorController.listOfObjectiveControllableUnits[i].allHoldingResources[j].resourceType == ResourceType.Steel)
                {
                    SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                    advisorController.SetClickableObjectResourceHighlights(ResourceType.Steel, false);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Only one objective is set on entry, so objectives 2 and 3 always pass.
    /// </summary>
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
    /// Objective1 turns these steel highlights off again on success, and TutorialExitState leaves
    /// them untouched.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorMineSteelDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorMineSteelEvent1Text");
        advisorController.SetClickableObjectResourceHighlights(ResourceType.Steel, true);
    }
}
