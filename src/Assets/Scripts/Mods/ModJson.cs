/*
 * Serializable shape of a building mod's JSON file, which ModLoader fills through
 * JsonUtility.FromJsonOverwrite. Modules with editable settings use their module's ModdableValues
 * type and the rest are plain strings; fields missing from the JSON keep their defaults. modID is
 * compared as text with building IDs when ModLoader checks whether a building mod is active.
 */
using BuildingModules;
using UnityEngine;

[System.Serializable]
public class ModAsset
{
    public string modID;
    public BuildingModule.ModdableValues buildingModule;
    public LightModule.ModdableValues lightModule;
    public PowerGeneratorModule.ModdableValues powerGeneratorModule;
    public ProductionModule.ModdableValues productionModule;
    public string oxygenGeneratorModule;
    public string vehicleManufacturingModule;
    public string cloningLabModule;
    public string embryonicsModule;
    public string droneHubModule;
    public string sonarModule;
    public string stockpileModule;
    public string elevatorModule;
    public string tunnelModule;
    public string tunnelConnectionModule;
    public string habitationModule;
    public string submarineCommandModule;
    public string powerLineModule;
    public string recreationalModule;
    public string researchModule;
    public string shrineModule;
    public string departmentOfInsightModule;
    public string medicalBayModule;
    public string footprint;
    public AreaOfEffectModule.ModdableValues areaOfEffectModule;
}
