/*
 * Unlock effect that sets the long-range scan flag, then calls the sonar tower manager's
 * UpgradeSonarTowers with 100 and 1.
 */
using UnityEngine;

public class LongRangeScanUnlock : TechTreeUnlock
{
    public override void OnUnlock()
    {
        SceneReferenceController.SR.upgradeController.isLongRangeScanUnlocked = true;
        SceneReferenceController.SR.sonarTowerManager.UpgradeSonarTowers(100, 1);
    }
}
