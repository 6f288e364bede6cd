using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

// What the scenarios and mods rest on: the fourth built-in scenario, the building prefabs' moddable modules and values,
// and the mod list's toggle prefab.
public static partial class GameData
{
    public static GameObject ModTogglePrefab;

    static void BuildMods()
    {
        // ScenarioManager takes the slot after four built-in scenarios as the custom-scenario panel.
        Scenarios = Scenarios.Append(Asset<ScenarioScriptableObject>("AbundanceScenario", s => s.customScenarioSettings = new CustomScenarioSettings
        {
            uniqueID = "3", scenarioName = "Abundance", scenarioDescription = "_ScenarioAbundanceDescription", scenarioDifficulty = ScenarioDifficulty.Easy,
            numberOfGeneralistCrew = 16, numberOfScientistCrew = 2, numberOfEngieerCrew = 2, startResourceAmount_steel = 90, startResourceAmount_concrete = 95, startResourceAmount_copper = 20,
        })).ToArray();
        // Each building prefab lists its modules by kind, and its moddable values are the building's own (what spawning syncs back).
        foreach (var building in Prefabs.buildings.Select(b => b.buildingModule))
        {
            foreach (var f in typeof(BuildingModule.AttachedModules).GetFields()) f.SetValue(building.attachedModules, building.GetComponent(f.FieldType));
            building.Set("moddableValues", new BuildingModule.ModdableValues
            {
                buildingCategory = building.buildingCategory, requiresCrew = building.requiresCrew, requiresOxygen = building.requiresOxygen, requiredOxygen = (float)building.Get("requiredOxygen"),
                requiresPower = building.requiresPower, requiredPower = (float)building.Get("requiredPower"), canConnectTunnels = building.canConnectTunnels,
                buildingRequiredSpecialistType = building.buildingRequiredSpecialistType,
            });
        }
        ModTogglePrefab = Engine.Asset(() =>
        {
            var go = Obj("ModToggle", null, typeof(RectTransform), typeof(ModToggle));
            var toggle = go.GetComponent<ModToggle>();
            toggle.modNameText = Obj("Label", go.transform, typeof(Text)).GetComponent<Text>();
            toggle.toggle = Obj("Toggle", go.transform, typeof(Toggle)).GetComponent<Toggle>();
            toggle.toggle.onValueChanged.AddPersistentListener(toggle, nameof(ModToggle.OnToggleChange));
            return go;
        });
    }

    /// <summary>The persistent controller's scenario and mod parts that its prefab holds: the selected scenario's name text, the
    /// scenario editor's fields, sliders and toggles handing what is typed or set to the manager's setters, and the mod toggle prefab.</summary>
    public static void WireMods(GameObject root)
    {
        var scenarios = root.GetComponentInChildren<ScenarioManager>(true);
        var name = new GameObject("SelectedScenarioName", typeof(TMPro.TextMeshProUGUI)); // its own text, not one the scene's other text fields share
        name.transform.SetParent(scenarios.transform, false);
        scenarios.selectedScenarioNameText = name.GetComponent<TMPro.TMP_Text>();
        // The editor's slider ranges, the code's [Range] of each; food consumption and the cloning lifespan, multipliers of x1 by
        // default with no range declared, go from x0.5 to x2.
        foreach (var (slider, min, max) in new[] { (scenarios.powerOutputSlider, 1f, 4f), (scenarios.oxygenOutputSlider, 1f, 4f), (scenarios.resourceDensitySlider, 1f, 6f),
            (scenarios.terrainVerticalitySlider, -2.5f, -0.5f), (scenarios.anomolyAggressionSlider, 1f, 5f), (scenarios.foodConsumptionRateSlider, 0.5f, 2f), (scenarios.cloningMaxLifespanSlider, 0.5f, 2f) })
            (slider.minValue, slider.maxValue) = (min, max);
        foreach (var (control, setter) in new (UnityEngine.Events.UnityEventBase, string)[]
        {
            (scenarios.scenarioNameInputField.onValueChanged, nameof(scenarios.ScenarioName)), (scenarios.numberOfGeneralistsInputField.onValueChanged, nameof(scenarios.NumberOfGeneralistCrew)),
            (scenarios.numberOfScientistsInputField.onValueChanged, nameof(scenarios.NumberOfScientistCrew)), (scenarios.numberOfEngineerInputField.onValueChanged, nameof(scenarios.NumberOfEngineerCrew)),
            (scenarios.lowQFoodInputField.onValueChanged, nameof(scenarios.StartResourceAmount_lowQualityFood)), (scenarios.highQFoodInputField.onValueChanged, nameof(scenarios.StartResourceAmount_highQualityFood)),
            (scenarios.steelInputField.onValueChanged, nameof(scenarios.StartResourceAmount_steel)), (scenarios.concreteInputField.onValueChanged, nameof(scenarios.StartResourceAmount_concrete)),
            (scenarios.quartzGlassInputField.onValueChanged, nameof(scenarios.StartResourceAmount_quartzGlass)), (scenarios.ironInputField.onValueChanged, nameof(scenarios.StartResourceAmount_iron)),
            (scenarios.aluminiumInputField.onValueChanged, nameof(scenarios.StartResourceAmount_aluminium)), (scenarios.copperInputField.onValueChanged, nameof(scenarios.StartResourceAmount_copper)),
            (scenarios.leadInputField.onValueChanged, nameof(scenarios.StartResourceAmount_lead)), (scenarios.coalInputField.onValueChanged, nameof(scenarios.StartResourceAmount_coal)),
            (scenarios.oilInputField.onValueChanged, nameof(scenarios.StartResourceAmount_oil)), (scenarios.scenarioDescriptionInputField.onValueChanged, nameof(scenarios.ScenarioDescription)),
            (scenarios.researchDataInputField.onValueChanged, nameof(scenarios.ResearchData)),
            (scenarios.foodConsumptionRateSlider.onValueChanged, nameof(scenarios.FoodConsumptionRate)), (scenarios.powerOutputSlider.onValueChanged, nameof(scenarios.PowerOutputMultiplier)),
            (scenarios.oxygenOutputSlider.onValueChanged, nameof(scenarios.OxygenOutputMultiplierb)), (scenarios.cloningMaxLifespanSlider.onValueChanged, nameof(scenarios.CloningMaxLifespan)),
            (scenarios.resourceDensitySlider.onValueChanged, nameof(scenarios.ResourceSpawnDensity)), (scenarios.terrainVerticalitySlider.onValueChanged, nameof(scenarios.TerrainVerticality)),
            (scenarios.anomolyAggressionSlider.onValueChanged, nameof(scenarios.AnomolyAggression)),
            (scenarios.introductionObjectivesToggle.onValueChanged, nameof(scenarios.IsIntroObjectivesActive)), (scenarios.anomolyActiveToggle.onValueChanged, nameof(scenarios.IsAnomolyActive)),
            (scenarios.objectivesActiveToggle.onValueChanged, nameof(scenarios.IsObjectiveActive)), (scenarios.timeAttackActiveToggle.onValueChanged, nameof(scenarios.IsTimeAttackAvailable)),
        })
            control.AddPersistentListener(scenarios, "set_" + setter);
        root.GetComponent<ModLoader>().Set("modToggleObject", ModTogglePrefab.GetComponent<ModToggle>());
    }

    /// <summary>The mod editor's two views: the scene's main camera, and the top-down camera footprint mode switches to; the base
    /// building's dropdown handing the choice to the asset generator.</summary>
    public static void WireModEditor(GameObject root)
    {
        var viewer = root.GetComponentInChildren<ObjectModViewer>(true);
        viewer.mainCamera = root.GetComponentsInChildren<Camera>(true).First(c => c.CompareTag("MainCamera"));
        viewer.topDownCamera = Obj("TopDownCamera", root.transform, typeof(Camera)).GetComponent<Camera>();
        viewer.topDownCamera.gameObject.SetActive(false);
        var generator = root.GetComponentInChildren<TextAssetGenerator>(true);
        ((Dropdown)generator.Get("buildingTypeDropdown")).onValueChanged.AddPersistentListener(generator, nameof(TextAssetGenerator.DropdownValueChanged));
    }
}
