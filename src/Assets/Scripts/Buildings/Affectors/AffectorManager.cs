using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
/// <summary>
/// Holds all the defined Affectors
/// This object is used when other objects want to create a new instance of an affector
/// or need to reference a previously spawned one.
/// </summary>
[CreateAssetMenu(fileName = "AffectorManager", menuName = "ScriptableObjects/AffectorManager", order = 22)]
public class AffectorManager : ScriptableObject
{
    public List<Affector> allAffectors;

    /// <summary>
    /// Sets each affector's id to its index in allAffectors. Reordering or removing entries changes
    /// the ids, so run this again after editing the list. If one asset appears twice, its later
    /// index wins.
    /// </summary>
    [ContextMenu("Update All Affector IDs")]
    public void UpdateDefinitionIDs()
    {
        for (int i = 0; i < allAffectors.Count; i++)
        {
          allAffectors[i].id = i;
        }
    }

    [ContextMenu("Set All Dirty")]
    public void SetDefinitionsDirty()
    {
        for (int i = 0; i < allAffectors.Count; i++)
        {
        }
    }
}
