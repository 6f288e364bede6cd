using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Create HabitatSpawnOverride", menuName = "ScriptableObjects/New Habitat Spawn Override")]
public class HabitatSpawnOverride : ScriptableObject
{
    /// <summary>
    /// List of amounts per rarity, read by GetOverrideAmount.
    /// </summary>
    public List<OverrideData> overrideDatas;
    [System.Serializable]
    public struct OverrideData
    {
        public AnimalRarity rarity;
        public int amount;
    }

    /// <summary>
    /// We add a failsafe to catch situations where the required rarity isn't stored in this object. If you ever get the console error saying an override amount wasn't found, then its 
    /// possible that the habitat depots within this biome then have no chance of spawning an animal and we should add the needs rarity amount to resolve it.
    /// </summary>
    /// <param name="rarity">The rarity of the species we want to find the amount for</param>
    /// <returns>Amount of habitant required to meet the limit specified in the bespoke Level Design tab</returns>
    public int GetOverrideAmount(AnimalRarity rarity)
    {
        // When a rarity appears more than once, the first entry wins.
        for (int i = 0; i < this.overrideDatas.Count; i++)
        {
            if (this.overrideDatas[i].rarity == rarity)
            {
                return this.overrideDatas[i].amount;
            }
        }

        // A missing rarity gives 0 instead of an error, so callers keep running with no habitants
        // of that rarity.
        Debug.LogWarning($"HabitatSpawnOverride couldn't find an amount for the specified rarity: {rarity}");
        return 0;
    }
}
