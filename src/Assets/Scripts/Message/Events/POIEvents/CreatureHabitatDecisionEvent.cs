/*
 * Activating this event's tag completes it at once, skipping POIEvent's tag setup.
 */
using UnityEngine;

public class CreatureHabitatDecisionEvent : POIEvent
{
    public override void ActivateEventTag(EventManager eventManger)
    {
        EventComplete();
    }
}
