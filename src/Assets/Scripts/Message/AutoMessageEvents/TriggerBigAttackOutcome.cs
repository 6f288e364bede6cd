/*
 * Outcome that tells the threat manager to trigger a big attack.
 */
using UnityEngine;

public class TriggerBigAttackOutcome : EventOutcome
{

    public override void TriggerOutcome(string eventName)
    {
        SceneReferenceController.SR.threatManager.TriggerBigAttack();
    }
}
