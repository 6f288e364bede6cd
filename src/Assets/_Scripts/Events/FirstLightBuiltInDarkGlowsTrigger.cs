/*
 * Fires its associated event once, when a finished incandescent light lies within a range of 300
 * of a DarkGlows biome, and keeps that light as the target building.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstLightBuiltInDarkGlowsTrigger : EmergentEventTrigger
{
    /// <summary>
    /// Set only when the trigger fires, so GetTargetBuilding returns null until then.
    /// </summary>
    [System.NonSerialized]
    private BuildingModule lightBuild;

    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.buildingManager.buildingConstructionFinished += OnBuildingPlaced;
    }

    public override BuildingModule GetTargetBuilding()
    {
        return lightBuild;
    }

    private void OnBuildingPlaced(BuildingModule buildingModule)
    {
        if(buildingModule.buildingType != BuildingTypesEnum.IncandescentLight) { return; }

        List<Biome> biomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(buildingModule.transform.position, 300);

        bool inRange = false;
        foreach (Biome biome in biomesInRange)
        {
            // The flag is overwritten on each pass, but the break stops at the first DarkGlows
            // biome, so it ends true if any biome in range matches.
            inRange = biome.biomeType == BiomeTypes.DarkGlows;
            if (inRange) { break; }
        }

        if (!inRange) { return; }

        lightBuild = buildingModule;

        // Unsubscribing before activation keeps later lights from firing the event again.
        SceneReferenceController.SR.buildingManager.buildingConstructionFinished -= OnBuildingPlaced;
        ActivateAssociatedEvent();

    }

}
