/*
 * Task that completes when a specific tech tree item is unlocked. On entry it can unhide the item
 * and set its science cost to zero. It then completes at once if the item is already unlocked, or
 * else waits for unlock notifications and matches each one's value against the item ID.
 */
using System.Linq;
using UnityEngine;

public class TechTreeUnlockTaskBase : EventTaskBase
{
    public int requiredTechTreeTierIndex;
    public TechTreeItem requiredUnlock;
    public bool unhideTechTreeItem;
    public bool makeUnlockFree;

    public override void TaskEnter()
    {
        if (unhideTechTreeItem)
        {
            // Each lookup finds the controller's own entry by matching itemID; if no entry
            // matches, FirstOrDefault yields null and the member access throws.
            SceneReferenceController.SR.techTreeController.allTechTreeItems.FirstOrDefault(x => x.itemID == requiredUnlock.itemID).HiddenInTechTree = false;
        }

        if (makeUnlockFree)
        {
            SceneReferenceController.SR.techTreeController.allTechTreeItems.FirstOrDefault(x => x.itemID == requiredUnlock.itemID).sciencePointCostToUnlock = 0f;
        }

        if (SceneReferenceController.SR.techTreeController.allTechTreeItems.FirstOrDefault(x => x.itemID == requiredUnlock.itemID).itemState == ItemState.Unlocked)
        {
            TaskComplete();
        }
        else
        {
            SceneReferenceController.SR.techTreeController.unlockedNewItem += TechTreeUnlockObjectiveCheck;
        }
    }

    public void TechTreeUnlockObjectiveCheck(object sender, int value)
    {
        if (value == requiredUnlock.itemID)
        {
            TaskComplete();
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.techTreeController.unlockedNewItem -= TechTreeUnlockObjectiveCheck;
    }
}
