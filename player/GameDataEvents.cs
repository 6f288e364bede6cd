/*
 * Builds the event assets and hands them to two managers. BuildEvents uses local helpers, and each
 * helper creates an asset and appends it to one of three running lists: events, tasks or outcomes.
 * The order of the calls therefore sets each event's index. Events are then grouped into strands,
 * and each strand back-links its steps. Once every event exists, the lists go to the
 * EventSCManager and the four strands go to the EventStrandsSCManager, whose UpdateEvents runs
 * last. Message builds each event's activation message from its key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// Events and objectives: the first objective strand (normal and introduction), the strands and one-off events the
// event trigger manager names, each event with its message, tasks and outcomes.
public static partial class GameData
{
    /// <summary>
    /// Filled at the end of BuildEvents from the three lists it gathered.
    /// </summary>
    public static EventSCManager Events;
    public static EventStrandsSCManager Strands;
    /// <summary>
    /// Set by BuildEvents; FirstStrandTutorial's events carry the suffix Introduction in their
    /// names and message keys.
    /// </summary>
    public static ObjectiveEventStrand FirstStrandNormal, FirstStrandTutorial, AnomalyStrand, UVModeStrand;
    /// <summary>
    /// Standalone events: each is in the events list but in no strand.
    /// </summary>
    public static EventBase BiomeScanEvent, DistressBeaconEvent, DarknessAttackEvent, TentacleAttackEvent, LastDitchEvent, InjuryEventGeneralist, InjuryEventSpecialist;
    /// <summary>
    /// Every key follows the asset key: Message("HouseCrew") reads _MessageHouseCrewHeader and
    /// _MessageHouseCrewBody, sent as _MessageSenderCommand, with an empty choice list.
    /// </summary>
    public static MessageObject Message(string key, Messagetype type = Messagetype.Information) => Asset<MessageObject>("Message" + key, m =>
    {
        m.messageSenderTextKey = "_MessageSenderCommand"; m.messageHeaderTextKey = "_Message" + key + "Header"; m.messageBodyTextKey = "_Message" + key + "Body"; m.messagetype = type;
        m.choiceTextList = new List<string>();
    });

    static void BuildEvents()
    {
        // The helpers below append to these lists as they create assets, so the lists end up in
        // creation order and are handed whole to the EventSCManager.
        var events = new List<EventBase>(); var tasks = new List<EventTaskBase>(); var outcomes = new List<EventOutcome>();
        T Event<T>(string name, Messagetype type, params EventTaskBase[] eventTasks) where T : EventBase => Asset<T>(name, e =>
        {
            // eventIndex reads events.Count before the Add at the end, so it equals the event's
            // position in the list; BuildLivingQuarters, the first event made, gets 0.
            e.eventBaseName = "_Event" + name; e.eventIndex = events.Count; e.eventID = name;
            e.eventActivateMessage = Message(name, type);
            e.allObjectiveTasks = eventTasks.ToList();
            // Back-link from each task to the event that lists it.
            foreach (var t in eventTasks) t.parentObjective = e;
            e.decisions = new List<Decision>(); e.successEventOutcomes = new List<EventOutcome>(); e.failureEventOutcomes = new List<EventOutcome>();
            // Every event made here is single-time, and its decision and outcome lists start
            // empty; callers such as Quarters add the outcomes.
            e.isSingleTimeEvent = true;
            events.Add(e);
        });
        ConstructionTaskBase Build(BuildingTypesEnum building, int count) => Asset<ConstructionTaskBase>("Build" + building, t =>
        {
            // Target and tracked amount are both the count, as a set amount: Build(LivingQuarters,
            // 1) asks for one LivingQuarters.
            t.uniqueId = "Build" + building; t.taskBuildingType = building; t.targetNumberOfBuildings = count; t.requiredAmountType = RequiredAmountType.SetAmount;
            t.shortDescriptionKey = "_TaskBuild" + building; t.trackedRequiredAmount = count;
            tasks.Add(t);
        });
        HousedCrewTask HouseAll() => Asset<HousedCrewTask>("HouseAllCrew", t => { t.uniqueId = "HouseAllCrew"; t.houseAllCrew = true; t.shortDescriptionKey = "_TaskHouseAllCrew"; tasks.Add(t); });
        ResearchDataOutcome Research(int amount) => Asset<ResearchDataOutcome>("Research" + amount, o => { o.outcomeAmount = amount; o.outcomeDescription = "_OutcomeResearchData"; outcomes.Add(o); });
        ObjectiveEventStrand Strand(string name, ObjectiveEventStrand.ObjectiveType type, params EventBase[] steps) => Asset<ObjectiveEventStrand>(name, s =>
        {
            s.objectiveType = type; s.eventStrandNameKey = "_Strand" + name; s.eventStrandDescriptionKey = "_Strand" + name + "Description";
            // One 5-second delay per step, so the two lists line up index by index: a two-step
            // strand gets [5, 5]. No strand unlocks another.
            s.objectiveEvents = steps.ToList(); s.delayTimeBeforeEventStep = steps.Select(_ => 5f).ToList(); s.unlockedStrandsPerStep = new List<UnlockedStrandsPerStep>();
            foreach (var e in steps) e.parentObjectiveEventStrand = s;
        });

        // The first objectives: build living quarters, then house every crew member; each gives research data.
        EventBase Quarters(string suffix) { var e = Event<ConstructionObjective>("BuildLivingQuarters" + suffix, Messagetype.Objective, Build(BuildingTypesEnum.LivingQuarters, 1)); e.successEventOutcomes.Add(Research(20)); return e; }
        // Housing the crew pays 30 research data, against 20 for the quarters.
        EventBase Housing(string suffix) { var e = Event<HouseCrewEvent>("HouseCrew" + suffix, Messagetype.Objective, HouseAll()); e.successEventOutcomes.Add(Research(30)); return e; }
        FirstStrandNormal = Strand("FirstObjectives", ObjectiveEventStrand.ObjectiveType.Main, Quarters(""), Housing(""));
        FirstStrandTutorial = Strand("IntroductionObjectives", ObjectiveEventStrand.ObjectiveType.Introduction, Quarters("Introduction"), Housing("Introduction"));
        BiomeScanEvent = Event<DiscoveryObjective>("BiomeScan", Messagetype.ImportantInformation);
        AnomalyStrand = Strand("Anomaly", ObjectiveEventStrand.ObjectiveType.Threat, Event<DiscoveryObjective>("AnomalyDiscovered", Messagetype.AnomalyTumor));
        UVModeStrand = Strand("UVMode", ObjectiveEventStrand.ObjectiveType.Threat, Event<DiscoveryObjective>("UnlockUVMode", Messagetype.Danger));
        DistressBeaconEvent = Event<DistressSignalEvent>("DistressBeacon", Messagetype.ImportantInformation);
        DarknessAttackEvent = Event<EventBase>("DarknessAttack", Messagetype.Danger);
        TentacleAttackEvent = Event<EventBase>("TentacleAttack", Messagetype.Danger);
        LastDitchEvent = Event<EventBase>("LastDitch", Messagetype.Danger);
        InjuryEventGeneralist = Event<AggressionInjuryEvent>("AggressionInjuryGeneralist", Messagetype.Danger);
        InjuryEventSpecialist = Event<AggressionInjuryEvent>("AggressionInjurySpecialist", Messagetype.Danger);

        Events = Asset<EventSCManager>("EventSCManager", m =>
        {
            m.allEvents = events; m.allEventTasks = tasks; m.eventOutcomes = outcomes;
            // Only events whose type is an ObjectiveEventBase count as objective events; the rest
            // appear in allEvents alone.
            m.objectiveEvents = events.Where(e => e is ObjectiveEventBase).ToList();
            m.messageEvents = new List<MessageEventBase>(); m.criticalEventTriggers = new List<CrewRelationsEventTrigger>();
        });
        Strands = Asset<EventStrandsSCManager>("EventStrandsSCManager", m => m.allEventStrands = new List<ObjectiveEventStrand> { FirstStrandNormal, FirstStrandTutorial, AnomalyStrand, UVModeStrand });
        // Called only once the four strands are assigned to allEventStrands.
        Strands.UpdateEvents();
    }
}
