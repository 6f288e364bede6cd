/*
 * Builds in code every asset the scenes read and keeps them in static fields. Build clears All and
 * PrefabCache, then fills everything in a fixed order: layers, the UI item prefabs, the style, the
 * three scenarios, the cost sheets, the biomes and the mixer, then the other builders, ending with
 * the mods. Asset creates a named ScriptableObject, lets a callback fill it and records it in All.
 * CostSheet turns the cost tables into the CSV text that the cost importers parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using static Kit;
using Object = UnityEngine.Object;

// The data the scenes hold, in its plainest working form: a few items each, made in code as the project's assets would be.
public static partial class GameData
{
    public const int SaveVersion = 2; // the save format the code writes (EventManager keeps event unique ids from version 2)
    /// <summary>
    /// Holds each ScriptableObject made through Asset, plus the mixer group, which is added by
    /// hand; Build empties it first.
    /// </summary>
    public static readonly List<Object> All = new();
    public static UIStyle Style;
    public static ScenarioScriptableObject DefaultScenario, TutorialScenario;
    public static ScenarioScriptableObject[] Scenarios;
    public static TextAsset BuildingCostCsv, SubmarineCostCsv;
    public static Biome[] Biomes;
    public static GameObject InventoryItemPrefab, ModInventoryItemPrefab, BuildingSelectionPrefab;
    public static ScenarioButton ScenarioButtonPrefab;
    public static GameObject ExpeditionDestinationPrefab;
    public static UnityEngine.Audio.AudioMixerGroup MixerGroup;

    /// <summary>
    /// The fill callback runs before the asset joins All, so a callback that throws leaves the
    /// asset unrecorded.
    /// </summary>
    static T Asset<T>(string name, Action<T> fill = null) where T : ScriptableObject
    {
        var so = ScriptableObject.CreateInstance<T>();
        so.name = name;
        fill?.Invoke(so);
        All.Add(so);
        return so;
    }

    /// <summary>
    /// Keyed by component type and field name; BuildingList stores the status tag prefab under
    /// (MenuControllerStatusTags, "buildingStatusTagPrefab").
    /// </summary>
    public static readonly Dictionary<(Type, string), GameObject> PrefabCache = new();

    public static void Build()
    {
        // Clearing first means a second Build starts from empty lists instead of adding to the
        // previous run's assets.
        All.Clear(); PrefabCache.Clear();
        Layers();
        InventoryItemPrefab = Engine.Asset(() => UIItem<InventoryItem>("InventoryItem"));
        ModInventoryItemPrefab = Engine.Asset(() => UIItem<ModSceneInventoryItem>("ModSceneInventoryItem"));
        // One colour per UIColours name, with hue stepping by 1/33: index 11 gets hue 1/3 at
        // saturation 0.6 and value 0.9. One sprite per UISprites name, made by Sprite and named
        // after it.
        Style = Asset<UIStyle>("UIStyle", s => s.Set("Colours", Enumerable.Range(0, Enum.GetNames(typeof(UIColours)).Length).Select(i => Color.HSVToRGB(i / 33f, 0.6f, 0.9f)).ToList())
            .Set("Sprites", Enum.GetNames(typeof(UISprites)).Select(Sprite).ToList()));
        // Each scenario gets its own uniqueID: "0", "1" and "2".
        DefaultScenario = Asset<ScenarioScriptableObject>("DefaultScenario", s => s.customScenarioSettings = new CustomScenarioSettings
        {
            uniqueID = "0", scenarioName = "Standard", scenarioDescription = "_ScenarioStandardDescription", scenarioDifficulty = ScenarioDifficulty.Medium,
        });
        TutorialScenario = Asset<ScenarioScriptableObject>("IntroductionScenario", s => s.customScenarioSettings = new CustomScenarioSettings
        {
            uniqueID = "1", scenarioName = "Introduction", scenarioDescription = "_ScenarioIntroductionDescription", scenarioDifficulty = ScenarioDifficulty.Easy,
            isIntroductionObjectivesActive = true,
        });
        // Scarcity sets only its crew count and four starting stocks; every other setting keeps
        // the CustomScenarioSettings default.
        var hard = Asset<ScenarioScriptableObject>("ScarceScenario", s => s.customScenarioSettings = new CustomScenarioSettings
        {
            uniqueID = "2", scenarioName = "Scarcity", scenarioDescription = "_ScenarioScarcityDescription", scenarioDifficulty = ScenarioDifficulty.Hard,
            numberOfGeneralistCrew = 8, startResourceAmount_lowQualityFood = 20, startResourceAmount_highQualityFood = 10, startResourceAmount_steel = 25, startResourceAmount_concrete = 30,
        });
        Scenarios = new[] { DefaultScenario, TutorialScenario, hard };
        // Research building costs are merged in before the sheet is written; a key already in
        // BuildingCosts is overwritten, not duplicated.
        foreach (var c in ResearchBuildingCosts) BuildingCosts[c.Key] = c.Value;
        BuildingCostCsv = new TextAsset(CostSheet(typeof(BuildingTypesEnum), BuildingCosts)) { name = "BuildingResourceCost" };
        SubmarineCostCsv = new TextAsset(CostSheet(typeof(SubmarineType), SubmarineCosts)) { name = "SubmarineResourceCost" };
        Biomes = BuildBiomes();
        // The group and its mixer are built with plain constructors rather than Asset, so the
        // group is added to All by hand on the next line.
        MixerGroup = new UnityEngine.Audio.AudioMixerGroup { name = "Master", audioMixer = new UnityEngine.Audio.AudioMixer { name = "MasterMixer" } };
        All.Add(MixerGroup);
        ExpeditionDestinationPrefab = Engine.Asset(() => new GameObject("BiomeExpeditionDestination", typeof(ExpeditionObject), typeof(SavableEntity)));
        // The destination type is set on the object that Engine.Asset returns, after the object is
        // made.
        ExpeditionDestinationPrefab.GetComponent<ExpeditionObject>().expeditionDestinationObjectType = ExpeditionDestinationObjectType.Biome;
        Tiers = BuildTiers();
        BuildWildlife();
        BuildWorldPrefabs();
        BuildUIPrefabs();
        BuildPrefabs();
        // BuildingList edits entries of Prefabs.buildings, so those entries must already exist
        // when it runs.
        BuildingList();
        BuildTechTree();
        BuildResearch();
        BuildEvents();
        BuildVehicleData();
        BuildStory();
        // BuildCrewEvents gives the birthday event an eventIndex equal to the count of
        // Events.allEvents at that moment, so moving this call changes that index.
        BuildCrewEvents();
        BuildingSelectionPrefab = Engine.Asset(() =>
        {
            // A null parent makes the selection object a root; its name text is parented under it
            // on the next lines.
            var go = Obj("BuildingSelection", null, typeof(RectTransform), typeof(BuildingSelectionBehaviour));
            var button = go.GetComponent<BuildingSelectionBehaviour>(); // the building's name: a Text with its LocalizedText
            var name = Obj("BuildingName", go.transform, typeof(RectTransform), typeof(UnityEngine.UI.Text), typeof(Assets.SimpleLocalization.LocalizedText));
            button.buildingSelectionNameText = name.GetComponent<UnityEngine.UI.Text>();
            button.localizedText = name.GetComponent<Assets.SimpleLocalization.LocalizedText>();
            // FinishPrefab runs on the finished hierarchy, after both components are wired, and
            // before the prefab is handed back.
            Scenes.FinishPrefab(go); return go;
        });
        ScenarioButtonPrefab = Engine.Asset(() => new GameObject("ScenarioButton", typeof(ScenarioButton)).GetComponent<ScenarioButton>());
        BuildMods(); // last: the building prefabs' moddable values are read from them as the lines above leave them
    }

    /// <summary>
    /// Every sprite is a blank 4×4 texture covering the whole rect with a centred pivot, so only
    /// its name tells them apart. It is also used as a method group in Select.
    /// </summary>
    public static Sprite Sprite(string name) { var s = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); s.name = name; return s; }

    // A UI list item: the text, image, button and object lists its scripts index, with a few entries each.
    static GameObject UIItem<T>(string name) where T : InventoryItem
    {
        // The item gets 4 TMP texts, 4 texts, 4 images, 2 buttons and 4 plain objects, each a
        // child named with its index (TMP0 to TMP3 and so on).
        var go = new GameObject(name, typeof(RectTransform));
        var item = go.AddComponent<T>();
        // SetParent with false keeps each part's local RectTransform values instead of preserving
        // its world position.
        GameObject Part(string n) { var c = new GameObject(n, typeof(RectTransform)); c.transform.SetParent(go.transform, false); return c; }
        item.textItemsTMP = Enumerable.Range(0, 4).Select(i => Part("TMP" + i).AddComponent<TMPro.TextMeshProUGUI>()).ToList();
        item.textItems = Enumerable.Range(0, 4).Select(i => Part("Text" + i).AddComponent<UnityEngine.UI.Text>()).ToList();
        item.imagesItems = Enumerable.Range(0, 4).Select(i => Part("Image" + i).AddComponent<UnityEngine.UI.Image>()).ToList();
        item.buttons = Enumerable.Range(0, 2).Select(i => Part("Button" + i).AddComponent<UnityEngine.UI.Button>()).ToList();
        item.gameObjects = Enumerable.Range(0, 4).Select(i => Part("Object" + i)).ToList();
        return go;
    }

    // Cost sheet as the importers read it: a header, then row i+1 for enum value i, "Name,cost of ResourceType 0,1,2…", lines
    // ending "\r\n". The importers count rows and columns by enum names (aliases included), the game indexes them by value.
    static string CostSheet(Type rowEnum, Dictionary<string, (ResourceType, int)[]> costs)
    {
        // An enum value with no name becomes "Unused"+value, so a gap in the values still gets a
        // row or column.
        string Name(Type t, int v) => Enum.GetName(t, v) ?? "Unused" + v;
        int columns = Enum.GetNames(typeof(ResourceType)).Length;
        // Each column is one ResourceType value in order. The LivingQuarters row holds 10 in the
        // Concrete column, 5 in the Steel column and 0 in every other column.
        var sb = new StringBuilder("Name," + string.Join(",", Enumerable.Range(0, columns).Select(v => Name(typeof(ResourceType), v))) + "\r\n");
        // Rows are counted by enum names but looked up by value, so an alias adds a row named
        // after whichever name Enum.GetName returns for that value.
        for (int i = 0; i < Enum.GetNames(rowEnum).Length; i++)
        {
            var line = new int[columns];
            // A type with no entry gets an all-zero row; if one resource appears twice in an
            // entry, the later amount wins.
            if (costs.TryGetValue(Name(rowEnum, i), out var c)) foreach (var (r, n) in c) line[(int)r] = n;
            sb.Append(Name(rowEnum, i)).Append(',').Append(string.Join(",", line)).Append("\r\n");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Keys must match BuildingTypesEnum names exactly; CostSheet never reads a key that is not
    /// such a name.
    /// </summary>
    static readonly Dictionary<string, (ResourceType, int)[]> BuildingCosts = new()
    {
        ["LivingQuarters"] = new[] { (ResourceType.Concrete, 10), (ResourceType.Steel, 5) },
        ["ConnectingTunnel"] = new[] { (ResourceType.Concrete, 2) },
        ["IncandescentLight"] = new[] { (ResourceType.Steel, 2), (ResourceType.QuartzGlass, 2) },
        ["FuelBurningGenerator"] = new[] { (ResourceType.Steel, 10), (ResourceType.Iron, 5) },
        ["LowQualityFarm"] = new[] { (ResourceType.Concrete, 8), (ResourceType.QuartzGlass, 6) },
        ["OxygenGenerator"] = new[] { (ResourceType.Steel, 8), (ResourceType.Concrete, 4) },
        ["BasicResearchLab"] = new[] { (ResourceType.Steel, 10), (ResourceType.QuartzGlass, 10) },
        ["PowerLine"] = new[] { (ResourceType.Copper, 1) },
        ["FoodStockpile"] = new[] { (ResourceType.Concrete, 6) },
        ["RatePerDayAttachmentModule"] = new[] { (ResourceType.Steel, 4) },
        ["AdvancedResearchMultiplierAttachmentModule"] = new[] { (ResourceType.Steel, 4), (ResourceType.QuartzGlass, 2) },
        ["IronResearchModule"] = new[] { (ResourceType.Steel, 4) },
        ["UVAttachmentModule"] = new[] { (ResourceType.Steel, 2), (ResourceType.QuartzGlass, 2) },
        ["AutomationModule"] = new[] { (ResourceType.Steel, 6) },
        ["ExtractorEfficencyAttachmentModule"] = new[] { (ResourceType.Steel, 6) },
        ["CloningUsesAttachmentModule"] = new[] { (ResourceType.Steel, 4) },
        ["CloningSlotsAttachmentModule"] = new[] { (ResourceType.Steel, 4) },
        ["CloningLifespanAttachmentModule"] = new[] { (ResourceType.Steel, 4) },
        ["MarineRestorator"] = new[] { (ResourceType.Steel, 4), (ResourceType.Concrete, 2) },
        ["OilDrill"] = new[] { (ResourceType.Steel, 4) },
        ["OilWell"] = new[] { (ResourceType.Steel, 6) },
        ["OilRefinery"] = new[] { (ResourceType.Steel, 8) },
        ["CoolingBuilding"] = new[] { (ResourceType.Steel, 8), (ResourceType.Copper, 4) },
        ["Elevator"] = new[] { (ResourceType.Concrete, 4), (ResourceType.Steel, 2) },
    };

    /// <summary>
    /// Keys are matched against SubmarineType names in the same way as BuildingCosts.
    /// </summary>
    static readonly Dictionary<string, (ResourceType, int)[]> SubmarineCosts = new()
    {
        ["ConstructionDrone"] = new[] { (ResourceType.Steel, 10), (ResourceType.Iron, 5) },
        ["MiningDrone"] = new[] { (ResourceType.Steel, 8), (ResourceType.Iron, 8) },
        ["Exploration"] = new[] { (ResourceType.Steel, 15), (ResourceType.Aluminium, 5) },
        ["Transportation"] = new[] { (ResourceType.Steel, 12) },
        ["NULL"] = new[] { (ResourceType.Steel, 10) }, // the hunting submarine
    };

    // A flat 1024 m tile: heights 0.5 of 200 m, 13 ground layers (as TerrainGenerator3 paints them).
    public static TerrainData TerrainTile()
    {
        // A resolution of 513 gives 513×513 height samples over 1024 m on each side, about 2 m
        // apart.
        var data = new TerrainData { heightmapResolution = 513, size = new Vector3(1024, 200, 1024) };
        var h = new float[513, 513];
        // Every sample is 0.5 of the 200 m height, so the tile is flat at 100 m; the array is
        // indexed [y, x].
        for (int y = 0; y < 513; y++) for (int x = 0; x < 513; x++) h[y, x] = 0.5f;
        data.SetHeights(0, 0, h);
        data.alphamapResolution = 512;
        // Thirteen layers named Layer0 to Layer12, in index order.
        data.terrainLayers = Enumerable.Range(0, 13).Select(i => new TerrainLayer { name = "Layer" + i }).ToArray();
        return data;
    }
}
