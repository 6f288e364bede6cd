/*
 * Holds the saved state of one placed building as plain serializable fields: its save ID, building
 * type, positions, rotation, oxygen, integrity and power, plus a link to another building by its
 * save ID.
 */
using UnityEngine;

[System.Serializable]
public class BuildingInfo
{
    public string uniqueSaveID; //This string is used to uniquely identify a instance of a placed object
    public BuildingTypesEnum buildingType;
    public SerializableVector3 position;
    public SerializableVector3 currentBuildingObjectPosition;
    public SerializableVector3 rotation;
    public float currentOxygen;
    public int integrity; 
    public float buildingPower; //The power each building currently has
    /// <summary>
    /// Defaults to "-1" when no stack origin is given; the constructor overwrites it with whatever
    /// the caller passes.
    /// </summary>
    public string stackOriginBuildingUniqueSaveID = "-1";

    /// <summary>
    /// The Vector3 arguments are assigned to SerializableVector3 fields, so a conversion between
    /// the two types has to exist.
    /// </summary>
    public BuildingInfo(string pUniqueSaveID, BuildingTypesEnum pBuildingTypesEnum, Vector3 pPosition, Vector3 pCurrentBuildingObjectPosition, Vector3 pRotation, float pCurrentOxygen, int pIntegrity, float pBuildingPower, string pStackOriginBuildingUniqueSaveID)
    {
        uniqueSaveID = pUniqueSaveID;
        buildingType = pBuildingTypesEnum;
        position = pPosition;
        currentBuildingObjectPosition = pCurrentBuildingObjectPosition;
        rotation = pRotation;
        currentOxygen = pCurrentOxygen;
        integrity = pIntegrity;
        buildingPower = pBuildingPower;
        stackOriginBuildingUniqueSaveID = pStackOriginBuildingUniqueSaveID;
    }
}
