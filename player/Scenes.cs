using System;
using System.IO;
using System.Linq;
using Scripts.Developer.DeveloperConsole;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using static Kit;

// The game's scenes as the Unity player would load them: one builder per scene in the build settings, each making the
// scene's objects from the project's classes and the references its scene file holds, plus the persistent controller prefab.
public static partial class Scenes
{
    public const int MainMenu = 0, Loading = 1, Main = 2, UI = 3, ModEditor = 4;
    public static GameObject PersistentControllerPrefab { get; private set; }

    /// <summary>Starts the game as the player does: data and prefabs, the build settings, then scene 0 and one frame.</summary>
    public static void Boot()
    {
        var data = Path.Combine(AppContext.BaseDirectory, "Data");
        Engine.ResourcesFolder ??= Path.Combine(data, "Resources");
        Engine.StreamingAssetsPath = Path.Combine(data, "StreamingAssets");
        GameData.Build();
        PersistentControllerPrefab = Engine.Asset(BuildPersistentController);
        Engine.RegisterScene(MainMenu, "MainMenuScene", BuildMainMenu);
        Engine.RegisterScene(Loading, "LoadingScene", BuildLoading);
        Engine.RegisterScene(Main, "MainScene", BuildMainScene);
        Engine.RegisterScene(UI, "UIScene", BuildUIScene);
        Engine.RegisterScene(ModEditor, "ModEditorScene", BuildModEditor);
        SceneManager.LoadScene(MainMenu);
        Engine.Frame();
    }

    // The prefab every scene finds or instantiates (tag MainController): the persistent controller and all it serialises.
    static GameObject BuildPersistentController()
    {
        var root = Obj("PersistantController");
        root.tag = "MainController";
        // Awake order is component order: the save list is read by PersistantController.Awake.
        root.Add<DeveloperMode>(); root.Add<VersionController>(); root.Add<LuaController>();
        root.Add<SaveGameController>(); root.Add<TimeController>(); root.Add<SceneController>();
        root.Add<ModLoader>(); root.Add<PersistentInputSystem>(); root.Add<RebindController>();
        root.Add<DeveloperConsoleBehaviour>(); root.Add<UserReportingScript>();
        var audio = Obj("Audio", root.transform, typeof(PersistentAudioController)).GetComponent<PersistentAudioController>();
        Obj("EventSystem", root.transform, typeof(EventSystem), typeof(InputSystemUIInputModule), typeof(EventSystemPersistentController));
        var menu = Obj("SharedMenu", root.transform, typeof(MenuControllerGameStart)).GetComponent<MenuControllerGameStart>();
        menu.menuButtons = menu.Children("MenuButton", 6);
        menu.secondLevelMenuObjects = menu.Children("SecondaryMenu", 5).ToList();
        menu.tertiaryMenuButtons = menu.Children("TertiaryButton", 4);
        var settings = Obj("Settings", root.transform, typeof(SettingsManager), typeof(SettingsSaveController));
        Obj("GlobalConfirmationPanel", root.transform, typeof(GlobalConfirmationPanel));
        Obj("ToolTipManager", root.transform, typeof(ToolTipManager));
        var scenarios = Obj("Scenarios", root.transform, typeof(ScenarioManager)).GetComponent<ScenarioManager>();
        var defaults = Obj("DefaultScenarios", scenarios.transform, typeof(DefaultScenariosInventory), typeof(InventoryBase));
        var customs = Obj("CustomScenarios", scenarios.transform, typeof(CustomScenarioInventory), typeof(InventoryBase));
        foreach (var inv in new[] { defaults, customs }) inv.GetComponent<InventoryBase>().specificInventoryObject = GameData.InventoryItemPrefab;
        defaults.GetComponent<DefaultScenariosInventory>().defaultInventoryBase = customs.GetComponent<CustomScenarioInventory>().defaultInventoryBase = defaults.GetComponent<InventoryBase>();
        defaults.GetComponent<DefaultScenariosInventory>().customInventoryBase = customs.GetComponent<CustomScenarioInventory>().customInventoryBase = customs.GetComponent<InventoryBase>();
        scenarios.defaultScenarioSettings = GameData.DefaultScenario;
        scenarios.defaultIntroductionObjectivesScenarioSettings = GameData.TutorialScenario;
        scenarios.devCreatedScenarios = GameData.Scenarios.ToList();
        scenarios.scenarioButtonPrefab = GameData.ScenarioButtonPrefab;
        root.Add<PersistantController>();
        var save = root.GetComponent<SaveGameController>();
        save.isAutoSave = true; save.numberOfAutoSavesAllowed = 3; save.latestSaveVersion = GameData.SaveVersion;
        Wire(new[] { root }, GameData.All);
        return root;
    }

    // Scene 0: the main menu, its camera and background, and the global volume whose overrides the menus and settings read.
    static void BuildMainMenu()
    {
        var volume = GlobalVolume();
        var cam = Obj("Main Camera", null, typeof(Camera), typeof(HDAdditionalCameraData));
        cam.tag = "MainCamera";
        var cameras = Obj("SceneCameras", null, typeof(SceneCameras)).GetComponent<SceneCameras>();
        cameras.allCameras = new[] { cam.GetComponent<HDAdditionalCameraData>() };
        var menu = Obj("MainMenuSceneController", null, typeof(MainMenuSceneController)).GetComponent<MainMenuSceneController>();
        menu.persistantControllerObj = PersistentControllerPrefab;
        menu.Set("cameraTransform", cam.transform);
        Wire(new[] { volume, cam, cameras.gameObject, menu.gameObject }, GameData.All);
    }

    // Scene 1: the loading screen.
    static void BuildLoading()
    {
        var loader = Obj("SceneLoader", null, typeof(SceneLoader));
        Wire(new[] { loader }, GameData.All);
    }

    internal static GameObject GlobalVolume()
    {
        var go = Obj("Global Volume", null, typeof(Volume));
        var profile = ScriptableObject.CreateInstance<VolumeProfile>();
        profile.name = "GlobalVolumeProfile";
        profile.Add<Fog>(); profile.Add<Bloom>(); profile.Add<DepthOfField>(); profile.Add<AmbientOcclusion>(); profile.Add<MotionBlur>();
        profile.Add<IE.RichFX.Scanlines>();
        go.GetComponent<Volume>().sharedProfile = profile;
        return go;
    }
}
