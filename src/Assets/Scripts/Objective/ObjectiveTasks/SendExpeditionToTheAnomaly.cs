/*
 * Completes once an expedition to the creature habitat has been sent: at once if the flag is
 * already set, otherwise on the sent event.
 */
using UnityEngine;

public class SendExpeditionToTheAnomaly : EventTaskBase
{
    public override void TaskEnter()
    {
        if (SceneReferenceController.SR.explorationManager.CreatureHabitatExpeditionSent)
        {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.explorationManager.OnCreatureHabitatExpeditionSent += OnCreatureHabitatExpeditionSent;
    }

    private void OnCreatureHabitatExpeditionSent()
    {
        // Detaches before completing, so a single event completes the task only once.
        SceneReferenceController.SR.explorationManager.OnCreatureHabitatExpeditionSent -= OnCreatureHabitatExpeditionSent;
        TaskComplete();
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }
}
