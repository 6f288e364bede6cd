/*
 * Owns the list of all power grids and keeps building membership consistent as buildings are
 * placed, linked by power lines, destroyed or re-evaluated. It also tracks which grid the UI
 * shows. A grid starts at a generator and spreads through its power lines' in-range buildings and
 * linked lines by recursive AddBuildingToGrid calls. CombineGrids merges grids, and
 * ReevaluatePowerGrid splits one by rebuilding a grid per generator. Most changes to the list
 * rename grids by position and regenerate the lens menu's buttons. Update picks the displayed grid
 * each frame, and Initialise wires the events that feed that choice. Saving stores one PowerGrid
 * snapshot per grid in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using UnityEngine;

public class PowerGridManager : MonoBehaviour, ISaveable, IInitialise
{
    /// <summary>
    /// This factor is applied to generator fuel use during UV mode on grids that contain a light. A
    /// value of 1 restores normal consumption.
    /// </summary>
    public float uvModeFuelConsumptionMultiplier;
    private BuildingModule currentlySelectedBuilding;
    private BuildingModule closestBuilding;

    private PowerGrid currentlySelectedPowerGrid;

    /// <summary>
    /// The event fires only on an actual change, so Update can call this every frame without
    /// flooding listeners.
    /// </summary>
    private void SetSelectedPowerGrid(PowerGrid newGrid)
    {
        if (currentlySelectedPowerGrid == newGrid) return;
        currentlySelectedPowerGrid = newGrid;
        NewSelectedPowerGridEventHandler?.Invoke(this, currentlySelectedPowerGrid);
    }

    public event EventHandler<PowerGrid> NewSelectedPowerGridEventHandler;
    public event EventHandler<int> PowerGridCountEventHandler;

    public List<PowerGrid> allPowerGrids = new List<PowerGrid>();

    [Serializable]
    public struct SaveEntityData
    {
        public List<PowerGrid.SaveEntityData> saveEntityDatas;
    }

    /// <summary>
    /// Placement and click selection both go through OnBuildingRelatedUpdate, so the most recently
    /// placed or clicked building becomes the source for the selected grid.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        SceneReferenceController.SR.powerPriorityManager.PowerOutputEventHandler += OnPowerUpdate;
        SceneReferenceController.SR.objectPlacement.OnBuildingPlaced += OnBuildingRelatedUpdate;
        SceneReferenceController.SR.buildingManager.OnBuildingDestroyed += OnBuildingDestroyed;
        SceneReferenceController.SR.clickController.BuildingSelected += OnBuildingRelatedUpdate;
    }

    #region UI Utilities

    /// <summary>
    /// The shown grid is chosen in this order: the grid reachable from the selected building, then
    /// the grid of the building nearest the camera, then the first grid in the list. With no grids
    /// at all, the selection ends up null.
    /// </summary>
    public void Update()
    {
        if (currentlySelectedBuilding != null)
        {
            SetSelectedPowerGrid(GetSelectedPowerGrid(currentlySelectedBuilding));
            // It returns only when a grid was found. A selected building without a grid falls
            // through to the nearest-building lookup.
            if (currentlySelectedPowerGrid != null) return;
        }

        SetSelectedPowerGrid(GetSelectedPowerGrid(GetClosestBuilding()));

        if (currentlySelectedPowerGrid == null)
        {
            if (allPowerGrids.Count < 1) return;
            SetSelectedPowerGrid(allPowerGrids[0]);
        }
    }

    private void OnBuildingDestroyed(BuildingModule bm)
    {
        // Clearing the selection stops Update from querying a destroyed building.
        if (currentlySelectedBuilding == bm) currentlySelectedBuilding = null;
        PowerGridCountEventHandler?.Invoke(this, allPowerGrids.Count());
    }

    public void OnBuildingRelatedUpdate(BuildingModule bm)
    {
        currentlySelectedBuilding = bm;
        PowerGridCountEventHandler?.Invoke(this, allPowerGrids.Count());
    }

    private void OnPowerUpdate(object o, EventInfo value)
    {
        // The current grid is resent unchanged so listeners refresh the power figures they
        // display.
        NewSelectedPowerGridEventHandler?.Invoke(this, currentlySelectedPowerGrid);
    }

    /// <summary>
    /// This is a linear scan over every building. Because the comparison uses &gt;=, a tie keeps
    /// the building found first.
    /// </summary>
    private BuildingModule GetClosestBuilding()
    {
        var distance = Mathf.Infinity;
        closestBuilding = null;
        foreach (var b in SceneReferenceController.SR.buildingManager.buildingModules)
        {
            var d = SceneReferenceController.SR.cameraController.GetDistanceToBuilding(b);
            if (d >= distance) continue;
            closestBuilding = b;
            distance = d;
        }

        return closestBuilding;
    }

    /// <summary>
    /// This visited list is shared by one recursive search and is reset only when a search starts
    /// at depth 0.
    /// </summary>
    private List<TunnelModule> CheckedTunnels;
    /// <summary>
    /// The depth limit lets a search inspect the starting tunnel and tunnels at most two hops away.
    /// </summary>
    [SerializeField] private const int TunnelDepthMax = 2;

    /// <summary>
    /// The grid is resolved in this order: the building's own grid, then a search from its tunnel,
    /// then a search from the parent tunnel of its tunnel connection. Exceptions are swallowed and
    /// yield null. The local variable shadows the field, so this method never changes the selection
    /// itself.
    /// </summary>
    private PowerGrid GetSelectedPowerGrid(BuildingModule building)
    {
        PowerGrid currentlySelectedPowerGrid = null;
        if (building == null) return null;

        try
        {
            if (building.powerGridRef != null)
                currentlySelectedPowerGrid = building.powerGridRef;
            else if (building.tunnelModule != null)
                currentlySelectedPowerGrid = CheckTunnelForPowerGrid(building.tunnelModule);
            else if (building.tunnelConnectionModule != null && building.tunnelConnectionModule.parentTunnelModule != null)
                currentlySelectedPowerGrid = CheckTunnelForPowerGrid(building.tunnelConnectionModule.parentTunnelModule);
        }
        catch (Exception)
        {
        }

        return currentlySelectedPowerGrid;
    }

    /// <summary>
    /// The search is depth-first. It returns the first grid held by a building connected to this
    /// tunnel, or else recurses into unvisited neighbouring tunnels. For a chain T0–T1–T2–T3, depth
    /// 0 checks T0, depth 1 checks T1 and depth 2 checks T2, so T3 is never reached.
    /// </summary>
    private PowerGrid CheckTunnelForPowerGrid(TunnelModule tunnelModule, int depth = 0)
    {
        PowerGrid grid = null;
        if (depth == 0)
            CheckedTunnels = new List<TunnelModule>();

        CheckedTunnels.Add(tunnelModule);

        for (int i = 0; i < tunnelModule.connectedBuildingModules.Count; i++)
        {
            if (tunnelModule.connectedBuildingModules[i].powerGridRef != null)
            {
                grid = tunnelModule.connectedBuildingModules[i].powerGridRef;
                break;
            }
        }

        if (grid == null)
        {
            var filteredTunnels = tunnelModule.connectedTunnelModules.Where(x => !CheckedTunnels.Contains(x)).ToList();
            // The filter is recomputed after each call because the recursion marks more tunnels as
            // visited. The loop ends once every neighbour has been visited, and it never runs at
            // the maximum depth.
            while (filteredTunnels.Count() > 0 && depth < TunnelDepthMax)
            {
                grid = CheckTunnelForPowerGrid(filteredTunnels[0], depth + 1);
                if (grid != null) break;
                filteredTunnels = tunnelModule.connectedTunnelModules.Where(x => !CheckedTunnels.Contains(x)).ToList();
            }
        }

        return grid;
    }

    #endregion UI Utilities

    #region POWERGRID

    /// <summary>
    /// A joins B's grid only if A has no grid and B has one. A's connector target becomes the
    /// closest point on B's spline. If neither building has a grid, nothing happens.
    /// </summary>
    public void AquireGrid(BuildingModule buildingModuleA, BuildingModule buildingModuleB)
    {
        if (buildingModuleA.powerGridRef != null)
        {
            Debug.LogError($"{buildingModuleA.name} already has a Power Grid: {buildingModuleA.powerGridRef.powerGridName}");
            return;
        }
        
        if (buildingModuleB.powerGridRef != null)
        {
            var splineSample = buildingModuleB.GetComponentInChildren<SplineComputer>().Project(buildingModuleA.transform.position);
            buildingModuleA.powerSplineConnectorTargetPosition = splineSample.position;
            AddBuildingToGrid(buildingModuleB.powerGridRef, buildingModuleA);
        }
    }

    /// <summary>
    /// Unassigned in-range buildings and linked power lines are pulled into this line's grid.
    /// Buildings that already belong to any grid are left alone.
    /// </summary>
    public void RefreshPowerlineGridInformation(PowerLineModule powerLineModule)
    {
        if (powerLineModule.buildingModule.powerGridRef != null)
        {
            for (int i = 0; i < powerLineModule.inRangeBuildingModules.Count; ++i)
            {
                if (powerLineModule.inRangeBuildingModules[i].powerGridRef == null)
                {
                    AddBuildingToGrid(powerLineModule.buildingModule.powerGridRef, powerLineModule.inRangeBuildingModules[i]);
                }
            }

            for (int i = 0; i < powerLineModule.powerLineModules.Count; ++i)
            {
                if (powerLineModule.powerLineModules[i].buildingModule.powerGridRef == null)
                {
                    AddBuildingToGrid(powerLineModule.buildingModule.powerGridRef, powerLineModule.powerLineModules[i].buildingModule);
                }
            }
        }
    }

    /// <summary>
    /// The previous UID is reused unless it is null or another grid already holds it, in which case
    /// a new GUID is made. When a grid is split, the first new grid inherits the old UID and later
    /// ones find it taken.
    /// </summary>
    public void InitaliseNewGrid(PowerGrid powerGrid, string previousGridsUID = null)
    {
        powerGrid.powerGridUID = previousGridsUID == null || allPowerGrids.FirstOrDefault(x => x.powerGridUID == previousGridsUID) != null ? System.Guid.NewGuid().ToString() : previousGridsUID;
        allPowerGrids.Add(powerGrid);
        SetAllPowerGridNames();
    }


    public void DestroyPowerGrid(PowerGrid powerGrid)
    {
        allPowerGrids.Remove(powerGrid);
        SetAllPowerGridNames();
    }

    /// <summary>
    /// Names follow list position and wrap after Z, so the 27th grid is named A again. A grid's
    /// name changes whenever the list order changes.
    /// </summary>
    void SetAllPowerGridNames()
    {
        int index = 0;
        for (int i = 0; i < allPowerGrids.Count; ++i)
        {
            if (index > 25) index = 0;

            allPowerGrids[i].powerGridName = "Power Grid: #" + (char)('A' + index);
            index++;
        }
    }

    /// <summary>
    /// This requires that the building has no grid and that its powerGeneratorModule is non-null.
    /// The grid is registered first, then the building joins it, then its power lines are added and
    /// each line is refreshed to pull in nearby buildings.
    /// </summary>
    public void CreateNewGrid(BuildingModule buildingModule, string previousGridsUID = null)
    {

        //New Power grid implementation;
        if (buildingModule.powerGridRef != null)
        {
            Debug.LogError("Trying to create new grid for " + buildingModule.name + " bit it already belongs to grid: " + buildingModule.powerGridRef.powerGridName);
            return;
        }

        PowerGrid powerGrid = new PowerGrid();
        InitaliseNewGrid(powerGrid, previousGridsUID);

        if (buildingModule.powerGeneratorModule.powerLineModules.Count > 0)
        {
            // Each iteration overwrites the same target, so only the projection onto the last
            // power line remains.
            for (int i = 0; i < buildingModule.powerGeneratorModule.powerLineModules.Count; ++i)
            {
                var splineSample = buildingModule.powerGeneratorModule.powerLineModules[i].GetComponentInChildren<SplineComputer>().Project(buildingModule.transform.position);
                buildingModule.powerSplineConnectorTargetPosition = splineSample.position;
            }
        }

        // This must run before the next loop, which reads the powerGridRef that this call sets.
        AddBuildingToGrid(powerGrid, buildingModule);
        if (buildingModule.powerGeneratorModule.powerLineModules.Count > 0)
        {
            for (int i = 0; i < buildingModule.powerGeneratorModule.powerLineModules.Count; ++i)
            {
                AddBuildingToGrid(buildingModule.powerGridRef, buildingModule.powerGeneratorModule.powerLineModules[i].buildingModule);
            }
        }

        if (buildingModule.powerGeneratorModule.powerLineModules.Count > 0)
        {
            for (int i = 0; i < buildingModule.powerGeneratorModule.powerLineModules.Count; ++i)
            {
                RefreshPowerlineGridInformation(buildingModule.powerGeneratorModule.powerLineModules[i]);
            }
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.GeneratePowerGridUIButtons();
    }

    public void OnNewGridStart(BuildingModule buildingModule)
    {

    }


    /// <summary>
    /// This is a recursive flood fill through power lines. Recursion stops because a line already
    /// in the grid's powerLineModules is not expanded again. Tunnels and tunnel connections never
    /// join a grid directly.
    /// </summary>
    public void AddBuildingToGrid(PowerGrid powerGrid, BuildingModule buildingModule, bool searchForOtherBuildingsOnPowerline = true)
    {
        if (buildingModule.tunnelModule != null) return;
        if (buildingModule.tunnelConnectionModule != null) return;

        //If the module is anything other than a power line / generator it can only be one thing (only have one power grid)
        //  therefore destroy other power grids
        //Need to appear here so it runs before below if statement
        if (buildingModule.powerGridRef != null)
        {
            // A plain building may belong to only one grid. Leaving its old grid can dissolve that
            // grid when no generators remain in it.
            if (buildingModule.powerLineModule == null && buildingModule.powerGeneratorModule == null) 
                RemoveBuildingFromGrid(buildingModule.powerGridRef, buildingModule);
        }

        buildingModule.powerGridRef = powerGrid;

        if (buildingModule.powerLineModule != null)
        {
            // This Contains check is the guard that ends the recursion.
            if (!powerGrid.powerLineModules.Contains(buildingModule.powerLineModule))
            {
                powerGrid.powerLineModules.Add(buildingModule.powerLineModule);
                RefreshPowerlineGridInformation(buildingModule.powerLineModule);

                // CombineGrids passes false because it moves whole grids and needs no search.
                if (searchForOtherBuildingsOnPowerline)
                {
                    for (int i = 0; i < buildingModule.powerLineModule.inRangeBuildingModules.Count; i++)
                    {
                        var splineSample = buildingModule.powerLineModule.GetComponentInChildren<SplineComputer>().Project(buildingModule.powerLineModule.inRangeBuildingModules[i].transform.position);
                        buildingModule.powerLineModule.inRangeBuildingModules[i].powerSplineConnectorTargetPosition = splineSample.position;
                        
                        var bm = buildingModule.powerLineModule.inRangeBuildingModules[i];
                        AddBuildingToGrid(powerGrid, bm);
                    }

                    for (int i = 0; i < buildingModule.powerLineModule.powerLineModules.Count; i++)
                    {
                        AddBuildingToGrid(powerGrid, buildingModule.powerLineModule.powerLineModules[i].buildingModule);
                    }
                }
            }
        }

        // A building that neither needs power nor carries a line or generator still gets
        // powerGridRef but is not listed.
        if (!powerGrid.buildingModules.Contains(buildingModule))
        {
            if (buildingModule.requiresPower || buildingModule.powerLineModule != null || buildingModule.powerGeneratorModule != null)
                powerGrid.buildingModules.Add(buildingModule);
        }

        if (buildingModule.powerGeneratorModule != null)
        {
            if (!powerGrid.powerGeneratorModules.Contains(buildingModule.powerGeneratorModule))
                powerGrid.powerGeneratorModules.Add(buildingModule.powerGeneratorModule);
        }
    }

    public SplinePoint CreateSplinePoint(Vector3 position)
    {
        return new SplinePoint
        {
            position = position,
            normal = Vector3.up,
            size = 1,
            color = Color.white
        };
    }

    /// <summary>
    /// The connector object is destroyed and its renderer reference cleared. CombineGrids keeps the
    /// target position so a moved building keeps its connection point.
    /// </summary>
    private void DestroyBuildingPowerConnectorSpline(BuildingModule buildingModule, bool resetTargetPos = true)
    {
        if (buildingModule.powerSplineConnector != null)
        {
            Destroy(buildingModule.powerSplineConnector);
            buildingModule.powerLineConnectorMeshRenderer = null;
            if (resetTargetPos) 
                buildingModule.powerSplineConnectorTargetPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// If no generators remain, every remaining member is detached and the grid is dropped. The
    /// final clear of the removed building's reference runs either way.
    /// </summary>
    public void RemoveBuildingFromGrid(PowerGrid powerGrid, BuildingModule buildingModule)
    {
        powerGrid.buildingModules.Remove(buildingModule);
        if (buildingModule.powerGeneratorModule != null) powerGrid.powerGeneratorModules.Remove(buildingModule.powerGeneratorModule);
        if (buildingModule.powerLineModule != null) powerGrid.powerLineModules.Remove(buildingModule.powerLineModule);
        DestroyBuildingPowerConnectorSpline(buildingModule, true);

        if (powerGrid.powerGeneratorModules.Count <= 0)
        {
            for (int i = 0; i < powerGrid.buildingModules.Count; ++i)
            {
                powerGrid.buildingModules[i].powerGridRef = null;
            }

            DestroyPowerGrid(powerGrid);
            SceneReferenceController.SR.menuController.menuControllerLenses.GeneratePowerGridUIButtons();
        }

        buildingModule.powerGridRef = null;
    }

    /// <summary>
    /// The surviving grid is the one earliest in allPowerGrids, and grids not in that list are
    /// ignored. For a list [G0, G1, G2] and input [G2, G1], G1 survives and G2's buildings move
    /// into it.
    /// </summary>
    public void CombineGrids(List<PowerGrid> powerGrids)
    {
        //Find the first valid grid

        PowerGrid combinedGrid = null;

        Dictionary<int, PowerGrid> valid = new Dictionary<int, PowerGrid>();
        foreach (var g in powerGrids)
        {
            if (allPowerGrids.Contains(g)) valid.Add(allPowerGrids.IndexOf(g), g);
        }

        List<KeyValuePair<int, PowerGrid>> dic = valid.OrderBy(x => x.Key)
            .ToList()
            .ToList();

        combinedGrid = dic.Count > 0 ? dic[0].Value : null;

        if (combinedGrid == null)
        {
            Debug.LogError("None of the power grids provided are present.");
            return;
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.GeneratePowerGridUIButtons();
        List<KeyValuePair<int, PowerGrid>> gridsToCombine = dic.Where(x => x.Value != combinedGrid).ToList();

        // When overrideCombine is true, buildings are not moved, but the other grids are still
        // destroyed below.
        if (!overrideCombine)
        {
            for (int j = 0; j < gridsToCombine.Count; j++)
            {
                // The loop runs backwards because moving a plain building removes it from the
                // source list, and counting down keeps the indices valid.
                for (int i = gridsToCombine[j].Value.buildingModules.Count - 1; i >= 0; --i)
                {
                    DestroyBuildingPowerConnectorSpline(gridsToCombine[j].Value.buildingModules[i],false);
                    AddBuildingToGrid(combinedGrid, gridsToCombine[j].Value.buildingModules[i], false);
                }
            }
        }

        if (combinedGrid.buildingModules.Count <= 0)
        {
            Debug.LogError("CombineGrids has created a grid with 0 buildings");
        }

        foreach (var g in gridsToCombine)
        {
            DestroyPowerGrid(g.Value);
        }



        SceneReferenceController.SR.menuController.menuControllerLenses.GeneratePowerGridUIButtons();
    }

    /// <summary>
    /// The grid is split by detaching every member and rebuilding a grid from each of its
    /// generators, which then reattach buildings through their power lines. After that, grids
    /// containing a Central Hub move to the front of the list, so they are named first.
    /// </summary>
    public void ReevaluatePowerGrid(PowerGrid powerGrid)
    {
        var generators = powerGrid.buildingModules.Where(x => x.powerGeneratorModule != null).ToList();
        var previousGridUID = powerGrid.powerGridUID;

        foreach (var x in powerGrid.buildingModules)
        {
            x.powerGridRef = null;
            DestroyBuildingPowerConnectorSpline(x);
        }

        foreach (var g in generators)
        {
            g.powerGridRef = null;
        }

        // The old grid is removed before CreateNewGrid so that its UID is free to reuse.
        // DestroyPowerGrid then only renames the grids.
        allPowerGrids.Remove(powerGrid);

        foreach (var g in generators)
        {
            CreateNewGrid(g, previousGridUID);
        }

        DestroyPowerGrid(powerGrid);

        List<PowerGrid> tempPowerGridList = new List<PowerGrid>();
        List<PowerGrid> centralHubGridsToOrder = new List<PowerGrid>();
        List<PowerGrid> restOfTheGrids = new List<PowerGrid>();

        foreach (var g in allPowerGrids)
        {
            if (g.buildingModules.Any(x => x.buildingType == BuildingTypesEnum.CentralHub))
            {
                centralHubGridsToOrder.Add(g);
            }
            else
            {
                restOfTheGrids.Add(g);
            }
        }

        tempPowerGridList.AddRange(centralHubGridsToOrder);
        tempPowerGridList.AddRange(restOfTheGrids);

        allPowerGrids = tempPowerGridList;
        SetAllPowerGridNames();
        SceneReferenceController.SR.menuController.menuControllerLenses.GeneratePowerGridUIButtons();
    }

    /// <summary>
    /// Grids without a name are skipped. Demand sums the required power of every active member,
    /// generators included, while output counts only active generators. For example, an active
    /// generator with output 100 and requirement 5 plus an active factory requiring 40 gives output
    /// 100 and demand 45.
    /// </summary>
    public void CalculateGridPowerInformation(PowerGrid powerGrid)
    {
        if (powerGrid.powerGridName == null) return;

        powerGrid.totalGridPowerOutput = 0;
        powerGrid.totalGridPowerDemand = 0;

        for (int i = 0; i < powerGrid.buildingModules.Count; ++i)
        {
            if (powerGrid.buildingModules[i].BuildingActivityToggle)
            {
                powerGrid.totalGridPowerDemand += powerGrid.buildingModules[i].RequiredPower;
                if (powerGrid.buildingModules[i].powerGeneratorModule != null)
                {
                    powerGrid.totalGridPowerOutput += powerGrid.buildingModules[i].powerGeneratorModule.PowerOutput;
                }
            }
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.UpdatePowerGridInformation(powerGrid);
    }

    //Logic for UV mode - During UV mode fuel is consumed faster on grids with lights
    
    public void UVModePowerBoost(bool isOn)
    {
        // The multiplier is applied to every generator on each grid with at least one light. The
        // break stops after the first light, so each grid is processed once. Burn time and
        // emergency mode are then rechecked.
        for (int i = 0; i < allPowerGrids.Count; i++)
        {
            for (int j = 0; j < allPowerGrids[i].buildingModules.Count; j++)
            {
                if (allPowerGrids[i].buildingModules[j].lightModule != null)
                {
                    //Scale fuel consumption
                    for (int k = 0; k < allPowerGrids[i].powerGeneratorModules.Count; k++)
                    {
                        allPowerGrids[i].powerGeneratorModules[k].SetFuelConsumptionMultiplier(isOn ? uvModeFuelConsumptionMultiplier : 1);
                    }

                    break;
                }
            }
        }
        
        SceneReferenceController.SR.powerManager.GetTotalRemainingBurnTime();
        SceneReferenceController.SR.powerPriorityManager.EmergencyModeCheck();
    }

    #endregion POWERGRID

    //Saveable and loadable interface
    #region SAVING

    public object SaveData()
    {
        // Snapshots follow the order of allPowerGrids, so loading restores that order.
        var saveDatas = new List<PowerGrid.SaveEntityData>();
        for (int i = 0; i < allPowerGrids.Count; ++i)
        {
            saveDatas.Add((PowerGrid.SaveEntityData) allPowerGrids[i].SaveData());
        }

        SaveEntityData saveEntityData = new SaveEntityData
        {
            saveEntityDatas = saveDatas
        };
        return saveEntityData;
    }

    public void LoadData(object loadData)
    {
        // Grids are appended without clearing the list, and their names come from the saved data
        // rather than from SetAllPowerGridNames.
        SaveEntityData data = (SaveEntityData) loadData;

        for (int i = 0; i < data.saveEntityDatas.Count; ++i)
        {
            PowerGrid powerGrid = new PowerGrid();
            powerGrid.LoadData(data.saveEntityDatas[i]);
            allPowerGrids.Add(powerGrid);
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.GeneratePowerGridUIButtons();
    }

    #endregion

    /// <summary>
    /// This returns the first active generator building in member order, or null if there is none.
    /// </summary>
    public BuildingModule GetFirstPowerGen(PowerGrid powerGrid)
    {
        for (int i = 0; i < powerGrid.buildingModules.Count; i++)
        {
            if (powerGrid.buildingModules[i].BuildingActivityToggle && powerGrid.buildingModules[i].powerGeneratorModule != null)
            {
                return powerGrid.buildingModules[i];
            }
        }

        return null; // Return null if no active powerGeneratorModule is found
    }

    public GameObject powerSpline;
    /// <summary>
    /// When true, CombineGrids drops the other grids without moving their buildings.
    /// </summary>
    public bool overrideCombine;
}
