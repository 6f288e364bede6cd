/*
 * Handles a unit that has stopped at a position, with behaviour split by submarine type.
 * Exploration units report reaching an active expedition target on entry and leave the per-update
 * decision to the manager. Transportation units call the arrival handling of the target building's
 * dock on entry. They then either embark crew and head for the route's destination dock with the
 * depart-crew state queued, or go idle. Other submarine types stay in this state.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class ControllableUnitWaitAtPositionState : IControllable
{
    public string stateDescription = "Waiting";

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

    public string DefaultStateKey
    {
        get { return "_ControllableUnitWaitingAtPositionStateText"; }
    }

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        switch (controllableUnit.submarineType)
        {
            case SubmarineType.Exploration:
                // Exploration units get their next state from the manager, not from this class.
                return controllableUnit.controllableUnitManager.OnUpdateExplorationWaitAtPositionState(controllableUnit);
            case SubmarineType.Transportation:
                // Transportation units always get the moving state here, relying on OnEnterState
                // to have set the new destination.
                return controllableUnit.controllableUnitManager.controllableUnitMovingToDestinationState;
            default:
                return controllableUnit.CurrentState;
        }
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {

    }

    public void OnEnterState(ControllableUnit controllableUnit)
    {
        switch (controllableUnit.submarineType)
        {
            case SubmarineType.Exploration:
                // Only an active, unfinished expedition reports its target reached, so a completed
                // expedition waiting here does not report again.
                if (controllableUnit.explorationSubmarineModule.expeditionActive && !controllableUnit.explorationSubmarineModule.expeditionCompleted)
                {
                    SceneReferenceController.SR.explorationManager.ExpeditionTargetReached(controllableUnit);
                }

                break;

            case SubmarineType.Transportation:
                // Transport needs a dock on the target building; without one the unit is assigned
                // idle.
                if (controllableUnit.targetBuildingModule.dockModule != null)
                {
                    controllableUnit.transportationSubmarineModule.OnArrival(controllableUnit.targetBuildingModule.dockModule);

                    // Both route destination fields must be set. Crew embark first; the
                    // destination is then the point on the destination dock's building collider
                    // nearest the unit, and the depart-crew state is registered for arrival.
                    if (controllableUnit.transportationSubmarineModule.currentTransportationRoute.destinationDock != null && controllableUnit.transportationSubmarineModule.currentTransportationRoute.destinationBuildingModule != null)
                    {
                        SceneReferenceController.SR.crewManager.crewNavigationManager.EmbarkCrewFromDock(controllableUnit.transportationSubmarineModule.currentTransportationRoute);
                        SceneReferenceController.SR.controllableUnitManager.SetDestination(controllableUnit, controllableUnit.transportationSubmarineModule.currentTransportationRoute.destinationDock.buildingModule.buildingVolumeCollider.ClosestPoint(controllableUnit.transform.position));
                        SceneReferenceController.SR.controllableUnitManager.SetReachedDestinationState(controllableUnit, SceneReferenceController.SR.controllableUnitManager.controllableUnitDepartCrewState);
                    }
                    else
                    {
                        // AssignState switches the unit to idle from inside this entry call.
                        SceneReferenceController.SR.controllableUnitManager.AssignState(controllableUnit, SceneReferenceController.SR.controllableUnitManager.controllableUnitIdleState);
                    }
                }
                else
                {
                    SceneReferenceController.SR.controllableUnitManager.AssignState(controllableUnit, SceneReferenceController.SR.controllableUnitManager.controllableUnitIdleState);
                }
                break;
            default:
                break;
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
