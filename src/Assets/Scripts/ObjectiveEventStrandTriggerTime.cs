/*
 * Activates its strand on the first day change whose day value reaches NumberOfDaysUntilActive,
 * then stops listening to day changes.
 */
using UnityEngine;

public class ObjectiveEventStrandTriggerTime : ObjectiveEventStrandTrigger
{
    
    [SerializeField]
    private float NumberOfDaysUntilActive;


    public override void SubscribeTrigger()
    {
        SceneReferenceController.SR.dayCycleController.OnDayChange += DayChanged;

    }

    public void DayChanged(object o, int value)
    {
        // The int day is compared with a float threshold, so a threshold of 4.5 first activates on
        // day 5.
        if (value >= NumberOfDaysUntilActive)
        {
            ActivateAssociatedEventStrand();
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        
        base.ActivateAssociatedEventStrand();
        SceneReferenceController.SR.dayCycleController.OnDayChange -= DayChanged;

    }
}
