/*
 * Arms on a day change where the day has reached NumberOfDaysUntilActive and the prerequisite
 * event is among the event manager's completed events. It then counts further day changes and
 * activates its strand once enough have passed.
 */
using UnityEngine;
using System.Linq;

public class ObjectiveEventStrandTriggerTimeAfterPrerequisiteEvent : ObjectiveEventStrandTrigger
{

    [SerializeField]
    private float NumberOfDaysUntilActive;
    
    /// <summary>
    /// -1 means not yet armed; 0 and above count day changes since arming.
    /// </summary>
    private float currentNumberOfDaysSincePrequisiteEvent =-1;



    [SerializeField]
    private float numberOfDaysAfterPrerequisiteEventUntilActive;

    [SerializeField]
    private EventBase prerequisiteObjectiveEvent;



    public override void SubscribeTrigger()
    {
        // Resetting here re-arms from scratch each time the trigger subscribes.
        currentNumberOfDaysSincePrequisiteEvent = -1;
        SceneReferenceController.SR.dayCycleController.OnDayChange += DayChanged;

    }

    public void DayChanged(object o, int value)
    {
        if (currentNumberOfDaysSincePrequisiteEvent == -1)
        {
            if (value >= NumberOfDaysUntilActive && SceneReferenceController.SR.eventManager.completedEvents.Where(x => x.eventID == prerequisiteObjectiveEvent.eventID).ToList().Count>0)
            {
                // Arming uses up this day change, so counting starts on the next one.
                currentNumberOfDaysSincePrequisiteEvent = 0;
                return;
            }
        }
        else
        {
            currentNumberOfDaysSincePrequisiteEvent++;
            // The check is strictly greater. With numberOfDaysAfterPrerequisiteEventUntilActive at
            // 2, arming sets 0, the next changes give 1 and 2, and the third makes 3 and
            // activates.
            if (currentNumberOfDaysSincePrequisiteEvent > numberOfDaysAfterPrerequisiteEventUntilActive)
            {
                ActivateAssociatedEventStrand();
            }
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        
        base.ActivateAssociatedEventStrand();
        SceneReferenceController.SR.dayCycleController.OnDayChange -= DayChanged;

    }
}
