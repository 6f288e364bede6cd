using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Step that waits for a finished, crewed and fully powered research building, then moves to
/// opening the tech tree.
/// </summary>
public class TutorialBuildResearchBuildingStep : ITutorialExecuteState
{
    /// <summary>
    /// Check the Second Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        //unused
        return true;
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
    /// Check the First Objective in this step
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        // Any module with a research module counts, whatever its building type. The list is stored
        // in the shared advisorController field, so it is rebuilt on every call and replaces
        // whatever an earlier step left there.
        advisorController.listOfObjectiveBuildingModules = advisorController.buildingManager.buildingModules.Where(x => x.researchModule != null).ToList();
        // Count > 0 is tested first, so [0] is never read from an empty list. Only the first match
        // is judged. It must be built, have at least one crew member, and have CurrentPower at
        // least RequiredPower (5 of 5 passes, 4 of 5 fails).
        if (advisorController.listOfObjectiveBuildingModules.Count > 0 && advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && advisorController.listOfObjectiveBuildingModules[0].allWorkplaceCrew.Count > 0 && advisorController.listOfObjectiveBuildingModules[0].CurrentPower >= advisorController.listOfObjectiveBuildingModules[0].RequiredPower)
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Executes the step of the tutorial
    /// </summary>
    /// <param name="advisorController"></param>
    /// <returns></returns>
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            // The prompt uses the same key as the description set in TutorialStartState.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorTechTreeBuildResearchBuildingDescription");
        }
        if (advisorController.continueToNextStep)
        {
            // Leaving this step leads to opening the tech tree.
            return advisorController.tutorialOpenTechTreeStep;
        }
        return advisorController.tutorialBuildResearchBuildingStep;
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
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorTechTreeBuildResearchBuildingDescription");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorTechTreeBuildResearchBuildingObjective1");
    }
}
