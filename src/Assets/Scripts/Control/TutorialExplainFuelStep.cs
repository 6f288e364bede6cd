/*
 * Explanation-only step: all three objectives are always true, so the first tick shows the fuel
 * explanation prompt. The step hands over to the oxygen generator placement step once
 * continueToNextStep is set.
 */
using UnityEngine;

/// <summary>
/// Tutorial state object, for info on what all of these functions do, check the bottom
/// of the TutorialResearchTaskStep
/// </summary>
public class TutorialExplainFuelStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorFuelExplanationText");
        }

        if (advisorController.continueToNextStep == true)
        {
            return advisorController.tutorialPlaceOxygenGeneratorStep;
        }
        return advisorController.tutorialExplainFuelStep;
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

    /// <summary>
    /// Left empty; the step's text comes only from the continue prompt.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
  
    }
}
