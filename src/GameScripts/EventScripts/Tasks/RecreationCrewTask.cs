/*
 * Completes when enough crew are in recreation, as reported by the crew manager's recreational
 * event. The target is either every crew member or at least a fixed number, and the handler
 * detaches itself before completing.
 */
using System;
using Assets.SimpleLocalization;
using UnityEngine;


public class RecreationCrewTask : EventTaskBase
{
    public bool recreationForAllCrew;
    public int recreationForNumberOfCrew;

    public override void TaskEnter()
    {
        // The key is replaced by its localized text with the required number filled in.
        shortDescriptionKey = LocalizationManager.Localize(shortDescriptionKey, new object[] { recreationForNumberOfCrew});
        SceneReferenceController.SR.crewManager.RecreationalCrewEventHandler += EventUpdate;
    }

    public void EventUpdate(object o, int recreationCrewCount)
    {
        if (recreationForAllCrew)
        {
            // Compares against the crew count at the moment of the event; for example, 7 in
            // recreation out of 7 crew completes the task.
            if(recreationCrewCount >= SceneReferenceController.SR.crewManager.allCrew.Count)
            {
                SceneReferenceController.SR.crewManager.RecreationalCrewEventHandler -= EventUpdate;
                TaskComplete();
            }
        }
        else if (recreationCrewCount >= recreationForNumberOfCrew)
        {
            SceneReferenceController.SR.crewManager.RecreationalCrewEventHandler -= EventUpdate;
            TaskComplete();
        }

    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
