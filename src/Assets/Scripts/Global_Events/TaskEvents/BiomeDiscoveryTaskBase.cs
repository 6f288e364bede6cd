/*
 * Completes when biomes from biomesToDiscover are discovered: any one of them when allowAnyBiome
 * is set, otherwise all of them. On entry it prunes biomes that are already discovered and can
 * optionally unlock the rest. It then counts matches reported by OnDiscoverNewBiome until the
 * target is met.
 */
using System.Collections.Generic;
using UnityEngine;

public class BiomeDiscoveryTaskBase : EventTaskBase
{
    public bool allowAnyBiome;
    /// <summary>
    /// Target count for all-biomes mode, reset on entry; allowAnyBiome mode forces it to 1.
    /// </summary>
    private int numberOfBiomesToDiscover = 1;
    public List<Biome> biomesToDiscover;

    private int numberOfBiomesDiscovered = 0;
    public bool revealBiomeExpedition;
   
    public override void TaskEnter()
    {
       
        if (allowAnyBiome)
        {
            numberOfBiomesToDiscover = 1;
        }
        else
        {
            // Removes every list entry whose type matches an already discovered biome. Iterating
            // backwards keeps RemoveAt from shifting entries not yet visited, and the configured
            // list is changed in place.
            foreach (Biome biome in SceneReferenceController.SR.biomeController.generatedBiomes)
            {
                if (biome.BiomeDiscovered)
                {
                    for (int i = biomesToDiscover.Count - 1; i >= 0; i--)
                    {
                        if (biomesToDiscover[i].biomeType == biome.biomeType)
                        {
                            biomesToDiscover.RemoveAt(i);
                        }
                    }
                }
            }
            // For example, three entries with one already discovered leave a target of 2.
            numberOfBiomesToDiscover = biomesToDiscover.Count;
        }
     
            
        // Catches an empty pruned list in all-biomes mode; in allowAnyBiome mode the count is 1,
        // so this never fires there.
        if (numberOfBiomesToDiscover <= 0)
        {
            TaskComplete();
            return;
        }
        // In allowAnyBiome mode the list was not pruned, so every listed biome is unlocked.
        if (revealBiomeExpedition)
        {
            foreach(Biome biome in biomesToDiscover) {
                SceneReferenceController.SR.biomeController.UnlockBiome(biome.biomeType);
                
            }      
        } 
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome += BiomeDiscoverCheck;

    }

    public void BiomeDiscoverCheck(object sender, Biome biome)
    {
      
        if (biome != null)
        {
            if (allowAnyBiome)
            {
                // In this mode, any listed type completes the task and the list is left unchanged.
                int index = biomesToDiscover.FindIndex(x => x.biomeType == biome.biomeType);
                if (index >= 0)
                {
                    TaskComplete();
                    return;
                }
            }
            else
            {
                int index = biomesToDiscover.FindIndex(x => x.biomeType == biome.biomeType);
                if (index >= 0)
                {
                    // The first matching entry is removed as it is counted, so a repeated report
                    // of a type that is listed once adds nothing.
                    biomesToDiscover.RemoveAt(index);
                    numberOfBiomesDiscovered++;
                }
                // For example, with a target of 2 the first match sets the count to 1 and the
                // second sets it to 2 and completes.
                if (numberOfBiomesDiscovered >= numberOfBiomesToDiscover)
                {
                    TaskComplete();
                }
               
            }
            
        }
    }
    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome -= BiomeDiscoverCheck;
    }
}
