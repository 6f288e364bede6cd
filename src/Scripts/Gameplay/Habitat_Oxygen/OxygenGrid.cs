/*
 * Groups the building, oxygen generator and tunnel modules of one oxygen network with its air
 * quality and output and demand totals. It converts that state to and from a save struct. Saving
 * records each module's unique ID. Loading resolves those IDs back to modules through the prefab
 * manager and appends them to the existing lists, so LoadData expects an empty grid. The output
 * and demand totals are not saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class OxygenGrid : ISaveable
{
    public string OxygenGridName;
    public string OxygenGridUID;

    #region Air Quality
    /// <summary>
    /// Stored unclamped; the setter accepts any value, and only the display property limits it.
    /// </summary>
    private int airQuality = 100;
    public int AirQuality
    {
        get { return airQuality; }
        set { airQuality = value; }
    }

    public int AirQualityDisplayValue
    {
        // Clamps to the range 0 to 100, e.g. -5 shows 0 and 120 shows 100.
        get { return Mathf.Min(100, Mathf.Max(0, airQuality)); }
    }
    #endregion

    public List<BuildingModule> BuildingModules = new List<BuildingModule>();
    public List<OxygenGeneratorModule> OxygenGeneratorModules = new List<OxygenGeneratorModule>();
    public List<TunnelModule> TunnelModules = new List<TunnelModule>();

    public int totalOxygenOutput;
    public int totalOxygenDemand;


    #region Save/Load

    /// <summary>
    /// Serializable snapshot that stores modules as unique ID strings instead of object references.
    /// </summary>
    [System.Serializable]
    public struct SaveEntityData
    {
        public string Name;
        public string UID;

        public int AirQuality;

        public List<string> BuildingModulesUIDS;
        public List<string> OxygenGeneratorModulesUIDS;
        public List<string> TunnelModulesUIDS;
    }

    public void LoadData(object loadData)
    {
        // Unboxes the struct, so any other type throws InvalidCastException.
        SaveEntityData temp = (SaveEntityData)loadData;

        OxygenGridName = temp.Name;
        OxygenGridUID = temp.UID;

        AirQuality = temp.AirQuality;

        for (int i = 0; i < temp.BuildingModulesUIDS.Count; i++)
        {
            // IDs that no longer resolve are logged and skipped, and the grid loads with the
            // modules still found.
            var module = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(temp.BuildingModulesUIDS[i]);

            if (module == null)
            {
                Debug.LogError($"Tried to load Null building module of an Oxygen Grid. Oxygen Grid: {OxygenGridName}");
                continue;
            }

            BuildingModules.Add(module);
        }

        for (int i = 0; i < temp.OxygenGeneratorModulesUIDS.Count; i++)
        {
            var module = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(temp.OxygenGeneratorModulesUIDS[i]);

            if (module == null)
            {
                Debug.LogError($"Tried to load Null building module of an Oxygen Grid. Oxygen Grid: {OxygenGridName}");
                continue;
            }

            // Generators are saved under their building module's ID, so the lookup returns a
            // BuildingModule and its oxygenGeneratorModule is stored.
            OxygenGeneratorModules.Add(module.oxygenGeneratorModule);
        }

        for (int i = 0; i < temp.TunnelModulesUIDS.Count; i++)
        {
            var tunnel = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(temp.TunnelModulesUIDS[i]);

            // Tunnels separate a missing building from a building without a tunnel module and log
            // each case differently.
            if (tunnel != null)
            {
                if (tunnel.tunnelModule != null)
                {
                    TunnelModules.Add(tunnel.tunnelModule);
                }
                else
                {
                    Debug.LogError($"Tried to load Null Tunnel module of an Oxygen Grid. Oxygen Grid: {OxygenGridName}");
                }
            }
            else
            {
                Debug.LogError($"Tried to load Null Tunnel of an Oxygen Grid. Oxygen Grid: {OxygenGridName}");
            }

        }


    }
    public object SaveData()
    {
        // These locals shadow the fields of the same name, so the fields are reached through this.
        List<string> BuildingModules = new List<string>();
        for (int i = 0; i < this.BuildingModules.Count; i++)
        {
            // Null building entries are logged and left out of the saved IDs.
            if(this.BuildingModules[i] == null)
            {
                Debug.LogError($"Tried to save Null building module of an Oxygen Grid. Oxygen Grid: {OxygenGridName}");
                continue;
            }
            BuildingModules.Add(this.BuildingModules[i].savableEntity.uniqueID);
        }

        List<string> OxygenGeneratorModules = new List<string>();
        for (int i = 0; i < this.OxygenGeneratorModules.Count; i++)
        {
            // Generators and tunnels are saved by the unique ID of their owning building module,
            // which is what LoadData resolves.
            OxygenGeneratorModules.Add(this.OxygenGeneratorModules[i].buildingModule.savableEntity.uniqueID);
        }

        List<string> TunnelModules = new List<string>();
        for (int i = 0; i < this.TunnelModules.Count; i++)
        {
            TunnelModules.Add(this.TunnelModules[i].buildingModule.savableEntity.uniqueID);
        }



        return new SaveEntityData
        {
            Name = OxygenGridName,
            UID = OxygenGridUID,

            AirQuality = AirQuality,

            BuildingModulesUIDS = BuildingModules,
            OxygenGeneratorModulesUIDS = OxygenGeneratorModules,
            TunnelModulesUIDS = TunnelModules
        };
    }
    #endregion
}
