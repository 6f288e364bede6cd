using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This class makes stacks of buildings easier to manage.
/// </summary>
public class StackModule : MonoBehaviour
{
    public BuildingModule buildingModule;
    
    [Header("Stack Module")]
    public List<GameObject> allBuildGameObjects = new List<GameObject>();
    public List<BuildingModule> allBuildings = new List<BuildingModule>();
    public List<MeshRenderer> allMeshRenders = new List<MeshRenderer>();
    public List<BoxCollider> buildingVolumeCollider = new List<BoxCollider>();

    /// <summary>
    /// Gets the BuildingModule in 'allBuildings' that belongs to the given volume collider.
    /// </summary>
    public BuildingModule GetBuildingModuleFromHitVolumeCollider(BoxCollider volumeCollider)
    {
        //Find the index in the box colliders list
        int index = buildingVolumeCollider.IndexOf(volumeCollider);
        
        //Return the building located at that index
        return allBuildings[index];
    }

    public int hightestFloor = 1;

    [Header("Tower Center Movement")]
    public GameObject towerCenterMovement;
    
    [HideInInspector] public float currentTowerMaxHeight;

    public bool hasPower;
    public bool hasOxygen;
    
    
}
