/*
 * Adds to LivingObject a drone's type, the resource type it collected, and its maximum and current
 * power.
 */
using UnityEngine;

public class Drone : LivingObject
{
    [Header("Drone Type")]
    public DroneTypes droneType;
    public ResourceType collectedResource;

    [Header("Power")]
    public float maxPower;
    public float currentPower;

    public enum DroneTypes
    {
        MiningDrone,
        LightDrone,
        ScanningDrone,
        BuildingDrone,
        CollectionDrone
    }
}
