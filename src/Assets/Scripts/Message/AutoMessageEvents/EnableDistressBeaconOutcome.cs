/*
 * When the beacon flag is set, the destroyed lab is marked as having received the signal;
 * otherwise the signal is marked disabled and the distress signal achievement unlocks.
 */
using UnityEngine;

public class EnableDistressBeaconOutcome : EventOutcome
{
    public bool distressBeaconActive;

    public override void TriggerOutcome(string eventName)
    {
        if (distressBeaconActive)
        {
            SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.SignalReceived = true;
        }
        else
        {
            SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.SignalDisabled = true;
            Achievements.AchievementManager.UnlockAchievement(Achievements.Achievement.Id21_DistressSignal);
        }
    }
}
