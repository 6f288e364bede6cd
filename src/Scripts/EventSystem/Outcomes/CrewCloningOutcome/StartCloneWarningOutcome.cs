/*
 * Sets the cloning manager's firstClonesPrinted flag when triggered; Setup does nothing.
 */
using UnityEngine;

public class StartCloneWarningOutcome : EventOutcome
{
    public override void Setup(EventBase parentEvent)
    {        
    }

    public override void TriggerOutcome(string eventName)
    {
        SceneReferenceController.SR.cloningManager.firstClonesPrinted = true;
    }
}
