/// <summary>
/// Completes once any habitat in any generated biome is discovered, lit or tagged by sonar.
/// TaskEnter scans all of them and completes at the first match. Otherwise it rescans the whole set
/// whenever the sonar tower's scanned habitats change or the area lights are recalculated.
/// TaskComplete detaches both handlers.
/// </summary>
public class SonarTowerFindHabitatTask : EventTaskBase
{
    public ResourceType taskResourceType;

    public override void TaskEnter()
    {
        var biomes = SceneReferenceController.SR.biomeController.generatedBiomes;
        for (int i = 0; i < biomes.Count; i++)
        {
            var habitats = SceneReferenceController.SR.wildlifeAcquisitionManager.GetAllHabitatsInBiome(biomes[i], null);
            for(int j = 0; j < habitats.Count; j++)
            {
                if (habitats[j].Discovered || habitats[j].Lit || habitats[j].IsTaggedBySonar)
                {
                    TaskComplete();
                    return;
                }
            }
        }

        SceneReferenceController.SR.sonarTowerManager.scannedHabitats.CollectionChanged += ScannedHabitatCheck;
        SceneReferenceController.SR.areaLightManager.RecalculateLightsEventHandler += RecalculateLightsCheck;
    }

    public void RecalculateLightsCheck(object sender, System.EventArgs args)
    {
        // Both handlers ignore their event arguments and rescan every habitat, so the result does
        // not depend on what changed.
        CheckAllHabitats();
    }

    public void ScannedHabitatCheck(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        CheckAllHabitats();
    }

    private void CheckAllHabitats()
    {
        var biomes = SceneReferenceController.SR.biomeController.generatedBiomes;
        for (int i = 0; i < biomes.Count; i++)
        {
            var habitats = SceneReferenceController.SR.wildlifeAcquisitionManager.GetAllHabitatsInBiome(biomes[i], null);
            for (int j = 0; j < habitats.Count; j++)
            {
                // Uses the same test as TaskEnter, and the return stops the scan after the first
                // match.
                if (habitats[j].Discovered || habitats[j].Lit || habitats[j].IsTaggedBySonar)
                {
                    TaskComplete();
                    return;
                }
            }
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();

        SceneReferenceController.SR.sonarTowerManager.scannedHabitats.CollectionChanged -= ScannedHabitatCheck;
        SceneReferenceController.SR.areaLightManager.RecalculateLightsEventHandler -= RecalculateLightsCheck;
    }
}
