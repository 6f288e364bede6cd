/*
 * Activates its strand the first time the power priority manager reports an output value at or
 * above PowerConsumptionThreshold, then unsubscribes.
 */
using UnityEngine;

public class ObjectiveEventStrandTriggerPowerConsumption : ObjectiveEventStrandTrigger
{
    
    [SerializeField]
    private float PowerConsumptionThreshold;

    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.powerPriorityManager.PowerOutputEventHandler += PowerUsageChanged;
    }

    public void PowerUsageChanged(object o, EventInfo value)
    {
        // The comparison is inclusive: with a threshold of 50, a reported 50 activates and 49.9
        // does not.
        if (value.valueFloat >= PowerConsumptionThreshold)
        {
            ActivateAssociatedEventStrand();
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        base.ActivateAssociatedEventStrand();

            SceneReferenceController.SR.powerPriorityManager.PowerOutputEventHandler -= PowerUsageChanged;
    }
}
