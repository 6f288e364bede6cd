using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

    // Which scene holds which of the project's components: a scene file can only reference its own objects.
    // The persistent controller's parts are what sits on it and what it references.
    static readonly Type[] PersistentRoot = { typeof(DeveloperMode), typeof(VersionController), typeof(LuaController), typeof(SaveGameController), typeof(TimeController), typeof(SceneController),
        typeof(ModLoader), typeof(PersistentInputSystem), typeof(RebindController), typeof(DeveloperConsoleBehaviour), typeof(UserReportingScript) };
    static readonly HashSet<Type> persistentTypes = PersistentRoot.Concat(typeof(PersistantController).GetFields().Select(f => f.FieldType)).Append(typeof(PersistantController))
        .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).ToHashSet();
    static readonly HashSet<Type> mainTypes = new();
    static bool HubType(Type t) => typeof(SceneReferenceController).GetFields().Any(f => f.FieldType == t);
    static bool MenuType(Type t) => t == typeof(MenuController) || t == typeof(MenuGenerator) || t == typeof(GameEnding) || typeof(MenuController).GetFields().Any(f => f.FieldType == t);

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
        foreach (var t in PersistentRoot) root.AddComponent(t);
        var anomalySpawn = ScriptableObject.CreateInstance<AnomalySpawnCommand>();
        anomalySpawn.prefab = GameData.TumorPrefab;
        var console = root.GetComponent<DeveloperConsoleBehaviour>();
        console.uiCanvas.SetActive(false); // the console's canvas starts hidden
        GameData.DeveloperConsole(console);
        console.commands = new ConsoleCommand[] { anomalySpawn, ScriptableObject.CreateInstance<DarknessAttackCommand>(),
            ScriptableObject.CreateInstance<EventCommand>(), ScriptableObject.CreateInstance<SetResourcesToNumber>(), ScriptableObject.CreateInstance<ThreatAttackCommand>() };
        Obj("Audio", root.transform, typeof(PersistentAudioController));
        Obj("EventSystem", root.transform, typeof(EventSystem), typeof(InputSystemUIInputModule), typeof(EventSystemPersistentController));
        var menu = Obj("SharedMenu", root.transform, typeof(MenuControllerGameStart)).GetComponent<MenuControllerGameStart>();
        menu.Items(6, "menuButtons").Items(5, "secondLevelMenuObjects").Items(4, "tertiaryMenuButtons"); // SetGameUI/OpenSecondaryMenu indexes
        var settings = Obj("Settings", root.transform, typeof(SettingsManager), typeof(SettingsSaveController)).GetComponent<SettingsManager>()
            .Items(3, "fullscreenSettingsMenus", "fullscreenSettingsMenuButtons").ItemsOf(5, typeof(SharedButtonBehaviour)); // the video/audio/key-binding tabs, each setting's option buttons
        // The defaults the inspector shows: the class's own initial values (its copy constructor run on itself).
        var config = (SettingsManager.SettingsConfig)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SettingsManager.SettingsConfig));
        typeof(SettingsManager.SettingsConfig).GetConstructor(new[] { typeof(SettingsManager.SettingsConfig) }).Invoke(config, new object[] { config });
        settings.defaultSettings = config;
        Obj("GlobalConfirmationPanel", root.transform, typeof(GlobalConfirmationPanel));
        Obj("ToolTipManager", root.transform, typeof(ToolTipManager)).GetComponent<ToolTipManager>().Items(9, "toolTipInfoItems"); // as many lines as the longest tooltip has (the population's)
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
        var persistant = root.AddComponent<PersistantController>();
        ((UnityEngine.UI.Toggle)persistant.Get("tutorialSelection")).onValueChanged.AddPersistentListener(persistant, nameof(PersistantController.ToggleTutorial));
        var save = root.GetComponent<SaveGameController>();
        save.isAutoSave = true; save.numberOfAutoSavesAllowed = 3; save.latestSaveVersion = GameData.SaveVersion;
        GameData.WireMods(root);
        Finish(new[] { root }, t => HubType(t) || MenuType(t));
        GameData.OneEventSystem(root);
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
        Finish(new[] { volume, cam, cameras.gameObject, menu.gameObject }, t => persistentTypes.Contains(t));
    }

    // Scene 1: the loading screen.
    static void BuildLoading()
    {
        var loader = Obj("SceneLoader", null, typeof(SceneLoader));
        Finish(new[] { loader, GlobalVolume() }, t => persistentTypes.Contains(t));
    }

    // What every scene file ends with: its parts completed, list panels given their item prefab, references wired.
    static void Finish(IList<GameObject> roots, Func<Type, bool> external)
    {
        Complete(roots, external);
        // A list item shows texts, images, buttons and objects by index.
        foreach (var item in roots.SelectMany(r => r.GetComponentsInChildren<InventoryItem>(true)))
        {
            var empty = new[] { "textItemsTMP", "textItems", "imagesItems", "buttons", "gameObjects" }.Where(n => item.Get(n) is not System.Collections.ICollection { Count: > 0 }).ToArray();
            if (empty.Length > 0) item.Items(4, empty);
        }
        foreach (var inventory in roots.SelectMany(r => r.GetComponentsInChildren<InventoryBase>(true)))
            if (inventory.specificInventoryObject == null || inventory.specificInventoryObject.GetComponent<InventoryItem>() == null) inventory.specificInventoryObject = GameData.InventoryItemPrefab;
        // A message a component sends (an alert, a report) is a message asset of its own, named after the field.
        Wire(roots, GameData.All, (t, name) => t == typeof(MessageObject) ? GameData.Message(char.ToUpperInvariant(name[0]) + name.Substring(1)) : null);
        PrefabFields(roots);
        PanelDefaults(roots);
        Sounds(roots);
    }

    // Prefab references (GameObject fields) whose instances the code reads a component from: a prefab holding that component.
    static readonly Dictionary<(Type, string), Type[]> Prefabs = new()
    {
        [(typeof(MenuControllerStatusTags), "objectTagPrefab")] = new[] { typeof(RectTransform), typeof(ObjectTag) },
        [(typeof(MenuControllerStatusTags), "resourceTagPrefab")] = new[] { typeof(RectTransform), typeof(ResourceTag) },
        [(typeof(MenuControllerStatusTags), "buildingStatusTagPrefab")] = new[] { typeof(RectTransform), typeof(BuildingStatusTag) },
        [(typeof(MenuControllerTechTree), "techTreeSlotPrefab")] = new[] { typeof(RectTransform), typeof(TechTreeSlot) },
        [(typeof(MenuControllerTutorialPrompt), "TutorialSelectionButtonPrefab")] = new[] { typeof(RectTransform), typeof(TutorialSelectionItem) },
        [(typeof(MenuGenerator), "hudItemPrefab")] = new[] { typeof(RectTransform), typeof(HUDStatUIItem) },
        [(typeof(ControllableUnitManager), "destroyedSubPrefab")] = new[] { typeof(DestroyedSubmarine) },
        [(typeof(GameplayEventManager), "tentacleObj")] = new[] { typeof(Animator) },
        [(typeof(ObjectPlacement), "tunnelPreviewLineRendererPrefab")] = new[] { typeof(LineRenderer) },
        [(typeof(PowerlineBuilder), "powerSplinePrefab")] = new[] { typeof(TunnelSplineModule) },
        [(typeof(TunnelBuilder), "tunnelSplinePrefab")] = new[] { typeof(TunnelSplineModule) },
        [(typeof(SaveGameController), "previousSavePrefab")] = new[] { typeof(RectTransform), typeof(SavedGameButtonBehaviour) },
    };
    static void PrefabFields(IList<GameObject> roots)
    {
        foreach (var c in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)))
            foreach (var ((owner, field), types) in Prefabs)
            {
                if (!owner.IsInstanceOfType(c)) continue;
                var f = owner.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f?.FieldType != typeof(GameObject)) continue;
                if (f.GetValue(c) is GameObject g && g != null && g.GetComponent(types.Last()) != null) continue;
                if (!GameData.PrefabCache.TryGetValue((owner, field), out var prefab))
                    GameData.PrefabCache[(owner, field)] = prefab = Engine.Asset(() => { var go = Obj(field, null, types); FinishPrefab(go); return go; });
                f.SetValue(c, prefab);
            }
    }

    // What a panel's lists hold in its scene file: icons and colours (by resource, category, message type…), localisation
    // keys, and UI elements and highlight/panel objects by index (tabs, categories, speeds). Lists the game fills at run
    // time are left empty.
    static readonly string[] RuntimeLists = { "generated", "active", "spawned", "instantiated", "queued", "pooled", "current" };
    static void PanelDefaults(IList<GameObject> roots)
    {
        foreach (var c in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).Where(c => c.GetType().Assembly == typeof(GameController).Assembly))
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(HideInInspector))) continue;
                    var ft = f.FieldType;
                    var et = ElementType(ft);
                    if (et == null && ft == typeof(Sprite) && f.GetValue(c) as Sprite == null) f.SetValue(c, GameData.Sprite(f.Name));
                    if (et == null || f.GetValue(c) is System.Collections.ICollection { Count: > 0 }) continue;
                    var name = f.Name.ToLowerInvariant();
                    Func<int, object> item = et == typeof(Sprite) ? i => GameData.Sprite(f.Name + i)
                        : et == typeof(Color) ? i => Color.HSVToRGB(i / 24f, 0.6f, 0.9f)
                        : et == typeof(string) && name.Contains("locali") ? i => "_" + f.Name + i
                        : et == typeof(GameObject) && !RuntimeLists.Any(name.Contains) ? i => Obj(f.Name + i, c.transform)
                        : UIElement(ConcreteOf(et)) && !RuntimeLists.Any(name.Contains) ? i => Obj(f.Name + i, c.transform, ConcreteOf(et)).GetComponent(et)
                        : null;
                    if (item == null) continue;
                    int n = et == typeof(GameObject) || UIElement(ConcreteOf(et)) ? 8 : 24;
                    var value = Array.CreateInstance(et, n);
                    for (int i = 0; i < n; i++) value.SetValue(item(i), i);
                    f.SetValue(c, ft.IsArray ? value : Activator.CreateInstance(ft, value));
                }
    }

    static bool UIElement(Type t) => !t.IsAbstract && (typeof(UnityEngine.UI.Graphic).IsAssignableFrom(t) || typeof(UnityEngine.UI.Selectable).IsAssignableFrom(t) || t == typeof(RectTransform));

    // Every audio source plays a (silent) clip: music and ambience a long one, effects a short one.
    internal static void Sounds(IEnumerable<GameObject> roots)
    {
        foreach (var source in roots.SelectMany(r => r.GetComponentsInChildren<AudioSource>(true)).Where(s => s.clip == null))
        {
            var n = source.name.ToLowerInvariant();
            float seconds = new[] { "music", "track", "tension", "ambien", "bg" }.Any(n.Contains) ? 180 : 2;
            source.clip = AudioClip.Create(source.name, (int)(seconds * 44100), 2, 44100, false);
        }
    }

    internal static void FinishPrefab(GameObject root) => Finish(new[] { root }, t => HubType(t) || MenuType(t) || persistentTypes.Contains(t));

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
