/*
 * Keeps a construction unit repairing its target building. Entering marks the building as
 * Repairing and resets its repair timer to the full timeToRepair. Each update drops the unit to
 * idle if the target is gone or has reverted to Damaged. Leaving clears the construction module's
 * repairTarget.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class ControllableUnitRepairingState : IControllable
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

    private string stateDescription = "Repairing";

    public string DefaultStateKey
    {
        get { return "_ControllableUnitRepairingText"; }
    }

    public void OnEnterState(ControllableUnit controllableUnit)
    {
        // Entry assumes targetBuildingModule is set, and exit assumes constructionSubmarineModule
        // is set; neither is checked for null.
        controllableUnit.targetBuildingModule.currentBuildingIntegrityState = BuildingModule.BuildingIntegrityState.Repairing;
        // Re-entering the state restarts the timer from the full duration.
        controllableUnit.targetBuildingModule.RemainingTimeToRepair = controllableUnit.targetBuildingModule.timeToRepair;
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {
        controllableUnit.constructionSubmarineModule.repairTarget = null;
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
    }

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        if (controllableUnit.targetBuildingModule != null)
        {
            // Any integrity state other than Damaged, including Repairing, keeps the unit here.
            if (controllableUnit.targetBuildingModule.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Damaged)
            {
                return controllableUnit.controllableUnitManager.controllableUnitIdleState;
            }
            else
            {
                return controllableUnit.CurrentState;
            }
        }
        else
        {
            return controllableUnit.controllableUnitManager.controllableUnitIdleState;
        }
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {
        return LocalizationManager.Localize(DefaultStateKey);
    }
}
