/*
 * Completes when a given biome is discovered. If it is already known, OnComplete fires at once and
 * no handler is added. Otherwise it listens for discoveries and, on a match, unsubscribes before
 * firing, so it completes only once.
 */
using UnityEngine;

public class BiomeTierRequirement : ThreatTierActivationRequirement
{
    private BiomeTypes requiredBiome;

    public override void SetUpCondition(BiomeTypes conditionRequirement)
    {
        requiredBiome = conditionRequirement;
        
        //Check if they already have this biome check.
        if (SceneReferenceController.SR.biomeController.IsBiomeDiscovered(requiredBiome))
        {
            OnComplete?.Invoke();
            return;
        }
        
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome += OnBiomeDiscovered;
    }

    private void OnBiomeDiscovered(object o, Biome biome)
    {
        if (biome.biomeType == requiredBiome)
        {
            SceneReferenceController.SR.biomeController.OnDiscoverNewBiome -= OnBiomeDiscovered;
            OnComplete?.Invoke();
        }
    }
}
