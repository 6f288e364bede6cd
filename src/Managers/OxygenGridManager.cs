/*
 * Maintains oxygen grids: groups of connected buildings sharing one air quality value and lists of
 * generators and tunnels. AddBuildingToGrid spreads a grid outward through tunnels and adjacent
 * buildings, claiming every reached building that has no grid. Removing a building dissolves its
 * whole grid and rebuilds a grid from each former generator. CombineGrids merges several grids
 * into a fresh one. Each frame, Update selects the selected building's grid, or else the grid of
 * the gridded building closest to the camera. It raises the tab event only when that grid changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OxygenGridManager : MonoBehaviour, ISaveable, IInitialise
{
    #region Event Declerations
    public event EventHandler<OxygenGrid> NewSelectedOxygenGridEventHandler;               //For UI Tab updating
    public event EventHandler<int> OxygenGridCountEventHandler;                            //Generating New UI Buttons
    public event EventHandler<int> OxygenGridCountWithDeficitEventHandler;                 //Show's notification on UI Tab Button
    public Action BuildingRemovedFromGrid;
    #endregion

    #region Variables
    public List<OxygenGrid> allOxygenGrids = new List<OxygenGrid>();
    /// <summary>
    /// Set by placement and selection events. While it is non-null, Update follows its grid instead
    /// of the closest building's grid.
    /// </summary>
    private BuildingModule currentlySelectedBuilding;
    private BuildingModule closestBuilding;
    private OxygenGrid currentlySelectedOxygenGrid;
    #endregion

    private void SetSelectedOxygenGrid(OxygenGrid newGrid)
    {
        // Update calls this every frame; the check keeps the UI event to actual changes.
        if (currentlySelectedOxygenGrid == newGrid)
            return;

        currentlySelectedOxygenGrid = newGrid;
        NewSelectedOxygenGridEventHandler?.Invoke(this, currentlySelectedOxygenGrid);              //Event for updating Tab with new information
    }

    #region Event Hooks
    public void Initialise(bool isLoaded)
    {
        SceneReferenceController.SR.oxygenManager.OxygenOutputEventHandler += OnOxygenUpdate;            //Update tab information on new oxygen gen output
        SceneReferenceController.SR.objectPlacement.OnBuildingPlaced += OnBuildingRelatedUpdate;         //Update Tab information
        SceneReferenceController.SR.buildingManager.OnBuildingDestroyed += OnBuildingDestroyed;          //Update Tab information
        SceneReferenceController.SR.clickController.BuildingSelected += OnBuildingRelatedUpdate;         //Update tab information on new building selecte
    }

    private void OnBuildingDestroyed(BuildingModule bm)
    {
        NewSelectedOxygenGridEventHandler?.Invoke(this, currentlySelectedOxygenGrid);                    //Event for updating Tab with new information

        OxygenGridCountEventHandler?.Invoke(this, allOxygenGrids.Count());                              //Event for generating new UI Buttons
    }

    private void OnBuildingRelatedUpdate(BuildingModule bm)
    {
        currentlySelectedBuilding = bm;

        OxygenGridCountEventHandler?.Invoke(this, allOxygenGrids.Count());                              //Event for generating new UI Buttons
    }
    #endregion

    private void Update()
    {
        if (currentlySelectedBuilding != null)
        {
            SetSelectedOxygenGrid(GetOxygenGrid(currentlySelectedBuilding));
            return;
        }

        SetSelectedOxygenGrid(GetOxygenGrid(GetClosestBuilding()));
    }

    /// <summary>
    /// Makes a linear scan over buildings that have a grid. The strict comparison keeps the first
    /// building on distance ties. Returns null when no building has a grid, and GetOxygenGrid then
    /// returns null too.
    /// </summary>
    private BuildingModule GetClosestBuilding()
    {
        float smallestDistance = Mathf.Infinity;
        closestBuilding = null;

        foreach (BuildingModule building in SceneReferenceController.SR.buildingManager.buildingModules)
        {
            if (building.oxygenGridRef != null)
            {
                float distance = SceneReferenceController.SR.cameraController.GetDistanceToBuilding(building);
                if (distance < smallestDistance)
                {
                    closestBuilding = building;
                    smallestDistance = distance;
                }
            }
        }

        return closestBuilding;
    }

    private void OnOxygenUpdate(object o, EventInfo value)
    {
        NewSelectedOxygenGridEventHandler?.Invoke(this, currentlySelectedOxygenGrid);
    }


    /// <summary>
    /// A null module gives null, and a building with its own grid gives that grid. A power line
    /// borrows the grid of the first in-range building that has one, in list order. Anything else
    /// gives null.
    /// </summary>
    public OxygenGrid GetOxygenGrid(BuildingModule module)
    {
        OxygenGrid outGrid = null;
        if (module == null)
            return outGrid;

        //building which has an oxygen grid reference
        if (module.oxygenGridRef != null)
        {
            outGrid = module.oxygenGridRef;
            return outGrid;
        }

        //building which has no oxygen grid reference (powerlines)
        if (module.powerLineModule != null)
        {
            if (module.powerLineModule.inRangeBuildingModules.Count > 0)
            {
                for (int i = 0; i < module.powerLineModule.inRangeBuildingModules.Count; i++)
                {
                    if (module.powerLineModule.inRangeBuildingModules[i].oxygenGridRef != null)
                    {
                        outGrid = module.powerLineModule.inRangeBuildingModules[i].oxygenGridRef;
                        break;
                    }
                }
            }
        }

        return outGrid;
    }

    //new oxygengrid intaliser for building creation/grid deletion. This is not for new grid creation from combining/building creation*
    //Building creation when building in range needs to keep the same grid name
    private void InitaliseNewGrid(OxygenGrid oxygenGrid, string previousGridsUID = null)
    {
        // A new GUID is used unless a previous UID is given and no current grid still holds it. On
        // re-evaluation the old grid is destroyed first, so the first rebuilt grid keeps the old
        // UID, and a second one finds it taken and gets a new GUID.
        oxygenGrid.OxygenGridUID = previousGridsUID == null || allOxygenGrids.FirstOrDefault(x => x.OxygenGridUID == previousGridsUID) != null ? Guid.NewGuid().ToString() : previousGridsUID;
        // Starts from 100; AddBuildingToGrid then adds the modifier of each fully functional
        // member.
        oxygenGrid.AirQuality = 100;

        allOxygenGrids.Add(oxygenGrid);

        SetAllOxygenGridNames();
    }

    public void DestroyGrid(OxygenGrid oxygenGrid)
    {
        allOxygenGrids.Remove(oxygenGrid);
        SetAllOxygenGridNames();
    }

    /// <summary>
    /// Names follow list position, so removing one grid renames every grid after it.
    /// </summary>
    void SetAllOxygenGridNames()
    {
        int alphabetIndex = 0;

        for (int i = 0; i < allOxygenGrids.Count; i++)
        {
            // Letters wrap after Z. Position 0 gets 65, 'A'; position 26 resets to 0 and is named
            // 'A' again.
            if (alphabetIndex > 25)     //reset alphabet index
                alphabetIndex = 0;

            allOxygenGrids[i].OxygenGridName = "Oxygen Grid: #" + (char)(65 + alphabetIndex); ;
            alphabetIndex++;
        }
    }

    public void CreateNewGrid(BuildingModule buildingModule, string previousGridsUID = null)
    {
        // Refuses a building that already has a grid, logging the grid it belongs to.
        if (buildingModule.oxygenGridRef != null)
        {
            Debug.LogError($"Trying to create new O2 grid for {buildingModule.name} bit it already belongs to grid: {buildingModule.oxygenGridRef.OxygenGridName}");
            return;
        }

        OxygenGrid newGrid = new OxygenGrid();
        InitaliseNewGrid(newGrid, previousGridsUID);
        buildingModule.oxygenGridRef = newGrid;
        AddBuildingToGrid(newGrid, buildingModule);

        SceneReferenceController.SR.menuController.menuControllerLenses.GenerateOxygenGridUIButtons();
    }

    #region Addition To Grids
    public void AddBuildingToGrid(OxygenGrid oxygenGrid, BuildingModule buildingModule)
    {
        if (buildingModule == null)
        {
            Debug.LogError("Tried to add Null buildingmodule to an OxygenGrid");
            return;
        }

        // Power lines never join a grid; GetOxygenGrid resolves one for them through in-range
        // buildings.
        if (buildingModule.powerLineModule != null)
            return;

        // The membership check keeps a repeated add from counting air quality twice or subscribing
        // the handlers twice.
        if (!oxygenGrid.BuildingModules.Contains(buildingModule))
        {
            oxygenGrid.BuildingModules.Add(buildingModule);
            buildingModule.oxygenGridRef = oxygenGrid;

            if (buildingModule.FullyFunctional)
            {
                // Only buildings already functional count now; later changes arrive through
                // OnBuildingFullyFunctional.
                oxygenGrid.AirQuality += buildingModule.airQualityModifier;
            }

            // Both handlers listen to the same event and filter on its flag. A modifier of 5 adds
            // 5 when the building turns functional and subtracts 5 when it stops.
            buildingModule.OnBuildingFullyFunctional += BuildingOnGridFunctional;
            buildingModule.OnBuildingFullyFunctional += BuildingOnGridUnfunctional;
        }

        if (buildingModule.oxygenGeneratorModule != null)
        {
            if (!oxygenGrid.OxygenGeneratorModules.Contains(buildingModule.oxygenGeneratorModule))
            {
                oxygenGrid.OxygenGeneratorModules.Add(buildingModule.oxygenGeneratorModule);
            }
        }
        // Tunnel connection pieces get the grid reference but are not added to BuildingModules.
        if (buildingModule.tunnelModule != null)
        {
            if (!oxygenGrid.TunnelModules.Contains(buildingModule.tunnelModule))
            {
                oxygenGrid.TunnelModules.Add(buildingModule.tunnelModule);

                for (int i = 0; i < buildingModule.tunnelModule.tunnelConnectionPrefabs.Count; i++)
                {
                    buildingModule.tunnelModule.tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.oxygenGridRef = oxygenGrid;
                }

                for (int i = 0; i < buildingModule.tunnelModule.connectedBuildingModules.Count; i++)
                {
                    // The grid reference is set before the recursion, and only buildings without
                    // one are visited. This ends the spread on cycles and leaves buildings that
                    // belong to other grids untouched.
                    if(buildingModule.tunnelModule.connectedBuildingModules[i].oxygenGridRef == null)
                        AddBuildingToGrid(oxygenGrid, buildingModule.tunnelModule.connectedBuildingModules[i]);
                }

                for (int i = 0; i < buildingModule.tunnelModule.connectedTunnelModules.Count; i++)
                {
                    if(buildingModule.tunnelModule.connectedTunnelModules[i].buildingModule.oxygenGridRef == null)
                        AddBuildingToGrid(oxygenGrid, buildingModule.tunnelModule.connectedTunnelModules[i].buildingModule);
                }
            }
        }

        // Also spreads through tunnels attached to this building, then through directly adjacent
        // buildings.
        for (int j = 0; j < buildingModule.connectedTunnels.Count; j++)
        {
            if(buildingModule.connectedTunnels[j].buildingModule.oxygenGridRef == null)
                AddBuildingToGrid(oxygenGrid, buildingModule.connectedTunnels[j].buildingModule);
        }

        for (int i = 0; i < buildingModule.connectedAdjacentBuildings.Count; i++)
        {
            if (buildingModule.connectedAdjacentBuildings[i].oxygenGridRef == null)
                AddBuildingToGrid(oxygenGrid, buildingModule.connectedAdjacentBuildings[i]);
        }
    }

    private void BuildingOnGridFunctional(object o, bool value)
    {
        if (!value)
            return;

        // The event sender is taken to be the building that raised it.
        BuildingModule buildingModule = (BuildingModule)o;

        if (buildingModule.oxygenGridRef != null)
            buildingModule.oxygenGridRef.AirQuality += buildingModule.airQualityModifier;
    }
    private void BuildingOnGridUnfunctional(object o, bool value)
    {
        if (value)
            return;

        BuildingModule buildingModule = (BuildingModule)o;

        if (buildingModule.oxygenGridRef != null)
            buildingModule.oxygenGridRef.AirQuality -= buildingModule.airQualityModifier;
    }

    #endregion

    #region Removal From Grids

    public void RemoveBuildingFromGrid(OxygenGrid oxygenGrid, BuildingModule buildingModule)
    {
        // Null input, or a building not in this grid, changes nothing.
        if (oxygenGrid == null || buildingModule == null)
            return;

        if (oxygenGrid.BuildingModules.Contains(buildingModule))   //Remove BuildingModule
        {
            oxygenGrid.BuildingModules.Remove(buildingModule);
        }
        else
        {
            return;
        }


        if (buildingModule.oxygenGeneratorModule != null)
        {
            oxygenGrid.OxygenGeneratorModules.Remove(buildingModule.oxygenGeneratorModule);
        }
        if (buildingModule.tunnelModule != null)
        {
            oxygenGrid.TunnelModules.Remove(buildingModule.tunnelModule);
        }

        // Cleared before re-evaluation so the rebuilt grids can claim buildings again.
        buildingModule.oxygenGridRef = null;
        buildingModule.OnBuildingFullyFunctional -= BuildingOnGridFunctional;
        buildingModule.OnBuildingFullyFunctional -= BuildingOnGridUnfunctional;

        // Remaining buildings rejoin a grid only if a remaining generator's spread reaches them;
        // the rest are left with no grid.
        ReevaluateOxygenGrid(oxygenGrid);
        SceneReferenceController.SR.menuController.menuControllerLenses.GenerateOxygenGridUIButtons();

        BuildingRemovedFromGrid?.Invoke();
    }
    #endregion

    #region Combining Grids

    public void CombineGrids(List<OxygenGrid> oxygenGrids)
    {
        // Gets a fresh GUID, because no previous UID is passed, and air quality is rebuilt from
        // 100.
        OxygenGrid newOxygenGrid = new OxygenGrid();
        InitaliseNewGrid(newOxygenGrid);

        for (int i = 0; i < oxygenGrids.Count; i++)
        {
            for (int j = 0; j < oxygenGrids[i].BuildingModules.Count; j++)
            {
                // Unsubscribed first because AddBuildingToGrid subscribes again, which keeps one
                // subscription per building.
                oxygenGrids[i].BuildingModules[j].OnBuildingFullyFunctional -= BuildingOnGridFunctional;
                oxygenGrids[i].BuildingModules[j].OnBuildingFullyFunctional -= BuildingOnGridUnfunctional;

                AddBuildingToGrid(newOxygenGrid, oxygenGrids[i].BuildingModules[j]);
            }
        }

        for (int i = oxygenGrids.Count - 1; i >= 0; i--)
        {
            DestroyGrid(oxygenGrids[i]);
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.GenerateOxygenGridUIButtons();
    }

    #endregion

    #region Grid Debuggers & Checker

    public void ReevaluateOxygenGrid(OxygenGrid oxygenGrid)
    {
        //Stops buildings incorrectly reporting bugs
        for (int i = oxygenGrid.BuildingModules.Count - 1; i >= 0; i--)
        {
            oxygenGrid.BuildingModules[i].oxygenGridRef = null;
            oxygenGrid.BuildingModules[i].OnBuildingFullyFunctional -= BuildingOnGridFunctional;
            oxygenGrid.BuildingModules[i].OnBuildingFullyFunctional -= BuildingOnGridUnfunctional;
        }

        for (int i = 0; i < oxygenGrid.TunnelModules.Count; i++)
        {
            for (int j = 0; j < oxygenGrid.TunnelModules[i].tunnelConnectionPrefabs.Count; j++)
            {
                // Tunnel connection pieces hold the reference without being members, so they are
                // cleared separately.
                oxygenGrid.TunnelModules[i].tunnelConnectionPrefabs[j].tunnelConnectionBuildingModule.oxygenGridRef = null;
            }
        }

        //collect the oxygen generators of the old grid
        List<BuildingModule> listOfDestroyedGenerators = oxygenGrid.BuildingModules.Where(x => x.oxygenGeneratorModule != null).ToList();

        //Destroy old grid
        DestroyGrid(oxygenGrid);

        //create new Oxygen Grids From Generators
        for (int i = 0; i < listOfDestroyedGenerators.Count; i++)
        {
            // A generator already reached by an earlier generator's spread fails CreateNewGrid's
            // existing-grid check. Connected generators therefore end up in one grid.
            CreateNewGrid(listOfDestroyedGenerators[i], oxygenGrid.OxygenGridUID);
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.GenerateOxygenGridUIButtons();
    }
    #endregion

    public void CalculateGridOxygenInformation(OxygenGrid oxygenGrid)
    {
        // Skips grids that have not been named yet.
        if (oxygenGrid.OxygenGridName is null)
            return;

        oxygenGrid.totalOxygenOutput = 0;
        oxygenGrid.totalOxygenDemand = 0;

        for (int i = 0; i < oxygenGrid.BuildingModules.Count; i++)
        {
            // Only buildings with their activity toggle on count toward demand or output.
            if (oxygenGrid.BuildingModules[i].BuildingActivityToggle)
            {
                // The int cast drops any fraction, so a requirement of 2.7 adds 2.
                oxygenGrid.totalOxygenDemand += (int)oxygenGrid.BuildingModules[i].RequiredOxygen;

                if (oxygenGrid.BuildingModules[i].oxygenGeneratorModule != null)
                {
                    oxygenGrid.totalOxygenOutput += oxygenGrid.BuildingModules[i].oxygenGeneratorModule.currentOxygenOutput;
                }
            }
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.UpdateOxygenGridInformation(oxygenGrid);
    }

    #region Save Logic
    [Serializable]
    public struct SaveEntityData
    {
        public List<OxygenGrid.SaveEntityData> saveEntityDatas;
    }

    public object SaveData()
    {
        List<OxygenGrid.SaveEntityData> _allOxygenGrids = new List<OxygenGrid.SaveEntityData>();
        for (int i = 0; i < allOxygenGrids.Count; i++)
        {
            // Each grid's SaveData result is cast to its save struct.
            _allOxygenGrids.Add((OxygenGrid.SaveEntityData)allOxygenGrids[i].SaveData());
        }

        return new SaveEntityData() { saveEntityDatas = _allOxygenGrids };
    }

    public void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;

        // Loaded grids are added directly, bypassing InitaliseNewGrid. Their names, UIDs and air
        // quality are whatever OxygenGrid.LoadData sets.
        for (int i = 0; i < data.saveEntityDatas.Count; i++)
        {
            OxygenGrid oxygenGrid = new OxygenGrid();
            oxygenGrid.LoadData(data.saveEntityDatas[i]);

            allOxygenGrids.Add(oxygenGrid);
        }

        //New Grid Creation - Loading
        SceneReferenceController.SR.menuController.menuControllerLenses.GenerateOxygenGridUIButtons();
    }
    #endregion
}
