using UnityEngine;

/// <summary>
/// Has no asset menu of its own; subclasses provide one. CheckUpgradeUnlockedAndApply reads the
/// category: Capacity adds or subtracts the multiplier, and Percentage multiplies by it.
/// </summary>
public class TechTreeUpgradeItem : TechTreeItem
{
    [Header("Upgrade Information")]
    public TechTreeUpgradeType techTreeUpgradeType;
    public TechTreeUpgradeCategory techTreeUpgradeCategory;

    [Header("Building Upgrade")]
    public BuildingTypesEnum buildingToUpgrade;

    [Header("Submarine Upgrade")]
    public SubmarineUpgradeType submarineUpgradeType;

    [Header("Upgrade Values")]
    public float upgradeMultiplier;
    public string multiplierDescriptionValue; //to be set on the prefab to initiate what you want it to show.
}
