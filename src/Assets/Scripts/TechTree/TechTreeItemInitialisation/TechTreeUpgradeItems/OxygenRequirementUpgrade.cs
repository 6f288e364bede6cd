/*
 * Unlock effect that replaces the chosen building type's oxygen requirement multiplier with
 * setMultiplier instead of adding to it.
 */
using UnityEngine;

public class OxygenRequirementUpgrade: TechTreeUnlock
{
    public BuildingTypesEnum buildingTypesEnum;
    public float setMultiplier = 1f;

    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingTypesEnum).BuildingModuleUpgrades.oxygenMult = setMultiplier;
    }
}
