/*
 * Completes once the destroyed lab's research is complete: at once if it already is, otherwise on
 * a later finish-research event.
 */
using UnityEngine;

public class CompleteAnomalousResearchTask : EventTaskBase
{
    public override void TaskEnter()
    {
        if (SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.ResearchComplete)
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.OnFinishResearch += OnFinishResearch;
    }

    private void OnFinishResearch()
    {
        // Finish events that arrive before ResearchComplete is set are ignored; unsubscribing
        // before completing stops later events from completing the task again.
        if (!SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.ResearchComplete) return;
        SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.OnFinishResearch -= OnFinishResearch;
        TaskComplete();
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
