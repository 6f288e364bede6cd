/*
 * Editor-creatable tech tree upgrade asset that adds one integer capacity increase.
 */
using UnityEngine;
using UnityEngine.InputSystem;


[CreateAssetMenu(fileName = "TechTree Capacity Upgrade Item", menuName = "ScriptableObjects/TechTree Capacity Upgrade Item", order = 1)]
public class TechTreeCapacityUpgradeItem : TechTreeUpgradeItem
{
    [Header("Capacity Upgrade Value")]
    public int capacityIncrease;
}
