/*
 * Task that completes once the tech tree's unlocked tier reaches the required index. It completes
 * at once if the tier is already there on entry; otherwise it rechecks on every tier unlock and
 * unsubscribes on completion.
 */
using UnityEngine;

// What needs to exist or happen for the task to complete and be considered finished

public class TechTreeTierTask : EventTaskBase
{
    public int requiredTechTreeTierIndex;

    public override void TaskEnter()
    {
        // The comparison uses >=, so a required index of 2 with a current tier of 3 completes
        // immediately.
        if (SceneReferenceController.SR.techTreeController.currentUnlockedTier >= requiredTechTreeTierIndex)
        {
            TaskComplete();
        }
        else
        {
            SceneReferenceController.SR.techTreeController.unlockedNewTier += ConstructionObjectiveCheck;
        }
    }

    public void ConstructionObjectiveCheck(object sender, int value)
    {
        if(SceneReferenceController.SR.techTreeController.currentUnlockedTier >= requiredTechTreeTierIndex)
        {
            TaskComplete();
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.techTreeController.unlockedNewTier -= ConstructionObjectiveCheck;
    }
}
