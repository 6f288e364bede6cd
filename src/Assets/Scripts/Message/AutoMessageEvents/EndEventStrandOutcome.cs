/*
 * Outcome that asks the event trigger manager to end its configured event strand when triggered.
 */
using UnityEngine;

public class EndEventStrandOutcome : EventOutcome
{
    public ObjectiveEventStrand eventStrand;

    public override void TriggerOutcome(string eventName)
    {
            SceneReferenceController.SR.eventTriggerManager.EndEventStrand(eventStrand);
    }
}
