/*
 * Runs the tutorial step in which a vehicle manufacturer is built and powered, connected by tunnel
 * with crew assigned, and at least one mining drone exists. It then moves to the damaged power
 * generator step. Highlights are handed along as objectives complete: first the build menu and
 * generator connections, then the add-crew button and connecting tunnel, which objective 2 clears.
 * Objective 1 and objective 3 each overwrite a list on the advisor with fresh results.
 */
using UnityEngine;

/***
 * Guides the players to connect buildings via tunnels
 * 
 * Buildings are also not powered until they are connected to a power genorator via tunnel
 * 
 * Tells player to add more crew to be able to create more minting drones
 * -Each drone needs one floater
 * 
 * 
 * **/

public class TutorialPlaceVehicleManufacturingAndGatherResourcesStep : ITutorialExecuteState
{
    public ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController)
    {
        if (advisorController.CheckAllObjectivesComplete())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.PromptContinueToNextStep("_AdvisorPlaceVehicleManufacturerCompleteDescriptionText");
        }
        if (advisorController.continueToNextStep)
        {
            //Moving to the next step
            return advisorController.tutorialDamagedPowerGeneratorStep;
        }
        //Continue with current step
        return advisorController.tutorialPlaceVehicleManufacturingAndGatherResourcesStep;
    }

    public bool TutorialExecuteObjetive1(AdvisorController advisorController)
    {
        advisorController.listOfObjectiveBuildingModules = advisorController.GetBuildingModuleList(BuildingTypesEnum.VehicleManufacturing);
        if (advisorController.listOfObjectiveBuildingModules.Count > 0)
        {
            // Only the first manufacturer's stage is checked, together with the advisor's power
            // check; an empty list returns false.
            if (advisorController.listOfObjectiveBuildingModules[0].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete && advisorController.CheckIfBuildingsArePowered())
            {
                SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective1Complete();
                // The negated flag clears what TutorialStartState lit, and the two later calls use
                // the plain flag to light the crew and tunnel hints. With active true, that turns
                // three highlights off and two on.
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(2, !advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.VehicleManufacturing, !advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(!advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleAddCrewButtonHighlight(advisorController.active);
                SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(advisorController.active);
                return true;
            }
        }
        return false;
    }

    public bool TutorialExecuteObjective2(AdvisorController advisorController)
    {
        // Tunnel connection and crew assignment must both hold, and the crew check is skipped when
        // the tunnel check fails.
        if(advisorController.CheckForSuccesfulTunnelConnection() && advisorController.CheckIfCrewAssignedToBuilding())
        {
            SceneReferenceController.SR.menuController.menuControllerAdvisor.Objective2Complete();
            // Clears the crew and tunnel highlights that objective 1 turned on.
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleAddCrewButtonHighlight(!advisorController.active);
            SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleConnectingTunnelHighlight(!advisorController.active);
            return true;
        }
        return false;
    }

    public bool TutorialExecuteObjective3(AdvisorController advisorController)
    {
        // Counts as complete once any mining drone is listed. Unlike the other two objectives, it
        // calls no ObjectiveComplete method on the menu.
        advisorController.listOfObjectiveControllableUnits = advisorController.GetListOfObjectiveControllableUnits(SubmarineType.MiningDrone);
        if (advisorController.listOfObjectiveControllableUnits.Count > 0)
        {
            return true;
        }
        return false;
    }

    public void TutorialExitState(AdvisorController advisorController)
    {

    }

    /// <summary>
    /// Sets all three texts and lights category 2, the manufacturer entry and the generator
    /// connections with the plain flag.
    /// </summary>
    public void TutorialStartState(AdvisorController advisorController)
    {
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetStateDescription("_AdvisorPlaceVehicleManufacturerDescriptionText");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective1("_AdvisorPlaceVehicleManufacturerEvent1Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective2("_AdvisorPlaceVehicleManufacturerEvent2Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.SetObjective3("_AdvisorPlaceVehicleManufacturerEvent3Text");
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingCategoryHighlight(2, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.ToggleBuildingSelectionHighlight(BuildingTypesEnum.VehicleManufacturing, advisorController.active);
        SceneReferenceController.SR.menuController.menuControllerAdvisor.TogglePowerGeneratorConnectionHighlights(advisorController.active);
    }
}
