using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// What the scene and the building prefabs hold for selecting, placing, connecting and lighting buildings: the project's
// layers and the layer masks that pick them, the building panel's lists, the placement menu's cost items.
public static partial class GameData
{
    // The project's tag manager: user layers 8 and up, in order (ClickableObject hard-codes 10, 13, 19-28 by number).
    static readonly string[] UserLayers =
    {
        "Terrain", "Resource", "BuildingVolume", "ClickableObject", "Tunnel", "Crew", "NavMesh", "BuildingFootprint", "Environment", "HydrothermalVent", "SnapPoint",
        "HighlightOnBuildings", "HighlightOnNavMesh", "PowerLine", "Light", "TunnelSelection", "BuildingVisibleMesh", "TunnelVisibleMesh", "HighlightOnTunnel", "HighlightOnDefault", "NavMeshTunnel",
    };
    public static void Layers() { foreach (var n in UserLayers) LayerMask.NameToLayer(n); }
    public static int BuildingVolumeLayer => LayerMask.NameToLayer("BuildingVolume");
    static LayerMask Mask(params string[] names) => LayerMask.GetMask(names);

    /// <summary>A building's footprint: every 8 m grid square under its footprint plane (the grid checks read the squares it marks).</summary>
    static void BuildingFootprint(BuildingModule module, float size)
    {
        var footprint = module.footprint = module.gameObject.AddComponent<Footprint>();
        footprint.footprintPlaneMeshCollider = module.buildingFootprintCollider;
        int squares = Math.Max(1, (int)(size / 8));
        footprint.Set("footprintRows", Enumerable.Repeat(new string('1', squares), squares).ToArray());
    }

    /// <summary>The prefab manager's building list as its asset holds it: the hub and its ruin are no building to choose.</summary>
    static void BuildingList()
    {
        foreach (var b in Prefabs.buildings.Where(b => b.buildingModule.buildingType is BuildingTypesEnum.CentralHub or BuildingTypesEnum.DestroyedCentralHub)) b.excludeFromBuildingList = true;
        foreach (var g in Prefabs.buildings.Select(b => b.gameObject.GetComponent<PowerGeneratorModule>()).Where(g => g != null)) g.allPowerlines.Clear(); // lines join when built
        // Steel is made, never mined, yet buildings cost it: its entry gives the cost panels its icon and name (it is no deposit the world spawns).
        var steel = WorldObject("Steel", typeof(Resource), 8, ExpeditionDestinationObjectType.SmallResourceDeposit, go => go.GetComponent<Resource>().resourceType = ResourceType.Steel);
        Prefabs.resourcePrefabs.Add(new ResourcePrefab { gameObject = steel, resourceScript = steel.GetComponent<Resource>(), localizationKey = "_ResourceSteel", resourceSprite = Sprite("SteelSprite"), resourceClickedSprite = Sprite("SteelClickedSprite") });
        PrefabCache[(typeof(MenuControllerStatusTags), "buildingStatusTagPrefab")] = Engine.Asset(BuildingStatusTagPrefab);
    }

    /// <summary>A building's status tag: one icon per status (the tag shows one at a time), each with the tooltip its hover shows.</summary>
    static GameObject BuildingStatusTagPrefab()
    {
        var go = Obj("buildingStatusTagPrefab", null, typeof(RectTransform), typeof(BuildingStatusTag));
        Scenes.FinishPrefab(go);
        var tag = go.GetComponent<BuildingStatusTag>();
        var icons = new[] { "waitingForResources", "underConstructionTag", "noPower", "noPowerline", "noOxygen", "noCrew", "unpoweredTag", "buildingDamagedTag", "buildingDestroyedTag",
            "noBaitTag", "noMiningRelaysTag", "underAttackTag", "heatDamage", "lightOff", "positiveAirQuality", "negativeAirQuality" }.Select(n => (n, icon: (GameObject)tag.Get(n))).ToArray();
        tag.Set("allTags", icons.Select(i => i.icon).ToArray());
        foreach (var (name, icon) in icons)
        {
            var tip = icon.AddComponent<ToolTipModule>();
            tip.tooltipStyle = ToolTipStyle.Simple; tip.tooltipHeader = "_StatusTag" + char.ToUpperInvariant(name[0]) + name.Substring(1);
        }
        return go;
    }

    /// <summary>The persistent controller's one event system: the blanks made for the fields that name it (wired to it since)
    /// would each count as an event system and be taken for the current one.</summary>
    public static void OneEventSystem(GameObject root)
    {
        var events = root.GetComponentsInChildren<UnityEngine.EventSystems.EventSystem>(true).First(e => e.currentInputModule != null);
        foreach (var blank in root.GetComponentsInChildren<UnityEngine.EventSystems.EventSystem>(true).Where(e => e != events)) UnityEngine.Object.DestroyImmediate(blank.gameObject);
    }

    /// <summary>An attachment: a small building whose module acts on the building it joins, snapping onto that one's free slot (a lab's
    /// or a light's), or else joining one of the given buildings at a connection point of theirs (ObjectPlacement's direct connection).</summary>
    static BuildingPrefab Attachment<T>(BuildingTypesEnum type, BuildingCategoryEnum category, Action<T> fill, params BuildingTypesEnum[] joins) where T : AttachmentBase => Building(type, category, 8, b =>
    {
        var attachment = b.GetComponent<T>();
        b.attachmentModuleBuilding = attachment; attachment.attachmentBuildingModule = b;
        if (joins.Length == 0) b.snapToBuilding = true;
        else { b.directConnectionToBuildingRequired = true; b.directConnectionToBuildingTypes = joins.ToList(); b.tunnelConnections = TunnelConnections(8); }
        fill(attachment);
    }, typeof(T));

    /// <summary>The attachments: on a lab's two slots (science a day, the module multiplier, iron turned into research data), on a light's
    /// slot (UV), beside a generator (its generalists' roles automated), the hub (extraction), a cloning lab (uses, slots, lifespan) or a stabiliser (restoring).</summary>
    static IEnumerable<BuildingPrefab> Attachments(List<BuildingPrefab> buildings)
    {
        GameObject Prefab(BuildingTypesEnum t) => buildings.First(b => b.buildingModule.buildingType == t).gameObject;
        var lab = Prefab(BuildingTypesEnum.BasicResearchLab).GetComponent<ResearchModule>();
        lab.attachmentSlots = Enumerable.Range(0, 2).Select(i => new ResearchModule.AttachmentSlot { snapPoint = Obj("AttachmentSnapPoint", lab.transform) }).ToList();
        for (int i = 0; i < 2; i++) lab.attachmentSlots[i].snapPoint.transform.localPosition = new Vector3(12 - 24 * i, 0, 0); // either side
        var light = Prefab(BuildingTypesEnum.IncandescentLight).GetComponent<LightModule>();
        light.attachmentSlot = new LightModule.AttachmentSlot { snapPoint = Obj("AttachmentSnapPoint", light.transform) };
        yield return Attachment<ResearchAttachmentModule>(BuildingTypesEnum.RatePerDayAttachmentModule, BuildingCategoryEnum.Research, a => { a.type = ResearchModuleType.RatePerDay; a.flatRate = 5; });
        yield return Attachment<AdvancedResearchAttachmentModule>(BuildingTypesEnum.AdvancedResearchMultiplierAttachmentModule, BuildingCategoryEnum.Research, a => a.moduleMultiplier = 2);
        yield return Attachment<ResourceSinkModule>(BuildingTypesEnum.IronResearchModule, BuildingCategoryEnum.Research, a =>
        {
            a.inputResource = new List<ResourceCapacity> { new() { resourceType = ResourceType.Iron, amount = 1 } }; a.maxProgressTime = 2; a.flatRate = 5;
        });
        yield return Attachment<UVAttachmentModule>(BuildingTypesEnum.UVAttachmentModule, BuildingCategoryEnum.Infrastructure, a => { });
        yield return Attachment<AutomationModule>(BuildingTypesEnum.AutomationModule, BuildingCategoryEnum.Power, a => a.Set("RoleFillType", CrewSpecialistType.Generalist), BuildingTypesEnum.FuelBurningGenerator);
        yield return Attachment<ExtractionAttachmentModule>(BuildingTypesEnum.ExtractorEfficencyAttachmentModule, BuildingCategoryEnum.Resources, a => a.extractionRateMultilpier = 0.5f, BuildingTypesEnum.CentralHub);
        yield return Attachment<AdditionalCloningUsesAttachmentModule>(BuildingTypesEnum.CloningUsesAttachmentModule, BuildingCategoryEnum.Genetics, a => { }, BuildingTypesEnum.CloningLab);
        yield return Attachment<AdditionalGenomeSlotsAttachmentModule>(BuildingTypesEnum.CloningSlotsAttachmentModule, BuildingCategoryEnum.Genetics, a => { }, BuildingTypesEnum.CloningLab);
        yield return Attachment<IncreaseCloneLifespanAttachmentModule>(BuildingTypesEnum.CloningLifespanAttachmentModule, BuildingCategoryEnum.Genetics, a => { }, BuildingTypesEnum.CloningLab);
        yield return Attachment<RestoratorModule>(BuildingTypesEnum.MarineRestorator, BuildingCategoryEnum.Genetics, a => a.baseProductionTime = 5, BuildingTypesEnum.MarineStabiliser);
    }

    /// <summary>The main scene's layer masks, as the scene file holds them on the controllers that cast rays.</summary>
    public static void BuildingMasks(List<GameObject> roots)
    {
        T Find<T>() where T : Component => roots.Select(r => r.GetComponentInChildren<T>(true)).First(c => c != null);
        var click = Find<ClickController>();
        click.terrainBuildingClickableLayerMask = Mask("Terrain", "BuildingVolume", "ClickableObject", "Resource", "Crew");
        click.terrainLayerMask = Mask("Terrain");
        click.buildingVolumeAndClickableObjectLayerMask = Mask("BuildingVolume", "ClickableObject", "Resource", "Crew");
        click.terrainBuildingLayerMask = Mask("Terrain", "BuildingVolume");
        click.crewLayerMask = Mask("Crew");
        click.buildingVolumeAndTerrainLayerMask = Mask("BuildingVolume", "Terrain");
        click.buildingVolumeLayerMask = Mask("BuildingVolume");
        var place = Find<ObjectPlacement>();
        place.terrainLayerMask = Mask("Terrain");
        place.buildingVolumeLayerMask = Mask("BuildingVolume");
        place.buildingVolumeAndPowerlineMask = Mask("BuildingVolume", "PowerLine");
        place.buildingVolumeAndTunnelLayerMask = Mask("BuildingVolume", "Tunnel");
        place.buildingVolumeAndTerrainLayerMask = Mask("BuildingVolume", "Terrain");
        place.hydroThermalVentSnapLayerMask = Mask("HydrothermalVent");
        place.snapToLayerMask = Mask("Resource", "ClickableObject");
        place.blockingObjectsLayerMask = Mask("BuildingVolume", "Resource");
        place.researchModuleTypes.AddRange(new[] { BuildingTypesEnum.RatePerDayAttachmentModule, BuildingTypesEnum.AdvancedResearchMultiplierAttachmentModule, BuildingTypesEnum.IronResearchModule });
        var path = Find<PathController>();
        path.buildingVolumeLayerMask = Mask("BuildingVolume");
        path.buildingVolumeAndTunnelLayerMask = Mask("BuildingVolume", "Tunnel");
        var tunnel = Find<TunnelBuilder>();
        tunnel.buildingVolumeLayerMask = Mask("BuildingVolume");
        tunnel.terrainLayer = Mask("Terrain");
        Find<BuildingManager>().tunnelConnectionBlockingLayer = Mask("BuildingVolume");
        Find<BuildingManager>().resourceReturnDivision = Find<BuildingManager>().resourceRepairDivision = 2; // a built building refunds, and a repair costs, half its cost
        var light = Find<AreaLightManager>();
        light.buildingLayer = Mask("BuildingVolume");
        light.environmentLayer = Mask("Environment");
        light.terrainLayer = Mask("Terrain");
    }
}

public static partial class Scenes
{
    /// <summary>The building panel's lists, as the UI scene holds them: a panel per SelectedObjBuildingPanels, a tab button per
    /// SelectedObjPanels, a crew slot per role a building can have (each slot's images, buttons and objects as it indexes them).</summary>
    static void BuildingPanelUI(MenuController menu)
    {
        var panel = menu.menuControllerClickableObject;
        panel.buildingPanels = Enum.GetNames(typeof(GameController).Assembly.GetType("SelectedObjBuildingPanels")).Select(n => Obj(n + "Panel", panel.transform)).ToList();
        panel.Items(Enum.GetNames(typeof(GameController).Assembly.GetType("SelectedObjPanels")).Length, "buildingTabButtons").Items(8, "internalCrewSlots");
        menu.menuControllerBuildingPlacement.Items(4, "buildingPlacementMaterialItems"); // one per resource a building costs
        foreach (var button in menu.menuGenerator.generatedBuildingSelectionBehaviourList) // each build menu button spawns its building's prefab
            button.objectToSpawn = GameData.Prefabs.buildings.First(b => b.buildingModule.buildingType == button.buildingType).gameObject;
        foreach (var slot in (List<InternalCrewAssignment>)panel.Get("internalCrewSlots"))
            slot.Items(7, "images").Items(2, "buttons").Items(3, "gameObjects").Set("menuControllerClickableObject", panel);
        foreach (var b in ((List<InternalCrewAssignment>)panel.Get("internalCrewSlots")).SelectMany(slot => slot.buttons)) b.button.image = b.gameObject.AddComponent<UnityEngine.UI.Image>(); // each slot button's own image
        // The no-toggle image in the power toggle's button, in the panel's button group (the group is what the panel shows and hides).
        ((Component)panel.Get("powerNoToggleImage")).transform.SetParent(Obj("PowerToggleButton", Obj("PowerButtonGroup", panel.transform).transform).transform, false);
        var build = menu.menuControllerBuilding.Items(Enum.GetNames(typeof(ResourceType)).Length, "buildingCostBehaviours").Items(8, "crewSlots"); // the build menu's hover panel: a building's cost and crew roles
        foreach (var slot in (InternalCrewAssignment[])build.Get("crewSlots"))
            slot.Items(7, "images").Items(2, "buttons").Items(3, "gameObjects");
    }
}
