using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Achievements.Achievement;
using Achievements;
using Assets.SimpleLocalization;

/// <summary>
/// Builds copies of event and strand assets, hands them to EventManager's queue, and advances the
/// active objective strands step by step.
/// </summary>
public class EventTriggerManager : MonoBehaviour, IInitialise
{
    [Header("General References")]
    public EventManager eventManager;
    public CrewManager crewManager;
    public ExplorationManager explorationManager;

    [Header("Event Scriptable Object Organiser")]
    public EventSCManager eventSCManager;
    public EventStrandsSCManager eventStrandsSCManager;

    [Header("Emergent Events")]
    [SerializeField]
    public List<EmergentEvent> allEmergentEvents;
    [SerializeField]
    public List<EmergentEvent> allAvailableEmergentEvents;

    [Header("Events: Narrative Objectives")]
    [SerializeField]
    public List<EventBase> narrativeObjectiveEvents;

    [Header("Events: Main Objectives")]
    [SerializeField]
    public ObjectiveEventStrand firstObjectiveEventStrandTutorial;

    [SerializeField]
    public ObjectiveEventStrand firstObjectiveEventStrandNormal;

    [SerializeField]
    public ObjectiveEventStrand anomalyEventStrand;

    [SerializeField]
    public EventBase biomeScanEvent;
    [SerializeField]
    public ObjectiveEventStrand unlockUVModeStrand;

    [Header("Events Strand Triggers")]
    [SerializeField]
    public List<ObjectiveEventStrandTrigger> objectiveEventStrandTriggers;

    [Header("Emergent Event Triggers")]
    [SerializeField]
    public List<EmergentEventTrigger> emergentEventTriggers;

  [Header("Events: POI Descision")]
    [SerializeField]
    [EnumListLookup(typeof(PointOfInterestTypes))]
    private List<POIEvent> allPOIEvents;

    [Header("Events: Resource Collection")]
    [SerializeField]
    private CollectFoodObjective collectFoodObjective;

    [Header("Events: Last Ditch Event")]
    [SerializeField]
    private EventBase lastDitchEvent;
    
    [Header("Events: Aggression Injury Event")]
    [SerializeField]
    private EventBase aggresionInjuryEventGeneralist;
    [SerializeField]
    private EventBase aggresionInjuryEventSpecalist;

    public List<ObjectiveEventStrand> currentActiveObjectiveEventStrands = new List<ObjectiveEventStrand>();


    //Testing
    [Header("Events: Testing")]
    public bool isTesting;
    public int testingEventIndex;
    public List<EmergentEvent> testingEvent;
    public EventBase distressBeaconEvent;
    public EventBase anomalyDarknessAttack;
    public EventBase anomalyTentacleAttack;
    private bool _darknessAttackTriggered;
    private bool _anomalyAttackTriggered;
    private bool _biomeScanEventTriggered;
    private bool _darkGlowsTriggered;
    /// <summary>
    /// Only a new game schedules the first strand; nothing here runs when isLoaded is true.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
      if (!isLoaded)
      {

        // This writes the cooldown onto the tutorial strand asset itself, before AddStrand takes
        // its copy.
        firstObjectiveEventStrandTutorial.coolDownTime = eventManager.objectiveEventCoolDownTimeThreshold;


        // Invoke finds the method by name, so renaming ObjectiveEventStart stops the first strand
        // from ever starting. It runs 8 seconds after initialisation.
        Invoke("ObjectiveEventStart", 8f);
      }
    }

    public void ObjectiveEventStart()
    {
      if (Game.current.scenarioSettings.isIntroductionObjectivesActive)
      {
        AddStrand(firstObjectiveEventStrandTutorial, false);
      }
      else
      {
        AddStrand(firstObjectiveEventStrandNormal, false);
      }

      // Triggers are subscribed only after the first strand is in the list.
      // CheckObjectiveEventStrands then queues that strand's first step at once, if the step is
      // marked complete and has no positive delay.
      ActivateEventStrandTriggers();
      ActivateEmergentEventTriggers();

      CheckObjectiveEventStrands();

      eventManager.hasMainObjectiveEventStrandBeenActivated = true;
    }

    private void ActivateEventStrandTriggers()
    {
      for (int i = 0; i < objectiveEventStrandTriggers.Count; i++)
      {
        // Clearing isComplete first lets each trigger fire again in this run.
        objectiveEventStrandTriggers[i].isComplete = false;
        objectiveEventStrandTriggers[i].SubscribeTrigger();
      }
    }

    private void ActivateEmergentEventTriggers()
    {
      for (int i = 0; i < emergentEventTriggers.Count; i++)
      {
        emergentEventTriggers[i].isComplete = false;
        emergentEventTriggers[i].SubscribeTrigger();
      }
    }

    /// <summary>
    /// With loaded true the strand is already this game's own instance, so it is not copied, not
    /// reset and unlocks nothing. A new strand is copied first so reset and progress never touch
    /// the asset. A strand whose objective type is switched off in the scenario settings is
    /// dropped. So is one whose eventStrandUniqueID is already active.
    /// </summary>
    public void AddStrand(ObjectiveEventStrand objectiveEventStrand, bool loaded = false)
    {
        //Make a copy of the strand
        if(!loaded)
            objectiveEventStrand = (ObjectiveEventStrand)CreateCopyScriptableObject(objectiveEventStrand);

        if (!loaded && objectiveEventStrand.resetEventStrandOnStart)
        {
            objectiveEventStrand.ResetStrand();
            // Marking the current step complete lets the next CheckObjectiveEventStrands queue the
            // step at currentStepInObjectiveStrand.
            objectiveEventStrand.currentEventStepComplete = true;
        }

        //Make sure it is okay to start this objective event, based on whether that mission objective has been activated, objectives in general, or the anomaly objective
        if (((objectiveEventStrand.objectiveType == ObjectiveEventStrand.ObjectiveType.Main)
            && (!Game.current.scenarioSettings.isObjectivesActive))
            || ((objectiveEventStrand.objectiveType == ObjectiveEventStrand.ObjectiveType.Threat)
            && (!Game.current.scenarioSettings.isAnomalyActive))
            || ((objectiveEventStrand.objectiveType == ObjectiveEventStrand.ObjectiveType.Introduction)
            && (!Game.current.scenarioSettings.isIntroductionObjectivesActive)))
            return;

        if(!currentActiveObjectiveEventStrands.Exists(x => x.eventStrandUniqueID == objectiveEventStrand.eventStrandUniqueID))
        {
            currentActiveObjectiveEventStrands.Add(objectiveEventStrand);

            // Unlocks cascade: each unlocked strand goes through AddStrand again, with the same
            // copy, filter and duplicate rules.
            if (!loaded)
                CheckForNewEventStrandUnlocks(objectiveEventStrand);
        }
    }

    public void AddEvent(Object o)
    {
        // The copy is made before validation; a rejected copy is simply dropped.
        Object newEvent = CreateCopyScriptableObject(o);

        if (IsValidEvent(newEvent))
        {
            SceneReferenceController.SR.eventManager.AddEventToQueue(newEvent);
        }
    }

    public void EmergentEventCheck()
    {
        if (!SharedEventConditionsMet())
        {
            return;
        }
        UpdateAvailableEvents();

        // A testing event takes precedence over the random pick; if it fails validation the random
        // pick still runs.
        if (TriggerTestingEmergentEvent())
            return;
        TriggerEmergentEvent();
    }

    //Checks that the event isn't in the cooldown list and is a valid option to be added
    public bool IsValidEvent(Object newEvent)
    {
        // newEvent must be an EventBase, or the cast below throws. In testing mode, events ahead
        // of the current gameTimeState are let through. Any cooldown entry with the same eventID,
        // or an earlier occurrence of a single-time event, makes the event invalid.
        if (newEvent == null)
            return false;

        EventBase newEventB = (EventBase)newEvent;


        if(!isTesting && (newEventB.gameTimeState > Game.current.gameTimeState))
            return false;

        //Don't add this event if it is on cooldown
        if(eventManager.coolDownQueue.FirstOrDefault(x => x.eventID == newEventB.eventID))
        {
            Debug.Log(newEventB.name + "is not valid, currently in cooldown queue");
            return false;
        }

        //Do not add as it is a single event and already occured
        if(newEventB.isSingleTimeEvent && eventManager.ocurredEventIds.Contains(newEventB.eventID))
        {
            return false;
        }

        return true;
    }

    public bool SharedEventConditionsMet()
    {
        //Emergencies take priority
        if (SceneReferenceController.SR.resourceController.IsEmergencyMode)
        {
            return false;
        }

        //Dont allow emergent events before the first 8 crew are in the submarine
        if (SceneReferenceController.SR.crewManager.allCrew.Count <= 8)
        {
            // With exactly 8 crew this still returns false; at least 9 are needed.
            return false;
        }

        if(SceneReferenceController.SR.photoModeController.photoModeCamera.activeSelf)
        {
            return false;
        }

        return true;
    }

    public void UpdateAvailableEvents()
    {
        // The list is rebuilt from scratch on every check, so it reflects only the conditions at
        // that moment.
        allAvailableEmergentEvents.Clear();

        for (int i = 0; i < allEmergentEvents.Count; i++)
        {
            if (allEmergentEvents[i] == null)
                continue;
            // Conditions and validity are checked on the assets, not on copies; the chosen one is
            // copied in TriggerEmergentEvent.
            if (allEmergentEvents[i].EventSpecificConditionsMet() && IsValidEvent(allEmergentEvents[i]))
            {
                //Add this emergent event to the list (then random in another method)
                allAvailableEmergentEvents.Add(allEmergentEvents[i]);
            }

        }
    }

    /// <summary>
    /// Queues at most one step per strand per call. That happens only when the strand is not
    /// halted, its current step is complete and steps remain. After queueing,
    /// currentStepInObjectiveStrand points at the next step, so the event in progress sits at index
    /// minus one. Always returns true.
    /// </summary>
    public bool CheckObjectiveEventStrands()
    {
        for (int i = 0; i < currentActiveObjectiveEventStrands.Count; i++)
        {
            if (!currentActiveObjectiveEventStrands[i].strandHalted)
            {
                if ((currentActiveObjectiveEventStrands[i].currentEventStepComplete) && currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand < currentActiveObjectiveEventStrands[i].objectiveEvents.Count)
                {
                    // A step with a positive delay is left for Update to count down; a missing
                    // delay entry counts as no delay.
                    int eventStepIndex = currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand;

                    //If there is a delay before this event step, don't add it
                    if (eventStepIndex < currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep.Count && currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep[eventStepIndex] > 0)
                        continue;

                    //Make a copy of this new event, so we don't overwrite the base event every time its copied/instantiated
                    EventBase newEvent = (EventBase)CreateCopyScriptableObject(currentActiveObjectiveEventStrands[i].objectiveEvents[eventStepIndex]);
                    //Update whether this objective based event should use the placeholders of the objective 
                    newEvent.parentObjectiveEventStrand = currentActiveObjectiveEventStrands[i];

                    // The copy's parentObjectiveEventStrand points at the active copy of the
                    // strand, not the asset.
                    eventManager.AddEventToQueue(newEvent);

                    currentActiveObjectiveEventStrands[i].currentEventStepComplete = false;
                    currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand++;

                }
            }
        }
        return true;
    }

    public void EndEventStrand(ObjectiveEventStrand eventStrand)
    {
        // Strands are matched by eventStrandUniqueID because the caller may hold a different copy.
        // Halting keeps the strand in the list, so AddStrand still treats its ID as active and
        // will not add it again.
        ObjectiveEventStrand strand = currentActiveObjectiveEventStrands.FirstOrDefault(x => x.eventStrandUniqueID == eventStrand.eventStrandUniqueID);
        if (strand == null)
            return;
        strand.strandHalted = true;
    }

    // Update is called once per frame
    void Update()
    {
        //Dont move to next step in the objective event if there is an event audio
        if (SceneReferenceController.SR.gameAudioController.audioEventSource.IsPlaying)
            return;

        // Delays freeze while event audio plays, because the whole update returns early.
        for (int i = 0; i < currentActiveObjectiveEventStrands.Count; i++)
        {
            //if the size of this list is out of sync with the objectiveEvents list then the list doesnt have values
            if (currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand < currentActiveObjectiveEventStrands[i].objectiveEvents.Count)
            {
                //Add more step if needed as its out of sync
                while (currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand >= currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep.Count)
                {
                    // Pads with zero so the current step always has a delay entry.
                    currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep.Add(0f);
                }

               //Make sure the current acctive eventstrand is within the bounds of the objective list
                int currentEventStrandInObjectiveSequence = Mathf.Max(0, currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand);
                //if its not the first event step, make sure the previous event step was completed (which means the complete event step has been added to the event manager successfully) before we start counting down
                if (currentEventStrandInObjectiveSequence > 0)
                {
                    // The countdown for a step only starts once the previous step's event is
                    // complete.
                    int lastEventInObjectiveSequenceIndex = Mathf.Max(0, currentActiveObjectiveEventStrands[i].currentStepInObjectiveStrand - 1);
                    if (!SceneReferenceController.SR.eventManager.IsEventComplete(currentActiveObjectiveEventStrands[i].objectiveEvents[lastEventInObjectiveSequenceIndex].eventID))
                        continue;
                }

                // The delay counts down until it passes -1, and then CheckObjectiveEventStrands
                // runs once. A 0 delay therefore waits about one second after the previous event
                // completes, and a 3 second delay about four. Once the delay is below -1 this
                // branch no longer runs for that step.
                if (currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep[currentEventStrandInObjectiveSequence] > -1)
                {
                    currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep[currentEventStrandInObjectiveSequence] -= Time.deltaTime;
                    if (currentActiveObjectiveEventStrands[i].delayTimeBeforeEventStep[currentEventStrandInObjectiveSequence] < -1)
                    {
                        CheckObjectiveEventStrands();
                    }
                }
            }
        }
    }

    public void CheckForNewEventStrandUnlocks(EventBase completedEvent)
    {
        CheckForNewEventStrandUnlocks(completedEvent.parentObjectiveEventStrand);
    }

    public void CheckForNewEventStrandUnlocks(ObjectiveEventStrand eventStrand)
    {
        if (eventStrand == null)
            return;

        // The unlock list is indexed by the most recently queued step, which is
        // currentStepInObjectiveStrand minus one after CheckObjectiveEventStrands advanced it. For
        // example, step 2 reads unlockedStrandsPerStep[1]. A strand at step 0 or past the list
        // unlocks nothing.
        if (eventStrand.currentStepInObjectiveStrand - 1 < eventStrand.unlockedStrandsPerStep.Count && eventStrand.currentStepInObjectiveStrand - 1 >= 0)
        {
            //Go through the list of unlockable stands for this step in the objective list and add it to the currentlyActiveObjectiveEventStrands Strand List
            //Add the strand to the end of current obgective event strands so it is added in desecnding order
            for (int i = 0; i < eventStrand.unlockedStrandsPerStep[eventStrand.currentStepInObjectiveStrand - 1].objectiveEventStrands.Count; i++)
            {
                AddStrand(eventStrand.unlockedStrandsPerStep[eventStrand.currentStepInObjectiveStrand - 1].objectiveEventStrands[i], false);
            }
        }
    }

    //Since scriptable objects are static, when we copy with = then the values updated in the object on one obect effects both objects still
    //Therefore making a copy of the scriptable object isolates that
    public Object CreateCopyScriptableObject(Object SC)
    {
        // Every call returns a new instance. Callers cast the result, so the asset must already be
        // of the type they expect.
        Object newEvent = Instantiate(SC);
        return newEvent;
    }

    /// <summary>
    /// testingEvent must hold at least one entry while isTesting is on. The index moves on even
    /// when the event fails validation, cycling 0, 1, ... back to 0.
    /// </summary>
    public bool TriggerTestingEmergentEvent()
    {
        if (!isTesting)
            return false;

        //Get event rather than a random one
        EmergentEvent newEvent = (EmergentEvent)CreateCopyScriptableObject(testingEvent[testingEventIndex]);

        testingEventIndex++;
        if (testingEventIndex >= testingEvent.Count)
            testingEventIndex = 0;

        //Make sure it is valid and if so trigger it
        if (!IsValidEvent(newEvent))
            return false;

        eventManager.AddEventToQueue(newEvent);
        return true;
    }

    public bool TriggerEmergentEvent()
    {
        //If there are any events available pick one at random
        if (allAvailableEmergentEvents.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so every available event can be
            // picked and the index stays in range.
            int randomEventIndex = UnityEngine.Random.Range(0, allAvailableEmergentEvents.Count);

            //Make a copy of this new event, so we don't overwrite the base event every time its copied/instantiated
            EmergentEvent newEvent = (EmergentEvent)CreateCopyScriptableObject(allAvailableEmergentEvents[randomEventIndex]);
            eventManager.AddEventToQueue(newEvent);
            return true;
        }
        return false;
    }


    public void TriggerPOIEvent(ExplorationSubmarineModule explorationSubmarineModule, PointOfInterest pointOfInterest, PointOfInterestTypes type)
    {
        // allPOIEvents is indexed by the enum's integer value, so its order must match
        // PointOfInterestTypes.
        POIEvent newEvent = (POIEvent)CreateCopyScriptableObject(allPOIEvents[(int)type]);
        //Reset the ignored state of every outcome on the copy
        foreach (var decision in newEvent.decisions)
        {
            foreach (var outcome in decision.outcomes)
            {
                outcome.hasPlayerIgnored = false;
            }
        }
        newEvent.explorationSubmarineModule = explorationSubmarineModule;
        newEvent.pointOfInterest = pointOfInterest;
        eventManager.AddEventToQueue(newEvent);
    }

    public void ActivateLastDitchEvent()
    {
        // Only the cooldown queue is checked here; IsValidEvent is not used, so the single-time
        // and gameTimeState rules do not apply.
        if (SceneReferenceController.SR.eventManager.coolDownQueue.FirstOrDefault(x => x.eventID == lastDitchEvent.eventID))
            return;

        EventBase newEvent = (EventBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(lastDitchEvent);

        SceneReferenceController.SR.eventManager.AddEventToQueue(newEvent);
    }

   

    public void ActivateAggresionInjuryEvent(Crew aggressiveCrew, Crew injuredCrew, BuildingModule associatedBuilding)
    {
        AggressionInjuryEvent newEvent;
        // Every type other than Generalist uses the specialist event; both assets must be
        // AggressionInjuryEvent for the cast.
        if(aggressiveCrew.crewSpecialistType == CrewSpecialistType.Generalist)
        {
            newEvent = (AggressionInjuryEvent)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(aggresionInjuryEventGeneralist);
        }
        else
        {
            newEvent = (AggressionInjuryEvent)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(aggresionInjuryEventSpecalist);
        }
        newEvent.SetUpAggressionInjuryEvent( aggressiveCrew, injuredCrew, associatedBuilding);

        SceneReferenceController.SR.eventManager.AddEventToQueue(newEvent);
    }

    public void OnTargetReachedDistressSignalEvent(ExplorationSubmarineModule explorationSubmarineModule, PointOfInterest pointOfInterest)
    {

        if (distressBeaconEvent == null)
        {
            return;
        }

        // The outcome is activated on the listed asset itself, not a copy.
        // narrativeObjectiveEvents must hold an entry with distressBeaconEvent's eventID, or
        // eventBase is null.
        var eventBase = narrativeObjectiveEvents.FirstOrDefault(x => x.eventID == distressBeaconEvent.eventID);
        eventBase.ActivateOutcome();
    }

    public void TriggerAnomalyDarknessAttackEvent()
    {
        // Each attack is queued at most once while its flag is set. A completed tentacle attack
        // also blocks the darkness attack, but not the other way round.
        if (_darknessAttackTriggered)
            return;

        if (SceneReferenceController.SR.eventManager.IsEventComplete(anomalyDarknessAttack.eventID))
            return;
        if (SceneReferenceController.SR.eventManager.IsEventComplete(anomalyTentacleAttack.eventID))
            return;

        _darknessAttackTriggered = true;
        SceneReferenceController.SR.eventManager.AddEventToQueue(SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(anomalyDarknessAttack));
    }

    public void TriggerAnomalyTentacleAttackEvent()
    {
        if (_anomalyAttackTriggered)
            return;

        if (SceneReferenceController.SR.eventManager.IsEventComplete(anomalyTentacleAttack.eventID))
            return;

        _anomalyAttackTriggered = true;

        SceneReferenceController.SR.eventManager.AddEventToQueue(SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(anomalyTentacleAttack));

    }

    public void TriggerBiomeScanEvent()
    {
        if (_biomeScanEventTriggered)
            return;

        if (!SceneReferenceController.SR.eventManager.IsEventComplete(biomeScanEvent.eventID))
        {
            AddStrand(anomalyEventStrand, false);

            SceneReferenceController.SR.threatManager.StartThreatWave(12f);
            AchievementManager.UnlockAchievement(Id20_Anomaly);
        }

        // The flag is set even when the biome scan event is already complete, so only the first
        // call can start the anomaly strand, the threat wave and the achievement.
        _biomeScanEventTriggered = true;
    }

    public void EnterDarkGlows()
    {
        if (_darkGlowsTriggered)
            return;

        // This checks the asset's eventStrandUniqueID; AddStrand repeats the same check.
        if(!currentActiveObjectiveEventStrands.Exists(x => x.eventStrandUniqueID == unlockUVModeStrand.eventStrandUniqueID))
        {
            AddStrand(unlockUVModeStrand, false);
        }

            _darkGlowsTriggered = true;
    }
}
