using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game and a new colony, then drives it only through Play's typed commands,
/// so stocks and buildings start from a new colony's.
/// </summary>
public class BuildingTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;
    static MenuControllerClickableObject Panel => SR.menuController.menuControllerClickableObject;
    /// <summary>
    /// The resource's enum value indexes allResources, so the enum's order must match the array's.
    /// </summary>
    static float Stock(ResourceType type) => SR.resourceController.allResources[(int)type];

    [Fact]
    public void AClickSelectsABuildingAChosenOneIsPlacedAndBuiltAndPoweredOffAndOnAndDemolishedWithARefund()
    {
        Play.Start();
        Play.NewGame();
        var hub = SR.buildingManager.centralHubModule;
        Play.PointAt(hub.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(hub, SR.clickController.ClickedBuildingModule);
        Assert.True(Panel.buildingPanels[19].activeSelf); // the hub's panel, with its grids
        Assert.Equal("A", ((TMPro.TextMeshProUGUI)Kit.Get(Panel, "centralHubPowerGrid")).text);

        // The build menu (key B), its first category's title, then its population category; living quarters' button hovered shows their name, description and cost.
        var build = SR.menuController.menuControllerBuilding;
        Play.Type("key B");
        Assert.Equal("Life Support", build.selectedBuildingCategoryText.text); // the first category's title
        Play.Type("call MenuControllerBuilding.SwapBuildingPanelCategory 7", "call BuildingSelectionBehaviour[Construct Building Button: LivingQuarters].HoverFunctionality true");
        // The two costs are concrete then steel, in the order of buildingCostBehaviours. The stock
        // and refund checks below expect the same 10 and 5.
        Assert.Equal(new[] { "Population", "Living Quarters", "Houses eight crew members.", "10", "5" }, new[] { build.selectedBuildingCategoryText.text,
            build.buildingHeaderText.text, build.buildingDescriptionText.text, build.buildingCostBehaviours[0].resourceAmountText.text, build.buildingCostBehaviours[1].resourceAmountText.text });

        // Choose living quarters in the build menu, turn them, place them where the pointer is; right click ends placing.
        float concrete = Stock(ResourceType.Concrete), steel = Stock(ResourceType.Steel);
        // 56 m east of the hub at the hub's height. Hub at (0, 8, 0) gives (56, 8, 0).
        var site = hub.transform.position + new Vector3(56, 0, 0);
        Play.Type("call BuildingSelectionBehaviour[Construct Building Button: LivingQuarters].SetSpawnBuilding", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.ObjectToPlace, SR.objectPlacement.ObjectToPlaceState);
        var names = SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList.Where(b => b.isActiveAndEnabled).Select(b => b.buildingSelectionNameText.text).ToList();
        Assert.Contains("Living Quarters", names);
        Assert.All(names, n => Assert.Matches("^[A-Z][a-z]", n)); // each shown button holds its building's name, not its key
        Play.PointAt(site + Vector3.down * 12, 0.5f); // the ground there, 12 m under the hub's centre
        Play.Type("key R", "wait 0.5");
        // One R press leaves the model at -90° about the vertical, which eulerAngles reports as
        // 270. The check is to one decimal place.
        Assert.Equal(270, SR.objectPlacement.buildingModule.buildingAssets.transform.eulerAngles.y, 1);
        Assert.True(SR.objectPlacement.isBuildingPlacementValid);
        Play.Type("key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.NoPlacement, SR.objectPlacement.ObjectToPlaceState);
        // Single also proves placing made exactly one living quarters.
        var quarters = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.LivingQuarters);
        // The placed position may differ from the pointed one, so only nearness is checked.
        Assert.True(Vector3.Distance(quarters.transform.position, site) < 12);

        // A construction drone takes the cost from the stockpile and starts building.
        Play.Type("key 3", "wait 12");
        // Exact equality: the whole cost is taken from the stockpile, not part of it.
        Assert.Equal(concrete - 10, Stock(ResourceType.Concrete));
        Assert.Equal(steel - 5, Stock(ResourceType.Steel));
        Assert.Contains(quarters.constructionUnits, u => u.submarineType == SubmarineType.ConstructionDrone);

        // Refused on top of another building.
        Play.Type("key 1", "call BuildingSelectionBehaviour[Construct Building Button: LivingQuarters].SetSpawnBuilding", "wait 0.5");
        Assert.False(PlaceableAt(quarters.transform.position + Vector3.down * 12));
        Play.Type("key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        // Still one, so the refused click created nothing.
        Assert.Single(SR.buildingManager.buildingModules, b => b.buildingType == BuildingTypesEnum.LivingQuarters);
        var alerts = SR.menuController.menuControllerAlerts.notificationContentParent.GetComponentsInChildren<TMPro.TMP_Text>();
        Assert.Contains(alerts, t => t.text == "This building can't be placed here"); // the alert shows its text, not its key

        // Select it and demolish it: its cost comes back.
        Play.PointAt(quarters.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(quarters, Panel.CurrentBuildingModule);
        // Powering down sets both flags; powering up restores both.
        Play.Type("call MenuControllerClickableObject.OnClickPowerToggle false");
        Assert.True(quarters.buildingManuallyPoweredDown);
        Assert.False(quarters.BuildingActivityToggle);
        Play.Type("call MenuControllerClickableObject.OnClickPowerToggle true");
        Assert.False(quarters.buildingManuallyPoweredDown);
        Assert.True(quarters.BuildingActivityToggle);
        // The demolish button's hover lists what demolishing returns: the whole cost, as the quarters are not yet built.
        Play.Type("call ToolTipModule[BuildingDestroy].GetToolTipModule");
        // Only active tooltip rows are read. Each row reads as name, a space, then amount.
        Assert.Equal(new[] { "Concrete 10", "Steel 5" }, SR.persistantController.toolTipManager.toolTipInfoItems.Where(i => i.gameObject.activeSelf).Select(i => i.infoText.text + " " + i.infoAmount.text));
        Play.Type("call MenuControllerClickableObject.OnClickDestroyBuilding", "key 3", "wait 5");
        // Unity's overloaded == reports a destroyed object as null while the C# reference is still
        // set, so Assert.Null would not do here.
        Assert.True(quarters == null);
        // Stocks return exactly to their values before placing: a full refund.
        Assert.Equal(concrete, Stock(ResourceType.Concrete));
        Assert.Equal(steel, Stock(ResourceType.Steel));

        // An attachment chosen in the build menu and clicked onto a lab snaps to its slot and adds its science a day to the lab's.
        var lab = Play.PlaceNearHub(BuildingTypesEnum.BasicResearchLab, new Vector3(56, 0, 0));
        Play.Type("set DeveloperMode.instantBuildMode true", "call BuildingSelectionBehaviour[Construct Building Button: RatePerDayAttachmentModule].SetSpawnBuilding", "wait 0.5");
        Play.PointAt(lab.transform.position, 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        // Exactly one attachment, and of the research type.
        var attachment = Assert.IsType<ResearchAttachmentModule>(Assert.Single(lab.attachmentModules));
        // Exact equality: the attachment takes the slot's snap point, the first slot being free.
        Assert.Equal(lab.researchModule.attachmentSlots[0].snapPoint.transform.position, attachment.transform.position);
        Assert.Equal(5, lab.researchModule.attachmentFlatRate);

        // The other attachments, researched, each chosen in the build menu and clicked onto its building's slot or beside it at a connection
        // point of its (on a cell as high as the building, the pointer on the ground there, 12 m under its centre); demolished, each takes its effect away.
        foreach (var item in GameData.TechTree.techTreeItems.OfType<TechTreeUnlockItem>().Where(i => i.name.Contains("Module") || i.name.EndsWith("Restorator"))) Play.Type($"call TechTreeController.ResearchTechnology {item.itemID}");
        // The lab's second slot: iron turned into research data. The rate attachment demolished takes its science away, and the
        // module multiplier snaps to the slot it freed.
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Iron} 10");
        var sink = Play.Attach("IronResearchModule", lab, Vector3.zero);
        Assert.Equal(lab.researchModule.attachmentSlots[1].snapPoint.transform.position, sink.transform.position);
        // Read before demolishing, so the rise in data and fall in iron happen while the sink
        // runs.
        float iron = Stock(ResourceType.Iron), data = SR.techTreeController.TotalResearchData;
        Play.Demolish(attachment.attachmentBuildingModule);
        Assert.Equal(0, lab.researchModule.attachmentFlatRate);
        // The message shows both values if the check fails.
        Assert.True(Stock(ResourceType.Iron) < iron && SR.techTreeController.TotalResearchData > data, $"iron {iron} -> {Stock(ResourceType.Iron)}, data {data} -> {SR.techTreeController.TotalResearchData}");
        // Demolishing the rate attachment freed the first slot, so the multiplier goes there
        // rather than to the third.
        var multiplier = Play.Attach("AdvancedResearchMultiplierAttachmentModule", lab, Vector3.zero);
        Assert.Equal(lab.researchModule.attachmentSlots[0].snapPoint.transform.position, multiplier.transform.position);
        Assert.Equal(2, lab.researchModule.moduleMultiplier);
        Play.Demolish(multiplier);
        Assert.Equal(0, lab.researchModule.moduleMultiplier);

        // Beside a generator its generalists' roles are automated; beside the hub extraction is raised.
        var generator = Play.PlaceNearHub(BuildingTypesEnum.FuelBurningGenerator, new Vector3(56, 0, -56));
        // The pointer is on the ground 12 m under the centre and 14 m east. The attachment snaps
        // to the connection point 12 m east at the building's height: x 14 becomes 12, y -12
        // becomes 0.
        var automation = Play.Attach("AutomationModule", generator, new Vector3(14, -12, -4));
        Assert.Equal(generator.transform.position + new Vector3(12, 0, -4), automation.transform.position);
        Assert.All(generator.buildingRoles, r => Assert.True(r.IsAutomated));
        float extraction = SR.productionManager.globalExtractionMultiplier;
        var extractor = Play.Attach("ExtractorEfficencyAttachmentModule", hub, new Vector3(22, -12, -4));
        // Each efficiency attachment adds 0.5 to the global multiplier; demolishing it takes the
        // 0.5 back.
        Assert.Equal(extraction + 0.5f, SR.productionManager.globalExtractionMultiplier);
        Play.Demolish(automation);
        Assert.All(generator.buildingRoles, r => Assert.False(r.IsAutomated));
        Play.Demolish(extractor);
        Assert.Equal(extraction, SR.productionManager.globalExtractionMultiplier);

        // A cloning lab's three: cloning success, a genome slot, the clones' lifespan.
        var cloning = Play.PlaceNearHub(BuildingTypesEnum.CloningLab, new Vector3(-40, 0, -56)).cloningLabModule;
        // Read before attaching, so the slot attachment's +1 shows.
        int slots = cloning.CurrentUnlockedSlots;
        // East, north and west of the lab, each on a different connection point.
        Play.Attach("CloningUsesAttachmentModule", cloning.buildingModule, new Vector3(14, -12, -4));
        Play.Attach("CloningSlotsAttachmentModule", cloning.buildingModule, new Vector3(-4, -12, 14));
        var lifespan = Play.Attach("CloningLifespanAttachmentModule", cloning.buildingModule, new Vector3(-14, -12, -4));
        Assert.Equal((5, slots + 1, 3), (cloning.additionalPotency, cloning.CurrentUnlockedSlots, cloning.attachedModules.Count));
        Assert.Single(cloning.additionalLifespanModules);
        Play.Demolish(lifespan);
        Assert.Empty(cloning.additionalLifespanModules);

        // A light's UV attachment: with UV mode researched and on, the light shines UV.
        var light = Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, new Vector3(-40, 0, 0));
        // Attached before UV is researched and switched on; the check comes after both.
        Play.Attach("UVAttachmentModule", light, Vector3.zero);
        Play.Type($"call TechTreeController.ResearchTechnology {GameData.TechTree.techTreeItems.OfType<UVModeUnlockUpgrade>().Single().itemID}", "call MenuControllerThreat.SetUVMode", "wait 0.5");
        Assert.Equal(LightType.UV, light.lightModule.DeterminCurrentLightType());
    }

    /// <summary>Whether the building being placed can go where the pointer glides to.</summary>
    static bool PlaceableAt(Vector3 world)
    {
        Play.PointAt(world, 0.5f);
        Play.Type("wait 0.5");
        return SR.objectPlacement.isBuildingPlacementValid;
    }

    /// <summary>
    /// Drops the height and scales to length 1. A vector straight up or down gives zero, as Unity's
    /// normalized does for tiny vectors.
    /// </summary>
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z).normalized;

    [Fact]
    public void ACrewMemberAndALitDepositOpenTheirPanelsALightLightsItsAreaForBuildingsAndLightsAreDuplicatedAndCycled()
    {
        Play.Start();
        Play.NewGame();
        var hub = SR.buildingManager.centralHubModule;

        // A crew member walking out to a farm (placed, joined by a tunnel and staffed as the crew list's assign button does it) is clicked: their panel shows them.
        var farm = Play.PlaceNearHub(BuildingTypesEnum.LowQualityFarm, new Vector3(0, 0, -56));
        Play.DrawTunnel(hub, farm);
        var worker = SR.crewManager.allCrew[0];
        // True means the crew member was assigned; the flag is passed as the crew list's assign
        // button passes it.
        Assert.True(SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(worker, farm.buildingRoles[0], true));
        while (worker.crewObject.transform.position.z > hub.transform.position.z - 30) Play.Type("wait 0.5"); // in the tunnel, between its end pieces
        // Raised 1 m so the ray hits the crew member's body, not the ground.
        Play.PointAt(worker.crewObject.transform.position + Vector3.up);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Same(worker, Kit.Get(Panel, "currentCrewModule"));
        // StartsWith: the panel's name text may hold more than the first name.
        Assert.StartsWith(worker.crewFirstName, ((TMPro.TextMeshProUGUI)Kit.Get(Panel, "generalNameText")).text);
        Assert.Equal("Walking to a building", ((UnityEngine.UI.Text)Kit.Get(Panel, "crewStatusText")).text);
        // The map opened and closed twice (key M) leaves the UI and its full-screen menus on.
        Play.Type("key M", "wait 0.5", "key M", "wait 0.5", "key M", "wait 0.5", "key M", "wait 0.5");
        Assert.True(Panel.transform.parent.gameObject.activeInHierarchy && SR.menuController.menuControllerFullscreenMenus.isActiveAndEnabled);
        Assert.True(Play.Print<bool>("Canvas[UICanvas].enabled")); // the map's sub-panels switch their own canvases, not the UI's

        // A power line costs copper, which the colony has none of: choosing it places nothing, and an alert says so.
        Assert.Equal(0, Stock(ResourceType.Copper));
        Play.Type("call BuildingSelectionBehaviour[Construct Building Button: PowerLine].SetSpawnBuilding", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.NoPlacement, SR.objectPlacement.ObjectToPlaceState);
        Assert.Null(SR.objectPlacement.instantiatedObject);
        Assert.Contains(SR.menuController.menuControllerAlerts.notificationContentParent.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "Not enough resources to build Power Line");

        // The camera moves right; a deposit in view out of the hub's light can't be opened.
        Play.Type("hold D 2");
        // A small deposit within 200 m whose camera ray hits it first, so a click reaches it.
        // First throws if none is in view after the camera move.
        var deposit = SR.resourceManager.resourceList.Where(r => !r.isLargeResourceDeposit && Vector3.Distance(r.transform.position, hub.transform.position) < 200).First(r =>
        {
            var ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(r.transform.position));
            return Physics.Raycast(ray, out var hit, 2000, SR.clickController.terrainBuildingClickableLayerMask) && hit.collider.GetComponentInParent<Resource>() == r;
        });
        Play.PointAt(deposit.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.False(deposit.Lit);
        // An unlit deposit's click does not switch the panel to the resource view.
        Assert.NotEqual(Panel.UpdateResourceUI, Panel.currentPanelUpdate);

        // A light is placed where its light reaches the hub's, not beyond; built, it lights the deposit, which then opens its panel.
        var dir = Flat(deposit.transform.position - hub.transform.position);
        Play.Type("call BuildingSelectionBehaviour[Construct Building Button: IncandescentLight].SetSpawnBuilding", "wait 0.5");
        // 170 m out the new light's reach misses the hub's; 140 m out it meets it.
        Assert.False(PlaceableAt(hub.transform.position + dir * 170));
        Assert.True(PlaceableAt(hub.transform.position + dir * 140));
        Play.Type("set DeveloperMode.instantBuildMode true", "key Mouse0", "wait 0.5", "key Mouse1", "set DeveloperMode.instantBuildMode false", "wait 3"); // built at once: the drones' building is the placing job's
        var light = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.IncandescentLight);
        Assert.True(deposit.Lit);
        Play.PointAt(deposit.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Same(deposit, SR.clickController.clickedResource);
        Assert.Equal(Panel.UpdateResourceUI, Panel.currentPanelUpdate);
        Assert.Equal(deposit.objectName, ((SelectedObjectUI)Kit.Get(Panel, "selectedObjectUI")).objectName.text);

        // Living quarters need light: beside the new light they can be placed, out in the dark not.
        var side = Vector3.Cross(Vector3.up, dir);
        Play.Type("call BuildingSelectionBehaviour[Construct Building Button: LivingQuarters].SetSpawnBuilding", "wait 0.5");
        // 24 m beside the new light is lit; 150 m beside the hub is not.
        Assert.True(PlaceableAt(light.transform.position + side * 24));
        Assert.False(PlaceableAt(hub.transform.position + side * 150));
        // Right click ends placing the quarters before the light is duplicated.
        Play.Type("key Mouse1", "wait 0.5");

        // LeftControl and a click on the light: another one to place, put down beside it.
        Play.PointAt(light.transform.position + Vector3.up * 4);
        // Both keys are sent together, so LeftControl is held during the click.
        Play.Type("key LeftControl Mouse0", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.ObjectToPlace, SR.objectPlacement.ObjectToPlaceState);
        Assert.Equal(BuildingTypesEnum.IncandescentLight, SR.objectPlacement.buildingModule.buildingType);
        // 40 m on the other side, away from where the quarters were tried.
        Play.PointAt(light.transform.position - side * 40, 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        var second = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.IncandescentLight && b != light);

        // With the first light selected, cycling selects the other one.
        Play.PointAt(light.transform.position + Vector3.up * 4);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Same(light, SR.clickController.ClickedBuildingModule);
        Play.Type("call MenuControllerClickableObject.CycleBuildingsOfType true", "wait 0.5");
        // With only two lights, cycling from one must land on the other.
        Assert.Same(second, SR.clickController.ClickedBuildingModule);
        Assert.Same(second, Panel.CurrentBuildingModule);
    }

    /// <summary>
    /// Aims 4 m above the base so the click hits the building rather than the terrain.
    /// </summary>
    static void Click(BuildingModule building)
    {
        Play.PointAt(building.transform.position + Vector3.up * 4);
        Play.Type("key Mouse0", "wait 0.5");
    }

    [Fact]
    public void TagsShowWhatABuildingLacksWithTheirTooltipPriorityIsSetAndDamagedBuildingsAreRepairedAutomaticallyOrByHand()
    {
        Play.Start();
        Play.NewGame();
        var quarters = Play.PlaceNearHub(BuildingTypesEnum.LivingQuarters, new Vector3(48, 0, 0)); // placed as the placing job does
        var hubAt = SR.buildingManager.centralHubModule.transform.position;
        bool InView(Vector3 p) // no hill between the camera and it
        {
            var ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(p));
            return !Physics.Raycast(ray, out var hill, 2000, SR.clickController.terrainLayerMask) || hill.distance > Vector3.Distance(ray.origin, p);
        }
        // The first offset whose point 4 m above the ground has no hill in front of it. First
        // throws if all five are hidden.
        var farm = Play.PlaceNearHub(BuildingTypesEnum.LowQualityFarm, new[] { new Vector3(0, 0, -48), new Vector3(-48, 0, 0), new Vector3(80, 0, 0), new Vector3(-40, 0, -40), new Vector3(96, 0, -32) }
            .First(o => InView(hubAt + o + Vector3.up * 4)));
        var oxygen = Play.PlaceNearHub(BuildingTypesEnum.OxygenGenerator, new Vector3(0, 0, 48));
        // Time for the status tags to appear.
        Play.Type("wait 2");

        // The farm has no crew, the oxygen generator no power line: each shows its tag.
        var tags = SR.statusTagController.tagDictionary;
        // The key is a Tuple of object and TagType, so the building is cast to object to build an
        // equal key.
        TagGroup Tags(BuildingModule b) => tags[System.Tuple.Create((object)b, TagType.Building)];
        Assert.Contains(Tags(farm).statusTagList, t => t.tagStatus == SubTagTypes.RequiresCrew);
        Assert.Contains(Tags(oxygen).statusTagList, t => t.tagStatus == SubTagTypes.PowerlineRequired);
        // Hovering the farm's tag, then the oxygen generator's, shows its tooltip in words.
        var tips = SR.persistantController.toolTipManager;
        foreach (var (building, text) in new[] { (farm, "No crew"), (oxygen, "No power line") })
        {
            // Exactly one active tooltip module in the tag, the one showing the current lack.
            var tip = Assert.Single(Tags(building).uiTag.GetComponentsInChildren<ToolTipModule>(), m => m.gameObject.activeSelf);
            // The module is named by its position among all ToolTipModules, inactive ones
            // included.
            Play.Type($"call ToolTipModule[{System.Array.IndexOf(Object.FindObjectsOfType(typeof(ToolTipModule), true), tip)}].GetToolTipModule");
            Assert.Same(tip, tips.currentToolTipModule);
            Assert.True(tips.toolTipParent.gameObject.activeSelf);
            Assert.Equal(text, tips.toolTipHeaderTMP.text);
        }

        // The farm's priority set high from its panel's list.
        Click(farm);
        Assert.Same(farm, Panel.CurrentBuildingModule);
        Play.Type("call BuildingPriorityUI.dropdown.onValueChanged.Invoke 0");
        // The dropdown's first entry sets a user priority of 2.
        Assert.Equal(2, farm.userPriority);

        // In a submarine command's reach (one placed, built at once) damaged quarters are marked for repair by themselves, and a drone repairs them.
        Play.Type("set DeveloperMode.instantBuildMode true", "call BuildingSelectionBehaviour[Construct Building Button: SubmarineCommand].SetSpawnBuilding", "wait 0.5");
        // 40 m north of the quarters, within the command's reach.
        Play.PointAt(quarters.transform.position + new Vector3(0, 0, 40), 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5", "key Mouse1", "set DeveloperMode.instantBuildMode false");
        Assert.Single(SR.buildingManager.buildingModules, b => b.buildingType == BuildingTypesEnum.SubmarineCommand);
        // At integrity 30 the quarters are marked for repair within 6 s.
        Play.Type("set BuildingModule[LivingQuarters].BuildingIntegrity 30", "wait 6");
        Assert.Equal(BuildingModule.BuildingIntegrityState.MarkedForRepair, quarters.currentBuildingIntegrityState);
        void Repaired()
        {
            Play.Type("key 3");
            // Up to 40 waits of 2 s, 80 s in all, for the drone to finish.
            for (int i = 0; i < 40 && quarters.BuildingIntegrity < 100; i++) Play.Type("wait 2");
            Play.Type("key 1");
            Assert.Equal(100, quarters.BuildingIntegrity);
            Assert.Equal(BuildingModule.BuildingIntegrityState.Normal, quarters.currentBuildingIntegrityState);
        }
        Repaired();

        // With automatic repairs off they stay damaged, until marked for repair by hand from their panel.
        Play.Type("call MenuControllerExploration.ToggleAutoRepair");
        Assert.False(SR.buildingRepairManager.automaticRepairs);
        Play.Type("set BuildingModule[LivingQuarters].BuildingIntegrity 30", "wait 6");
        Assert.Equal(BuildingModule.BuildingIntegrityState.Damaged, quarters.currentBuildingIntegrityState);
        Click(quarters);
        Assert.Same(quarters, Panel.CurrentBuildingModule);
        Play.Type("call MenuControllerClickableObject.OnClickRepairBuilding");
        Assert.Equal(BuildingModule.BuildingIntegrityState.MarkedForRepair, quarters.currentBuildingIntegrityState);
        Repaired();

    }
}
