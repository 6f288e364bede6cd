/*
 * Activates its strand the first time the crew manager reports an injured-crew value above two,
 * then unsubscribes.
 */
using UnityEngine;

public class ObjectiveEventStrandTriggerInjuries : ObjectiveEventStrandTrigger
{
    
    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.crewManager.InjuredCrewEventHandler += InjuredCrewChanged;
    }

    public void InjuredCrewChanged(object o, int value)
    {
        // The check is strictly greater, so a value of 2 does nothing and 3 or more activates.
        if (value > 2)
        {
            ActivateAssociatedEventStrand();
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        base.ActivateAssociatedEventStrand();
        SceneReferenceController.SR.crewManager.InjuredCrewEventHandler -= InjuredCrewChanged;

    }
}
