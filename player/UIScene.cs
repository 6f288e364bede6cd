using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Kit;

// "UIScene" (loaded additively by GameController) and scene 4, the building-mod editor.
public static partial class Scenes
{
    static void BuildUIScene()
    {
        var canvas = Obj("UICanvas", null, typeof(Canvas));
        var roots = new List<GameObject> { canvas };
        var fields = typeof(MenuController).GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(MenuController).Assembly).ToList();
        var panels = new Dictionary<string, Component>();
        // One object per menu controller MenuController holds (the two notification panels are two objects).
        foreach (var f in fields) panels[f.Name] = Obj(f.Name, canvas.transform, f.FieldType).GetComponent(f.FieldType);
        // Last, so that every menu controller has woken when MenuController.Awake starts the game.
        var menu = Obj("MenuController", canvas.transform, typeof(MenuController)).GetComponent<MenuController>();
        foreach (var f in fields) f.SetValue(menu, panels[f.Name]);
        menu.UICanvasesMainCamera = new[] { canvas.GetComponent<Canvas>() };
        // Panels' element lists, as many as the panel shows.
        menu.menuControllerWheelSelection.Items(10, "allDividers", "allTexts", "buildingConsoleSelectionItems", "buildingSelectionCategoryHighlights");
        BuildTechTreeUI(menu.menuControllerTechTree);
        menu.menuControllerTechTree.TechTreeItemPrefab = GameData.TechTreeItemPrefab;
        // The crew lists' sort orders, in the order the code switches on them.
        var crewSorts = new[] { "HealthHighToLow", "HealthLowToHigh", "LastName", "Employment", "AgeYoungest", "AgeOldest" };
        menu.menuControllerClickableObject.Set("crewFilterLocalisation", crewSorts.Select(k => "_CrewFilter" + k).ToArray());
        menu.menuControllerClickableObject.crewFilter.options = crewSorts.Select(k => new UnityEngine.UI.Dropdown.OptionData("_CrewFilter" + k)).ToList();
        menu.menuControllerCrewManagement.crewFilter.options = new[] { "LastName", "HealthLowToHigh", "HealthHighToLow", "Oxygen", "Food", "Age", "Ailments", "Employment" }
            .Select(k => new TMPro.TMP_Dropdown.OptionData("_CrewSort" + k)).ToList();
        menu.menuControllerPhotoMode.photoModeMenu.SetActive(false); // shown by photo mode
        // The discovery card, shown by a cutscene; its clip hides it again at its end.
        var card = menu.menuControllerPhotoMode.CinematicCanvas; card.SetActive(false); card.AddComponent<CinemachinaAnimationEvents>();
        card.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Clip("Discovery", 6, (6, "CutsceneEndAnimationTrigger", 0)) } };
        menu.menuControllerMessagingSystem.messagingSystemCanvasGameObject.SetActive(false); // shown by the messages button (a full-screen panel: open, key M would close it before the map)
        menu.menuControllerPause.Items(4, "buttonSelectedList", "buttonExplorationSelectedList"); // time speeds 0-3
        menu.menuControllerResources.Items(Enum.GetNames(typeof(ResourceType)).Length, "resourceHUDStatItem"); // one per resource type
        menu.menuControllerTechTree.Items(Enum.GetNames(typeof(TechTreeCategory)).Length, "allCategoryHighlightImages");
        menu.menuControllerStatusTags.objectStatusTagSprites = Enumerable.Range(0, (int)SubTagTypes.Null + 1).Select(i => GameData.Sprite("StatusTag" + (SubTagTypes)i)).ToList(); // one per status, by its value
        menu.menuGenerator.buildingSelectionPrefab = GameData.BuildingSelectionPrefab;
        menu.menuGenerator.Items(9, "buildingSelectionMenuStartTransform");
        menu.menuControllerBuilding.localisationHoverCategoryKeys = new[] { "LifeSupport", "Genetics", "Power", "Infrastructure", "Exploration", "Resources", "Research", "Population" }
            .Select(k => "_BuildingCategory" + k).ToArray(); // the build menu's category titles, in the order ChangeText switches on them
        menu.menuControllerBuilding.selectedBuildingCategoryText.text = "Life Support"; // the title as the scene holds it: the first category's, shown until another is chosen
        menu.menuControllerFullscreenMenus.localisationKeys = new[] { "Cloning", "TechTree", "Map", "Messages", "Tutorials", "Crew", "Objectives" }
            .Select(k => "_FullScreenHeader" + k).ToList(); // the full-screen panels' titles, by the number OpenFullScreenPanels takes
        menu.menuControllerClickableObject.Set("crewStateStringLocalisationKeys", new List<string> { "_CrewStateIdleText", "_CrewStateMovingToBuildingText" }); // a crew member's state: idle, walking
        GameData.EconomyUI(menu);
        Finish(roots, t => persistentTypes.Contains(t) || mainTypes.Contains(t) || HubType(t));
        // The sub-panels whose canvas the code switches on and off, each with its own (Wire gave them the UI's, which the map then switched off).
        OwnCanvases(menu.menuControllerExploration, "explorationPanelCanvas", "miningPanelCanvas", "constructionPanelCanvas");
        OwnCanvases(menu.menuControllerExploration.expeditionSetup, "biomeInfoCanvas", "expeditionSetupCanvas");
        OwnCanvases(menu.menuControllerClickableObject, "buildingCyclePanel", "subCyclePanel");
        GameData.WireStoryUI(menu);
        GameData.VehicleUI(menu);
        GameData.EconomyListsUI(menu);
        GameData.ResearchUI(menu);
        foreach (var n in new[] { menu.menuControllerGeneral, menu.menuControllerAlerts })
            GameData.Pools(n.notificationPool, 4, ("Notification", GameData.NotificationPrefab), ("ThreatInformation", GameData.NotificationPrefab));
        GameData.Pools(menu.menuControllerMissionRewards.notificationPool, 4, ("MissionReward", GameData.MissionRewardPrefab));
        GameData.Pools(menu.menuControllerClickableObject.mccoObjectPooler, 4, ("ToggleButton", GameData.ToggleButtonPrefab));
        // The HUD's stat items, each with its own id (floating numbers are requested by id).
        var hud = menu.menuControllerHUD;
        hud.allStatUIItem = typeof(MenuControllerHUD).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.FieldType == typeof(HUDStatUIItem)).Select(f => (HUDStatUIItem)f.GetValue(hud)).Where(i => i != null).Distinct().ToList();
        for (int i = 0; i < hud.allStatUIItem.Count; i++) hud.allStatUIItem[i].id = i + 1;
        GameData.Tooltips(menu);
        // What the editor generates and saves in the scene: the build menu's buttons, one per building.
        menu.menuGenerator.ResetBuildingSelectionOrder();
        menu.menuGenerator.GenerateBuildingSelectionList();
        BuildingPanelUI(menu);
        GameData.CrewPanels(menu);
    }

    // A panel's canvases, each on a child named after its field, off until the code shows it.
    static void OwnCanvases(Component panel, params string[] fields)
    {
        foreach (var f in fields)
        {
            var canvas = Obj(f, panel.transform, typeof(Canvas)).GetComponent<Canvas>();
            canvas.enabled = false;
            panel.Set(f, canvas);
        }
    }

    // The tech tree screen: a tier group per tier, each with 7 rows × 3 columns of slots; a header per category.
    static void BuildTechTreeUI(MenuControllerTechTree tree)
    {
        tree.localisedHeaders = Enum.GetNames(typeof(TechTreeCategory)).Select(c => "_TechTreeCategory" + c).ToArray();
        for (int tier = 0; tier < GameData.TierBiomeRequirements.Length; tier++)
        {
            var group = Obj("TierGroup" + tier, tree.transform, typeof(TierGroupInfo)).GetComponent<TierGroupInfo>();
            group.tierNumber = tier; group.tierGroupLocalisationKey = "_TechTreeTier" + (tier + 1);
            for (int i = 0; i < 21; i++)
            {
                var slot = Obj("TechTreeSlot" + i, group.transform, typeof(TechTreeSlot)).GetComponent<TechTreeSlot>();
                slot.tierNumber = tier; slot.rowNumber = i % 7; slot.columnNumber = i / 7;
                slot.Items(11, "lines", "allLineImages");
                slot.stateColor = new List<Color> { Color.clear, Color.grey, Color.white, Color.green };
                group.slotPositions.Add(slot);
            }
            tree.tierGroupInfos.Add(group);
        }
        tree.Set("allTierGroupInfos", tree.tierGroupInfos.ToList());
    }

    static void BuildModEditor()
    {
        var root = Obj("ModEditor", null, typeof(ModSceneController), typeof(ModSceneInputController), typeof(ModEditorSceneReferenceController));
        root.GetComponent<ModSceneController>().persistantControllerPrefab = PersistentControllerPrefab;
        Obj("AssetModController", root.transform, typeof(AssetModController), typeof(TextAssetGenerator), typeof(MeshCombiner));
        Obj("ObjectModViewer", root.transform, typeof(ObjectModViewer), typeof(ModelLoader));
        Obj("ModEditorMenuController", root.transform, typeof(ModEditorMenuController));
        Obj("PrefabManager", root.transform, typeof(PrefabManager));
        var inv = Obj("ModSceneInventory", root.transform, typeof(ModSceneInventory), typeof(InventoryBase));
        inv.GetComponent<InventoryBase>().specificInventoryObject = GameData.ModInventoryItemPrefab;
        Obj("Main Camera", root.transform, typeof(Camera)).tag = "MainCamera";
        GameData.WireModEditor(root);
        Finish(new[] { root, GlobalVolume() }, t => persistentTypes.Contains(t) || HubType(t) || MenuType(t));
    }
}
