/*
 * Builds the shared UI prefabs and wires object pools and tooltips. Prefab wraps each built object
 * in Engine.Asset after an optional fill step, and BuildUIPrefabs makes four prefabs with it.
 * Pools hands prefabs to a scene pooler. Tooltips adds a ToolTipModule to each HUD figure and to
 * new panel children, and each module's header is looked up in TooltipHeaders by its id.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Kit;

// Pooled UI and world pieces: notifications, mission rewards, lens markers, toggle buttons and the tunnel segments.
public static partial class GameData
{
    public static GameObject NotificationPrefab, MissionRewardPrefab, TunnelConnectionMarkerPrefab, ToggleButtonPrefab;
    /// <summary>
    /// TunnelPrefabs builds TunnelSegmentPrefabs from this list in the same order, so index i of
    /// both arrays refers to the same segment.
    /// </summary>
    public static readonly string[] TunnelSegments = { "180", "90", "90B", "45", "45B", "-45", "-45B" };
    public static GameObject[] TunnelSegmentPrefabs;
    public static GameObject TunnelSplinePrefab, PowerSplinePrefab;

    /// <summary>
    /// fill may be null, as for the toggle button; it runs after the components are added and
    /// before FinishPrefab.
    /// </summary>
    static GameObject Prefab(string name, Action<GameObject> fill, params Type[] types) => Engine.Asset(() =>
    {
        var go = Obj(name, null, types);
        fill?.Invoke(go);
        Scenes.FinishPrefab(go);
        return go;
    });

    static void BuildUIPrefabs()
    {
        // The count of OutcomePanels values is passed to Items for the outcome panel fields, so
        // the notification follows that enum.
        int panels = Enum.GetNames(typeof(OutcomePanels)).Length;
        NotificationPrefab = Prefab("Notification", go => go.GetComponent<NotificationUIItem>().Items(panels, "outcomePanels", "outcomePanelInventories").Items(4, "notificationPanelImages", "notificationPanelTexts"),
            typeof(RectTransform), typeof(NotificationUIItem));
        MissionRewardPrefab = Prefab("MissionReward", go => RewardPanels(go.GetComponent<MissionRewardUiItem>().Items(4, "outcomesGameObjects", "outcomeInventoryItem")), typeof(RectTransform), typeof(MissionRewardUiItem));
        TunnelConnectionMarkerPrefab = Prefab("TCMarker", go => Renderer(go.transform, "Marker"));
        ToggleButtonPrefab = Prefab("ToggleButton", null, typeof(RectTransform), typeof(Toggle), typeof(SharedButtonBehaviour));
    }

    /// <summary>Sets up a pooler with one pool per (tag, prefab), as its scene object lists them.</summary>
    public static void Pools(SimpleObjectPooler pooler, int amount, params (string tag, GameObject prefab)[] pools)
    {
        // With no pooler in the scene, nothing is set.
        if (pooler == null) return;
        // Every pool gets the same amount and may expand: two (tag, prefab) pairs with amount 10
        // give two pools of 10 each.
        pooler.itemsToPool = pools.Select(p => new SimpleObjectPooler.Pool { tag = p.tag, objectToPool = p.prefab, amountToPool = amount, shouldExpand = true }).ToList();
    }

    /// <summary>The header key that ToolTipManager.InitialiseToolTips gives each tooltip that a module in the scene names.</summary>
    static readonly System.Collections.Generic.Dictionary<ToolTipManager.ToolTipID, string> TooltipHeaders = new()
    {
        [ToolTipManager.ToolTipID.Power] = "_PowertoolTipHeaderTMP", [ToolTipManager.ToolTipID.Oxygen] = "_OxygentoolTipHeaderTMP",
        [ToolTipManager.ToolTipID.Population] = "_PopulationtoolTipHeaderTMP", [ToolTipManager.ToolTipID.Food] = "_FoodtoolTipHeaderTMP",
        [ToolTipManager.ToolTipID.Coal] = "_CoaltoolTipHeaderTMP", [ToolTipManager.ToolTipID.Oil] = "_OiltoolTipHeaderTMP", [ToolTipManager.ToolTipID.Uranium] = "_UraniumtoolTipHeaderTMP",
        [ToolTipManager.ToolTipID.SciencePoints] = "_SciencePointsHeaderText", [ToolTipManager.ToolTipID.QuartzGlass] = "_QuartzGlassResource",
        [ToolTipManager.ToolTipID.Concrete] = "_ConcreteResource", [ToolTipManager.ToolTipID.Steel] = "_ScrapSteelResource", [ToolTipManager.ToolTipID.Copper] = "_CopperResource",
        [ToolTipManager.ToolTipID.Aluminium] = "_AluminiumResource", [ToolTipManager.ToolTipID.Lead] = "_LeadResource", [ToolTipManager.ToolTipID.Iron] = "_IronResource",
        [ToolTipManager.ToolTipID.Ammo] = "_AmmoTooltipHeaderText", [ToolTipManager.ToolTipID.GenomeTypes] = "_GenomeTypesToolTipHeader",
        [ToolTipManager.ToolTipID.CrewRelations] = "_CrewRelationsAffectorsHeaderText", [ToolTipManager.ToolTipID.BuildingRepair] = "_BuildingRepairCostHeaderText",
        [ToolTipManager.ToolTipID.BuildingDestroy] = "_BuildingDestoryReturnResourcesHeaderText", [ToolTipManager.ToolTipID.SubmarineDestroy] = "_BuildingDestoryReturnResourcesHeaderText",
        [ToolTipManager.ToolTipID.attachmentModuleToDestroy] = "_BuildingDestoryReturnResourcesHeaderText", [ToolTipManager.ToolTipID.Cloning] = "_CloningVatsToolTip",
        [ToolTipManager.ToolTipID.SubmarineInfo] = "_SubInfoHeader",
    };

    static void Tooltip(GameObject go, ToolTipManager.ToolTipID id)
    {
        var module = go.AddComponent<ToolTipModule>();
        // The indexer throws KeyNotFoundException for an id missing from TooltipHeaders, so every
        // id passed here needs an entry; the three destroy ids share one header.
        module.tooltipID = id; module.tooltipHeader = TooltipHeaders[id];
    }

    /// <summary>The tooltips' modules as the UI scene holds them (after the HUD's list of its figures): each HUD figure's, with the id its field names (the figures that name
    /// none take the tooltip whose lines list them), and, as elements named after their tooltip, the buttons and counts the code
    /// has no field for.</summary>
    public static void Tooltips(MenuController menu)
    {
        foreach (var item in menu.menuControllerHUD.allStatUIItem) // each on an object named after its field
        {
            // Strips the suffixes in this order, wherever they occur: "airQualityStatUIItem" loses
            // "StatUIItem" and leaves "airQuality", whereas removing "UIItem" first would leave
            // "airQualityStat".
            var name = new[] { "StatExplorationUIItem", "StatUIItem", "UIItem", "StatItem" }.Aggregate(item.name, (n, suffix) => n.Replace(suffix, ""));
            // Names without a case of their own are parsed case-insensitively, so "food" becomes
            // Food; a name that matches no ToolTipID makes Enum.Parse throw.
            Tooltip(item.gameObject, name switch
            {
                "airQuality" => ToolTipManager.ToolTipID.Oxygen,
                "generalists" or "scientist" or "engineer" or "explorer" => ToolTipManager.ToolTipID.Population,
                "genome" => ToolTipManager.ToolTipID.GenomeTypes,
                _ => Enum.Parse<ToolTipManager.ToolTipID>(name, true),
            });
        }
        Tooltip(menu.menuControllerCrewRelations.crewRelationsSlider.gameObject, ToolTipManager.ToolTipID.CrewRelations);
        // Each pair gets a new RectTransform child under its panel, named after its id, so the
        // clickable object panel receives three such children.
        foreach (var (panel, id) in new (Component, ToolTipManager.ToolTipID)[] { (menu.menuControllerClickableObject, ToolTipManager.ToolTipID.BuildingRepair),
            (menu.menuControllerClickableObject, ToolTipManager.ToolTipID.BuildingDestroy), (menu.menuControllerClickableObject, ToolTipManager.ToolTipID.SubmarineDestroy),
            (menu.menuControllerCloning, ToolTipManager.ToolTipID.Cloning), (menu.menuControllerHUD, ToolTipManager.ToolTipID.SubmarineInfo) })
            Tooltip(Obj(id.ToString(), panel.transform, typeof(RectTransform)), id);
        // The attachment infos are read by their field name; each attachment's parent object gets
        // its own child, all with the same name and id.
        foreach (var attachment in (ResearchLabInfo[])menu.menuControllerClickableObject.researchModuleInfoDisplay.Get("researchAttachementInfos"))
            Tooltip(Obj(nameof(ToolTipManager.ToolTipID.attachmentModuleToDestroy), attachment.parentGameObject.transform, typeof(RectTransform)), ToolTipManager.ToolTipID.attachmentModuleToDestroy);
    }
}
