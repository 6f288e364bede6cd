/*
 * Applies submarine tech-tree upgrades; only the improved drill bit upgrade has an effect.
 */
using UnityEngine;

public class SubmarineUpgradeController : MonoBehaviour
{
    public void UpgradeSubmarine(SubmarineUpgradeType submarineUpgradeType, TechTreeUpgradeItem item)
    {
        if (submarineUpgradeType == SubmarineUpgradeType.ImprovedDrillBit)
        {
            UpgradeDrillBits(item);
        }
    }

    public void UpgradeDrillBits(TechTreeUpgradeItem item)
    {
        // Appends the upgrade resource list to the mineable list, so each call adds those entries
        // again.
        SceneReferenceController.SR.controllableUnitManager.mineableResources.AddRange(SceneReferenceController.SR.controllableUnitManager.subUpgradeResources);
    }
}
