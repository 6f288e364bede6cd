/*
 * Activates its strand once the biome controller's discovered-biome count reaches
 * NumberOfBiomesUntilActive, then unsubscribes from discoveries.
 */
using UnityEngine;

public class ObjectiveEventStrandTriggerBiome : ObjectiveEventStrandTrigger
{
    [SerializeField]
    private float NumberOfBiomesUntilActive;

    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome += DiscoveredNewBiome;
    }

    public void DiscoveredNewBiome(object o, Biome value)
    {
        // The Biome argument is ignored and the count is read from the controller. For example, a
        // threshold of 3 fires on the discovery that makes DiscoveredBiomes 3.
        if (SceneReferenceController.SR.biomeController.DiscoveredBiomes >= NumberOfBiomesUntilActive)
        {
            ActivateAssociatedEventStrand();
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        base.ActivateAssociatedEventStrand();
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome -= DiscoveredNewBiome;
    }
}
