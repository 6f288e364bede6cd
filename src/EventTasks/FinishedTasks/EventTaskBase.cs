using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventTaskBase : ScriptableObject, ISaveable {
    [ScriptableObjectIdAttribute][ReadOnly] public string uniqueId;

    // Each ObjectiveEvent consists of several ObjectiveEventTasks
    // ObjectiveEvent holds a reference to this task
    public EventBase parentObjective;

    // When an ObjectiveTask is completed, it's Complete flag is set to true
    private bool isTaskComplete;

    /// <summary>
    /// The tutorial for this task is cleared only when the flag actually changes, so setting the
    /// same value again leaves it alone.
    /// </summary>
    public bool IsTaskComplete {
        get { return isTaskComplete; }
        set {
            if (value != isTaskComplete) {
                SceneReferenceController.SR.menuController.menuControllerTutorial.SetActiveTaskTutorial(this, false);
            }
            isTaskComplete = value;
        }
    }

    // This is the current Value as displayed when the event is being initiated
    // Ex: Arrive at the Ice POI
    // Ex: Scan a Copper Deposit 1/1
    public string shortDescriptionKey;
    public string audioTextKey;

    // This is the value that is continuously shown on the tracked mission until completion
    // CASE 1: Scan Copper Deposit 0/1
    // CASE 2: If no tracked amount, then -1
    // CASE 3: If already complete -1
    public int trackedCurrentAmount;
    public int trackedRequiredAmount;

    public List<object> SavableData = new List<object>();

    [Serializable] 
    public struct SaveEntityData
    {
        public bool isTaskComplete;
        public List<object> savableData;
    }
    
    /// <summary>
    /// Marks the task done and fills its tracked amount, so 0/1 becomes 1/1. While any sibling task
    /// is open, only the task sound plays. The last task plays the objective sound and activates
    /// the outcome 3 seconds later.
    /// </summary>
    public virtual void TaskComplete() {
        IsTaskComplete = true;
        trackedCurrentAmount = trackedRequiredAmount;
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateObjectiveTrackedInfo(parentObjective);
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateEventTaskUI(parentObjective);
        for (int i = 0; i < parentObjective.allObjectiveTasks.Count; i++) {
            if (!parentObjective.allObjectiveTasks[i].IsTaskComplete) {
                SceneReferenceController.SR.gameAudioController.ObjectiveTaskCompleteAudio.Play();
                return;
            }
        }

        SceneReferenceController.SR.gameAudioController.ObjectiveCompleteAudio.Play();
        // A ScriptableObject cannot run coroutines itself, so the event manager hosts the delay.
        SceneReferenceController.SR.eventManager.StartCoroutine(DelayActivateOutcome(parentObjective, 3f));
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores Time.timeScale, so the delay still elapses while the game is
    /// paused.
    /// </summary>
    public IEnumerator DelayActivateOutcome(EventBase objectiveEventBase, float t) {
        yield return new WaitForSecondsRealtime(t);

        objectiveEventBase.ActivateOutcome(true);
    }

    public virtual void TaskCheck() {
    }

    public virtual void ActivateTutorial() {
        SceneReferenceController.SR.menuController.menuControllerTutorial.SetActiveTaskTutorial(this, true);
    }

    public virtual void DeactivateTutorial() {
        SceneReferenceController.SR.menuController.menuControllerTutorial.SetActiveTaskTutorial(this, false);
    }

    public bool isLoaded;
    public virtual void TaskEnter() {
    }

    public virtual void TaskExit() {
    }
    
    public virtual object SaveData() {
        SaveEntityData saveData = new SaveEntityData {
            isTaskComplete = IsTaskComplete,
            savableData = SavableData
        };

        return saveData;
    }

    /// <summary>
    /// loadData must be a SaveEntityData or the cast throws. isLoaded lets TaskEnter overrides skip
    /// first-entry side effects, and the property setter updates the tutorial if the state changes.
    /// </summary>
    public virtual void LoadData(object loadData) {
        var saveDataInstance = (SaveEntityData) loadData;
        isLoaded = true;
        IsTaskComplete = saveDataInstance.isTaskComplete;
        SavableData = saveDataInstance.savableData;
    }
}
