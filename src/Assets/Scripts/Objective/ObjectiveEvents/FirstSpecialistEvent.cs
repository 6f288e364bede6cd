/*
 * Objective event whose outcome override only forwards to the base.
 */
using UnityEngine;

public class FirstSpecialistEvent : ObjectiveEventBase
{
    public override void ActivateOutcome()
    {
        base.ActivateOutcome();
    }
}
