/*
 * Unlock effect that sets, rather than adds to, the upgrade controller's extra cloning slot count.
 */
using UnityEngine;

public class CloningSlotUpgrade : TechTreeUnlock
{
    public int slotsToUnlock;
    public override void OnUnlock()
    {
        SceneReferenceController.SR.techTreeController.upgradeController.additionalSlotUpgrade = slotsToUnlock;
    }
}
