/*
 * Runs the tutorial step in which a low quality farm is built and powered, gets oxygen and crew,
 * and starts producing, before moving on to the concrete extractor step. Objective 1 stores the
 * farm list on the advisor, and objective 3 reads that stored list.
 */
using UnityEngine;

/***
 * Places a farm on the environment to produce food.
 * 
 * **/

public class TutorialPlaceFarmStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceFarmCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialPlaceConcreteExtractorStep;
        }
        //Continue with current step
        return advisorController.tutorialPlaceFarmStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.LowQualityFarm);
        if (advisorController.listOfObjectiveBuildingModules.Count > 0)
        {
            // The first farm's construction and the advisor's power check must both hold; an empty
            // list returns false.
            if (advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete
                && advisorController.CheckIfBuildingsArePowered())
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                return true;
            }
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // This is the same oxygen-and-crew pair the extractor steps use for their third objective.
        if (advisorController.CheckIfBuildingsHaveOxygenSupply() && advisorController.CheckIfCrewAssignedToBuilding())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        // Waits for the advisor's objective1Complete flag before reading the stored farm list.
        if (advisorController.objective1Complete)
        {
            for(int i=0; i<advisorController.listOfObjectiveBuildingModules.Count; i++)
            {
                // Completes as soon as any listed farm's production module is in the Producing
                // state. For example, with two farms where only the second is producing, the loop
                // completes on the second.
                if(advisorController.listOfObjectiveBuildingModules[i].productionModule.currentState == ProductionModuleState.Producing)
                {
                    SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective3Complete();
                    return true;
                }
            }
            
        }
        return false;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {

    }

    /// <summary>
    /// Unlike the build steps that toggle menu highlights, this one only sets the four texts.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceFarmDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceFarmEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceFarmEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorPlaceFarmEvent3Text");
    }
}
