/*
 * Unlock effect that adds setMultiplier to the chosen building type's oxygen output multiplier, so
 * defaults of 1 and 1 give 2.
 */
using UnityEngine;

public class O2OutputUpgrade: TechTreeUnlock
{
    public BuildingTypesEnum buildingTypesEnum;
    public float setMultiplier = 1f;

    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingTypesEnum).oxygenGeneratorUpgrades.oxygenOutputMult += setMultiplier;
    }
}
