/*
 * Completes when any biome type in biomeType is unlocked, either already at entry or later through
 * OnBiomeUnlocked.
 */
using System.Collections.Generic;

public class BiomeUnlockedTaskBase : EventTaskBase
{
    public List<BiomeTypes> biomeType;
    public override void TaskEnter()
    {
        bool unlocked = false;
        foreach (BiomeTypes type in this.biomeType) {
            if (SceneReferenceController.SR.biomeController.IsBiomeUnlocked(type))
            {
                unlocked = true;
                break;
            }
        }
        // An empty list leaves unlocked false, so the task subscribes and waits.
        if (unlocked)
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.biomeController.OnBiomeUnlocked += BiomeUnlockCheck;
    
    }

    public void BiomeUnlockCheck(object sender, Biome biome)
    {
        if (biome != null)
        {
            if (biomeType.Contains(biome.biomeType))
            {
                // The handler detaches itself here before completing; TaskComplete adds no removal
                // of its own.
                SceneReferenceController.SR.biomeController.OnBiomeUnlocked -= BiomeUnlockCheck;
                TaskComplete();
            }
        }
    }
    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
