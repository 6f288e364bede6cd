/*
 * Unlock effect that overwrites the upgrade controller's maximum lifespan multiplier with
 * lifespanMultiplier, reached through the tech tree controller.
 */
using UnityEngine;

public class CloningLifespanUpgrade: TechTreeUnlock
{
    public float lifespanMultiplier;
    public override void OnUnlock()
    {
        SceneReferenceController.SR.techTreeController.upgradeController.maxLifeSpanIncreaseUpgrade = lifespanMultiplier;
    }
}
