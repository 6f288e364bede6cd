using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Kit;
using Affected = EventDecisionEffect.ResourceAffected;

// The story's data: an emergent event with decisions (outcomes, a requirement, a following audio message), the narrative
// objectives, the key words the prompts colour, the tutorial prompts, and the UI lists the event, objective and tutorial
// panels show.
public static partial class GameData
{
    public static List<EmergentEvent> EmergentEvents;
    public static List<Tutorial> Tutorials;
    public static GameObject TutorialSelectionPrefab;

    // A single-time event with its message and decisions (none: the message's one option to acknowledge), listed among all events.
    static EmergentEvent Emergent(string name, MessageObject message, params Decision[] decisions) => Asset<EmergentEvent>(name, e =>
    {
        e.eventBaseName = "_Event" + name; e.eventIndex = Events.allEvents.Count; e.eventID = name; e.eventActivateMessage = message;
        e.decisions = decisions.ToList(); e.successEventOutcomes = new List<EventOutcome>(); e.failureEventOutcomes = new List<EventOutcome>();
        e.isSingleTimeEvent = true;
        Events.allEvents.Add(e);
    });

    /// <summary>An outcome's effect as its asset holds it: the resource it changes and its amount, signed, as the text shows it.</summary>
    static EventDecisionEffect Effect(Affected affected, float amount) =>
        new() { resourceAffected = affected, decisionEffectsInjectedValue = affected == Affected.None ? "" : amount.ToString("+0;-0") };

    static void BuildStory()
    {
        Asset<SpecialWordsManager>("SpecialWordsManager", w => { w.allKeyPhrases.Add("hub"); w.allResourceRelatedPhrases.Add("concrete"); });
        // A drifting supply pod: salvage it (concrete), trade concrete for its survivors (needs more than a new colony has),
        // or tow it home (concrete, research data, its survivor, and its beacon follows as an audio message).
        MessageObject Choices(string key, params string[] choices) { var m = Message(key, Messagetype.DecisionMaking); m.messageHasChoices = true; m.choiceTextList = choices.Select(c => "_Choice" + c).ToList(); return m; }
        // Each outcome with the effect its choice's hover lists: what it changes, by its amount (None: nothing the list names).
        T Outcome<T>(string name, int amount, Affected affected, System.Action<T> fill = null) where T : EventOutcome => Asset<T>(name, o =>
        { o.outcomeAmount = amount; o.outcomeDescription = "_Outcome" + name; o.eventDecisionEffect = Effect(affected, amount); fill?.Invoke(o); Events.eventOutcomes.Add(o); });
        Decision Choice(params EventOutcome[] outcomes) => new(chanceOfSuccess: 100, decisionRequirements: new List<DecisionRequirements>(), outcomes: outcomes.ToList(), tasks: new List<EventTaskBase>());
        var beacon = Asset<AudioEventTask>("PodBeaconAudio", t => { t.uniqueId = "PodBeaconAudio"; t.audioTextKey = "_AudioPodBeacon"; t.shortDescriptionKey = "_TaskPodBeacon"; t.audio = AudioClip.Create("PodBeacon", 44100 * 4, 1, 44100, false); Events.allEventTasks.Add(t); });
        var followUp = Emergent("PodBeacon", Message("PodBeacon", Messagetype.Information));
        followUp.isAudioEvent = true; followUp.allObjectiveTasks = new List<EventTaskBase> { beacon }; beacon.parentObjective = followUp;
        var pod = Emergent("SupplyPod", Choices("SupplyPod", "Salvage", "Trade", "Tow"),
            Choice(Outcome<ResourceOutcome>("SalvageConcrete", 40, Affected.Concrete, o => o.resourceType = ResourceType.Concrete)),
            Choice(Outcome<ResourceOutcome>("TradeConcrete", -5000, Affected.Concrete, o => o.resourceType = ResourceType.Concrete), Outcome<AddCrewOutcome>("TradeCrew", 3, Affected.Crew)),
            Choice(Outcome<ResourceOutcome>("TowConcrete", 25, Affected.Concrete, o => o.resourceType = ResourceType.Concrete), Outcome<ResearchDataOutcome>("TowResearch", 15, Affected.None),
                Outcome<AddCrewOutcome>("TowCrew", 1, Affected.Crew), Outcome<ActivateEventOutcome>("FollowBeacon", 0, Affected.None, o => o.eventToActivate = followUp)));
        EmergentEvents = new List<EmergentEvent> { pod };

        // The first strand's last step: the colony stands, and the game is won.
        var endGame = Asset<AutoCompleteTask>("EndGame", t => { t.uniqueId = "EndGame"; t.autoCompleteTaskType = AutoCompleteTaskType.EndGame; t.shortDescriptionKey = "_TaskEndGame"; Events.allEventTasks.Add(t); });
        var established = Asset<ObjectiveEventBase>("ColonyEstablished", e =>
        {
            e.eventBaseName = "_EventColonyEstablished"; e.eventIndex = Events.allEvents.Count; e.eventID = "ColonyEstablished"; e.eventActivateMessage = Message("ColonyEstablished", Messagetype.Objective);
            e.allObjectiveTasks = new List<EventTaskBase> { endGame }; endGame.parentObjective = e; e.parentObjectiveEventStrand = FirstStrandNormal;
            e.decisions = new List<Decision>(); e.successEventOutcomes = new List<EventOutcome>(); e.failureEventOutcomes = new List<EventOutcome>(); e.isSingleTimeEvent = true;
            Events.allEvents.Add(e); Events.objectiveEvents.Add(e);
        });
        FirstStrandNormal.objectiveEvents.Add(established); FirstStrandNormal.delayTimeBeforeEventStep.Add(5f);

        // The tutorial prompts: one a building's first placement opens (its tutorialId), one for the log's first page.
        Tutorial Prompt(string name, int steps) => Asset<Tutorial>("Tutorial" + name, t => t.tutorialPromptInformation = new TutorialPromptInformation
        {
            id = -1, tutorialHeaderKey = "_Tutorial" + name + "Header", tutorialDescriptionKey = "_Tutorial" + name + "Description", strategyDescriptionLocalisationKey = "_Tutorial" + name + "StrategyDescription",
            tutorialSteps = Enumerable.Range(1, steps).Select(i => new TutorialStepInformation { descriptionLocalisationKey = "_Tutorial" + name + "Step" + i + "Description", tutorialMedia = new List<TutorialMedia> { new() { sprite = Sprite(name + i) } } }).ToList(),
        });
        Tutorials = new List<Tutorial> { Prompt("Basics", 2), Prompt("LivingQuarters", 3) };
        for (int i = 0; i < Tutorials.Count; i++) Tutorials[i].tutorialPromptInformation.id = i; // the editor's "Update Tutorial Id's"
        Prefabs.buildings.First(b => b.buildingModule.buildingType == BuildingTypesEnum.LivingQuarters).buildingModule.tutorialId = 1;
        TutorialSelectionPrefab = Prefab("TutorialSelection", go =>
        {
            var item = go.GetComponent<TutorialSelectionItem>();
            item.Set("_labelText", Obj("Label", go.transform, typeof(Text), typeof(Assets.SimpleLocalization.LocalizedText)).GetComponent<Assets.SimpleLocalization.LocalizedText>());
            item.Set("_selectedLabelText", Obj("SelectedLabel", go.transform, typeof(Text), typeof(Assets.SimpleLocalization.LocalizedText)).GetComponent<Assets.SimpleLocalization.LocalizedText>());
        }, typeof(RectTransform), typeof(TutorialSelectionItem));
    }

    // A mission reward's header, research and expedition panels, each a list item of its own.
    static void RewardPanels(MissionRewardUiItem reward)
    {
        foreach (var panel in new[] { "headerPanel", "researchOutcomeInventory", "expeditionInventory" })
            reward.Set(panel, Obj(panel, reward.transform, typeof(RectTransform), typeof(InventoryItem)).GetComponent<InventoryItem>());
    }

    /// <summary>The story's references in MainScene, then the UI lists of the panels that show events, objectives and tutorials.</summary>
    public static void WireStory(EventTriggerManager triggers, TutorialManager tutorials)
    {
        triggers.allEmergentEvents = EmergentEvents.ToList();
        triggers.narrativeObjectiveEvents = new List<EventBase> { DistressBeaconEvent };
        tutorials.tutorialsScriptableObjects = Tutorials.ToList();
    }

    public static void WireStoryUI(MenuController menu)
    {
        var prompts = menu.menuControllerCrewRelations.Items(3, "uIPromptSelections", "eventSelectionPrompts", "eventSelectionPromptColors");
        foreach (var colors in prompts.eventSelectionPromptColors) colors.Set("mutedColorGraphics", new List<Graphic>()).Set("fullColorGraphics", new List<Graphic>());
        var objectives = menu.menuControllerObjective.Items(4, "sideObjectivesUI");
        foreach (var ui in objectives.sideObjectivesUI) { ui.Items(4, "UIObjectiveTasks"); ui.gameObject.SetActive(false); }
        var tutorialPrompt = menu.menuControllerTutorialPrompt.Items(3, "tutorialStepUIObjects");
        foreach (var step in tutorialPrompt.tutorialStepUIObjects) step.Items(3, "images", "videoClipRawImages");
        tutorialPrompt.TutorialSelectionButtonPrefab = TutorialSelectionPrefab;
        // The tutorial log's own canvas (not the UI's: closing a full-screen panel hides it), off until the log opens.
        tutorialPrompt.tutorialPromptCanvas = Obj("tutorialPromptCanvas", tutorialPrompt.transform, typeof(Canvas)).GetComponent<Canvas>();
        tutorialPrompt.tutorialPromptCanvas.gameObject.SetActive(false);
        // The ending: its video on the ending canvas (off until the ending), a clip of a few seconds.
        var ending = menu.menuControllerGameEnding;
        ending.videoPlayer.transform.SetParent(ending.endingCanvas.transform, false);
        ending.videoPlayer.clip = new UnityEngine.Video.VideoClip { name = "Ending", length = 8 };
        ending.endingCanvas.SetActive(false);
    }
}
