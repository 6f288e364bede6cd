/*
 * Unlock effect that replaces the chosen building type's power requirement multiplier with
 * setMultiplier, so the latest unlock to run decides the value.
 */
using UnityEngine;

public class PowerRequirementUpgrade: TechTreeUnlock
{
    public BuildingTypesEnum buildingTypesEnum;
    public float setMultiplier = 1f;

    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingTypesEnum).BuildingModuleUpgrades.powerRequiredMult = setMultiplier;
    }
}
