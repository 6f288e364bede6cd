using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset-type holder for the biome list, edited as a ScriptableObject asset rather than a scene
/// object.
/// </summary>
public class BiomeSCManager : ScriptableObject
{
    //List of all biomes exsisting in the game
    public List<Biome> allBiomes = new List<Biome>();


    //Used to manually set biomes as dirty, should rarely be needed but here just in case
    [ContextMenu("Set All Dirty")]
    public void SetDefinitionsDirty()
    {
        for (int i = 0; i < allBiomes.Count; i++)
        {
        }
    }
}
