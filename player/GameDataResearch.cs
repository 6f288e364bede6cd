using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// Research, fauna genomes and cloning: the lab's science output, the genetics buildings, tech tree items of each kind
// (building unlock, upgrade, FlashBang/LongRangeScan unlocks; UV mode is in GameDataVehicles) and the tech tree panel's lists.
public static partial class GameData
{
    public static TechTreeUIObject TechTreeItemPrefab;
    public static GameObject GenomeItemPrefab;

    // The genetics buildings, with their modules as their prefabs hold them.
    static IEnumerable<BuildingPrefab> ResearchBuildings()
    {
        void Workers(BuildingModule b, int n, CrewSpecialistType specialist)
        {
            for (int i = 0; i < n; i++) b.buildingRoles.Add(new BuildingRole { roleType = RoleType.Workplace, specialistTypeRequired = specialist, buildingModule = b });
            b.requiresCrew = true; b.buildingRequiredSpecialistType = specialist;
        }
        yield return Building(BuildingTypesEnum.CloningLab, BuildingCategoryEnum.Genetics, 16, b =>
        {
            Workers(b, 2, CrewSpecialistType.Scientist);
            var lab = b.GetComponent<CloningLabModule>(); lab.numOfGenomeSlots = 4; lab.chanceOfSuccess = 80; lab.tempTimeToClone = 10;
        }, typeof(CloningLabModule));
        // The trap snaps onto a habitat and catches from the one it stands on (habitats are clickable objects, on that layer).
        yield return Building(BuildingTypesEnum.GenomeHunter, BuildingCategoryEnum.Genetics, 8, b =>
        {
            b.snapToResource = true; b.snapToType = SnapToType.Habitat;
            var trap = b.GetComponent<GenomeHuntingModule>(); trap.habitatRadius = 8; trap.habitatLayer = LayerMask.GetMask("ClickableObject");
            trap.Set("capturableRarities", AnimalRarityMask.Abundant | AnimalRarityMask.Common | AnimalRarityMask.Uncommon);
        }, typeof(GenomeHuntingModule));
        yield return Building(BuildingTypesEnum.ObservationTower, BuildingCategoryEnum.Genetics, 8, b =>
        {
            Workers(b, 1, CrewSpecialistType.Scientist);
            b.GetComponent<ObservationModule>().radius = 300; b.GetComponent<ObservationModule>().Set("minWaitTime", 5).Set("maxWaitTime", 10);
        }, typeof(ObservationModule));
        // The stabiliser keeps the habitats within 40 m populated: its area of effect hands them to it (a listener the prefab holds),
        // and it holds them once a scientist works it (it listens for working from the end of its construction on).
        yield return Building(BuildingTypesEnum.MarineStabiliser, BuildingCategoryEnum.Genetics, 8, b =>
        {
            Workers(b, 1, CrewSpecialistType.Scientist);
            b.objectAreaOfEffect = Obj("AreaOfEffect", b.transform);
            Area(b, 40).AOEHabitatEvent.AddPersistentListener(b.GetComponent<StabiliserModule>(), nameof(StabiliserModule.GetAllAOEHabitats));
        }, typeof(StabiliserModule), typeof(AreaOfEffectModule));
    }

    static readonly Dictionary<string, (ResourceType, int)[]> ResearchBuildingCosts = new()
    {
        ["CloningLab"] = new[] { (ResourceType.Iron, 15), (ResourceType.QuartzGlass, 10) },
        ["GenomeHunter"] = new[] { (ResourceType.Iron, 5) },
        ["ObservationTower"] = new[] { (ResourceType.Iron, 8), (ResourceType.QuartzGlass, 4) },
        ["MarineStabiliser"] = new[] { (ResourceType.Iron, 10), (ResourceType.Concrete, 5) },
    };

    // After the tech tree's building unlocks: the lab's output, an upgrade, and the items whose unlocks do the work.
    static void BuildResearch()
    {
        // The alert for a newly caught species shows its genome: the notification's fauna panel is a genome list item.
        // A finished clone's alert shows the new crew member's colours and trait on its cloning panel (images up to 8).
        var alerts = (InventoryItem[])NotificationPrefab.GetComponent<NotificationUIItem>().Get("outcomePanelInventories");
        Serialized(alerts[0].gameObject.AddComponent<FaunaInventoryItem>());
        Engine.Asset(() => alerts[2].Items(9, "imagesItems"));
        foreach (var c in HabitatPrefab.GetComponentsInChildren<Collider>(true)) c.gameObject.layer = LayerMask.NameToLayer("ClickableObject");
        // What the lights find a habitat by (as a deposit's collider): tagged Habitat, on the resource layer.
        var lightHit = Obj("HabitatCollider", HabitatPrefab.transform, typeof(BoxCollider));
        lightHit.tag = "Habitat"; lightHit.layer = ResourceLayer; lightHit.GetComponent<BoxCollider>().size = new Vector3(12, 100, 12); // as tall as the box a habitat is placed by,
        lightHit.GetComponent<BoxCollider>().center = new Vector3(0, -46, 0); // reaching 4 m up (as a deposit's): a trap standing on it (5 m up) takes a click
        Prefabs.buildings.First(b => b.buildingModule.buildingType == BuildingTypesEnum.BasicResearchLab).gameObject.GetComponent<ResearchModule>().Set("baseSciencePerDay", 10f);
        var items = TechTree.techTreeItems;
        T Item<T>(string name, TechTreeItemType type, TechTreeCategory category, int tier, float cost, params TechTreeUnlock[] unlocks) where T : TechTreeItem => Asset<T>("TechTree" + name, i =>
        {
            i.techTreeItemType = type; i.techTreeCategory = category; i.techTreeTierNum = tier; i.itemID = items.Count; i.sciencePointCostToUnlock = cost;
            i.techTreeRowNumber = items.Count(x => x.techTreeCategory == category && x.techTreeTierNum == tier); i.techTreeColumnNumber = 0;
            i.itemState = ItemState.Available; i.unlockRequiredForAchievement = true;
            i.itemName = "_TechTree" + name + "Name"; i.itemShortDescription = "_TechTree" + name + "Short"; i.itemDetailedDescription = "_TechTree" + name + "Description";
            i.prerequisiteTechTreeItems = new List<TechTreeItem>(); i.techTreeUnlock = unlocks;
            items.Add(i);
        });
        void Unlock(BuildingTypesEnum building, float cost)
        {
            var i = Item<TechTreeUnlockItem>(building.ToString(), TechTreeItemType.Unlock, TechTreeCategory.ResearchGenetics, 0, cost);
            i.buildingType = building; i.buildingCategoryType = Prefabs.buildings.First(b => b.buildingModule.buildingType == building).buildingModule.buildingCategory; i.buildingLocalisationKey = "_Building" + building;
        }
        Unlock(BuildingTypesEnum.GenomeHunter, 10); Unlock(BuildingTypesEnum.ObservationTower, 15); Unlock(BuildingTypesEnum.MarineStabiliser, 20);
        Item<TechTreeItem>("Genetics", TechTreeItemType.Default, TechTreeCategory.ResearchGenetics, 0, 30, Asset<BuildingUnlock>("CloningLabUnlock", u => u.buildingType = BuildingTypesEnum.CloningLab));
        var upgrade = Item<TechTreeUpgradeItem>("LabEfficiency", TechTreeItemType.Upgrade, TechTreeCategory.ResearchGenetics, 0, 25);
        upgrade.techTreeUpgradeType = TechTreeUpgradeType.Standard; upgrade.techTreeUpgradeCategory = TechTreeUpgradeCategory.Percentage;
        upgrade.buildingToUpgrade = BuildingTypesEnum.BasicResearchLab; upgrade.upgradeMultiplier = 2; upgrade.multiplierDescriptionValue = "100%";
        Item<TechTreeItem>("FlashBang", TechTreeItemType.Default, TechTreeCategory.Exploration, 0, 20, Asset<FlashBangUnlock>("FlashBangUnlock"));
        Item<TechTreeItem>("LongRangeScan", TechTreeItemType.Default, TechTreeCategory.Exploration, 0, 20, Asset<LongRangeScanUnlock>("LongRangeScanUnlock"));
        foreach (var a in new[] { BuildingTypesEnum.AdvancedResearchMultiplierAttachmentModule, BuildingTypesEnum.IronResearchModule, BuildingTypesEnum.UVAttachmentModule, BuildingTypesEnum.AutomationModule, BuildingTypesEnum.ExtractorEfficencyAttachmentModule,
            BuildingTypesEnum.CloningUsesAttachmentModule, BuildingTypesEnum.CloningSlotsAttachmentModule, BuildingTypesEnum.CloningLifespanAttachmentModule, BuildingTypesEnum.MarineRestorator }) Unlock(a, 5); // the attachments, after the lab upgrade (its id is its place)
        foreach (var p in Prefabs.buildings.Where(p => p.techTreeItem == null))
            p.techTreeItem = items.OfType<TechTreeUnlockItem>().FirstOrDefault(i => i.buildingType == p.buildingModule.buildingType);
        // A genome in the cloning lists: a list item with every indicator, button, image and text it indexes, and its genome view.
        GenomeItemPrefab = Engine.Asset(() =>
        {
            var go = UIItem<InventoryItem>("GenomeItem");
            go.GetComponent<InventoryItem>().Items(Enum.GetNames(typeof(InventoryImageData)).Length, "imagesItems").Items(Enum.GetNames(typeof(InventoryButtonData)).Length, "buttons")
                .Items(Enum.GetNames(typeof(InventoryTextData)).Length, "textItems", "textItemsTMP");
            var genome = Serialized(go.AddComponent<FaunaInventoryItem>());
            Parts(genome, genome); // its texts, images and flags (the count of a species' genomes among them)
            go.GetComponent<InventoryItem>().inventoryItemSelectionButtonBehavior = Serialized(go.AddComponent<SharedButtonBehaviour>()); // a click on the line picks it (a trap's bait)
            // In the cloning lists its buttons add the genome to the lab's batch (the genome list) or take it out (the batch list).
            var hover = go.AddComponent<GenomeHoverInfo>().Set("inventoryItem", go.GetComponent<InventoryItem>());
            go.GetComponent<InventoryItem>().buttons[(int)InventoryButtonData.Submit].onClick.AddPersistentListener(hover, nameof(GenomeHoverInfo.AddAnimal));
            go.GetComponent<InventoryItem>().buttons[(int)InventoryButtonData.RemoveFromSelection].onClick.AddPersistentListener(hover, nameof(GenomeHoverInfo.RemoveAnimal));
            return go;
        });
        TechTreeItemPrefab = Engine.Asset(() =>
        {
            var go = Obj("TechTreeItem", null, typeof(RectTransform), typeof(TechTreeUIObject));
            Scenes.FinishPrefab(go);
            return go.GetComponent<TechTreeUIObject>();
        });
    }

    // A panel's parts held in a plain serializable class: each image, text and object a blank child of the panel.
    static void Parts(Component panel, object part)
    {
        foreach (var f in part.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
        {
            var t = f.FieldType;
            if (f.GetValue(part) != null || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.Assembly == typeof(GameController).Assembly)) continue;
            var go = Obj(f.Name, panel.transform, typeof(RectTransform));
            f.SetValue(part, t == typeof(GameObject) ? go : go.AddComponent(t == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : t));
        }
    }

    // A genome list's own list base, on its object (the base finds the list beside it when it wakes), making genome items (or the given ones).
    static InventoryBase GenomeList(Component list, GameObject item = null)
    {
        var go = list.gameObject; bool active = go.activeSelf;
        go.SetActive(false);
        var b = Serialized(go.AddComponent<InventoryBase>());
        b.specificInventoryObject = item ?? GenomeItemPrefab; b.inventoryParent = go;
        go.SetActive(active);
        return b;
    }

    /// <summary>What the main scene holds for genetics: a clone's time (in cloning ticks).</summary>
    public static void SetupResearch(IList<GameObject> roots)
    {
        roots.Select(r => r.GetComponentInChildren<CloningManager>(true)).First(c => c != null).Set("defaultTimeToClone", 30f);
    }

    // The tech tree panel's description lists, as many as a building shows: its costs, crew slots (each with its panels,
    // images and two buttons) and functions. Made after the scene's parts are completed, so that its buttons stay its own.
    // The cloning screen is one panel, closed until it is opened.
    public static void ResearchUI(MenuController menu)
    {
        var cloning = menu.menuControllerCloning;
        cloning.cloningLabPanel = cloning.cloningPanel; cloning.cloningPanel.SetActive(false);
        cloning.selectedFishForBatchInventory.Set("isSelectedAnimalPanel", true); // the batch list: its lines' buttons take genomes out
        // The sequence's bars (chance of success, mutation, lifespan): per value a coloured slider (0-100), its frame and a divider.
        GameObject Bar(string name, params Type[] parts) => Engine.Asset(() =>
        {
            var go = Obj(name, null, new[] { typeof(RectTransform), typeof(UnityEngine.UI.Slider) }.Concat(parts).ToArray());
            go.GetComponent<UnityEngine.UI.Slider>().maxValue = 100;
            if (go.GetComponent<StackedBarSlider>() is { } bar)
            {
                bar.slider = go.GetComponent<UnityEngine.UI.Slider>(); bar.image = bar.slider.fillRect.GetComponent<UnityEngine.UI.Image>();
                bar.bg = Obj("Background", go.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>(); bar.toolTipModule = go.GetComponent<ToolTipModule>();
            }
            return go;
        });
        var (slider, frame, divider) = (Bar("StackedBarSlider", typeof(StackedBarSlider), typeof(ToolTipModule)), Bar("StackedBarFrame"), Engine.Asset(() => Obj("StackedBarDivider", null, typeof(RectTransform))));
        foreach (var bars in menu.transform.root.GetComponentsInChildren<StackedProgressBar>(true)) (bars.sliderPrefab, bars.framePrefab, bars.dividerPrefab) = (slider, frame, divider);
        foreach (var genomes in menu.transform.root.GetComponentsInChildren<FishInventory>(true)) genomes.inventoryBase = GenomeList(genomes);
        foreach (var genomes in menu.transform.root.GetComponentsInChildren<SortedAnimalListInventory>(true)) genomes.inventoryBase = GenomeList(genomes);
        foreach (var genomes in menu.transform.root.GetComponentsInChildren<FaunaTrapInventory>(true)) genomes.inventoryBase = GenomeList(genomes); // a trap's bait
        // A lab's clones: the last clone's card and the batch list's cards, with the images CloneBatchInventory fills.
        var cloneCard = Engine.Asset(() => UIItem<InventoryItem>("CloneItem").GetComponent<InventoryItem>().Items(9, "imagesItems").gameObject);
        cloning.cloneBatchInventory.inventoryBase.specificInventoryObject = cloneCard;
        cloning.Set("lastCloneItem", UnityEngine.Object.Instantiate(cloneCard, cloning.cloneBatchInventory.transform).GetComponent<InventoryItem>());
        foreach (var outcomes in menu.transform.root.GetComponentsInChildren<CrewOutcomeInventroy>(true)) // an icon per specialist type
        {
            outcomes.Items(Enum.GetNames(typeof(CrewSpecialistType)).Length, "crewIcons", "crewIconTooltips");
            foreach (var tip in outcomes.GetComponentsInChildren<ToolTipModule>(true)) tip.tooltipStyle = ToolTipStyle.Simple; // the header holds the chance in words
            foreach (var icon in outcomes.GetComponentsInChildren<CrewIcon>(true)) icon.Set("text", Obj("Text", icon.transform, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>());
        }
        foreach (var population in menu.transform.root.GetComponentsInChildren<GeneticSequencePopulation>(true)) // the clones to expect, per specialist type
            foreach (var icon in population.Items(Enum.GetNames(typeof(CrewSpecialistType)).Length, "crewPopulation").GetComponentsInChildren<CrewIcon>(true)) Parts(icon, icon);
        // A trap's panel shows the caught species' card (a bait card of its own).
        foreach (var fish in menu.transform.root.GetComponentsInChildren<CapturingFishUI>(true))
        {
            var card = Obj("FishBasicInfo", fish.transform, typeof(RectTransform), typeof(SelectedBaitUI));
            Scenes.FinishPrefab(card);
            fish.fishInformation.Set("fishBasicInfo", card.GetComponent<SelectedBaitUI>());
            foreach (var part in new object[] { fish.fishInformation, fish.capturing, fish.habitatHealth }) Parts(fish, part);
        }
        // The ruined hub's lab panel: its three sample slots, its progress, and the species to take a sample of (a line's button picks one).
        var sample = Engine.Asset(() => { var go = UIItem<InventoryItem>("SampleItem"); go.GetComponent<InventoryItem>().inventoryItemSelectionButton = go.GetComponent<InventoryItem>().buttons[0]; return go; });
        var ruin = (DestroyedLabCanvas)menu.menuControllerClickableObject.Get("destroyedLabCanvas");
        foreach (var slot in ruin.Items(3, "sampleItems").Items(1, "researchProgressFill").GetComponentsInChildren<DestroyedLabSampleItem>(true)) Parts(slot, slot);
        var samples = (RestoredLabSampleInventory)ruin.Get("inventory");
        UnityEngine.Object.DestroyImmediate(((Component)samples.Get("destroyedLabCanvas")).gameObject); // the list lies in the panel, not in a blank panel of its own
        samples.Set("destroyedLabCanvas", ruin).inventoryBase = GenomeList(samples, sample);
        // A clicked habitat's panel: its name, species and population, and its health.
        foreach (var habitat in menu.transform.root.GetComponentsInChildren<SelectedHabitat>(true))
            foreach (var part in new object[] { habitat.surroundingElements, habitat.topRowElements, habitat.bottomRowElements }) Parts(habitat, part);
        foreach (var health in menu.transform.root.GetComponentsInChildren<HabitatHealth>(true))
            foreach (var part in new object[] { health.healthStatus, health.healthSlider }) Parts(health, part);
        var tree = menu.menuControllerTechTree;
        tree.Items(Enum.GetNames(typeof(ResourceType)).Length, "buildingCostBehaviours").Items(8, "internalCrewSlots", "buildingFunctionUIItems");
        foreach (var slot in tree.GetComponentsInChildren<InternalCrewAssignment>(true)) slot.Items(3, "images", "gameObjects").Items(2, "buttons");
        // A tech tree slot holds no item until the tree spawns one into it (not a blank part of its own).
        foreach (var slot in tree.GetComponentsInChildren<TechTreeSlot>(true).Where(s => s.techTreeUIObject != null)) { UnityEngine.Object.DestroyImmediate(slot.techTreeUIObject.gameObject); slot.techTreeUIObject = null; }
    }
}
