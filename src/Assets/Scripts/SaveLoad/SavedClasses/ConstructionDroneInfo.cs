/*
 * Stores a construction drone's saved work: resource type indexes with their required quantities,
 * transport and fuel counts, and the resources involved in vehicle manufacturing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ConstructionDroneInfo
{
    public List<int> ResourceTypesIndexes;
    public List<float> requiredResourceQuantities;
    public int desiredResourceCount;
    public int requiredFuelInputResources;
    public ResourceType resourceType; //current resource type being transported
    public int buildingToReturnManufacturingresources;
    public int vehicleManufacturingBayToBringResoruces;

    //Vehicle manufacturing
    public List<ResourceType> requiredVehicleManufacturingResources= new List<ResourceType>();
    public List<BuildingModule> stockpilesWithResources;
    public int stockpileNum;
    public int fuelCount;
    public int producedByProduct;
    public int producedOutputResources;
    public List<int> numberOfResourcesIntransport = new List<int>();
    public List<ResourceType> manufacturingRequiredResources = new List<ResourceType>();


    /// <summary>
    /// Sets only the two lists passed in and keeps their references. Every other field keeps its
    /// default, so stockpilesWithResources stays null, while the lists that have initializers start
    /// empty.
    /// </summary>
    public ConstructionDroneInfo(List<int> pResourceTypesIndexes, List<float> pRequiredResourceQuantities)
    {
        ResourceTypesIndexes = pResourceTypesIndexes;
        requiredResourceQuantities = pRequiredResourceQuantities;
    }
}
