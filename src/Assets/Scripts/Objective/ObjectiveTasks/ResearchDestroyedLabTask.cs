/*
 * Completes once the destroyed lab's completed samples reach requiredSamples, checked on entry and
 * again after each finished research.
 */
using UnityEngine;

public class ResearchDestroyedLabTask : EventTaskBase
{
    /// <summary>
    /// The threshold is compared with &gt;=, so going past it also counts.
    /// </summary>
    public int requiredSamples;
    public override void TaskEnter()
    {
        if (SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.SamplesComplete >= requiredSamples)
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.OnFinishResearch += OnFinishResearch;
    }

    private void OnFinishResearch()
    {
        // For example, requiredSamples 3 with 2 done keeps listening; the finish that brings the
        // count to 3 detaches and completes.
        if (SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.SamplesComplete >= requiredSamples)
        {
            SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.OnFinishResearch -= OnFinishResearch;
            TaskComplete();
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
