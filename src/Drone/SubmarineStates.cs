/*
 * Defines the states of a controllable unit's state machine, each implementing IControllable.
 * OnUpdateState returns the state the unit should be in next; returning the state itself or
 * CurrentState keeps the unit where it is. A trip is set up by giving the unit a destination and a
 * state for its arrival, then returning the moving-to-destination state; idle repair, construction
 * gathering and hunting captures all work this way. OnEnterState and OnExitState apply and undo
 * side effects such as lights, pathfinding mode, idle-list membership and GameObject activation.
 * OnLoad either does nothing or replays OnEnterState, so a unit loaded into that state gets the
 * same effects again. Per-unit data lives on ControllableUnit; DeliverResource keeps only a
 * scratch list that it empties after each use.
 */
using Assets.SimpleLocalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Pathfinding;
using System;
using System.Collections.Generic;

public class ControllableUnitIdleState : IControllable
{
    public string stateDescription = "Idle";
    /// <summary>
    /// Integrity at or below this value sends the unit to look for a free repair bay.
    /// </summary>
    float needsRepairThresold = 50f;

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitIdleStateText";

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        // Repair comes first: the first building with a submarine command module that is not the
        // central hub and has no unit assigned is claimed. If none is free, the unit goes on to
        // its type's normal idle logic.
        if (controllableUnit.Integrity <= needsRepairThresold)
        {
            var moduleNeedingRepair = SceneReferenceController.SR.buildingManager.buildingModules
                .Where(x => x.submarineCommandModule != null && x.buildingType != BuildingTypesEnum.CentralHub).ToList()
                .Where(x => x.submarineCommandModule.currentControllableUnit == null).FirstOrDefault();

            if (moduleNeedingRepair != null)
            {
                controllableUnit.targetBuildingModule = moduleNeedingRepair;
                controllableUnit.targetBuildingModule.submarineCommandModule.AssignSubmarine(controllableUnit);
                // The unit travels to the bay's first docking point and enters the being-repaired
                // state when it arrives.
                SceneReferenceController.SR.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetBuildingModule.submarineCommandModule.dockingPoint1.transform.position);
                SceneReferenceController.SR.controllableUnitManager.SetReachedDestinationState(controllableUnit, SceneReferenceController.SR.controllableUnitManager.controllableUnitBeingRepairedState);
                return SceneReferenceController.SR.controllableUnitManager.controllableUnitMovingToDestinationState;
            }
        }
        // Each submarine type hands idle handling to the manager, which returns the next state;
        // the NULL type goes to the hunting handler.
        switch (controllableUnit.submarineType)
        {
            case SubmarineType.ConstructionDrone:
                return controllableUnit.controllableUnitManager.OnUpdateConstructionSubmarineIdleState(controllableUnit);
            case SubmarineType.NULL:
                return controllableUnit.controllableUnitManager.OnUpdateHuntingSubmarineIdleState(controllableUnit);
            case SubmarineType.MiningDrone:
                return controllableUnit.controllableUnitManager.OnUpdateMiningSubmarineIdleState(controllableUnit);
            case SubmarineType.Exploration:
                return controllableUnit.controllableUnitManager.OnUpdateExplorationSubmarineIdleState(controllableUnit);
            case SubmarineType.Transportation:
                return controllableUnit.controllableUnitManager.OnUpdateTransportationSubmarineIdleState(controllableUnit);

            // Types without a handler keep their current state.
            default:
                return controllableUnit.CurrentState;
        }
    }

    /// <summary>
    /// The light switched off while docking is turned back on when the unit leaves idle.
    /// </summary>
    public void OnExitState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.lightObject != null)
        {
            controllableUnit.lightObject.SetActive(true);
        }

        // Mining and exploration subs leave the idle list as they leave idle. The
        // UnityEngine.Object bool test is false for a missing or destroyed component.
        if (controllableUnit.miningSubmarineModule || controllableUnit.explorationSubmarineModule)
        {
            if (SceneReferenceController.SR.controllableUnitManager.idleSubs.Contains(controllableUnit))
            {
                SceneReferenceController.SR.controllableUnitManager.idleSubs.Remove(controllableUnit);
            }
        }
    }

    /// <summary>
    /// The Contains check keeps each unit in idleSubs at most once when idle is entered again.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.miningSubmarineModule || controllableUnit.explorationSubmarineModule)
        {
            if (SceneReferenceController.SR.controllableUnitManager.idleSubs.Contains(controllableUnit))
            {
                return;
            }

            SceneReferenceController.SR.controllableUnitManager.idleSubs.Add(controllableUnit);
        }

    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitCollectResourceState : IControllable
{
    public string stateDescription = "Gathering";

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitGatheringResourceText";

    /// <summary>
    /// Only construction drones and the NULL (hunting) type leave this state; every other type
    /// stays in it.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        switch (controllableUnit.submarineType)
        {
            case SubmarineType.ConstructionDrone:
                // A construction drone whose target building is gone goes back to idle without
                // taking any resources.
                if (controllableUnit.targetBuildingModule == null)
                {
                    return controllableUnit.controllableUnitManager.controllableUnitIdleState;
                }

                List<ResourceCapacity> cost =
                SceneReferenceController.SR.buildingManager.GetBuildingCostList(controllableUnit.targetBuildingModule.buildingType);


                // If the stockpile cannot cover the whole building cost, the drone is released
                // from the building and nothing is deducted.
                if (!controllableUnit.controllableUnitManager.resourceController.HasRequiredResources(cost))
                {
                    controllableUnit.targetBuildingModule.DeassignUnitFromConstruction(controllableUnit);
                    return controllableUnit.controllableUnitManager.controllableUnitIdleState;
                }

                // Each cost entry is taken from the global stockpile as a negative amount, e.g. a
                // cost of 10 passes -10, unless godMode is on. The cost entries themselves are
                // added to the drone's cargo.
                for (int i = 0; i < cost.Count; i++)
                {
                    if (!DeveloperMode.DM.godMode)
                    {
                        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-cost[i].amount, (int)cost[i].resourceType);
                    }
                    controllableUnit.allHoldingResources.Add(cost[i]);
                }

                // For an attachment connected to another building, the drone travels to that
                // building; otherwise it travels to the target itself.
                BuildingModule unitHomeModule = controllableUnit.targetBuildingModule;

                if (controllableUnit.targetBuildingModule.attachmentModuleBuilding != null && controllableUnit.targetBuildingModule.attachmentModuleBuilding.connectedToBuildingModule != null)
                {
                    unitHomeModule = controllableUnit.targetBuildingModule.attachmentModuleBuilding.connectedToBuildingModule;
                }

                // The destination is the point on the building's volume collider closest to the
                // drone, and construction starts on arrival.
                controllableUnit.controllableUnitManager.SetDestination
                (controllableUnit, 
                unitHomeModule.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));

                controllableUnit.controllableUnitManager.SetReachedDestinationState(
                    controllableUnit, controllableUnit.controllableUnitManager.controllableUnitcConstructionState
                );
                return controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;

            case SubmarineType.NULL:

                // Random.Range(0, 100) returns an integer from 0 to 99, so
                // percentageChanceOfCapture 30 captures on 30 of the 100 values, 0 to 29.
                if (UnityEngine.Random.Range(0, 100) < controllableUnit.huntingSubmarineModule.percentageChanceOfCapture)
                {
                    // On capture the animal is queued for delivery, parented to the capture point
                    // and snapped to its position.
                    controllableUnit.huntingSubmarineModule.animalsTransportedToCloningLab.Add(controllableUnit.huntingSubmarineModule.targetAnimal);

                    controllableUnit.huntingSubmarineModule.targetAnimal.animalObject.transform.parent = controllableUnit.huntingSubmarineModule.capturedFishPositionTransform;
                    controllableUnit.huntingSubmarineModule.targetAnimal.animalObject.transform.position = controllableUnit.huntingSubmarineModule.capturedFishPositionTransform.position;

                    controllableUnit.huntingSubmarineModule.targetAnimal.currentStateInterface = controllableUnit.wildlifeManager.animalCaughtState;
                    controllableUnit.huntingSubmarineModule.fishCaptured = true;
                    // The unit heads to its target building and delivers the catch on arrival.
                    controllableUnit.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetBuildingModule.transform.position);
                    controllableUnit.controllableUnitManager.SetReachedDestinationState(
                        controllableUnit, controllableUnit.controllableUnitManager.controllableUnitDeliverResourceState
                    );
                    return controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;
                }
                else
                {
                    // On a miss the animal is released and switched to its leave state, and the
                    // sub returns to idle.
                    controllableUnit.huntingSubmarineModule.ReleaseAnimal();

                    controllableUnit.huntingSubmarineModule.targetAnimal.currentStateInterface = controllableUnit.wildlifeManager.animalLeaveState;
                    return controllableUnit.controllableUnitManager.controllableUnitIdleState;
                }
        }
        return controllableUnit.controllableUnitManager.controllableUnitCollectResourceState;
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
    }

    public void OnEnterState(ControllableUnit controllableUnit)
    {
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }
    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitDeliverResourceState : IControllable
{
    /// <summary>
    /// Scratch list reused across calls; OnEnterState empties it once the leftovers are back on the
    /// unit.
    /// </summary>
    List<ResourceCapacity> _overfillResources = new List<ResourceCapacity>();
    public string stateDescription = "Delivering cargo";

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitReturningResourceStateText";

    /// <summary>
    /// Delivery happens entirely on entry. The stockpile returns the part of each amount it could
    /// not take; e.g. holding 40 when only 30 fits leaves an entry of 10 on the unit.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        for (int i = 0; i < controllableUnit.allHoldingResources.Count; i++)
        {
            int overfill = controllableUnit.controllableUnitManager.resourceController.
                ConsoleAddResourceToStockpile(controllableUnit.allHoldingResources[i].amount, (int)controllableUnit.allHoldingResources[i].resourceType);
            if (overfill > 0)
            {
                controllableUnit.allHoldingResources[i].amount = overfill;
                _overfillResources.Add(controllableUnit.allHoldingResources[i]);
            }
        }
        // The cargo is replaced by the leftovers only, so amounts the stockpile accepted are not
        // delivered twice.
        controllableUnit.allHoldingResources.Clear();
        controllableUnit.allHoldingResources.AddRange(_overfillResources);
        _overfillResources.Clear();

        // Hunting subs also hand every transported animal's definition to the target building,
        // then empty the transport list.
        if (controllableUnit.huntingSubmarineModule != null)
        {
            for (int i = 0; i < controllableUnit.huntingSubmarineModule.animalsTransportedToCloningLab.Count; i++)
            {
                SceneReferenceController.SR.wildlifeAcquisitionManager.AddAnimalResource(controllableUnit.huntingSubmarineModule.animalsTransportedToCloningLab[i].animalDefinition, controllableUnit.targetBuildingModule);
            }
            controllableUnit.huntingSubmarineModule.animalsTransportedToCloningLab.Clear();
        }
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
        controllableUnit.targetStockPile = null;
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }

    /// <summary>
    /// Delivery is finished on entry, so the first update returns to idle.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        return controllableUnit.controllableUnitManager.controllableUnitIdleState;
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitBeingRepairedState : IControllable
{
    public string stateDescription = "Being Repaired";

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitIdleStateText";

    /// <summary>
    /// The unit is snapped to the bay's first docking point position and rotation, and pathfinding
    /// is set to stop near the destination while it is docked.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        controllableUnit.targetBuildingModule.submarineCommandModule.BeginRepair();
        controllableUnit.movingObjectPathfinding.whenCloseToDestination = Pathfinding.CloseToDestinationMode.Stop;

        controllableUnit.transform.position = controllableUnit.targetBuildingModule.submarineCommandModule.dockingPoint1.transform.position;
        controllableUnit.transform.rotation = controllableUnit.targetBuildingModule.submarineCommandModule.dockingPoint1.transform.rotation;
    }

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        // Repair ends when the bay's remaining time reaches zero or below; integrity is then set
        // to 100 and the unit goes idle.
        if (controllableUnit.targetBuildingModule.submarineCommandModule.repairRemainingTime <= 0)
        {
            controllableUnit.Integrity = 100;

            return SceneReferenceController.SR.controllableUnitManager.controllableUnitIdleState;
        }
        return SceneReferenceController.SR.controllableUnitManager.controllableUnitBeingRepairedState;

    }

    /// <summary>
    /// Puts back the exact-destination pathfinding mode that OnEnterState replaced.
    /// </summary>
    public void OnExitState(ControllableUnit controllableUnit)
    {
        controllableUnit.movingObjectPathfinding.whenCloseToDestination = Pathfinding.CloseToDestinationMode.ContinueToExactDestination;
    }

    /// <summary>
    /// Replaying entry docks a loaded unit again and calls BeginRepair on its bay again.
    /// </summary>
    public void OnLoad(ControllableUnit controllableUnit)
    {
        OnEnterState(controllableUnit);
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitConstructionState : IControllable
{
    public string stateDescription = "Constructing";
    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitConstructionStateText";

    /// <summary>
    /// A removed target drops the carried building resources; a completed building ends
    /// construction. Otherwise the unit keeps building.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.targetBuildingModule == null)
        {
            controllableUnit.allHoldingResources.Clear();
            return controllableUnit.controllableUnitManager.controllableUnitIdleState;
        }
        else if (controllableUnit.targetBuildingModule.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            return controllableUnit.controllableUnitManager.controllableUnitIdleState;
        }
        return controllableUnit.CurrentState;
    }

    /// <summary>
    /// Construction is ended and its target cleared whenever the unit leaves this state, whatever
    /// the reason.
    /// </summary>
    public void OnExitState(ControllableUnit controllableUnit)
    {
        controllableUnit.constructionFunctions.EndConstruction();
        controllableUnit.constructionFunctions.constructionTarget = null;
    }

    /// <summary>
    /// Entry marks the building as under construction and frees the unit from gathering for it
    /// before construction begins.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.targetBuildingModule != null)
        {
            controllableUnit.targetBuildingModule.BuildingStage = BuildingModule.BuildingConstructionStage.UnderConstruction;
            controllableUnit.targetBuildingModule.DeassignResourceGatheringUnit(controllableUnit);
            controllableUnit.constructionFunctions.BeginConstruction();
        }
        else
        {
            controllableUnit.constructionFunctions.constructionTarget = null;
        }
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
        OnEnterState(controllableUnit);
    }

    /// <summary>
    /// The building name key is built from the type, e.g. buildingType MiningRelay gives
    /// "_MiningRelayNameText", and the localized name fills the state text.
    /// </summary>
    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        if (controllableUnit == null)
        {
            return string.Empty;
        }
        var buildingName = LocalizationManager.Localize(controllableUnit.targetBuildingModule == null ? string.Empty : string.Format("_{0}NameText", controllableUnit.targetBuildingModule.buildingType));
        return LocalizationManager.Localize(DefaultStateKey, buildingName);
    }
}

public class ControllableUnitDockingState : IControllable
{
    public string stateDescription = "Docking in Progress";
    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitDockingStateText";

    /// <summary>
    /// Entry clears isDocked and turns the light off; OnUpdateState sets isDocked again.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        controllableUnit.isDocked = false;

        if (controllableUnit.lightObject != null)
        {
            controllableUnit.lightObject.SetActive(false);
        }
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }

    /// <summary>
    /// A dock index of -1 docks at once. Otherwise the unit counts as docked only when its y
    /// exactly equals the docking point's y, and its target direction is then taken from that
    /// point's local rotation.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        if (!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex == -1)
        {
            controllableUnit.isDocked = true;
            controllableUnit.requiresRotation = true;
        }
        else if (!controllableUnit.isDocked && controllableUnit.targetDockingModuleIndex > -1 && controllableUnit.transform.position.y == controllableUnit.homeBuildingModule.dockModule.GetDockingPointPosition(controllableUnit.targetDockingModuleIndex).y)
        {
            controllableUnit.isDocked = true;
            controllableUnit.requiresRotation = true;
            if (controllableUnit.targetDockingModuleIndex > -1)
            {
                controllableUnit.targetDirection = controllableUnit.homeBuildingModule.dockModule.dockingPoints[controllableUnit.targetDockingModuleIndex].pos.localRotation.eulerAngles;
            }
        }

        // The unit stays docking until it is docked and requiresRotation is false; only then does
        // it go idle.
        if (!controllableUnit.isDocked)
        {
            return controllableUnit.CurrentState;
        }

        if (!controllableUnit.requiresRotation)
        {
            return controllableUnit.controllableUnitManager.controllableUnitIdleState;
        }

        return controllableUnit.CurrentState;
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitDestroyedState : IControllable
{
    public string stateDescription = "Destroyed";
    /// <summary>
    /// Height above the sampled terrain where a destroyed unit is placed.
    /// </summary>
    public float YPosOffset = 1f;

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitIdleStateText";

    /// <summary>
    /// Stops AIPath movement and drops the unit to the terrain; e.g. terrain height 12.5 with
    /// YPosOffset 1 puts it at y 13.5. A red health tag marked UnderAttack is then added.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        controllableUnit.aIPath.canMove = false;
        controllableUnit.transform.position =
            new Vector3(controllableUnit.transform.position.x,
            SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(controllableUnit.gameObject.transform.position) + YPosOffset,
            controllableUnit.transform.position.z);

        controllableUnit.AddStatusTag(TagType.ObjectTag, ((int)Tags.RedTag).ToString(), (int)TagClassification.Health,
            SubTagTypes.UnderAttack, controllableUnit.gameObject, controllableUnit.transform.position, -1, "-1", false);
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
    }

    /// <summary>
    /// This state always returns itself, so a destroyed unit never leaves it through updates.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        return SceneReferenceController.SR.controllableUnitManager.controllableUnitDestroyedState;
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
        OnEnterState(controllableUnit);
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitDeactivationState : IControllable
{
    public string stateDescription = "Deactivated";

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitDeactivateStateText";
    /// <summary>
    /// Deactivation hides the whole GameObject, and OnExitState shows it again; OnLoad hides a unit
    /// loaded in this state.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        controllableUnit.gameObject.SetActive(false);
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
        controllableUnit.gameObject.SetActive(true);
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
        OnEnterState(controllableUnit);
    }

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        return controllableUnit.CurrentState;
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitDepartCrewState : IControllable
{
    public string stateDescription = "Departing";
    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitGatheringResourceText";

    /// <summary>
    /// Departure happens on entry, so the next update goes straight to idle.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        return controllableUnit.controllableUnitManager.controllableUnitIdleState;
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
    }

    /// <summary>
    /// OnDeparture disembarks the carried crew and clears the route.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        controllableUnit.transportationSubmarineModule.OnDeparture();
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}

public class ControllableUnitDirectlyCaptureWildlife : IControllable
{
    public string stateDescription = "Hunting wildlife";

    public string StateDescription { get => stateDescription; set => stateDescription = value; }
    public string DefaultStateKey => "_ControllableUnitHuntingAnimalsStateText";

    /// <summary>
    /// Returns itself, so the unit stays in this state on every update.
    /// </summary>
    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        return controllableUnit.controllableUnitManager.controllableUnitDirectlyCaptureWildlife;
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
    }

    /// <summary>
    /// Flags the hunt as targeting a specific animal and switches off the unit's area-of-effect
    /// object.
    /// </summary>
    public void OnEnterState(ControllableUnit controllableUnit)
    {
        controllableUnit.huntingSubmarineModule.capturingSpecificAnimal = true;
        controllableUnit.objectAreaOfEffect.SetActive(false);

        var buildingDict = controllableUnit.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.CloningLab).ToList();
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}
