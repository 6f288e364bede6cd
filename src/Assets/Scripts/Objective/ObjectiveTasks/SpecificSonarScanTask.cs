/*
 * Completes when a sonar scan is reported for the configured biome; scans of any other biome are
 * ignored.
 */
using UnityEngine;

public class SpecificSonarScanTask : EventTaskBase
{
    /// <summary>
    /// Set in the inspector; this is the only biome whose scans complete the task.
    /// </summary>
    [SerializeField] private BiomeTypes biomeType;
    public override void TaskEnter()
    {
        SceneReferenceController.SR.biomeController.OnSonarScanPerformed += ScanFromBiome;
    }

    public void ScanFromBiome(object o, BiomeTypes value)
    {
        //Active from TagMapToggle
        if (value == biomeType)
        {
            TaskComplete();
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
