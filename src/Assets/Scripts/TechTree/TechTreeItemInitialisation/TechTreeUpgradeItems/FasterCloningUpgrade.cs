/*
 * Unlock effect that overwrites the upgrade controller's cloning speed bonus with
 * cloningMultiplier, 1 by default.
 */
using UnityEngine;

public class FasterCloningUpgrade : TechTreeUnlock
{
    public float cloningMultiplier = 1f;
    public override void OnUnlock()
    {
        SceneReferenceController.SR.techTreeController.upgradeController.cloningSpeedBonus = cloningMultiplier;
    }
}
