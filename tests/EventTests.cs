using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EventTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;
    readonly ITestOutputHelper output;
    public EventTests(ITestOutputHelper output) => this.output = output;

    static ObjectTag TagOf(EventBase e) => Object.FindObjectsOfType<ObjectTag>(true).FirstOrDefault(t => t.associatedEventUID.Contains(e.uniqueID));

    [Fact]
    public void AnEmergentEventsDecisionAppliesItsOutcomesAndRefusesAnOptionItCannotPay()
    {
        Play.Start();
        Play.NewGame();
        output.WriteLine("crew " + SR.crewManager.allCrew.Count);
        Play.Type("key 3", "call EventTriggerManager.EmergentEventCheck", "wait 1");
        var pod = SR.eventManager.currentQueuedEvents.FirstOrDefault(e => e.eventID == "SupplyPod");
        Assert.NotNull(pod);
        var tag = TagOf(pod);
        Assert.NotNull(tag);
        output.WriteLine("tag " + tag.name);
        tag.OnClickCrewTag();
        Play.Type("wait 0.5");
        var prompts = SR.menuController.menuControllerCrewRelations;
        Assert.True(prompts.promptTextCanvas.activeSelf);
        output.WriteLine(prompts.promptHeaderText.text + " | " + prompts.promptDescriptionTMP.text);
        Assert.True(prompts.uIPromptSelections[0].selectionButton.interactable);
        Assert.False(prompts.uIPromptSelections[1].selectionButton.interactable);
        int crew = SR.crewManager.allCrew.Count;
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 2", "wait 1");
        output.WriteLine("crew after " + SR.crewManager.allCrew.Count);
        Assert.Equal(crew + 1, SR.crewManager.allCrew.Count);
        var beacon = SR.eventManager.currentQueuedEvents.FirstOrDefault(e => e.eventID == "PodBeacon");
        Assert.NotNull(beacon);
    }
}
