/*
 * POIEvent subtype whose tag activation simply forwards to the base behaviour.
 */
using UnityEngine;

public class DecimatedWhaleDecisionEvent : POIEvent
{
    public override void ActivateEventTag(EventManager eventManger)
    {
        base.ActivateEventTag(eventManger);
    }
}
