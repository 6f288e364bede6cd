/*
 * Starts from the main menu and checks that a new game reaches MainScene with its loop ready. It
 * also checks the scenario's crew and starting steel, and that every scene reference is set.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameReachesTheGameLoopWithTheScenariosCrewAndResources()
    {
        Play.Start();
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Play.NewGame();
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(Play.Print<bool>("GameController.isGameLoopReady"));
        var scenario = Game.current.scenarioSettings;
        Assert.True(scenario.hasBeenActivated);
        Assert.Equal(scenario.CalculateTotalStartingCrew(), Play.Print<int>("CrewManager.allCrew.Count"));
        Assert.Equal(scenario.startResourceAmount_steel, SceneReferenceController.SR.resourceController.allResources[15]);
        // Each public instance field of the controller counts as unset when its value is not a
        // live UnityEngine.Object: null, destroyed, or of another type.
        var unset = typeof(SceneReferenceController).GetFields().Where(f => !f.IsStatic && !(f.GetValue(SceneReferenceController.SR) as UnityEngine.Object))
            .Select(f => f.Name);
        Assert.Empty(unset);
    }
}
