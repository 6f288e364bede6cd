/*
 * Completes at once if any building already has a priority other than 1, otherwise on the first
 * building priority change.
 */
using UnityEngine;

public class SetBuildingPriorityTask : EventTaskBase
{
    public override void TaskEnter()
    {
        foreach (BuildingModule buildingModule in SceneReferenceController.SR.buildingManager.buildingModules)
        {
            // For example, priorities 1, 1, 2 complete the task at the third building, while all
            // 1s, or no buildings at all, subscribe to the change event instead.
            if (buildingModule.userPriority != 1)
            {
                TaskComplete();
                return;
            }
        }

        //AddListeners
        SceneReferenceController.SR.crewManager.crewAssignmentManager.OnBuildingPriorityChanged += CompleteTaskAndRemoveListener;
    }

    void CompleteTaskAndRemoveListener()
    {
        SceneReferenceController.SR.crewManager.crewAssignmentManager.OnBuildingPriorityChanged -= CompleteTaskAndRemoveListener;
        TaskComplete();
    }
}
