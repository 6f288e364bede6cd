/*
 * Activates its strand the first time a sonar scan is reported for the configured biome, then
 * stops listening to scans.
 */
using UnityEngine;

public class ObjectiveEventStrandSpecificSonarScan : ObjectiveEventStrandTrigger
{
    
    [SerializeField]
    private BiomeTypes biomeType;
    
    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.biomeController.OnSonarScanPerformed += ScanFromBiome;
    }

    public void ScanFromBiome(object o, BiomeTypes value)
    {
        if (value == biomeType)
        {
            ActivateAssociatedEventStrand();
        }
       
    }

    public override void ActivateAssociatedEventStrand()
    {
        base.ActivateAssociatedEventStrand();
        // Removing the handler after activation keeps later scans of the same biome from adding
        // the strand again.
        SceneReferenceController.SR.biomeController.OnSonarScanPerformed -= ScanFromBiome;
    }
}
