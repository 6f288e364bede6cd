/*
 * Holds one power grid's members and power totals, and converts them to and from a serializable
 * snapshot that refers to members by their saved unique IDs instead of object references. SaveData
 * collects the IDs of the three member lists and copies the name, UID and totals into
 * SaveEntityData. LoadData reverses this by resolving each ID through the prefab manager and
 * appending every building it finds to the existing lists. The surplus reads the totals as last
 * stored, which PowerGridManager.CalculateGridPowerInformation writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PowerGrid : ISaveable
{
    /// <summary>
    /// Positive means spare power and negative a shortfall: an output of 120 with a demand of 150
    /// gives -30. The result is only as current as the last recalculation of the totals.
    /// </summary>
    public float GetTotalGridPowerSurplus()
    {
        return totalGridPowerOutput - totalGridPowerDemand;
    }

    public object SaveData()
    {
        List<String> bm = new List<string>();
        // Null entries are skipped with an error, so the saved ID list can be shorter than
        // buildingModules.
        for (int i = 0; i < buildingModules.Count; ++i)
        {
            if (buildingModules[i] == null)
            {
                UnityEngine.Debug.LogError("Tried to save a null object. This is likely a destroyed building / powerline that hasn'e been properly removed from the power grud on destroy");
                continue;
            }

            bm.Add(buildingModules[i].savableEntity.uniqueID);
        }

        List<String> pg = new List<string>();
        // Generators are saved under the UID of their owning building, so loading must resolve
        // them back through that building.
        for (int i = 0; i < powerGeneratorModules.Count; ++i)
        {
            pg.Add(powerGeneratorModules[i].buildingModule.savableEntity.uniqueID);
        }

        List<String> pl = new List<string>();
        for (int i = 0; i < powerLineModules.Count; ++i)
        {
            if (powerLineModules[i] == null)
            {
                UnityEngine.Debug.LogError("Tried to save a null object. This is likely a destroyed building / powerline that hasn'e been properly removed from the power grud on destroy");
                continue;
            }
            // Power lines are likewise stored by their building's UID, not by an ID of their own.
            pl.Add(powerLineModules[i].buildingModule.savableEntity.uniqueID);
        }

        SaveEntityData saveEntityData = new SaveEntityData
        {
            powerGridName = this.powerGridName,
            powerGridUID = this.powerGridUID,
            totalGridPowerOutput = this.totalGridPowerOutput,
            totalGridPowerDemand = this.totalGridPowerDemand,
            //Store each of these as strings.
            buildingModulesUIDS = bm,
            powerGeneratorModulesUIDS = pg,
            powerLineModulesUIDS = pl,
            
        };
        
        return saveEntityData;
    }

    public void LoadData(object loadData)
    {
        // The cast throws if the argument is not this struct type, so callers must pass what
        // SaveData returned.
        SaveEntityData data = (SaveEntityData) loadData;

        
        powerGridName = data.powerGridName;
        powerGridUID = data.powerGridUID;
        totalGridPowerOutput = data.totalGridPowerOutput;
        totalGridPowerDemand = data.totalGridPowerDemand;

        // The lists are appended to and never cleared, so loading expects a freshly constructed
        // grid, which PowerGridManager.LoadData provides.
        for (int i = 0; i < data.buildingModulesUIDS.Count; ++i)
        {
            if (SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.buildingModulesUIDS[i]) == null)
            {
                UnityEngine.Debug.LogError("Tried to load a Null Building into a Power Grid");
                continue;
            }
            buildingModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.buildingModulesUIDS[i]));
        }
        
        // A missing building is skipped silently, and any exception during lookup is logged while
        // the loop continues with the next ID.
        for (int i = 0; i < data.powerGeneratorModulesUIDS.Count; ++i)
        {
            try
            {
                var m = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.powerGeneratorModulesUIDS[i]);
                if (m == null) continue;
                powerGeneratorModules.Add(m.powerGeneratorModule);
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogError("Could not load power generator.");
            }
        }
        for (int i = 0; i < data.powerLineModulesUIDS.Count; ++i)
        {
            // Unlike the generator loop, a missing building here logs the index of the failed
            // entry.
            BuildingModule bm = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.powerLineModulesUIDS[i]);
            if (bm != null) 
                powerLineModules.Add(bm.powerLineModule);
            else
                UnityEngine.Debug.LogError("PowerGridManager.LoadData(): Couldn't find BuildingModule for saved UID. index: " + i);
        }
    }

    /// <summary>
    /// A serializable snapshot of a grid in which every member is reduced to an ID string.
    /// </summary>
    [Serializable]
    public struct SaveEntityData
    {
        public string powerGridName;
        public string powerGridUID;
        public float totalGridPowerOutput;
        public float totalGridPowerDemand;
        public List<String> buildingModulesUIDS;
        public List<String> powerGeneratorModulesUIDS;
        public List<String> powerLineModulesUIDS;
    }

    public string powerGridName;
    public string powerGridUID;
    public float totalGridPowerOutput;
    public float totalGridPowerDemand;
    /// <summary>
    /// Lists every building in the grid. Generators and power lines appear here as well as in their
    /// own lists below.
    /// </summary>
    public List<BuildingModule> buildingModules = new List<BuildingModule>();
    public List<PowerGeneratorModule> powerGeneratorModules = new List<PowerGeneratorModule>();
    public List<PowerLineModule> powerLineModules = new List<PowerLineModule>();
}
