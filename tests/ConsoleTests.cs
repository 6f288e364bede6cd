using Scripts.Developer.DeveloperConsole;
using Xunit;

public class ConsoleTests
{
    [Fact]
    public void ATypedConsoleLineRunsItsCommand()
    {
        Play.Start();
        Play.NewGame();
        DeveloperMode.DM.isDevMode = true;
        int queued = SceneReferenceController.SR.eventManager.currentQueuedEvents.Count + SceneReferenceController.SR.eventManager.currentActiveEvents.Count;
        Play.Type("key BackQuote");
        Assert.True(DeveloperConsoleBehaviour.DC.uiCanvas.activeSelf);
        DeveloperConsoleBehaviour.DC.inputField.text = "event distressbeacon";
        Play.Type("key Return");
        Assert.Equal("event distressbeacon", DeveloperConsoleBehaviour.DC.previousCommands[^1]);
        Assert.Equal(queued + 1, SceneReferenceController.SR.eventManager.currentQueuedEvents.Count + SceneReferenceController.SR.eventManager.currentActiveEvents.Count);
        DeveloperConsoleBehaviour.DC.inputField.text = "nosuchcommand";
        Play.Type("key Return");
        Assert.Equal("nosuchcommand (failed)", DeveloperConsoleBehaviour.DC.previousCommands[^1]);
    }
}
