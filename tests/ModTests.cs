using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu's scenarios and tutorial game, mods and the mod editor, as a user types them.
public class ModTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    /// <summary>
    /// The same boot as MenuTests.Menu: a fresh folder, or the given one booted again.
    /// </summary>
    static string Menu(string folder = null) => MenuTests.Menu(folder);

    [Fact]
    public void ScenarioChosenInTheListOrByCyclingPastBothEndsStartsTheGameWithItsCrewAndResources()
    {
        Menu();
        var manager = Object.FindObjectOfType<ScenarioManager>();
        Play.Type("call ScenarioManager.InitialiseNewGamePanel"); // what the main menu's new-game button opens
        // A click on the third listed scenario selects it and names it.
        var item = Object.FindObjectOfType<DefaultScenariosInventory>().defaultInventoryBase.GetInventoryItem(2);
        // The third listed built-in scenario is Scarcity.
        item.inventoryItemSelectionButton.onClick.Invoke();
        Assert.Equal("Scarcity", manager.selectedScenarioSettings.scenarioName);
        Assert.Equal("Scarcity", manager.selectedScenarioNameText.text);
        // Back past the first: the custom-scenario slot, then the last built-in one; forward past the slot: the first.
        Play.Type("call ScenarioManager.CycleThroughScenarios -1");
        Assert.True(Play.Print<bool>("ScenarioManager.customScenarioPanel.activeSelf"));
        Assert.False(Play.Print<bool>("ScenarioManager.newGamePanel.activeSelf"));
        Play.Type("call ScenarioManager.CycleThroughScenarios -1");
        Assert.Equal("Abundance", Play.Print<string>("ScenarioManager.selectedScenarioSettings.scenarioName"));
        // Forward two from Abundance: the custom slot, then Standard, the first built-in.
        Play.Type("call ScenarioManager.CycleThroughScenarios 1", "call ScenarioManager.CycleThroughScenarios 1");
        Assert.Equal("Standard", Play.Print<string>("ScenarioManager.selectedScenarioSettings.scenarioName"));
        Play.Type("call ScenarioManager.CycleThroughScenarios -1", "call ScenarioManager.CycleThroughScenarios -1");
        // This time the name shown is checked, not the settings.
        Assert.Equal("Abundance", Play.Print<string>("ScenarioManager.selectedScenarioNameTMP.text"));

        // This start call also starts a built-in scenario; the counts below are Abundance's.
        Play.Type("call ScenarioManager.OnClickStartGameWithCustomScenario", "wait 10", "key Space", "wait 1");
        Assert.True(SR.gameController.isGameLoopReady);
        Assert.Equal("Abundance", Game.current.scenarioSettings.scenarioName);
        Assert.Equal(20, SR.crewManager.allCrew.Count);
        Assert.Equal(2, SR.crewManager.allCrew.Count(c => c.crewSpecialistType == CrewSpecialistType.Engineer));
        // Precision 0 compares whole units.
        Assert.Equal(90, SR.resourceController.allResources[(int)ResourceType.Steel], 0);
        Assert.Equal(20, SR.resourceController.allResources[(int)ResourceType.Copper], 0);
    }

    [Fact]
    public void ClickingAnotherScenarioWithUnsavedEditsAsksBeforeSwitching()
    {
        Menu();
        var manager = Object.FindObjectOfType<ScenarioManager>();
        Play.Type("call ScenarioManager.ScenarioEditorToggle false");
        // One edited field is enough for the switch to ask first.
        Play.Type(MenuTests.TypeInto("steelInputField", "10"));
        Object.FindObjectOfType<DefaultScenariosInventory>().defaultInventoryBase.GetInventoryItem(2).inventoryItemSelectionButton.onClick.Invoke();
        Assert.True(Object.FindObjectOfType<GlobalConfirmationPanel>().gameObject.activeSelf);
        // Until confirmed, the selection stays on Standard.
        Assert.Equal("Standard", manager.selectedScenarioSettings.scenarioName);
        Play.Type("key Return");
        // Return confirms; the edit is dropped with the switch, so nothing is left unsaved.
        Assert.Equal("Scarcity", manager.selectedScenarioSettings.scenarioName);
        Assert.Equal("Scarcity", manager.selectedScenarioNameText.text);
        Assert.False(manager.hasScenarioBeenChanged);
    }

    [Fact]
    public void TutorialToggleStartsAGameWithTheIntroductionObjectives()
    {
        Menu();
        // Setting the tutorial toggle on starts the game itself; no start call follows it.
        Play.Type("call ScenarioManager.InitialiseNewGamePanel", "set PersistantController.tutorialSelection.isOn true", "wait 10", "key Space", "wait 1");
        Assert.True(SR.gameController.isGameLoopReady);
        Assert.Equal("Introduction", Game.current.scenarioSettings.scenarioName);
        Assert.True(Game.current.scenarioSettings.isIntroductionObjectivesActive);
        Assert.True(Game.current.scenarioSettings.hasBeenActivated);
        Assert.IsType<TutorialWASDMovementStep>(SR.advisorController.currentStateInterface); // the advisor's first step
    }

    // The mod editor writes a building mod; with a Lua script beside it and a second, disabled mod, the next boot lists
    // both; the enabled one's script and building values are in the next game, the disabled one's are not.
    [Fact]
    public void ModMadeInTheEditorIsListedEnabledAndAppliedAndADisabledModChangesNothing()
    {
        var folder = Menu();
        var model = Path.Combine(folder, "Hut.fbx");
        // The file need not be a real model: only its bytes are checked, once copied into the mod
        // under Resources as Hut_Exterior.fbx.
        File.WriteAllText(model, "model");
        Play.Type("call PersistantController.OpenModEditorScene", "wait 2");
        var viewer = Object.FindObjectOfType<ObjectModViewer>();
        Assert.True(viewer.mainCamera.gameObject.activeSelf);
        // The base building: the cooling station; its values are listed, one row each, its area of effect's after its own.
        int quarters = GameData.Prefabs.buildings.FindIndex(b => b.buildingModule.buildingType == BuildingTypesEnum.CoolingBuilding);
        // The dropdown value is the building's index in GameData.Prefabs.buildings; the saved
        // prefabID is compared with the same number.
        Play.Type($"set Dropdown[buildingTypeDropdown].value {quarters}");
        Assert.Equal("requiredPower:", Play.Print<System.Collections.Generic.List<UnityEngine.UI.Text>>("ModSceneInventoryItem[7].textItems")[0].text);
        Assert.Equal("radius:", Play.Print<System.Collections.Generic.List<UnityEngine.UI.Text>>("ModSceneInventoryItem[12].textItems")[0].text);
        // Row 6's toggle, row 7's 12.5 and row 12's 90 return as requiresPower, RequiredPower and
        // the area of effect's radius on the building spawned below. Row 7 is written through its
        // text, row 12 typed after a Select.
        Play.Type("set ModSceneInventoryItem[6].boolToggle.isOn true", "set ModSceneInventoryItem[7].floatInputField.text 12.5",
            "call ModSceneInventoryItem[12].floatInputField.Select", "type 90");
        // The exterior model, through the file picker: a path to no file loads nothing, the model file loads.
        Play.Type("call ModelLoader.LoadModel 0", $"type {model}.missing", "key Return");
        // Unity's == counts a destroyed object as null, which Assert.Null, comparing references,
        // would not.
        Assert.True(viewer.loadedModExteriorObj == null);
        Play.Type("call ModelLoader.LoadModel 0", $"type {model}", "key Return");
        Assert.Equal("Hut", viewer.loadedModExteriorObj.name);
        Play.Type("call ModEditorMenuController.ToggleBuildingFootprintMode true");
        Assert.True(viewer.topDownCamera.gameObject.activeSelf);
        Assert.False(viewer.mainCamera.gameObject.activeSelf);
        // These fields are legacy InputFields, focused with ActivateInputField rather than TMP's
        // Select.
        Play.Type("call InputField[modNameInputField].ActivateInputField", "type Reef", "call InputField[buildingNameInputField].ActivateInputField", "type Hut",
            "call TextAssetGenerator.SaveAsset");
        var mod = Path.Combine(folder, "mods", "Reef");
        Assert.True(File.Exists(Path.Combine(mod, "BuildingData.json")));
        Assert.Equal("model", File.ReadAllText(Path.Combine(mod, "Resources", "Hut_Exterior.fbx")));

        // reefMeals starts as nil, so (reefMeals or 0) makes the first call set it to 1; any value
        // above 0 shows the hook ran.
        File.WriteAllText(Path.Combine(mod, "Scripts", "crew.lua"),
            "possibleCrewFirstNames = { \"Nemo\", \"Coral\" }\npossibleCrewLastNames = { \"Abyss\" }\nfunction PopulationConsumeFoodStart() reefMeals = (reefMeals or 0) + 1 end\n");
        var other = Directory.CreateDirectory(Path.Combine(folder, "mods", "Kelp", "Scripts")).FullName;
        // kelpLoaded is set only if this script runs, so a null value later shows the disabled
        // mod's script never ran.
        File.WriteAllText(Path.Combine(other, "crew.lua"), "possibleCrewFirstNames = { \"Kelpie\" }\nkelpLoaded = true\n");

        // A second boot in the same folder finds both mod folders.
        Menu(folder);
        var loader = Object.FindObjectOfType<ModLoader>();
        Assert.Equal(2, loader.modToggles.Count);
        Assert.Single(loader.buildingMods); // a folder without BuildingData.json is a script-only mod
        var reef = loader.allMods.Single(m => m.modName.EndsWith("Reef"));
        Assert.Equal(("Hut_Exterior.fbx", quarters.ToString()), (((BuildingMod)reef).modMeshName, ((BuildingMod)reef).prefabID)); // saved with the base building's modID
        int index = loader.allMods.IndexOf(reef);
        // Reef's toggle set on enables it; Kelp's set on and off again leaves it disabled.
        Play.Type($"set ModToggle[{index}].toggle.isOn true", $"set ModToggle[{1 - index}].toggle.isOn true", $"set ModToggle[{1 - index}].toggle.isOn false");
        Assert.True(reef.active);
        Assert.False(loader.allMods[1 - index].active);

        Play.Type("call PersistantController.NewGame", "wait 10", "key Space", "key 3", "wait 3");
        // Every name comes from the enabled mod's list; Kelpie, from the disabled one, never
        // appears.
        Assert.All(SR.crewManager.allCrew, c => Assert.Contains(c.crewFirstName, new[] { "Nemo", "Coral" }));
        Assert.True(System.Convert.ToInt32(LuaController.lua.state["reefMeals"]) > 0);
        Assert.Null(LuaController.lua.state["kelpLoaded"]);
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Copper} 4", "call ObjectPlacement.SpawnGameObject CoolingBuilding"); // the copper it costs
        // objectPlacement.buildingModule is the building just spawned.
        var hut = SR.objectPlacement.buildingModule;
        Assert.Equal(BuildingTypesEnum.CoolingBuilding, hut.buildingType);
        Assert.Equal(90, hut.GetComponent<AreaOfEffectModule>().radius);
        Assert.True(hut.requiresPower);
        Assert.Equal(12.5f, hut.RequiredPower);
        Assert.StartsWith("Hut_Exterior", hut.childBuildingPrefab.exteriorMeshes.Single().transform.parent.name); // the mod's model in place of the building's own
        // A building no mod touches keeps its own values.
        Play.Type("call ObjectPlacement.SpawnGameObject FoodStockpile");
        Assert.False(SR.objectPlacement.buildingModule.requiresPower);
    }
}
