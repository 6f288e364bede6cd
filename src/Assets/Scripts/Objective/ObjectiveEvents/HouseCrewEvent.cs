using UnityEngine;

public class HouseCrewEvent : ObjectiveEventBase
{
    public override void ActivateOutcome() // Need this to wait for all crew to be rescued
    {
        // Any incomplete task passes false; an empty task list passes true.
        for (int i = 0; i < allObjectiveTasks.Count; i++)
        {
            if (!allObjectiveTasks[i].IsTaskComplete)
            {
                base.ActivateOutcome(false);
                return;
            }
        }
        base.ActivateOutcome(true);
    }
}
