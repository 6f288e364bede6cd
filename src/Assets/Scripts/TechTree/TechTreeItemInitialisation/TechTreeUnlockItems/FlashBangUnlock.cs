/*
 * Unlock effect that sets the flash-bang flag on the shared upgrade controller.
 */
using UnityEngine;

public class FlashBangUnlock : TechTreeUnlock
{
    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.isFlashBangsUnlocked = true;
    }
}
