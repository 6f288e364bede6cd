using UnityEngine;

/// <summary>
/// Serializable so Unity can save it inline inside other assets and components.
/// </summary>
[System.Serializable]
public class ResourceCapacity  {
    //Defines the different resources and their needed capacities such as storage capacity

    public ResourceType resourceType; //what resource it is
    public ResourceCategory resourceCategory; //caterory of resource
    public int amount; //amount of resources in storage
    public int maxAmount; //amount of resource it can store

}
