/*
 * Completes on the next tumor-destroyed event; TaskComplete itself detaches the handler before the
 * base completion runs.
 */
using UnityEngine;

public class DestroyAnomalousTumorTask : EventTaskBase
{
    public override void TaskEnter()
    {
        SceneReferenceController.SR.tumorManager.OnTumorDestroyed += TaskComplete;
    }

    public override void TaskComplete()
    {
        SceneReferenceController.SR.tumorManager.OnTumorDestroyed -= TaskComplete;
        base.TaskComplete();
    }
}
