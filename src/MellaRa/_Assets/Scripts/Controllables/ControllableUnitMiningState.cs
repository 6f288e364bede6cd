/*
 * Drives a mining unit while it is in the mining state. Entering or loading starts the mining
 * coroutine on the unit's miningSubmarineModule. Each update checks the module's flags, the target
 * resource, the global stockpile limit and the unit's cargo. From those it keeps mining, drops to
 * the manager's idle state, or sends a full unit to a stockpile with the deliver-resource state
 * queued for arrival. The class keeps no per-unit fields; all progress is read from the unit and
 * its module.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

public class ControllableUnitMiningState : IControllable
{
    public string StateDescription
    {
        get
        {
            return stateDescription;
        }
        set
        {
            stateDescription = value;
        }
    }

    private string stateDescription = "Mining";

    public string DefaultStateKey
    {
        get { return "_ControllableUnitMiningResourceStateText"; }
    }

    public void OnEnterState(ControllableUnit controllableUnit)
    {
        // Mining starts only when a target exists and the stockpile for that resource type is not
        // at its limit; the stockpile is looked up by the enum cast to int. Otherwise entering
        // does nothing and the next update decides where to go.
        if (controllableUnit.miningSubmarineModule.targetResourceToMine != null && !SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)controllableUnit.miningSubmarineModule.targetResourceToMine.resourceType))
        {
            if (controllableUnit.miningSubmarineModule.targetResourceToMine != null)
            {
                // The coroutine is given the target's mineTimeRemaining, so it works from the time
                // left on that resource.
                controllableUnit.StartCoroutine(controllableUnit.miningSubmarineModule.Mine(controllableUnit.miningSubmarineModule.targetResourceToMine.mineTimeRemaining));
            }
        }
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
        // Loading repeats the entry logic, so a unit saved while mining restarts its coroutine.
        OnEnterState(controllableUnit);
    }

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        // This is reset to true on every tick and becomes false only on a tick where the stockpile
        // limit sends the unit to idle.
        controllableUnit.miningSubmarineModule.ableToMineTargetResource = true;

        // While the module reports it is still mining, the unit stays in this state and no other
        // check runs.
        if (controllableUnit.miningSubmarineModule.isMining)
        {
            return this;
        }

        if (controllableUnit.miningSubmarineModule.targetResourceToMine == null)
        {
            // With no target, every branch ends in idle. A unit not mining the lowest resource is
            // first released from its mining relay if it has one.
            if (!controllableUnit.miningSubmarineModule.isMiningLowestResource)
            {
                if(controllableUnit.miningSubmarineModule.targetMiningRelayModule != null)
                {
                    controllableUnit.miningSubmarineModule.targetMiningRelayModule.UnassignFromMiningRelay(controllableUnit);
                }
                else
                {
                    return controllableUnit.controllableUnitManager.controllableUnitIdleState;
                }
              
            }

            return controllableUnit.controllableUnitManager.controllableUnitIdleState;
        }

        // Capacity comes from the upgraded field when the manager's subInventoryUpgrade flag is
        // set.
        int maxCargo = SceneReferenceController.SR.controllableUnitManager.subInventoryUpgrade ? controllableUnit.miningSubmarineModule.maxReourceCapacityUpgraded : controllableUnit.miningSubmarineModule.maxReourceCapacity;

        if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)controllableUnit.miningSubmarineModule.targetResourceToMine.resourceType))
        {
            controllableUnit.miningSubmarineModule.ableToMineTargetResource = false;
            return controllableUnit.controllableUnitManager.controllableUnitIdleState;
        }

        int currentCargo = 0;

        // Cargo is the sum of every held resource, whatever its type; for example 6 + 4 against a
        // capacity of 10 counts as full.
        foreach (ResourceCapacity allHoldingResource in controllableUnit.allHoldingResources)
        {
            currentCargo += allHoldingResource.amount;
        }

        if (currentCargo >= maxCargo)
        {
            // The destination is set before switching, and the deliver-resource state is
            // registered through SetReachedDestinationState for when the unit arrives at the
            // stockpile.
            SetReturnStockpile(controllableUnit);
            controllableUnit.controllableUnitManager.SetReachedDestinationState(controllableUnit, controllableUnit.controllableUnitManager.controllableUnitDeliverResourceState);
            return controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;
        }

        // The unit is neither full nor blocked, so the next mining cycle starts with the target's
        // remaining time.
        controllableUnit.StartCoroutine(controllableUnit.miningSubmarineModule.Mine(controllableUnit.miningSubmarineModule.targetResourceToMine.mineTimeRemaining));

        // When the resource lens is active, it is toggled on again after each new mining cycle
        // starts.
        if (SceneReferenceController.SR.lensController.resourceLensActive)
        {
            SceneReferenceController.SR.menuController.menuControllerLenses.ToggleResourceLens(true);
        }

        return controllableUnit.controllableUnitManager.controllableUnitMiningState;
    }

    private void SetReturnStockpile(ControllableUnit controllableUnit)
    {
        // The nearest stockpile is picked only when none is assigned. Both branches then aim for
        // the point on the stockpile's collider closest to the unit, not its centre.
        if (controllableUnit.targetStockPile == null)
        {
            controllableUnit.targetStockPile = controllableUnit.controllableUnitManager.GetNearestStockpile(controllableUnit.transform.position);
            controllableUnit.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetStockPile.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
        }
        else
        {
            controllableUnit.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.targetStockPile.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
        }
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        // A missing relay or target yields a fixed English message instead of a localized key.
        if (controllableUnit.miningSubmarineModule.targetMiningRelayModule == null || controllableUnit.miningSubmarineModule.targetResourceToMine == null)
        {
            return "Cancelling Mining Instructions";
        }
        // The key is built from the resource type name, so a type X gives "_XResource"; the
        // localized name is then inserted into the default state text.
        string resource = LocalizationManager.Localize(string.Format("_{0}Resource", controllableUnit.miningSubmarineModule.targetResourceToMine.resourceType));
        return LocalizationManager.Localize(DefaultStateKey, resource);
    }
}
