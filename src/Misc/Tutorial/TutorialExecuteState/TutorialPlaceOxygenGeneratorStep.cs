using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step to build an oxygen generator and power it. It then moves to the tunnel and crew step for
/// the oxygen generator.
/// </summary>
public class TutorialPlaceOxygenGeneratorStep : ITutorialExecuteState
{
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceOxygenGenCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            // Leaving this step leads to connecting a tunnel and assigning crew to the oxygen
            // generator.
            return advisorController.tutorialConnectTunnelAndAssignCrewToOxygenGeneratorStep;
        }
        return advisorController.tutorialPlaceOxygenGeneratorStep;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Stored in the shared advisorController field, which is replaced on every call.
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.OxygenGenerator);
        // Count > 0 is tested first, so [0] is never read from an empty list. Only the first
        // oxygen generator is checked, and only for finished construction.
        if (advisorController.listOfObjectiveBuildingModules.Count > 0 && advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            // Category index 1 and the building type match the ones lit in TutorialStartState.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, !advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.OxygenGenerator, !advisorController.active);
            // Lights the power connection highlight for objective 2.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(advisorController.active);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Check the Second Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // Passes on CheckIfBuildingsArePowered alone, whether or not objective 1 has passed.
        if (advisorController.CheckIfBuildingsArePowered())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            // Only switches the power highlight. No further highlight is lit in this step.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(!advisorController.active);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Check the Third Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        //unused
        return true;
    }
    /// <summary>
    /// Exit the state of this tutorial step
    /// </summary>
    /// <param name="advisorController"></param>
    public void TutorialExitState(AdvisorController advisorController)
    {
        // Unused: This step has no exit functionality.
    }
    /// <summary>
    /// Start the state of this tutorial step
    /// </summary>
    /// <param name="advisorController"></param>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceOxygenGenDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceOxygenGenEvent1Text");
        // Only two objective texts are set. The third objective check here returns true.
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceOxygenGenEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(1, true);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.OxygenGenerator, advisorController.active);
    }
}
