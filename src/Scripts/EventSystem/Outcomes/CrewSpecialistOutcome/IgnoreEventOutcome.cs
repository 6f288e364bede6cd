/*
 * When triggered, only marks the outcome as ignored by the player.
 */
using UnityEngine;

public class IgnoreEventOutcome : EventOutcome
{
    public override void TriggerOutcome(string eventName)
    {
        hasPlayerIgnored = true;
    }
}
