/*
 * Moves a unit to its stored destinationPosition. Once pathfinding reports the target reached, it
 * clears the path and its line renderer and hands the unit to whatever state is held in
 * onDestinationReachedState. Other states, such as the mining and waiting states, register that
 * follow-up state before switching here. This lets one moving state lead into several different
 * arrival behaviours.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class ControllableUnitMovingToDestinationState : IControllable
{
    public string stateDescription = "Moving to destination";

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
        get { return "_ControllableUnitMovingToDestinationStateText"; }
    }

    public IControllable OnUpdateState(ControllableUnit controllableUnit)
    {
        // While travelling, the method returns the unit's CurrentState rather than this instance.
        if (controllableUnit.movingObjectPathfinding.targetReached)
        {
            return OnReachedDestination(controllableUnit);
        }
        else
        {
            return controllableUnit.CurrentState;
        }
    }

    public string SetControllableUnitText(ControllableUnit controllableUnit)
    {

        // Text is chosen by priority: a trip to the home building first, then a stockpile trip,
        // then a mining target, then any other target building. Anything unmatched falls through
        // to the default key.
        if (controllableUnit.targetBuildingModule == controllableUnit.homeBuildingModule)
        {
            // Exploration units heading home show en-route text until the expedition is completed,
            // and returning-to-base text after that.
            if (controllableUnit.explorationSubmarineModule != null)
            {
                if (!controllableUnit.explorationSubmarineModule.expeditionCompleted)
                {
                    string destinationName = "Expedition Site";
                    return LocalizationManager.Localize("_ControllableUnitEnRouteToText", destinationName);
                }
                else
                {
                    return LocalizationManager.Localize("_ControllableUnitReturningToBaseText");
                }
            }
            else
            {
                return LocalizationManager.Localize("_ControllableUnitReturningToBaseText");
            }
        }

        if (controllableUnit.targetStockPile != null)
        {
            // Non-drone units name their first held resource. A non-drone with an empty hold
            // matches none of the three checks; because the branches below are else-ifs, it gets
            // the default text.
            if (controllableUnit.allHoldingResources.Count>0)
            {
                if (controllableUnit.submarineType != SubmarineType.ConstructionDrone)
                {
                    string resource = LocalizationManager.Localize(string.Format("_{0}Resource", controllableUnit.allHoldingResources[0].resourceType));
                    return LocalizationManager.Localize("_ControllableUnitDeliverResourceToStockpileText", resource);
                }
            }
            if (controllableUnit.submarineType == SubmarineType.ConstructionDrone && controllableUnit.allHoldingResources.Count < 1)
            {
                return LocalizationManager.Localize("_ControllableUnitCollectConstructionResourcesText");
            }
            if (controllableUnit.submarineType == SubmarineType.ConstructionDrone && controllableUnit.allHoldingResources.Count > 0)
            {
                return LocalizationManager.Localize("_ControllableUnitDeliverConstructionResourcesText");
            }
           
        }
        else if (controllableUnit.miningSubmarineModule)
        {
            // The module and its target are tested through their implicit bool conversion, so a
            // missing target falls through to the default text.
            if (controllableUnit.miningSubmarineModule.targetResourceToMine)
            {
                string resource = LocalizationManager.Localize(string.Format("_{0}Resource", controllableUnit.miningSubmarineModule.targetResourceToMine.resourceType));
                return LocalizationManager.Localize("_ControllableUnitEnRouteToText", resource);
            }
        }
        else if (controllableUnit.targetBuildingModule != null)
        {
            // Building names come from a key built from the building type, so a type X gives
            // "_XNameText".
            string buildingName = LocalizationManager.Localize(string.Format("_{0}NameText", controllableUnit.targetBuildingModule.buildingType));
            return LocalizationManager.Localize("_ControllableUnitEnRouteToText", buildingName);
        }


        return LocalizationManager.Localize(DefaultStateKey);
    }

    public void OnExitState(ControllableUnit controllableUnit)
    {

    }

    public void OnEnterState(ControllableUnit controllableUnit)
    {
        //if leaving dock to head somewhere else, free it up
        if (controllableUnit.targetBuildingModule != controllableUnit.homeBuildingModule)
        {
            controllableUnit.ExitDockingPoint();
        }

        // A path is requested on every entry, including home-bound trips that keep the dock.
        controllableUnit.SetDestinationPos(controllableUnit.destinationPosition);
    }

    public IControllable OnReachedDestination(ControllableUnit controllableUnit)
    {
        // The path and its line renderer are cleared before handing over, so the next state starts
        // with no route shown.
        controllableUnit.movingObjectPathfinding.SetPath(null);
        controllableUnit.DeactivatePathLinerenderer();
        return controllableUnit.onDestinationReachedState;        
    }

    public void OnLoad(ControllableUnit controllableUnit)
    {
        // Loading only requests the path again; unlike entry, it never calls ExitDockingPoint.
        controllableUnit.SetDestinationPos(controllableUnit.destinationPosition);
    }
}
