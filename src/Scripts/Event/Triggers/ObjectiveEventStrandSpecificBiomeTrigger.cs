/*
 * Activates the associated event strand when the biome controller reports discovering a biome of
 * the configured type. SubscribeTrigger attaches the handler, other biome types are ignored, and
 * activation detaches it so later discoveries don't fire again.
 */
using UnityEngine;

public class ObjectiveEventStrandSpecificBiomeTrigger : ObjectiveEventStrandTrigger
{
    [SerializeField] private BiomeTypes biomeType;
    
    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome += DiscoveredNewBiome;
    }

    public void DiscoveredNewBiome(object o, Biome value)
    {
        if (value.biomeType != biomeType)
            return;

        ActivateAssociatedEventStrand();
    }

    public override void ActivateAssociatedEventStrand()
    {
        base.ActivateAssociatedEventStrand();
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome -= DiscoveredNewBiome;
    }
}
