using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    [Fact]
    public void TheResourceMenuTheStockpileCapEachLensAnOxygenDeficitAndAMiningSubAssignedAtARelay()
    {
        Play.Start();
        Play.NewGame();
        var resources = SR.menuController.menuControllerResources;
        Assert.False(resources.resourceMenu.activeSelf);
        Play.Type("call MenuControllerResources.OpenCloseResourceMenu 0", "call MenuControllerResources.SwitchResourceCategory 1");
        Assert.True(resources.resourceMenu.activeSelf);
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, resources.resourceCategories.Count).Where(i => resources.resourceCategories[i].activeSelf));
        // A row per resource shows the stockpile's amount (the hub, built before the stockpile is set up, raises no cap of its own).
        int steelIndex = (int)ResourceType.Steel;
        var rows = SR.menuController.menuGenerator.generatedResoureMenuListingBehaviourList;
        Assert.True(SR.resourceController.allResources[steelIndex] > 0);
        Assert.Equal(((int)SR.resourceController.allResources[steelIndex]).ToString(), rows[steelIndex].resourceAmountText.text);
        Play.Type($"call ResourceController.AddResource {steelIndex} 7");
        Assert.Equal(((int)SR.resourceController.allResources[steelIndex]).ToString(), rows[steelIndex].resourceAmountText.text);
        Play.Type("call MenuControllerResources.OpenCloseResourceMenu 0");
        Assert.False(resources.resourceMenu.activeSelf);
        // The HUD's figures' hovers: steel's stock against its storage (the item's own hover), the population's nine lines with the crew's counts.
        var tips = SR.persistantController.toolTipManager;
        Play.Type("call ToolTipModule[steelStatUIItem].ActivateToolTip");
        Assert.Equal(("Steel", $"{SR.resourceController.allResources[steelIndex]}/{SR.resourceController.allResourcesMaxStorage[steelIndex]}"), (tips.toolTipHeaderTMP.text, tips.toolTipHeaderAmountTMP.text));
        Play.Type("wait 4.5", "call ToolTipModule[populationStatUIItem].GetToolTipModule"); // the crew's counts as their vitals' check (every 4 s) gave them
        Assert.Equal(9, tips.toolTipInfoItems.Count(i => i.gameObject.activeSelf));
        Assert.Equal(new[] { CrewSpecialistType.Basic, CrewSpecialistType.Generalist, CrewSpecialistType.Scientist, CrewSpecialistType.Engineer, CrewSpecialistType.Explorer }
            .Select(t => SR.crewManager.allCrew.Count(c => c.crewSpecialistType == t).ToString()), tips.toolTipInfoItems.Skip(2).Take(5).Select(i => i.infoAmount.text));

        // At the cap, more is not stored.
        int iron = (int)ResourceType.Iron;
        Assert.Equal(500, SR.resourceController.allResourcesMaxStorage[iron]);
        Play.Type($"call ResourceController.AddResource {iron} 1000");
        Assert.Equal(500, SR.resourceController.allResources[iron]);

        var lenses = SR.menuController.menuControllerLenses;
        var lens = SR.lensController;
        bool Panel(string name) => Play.Print<bool>($"MenuControllerLenses.{name}.activeSelf");
        void OnAndOff(string toggle, System.Func<bool> active, string panel, System.Action whileOn = null)
        {
            Play.Type($"call MenuControllerLenses.{toggle}");
            Assert.True(active(), toggle);
            Assert.True(Panel(panel), toggle);
            whileOn?.Invoke();
            Play.Type($"call MenuControllerLenses.{toggle}");
            Assert.False(active(), toggle);
            Assert.False(Panel(panel), toggle);
        }
        OnAndOff("ToggleO2Lens", () => lens.o2LensActive, "oxygenLensKeyPanel");
        OnAndOff("TogglePowerLens", () => lens.powerLensActive, "powerLensKeyPanel");
        OnAndOff("ToggleCrewLens", () => lens.crewLensActive, "crewLensKeyPanel");
        OnAndOff("ToggleBiomeLens", () => lens.biomeLensActive, "biomePanel");
        OnAndOff("ToggleRecreationLens", () => lens.recreationLensActive, "recreationLensKeyPanel");
        OnAndOff("ToggleHabitatLens", () => lens.habitatLensActive, "habitatKeyPanel",
            () => Assert.Equal(SR.biomeController.generatedBiomes.Count(b => b.biomeType == BiomeTypes.SeaGrassDunes) > 0 ? "Shallows" : "???", lenses.biomeHabitatListingItems[0].resourceName.text));

        // The resource and fuel keys list the deposits of their own category, with the discovered amounts.
        Play.Type("call MenuControllerLenses.ToggleResourceLens");
        Assert.True(lens.resourceLensActive);
        Assert.True(lenses.resourceLensKeyPanel.activeSelf);
        var shown = lenses.resourceLensInfos.Where(r => r.gameObject.activeSelf).Select(r => (ResourceType)r.resourceType).ToList();
        Assert.Contains(ResourceType.Iron, shown);
        Assert.DoesNotContain(ResourceType.Coal, shown);
        var ironRow = lenses.resourceLensInfos.First(r => r.resourceType == iron);
        Assert.Equal(lenses.GetTotalResources(ResourceType.Iron).ToString(), ironRow.resourceAmount.text);
        Play.Type("call MenuControllerLenses.ToggleFuelLens"); // one lens at a time
        Assert.False(lens.resourceLensActive);
        Assert.True(lens.fuelLensActive);
        Assert.Equal(new[] { ResourceType.Coal, ResourceType.Oil }, lenses.resourceLensInfos.Where(r => r.gameObject.activeSelf).Select(r => (ResourceType)r.resourceType));
        Play.Type("call MenuControllerLenses.ToggleFuelLens");
        Assert.False(lens.fuelLensActive);
        Assert.False(lenses.resourceLensKeyPanel.activeSelf);

        // The hub makes the air its crew breathe; without its output the crew run short of oxygen, and recover when it is back.
        var hub = SR.buildingManager.centralHubModule;
        var oxygen = SR.oxygenManager;
        Assert.Equal(OxygenManager.AirQualityThresholds.Safe, oxygen.CalculateAirQualityThreshold(hub.CurrentAirQuality));
        Assert.Equal(OxygenManager.AirQualityThresholds.Unsafe, oxygen.CalculateAirQualityThreshold(50));
        Assert.Equal(OxygenManager.AirQualityThresholds.Dangerous, oxygen.CalculateAirQualityThreshold(20));
        Assert.Equal(hub.RequiredOxygen, hub.CurrentOxygen);
        Assert.Equal(0, SR.criticalCrewController.NumberOfLowOxygenCrew);
        Play.Type("set OxygenGeneratorModule.maxOxygenOutput 0", "wait 6");
        Assert.Equal(0, oxygen.TotalOxygenOutput);
        Assert.Equal(0, hub.CurrentOxygen);
        Assert.Equal(SR.crewManager.allCrew.Count, SR.criticalCrewController.NumberOfLowOxygenCrew);
        Play.Type("call MenuControllerLenses.ToggleO2Lens");
        Assert.Equal("1", lenses.unoxygenatedBuildingsCount.text);
        Play.Type("set OxygenGeneratorModule.maxOxygenOutput 30", "wait 6");
        Assert.Equal(hub.RequiredOxygen, hub.CurrentOxygen);
        Assert.Equal(0, SR.criticalCrewController.NumberOfLowOxygenCrew);

        // A light beside the nearest small deposit lights it; a mining relay chosen in the build menu and held by the pointer near it lists the lit deposits in its range.
        var deposit = SR.resourceManager.resourceList.Where(r => !r.isLargeResourceDeposit).OrderBy(r => Vector3.Distance(r.transform.position, hub.transform.position)).First();
        Assert.False(deposit.Lit);
        Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, deposit.transform.position - hub.transform.position + new Vector3(16, 0, 0));
        Play.Type("wait 2");
        Assert.True(deposit.Lit);
        var button = SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList.First(b => b.buildingType == BuildingTypesEnum.MiningRelay);
        int live = Array.IndexOf(UnityEngine.Object.FindObjectsOfType(typeof(BuildingSelectionBehaviour), true), button);
        var spot = Camera.main.WorldToScreenPoint(deposit.transform.position + new Vector3(30, 0, 0));
        Play.Type(FormattableString.Invariant($"mouse {spot.x} {spot.y}"), $"call BuildingSelectionBehaviour[{live}].SetSpawnBuilding", "wait 3");
        var relay = UnityEngine.Object.FindObjectsOfType<MiningRelayModule>().Single();
        Assert.Contains(deposit, relay.inRangeResources);
        Assert.All(relay.inRangeResources, r => Assert.True(r.Lit || r.IsTaggedBySonar));
        Assert.All(relay.inRangeResources, r => Assert.True(Vector3.Distance(r.transform.position, relay.transform.position) <= 120 + 8));

        // Placed with a click and selected with another, the relay lists the deposit; the mining sub assigned to it mines it
        // and delivers to the hub's stockpile, and the deposit runs down. Unassigned it stops; "assign all" sends it again.
        Play.Type("key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        var placed = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.MiningRelay);
        var over = Camera.main.WorldToScreenPoint(placed.transform.position);
        Play.Type(FormattableString.Invariant($"mouse {over.x} {over.y}"), "key Mouse0", "wait 0.5");
        var panel = SR.menuController.menuControllerClickableObject;
        Assert.Equal(placed, panel.CurrentBuildingModule);
        int row = placed.miningRelayModule.miningRelayListings.ToList().FindIndex(l => l.resource == deposit);
        int left = deposit.ResourceAmount, kind = (int)deposit.resourceType;
        float stocked = SR.resourceController.allResources[kind];
        var sub = SR.controllableUnitManager.controllableUnits.Single(u => u.submarineType == SubmarineType.MiningDrone);
        Play.Type($"call MenuControllerClickableObject.IncreaseRelayMiningSubmarines {row}");
        Assert.Equal(deposit, sub.miningSubmarineModule.targetResourceToMine);
        Assert.Equal("1", panel.miningRelayResourceListing.inventoryBase.inventorySlots[row].textItems[2].text);
        Play.TopSpeed(); // for the drone's trips
        Play.Type("wait 12", "key 1");
        Assert.True(deposit.ResourceAmount < left);
        Assert.True(SR.resourceController.allResources[kind] > stocked);
        Play.Type($"call MenuControllerClickableObject.DecreaseRelayMiningSubmarines {row}");
        Assert.Null(sub.miningSubmarineModule.targetResourceToMine);
        Assert.Empty(placed.miningRelayModule.assignedMiningSubmarines);
        Play.Type($"call MenuControllerClickableObject.AssignAllAvailableSubsToResource {row}");
        Assert.Equal(deposit, sub.miningSubmarineModule.targetResourceToMine);
        // With the resource lens on, the deposit's figure's tooltip, hovered, follows the discovered amount as the sub mines it.
        Play.Type("call MenuControllerLenses.ToggleResourceLens", $"call ToolTipModule[{char.ToLowerInvariant(((ResourceType)kind).ToString()[0])}{((ResourceType)kind).ToString().Substring(1)}StatUIItem].ActivateToolTip");
        string discovered = tips.toolTipInfoItems[1].infoAmount.text;
        Play.TopSpeed();
        Play.Type("wait 12", "key 1");
        Assert.NotEqual(discovered, tips.toolTipInfoItems[1].infoAmount.text);
        Assert.Equal(lenses.GetTotalResources((ResourceType)kind).ToString(), tips.toolTipInfoItems[1].infoAmount.text);
    }

    [Fact]
    public void AStockpileRaisesItsCapsAFarmProducesUntilStoppedAndAGeneratorBurnsItsFuel()
    {
        Play.Start();
        Play.NewGame();
        var stock = SR.resourceController;
        int food = (int)ResourceType.LowQualityFood, coal = (int)ResourceType.Coal, steel = (int)ResourceType.Steel;
        Assert.Equal(500, stock.allResourcesMaxStorage[food]);
        Play.PlaceNearHub(BuildingTypesEnum.FoodStockpile, new Vector3(48, 0, 0));
        Assert.Equal(800, stock.allResourcesMaxStorage[food]);
        Assert.Equal(800, stock.allResourcesMaxStorage[(int)ResourceType.HighQualityFood]);
        Assert.Equal(500, stock.allResourcesMaxStorage[steel]);

        // A farm in front of the hub and a generator beside it, joined to the hub by tunnels, staffed.
        var farm = Play.PlaceNearHub(BuildingTypesEnum.LowQualityFarm, new Vector3(0, 0, -56));
        var generator = Play.PlaceNearHub(BuildingTypesEnum.FuelBurningGenerator, new Vector3(-56, 0, -56));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, farm);
        Play.DrawTunnel(farm, generator);
        Play.Staff(farm);
        Play.Staff(generator);
        float coal0 = stock.allResources[coal];
        Play.Type("key 3", "wait 8");
        var production = farm.productionModule;
        Assert.True(farm.FullyFunctional);
        Assert.Equal(ProductionModuleState.Producing, production.currentState);
        Assert.True(production.currentResourceProducedAmount >= 2);

        // The manufacturing panel's buttons for the selected farm (the click on the farm selects it).
        SR.clickController.ClickedBuildingModule = farm;
        Play.Type("call MenuControllerManufacturing.OnClickStopProduction", "wait 5");
        Assert.Equal(ProductionModuleState.Paused, production.currentState);
        float stopped = production.currentResourceProducedAmount;
        Play.Type("wait 5");
        Assert.Equal(stopped, production.currentResourceProducedAmount);
        Play.Type("call MenuControllerManufacturing.OnClickStartProduction", "wait 5");
        Assert.True(production.currentResourceProducedAmount > stopped);

        // The generator burns a coal at a time for its output; low on fuel the colony goes into emergency, and without fuel it stops.
        var power = generator.powerGeneratorModule;
        Assert.Equal(BuildingProductionState.Active, power.GeneratorState);
        Assert.True(stock.allResources[coal] < coal0);
        Assert.False(stock.IsEmergencyMode);
        Play.Type($"call ResourceController.AddResource {coal} {-(int)stock.allResources[coal] + 5}", "wait 2");
        Assert.True(stock.IsEmergencyMode);
        // The emergency's alert, a few seconds on, shows the days that the fuel left lasts.
        Play.Type($"call ResourceController.AddResource {coal} {(int)(3.5f * SR.powerManager.TotalCoalConsumedPerDay) - (int)stock.allResources[coal]}", "wait 5");
        var alert = UnityEngine.Object.FindObjectsOfType<NotificationUIItem>().Single(n => n.name == "Notification" && ((System.Collections.Generic.List<GameObject>)n.Get("outcomePanels"))[(int)OutcomePanels.EmergencyLowFuel].activeSelf);
        Assert.Equal("3", ((InventoryItem[])alert.Get("outcomePanelInventories"))[(int)OutcomePanels.EmergencyLowFuel].textItemsTMP[0].text);
        Play.Type($"call ResourceController.AddResource {coal} {-(int)stock.allResources[coal]}", "wait 9");
        Assert.Equal(0, stock.allResources[coal]);
        Assert.Equal(BuildingProductionState.Inactive, power.GeneratorState);
    }

    [Fact]
    public void APowerLineJoinsTwoGridsWhenDemandExceedsSupplyTheLastBuiltBuildingGoesUnpoweredAndAnOilRefineryPumpsItsField()
    {
        Play.Start();
        Play.NewGame();
        Play.OrderTransportSubmarine(); // made meanwhile, for the crew of the heat's victim (at the end)
        // A generator (50 power) and two oxygen generators (30 each) in front of the hub: the oxygen generators on no grid.
        var generator = Play.PlaceNearHub(BuildingTypesEnum.FuelBurningGenerator, new Vector3(-40, 0, -72));
        var first = Play.PlaceNearHub(BuildingTypesEnum.OxygenGenerator, new Vector3(40, 0, -72));
        var second = Play.PlaceNearHub(BuildingTypesEnum.OxygenGenerator, new Vector3(0, 0, -92));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, generator); // its workers' way there
        Play.Staff(generator);
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Copper} 50", "key 3", "wait 5");
        Assert.NotNull(generator.powerGridRef);
        Assert.Null(first.powerGridRef);
        Assert.Equal(0, first.CurrentPower);

        // Key P, a click at the generator, a click at the first oxygen generator: a line joins the buildings along it into one grid; a right click ends.
        Play.Type("key P", "wait 0.5");
        Play.PointAt(generator.transform.position, 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5");
        Play.PointAt(first.transform.position, 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 1", "key Mouse1", "wait 5");
        var line = SR.buildingManager.buildingModules.First(b => b.buildingType == BuildingTypesEnum.PowerLine); // the line drawn (the next one, begun at its end, is cancelled)
        Assert.All(new[] { line, first, second }, b => Assert.Same(generator.powerGridRef, b.powerGridRef));
        // Demand (60) exceeds supply (50): the buildings get power in the order they were built, and the last goes without.
        Assert.True(first.builtOrderID < second.builtOrderID);
        Assert.Equal(30, first.CurrentPower);
        Assert.Equal(0, second.CurrentPower);

        // The first one, clicked and switched off from its panel, leaves its power to the second.
        Play.PointAt(first.transform.position);
        Play.Type("key Mouse0", "wait 0.5", "call MenuControllerClickableObject.OnClickPowerToggle false", "wait 3");
        Assert.Equal(0, first.CurrentPower);
        Assert.Equal(30, second.CurrentPower);

        // An outpost beside the oil field lights it (where an expedition founds one); key H, twice, takes the camera from the hub
        // to it. A drill placed in the field finds it; a well clicked onto the drill takes its place, and a refinery clicked onto
        // the well pumps the field's oil into the stockpile.
        var hub = SR.buildingManager.centralHubModule;
        var field = SR.resourceManager.resourceList.First(r => r.resourceType == ResourceType.Oil);
        Play.PlaceNearHub(BuildingTypesEnum.MiniHub, field.transform.position - hub.transform.position + new Vector3(0, 0, -40));
        Play.Type("wait 1", "key H", "key H", "wait 3", $"call ResourceController.AddResource {(int)ResourceType.Steel} 50", "set DeveloperMode.instantBuildMode true");
        var drill = Build(BuildingTypesEnum.OilDrill, field.transform.position + new Vector3(30, 0, -30));
        Assert.Same(field, drill.oilThumperModule.targetOilFieldResource);
        var well = Build(BuildingTypesEnum.OilWell, drill.transform.position + Vector3.up * 4);
        Assert.True(drill == null);
        Assert.True(well.oilWellModule.maxGatheringRate > 0);
        var refinery = Build(BuildingTypesEnum.OilRefinery, well.transform.position + Vector3.up * 4);
        Assert.Same(field, refinery.productionModule.resourceExtracting);
        int oil = (int)ResourceType.Oil, left = field.ResourceAmount;
        float stocked = SR.resourceController.allResources[oil];
        Play.Type("wait 10");
        Assert.True(SR.resourceController.allResources[oil] > stocked);
        Assert.True(field.ResourceAmount < left);

        // The vents' heat: a generator by the outpost, joined to it by a tunnel and staffed by crew the transport submarine is to
        // carry over, loses integrity and its crew at the next heat check, every 30 s (the developer's top speed from here). A
        // cooling station, researched in the tech tree and placed beside it, stops it. The refinery, immune, is left alone.
        Play.TopSpeed();
        Play.Until(() => SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) > 0);
        var outpost = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.MiniHub);
        var victim = Play.PlaceNearHub(BuildingTypesEnum.FuelBurningGenerator, outpost.transform.position - hub.transform.position + new Vector3(-40, 0, 0));
        Play.DrawTunnel(outpost, victim);
        Play.Staff(victim);
        int integrity = victim.BuildingIntegrity;
        Assert.Equal(2, victim.allWorkplaceCrew.Count);
        Play.Until(() => victim.allWorkplaceCrew.Count == 0);
        Assert.Equal(integrity - 10, victim.BuildingIntegrity);
        Assert.True(victim.TakingHeatDamage);
        Play.PointAt(victim.transform.position + Vector3.up * 4); // clicked, its panel's state line says so
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal("Not functional: overheating", Play.Print<string>("MenuControllerClickableObject.buildingOperableText.text"));
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 1", "wait 0.5", "call MenuControllerTechTree.OnClickCategory 2", "wait 0.5",
            "call TechTreeUIObject[3].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5", "call MenuControllerFullscreenMenus.CloseFullScreenPanels", "wait 0.5");
        Assert.True(SR.techTreeController.isBuildingUnlocked(BuildingTypesEnum.CoolingBuilding));
        var cooler = Build(BuildingTypesEnum.CoolingBuilding, victim.transform.position + new Vector3(0, 0, -24));
        Assert.Contains(victim, cooler.coolingModule.inRangeBuildingModules);
        integrity = victim.BuildingIntegrity;
        Play.Type("wait 4"); // 40 s of game time: past the next heat check
        Assert.False(victim.TakingHeatDamage);
        Assert.Equal(integrity, victim.BuildingIntegrity);
        Assert.Equal(100, refinery.BuildingIntegrity);
    }

    /// <summary>Chosen in the build menu and clicked where the pointer glides to: the building placed there (a right click ends placing).</summary>
    static BuildingModule Build(BuildingTypesEnum type, Vector3 at)
    {
        Play.Type($"call BuildingSelectionBehaviour[Construct Building Button: {type}].SetSpawnBuilding", "wait 0.5");
        Play.PointAt(at, 0.5f);
        Play.Type("wait 0.5", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        return SR.buildingManager.buildingModules.Single(b => b != null && b.buildingType == type);
    }
}
