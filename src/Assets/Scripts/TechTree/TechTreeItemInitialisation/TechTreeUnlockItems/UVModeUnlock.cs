/*
 * Unlock effect that copies its own isUVModeUnlocked setting to the upgrade controller, then has
 * the threat manager apply that state.
 */
using UnityEngine;

public class UVModeUnlock : TechTreeUnlock
{
    public bool isUVModeUnlocked;
    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.isUVModeUnlocked = isUVModeUnlocked;
        SceneReferenceController.SR.threatManager.SetUVModeUnlockState();
    }
}
