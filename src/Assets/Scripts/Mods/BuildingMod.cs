/*
 * Building mod data: inherited mesh names plus the ModAsset read from the mod's JSON.
 */
using UnityEngine;

[System.Serializable]
public class BuildingMod : MeshMod
{
    public BuildingTypesEnum buildingType;

    public string prefabID;
    
    public ModAsset modAsset;

    public int powerUsage;
    
    public int maxCrewMembers;

    public int requiredPower;
}
