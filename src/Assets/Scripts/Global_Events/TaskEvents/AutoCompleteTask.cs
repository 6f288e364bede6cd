/*
 * Performs a one-off action chosen by autoCompleteTaskType, such as starting a revealed threat
 * wave or winning the objective, and then completes within the same call.
 */
using UnityEngine;

public class AutoCompleteTask : EventTaskBase
{
    public AutoCompleteTaskType autoCompleteTaskType;

    public override void TaskEnter()
    {
        switch (autoCompleteTaskType)
        {
            case (AutoCompleteTaskType.FireThreatWave):
                SceneReferenceController.SR.threatManager.threatRevealed = true;
                SceneReferenceController.SR.threatManager.StartThreatWave(12);
                SceneReferenceController.SR.threatManager.ActiveInDarkness = true;
                break;
            case (AutoCompleteTaskType.EndGame):
                SceneReferenceController.SR.objectiveController.ObjectiveWin();
                break;
        }
        // Reached for every type, including types with no case, so the task never waits.
        TaskComplete();
    
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
    }

   
}
