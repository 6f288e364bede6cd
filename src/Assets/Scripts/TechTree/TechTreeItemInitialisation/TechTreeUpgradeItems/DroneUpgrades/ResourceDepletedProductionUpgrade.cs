/*
 * Unlock effect that sets the chosen building type's depleted production multiplier; the property
 * clamps to 2–4, so the default 1.5 is stored as 2.
 */
using UnityEngine;

public class ResourceDepletedProductionUpgrade : TechTreeUnlock
{
    public BuildingTypesEnum buildingTypesEnum;
    public float setMultiplier = 1.5f;

    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingTypesEnum).resourceProductionUpgrades.ResourceDepletedProductionMult = setMultiplier;
    }
}
