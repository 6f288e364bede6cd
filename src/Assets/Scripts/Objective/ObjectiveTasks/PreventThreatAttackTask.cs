/*
 * Completes on the next prevented threat attack; TaskComplete itself unsubscribes from the threat
 * manager before the base completion runs.
 */
using UnityEngine;

public class PreventThreatAttackTask : EventTaskBase
{
    public override void TaskEnter()
    {
        SceneReferenceController.SR.threatManager.OnThreatAttackPrevented += TaskComplete;
    }

    public override void TaskComplete()
    {
        SceneReferenceController.SR.threatManager.OnThreatAttackPrevented -= TaskComplete;
        base.TaskComplete();
    }
}
