/*
 * These tests drive the main menu by typing command lines through Play, then read fields back or
 * check files in the PlayerData folder. Menu either boots into a new folder or reboots into the
 * one it is given, so a test can write files on one boot and check that the next boot reads them.
 * The tests cover the scenario editor (a refused name, save, delete, start), settings that
 * persist, switching language, and confirming exit.
 */
using System.IO;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;
using Xunit;

// The main menu's jobs through what its buttons call: scenarios, settings, language, exit.
public class MenuTests
{
    // Boots to the main menu (past the splash) in a fresh PlayerData folder, or again in the given one.
    internal static string Menu(string folder = null)
    {
        // A null folder gets a fresh temporary folder from Play.Start. Otherwise the engine is
        // reset and pointed at the given folder before booting, so files written on the earlier
        // boot are found.
        if (folder == null) folder = Play.Start();
        else { Engine.Reset(); Engine.PersistentDataPath = folder; Scenes.Boot(); }
        Play.Type("wait 3");
        return folder;
    }

    /// <summary>What a click on an input field and typing do: the field gets the focus and the text.</summary>
    internal static string[] TypeInto(string field, string text) => new[] { $"call TMP_InputField[{field}].Select", $"type {text}" };

    [Fact]
    public void ScenarioIsChosenEditedSavedDeletedThroughTheConfirmationAndStartsTheGameTypedIntoIt()
    {
        var folder = Menu();
        // One step forward from the scenario selected at boot lands on Introduction.
        Play.Type("call ScenarioManager.CycleThroughScenarios 1");
        Assert.Equal("Introduction", Play.Print<string>("ScenarioManager.selectedScenarioSettings.scenarioName"));
        var panel = Object.FindObjectOfType<GlobalConfirmationPanel>();
        // A name the code refuses opens the invalid-name panel and saves nothing.
        Play.Type("call ScenarioManager.ScenarioEditorToggle false");
        Play.Type(TypeInto("scenarioNameInputField", "Reef!"));
        Play.Type("call ScenarioManager.OnClickSaveCustomScenario");
        Assert.True(panel.gameObject.activeSelf);
        // Directory.GetFiles throws if Scenarios is missing, so this also proves the boot created
        // that folder.
        Assert.Empty(Directory.GetFiles(Path.Combine(folder, "Scenarios")));
        // Return closes the invalid-name panel before the name is typed again.
        Play.Type("key Return");
        Play.Type(TypeInto("scenarioNameInputField", "Reef"));
        Play.Type(TypeInto("steelInputField", "420"));
        // Editing a field marks the scenario as changed, and a successful save clears the mark, as
        // checked below.
        Assert.True(Play.Print<bool>("ScenarioManager.hasScenarioBeenChanged"));
        Play.Type("call ScenarioManager.OnClickSaveCustomScenario");
        var path = Path.Combine(folder, "Scenarios", "Reef.gd");
        Assert.True(File.Exists(path));
        var manager = Object.FindObjectOfType<ScenarioManager>();
        var saved = manager.LoadScenarioFromPath(path);
        Assert.Equal(("Reef", 100, true), (saved.scenarioName, saved.startResourceAmount_steel, saved.isCustom)); // clamped to 100
        Assert.Equal("Reef", manager.selectedScenarioSettings.scenarioName);
        Assert.False(manager.hasScenarioBeenChanged);

        // The saved scenario's list item: its delete button asks, the confirmation (Return) deletes.
        var item = Object.FindObjectOfType<CustomScenarioInventory>().customInventoryBase.GetInventoryItem(0);
        item.buttons[0].onClick.Invoke();
        Assert.True(panel.gameObject.activeSelf);
        // While the panel is asking, the file still exists; it is deleted only when the user
        // confirms.
        Assert.True(File.Exists(path));
        Play.Type("key Return");
        Assert.False(File.Exists(path));
        Assert.False(panel.gameObject.activeSelf);
        // Deleting the selected custom scenario moves the selection back to Standard.
        Assert.Equal("Standard", manager.selectedScenarioSettings.scenarioName);

        // Another typed in, saved and started: the game has the crew and resources typed.
        foreach (var (field, text) in new[] { ("scenarioNameInputField", "Lagoon"), ("steelInputField", "77"), ("numberOfEngineerInputField", "5"), ("researchDataInputField", "300") }) Play.Type(TypeInto(field, text));
        Play.Type("set Slider[foodConsumptionRateSlider].value 0.5", "set Slider[powerOutputSlider].value 2.5", "set Slider[terrainVerticalitySlider].value -2", "set Toggle[timeAttackActiveToggle].isOn true");
        // The scenario is saved before it starts. Waiting 10 seconds lets the game load, and Space
        // skips the intro, as in Play.NewGame.
        Play.Type("call ScenarioManager.OnClickSaveCustomScenario", "call ScenarioManager.OnClickStartGameWithCustomScenario", "wait 10", "key Space", "wait 1");
        var sr = SceneReferenceController.SR;
        Assert.Equal("Lagoon", Game.current.scenarioSettings.scenarioName);
        Assert.Equal(5, sr.crewManager.allCrew.Count(c => c.crewSpecialistType == CrewSpecialistType.Engineer));
        // A precision of 0 compares the float resource amount with the whole number typed.
        Assert.Equal(77, sr.resourceController.allResources[(int)ResourceType.Steel], 0);
        Assert.Equal((300, 0.5f, true), (Game.current.scenarioSettings.researchData, Game.current.scenarioSettings.foodConsumptionRate, Game.current.scenarioSettings.isTimeAttackActive));
        Assert.Equal((2.5f, -2f), (Game.current.scenarioSettings.powerOutputMult, Game.current.scenarioSettings.terrainVerticality));
    }

    [Fact]
    public void ConfirmedSettingsAreSavedAndReadBackOnTheNextBoot()
    {
        var folder = Menu();
        Assert.True(Play.Print<bool>("SettingsManager.settingsConfig.edgeScrollingActive"));
        Play.Type("call MenuControllerGameStart.OpenSecondaryMenu 2", "call SettingsManager.ToggleEdgeScrolling false", "call SettingsManager.SetMasterVolume 0.25",
            "call SettingsManager.OnClickConfirmSettingsChanged");
        var file = Path.Combine(folder, "settings.gd");
        Assert.True(File.Exists(file));
        // The write time is kept so the next boot can show the file was read but not overwritten.
        var written = File.GetLastWriteTimeUtc(file);

        Menu(folder);
        Assert.Equal(written, File.GetLastWriteTimeUtc(file)); // read, not rewritten with defaults
        Assert.False(Play.Print<bool>("SettingsManager.settingsConfig.edgeScrollingActive"));
        Assert.Equal(0.25f, Play.Print<float>("SettingsManager.settingsConfig.masterVolumeFloat"));
        // The live flag is checked as well as the loaded config, so the loaded value is shown to
        // be applied, not just stored.
        Assert.False(Play.Print<bool>("SettingsManager.edgeScrollingEnabled"));
    }

    [Fact]
    public void ChoosingGermanRelocalisesTheScenarioDescription()
    {
        Menu();
        // LocalizationManager.Language is static and would carry German into later tests, so
        // finally restores English. The tests run one at a time, so there is no overlap.
        try
        {
            Play.Type("call ScenarioManager.CycleThroughScenarios 1");
            var description = Play.Print<TMPro.TextMeshProUGUI>("ScenarioManager.selectedScenarioDescriptionTMP");
            var english = description.text;
            Assert.Equal(LocalizationManager.Localize("_ScenarioIntroductionDescription"), english);
            // Cycling by 0 shows the current scenario again, which redraws its description in the
            // new language.
            Play.Type("call MenuControllerGameStart.LanguageSelected German", "call ScenarioManager.CycleThroughScenarios 0");
            Assert.Equal("German", LocalizationManager.Language);
            Assert.Equal("German", Play.Print<string>("PersistantController.selectedLanguage"));
            // description is the same text object read before the switch, so its text changed in
            // place.
            Assert.NotEqual(english, description.text);
            Assert.StartsWith("Der Berater", description.text);
        }
        finally { LocalizationManager.Language = "English"; }
    }

    [Fact]
    public void ExitAsksForConfirmationThenQuits()
    {
        Menu();
        Play.Type("call PersistantController.OnClickExitGame");
        var panel = Object.FindObjectOfType<GlobalConfirmationPanel>();
        Assert.True(panel.gameObject.activeSelf);
        // Opening the confirmation alone does not quit; only its primary button sets
        // QuitRequested.
        Assert.False(Engine.QuitRequested);
        panel.primaryConfirmationButton.onClick.Invoke();
        Assert.True(Engine.QuitRequested);
        Assert.False(panel.gameObject.activeSelf);
    }
}
