/*
 * Defines a game event as a ScriptableObject: the designer-set fields (decisions, objective tasks,
 * outcomes, timing) sit alongside runtime state that Unity does not serialize and that is carried
 * through saves by SaveData/LoadData instead. SetUpUID gives the event a fresh GUID and swaps each
 * task for a copy parented to this event. ActivateEvent or StartObjective then enters the tasks.
 * SelectOption adds a decision's tasks and triggers its outcomes, and EventComplete marks the
 * event done once and informs the parent strand, the event manager and the objective UI. All scene
 * objects are reached through the SceneReferenceController.SR singleton.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fields under headers are edited on the asset. The NonSerialized fields are skipped by Unity's
/// serializer, so their values last across a save only because SaveData writes them into
/// SavableEntityData and LoadData reads them back.
/// </summary>
public class EventBase : ScriptableObject, ISaveable
{
    // EVENT BASE
    [Header("Event Details")]
    public string eventBaseName;
   /// <summary>
   /// Saved and restored through SavableEntityData.eventID, an int, while the string eventID below
   /// travels as uniqueEventID.
   /// </summary>
   [Tooltip("Set via the EventSCManager scriptable object.")]public int eventIndex;
    /// <summary>
    /// EventComplete matches this string against the narrative objective events to decide whether
    /// the objective text panel may be hidden.
    /// </summary>
    [ReadOnly][ScriptableObjectId] public string eventID;
    /// <summary>
    /// EventComplete sets currentEventStepComplete on this strand. It is saved by
    /// eventStrandUniqueID and looked up again among the active strands on load.
    /// </summary>
    public ObjectiveEventStrand parentObjectiveEventStrand;

    [Header("Audio Event")]
    public bool isAudioEvent;    
    public bool skipMessage;
    
    [Header("Objective Tasks")]
    public List<EventTaskBase> allObjectiveTasks = new List<EventTaskBase>();

    [Header("Decisions")]
    public List<Decision> decisions;

    [Header("Activation Messages")]
    public MessageObject eventActivateMessage;

    [Header("Objective Outcome")]
    public List<EventOutcome> successEventOutcomes;
    public List<EventOutcome> failureEventOutcomes;

    [Header("Event Conditions")]
    public GameTimeState gameTimeState;

    [Header("Event Occurance")]
    [Tooltip("Should the event happen a single time.")]
    public bool isSingleTimeEvent;      
    [Tooltip("Should multiple occurrences of this event run simultaneously.")] 
    public bool allowMultipleOccurrences;
    [Tooltip("The time before this event can reoccur.")]
    public float coolDownTimeInDays = 10f;
    [Tooltip("Does this event have a timer until auto open?")]
    public bool hasTimeLimitToOpen;
    /// <summary>
    /// SaveData writes this value twice, as eventTimeRemaining and eventTimeRemainingThresold.
    /// LoadData assigns both, and the later assignment wins, so both must carry the same number.
    /// </summary>
    [Tooltip("The time remaining before the event auto opens")]
    public float eventTimeRemainingUntilAutoOpen = 350;

    [Tooltip("Does this event have limited time to complete objective tasks?")]
    public bool hasTimeLimitToComplete;
    [Tooltip("The time remaining before the event auto completes")]
    public float eventTimeRemainingToCompleteTasks = 350;

    [Header("Auto Completeing Objectives")]
    public bool autoCompleteObjective;

    [Header("Event Image / Sprite")]
    public Sprite eventSprite;

    /// <summary>
    /// The three flags below are runtime only. outcomeMessageDisplayed is also cleared in Awake.
    /// </summary>
    [System.NonSerialized] public bool isEventActive;
    [System.NonSerialized] public bool isEventTagActived;
    [System.NonSerialized] public bool outcomeMessageDisplayed;


    // associated objects
    [System.NonSerialized]
    public UIObjective associatedUIObjective;
    /// <summary>
    /// A GUID set by SetUpUID. It keys the hub status tag and the objective text entry for this
    /// event.
    /// </summary>
    [System.NonSerialized] public string uniqueID;
    /// <summary>
    /// Guard for EventComplete, so that its side effects run only once per event instance.
    /// </summary>
    [System.NonSerialized] public bool isCompleted;
    [System.NonSerialized] public float coolDownTime;
    /// <summary>
    /// The default of 1200 applies only until a load overwrites it with the saved value.
    /// </summary>
    [System.NonSerialized] public float coolDownTimeThresold = 1200f;
    [System.NonSerialized] public float eventTime;
    /// <summary>
    /// Once true, SelectOption no longer applies a decision and instead only completes the event
    /// when it has no tasks.
    /// </summary>
    [System.NonSerialized] protected bool decisionMade = false;
    [System.NonSerialized] public bool pinnedToHUD;
    /// <summary>
    /// Stops AddTask from pinning the event again. LoadData sets it whenever pinnedToHUD was saved
    /// as true.
    /// </summary>
    [System.NonSerialized] public bool hasBeenPinned;

    [HideInInspector] public PointOfInterest pointOfInterest; // points of interest
    [HideInInspector] public ExplorationSubmarineModule explorationSubmarineModule; // exploration sub to attach to
    [HideInInspector] public bool isSuccessful;
    /// <summary>
    /// Written out as saveableData in SaveData.
    /// </summary>
    [HideInInspector] public List<object> SavableData = new List<object>();

    /// <summary>
    /// Set at the very start of LoadData, before any field is restored.
    /// </summary>
    [HideInInspector] public bool isLoaded;

    /// <summary>
    /// SaveData always writes version 1. LoadData rebuilds tasks from UniqueTaskIDs only when
    /// version is above 0. Missing references are stored as the string "-1" or the int -1.
    /// </summary>
    [System.Serializable]
    public struct SavableEntityData
    {
        public int version;

        public string eventBaseName;
        /// <summary>
        /// Holds eventIndex, not the string eventID.
        /// </summary>
        public int eventID;
        public string uniqueEventID;

        public string uniqueID;

        public List<int> linkedObjectivesIDs;

        // overworld event activation points
        public float eventTimeRemaining;

        // cooldown time till it can auto open again
        public float coolDownTime;

        // ui objective data
        public string associatedUIObjectiveUID;

        /// <summary>
        /// -1 when the event had no parent strand at save time.
        /// </summary>
        public int associatedParentEventStrandID;

        public bool isCompleted;

        // event occurance properties
        public bool isSingleTimeEvent;
        public bool allowMultipleOccurrences;
        public float coolDownTimeInDays;
        public float coolDownTimeThresold;
        /// <summary>
        /// Mirrors hasTimeLimitToOpen.
        /// </summary>
        public bool isTimedEvent;
        public float eventTime;
        public float eventTimeRemainingThresold;
        public bool isEventActive;
        public bool isEventTagActived;
        public bool decisionMade;
        public bool pinnedToHUD;
        public bool hasBeenPinned;

        // point of interest
        public string pointOfInterestUID;

        // exploration submarine module
        public string explorationSubmarineUID;
        public int currentExploreTime;
        public bool isSuccessful;

        // tasks
        public List<EventTaskBase.SaveEntityData> taskSaveDataList;

        public bool outcomeMessageDisplayed;

        public bool isTimedToComplete;
        public float eventTimeRemainingToCompleteTasks;

        public  List<int> ObjectiveTaskIDs;
        public List<string> UniqueTaskIDs;

        /// <summary>
        /// Receives the event's SavableData list.
        /// </summary>
        public List<object> saveableData;
    }

    public void Awake()
    {
        // ScriptableObject.Awake runs when the instance is created or loaded, so each new copy
        // starts with the outcome message not yet shown.
        outcomeMessageDisplayed = false;
    }

    // event setup
    public virtual void ActivateEvent()
    {
        // The task UI is refreshed for this event before any task is entered.
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateEventTaskUI(this);

        for (int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            // Only unfinished tasks get their tutorial, but TaskEnter runs for every task,
            // including completed ones.
            if (!allObjectiveTasks[i].IsTaskComplete)
            {
                allObjectiveTasks[i].ActivateTutorial();
            }

            allObjectiveTasks[i].TaskEnter();
        }
    }

    /// <summary>
    /// Unlike ActivateEvent, this shows the tutorial for every task regardless of completion. It
    /// returns true only when the first task is still incomplete and false for an empty task list;
    /// for example, two tasks with the first already complete give false.
    /// </summary>
    public bool StartObjective()
    {
        for(int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            allObjectiveTasks[i].ActivateTutorial();
            allObjectiveTasks[i].TaskEnter();
        }

        if (allObjectiveTasks.Count > 0)
        {
            return !allObjectiveTasks[0].IsTaskComplete;
        }

        return false;
    }
    public virtual void ActivateEventTag(EventManager eventManger)
    {
        // The tag on the central hub is keyed by uniqueID and typed by the activation message's
        // messagetype cast to int, so eventActivateMessage must be assigned before this is called.
        SceneReferenceController.SR.buildingManager.centralHubModule.AddStatusTag(TagType.ObjectTag, uniqueID, 99, SubTagTypes.Objective, SceneReferenceController.SR.buildingManager.centralHubModule.gameObject, SceneReferenceController.SR.buildingManager.centralHubModule.transform.position, (int)eventActivateMessage.messagetype, uniqueID, false);
    }

    public virtual void DeactivateEventTag()
    {
        SceneReferenceController.SR.buildingManager.centralHubModule.RemoveObjectStatusTag(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.uniqueID);

    }

    // event conditions
    public virtual bool EventSpecificConditionsMet()
    {
        // Base events have no extra conditions. Subclasses override this to gate activation.
        return true;
    }


    // outcome
    public virtual void ActivateOutcome()
    {
        // The base parameterless outcome triggers no outcome lists and only completes the event.
        EventComplete();
    }

    public virtual void AddTask(EventTaskBase newTask)
    {
        // The task passed in is not stored. The object returned by CreateCopyScriptableObject is,
        // and it is what gets parented, added, and entered.
        EventTaskBase newEventTask = BTBUtilities.CreateCopyScriptableObject<EventTaskBase>(newTask);
        newEventTask.parentObjective = this;
        allObjectiveTasks.Add(newEventTask);


        newEventTask.ActivateTutorial();
        newEventTask.TaskEnter();

        // The pinned event passed here is the messaging system's selected event, and pinning is
        // skipped once hasBeenPinned is set.
        if(!hasBeenPinned) SceneReferenceController.SR.eventManager.AddPinnedEvent(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent);

    }

    /// <summary>
    /// On the first call, the chosen decision's tasks are added, the decision is locked in, and its
    /// outcomes are rolled. For example, with three decisions and index 1 holding two tasks,
    /// AddTask runs twice, then ActivateOutcome(1) runs.
    /// </summary>
    public virtual void SelectOption(int selectedIndex)
    {
        // pass on select action to objective

        if (!decisionMade)
        {
            if (decisions != null && decisions.Count > selectedIndex)
            {
                if (decisions[selectedIndex].tasks != null && decisions[selectedIndex].tasks.Count > 0)
                {
                    for (int i = 0; i < decisions.ElementAt(selectedIndex).tasks.Count; i++)
                    {
                        AddTask(decisions[selectedIndex].tasks[i]);
                    }
                }
            }

            decisionMade = true;
            // selectedIndex is an int, so overload resolution picks ActivateOutcome(int), not the
            // bool overload.
            ActivateOutcome(selectedIndex);
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.ResetTimedFillImage(this);

        }
        else
        {
            // A later selection completes the event only if the decision added no tasks.
            if (allObjectiveTasks.Count == 0) EventComplete();
        }
    }


    /// <summary>
    /// Every failure and success outcome is set up, and the event is completed, before any outcome
    /// is triggered. Outcomes therefore run against an already completed event. Only the list
    /// matching isSuccessfulEvent is triggered, and the reward alert appears only on success.
    /// </summary>
    public virtual void ActivateOutcome(bool isSuccessfulEvent)
    {
        foreach (var failureEvent in failureEventOutcomes)
        {
            failureEvent.Setup(this);
        }
        foreach (var successEvent in successEventOutcomes)
        {
            successEvent.Setup(this);
        }
        EventComplete();


        if (isSuccessfulEvent)
        {
            for (int i = 0; i < successEventOutcomes.Count; ++i)
            {
                successEventOutcomes[i].TriggerOutcome(eventActivateMessage.messageHeaderTextKey);
            }


            if(successEventOutcomes.Count > 0)
            {
                 SceneReferenceController.SR.menuController.menuControllerMissionRewards.MissionRewardAlert(this, 
                    SceneReferenceController.SR.menuController.menuControllerMissionRewards.notificationContentParent.transform, 6, true, successEventOutcomes);
            }
            else
            {
                // With no success outcomes, the alert is still shown but is given null instead of
                // a list.
                SceneReferenceController.SR.menuController.menuControllerMissionRewards.MissionRewardAlert(this, 
                    SceneReferenceController.SR.menuController.menuControllerMissionRewards.notificationContentParent.transform, 6, true, null);
            }
        }
        else
        {
            for (int i = 0; i < failureEventOutcomes.Count; ++i)
            {
                failureEventOutcomes[i].TriggerOutcome(eventActivateMessage.messageHeaderTextKey);
            }
        }

    }

    /// <summary>
    /// A single success roll covers the whole decision. Outcomes are walked in order, and the first
    /// one marked hasPlayerIgnored shows the plain alert and returns, skipping any later outcomes.
    /// On a failed roll, non-ignored outcomes are not triggered. This overload does not call
    /// EventComplete unless it falls back to ActivateOutcome(true).
    /// </summary>
    public void ActivateOutcome(int selectedDecision)
    {
        if (decisions.Any())
        {
            bool isSuccessfulEvent = CheckSuccessful(decisions[selectedDecision]);


            for (int i = 0; i < decisions[selectedDecision].outcomes.Count; ++i)
            {

                if (decisions[selectedDecision].outcomes[i].hasPlayerIgnored)
                {
                    SceneReferenceController.SR.menuController.menuControllerMissionRewards.MissionRewardAlert(true);
                    return;
                }
                else if (isSuccessfulEvent)
                {
                    decisions[selectedDecision].outcomes[i].Setup(this);
                    decisions[selectedDecision].outcomes[i].TriggerOutcome(eventActivateMessage.messageHeaderTextKey);

                    // Fires once, after the last outcome. With three outcomes, the alert comes at
                    // i == 2 and receives the full outcome list.
                    if (decisions[selectedDecision].outcomes.Count > 0 && i == decisions[selectedDecision].outcomes.Count - 1)
                    {
                        SceneReferenceController.SR.menuController.menuControllerMissionRewards.MissionRewardAlert(this, 
                            SceneReferenceController.SR.menuController.menuControllerMissionRewards.notificationContentParent.transform, 
                            6, false, decisions[selectedDecision].outcomes);
                    }
                }
            }
        }
        else
        {
            // With no decisions and no tasks, the event is treated as a success and goes through
            // the bool overload.
            if (allObjectiveTasks.Count == 0) ActivateOutcome(true);
        }
    }

    public bool CheckSuccessful(Decision selectedDecision)
    {
        // Unity's int Random.Range excludes the maximum, so randNum is 0 to 99. With
        // chanceOfSuccess 30, rolls 0 through 30 succeed, which is 31 of the 100 values.
        int randNum = Random.Range(0, 100);
        if (randNum <= selectedDecision.chanceOfSuccess)
        {
            return true;
        }
        else
        {
            // A failure is recorded on the Decision object itself, so this mark stays on that
            // object after the call.
            selectedDecision.hasFailedByChance = true;
            return false;
        }
    }

    public virtual void SkipEvent()
    {
        // The event is completed before its tasks are marked complete.
        EventComplete();
        for (int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            allObjectiveTasks[i].TaskComplete();
        }

    }

    public virtual void EventComplete()
    {
        // A repeated call returns here without touching the strand, the UI or the event manager
        // again.
        if (isCompleted) return;

        isCompleted = true;

        if (parentObjectiveEventStrand) parentObjectiveEventStrand.currentEventStepComplete = true;

        SceneReferenceController.SR.menuController.menuControllerObjective.DeactivateObjectiveText(uniqueID);

        SceneReferenceController.SR.eventManager.EventComplete(this);

        // For narrative objective events, the whole objective text panel is hidden once the event
        // manager has no queued events left.
        if (SceneReferenceController.SR.eventTriggerManager.narrativeObjectiveEvents.FirstOrDefault(x => x.eventID == eventID) != null)
        {
            if (SceneReferenceController.SR.eventManager.currentQueuedEvents.Count <= 0)
            {
                SceneReferenceController.SR.menuController.menuControllerObjective.ObjectiveTextParentGameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Sets up event and all tasks to have an unique identifier so they can be referenced
    /// </summary>
    public virtual void SetUpUID()
    {
        // Each call generates a new GUID, so calling this again changes the keys used by tags and
        // objective text.
        uniqueID = System.Guid.NewGuid().ToString();

        if (eventActivateMessage != null)
        {
            eventActivateMessage.eventUID = uniqueID;
        }


        for (int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            // Null entries are skipped and stay null in the list.
            if (allObjectiveTasks[i] == null) continue;

            // Each task slot is replaced by the object returned from the trigger manager's copy
            // call, which is then parented to this event.
            allObjectiveTasks[i] = (EventTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(allObjectiveTasks[i]);

            allObjectiveTasks[i].parentObjective = this;
        }

        if (eventActivateMessage != null) eventActivateMessage.eventUID = uniqueID;
    }

    public void SetAvailableOptions()
    {
        // Decision i drives UI prompt slot i, so the crew relations menu needs at least
        // decisions.Count prompt and color entries.
        for (int i = 0; i < decisions.Count; ++i)
        {
            bool requirementMet = true;
            // Neither loop breaks early, so every outcome and decision requirement is checked. A
            // single failure from either loop disables the option.
            for (int k = 0; k < decisions[i].outcomes.Count; ++k)
            {
                if (decisions[i].outcomes[k].IsRequirementsMet() == false)
                {
                    requirementMet = false;
                }
            }

            for(int k = 0; k < decisions[i].decisionRequirements.Count; ++k)
            {
                if(!decisions[i].decisionRequirements[k].CheckRequirement())
                {
                    requirementMet = false;
                }

            }

            if (requirementMet == true)
            {
                SceneReferenceController.SR.menuController.menuControllerCrewRelations.uIPromptSelections[i].IsSelectionAvailable = true;
                SceneReferenceController.SR.menuController.menuControllerCrewRelations.eventSelectionPromptColors[i].SetToNormalColors();
            }
            else
            {
                SceneReferenceController.SR.menuController.menuControllerCrewRelations.uIPromptSelections[i].IsSelectionAvailable = false;
                SceneReferenceController.SR.menuController.menuControllerCrewRelations.eventSelectionPromptColors[i].SetToDisabledColors();
            }

        }
    }



    /// <summary>
    /// Restores identity first, then scene references, the parent strand, the task list and each
    /// task's state. The occurrence and timing flags come last, so isCompleted still holds its
    /// pre-load value while the tasks load.
    /// </summary>
    public virtual void LoadData(object loadData)
    {
        isLoaded = true;

        SavableEntityData SaveData = (SavableEntityData)loadData;

        eventBaseName = SaveData.eventBaseName;
        eventIndex = SaveData.eventID;

        eventID = SaveData.uniqueEventID;

        uniqueID = SaveData.uniqueID;

        eventTimeRemainingUntilAutoOpen = SaveData.eventTimeRemaining;

        isEventActive = SaveData.isEventActive;

        isEventTagActived = SaveData.isEventTagActived;

        coolDownTime = SaveData.coolDownTime;

        // "-1" is the sentinel SaveData writes when there was no point of interest or submarine.
        if (SaveData.pointOfInterestUID != null && SaveData.pointOfInterestUID != "-1")
        {
            pointOfInterest = SceneReferenceController.SR.prefabManager.GetUniquePointOfInterest(SaveData.pointOfInterestUID);
        }

        if (SaveData.explorationSubmarineUID != null && SaveData.explorationSubmarineUID != "-1")
        {
            explorationSubmarineModule = SceneReferenceController.SR.prefabManager.GetControllableUnit(SaveData.explorationSubmarineUID).explorationSubmarineModule;
        }


        // If no active strand has the saved ID, including the -1 sentinel, the current
        // parentObjectiveEventStrand is left unchanged.
        if(SceneReferenceController.SR.eventManager.eventTriggerManager.currentActiveObjectiveEventStrands.FirstOrDefault(x => x.eventStrandUniqueID == SaveData.associatedParentEventStrandID) != null)
        {
            parentObjectiveEventStrand = SceneReferenceController.SR.eventManager.eventTriggerManager.currentActiveObjectiveEventStrands.FirstOrDefault(x => x.eventStrandUniqueID == SaveData.associatedParentEventStrandID);
        }

        // Version 1 saves list every task ID, so tasks added at runtime through decisions are
        // found by uniqueId in eventSCManager.allEventTasks and appended. Empty IDs, IDs already
        // present, and IDs the manager does not know are skipped.
        if (SaveData.version > 0)
        {
            if (SaveData.UniqueTaskIDs != null)
            {
                for (int i = 0; i < SaveData.UniqueTaskIDs.Count; i++)
                {
                    if (string.IsNullOrEmpty(SaveData.UniqueTaskIDs[i])) continue;
                    
                    bool containsUniqueTask = allObjectiveTasks.Exists(x => x != null && x.uniqueId == SaveData.UniqueTaskIDs[i]);

                    if(!containsUniqueTask)
                    {
                        var newTask = SceneReferenceController.SR.eventTriggerManager.eventSCManager.allEventTasks.FirstOrDefault(x => x != null && x.uniqueId == SaveData.UniqueTaskIDs[i]);
                        if (newTask == null) continue;

                        allObjectiveTasks.Add(newTask);
                    }

                }
            }
        }

        // tasks
        for (int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            // Every task, including those just appended, is replaced by a copy before its saved
            // state is applied.
            allObjectiveTasks[i] = (EventTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(allObjectiveTasks[i]);

            EventTaskBase.SaveEntityData taskSaveData;

            // Save entries are paired with tasks by position, so the task order must match the
            // order SaveData wrote. Tasks beyond the saved count get a fresh default entry.
            if (SaveData.taskSaveDataList.Count() > i)
            {
                taskSaveData = SaveData.taskSaveDataList[i];
            }
            else
            {
                taskSaveData = new EventTaskBase.SaveEntityData();
                // isCompleted here is still the value from before the load, because the saved
                // value is assigned only after this loop.
                taskSaveData.isTaskComplete = isCompleted;
                taskSaveData.savableData = new List<object>();
            }

            // A saved completed event forces every task to load as complete.
            if(SaveData.isCompleted)
            {
                taskSaveData.isTaskComplete = true;
            }

            allObjectiveTasks[i].parentObjective = this;

            // A task that throws while loading is logged and left as is, and the remaining tasks
            // still load.
            try
            {
                allObjectiveTasks[i].LoadData(taskSaveData);
            }
            catch(System.Exception e)
            {
                Debug.LogError("Failed to load task data: \n" + e.StackTrace);
            }
        }

        isCompleted = SaveData.isCompleted;

        isSingleTimeEvent = SaveData.isSingleTimeEvent;
        allowMultipleOccurrences = SaveData.allowMultipleOccurrences;
        coolDownTimeInDays = SaveData.coolDownTimeInDays;
        coolDownTimeThresold = SaveData.coolDownTimeThresold;
        hasTimeLimitToOpen = SaveData.isTimedEvent;
        eventTime = SaveData.eventTime;
        // Replaces the value set from eventTimeRemaining earlier. Both are written from the same
        // field by SaveData.
        eventTimeRemainingUntilAutoOpen = SaveData.eventTimeRemainingThresold;
        decisionMade = SaveData.decisionMade;
        pinnedToHUD = SaveData.pinnedToHUD;
        isSuccessful = SaveData.isSuccessful;
        outcomeMessageDisplayed = SaveData.outcomeMessageDisplayed;
        hasTimeLimitToComplete = SaveData.isTimedToComplete;
        eventTimeRemainingToCompleteTasks = SaveData.eventTimeRemainingToCompleteTasks;
        hasBeenPinned = SaveData.hasBeenPinned;

        // A pinned event also counts as having been pinned, so AddTask will not pin it a second
        // time.
        if (pinnedToHUD) hasBeenPinned = true;
    }

    /// <summary>
    /// Missing references become the "-1" or -1 sentinels that LoadData checks for. A null parent
    /// strand is logged and saved as -1.
    /// </summary>
    public virtual object SaveData()
    {
        string uiObjectiveUID = "-1";
        string poiUID = "-1";
        string subUID = "-1";

        int parentStrandUniqueID = -1;

        if(associatedUIObjective != null)
        {
            uiObjectiveUID = associatedUIObjective.eventUID;
        }
        if (pointOfInterest != null)
        {
            poiUID = pointOfInterest.savableEntity.uniqueId;
        }
        if (explorationSubmarineModule != null)
        {
            subUID = explorationSubmarineModule.controllableUnit.savableEntity.uniqueId;
        }

        List<EventTaskBase.SaveEntityData> taskSaveDataList = new List<EventTaskBase.SaveEntityData>();

        if(parentObjectiveEventStrand == null)
        {
            Debug.LogError("Parent Event Strand is Null. Event: " + eventBaseName);
        }
        else
        {
            parentStrandUniqueID = parentObjectiveEventStrand.eventStrandUniqueID;
        }

        // Task save entries follow allObjectiveTasks order, which is the order LoadData pairs them
        // back by.
        for (int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            taskSaveDataList.Add((EventTaskBase.SaveEntityData)allObjectiveTasks[i].SaveData());
        }


        List<string> uniqueTasksIds = new List<string>();
        for (int i = 0; i < allObjectiveTasks.Count; ++i)
        {
            // An empty task ID is logged but still added, and LoadData skips empty entries.
            if (string.IsNullOrEmpty(allObjectiveTasks[i].uniqueId))
            {
                Debug.LogError("Error saving task: " + allObjectiveTasks[i].name);
            }
            uniqueTasksIds.Add(allObjectiveTasks[i].uniqueId);
        }

        // The version is fixed at 1, which enables the UniqueTaskIDs restore path in LoadData.
        return new SavableEntityData()
        {
            version = 1,
            eventBaseName = eventBaseName,
            eventID = eventIndex,

            uniqueEventID = eventID,

            uniqueID = uniqueID,

            eventTimeRemaining = eventTimeRemainingUntilAutoOpen,

            isEventActive = isEventActive,
            isEventTagActived = isEventTagActived,

            coolDownTime = coolDownTime,

            associatedUIObjectiveUID = uiObjectiveUID,

            isCompleted = isCompleted,

            isSingleTimeEvent = isSingleTimeEvent,
            allowMultipleOccurrences = allowMultipleOccurrences,
            coolDownTimeInDays = coolDownTimeInDays,
            coolDownTimeThresold = coolDownTimeThresold,
            isTimedEvent = hasTimeLimitToOpen,
            eventTime = eventTime,
            eventTimeRemainingThresold = eventTimeRemainingUntilAutoOpen,
            decisionMade = decisionMade,
            pinnedToHUD = pinnedToHUD,
            hasBeenPinned = hasBeenPinned,

            pointOfInterestUID = poiUID,
            
            explorationSubmarineUID = subUID,

            isSuccessful = isSuccessful,

            taskSaveDataList = taskSaveDataList,

            outcomeMessageDisplayed = outcomeMessageDisplayed,

            associatedParentEventStrandID = parentStrandUniqueID,

            eventTimeRemainingToCompleteTasks = eventTimeRemainingToCompleteTasks,
            isTimedToComplete = hasTimeLimitToComplete,

            UniqueTaskIDs = uniqueTasksIds,

            // save data
            saveableData = SavableData,
        };
    }


}
