/*
 * Unlock effect that appends the unit manager's subUpgradeResources to its mineableResources
 * collection through AddRange.
 */
using TorsaRex.Plants.Reproduction;
using UnityEngine;

public class ReinforcedDrillBitUpgrade : TechTreeUnlock
{
    public override void OnUnlock()
    {
        SceneReferenceController.SR.controllableUnitManager.mineableResources.AddRange(SceneReferenceController.SR.controllableUnitManager.subUpgradeResources);
    }
}
