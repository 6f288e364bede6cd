/*
 * Runs the tutorial step in which the player builds living quarters and then connects power and a
 * tunnel to them. TutorialStartState sets the advisor text for three objectives and lights the
 * building-menu hints. Each objective check marks its objective done when met and passes the hint
 * along: placement lights the power connection hint, power lights the tunnel hint, and the tunnel
 * connection clears it. TutorialExecuteStep keeps returning this step until continueToNextStep is
 * set, then returns tutorialOxygenAndPowerLensStep.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialPlaceLivingQuartersStep : ITutorialExecuteState
{
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        // The completion prompt only appears once the controller judges all three objectives met.
        // Advancing still waits on the flag checked next.
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorAssignCrewToOxygenGenCompleteDescriptionText");
        }
        // While continueToNextStep is false this same step is returned, so the caller stays on it.
        if (advisorController.continueToNextStep)
        {
            return advisorController.tutorialOxygenAndPowerLensStep;
        }
        return advisorController.tutorialPlaceLivingQuartersStep;
    }
    /// <summary>
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Rebuilds the shared list with living quarters on every check, overwriting what earlier
        // checks left there.
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.LivingQuarters);
        // Only the first entry is judged, and only on whether it is fully built; power and crew
        // are not required here. With two quarters where the first is unfinished, the objective
        // fails whatever the state of the second.
        if (advisorController.listOfObjectiveBuildingModules.Count > 0 && advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            // Clears the category 0 and living quarters hints through the negated flag and lights
            // the power connection hints that objective 2 relies on.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(0, !advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.LivingQuarters, !advisorController.active);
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
        // The power test is left to the controller. On success the power connection hints are
        // cleared and the tunnel hint is lit for objective 3.
        if (advisorController.CheckIfBuildingsArePowered())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(!advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(advisorController.active);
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
        // Final objective: it clears the tunnel hint lit by objective 2 and lights nothing new.
        if (advisorController.CheckForSuccesfulTunnelConnection())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(!advisorController.active);
            return true;
        }
        return false;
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceLivingQuartersDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceLivingQuartersEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorConnectPowerToLivingQuartersEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorConnectOxygenToLivingQuartersEvent1Text");
        // Category 0 is highlighted with a literal true rather than the active flag, while the
        // living quarters entry follows the flag. Objective 1 clears both through the negated
        // flag.
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(0, true);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.LivingQuarters, advisorController.active);
    }
}
