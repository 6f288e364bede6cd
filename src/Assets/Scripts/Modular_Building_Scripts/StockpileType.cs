/*
 * Asset pairing a stockpile type with the resources it accepts; the context-menu command rebuilds
 * that list with every resource type.
 */
using System.Collections.Generic;
using UnityEngine;

public class StockpileType : ScriptableObject
{
    public StockpileTypeEnum stockpileTypes;
    public List<StockpileResource> allowedResources;
    
    [ContextMenu("Add All Resources")]
    public void AddAllResources()
    {
        // Replaces the list with one entry per ResourceType name, casting index i to the enum.
        // Each entry gets a max of 100. The cast lines up only if the enum values run 0, 1, 2 and
        // so on without gaps.
        allowedResources.Clear();
        int length = System.Enum.GetNames(typeof(ResourceType)).Length;
        
        for (int i = 0; i < length; i++)
        {
            StockpileResource newS = new StockpileResource();
            newS.resourceType = (ResourceType)i;
            newS.maxAmount = 100;
            allowedResources.Add(newS);
        }
    }
}

/// <summary>
/// Serializable per-resource record holding a current amount and a maximum, which defaults to 100.
/// </summary>
[System.Serializable]
public class StockpileResource
{
    public ResourceType resourceType;
    public int currentAmount;
    public int maxAmount = 100;
}
