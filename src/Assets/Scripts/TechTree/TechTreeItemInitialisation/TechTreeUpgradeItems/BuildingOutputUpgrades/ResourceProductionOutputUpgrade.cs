/*
 * Unlock effect that overwrites, rather than adds to, the chosen building type's resource
 * production output multiplier with setMultiplier.
 */
using UnityEngine;

public class ResourceProductionOutputUpgrade : TechTreeUnlock
{
    public BuildingTypesEnum buildingTypesEnum;
    public float setMultiplier = 1f;

    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingTypesEnum).resourceProductionUpgrades.ResourceProductionOutputMult = setMultiplier;
    }
}
