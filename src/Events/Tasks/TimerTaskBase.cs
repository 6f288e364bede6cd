/*
 * Timer task. On entry it resets its counters, converts the day count into seconds, watches the
 * dead-crew collection and registers itself with the event manager. A crew death before completion
 * fails the parent objective, and completion reports success to it.
 */
using System.Collections.Specialized;
using UnityEngine;

public class TimerTaskBase : EventTaskBase
{
    public int targetNumberOfDays;
    public int currentNumberOfDaysSinceLastOccurence;
    [HideInInspector]
    public float targetDuration;
    [HideInInspector]
    public float currentElapasedDuration;
    [HideInInspector]
    public bool taskFailed;

    public override void TaskEnter()
    {
        currentNumberOfDaysSinceLastOccurence = 0;
        currentElapasedDuration = 0f;
        // Example: 3 days with a 600-second day gives a target of 1800 seconds.
        targetDuration = targetNumberOfDays * SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;
        SceneReferenceController.SR.crewManager.allDeadCrew.CollectionChanged += TimerObjectiveCheck;
        SceneReferenceController.SR.eventManager.AddTimerTask(this);
    }

    public virtual void TimerObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        // Only changes that carry new items, such as an add, count as a death; a removal leaves
        // NewItems null.
        if (args.NewItems != null)
        {
            taskFailed = true;
            SceneReferenceController.SR.crewManager.allDeadCrew.CollectionChanged -= TimerObjectiveCheck;
            parentObjective.ActivateOutcome(false);
        }
    }

    public override void TaskComplete()
    {
        SceneReferenceController.SR.crewManager.allDeadCrew.CollectionChanged -= TimerObjectiveCheck;
        parentObjective.ActivateOutcome(true);
    }
}
