/// <summary>
/// Adds increaseValue to one upgrade multiplier of the chosen building type. The multiplier is fuel
/// usage or maximum output on its power generator upgrades, or output on its oxygen generator
/// upgrades. Repeated triggers add up: two triggers at 0.1 raise a multiplier by 0.2.
/// </summary>
public class UpgradeOutcome : EventOutcome
{
    public BuildingTypesEnum buildingType;
    public float increaseValue = .1f; // e.g. .1 or 10%

    public enum UpgradeType
    {
        PowerCoalEfficiency = 0,
        PowerOutput = 1,
        OxygenOutput = 2,
    }

    public UpgradeType upgradeType;

    public override void TriggerOutcome(string eventName)
    {
        if (upgradeType == UpgradeType.PowerCoalEfficiency)
            SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingType)
                    .PowerGeneratorUpgrades.fuelUsageMult += increaseValue;
        else if (upgradeType == UpgradeType.PowerOutput)
            SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingType)
                    .PowerGeneratorUpgrades.maxPowerOutputMult += increaseValue;        
        else if (upgradeType == UpgradeType.OxygenOutput)
            SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingType)
                .oxygenGeneratorUpgrades.oxygenOutputMult += increaseValue;
    }
}
