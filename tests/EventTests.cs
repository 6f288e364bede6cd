/*
 * Plays event flows from start to finish in a running game. Each test starts the game through
 * Play, drives it with command strings given to Play.Type, and then asserts on scene state read
 * through the SceneReferenceController singleton. Queued looks up an event by its ID, and ClickTag
 * opens that event by clicking the tag that carries its unique ID. The tests cover an emergent
 * event's decisions, an objective strand from pinning to the win screen, the advisor tutorial, and
 * the paths for losing and ending the game. Later asserts read state that earlier commands and
 * waits set, so the order of steps matters.
 */
using System;
using System.IO;
using System.Linq;
using Achievements;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

public class EventTests
{
    /// <summary>
    /// Evaluated on each access, so it always returns the reference controller that is current at
    /// that moment.
    /// </summary>
    static SceneReferenceController SR => SceneReferenceController.SR;
    readonly ITestOutputHelper output;
    public EventTests(ITestOutputHelper output) => this.output = output;

    /// <summary>
    /// Returns the first queued event whose eventID matches, or null when none is queued; callers
    /// pass the result to ClickTag, whose NotNull assert turns a missing event into a test failure.
    /// </summary>
    internal static EventBase Queued(string id) => SR.eventManager.currentQueuedEvents.FirstOrDefault(e => e.eventID == id);
    static EventBase Active(string id) => SR.eventManager.currentActiveEvents.FirstOrDefault(e => e.eventID == id);

    /// <summary>What a click on an event's tag over its building does: the tag, picked by its index among the live tags.</summary>
    internal static void ClickTag(EventBase e)
    {
        Assert.NotNull(e);
        // The second argument includes inactive tags. The index found below is handed to the call
        // command, so this search and that command must see the tags in the same order.
        var tags = Object.FindObjectsOfType(typeof(ObjectTag), true);
        // A tag can list several event UIDs; the first tag whose list contains this event's
        // uniqueID is used, and -1 means no tag shows the event.
        int i = Array.FindIndex(tags, t => ((ObjectTag)t).associatedEventUID.Contains(e.uniqueID));
        Assert.True(i >= 0, "no tag shows " + e.eventID);
        // The half-second wait lets the opened prompt appear before callers read it.
        Play.Type($"call ObjectTag[{i}].OnClickCrewTag", "wait 0.5");
    }

    [Fact]
    public void AnEmergentEventsDecisionsApplyTheirOutcomesAndRefuseAnOptionTheColonyCannotPay()
    {
        Play.Start();
        Play.NewGame();
        Play.Type("set EventManager.emergentEventCoolDownTime 239", "wait 1.5"); // an emergent event comes every four minutes of play
        // The wait above must be long enough for the pod to be queued; otherwise this returns null
        // and ClickTag fails.
        var pod = Queued("SupplyPod");
        ClickTag(pod);
        var prompt = SR.menuController.menuControllerCrewRelations;
        Assert.True(prompt.promptTextCanvas.activeSelf);
        Assert.Equal("A drifting supply pod", prompt.promptHeaderText.text);
        Assert.Contains("<style=KeyPhrase>hub</style>", prompt.promptDescriptionTMP.text);
        Assert.Equal("SALVAGE IT", prompt.uIPromptSelections[0].selectionText.text);
        Assert.True(prompt.uIPromptSelections[0].selectionButton.interactable);
        // This option is read by object name through Play.Print rather than through the prompt's
        // list, and its button must not accept clicks.
        Assert.False(Play.Print<bool>("UIPromptSelection[uIPromptSelections1].selectionButton.interactable")); // 5000 concrete: refused
        Assert.True(prompt.uIPromptSelections[2].selectionButton.interactable);

        // Its hover lists in English what the choice changes, each by its amount (research data and the beacon are none of those).
        Play.Type("call MenuControllerCrewRelations.OnHoverEnterDecision 2");
        // Only active effect lines are compared, so unused lines in the list are left out; the
        // order counts, concrete before crew.
        Assert.Equal(new[] { "+25 concrete", "+1 crew" }, prompt.decisionEffectStrings.Where(t => t.gameObject.activeSelf).Select(t => t.text));

        // Tow it home: concrete, research data and a crew member, the reward shows, and the pod's beacon follows as an audio message.
        int crew = SR.crewManager.allCrew.Count;
        // Values are taken before the click so the asserts below check changes: with 1000 concrete
        // beforehand, the expected value is 1025.
        float concrete = SR.resourceController.allResources[(int)ResourceType.Concrete], research = SR.techTreeController.TotalResearchData;
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 2", "wait 0.5");
        Assert.False(prompt.promptTextCanvas.activeSelf);
        Assert.Equal(crew + 1, SR.crewManager.allCrew.Count);
        Assert.Equal(concrete + 25, SR.resourceController.allResources[(int)ResourceType.Concrete]);
        Assert.Equal(research + 15, SR.techTreeController.TotalResearchData);
        // The reward is found by the header text of any MissionRewardUiItem in the scene, read
        // through its headerPanel field by name.
        Assert.Contains(Object.FindObjectsOfType<MissionRewardUiItem>(), r => ((InventoryItem)r.Get("headerPanel")).textItemsTMP[0].text == "A drifting supply pod");
        // This lookup has to come after the decision, since the test expects that decision to
        // queue the beacon.
        var beacon = Queued("PodBeacon");
        ClickTag(beacon);
        Assert.Equal("The pod's beacon", SR.menuController.MenuControllerAudioMessage.messageHeader.text);
        Assert.Equal("A looped distress call from decades ago.", SR.menuController.MenuControllerAudioMessage.messageText.text);
        // Option 0 on the audio message starts it, and five seconds are allowed before its first
        // task is checked as complete.
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 5");
        Assert.True(beacon.allObjectiveTasks[0].IsTaskComplete); // played to its end
        Assert.Contains(SR.eventManager.completedEvents, e => e.eventID == "PodBeacon");
    }

    [Fact]
    public void ObjectivesArePinnedAndCancelledTheNextFollowsAndTheStrandsLastTaskWins()
    {
        Play.Start();
        Play.NewGame();
        Play.Type("set EventManager.objectiveEventCoolDownTimeThreshold 10", "key 3", "wait 8"); // objectives follow each other quicker
        // After eight seconds at speed 3, the strand's first objective must be queued.
        var quarters = Queued("BuildLivingQuarters");
        ClickTag(quarters);
        Assert.Equal("Build living quarters", SR.menuController.menuControllerCrewRelations.promptHeaderText.text);
        Assert.Equal("Acknowledge", SR.menuController.menuControllerCrewRelations.uIPromptSelections[0].selectionText.text);
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 0.5");
        // Acknowledging it files a message matched by the event's uniqueID and pins the objective
        // into the first side slot.
        Assert.Contains(SR.messageManager.recievedMessages, m => m.eventUID == quarters.uniqueID); // in the messaging panel
        // The same slot object is checked below as the objective is unpinned, pinned again and
        // cancelled.
        var side = SR.menuController.menuControllerObjective.sideObjectivesUI[0];
        Assert.True(side.gameObject.activeSelf);
        Assert.Equal("Build living quarters", side.objectiveHeaderText.text);
        Assert.Equal("Build living quarters", side.UIObjectiveTasks[0].stepText.text);

        // The pinned objective opens its message; unpinned it leaves the HUD; the message's pin button brings it back.
        Play.Type("call UIObjective[sideObjectivesUI0].OnClickObjective", "wait 0.5");
        Assert.True(SR.menuController.menuControllerMessagingSystem.messagingSystemCanvasGameObject.activeSelf);
        Play.Type("call UIObjective[sideObjectivesUI0].OnClickPin", "wait 0.5");
        Assert.False(side.gameObject.activeSelf);
        Assert.False(quarters.pinnedToHUD);
        // PinMessage acts on the message that the objective click above opened, so that click must
        // come first; closing the full-screen panels returns to the HUD.
        Play.Type("call MenuControllerMessagingSystem.PinMessage", "call MenuControllerFullscreenMenus.CloseFullScreenPanels", "wait 0.5");
        Assert.True(quarters.pinnedToHUD);
        Assert.True(side.gameObject.activeSelf);

        // Cancelled, it ends unrewarded and the next objective follows.
        float research = SR.techTreeController.TotalResearchData;
        Play.Type("call UIObjective[sideObjectivesUI0].OnClickCancel", "wait 0.5");
        // A cancelled objective also ends up in completedEvents; the unchanged research total is
        // what tells it apart from a rewarded finish.
        Assert.Contains(quarters, SR.eventManager.completedEvents);
        Assert.False(side.gameObject.activeSelf);
        Assert.Equal(research, SR.techTreeController.TotalResearchData);
        Play.Type("key 3", "wait 8");
        var housing = Queued("HouseCrew");
        ClickTag(housing);
        // HouseCrew is acknowledged and cancelled at once, which lets the strand's last objective
        // queue during the next fast wait.
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "call UIObjective[sideObjectivesUI0].OnClickCancel", "key 3", "wait 8");

        // The strand's last step wins the game; the end screen continues the game.
        ClickTag(Queued("ColonyEstablished"));
        Play.Type("wait 0.5");
        var objective = SR.menuController.menuControllerObjective;
        Assert.True(SR.objectiveController.isCompletedObjective);
        Assert.True(objective.winScreenBackgroundPanel.activeSelf);
        Assert.Equal("Colony established", objective.objectiveHeaderText.text);
        // Option 0 clears the final prompt, then Continue leaves the end screen, and time must run
        // at normal speed again.
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "call MenuControllerObjective.OnClickContinue", "wait 0.5");
        Assert.False(SR.objectiveController.isEndScreen);
        Assert.False(objective.objectiveCanvas.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Load Game on the end screen shows the shared start menu; Return to Main Menu then gets
        // five seconds to load the menu scene.
        Play.Type("call MenuControllerObjective.OnClickLoadGame", "wait 0.5");
        Assert.True(SR.menuControllerGameStart.sharedMenu.activeSelf);
        Play.Type("call MenuControllerObjective.OnClickReturnToMainMenu", "wait 5");
        Assert.NotNull(Object.FindObjectOfType<MainMenuSceneController>());
    }

    [Fact]
    public void TheAdvisorStepsThroughTheIntroductionASectionCanBeSkippedAndTutorialsOpen()
    {
        Play.Start();
        // The tutorial toggle is set before the ten-second load, so the new game starts with the
        // advisor; Space is pressed once the load is done.
        Play.Type("wait 3", "call ScenarioManager.InitialiseNewGamePanel", "set PersistantController.tutorialSelection.isOn true", "wait 10", "key Space", "wait 2");
        var advisor = SR.advisorController;
        var panel = SR.menuController.menuControllerAdvisor;
        Assert.Equal(TutorialSectionEnum.BaseGameplayIntroduction, advisor.currentTutorialSection.section);
        Assert.IsType<TutorialWASDMovementStep>(advisor.currentStateInterface);
        Assert.True(panel.adviserPanel.activeSelf);
        // The description is a legacy UI Text, read by field name through Get.
        Assert.Equal("Welcome to the colony. Move the camera.", ((UnityEngine.UI.Text)panel.Get("stepDescriptionText")).text);
        // Holding W for a second completes the movement step's objective, which reveals the button
        // to continue.
        Play.Type("hold W 1", "wait 1");
        Assert.True(advisor.objective1Complete);
        Assert.True(panel.moveOntoNextStepButton.gameObject.activeSelf);
        Play.Type("call MenuControllerAdvisor.ContinueToNextStep", "wait 1");
        Assert.IsType<TutorialRotateCameraStep>(advisor.currentStateInterface);

        // Skipping a section moves on to the next one; the advisor keeps going.
        Play.Type("call MenuControllerAdvisor.ToggleSectionSkipPrompt true", "call MenuControllerAdvisor.ConfirmSkipAdvisorSection", "wait 1");
        Assert.True(advisor.tutorialSectionCompletion[TutorialSectionEnum.BaseGameplayIntroduction]);
        Assert.Equal(TutorialSectionEnum.ExplorationAndResourceGathering, advisor.currentTutorialSection.section);
        Assert.IsType<TutorialPlaceAndActivateSonarTower>(advisor.currentStateInterface);
        Play.Type("call MenuControllerAdvisor.ToggleSectionSkipPrompt true", "call MenuControllerAdvisor.ConfirmSkipAdvisorSection", "wait 1");
        Assert.Equal(TutorialSectionEnum.TechTree, advisor.currentTutorialSection.section);

        // The tutorial log opens on the first tutorial; a tutorial's prompt opens once; the log's list changes tutorial.
        var prompt = SR.menuController.menuControllerTutorialPrompt;
        // The log opens on the first tutorial in its list.
        Play.Type("call MenuControllerTutorialPrompt.OpenTutorialLogScreen", "wait 0.5");
        Assert.True(prompt.tutorialPromptCanvas.gameObject.activeSelf);
        Assert.Equal("Tutorial: The basics", prompt.tutorialHeaderText.text);
        // Tutorial 1 shows its pop-up and fills the step list; because its third step object is
        // active, it has at least three steps.
        Play.Type("call MenuControllerTutorialPrompt.OnClickActivateTutorial 1", "wait 0.5");
        Assert.Equal("New Tutorial Available: Living quarters", prompt.tutorialPopUpText.text);
        Assert.Equal("Place living quarters near the hub.", prompt.tutorialStepUIObjects[0].descriptionText.text);
        Assert.True(prompt.tutorialStepUIObjects[2].gameObject.activeSelf);
        // The selection item is reached by object name to switch back to the basics tutorial,
        // which hides the third step.
        Play.Type("call TutorialSelectionItem[TutorialSelection (TutorialBasics) (0)].OnClickChangeTutorial", "wait 0.5");
        Assert.Equal("Tutorial: The basics", prompt.tutorialHeaderText.text);
        Assert.False(prompt.tutorialStepUIObjects[2].gameObject.activeSelf); // two steps
        Play.Type("wait 8", "call MenuControllerTutorialPrompt.OnClickActivateTutorial 1", "wait 0.5"); // shown once only
        // The second activation sets no current tutorial.
        Assert.Null(SR.tutorialManager.currentTutorial);
    }

    [Fact]
    public void LosingEveryCrewMemberEndsTheGameAndTheEndingReturnsToTheMenu()
    {
        // Start returns the save folder, which is used below to find the finished-game file.
        var folder = Play.Start();
        Play.NewGame();
        var objective = SR.menuController.menuControllerObjective;
        // Two seconds after every crew member dies, the loss flag and the lose screen must both be
        // set.
        Play.Type("call CrewDeathManager.KillAllCrew", "wait 2");
        Assert.Empty(SR.crewManager.allCrew);
        Assert.True(SR.objectiveController.isFailedObjctive);
        Assert.True(objective.loseScreenbackgroundPanel.activeSelf);
        Assert.Equal("The colony is lost", objective.objectiveHeaderText.text);
        Play.Type("call MenuControllerObjective.OnClickContinue", "wait 1"); // the game is over: on to loading a save
        Assert.False(objective.loseScreenbackgroundPanel.activeSelf);
        Assert.True(SR.menuControllerGameStart.gamePaused);
        // A new game from the lose screen clears the game-over flag and brings a new crew.
        Play.Type("call MenuControllerObjective.OnClickNewGame", "wait 10", "key Space", "wait 1");
        Assert.False(Game.current.gameOver);
        Assert.NotEmpty(SR.crewManager.allCrew);

        // The ending: the finished-game file, the video, then the main menu shows the finished colony.
        Play.Type("call CutsceneController.TriggerEnding", "wait 4");
        Assert.True(File.Exists(Path.Combine(folder, "AutoSave", "GameFinished.gg")));
        Assert.Contains(Achievement.Id27_CompleteTheGame, AchievementManager.UnlockedAchievements);
        Play.Type("wait 10");
        Assert.True(SR.menuController.menuControllerGameEnding.endingCanvas.activeSelf);
        Play.Type("wait 10");
        var menu = Object.FindObjectOfType<MainMenuSceneController>();
        Assert.NotNull(menu);
        // The main menu chooses its background from the finished game: the finished background
        // shows and the normal one is hidden.
        Assert.True(((GameObject)menu.Get("finishedBackground")).activeSelf);
        Assert.False(((GameObject)menu.Get("normalBackground")).activeSelf);
    }
}
