/*
 * Runs a dock building that hands out docking points to submarines, queues crew transport routes,
 * and can draw lines to every other dock. GetNextFreeDockingPoint claims the first free point and
 * returns its index, or -1 when none is free; the caller later passes that index to
 * FreeUpDockingPointByIndex to release it. Finishing construction raises the global submarine
 * limit by the number of points, and destroying a finished dock lowers it by the same amount and
 * warps any queued crew to their destinations. Save and load keep only each point's free flag, by
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Describes one crew trip through docks; ResolvePendingRoutes reads only crew and
/// destinationBuildingModule.
/// </summary>
public class TransportationRoute
{
    public Crew crew;
    public DockModule originDock;
    public DockModule destinationDock;
    public BuildingModule originBuilding;
    public BuildingModule destinationBuildingModule;

    int priority = 1;
}

public class DockModule : MonoBehaviour, IBuildingFunctions, ISaveable
{
    public BuildingModule buildingModule;

    public List<DockingPoint> dockingPoints;

    /// <summary>
    /// Routes wait here until ResolvePendingRoutes warps each crew member and empties the queue.
    /// </summary>
    public Queue<TransportationRoute> pendingRoutes = new Queue<TransportationRoute>();

    public List<LineRenderer> lineRenderers = new List<LineRenderer>();

    public void AddToQueue(TransportationRoute transportationRoute)
    {
        pendingRoutes.Enqueue(transportationRoute);
    }

    public void IsRouteAvailable(BuildingModule originBuildingModule, BuildingModule destinationBuildingModule)
    {}

    public void ActivateRoutesLineRenderer()
    {
        // The scene is searched on every call, and one two-point line is drawn from this dock to
        // each other dock.
        DockModule[] docks = UnityEngine.Object.FindObjectsOfType<DockModule>();

        for (int i = 0; i < docks.Length; i++)
        {
            if (docks[i] == this)
            {
                continue;
            }
  
            LineRenderer helper = UnityEngine.Object.Instantiate(SceneReferenceController.SR.controllableUnitManager.pathLineRenderer, Vector3.zero, Quaternion.identity);
            helper.positionCount = 2;
            // Each line is kept in lineRenderers so DeactivateRoutesLineRenderer can destroy it.
            this.lineRenderers.Add(helper);

            helper.startWidth = SceneReferenceController.SR.controllableUnitManager.pathLinerendererWidth;
            helper.endWidth = SceneReferenceController.SR.controllableUnitManager.pathLinerendererWidth;

            helper.SetPosition(0, this.transform.position); 
            helper.SetPosition(1, docks[i].transform.position);
        }
    }

    public void DeactivateRoutesLineRenderer()
    {
        for (int i = lineRenderers.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(lineRenderers[i]);
        }
    }

    public int GetNextFreeDockingPoint()
    {
        int rtnvalue = -1;

        for (int i = 0; i < dockingPoints.Count; i++)
        {
            if (dockingPoints[i].isFree == true)
            {
                rtnvalue = i;
                break;
            }
        }

        // The entry is copied out, marked taken and written back to the list, so the claim is
        // stored in the list.
        if (rtnvalue > -1)
        {
            DockingPoint tmp = dockingPoints[rtnvalue];
            tmp.isFree = false;
            dockingPoints[rtnvalue] = tmp;
        }

        return rtnvalue;
    }

    public Vector3 GetDockingPointPosition(int index)
    {
        // Any out-of-range index, including the -1 from a failed claim, uses the fallback. Integer
        // Random.Range excludes its upper bound, so the lift is 10 to 29 m.
        if (index > -1 && index < dockingPoints.Count)
        {
            return dockingPoints[index].pos.position;
        }
        else
        {
            // if no available docking point, get random and move up and above by 10-30 meters..   
            Vector3 randomPos = dockingPoints[UnityEngine.Random.Range(0, dockingPoints.Count)].pos.position;
            return new Vector3(randomPos.x, randomPos.y + UnityEngine.Random.Range(10, 30), randomPos.z);
        }
    }

    public void FreeUpDockingPointByIndex(int index)
    {
        // Out-of-range indexes are ignored, so passing back -1 from a failed claim does nothing.
        if (index < 0 || index > dockingPoints.Count - 1)
        {
            return;
        }

        DockingPoint tmp = dockingPoints[index];
        tmp.isFree = true;
        dockingPoints[index] = tmp;
    }

    public void ResolvePendingRoutes()
    {
        foreach (TransportationRoute tr in pendingRoutes) 
        {
            // Each queued crew member is moved straight to the destination building, and the queue
            // is cleared once all have been moved.
            SceneReferenceController.SR.crewManager.crewNavigationManager.WarpCrewToDestination(tr.destinationBuildingModule, tr.crew.crewObject);
        }
        this.pendingRoutes.Clear(); 
    }

    public void OnPrePlacement()
    {
        
    }

    public void OnCancelPrePlacement()
    {
        
    }

    public void OnPlacementComplete()
    {
        
    }

    public void OnConstructionComplete()
    {
        // Each docking point allows one more submarine.
        SceneReferenceController.SR.controllableUnitManager.AddToMaxSubmarineAmount(dockingPoints.Count);
    }

    public void OnFunctional()
    {
        
    }

    public void OnNonFunctional()
    { }

    public void OnSelect()
    { }

    public void OnDeselect()
    { }

    public void OnDestroyBuilding()
    {
        // The limit is lowered only if construction finished, which matches the increase made in
        // OnConstructionComplete.
        if (buildingModule.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            SceneReferenceController.SR.controllableUnitManager.AddToMaxSubmarineAmount(-dockingPoints.Count);
        }

        // Crew still queued are warped to their destinations so they are not left waiting at a
        // dock that is gone.
        this.ResolvePendingRoutes();
    }

    public void OnNoEnergy()
    {
        
    }

    public void OnNoOxygen()
    {
        
    }

    public void OnManualPowerToggle(bool toggle)
    { }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    { }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    { }

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    [Serializable]
    public struct SavableEntityData
    {
        public List<bool> dockingPointAvailability;
    }

    public object SaveData()
    {
        // One flag per docking point, stored in list order.
        List<bool> temp = new List<bool>(0);

        for (int i = 0; i < dockingPoints.Count; i++)
        {
            temp.Add(dockingPoints[i].isFree);
        }

        SavableEntityData entityData = new SavableEntityData
        {
            dockingPointAvailability = temp
        };

        return entityData;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData saveEntityData = (SavableEntityData)loadData;

        // Flags are restored by index, so the saved list must not be longer than dockingPoints;
        // positions keep the scene's transforms.
        for (int i = 0; i < saveEntityData.dockingPointAvailability.Count; i++)
        {
            dockingPoints[i] = new DockingPoint
            {
                isFree = saveEntityData.dockingPointAvailability[i],
                pos = dockingPoints[i].pos
            };
        }
    }
}
