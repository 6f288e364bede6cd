/*
 * Completes when the destroyed lab is repaired: at once if IsRepaired already holds, otherwise on
 * the first repairs-finished event.
 */
using UnityEngine;

public class RepairDestroyedLabTask : EventTaskBase
{
    public override void TaskEnter()
    {
        if (SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.IsRepaired)
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.OnFinishRepairs += OnFinishRepairs;
    }

    private void OnFinishRepairs()
    {
        // IsRepaired is not rechecked here; the first finish event detaches the handler and then
        // completes the task.
        SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.OnFinishRepairs -= OnFinishRepairs;
        TaskComplete();
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
