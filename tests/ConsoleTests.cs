using Scripts.Developer.DeveloperConsole;
using Xunit;

public class ConsoleTests
{
    [Fact]
    public void ATypedConsoleLineRunsItsCommand()
    {
        Play.Start();
        Play.NewGame();
        Play.Type("key BackQuote");
        Assert.False(DeveloperConsoleBehaviour.DC.uiCanvas.activeSelf); // only in developer mode
        Play.Type("set DeveloperMode.isDevMode true");
        int queued = SceneReferenceController.SR.eventManager.currentQueuedEvents.Count + SceneReferenceController.SR.eventManager.currentActiveEvents.Count;
        Play.Type("key BackQuote");
        Assert.True(DeveloperConsoleBehaviour.DC.uiCanvas.activeSelf);
        Play.Type("type event distressbeacon", "key Return");
        Assert.Equal("event distressbeacon", DeveloperConsoleBehaviour.DC.previousCommands[^1]);
        Assert.Equal(queued + 1, SceneReferenceController.SR.eventManager.currentQueuedEvents.Count + SceneReferenceController.SR.eventManager.currentActiveEvents.Count);
        Play.Type("type nosuchcommand", "key Return");
        Assert.Equal("nosuchcommand (failed)", DeveloperConsoleBehaviour.DC.previousCommands[^1]);
    }
}
