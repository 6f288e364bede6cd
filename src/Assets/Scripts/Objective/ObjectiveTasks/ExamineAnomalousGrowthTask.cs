/*
 * Completes on the next tumor-explored event; TaskComplete itself detaches the handler before the
 * base completion runs.
 */
using UnityEngine;

public class ExamineAnomalousGrowthTask : EventTaskBase
{
    public override void TaskEnter()
    {
        SceneReferenceController.SR.explorationManager.OnTumorExplored += TaskComplete;
    }

    public override void TaskComplete()
    {
        SceneReferenceController.SR.explorationManager.OnTumorExplored -= TaskComplete;
        base.TaskComplete();
    }
}
