/*
 * Asset type for percentage upgrades that adds only its own create-menu entry to
 * TechTreeUpgradeItem.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TechTree Percentage Upgrade Item", menuName = "ScriptableObjects/TechTree Percentage Upgrade Item", order = 1)]
public class TechTreePercentageUpgradeItem : TechTreeUpgradeItem
{
}
