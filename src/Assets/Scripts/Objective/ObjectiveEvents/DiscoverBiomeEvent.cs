/*
 * Objective event whose outcome override only forwards to the base.
 */
using UnityEngine;

public class DiscoverBiomeEvent : ObjectiveEventBase
{
    public override void ActivateOutcome()
    {
        base.ActivateOutcome();
    }
   
}
