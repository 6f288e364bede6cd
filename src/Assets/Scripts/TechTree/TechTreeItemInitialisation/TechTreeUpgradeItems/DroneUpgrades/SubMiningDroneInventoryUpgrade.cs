/*
 * Unlock effect that turns on the unit manager's sub inventory upgrade flag.
 */
using UnityEngine;

public class MiningDroneInventoryUpgrade : TechTreeUnlock
{
    public override void OnUnlock()
    {
        SceneReferenceController.SR.controllableUnitManager.subInventoryUpgrade = true;
    }
}
