/*
 * Queues the object returned by CreateCopyScriptableObject for eventToActivate, not the
 * eventToActivate asset itself.
 */
using UnityEngine;

public class ActivateEventOutcome : EventOutcome
{
    public EventBase eventToActivate;
    public override void TriggerOutcome(string eventName)
    {
        Object copy = SceneReferenceController.SR.eventManager.eventTriggerManager.CreateCopyScriptableObject(eventToActivate);
        SceneReferenceController.SR.eventManager.AddEventToQueue(copy);
    }
}
