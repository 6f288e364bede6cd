/*
 * Runs the game's event flow each frame. AddEventToQueue takes in new events, UpdateQueue moves
 * them through a tag stage into currentActiveEvents once they report active, time-limited events
 * are ticked in in-game hours, and EventComplete moves finished ones to completedEvents before
 * asking eventTriggerManager for strand unlocks. Queue processing pauses while any audio event
 * task is registered, and objective-strand events are released only after their strand's cooldown
 * passes. Pinning mirrors active events onto the HUD objective UI, and timer tasks tick on a
 * separate once-a-second coroutine. SaveData and LoadData snapshot and rebuild the lists, strands
 * and triggers, recreating events from EventSCManager templates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EventManager : MonoBehaviour, ISaveable
{
    [Header("General References")]
    public CrewManager crewManager;
    public EventTriggerManager eventTriggerManager;
    int currentNumberOfPinnedEvents; //Amount of events pinned to hud not amount of events pinned not pinned events could be needed for other things
    /// <summary>
    /// True while any audio event task is registered; UpdateQueue returns early then, so neither
    /// queued events nor the emergent cooldown advance.
    /// </summary>
    private bool IsAudioEventPlaying => audioEventsPlaying.Count > 0;

    [Header("Event Queue")]
    public List<EventBase> currentQueuedEvents = new();
    public List<EventBase> currentActiveEvents = new();
    public List<EventBase> completedEvents = new();
    public List<EventBase> currentPinnedUIEvents = new();
    /// <summary>
    /// Holds at most one entry per eventID; each entry ages in UpdateCoolDownQueue and is removed
    /// once its coolDownTime reaches coolDownTimeThresold.
    /// </summary>
    [HideInInspector]
    public List<EventBase> coolDownQueue = new();

    /// <summary>
    /// Scene tags linked to events through associatedEventUID. UpdateEventTimerTags uses them to
    /// auto-open timed events, and EventComplete drops the one linked to a finished event.
    /// </summary>
    [HideInInspector]
    public List<ObjectTag> eventObjectTags;

    [HideInInspector]
    public List<EmergentEvent> currentEmergentEvents = new List<EmergentEvent>();
    [HideInInspector] public List<POIEvent> currentPOIEvents = new List<POIEvent>();

    public event System.EventHandler<PointOfInterest> OnPOIEventComplete;
    
    [Header("Queue Buffer Settings")]
    public int maxNumberOfPinnedUIEvents;
    /// <summary>
    /// eventIDs of every non-emergent event that has been queued, kept without duplicates, and
    /// saved and restored with the game.
    /// </summary>
    [HideInInspector]
    public List<string> ocurredEventIds = new List<string>();

    [Header("Objective Event Settings")]

    public float objectiveEventCoolDownTime;
    /// <summary>
    /// Seconds a strand's coolDownTime must exceed before UpdateQueue processes a queued event from
    /// that strand.
    /// </summary>
    public float objectiveEventCoolDownTimeThreshold = 240f;

    [Header("Emergent Event Settings")]
    public bool emergentEventsActive = true;
    public bool emergentEventIsAllowedToPopUp = true;
    public float emergentEventCoolDownTime;
    /// <summary>
    /// Seconds between emergent event checks while emergentEventsActive is set.
    /// </summary>
    public float emergentEventCoolDownTimeThreshold = 240f;

    public List<TimerTaskBase> timerTasks = new List<TimerTaskBase>();
    /// <summary>
    /// Set while the UpdateTimerTasks coroutine is running, so AddTimerTask never starts a second
    /// one.
    /// </summary>
    private bool updatingTimerTasks = false;

    [HideInInspector]
    public bool hasFirstMessageBeenReceived;
    /// <summary>
    /// Starts false; LoadData turns a missing saved value into true.
    /// </summary>
    [HideInInspector] public bool? hasMainObjectiveEventStrandBeenActivated = false;
    
    /// <summary>
    /// Audio event tasks currently playing; because this is a set, a task added twice is counted
    /// once for the pause check.
    /// </summary>
    public HashSet<AudioEventTask> audioEventsPlaying = new();

    [ContextMenu("Open Objective Identifier Spreadsheet")]
    public void OpenObjectiveIdentifierDoc()
    {
        Application.OpenURL("https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/edit#gid=0");
    }

    /// <summary>
    /// Order matters each frame: cooldowns first, then time limits of already active events, then
    /// the queue. An event activated by UpdateQueue therefore starts its time-limit clock on the
    /// next frame.
    /// </summary>
    public void Update()
    {
        UpdateCoolDownQueue();
        UpdateCurrentEvents();
        UpdateQueue();
    }

    public void StartNextMainObjectiveCommand()
    {
        // Picks the first queued event whose eventID matches any narrative objective event. The
        // inner FirstOrDefault returns a Unity object whose implicit bool conversion is true only
        // when a match exists.
        var currentNarrativeObjective = currentQueuedEvents.FirstOrDefault(x => eventTriggerManager.narrativeObjectiveEvents.FirstOrDefault(y => y.eventID == x.eventID));

        if (currentNarrativeObjective != null)
        {
            currentNarrativeObjective.ActivateOutcome();
        }
        // Sets the objective cooldown to its full threshold whether or not a narrative event was
        // found.
        objectiveEventCoolDownTime = objectiveEventCoolDownTimeThreshold;
    }

    #region Event Queue Process
    public void UpdateCoolDownQueue()
    {
        // The first pass ages every entry. Removal happens in a separate backward pass so that
        // deleting an entry doesn't shift an index that hasn't been visited yet.
        for (int i = 0; i < coolDownQueue.Count; i++)
        {
            coolDownQueue[i].coolDownTime += Time.deltaTime; 
        }

        for (int i = coolDownQueue.Count - 1; i >= 0 ; i--)
        {
            if (coolDownQueue[i].coolDownTime >= coolDownQueue[i].coolDownTimeThresold)
            {
                coolDownQueue.Remove(coolDownQueue[i]);
            }
        }
    }

    public void UpdateCurrentEvents()
    {
        UpdateCurrentActiveEvents();
        UpdateEventTimerTags();
    }

    private void UpdateCurrentActiveEvents()
    {
        for (int i = currentActiveEvents.Count - 1; i >= 0; i--)
        {
            if (currentActiveEvents[i].hasTimeLimitToComplete)
            {
                // Converts real seconds to in-game hours. With a 600 s day, 24 / 600 = 0.04 hours
                // per second, so a 2-hour limit expires after 50 real seconds.
                currentActiveEvents[i].eventTime += 24f / SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds * Time.deltaTime;
                SceneReferenceController.SR.menuController.menuControllerObjective.UpdateTimeRemainingText(currentActiveEvents[i]);
                
                // This check repeats every frame while the event stays in this list with
                // hasTimeLimitToComplete set, calling ActivateOutcome(false) each time the limit
                // is reached.
                if (currentActiveEvents[i].eventTime >= currentActiveEvents[i].eventTimeRemainingToCompleteTasks)
                {
                    currentActiveEvents[i].ActivateOutcome(false);
                }
            }
        }
    }

    private void UpdateEventTimerTags()
    {
        for (int i = currentQueuedEvents.Count - 1; i >= 0; i--)
        {
            if (currentQueuedEvents[i].hasTimeLimitToOpen)
            {
                // Unlike the limits on active events, the auto-open clock counts real seconds.
                currentQueuedEvents[i].eventTime += Time.deltaTime;

                // Any exception from the messaging UI refresh is discarded, so the remaining
                // queued events still get their timers advanced.
                try
                {
                    SceneReferenceController.SR.menuController.menuControllerMessagingSystem.UpdateTimedFillImage();
                }
                catch (System.Exception e) 
                { 
                }

                // Once the limit passes, auto-open is retried every frame until three conditions
                // hold: a tag linked to this event's uniqueID exists, no message is selected, and
                // emergent pop-ups are allowed.
                if (currentQueuedEvents[i].eventTime >= currentQueuedEvents[i].eventTimeRemainingUntilAutoOpen && eventObjectTags.Count > 0)
                {
                    ObjectTag tag = eventObjectTags.FirstOrDefault(x => x.associatedEventUID.Contains(currentQueuedEvents[i].uniqueID));

                    if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent == null && tag != null && emergentEventIsAllowedToPopUp)
                    {
                        tag.AutoFireCrewTag(currentQueuedEvents[i].uniqueID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts up only while emergent events are active. On reaching the threshold it runs the check
    /// and restarts from zero, dropping any overshoot, so 240.01 s becomes 0.
    /// </summary>
    public void UpdateNextEmergentEventCooldown()
    {
        if (emergentEventsActive)
        {
            emergentEventCoolDownTime += Time.deltaTime;

            if (emergentEventCoolDownTime >= emergentEventCoolDownTimeThreshold)
            {
                eventTriggerManager.EmergentEventCheck();
                emergentEventCoolDownTime = 0f;
            }
        } 
    }

    public void UpdateQueue()
    {
        if(IsAudioEventPlaying)
            return;

        UpdateNextEmergentEventCooldown();
        
        // Iterates a copy because ProcessQueue removes events from currentQueuedEvents.
        var tempCurrentQueuedEvents = currentQueuedEvents.ToList();

        foreach (var currentQueueEvent in tempCurrentQueuedEvents)
        {
            // Events in an objective strand are gated by that strand's own cooldown; all other
            // events are processed every frame.
            if (currentQueueEvent.parentObjectiveEventStrand) 
            {
                // The strand clock advances only while one of its events is queued, and it gains
                // one frame's time per queued event of that strand each frame. Passing the
                // threshold resets it to 0 and processes one event; if that event isn't active
                // yet, it stays queued and waits another full threshold.
                if (currentQueueEvent.parentObjectiveEventStrand.coolDownTime > objectiveEventCoolDownTimeThreshold)
                {
                    currentQueueEvent.parentObjectiveEventStrand.coolDownTime = 0f;
                    ProcessQueue(currentQueueEvent);
                }
                else
                {
                    currentQueueEvent.parentObjectiveEventStrand.coolDownTime += Time.deltaTime;
                }
            }
            else
            {
                ProcessQueue(currentQueueEvent);
            }
        }
    }

    /// <summary>
    /// Works in two stages. The first call raises the event's tag once, guarded by
    /// isEventTagActived, and the event then stays queued until something sets isEventActive.
    /// </summary>
    public void ProcessQueue(EventBase currentEvent)
    {
        //Activate Event Tag
        if (currentEvent.isEventTagActived == false)
        {
            currentEvent.isEventTagActived = true;
            ActivateEventTag(currentEvent);
        }

        if (currentEvent.isEventActive == false)
        {
            return;
        }

        // The event leaves the queue even when the next check rejects it. A duplicate of an
        // already active eventID without allowMultipleOccurrences is therefore dropped without
        // activating.
        currentQueuedEvents.Remove(currentEvent);
        
        //Add Event To Active Event List If not present
        if (currentActiveEvents.FirstOrDefault(x => x.eventID == currentEvent.eventID) == null || currentEvent.allowMultipleOccurrences)
        {
            currentActiveEvents.Add(currentEvent);
            currentEvent.isCompleted = false;
            ActivateEvent(currentEvent);
        }
    }

    public void ActivateEventTag(EventBase currentEvent)
    {
        // Plays the objective-received sound before handing the tag to the event; given
        // ProcessQueue's guard, this happens once per event.
        SceneReferenceController.SR.objectPlacement.soundEffectController.ObjectiveRecievedAudio.Play();
    
        currentEvent.ActivateEventTag(this);
    }

    public void ActivateEvent(EventBase currentEvent)
    {
        currentEvent.ActivateEvent();
    }

    public void AddEventToQueue(Object eventObj)
    {
        // A non-null object that isn't an EventBase makes this cast throw, so only null reaches
        // the check below.
        EventBase newEvent = (EventBase)eventObj;

        if (newEvent == null)
        {
            Debug.LogError("null event");
            return;
        }

        //Generate a Unique ID for each new event.
        newEvent.SetUpUID();

        //If not already present add the event to the cool down 
        if(coolDownQueue.FirstOrDefault(x => x.eventID == newEvent.eventID) == null) 
        {
            // Deduplicated by eventID, so a second copy of an event still cooling down leaves the
            // first entry's timer running.
            coolDownQueue.Add(newEvent);
        }

        //Add the event to the event history as long as it is not an emergent event
        if(!ocurredEventIds.Contains(newEvent.eventID) && newEvent is not EmergentEvent)
        {
            ocurredEventIds.Add(newEvent.eventID);
        }

        //Add the event to the queue
        currentQueuedEvents.Add(newEvent);
    }
    #endregion

    #region Event Methods

    /// <summary>
    /// Only events already in currentActiveEvents can be pinned; an unknown uniqueID is ignored.
    /// </summary>
    public void PinEvent(string eventUID)
    {
        var currentEvent = currentActiveEvents.FirstOrDefault(x => x.uniqueID == eventUID);

        if (currentEvent != null)
        {
            AddPinnedEvent(currentEvent);
        }
    }

    public void AddPinnedEvent(EventBase eventToPin)
    {
        // Auto-completing and audio events are never pinned. The flags are set on every call, but
        // the HUD objective UI is built only on the first add.
        if (!eventToPin.autoCompleteObjective && !eventToPin.isAudioEvent)
        {
            eventToPin.pinnedToHUD = true;
            eventToPin.hasBeenPinned = true;

            // Check if the event is already pinned to prevent duplicates
            if (!currentPinnedUIEvents.Contains(eventToPin))
            {
                currentPinnedUIEvents.Add(eventToPin);
                SceneReferenceController.SR.menuController.menuControllerObjective.ActivateSideObjectiveText(eventToPin);
                SceneReferenceController.SR.menuController.menuControllerObjective.UpdateObjectiveTrackedInfo(eventToPin);
                SceneReferenceController.SR.menuController.menuControllerObjective.UpdateEventTaskUI(eventToPin);
            }
        }
    }

    /// <summary>
    /// Looks the event up in currentActiveEvents, so EventComplete must call this before removing
    /// the event from that list. An active event that isn't pinned is left alone; only an unknown
    /// uniqueID logs the warning.
    /// </summary>
    public void RemovePinnedEvent(string eventUID)
    {
        var currentEvent = currentActiveEvents.FirstOrDefault(x => x.uniqueID == eventUID);

        if (currentEvent)
        {
            if (currentEvent.pinnedToHUD == true)
            {
                currentNumberOfPinnedEvents -= 1;
                currentPinnedUIEvents.Remove(currentEvent);
                currentEvent.pinnedToHUD = false;
            }
        }
        else
        {
            Debug.LogWarning("Warning: Attempted to Unpin a message that isn't pinned");
        }
    }

    #endregion

    #region Event Complete

    public void EmergantEventCompleted(string uniqueID)
    {
        // The cast assumes the matched active event is an EmergentEvent; an unknown uniqueID
        // returns without any effect.
        var emergentEvent = (EmergentEvent)currentActiveEvents.FirstOrDefault(x => x.uniqueID == uniqueID);
        if (emergentEvent == null)
        {
            return;
        }
        
     SceneReferenceController.SR.eventManager.currentEmergentEvents.Remove(emergentEvent);
     
        // Single-time events are removed from eventTriggerManager.allEmergentEvents; other
        // emergent events stay there.
        if (emergentEvent.isSingleTimeEvent)
        {
            eventTriggerManager.allEmergentEvents.Remove(emergentEvent);
        }
        
        EventComplete(emergentEvent);
    }

    /// <summary>
    /// Unlike the emergent path, this doesn't call EventComplete. It only removes the event from
    /// currentPOIEvents and raises OnPOIEventComplete with its point of interest.
    /// </summary>
    public void POIEventCompleted(string uniqueID)
    {
        var poiEvent = (POIEvent)currentActiveEvents.FirstOrDefault(x => x.uniqueID == uniqueID);

        SceneReferenceController.SR.eventManager.currentPOIEvents.Remove(poiEvent);

        OnPOIEventComplete?.Invoke(this, poiEvent.pointOfInterest);
    }

    public void EventComplete(EventBase currentEvent)
    {
        // Removes the first tag linked to this uniqueID; when none matches, Remove(null) just
        // returns false.
        eventObjectTags.Remove(eventObjectTags.FirstOrDefault(x => x.associatedEventUID.Contains(currentEvent.uniqueID)));

        // Unpin before leaving currentActiveEvents, since RemovePinnedEvent finds the event there.
        RemovePinnedEvent(currentEvent.uniqueID);

        currentActiveEvents.Remove(currentEvent);
        completedEvents.Add(currentEvent);

        // Strand checks run last, after the event is in completedEvents, so IsEventComplete
        // already reports its eventID.
        eventTriggerManager.CheckForNewEventStrandUnlocks(currentEvent);

        eventTriggerManager.CheckObjectiveEventStrands();

    }

    /// <summary>
    /// Matches by eventID rather than uniqueID, so any completed occurrence counts; null entries
    /// are skipped.
    /// </summary>
    public bool IsEventComplete(string eventId)
    {
        foreach (var completedEvent in completedEvents)
        {
            if (completedEvent == null) continue;

            if (completedEvent.eventID.Equals(eventId))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Timer Tasks

    /// <summary>
    /// Starting the coroutine runs its first tick at once, so a fresh task with targetDuration 3
    /// completes about 2 seconds later. While the coroutine is already running, new tasks join its
    /// next tick.
    /// </summary>
    public void AddTimerTask(TimerTaskBase newTimerTask)
    {
        timerTasks.Add(newTimerTask);

        if (!updatingTimerTasks)
        {
            updatingTimerTasks = true;
            StartCoroutine(UpdateTimerTasks());
        }
    }

    IEnumerator UpdateTimerTasks()
    {
        // Exits when the list empties and clears the flag, letting the next AddTimerTask start a
        // new coroutine.
        while (timerTasks.Count > 0 && updatingTimerTasks == true)
        {
            // Loops backwards so removing the current task doesn't skip one. Failed tasks are
            // dropped without TaskComplete being called.
            for (int i = timerTasks.Count - 1; i >= 0; i--)
            {
                if (!timerTasks[i].taskFailed)
                {
                    timerTasks[i].currentElapasedDuration += 1;

                    if (timerTasks[i].currentElapasedDuration >= timerTasks[i].targetDuration)
                    {
                        timerTasks[i].TaskComplete();
                        timerTasks.Remove(timerTasks[i]);
                    }
                }
                else
                {
                    timerTasks.Remove(timerTasks[i]);
                }
            }

            yield return new WaitForSeconds(1f);
        }
        updatingTimerTasks = false;
    }
    #endregion

    [System.Serializable]
    public struct SaveEntityData
    {
        public List<ObjectiveEventStrand.SavableEntityData> currentObjectiveEventStrands;
        public List<ObjectiveEventStrandTrigger.SavableEntityData> currentObjectiveEventStrandTriggers;
        public List<EmergentEventTrigger.SavableEntityData> currentObjectiveEmergentEventTriggers;
        public List<object> currentEvents;
        public List<object> queuedEvent;
        public List<object> coolDownQueue;
        public List<object> completedEvents;

        public object currentTimedEvent;

        /// <summary>
        /// Holds eventIndex numbers and is read by LoadData only for saves whose SaveVersion isn't
        /// 2; version 2 saves use ocurredEventUniqueIds.
        /// </summary>
        public List<int> ocurredEventIds;
        public List<string> ocurredEventUniqueIds;

        public int maxNumberOfEventsAtOnce;

        public float eventCoolDownTime;
        public float eventCoolDownTimeThresold;

        public float queueCoolDownThresoldMin;
        public float queueCoolDownThresoldMax;

        public float defaultTimedEventTime;

        public float narrativeCoolDownTime;
        public float narrativeCooldownTimeThresold;

        public bool isNarrativeEventReady;
        public int currentChapterIndex;
        
        public bool _hasFirstMessageBeenReceived;
        /// <summary>
        /// Nullable, so a save without this value loads as null, which LoadData maps to true.
        /// </summary>
        public bool? hasMainObjectiveEventStrandBeenActivated;
    }

    /// <summary>
    /// Collects the SaveData objects of strands, triggers and events into lists. Strands and
    /// triggers come from eventTriggerManager, and events from this manager's own lists.
    /// </summary>
    public object SaveData()
    {
        List<ObjectiveEventStrand.SavableEntityData> currentObjectiveEventStrands = new List<ObjectiveEventStrand.SavableEntityData>();
        for (int i = 0; i < eventTriggerManager.currentActiveObjectiveEventStrands.Count; i++)
        {
            currentObjectiveEventStrands.Add((ObjectiveEventStrand.SavableEntityData)eventTriggerManager.currentActiveObjectiveEventStrands[i].SaveData());
        }

        List<ObjectiveEventStrandTrigger.SavableEntityData> currentObjectiveEventStrandTriggers = new List<ObjectiveEventStrandTrigger.SavableEntityData>();
        for (int i = 0; i < eventTriggerManager.objectiveEventStrandTriggers.Count; i++)
        {
            currentObjectiveEventStrandTriggers.Add((ObjectiveEventStrandTrigger.SavableEntityData)eventTriggerManager.objectiveEventStrandTriggers[i].SaveData());
        }

        List<EmergentEventTrigger.SavableEntityData> currentObjectiveEmergentEventTriggers = new List<EmergentEventTrigger.SavableEntityData>();
        for (int i = 0; i < eventTriggerManager.emergentEventTriggers.Count; i++)
        {
            currentObjectiveEmergentEventTriggers.Add((EmergentEventTrigger.SavableEntityData)eventTriggerManager.emergentEventTriggers[i].SaveData());
        }

        List<object> currentEvents = new List<object>();
        for (int i = 0; i < currentActiveEvents.Count; i++)
        {
            currentEvents.Add(currentActiveEvents[i].SaveData());
        }

        List<object> queuedEvent = new List<object>();
        for (int i = 0; i < currentQueuedEvents.Count; i++)
        {
            queuedEvent.Add(currentQueuedEvents[i].SaveData());
        }

        List<object> coolDownQueue = new List<object>();
        for (int i = 0; i < this.coolDownQueue.Count; i++)
        {
            coolDownQueue.Add(this.coolDownQueue[i].SaveData());
        }

        List<object> currentPinnedUIEvents = new List<object>();
        for (int i = 0; i < this.currentPinnedUIEvents.Count; i++)
        {
            currentPinnedUIEvents.Add(this.currentPinnedUIEvents[i].SaveData());
        }

        List<object> completedEvents = new List<object>();
        for (int i = 0; i < this.completedEvents.Count; i++)
        {
            completedEvents.Add(this.completedEvents[i].SaveData());
        }

        EventBase temp = new EventBase();

        return new SaveEntityData
        {
            currentObjectiveEventStrands = currentObjectiveEventStrands,
            currentObjectiveEventStrandTriggers = currentObjectiveEventStrandTriggers,
            currentObjectiveEmergentEventTriggers = currentObjectiveEmergentEventTriggers,

            currentEvents = currentEvents,

            queuedEvent = queuedEvent,
            coolDownQueue = coolDownQueue,

            completedEvents = completedEvents,
            currentTimedEvent = (EventBase.SavableEntityData)temp.SaveData(),

            ocurredEventUniqueIds = ocurredEventIds,

            maxNumberOfEventsAtOnce = maxNumberOfPinnedUIEvents,

            eventCoolDownTime = emergentEventCoolDownTime,
            eventCoolDownTimeThresold = emergentEventCoolDownTimeThreshold,

            _hasFirstMessageBeenReceived = hasFirstMessageBeenReceived,

            hasMainObjectiveEventStrandBeenActivated = this.hasMainObjectiveEventStrandBeenActivated
        };
    }

    /// <summary>
    /// Restores in this order: strands, then triggers, then events, then flags. Events rebuilt here
    /// can re-pin themselves to the HUD through OnLoadCheckObjectiveEventBase.
    /// </summary>
    public void LoadData(object loadData)
    {
        SaveEntityData saveData = (SaveEntityData)loadData;

        for (int i = 0; i < saveData.currentObjectiveEventStrands.Count; i++)
        {
            // Strands are matched to EventStrandsSCManager templates by eventStrandUniqueID, and
            // the save is loaded into an Instantiate copy so the template asset isn't changed. An
            // unmatched ID is skipped.
            ObjectiveEventStrand eventStrandLoader =
                eventTriggerManager.eventStrandsSCManager.allEventStrands.FirstOrDefault(x => x.eventStrandUniqueID == saveData.currentObjectiveEventStrands[i].eventStrandUniqueID);

            if (eventStrandLoader != null)
            {
                var eventStrand = Instantiate(eventStrandLoader);
                eventStrand.LoadData(saveData.currentObjectiveEventStrands[i]);
                eventTriggerManager.AddStrand(eventStrand, true);
            }
        }

        for (int i = 0; i < saveData.currentObjectiveEventStrandTriggers.Count; i++)
        {
            // Triggers are matched by list position, so the save lines up only while
            // eventTriggerManager keeps its triggers in the same order; extra saved entries are
            // logged and skipped. Triggers that aren't complete are resubscribed.
            if (i < eventTriggerManager.objectiveEventStrandTriggers.Count)
            {
                eventTriggerManager.objectiveEventStrandTriggers[i].LoadData(saveData.currentObjectiveEventStrandTriggers[i]);
                
                if (!eventTriggerManager.objectiveEventStrandTriggers[i].isComplete)
                {
                   eventTriggerManager.objectiveEventStrandTriggers[i].SubscribeTrigger();
                }
            }
            else
            {
                Debug.Log("Game loaded in with more SaveData.currentObjectiveEventStrandTriggers than there are eventTriggerManager.objectiveEventStrandTriggers");
            }
        }
        // A save may lack this list, so null is treated as nothing to load.
        if (saveData.currentObjectiveEmergentEventTriggers != null)
        {
            for (int i = 0; i < saveData.currentObjectiveEmergentEventTriggers.Count; i++)
            {
                if (i < eventTriggerManager.emergentEventTriggers.Count)
                {
                    eventTriggerManager.emergentEventTriggers[i].LoadData(saveData.currentObjectiveEmergentEventTriggers[i]);

                    if (!eventTriggerManager.emergentEventTriggers[i].isComplete)
                    {
                     eventTriggerManager.emergentEventTriggers[i].SubscribeTrigger();
                    }
                }
                else
                {
                    Debug.Log("Game loaded in with more SaveData.currentObjectiveEmergentEventTriggers than there are eventTriggerManager.emergentEventTriggers");
                }
            }
        }
           
        // Active events are rebuilt and reactivated. Iterating backwards appends them in reverse
        // of the saved order, so saved A, B, C loads as C, B, A; completed events are reversed the
        // same way, while queued events keep their order.
        for (int i = saveData.currentEvents.Count - 1; i >= 0; i--)
        {
            OnLoadCheckEvent(saveData.currentEvents[i], currentActiveEvents, activateEvent: true);
        }

        for (int i = saveData.completedEvents.Count - 1; i >= 0; i--)
        {
            OnLoadCheckEvent(saveData.completedEvents[i], completedEvents, eventIsComplete: true);
        }

        for (int i = 0; i < saveData.queuedEvent.Count; i++)
        {
            OnLoadCheckEvent(saveData.queuedEvent[i], currentQueuedEvents);
        }
        
        // Version 2 saves store the ID strings directly. Other versions store eventIndex numbers,
        // which are mapped through the templates to their uniqueID, with unknown indexes dropped.
        if (Game.current.SaveVersion == 2)
        {
            ocurredEventIds = saveData.ocurredEventUniqueIds;
        }
        else
        {
            ocurredEventIds = new List<string>();
            
            foreach (var eventId in saveData.ocurredEventIds)
            {
                var currentEvent = GetEventPrefabById(eventId);
            
                if (currentEvent != null)
                {
                    ocurredEventIds.Add(currentEvent.uniqueID);
                }
            }
        }
        
        maxNumberOfPinnedUIEvents = saveData.maxNumberOfEventsAtOnce;

        emergentEventCoolDownTime = saveData.eventCoolDownTime;
        emergentEventCoolDownTimeThreshold = saveData.eventCoolDownTimeThresold;

        hasFirstMessageBeenReceived = saveData._hasFirstMessageBeenReceived;
        if (hasFirstMessageBeenReceived)
        {
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.FirstMessageReceived(false);
        }

        // ??= writes true into the save copy when it held null, and that value is then assigned.
        hasMainObjectiveEventStrandBeenActivated = saveData.hasMainObjectiveEventStrandBeenActivated ??= true;
    }

    /// <summary>
    /// Emergent save data is tested first, and anything matching neither type is ignored. Events
    /// that come back null or with isLoaded false are skipped, and ActivateEvent is called after
    /// adding only when activateEvent is set.
    /// </summary>
    public void OnLoadCheckEvent(object o, List<EventBase> listToBeAddedTo, bool activateEvent = false, bool eventIsComplete = false)
    {
        if(o is EmergentEvent.EmergentEventSavableEntityData)
        {
            EmergentEvent emergentEvent = GetLoadedEmergentEvent(o, eventIsComplete);
            if (emergentEvent == null)
            {
                return;
            }
            if(!emergentEvent.isLoaded)
            {
                return;
            }

            AddEventToList(emergentEvent, listToBeAddedTo);

            OnLoadCheckObjectiveEventBase(emergentEvent);

            if (activateEvent)
            {
                emergentEvent.ActivateEvent();
            }
        }
        else if (o is EventBase.SavableEntityData)
        {
            EventBase eventBase = GetLoadedEventBase(o, eventIsComplete);
            if (eventBase == null || !eventBase.isLoaded)
            {
                return;
            }
            AddEventToList(eventBase, listToBeAddedTo);

            OnLoadCheckObjectiveEventBase(eventBase);

            if(activateEvent)
            {
                eventBase.ActivateEvent();
            }
        }
    }

    public void AddEventToList<T>(T item, List<T> relevantList)
    {
        relevantList.Add(item);
    }

    public EmergentEvent GetLoadedEmergentEvent(object o, bool eventIsComplete)
    {
        EmergentEvent.EmergentEventSavableEntityData emergentEventSavableEntityData = (EmergentEvent.EmergentEventSavableEntityData)o;

        // Completion is taken from which list is being loaded, not from the saved flag.
        emergentEventSavableEntityData.eventBaseSavableEntityData.isCompleted = eventIsComplete;

        EventBase currentEvent = null;

        // Version 2 saves look up by uniqueEventID, and other versions by eventID, through the
        // matching GetEventPrefabById overload.
        if (Game.current.SaveVersion == 2)
        {
            currentEvent = GetEventPrefabById(emergentEventSavableEntityData.eventBaseSavableEntityData.uniqueEventID);
        }
        else
        {
            currentEvent = GetEventPrefabById(emergentEventSavableEntityData.eventBaseSavableEntityData.eventID);
        }

        if (currentEvent == null)
        {
            Debug.LogError("Couldn't find event id:" + emergentEventSavableEntityData.eventBaseSavableEntityData.eventID + " within EventSCManager");
            return null;
        }

        // The save is loaded into the object that CreateCopyScriptableObject returns for the
        // template, not into the template itself.
        EmergentEvent emergentEvent = (EmergentEvent)eventTriggerManager.CreateCopyScriptableObject(currentEvent);

        emergentEvent.LoadData(emergentEventSavableEntityData);

        return emergentEvent;
    }

    public EventBase GetLoadedEventBase(object o, bool eventIsComplete)
    {
        EventBase.SavableEntityData eventBaseData = (EventBase.SavableEntityData)o;

        // Completion is taken from which list is being loaded, not from the saved flag.
        eventBaseData.isCompleted = eventIsComplete;

        EventBase currentEvent = null;

        if (Game.current.SaveVersion == 2)
        {
            currentEvent = GetEventPrefabById(eventBaseData.uniqueEventID);
        }
        else
        {
            currentEvent = GetEventPrefabById(eventBaseData.eventID);
        }
        
        if (currentEvent == null)
        {
            Debug.LogError("Couldn't find event id:" + eventBaseData.eventID + " within EventSCManager");
            return null;
        }

        // The save is loaded into the object that CreateCopyScriptableObject returns for the
        // template, not into the template itself.
        EventBase eventBase = (EventBase)eventTriggerManager.CreateCopyScriptableObject(currentEvent);

        eventBase.LoadData(eventBaseData);

        return eventBase;
    }

    /// <summary>
    /// Null slots in allEvents are skipped, and the first eventID match wins.
    /// </summary>
    private EventBase GetEventPrefabById(string id)
    {
        return eventTriggerManager.eventSCManager.allEvents
            .FirstOrDefault(x => x != null && x.eventID == id);
    }
    
    /// <summary>
    /// Same lookup, matched by eventIndex.
    /// </summary>
    private EventBase GetEventPrefabById(int id)
    {
        return eventTriggerManager.eventSCManager.allEvents
            .FirstOrDefault(x => x != null && x.eventIndex == id);
    }

    /// <summary>
    /// Re-pins events saved as pinned; AddPinnedEvent's list check keeps a repeated call from
    /// duplicating the HUD entry. The activation message is then pointed at this instance's
    /// uniqueID.
    /// </summary>
    public void OnLoadCheckObjectiveEventBase(EventBase eventBase)
    {
        if (eventBase.pinnedToHUD == true)
        {
            AddPinnedEvent(eventBase);
        }

        eventBase.eventActivateMessage.eventUID = eventBase.uniqueID;
    }
}
