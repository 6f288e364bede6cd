/*
 * Adds the configured strand to the trigger manager, then rechecks the objective strands so the
 * new one is evaluated at once.
 */
using UnityEngine;

public class StartEventStrandOutcome : EventOutcome
{
    public ObjectiveEventStrand eventStrand;

    public override void TriggerOutcome(string eventName)
    {
        SceneReferenceController.SR.eventTriggerManager.AddStrand(eventStrand);
        SceneReferenceController.SR.eventTriggerManager.CheckObjectiveEventStrands();
    }
}
