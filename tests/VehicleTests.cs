using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    static int Steel => (int)SR.resourceController.allResources[(int)ResourceType.Steel];
    static int Ammo => (int)SR.resourceController.allResources[(int)ResourceType.Ammo];

    /// <summary>On the open map: chooses the destination, fills each of the submarine's crew slots from the crew list and presses start; the submarine chosen.</summary>
    static ControllableUnit Send(ExpeditionObject destination)
    {
        var exploration = SR.menuController.menuControllerExploration;
        exploration.expeditionsItemInventory.inventoryBase.inventorySlots.First(s => s.expeditionObjectReferance == destination).inventoryItemSelectionButton.onClick.Invoke();
        Play.Type("wait 0.5");
        var setup = exploration.expeditionSetup;
        Assert.Equal(destination, setup.selectedExpeditionObject);
        var sub = setup.selectedSubmarine;
        var slots = (List<InternalCrewAssignment>)setup.Get("internalCrewSlots");
        var roles = sub.explorationSubmarineModule.submarineRoles;
        for (int i = 0; i < roles.Count; i++)
        {
            slots[i].buttons[0].OnPointerLeftClickEvent.Invoke();
            var crewList = ((ExternalCrewListingInventory)setup.Get("externalCrewListingInventory")).inventoryBase.inventorySlots;
            crewList.First(c => c.crew.crewSubmarineRole == null).buttons[(int)InventoryButtonData.Submit].onClick.Invoke();
        }
        Assert.All(roles, r => Assert.NotNull(r.crewMemberInRole));
        ((SharedButtonBehaviour)setup.Get("startExpeditionButtonBehaviour")).OnSelectEvent.Invoke();
        return sub;
    }

    /// <summary>A building clicked on its top: its panel opens.</summary>
    static void Click(BuildingModule building)
    {
        Play.PointAt(building.transform.position + Vector3.up * 4);
        Play.Type("key Mouse0", "wait 0.5");
    }

    [Fact]
    public void ASubmarineIsBuiltAndSentToAScannedBiomeWhichItDiscoversWhileTheScanWakesTheAnomalysWave()
    {
        Play.Start();
        Play.NewGame();
        var units = SR.controllableUnitManager;
        var bay = Play.PlaceNearHub(BuildingTypesEnum.VehicleManufacturing, new Vector3(60, 0, 0));
        var tower = Play.PlaceNearHub(BuildingTypesEnum.SonarTower, new Vector3(-60, 0, 0));
        // Quarters far out, lit only by a lamp: what the anomaly's first tier can reach.
        Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, new Vector3(0, 0, 250));
        var outlying = Play.PlaceNearHub(BuildingTypesEnum.LivingQuarters, new Vector3(0, 0, 270));
        var threat = SR.threatManager;
        Play.Type("wait 1");
        Click(bay);

        // Without the steel it costs, the bay refuses; with it, it starts building and takes the cost.
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} {10 - Steel}", "call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "wait 0.5");
        Assert.False(bay.vehicleManufacturingModule.isProducing);
        Assert.Equal(10, Steel);
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} 40", $"call ResourceController.AddResource {(int)ResourceType.Aluminium} 20");
        Play.Type("call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "wait 0.5");
        Assert.True(bay.vehicleManufacturingModule.isProducing);
        Assert.Equal(35, Steel);

        // The sonar tower's biome scan unlocks the reefs around the shallows for expeditions.
        Click(tower);
        Assert.IsType<ThreatInactiveState>(threat.CurrentThreatState);
        Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.Biome}", "key 3", "wait 25");
        // The scan wakes the anomaly: its first wave came and attacked, and the outlying quarters are gone.
        Assert.True(threat.ThreatActive);
        Assert.IsNotType<ThreatInactiveState>(threat.CurrentThreatState);
        Assert.True(outlying == null);
        Assert.False(bay.vehicleManufacturingModule.isProducing);
        var sub = units.controllableUnits.Single(u => u.submarineType == SubmarineType.Exploration);
        Assert.Equal(4, units.controllableUnits.Count);
        // The hub's four docks are full: a fifth is refused.
        int steel = Steel;
        Click(bay);
        Play.Type("call VehicleSelectionBehaviour[MiningDrone].SetSpawnVehicle", "wait 0.5");
        Assert.False(bay.vehicleManufacturingModule.isProducing);
        Assert.Equal(steel, Steel);

        Play.Type("key 1", "key M", "wait 0.5");
        var exploration = SR.menuController.menuControllerExploration;
        var reef = exploration.expeditionsItemInventory.inventoryBase.inventorySlots.First(s => s.expeditionObjectReferance.destinationBiomeScriptableObject?.biomeType == BiomeTypes.CoralReef);
        Assert.Equal(sub, Send(reef.expeditionObjectReferance));
        var roles = sub.explorationSubmarineModule.submarineRoles;
        Assert.True(sub.explorationSubmarineModule.expeditionActive);
        Assert.Equal(reef.expeditionObjectReferance, sub.explorationSubmarineModule.expeditionObjectReferance);
        Assert.All(roles, r => Assert.Equal(r, r.crewMemberInRole.crewSubmarineRole));
        float before = Vector3.Distance(sub.transform.position, sub.destinationPosition);
        Play.Type("key M", "key 3", "wait 10");
        Assert.True(Vector3.Distance(sub.transform.position, sub.destinationPosition) < before); // on its way to the reef

        // There it founds an outpost whose light discovers the reef, and reveals deposits and habitats around it; the reef wakes the second tier.
        int deposits = SR.sonarTowerManager.scannedResources.Count, habitats = SR.sonarTowerManager.scannedHabitats.Count;
        var biome = reef.expeditionObjectReferance.destinationBiomeScriptableObject;
        Assert.Equal(0, threat.CurrentThreatTier);
        Play.TopSpeed(); // for the voyage and the flare's minute
        Play.Until(() => biome.biomeUnlockAmount > 0);
        // A flare marks the outpost, its tag showing a building, and burns out after its minute.
        var flare = Assert.Single(Object.FindObjectsOfType<TimedBuildingModule>());
        var tags = SR.menuController.menuControllerStatusTags;
        Assert.Contains(tags.allTags.OfType<ObjectTag>(), t => t.objectTagImage.sprite == tags.objectStatusTagSprites[(int)SubTagTypes.Building]);
        // The discovery card comes up, and goes by itself.
        var card = SR.menuController.menuControllerPhotoMode.CinematicCanvas;
        Play.Until(() => card.activeSelf);
        Assert.True(card.activeSelf);
        Play.Until(() => flare == null && threat.CurrentThreatTier == 1);
        Play.Type("key 3");
        Assert.False(card.activeSelf);
        Assert.True(flare == null);
        Assert.Equal(1, biome.biomeUnlockAmount);
        Assert.True(biome.BiomeDiscovered);
        Assert.True(SR.sonarTowerManager.scannedResources.Count > deposits);
        Assert.True(SR.sonarTowerManager.scannedHabitats.Count > habitats);
        Assert.Equal(1, threat.CurrentThreatTier);

        // With the reef found, a mining drone working out in the dark (a relay in the hub's light sends it to a deposit lit by a lamp
        // far out) is taken by the next wave, brought with the console: its event comes and its wreck is tagged on the map.
        var hub = SR.buildingManager.centralHubModule.transform.position;
        var deposit = SR.resourceManager.resourceList.Where(r => !r.isLargeResourceDeposit && Vector3.Distance(r.transform.position, hub) > 180).OrderBy(r => Vector3.Distance(r.transform.position, hub)).First();
        var away = (deposit.transform.position - hub).normalized;
        Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, deposit.transform.position - hub + away * 40);
        var ruin = SR.buildingManager.destroyedLab; // far out, lit by a lamp too: from this wave on the dark wrecks unlit buildings
        Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, ruin.transform.position - hub + new Vector3(30, 0, 0));
        Play.Type("call BuildingSelectionBehaviour[Construct Building Button: MiningRelay].SetSpawnBuilding");
        Play.PointAt(hub + away * 90, 0.5f);
        Play.Type("wait 3", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        var relay = SR.buildingManager.buildingModules[^1];
        Click(relay);
        var miner = units.controllableUnits.Single(u => u.submarineType == SubmarineType.MiningDrone);
        Play.Type($"call MenuControllerClickableObject.IncreaseRelayMiningSubmarines {relay.miningRelayModule.miningRelayListings.ToList().FindIndex(l => l.resource == deposit)}");
        Play.Until(() => !miner.IsLit);
        Play.Type("key BackQuote", "type threatattack 0", "key Return", "key BackQuote");
        Play.Until(() => miner == null);
        Assert.True(miner == null);
        Assert.NotNull(EventTests.Queued("DroneDestroyed"));
        Assert.Contains(SR.sonarTowerManager.scannedPointsOfInterest, p => p.pointOfInterestType == PointOfInterestTypes.DestroyedDrone && p.IsTaggedBySonar);

        // The tentacle takes a building over 150 m from the hub where a clone (crew with a lifespan) works, and the light flicker leaves
        // the ruined lab alone: a clone made in a cloning lab by the hub and assigned to the ruin (it rides a transport submarine, built
        // now that the lost drone's dock is free) makes the ruin the one target of the next wave, brought with the console: the tentacle rises there.
        Play.TopSpeed();
        var lab = Play.PlaceNearHub(BuildingTypesEnum.CloningLab, new Vector3(0, 0, 60));
        Play.DrawTunnel(SR.buildingManager.centralHubModule, lab);
        Play.Staff(lab);
        Click(bay);
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} 20", "call VehicleSelectionBehaviour[Transportation].SetSpawnVehicle", "wait 0.5");
        Play.Type("call WildlifeAcquisitionManager.DebugAddSpecialistSamples 1", "wait 0.5", "call MenuControllerFullscreenMenus.OpenFullScreenPanels 0", "wait 0.5");
        ResearchTests.Press(SR.menuController.menuControllerCloning.sortedAnimalListInventory, SR.wildlifeAcquisitionManager.capturedAnimalList[0], InventoryButtonData.Submit);
        int crew = SR.crewManager.allCrew.Count;
        Play.Type("call MenuControllerCloning.ToggleCloneBatching", "call CloningManager.MakeNextCloneSucceed", "call MenuControllerCloning.OnClickStartCloning", "wait 0.5", "call MenuControllerFullscreenMenus.CloseFullScreenPanels");
        Play.Until(() => SR.crewManager.allCrew.Count > crew && units.GetSubmarineCount(SubmarineType.Transportation) > 0);
        var clone = SR.crewManager.allCrew.Last();
        Assert.True(clone.crewLifespan > 0);
        SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(clone, ruin.buildingRoles[0], true); // what the crew list's assign button does
        // Flash-bangs researched and an ammo in stock, the map takes the camera to the ruin and the console brings the wave.
        int flashBangs = GameData.TechTree.techTreeItems.Single(i => i.name == "TechTreeFlashBangs").itemID;
        Play.Type($"call TechTreeController.ResearchTechnology {flashBangs}", $"call ResourceController.AddResource {(int)ResourceType.Ammo} 1");
        Play.MapClick(ruin.transform.position);
        Play.Type("key BackQuote", "type threatattack 0", "key Return", "key BackQuote", "wait 0.5");
        Assert.IsType<ThreatAttackState>(threat.CurrentThreatState);
        // Once the ruin is under attack, at speed 3, a defensive tower is built past its lamp (the tentacle attack under way, the
        // light flicker can't take the tower, lit by a lamp alone, this wave) and clicked; the tentacle rises.
        Play.Until(() => ruin.UnderAttackFromThreat);
        Play.Type("key 3");
        var defence = Play.PlaceNearHub(BuildingTypesEnum.DefensiveTower, ruin.transform.position - hub + new Vector3(60, 0, 0));
        Click(defence);
        Play.Until(() => ruin.GetComponentInChildren<TentacleEventHandler>() != null);
        Assert.NotNull(ruin.GetComponentInChildren<TentacleEventHandler>());
        Assert.True(ruin.UnderAttackFromThreat);
        // A flash-bang launched then (the tower is within 400 m) spares the ruin: the tentacle retracts, and the attack and the wave end at once.
        int integrity = ruin.BuildingIntegrity;
        Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.Ambush}", "wait 3");
        Assert.True(ruin.GetComponentInChildren<TentacleEventHandler>() == null);
        Assert.IsType<ThreatActiveState>(threat.CurrentThreatState);
        Assert.Equal(integrity, ruin.BuildingIntegrity);
        Assert.Contains(clone, SR.crewManager.allCrew);
        // Demolished, the tower leaves the ruin the one target again.
        Play.Demolish(defence);
        Play.TopSpeed();
        // The next wave the console can bring raises the tentacle there again. After the ruin's rumble it hits: the clone dies, the ruin
        // loses 100 integrity and the tentacle attack's event comes; then the attack ends before the wave's timer runs out, and the wave goes on.
        Play.Until(() => (float)Kit.Get(threat, "attackWaveCooldown") <= 0);
        Play.Type("key BackQuote", "type threatattack 0", "key Return", "key BackQuote", "wait 0.5");
        Play.Until(() => ruin.GetComponentInChildren<TentacleEventHandler>() != null);
        Play.Until(() => threat.ThreatWave.finishedLastAttack);
        Assert.DoesNotContain(clone, SR.crewManager.allCrew);
        Assert.Equal(integrity - 100, ruin.BuildingIntegrity);
        Assert.NotNull(EventTests.Queued("TentacleAttack"));
        Assert.True(ruin.GetComponentInChildren<TentacleEventHandler>() == null);
        Assert.IsType<ThreatAttackState>(threat.CurrentThreatState);
        Assert.True(threat.ThreatWave.finishedLastAttack && threat.ThreatWave.waveTimer > 0, $"{threat.ThreatWave.waveTimer}");
    }

    [Fact]
    public void DronesAreClickedSentRepairedAndScrappedUVModeAndFlashBangsWaitForTheirResearch()
    {
        Play.Start();
        Play.NewGame();
        // A click selects a drone; a right click on the ground sends it there.
        var units = SR.controllableUnitManager;
        var hub = SR.buildingManager.centralHubModule.transform.position;
        var drone = units.controllableUnits.First(u => u.submarineType == SubmarineType.ConstructionDrone);
        Play.PointAt(drone.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(drone, SR.clickController.clickedControllableUnit);
        var spot = hub + new Vector3(-40, 0, 40);
        spot.y = SR.terrainUtilities.SampleTerrainHeight(spot); // on the ground, where the pointer's ray meets it
        Play.PointAt(spot);
        Play.Type("key Mouse1", "wait 0.5");
        var target = drone.destinationPosition; // the ground under the pointer, on the hill's near slope
        Assert.True(new Vector2(target.x - spot.x, target.z - spot.z).magnitude < 20, $"{target} {spot}");
        Assert.Equal("Moving to destination", ((SelectedObjectUI)Kit.Get(SR.menuController.menuControllerClickableObject, "selectedObjectUI")).objectStatus.text); // its panel's status, in words
        float Away() => new Vector2(drone.transform.position.x - target.x, drone.transform.position.z - target.z).magnitude;
        float away = Away();
        Play.Type("wait 3");
        Assert.True(Away() < away - 10);

        // A damaged drone goes to the command building, which takes it in and repairs it.
        var command = Play.PlaceNearHub(BuildingTypesEnum.SubmarineCommand, new Vector3(0, 0, -60));
        var miner = units.controllableUnits.Single(u => u.submarineType == SubmarineType.MiningDrone);
        Play.Type("set ControllableUnit[MiningDroneUnit(Clone)].integrity 40", "wait 3");
        Assert.Equal(miner, command.submarineCommandModule.currentControllableUnit);
        Play.Type("key 3", "wait 20", "key 1");
        Assert.Equal(100, miner.Integrity);
        Assert.Null(command.submarineCommandModule.currentControllableUnit);

        var threat = SR.threatManager;
        Assert.Equal(0, threat.CurrentThreatTier);
        var buttons = SR.menuController.menuControllerThreat.ultraVioletButtons;
        Assert.All(buttons, b => Assert.False(b.interactable));
        Play.Type("call MenuControllerThreat.SetUVMode");
        Assert.False(threat.UVMode);
        Assert.False(SR.menuController.menuControllerThreat.isUVActive);

        int uv = GameData.TechTree.techTreeItems.OfType<UVModeUnlockUpgrade>().Single().itemID;
        Play.Type($"call TechTreeController.ResearchTechnology {uv}");
        Assert.All(buttons, b => Assert.True(b.interactable));
        Play.Type("call MenuControllerThreat.SetUVMode");
        Assert.True(threat.UVMode);
        Assert.True(SR.menuController.menuControllerThreat.isUVActive);
        Play.Type("wait 3", "call MenuControllerThreat.SetUVMode");
        Assert.False(threat.UVMode);

        // Scrapped, the drone is gone and its steel comes back.
        int steel = Steel, count = units.controllableUnits.Count;
        Play.PointAt(drone.transform.position);
        Play.Type("key Mouse0", "wait 0.5", "call MenuControllerClickableObject.OnClickDestroySubmarine", "wait 0.5");
        Assert.True(drone == null);
        Assert.Equal(count - 1, units.controllableUnits.Count);
        Assert.True(Steel > steel);

        // A defensive tower launches flash-bangs for one ammo, once they are researched.
        var tower = Play.PlaceNearHub(BuildingTypesEnum.DefensiveTower, new Vector3(60, 0, 60));
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Ammo} 5", "wait 1");
        int ammo = Ammo;
        Play.PointAt(tower.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(tower, SR.clickController.clickedScanningModule);
        Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.Ambush}", "wait 6");
        Assert.Equal(ammo, Ammo);
        Assert.Empty(Object.FindObjectsOfType<FlashBang>());
        int flashBangs = GameData.TechTree.techTreeItems.Single(i => i.name == "TechTreeFlashBangs").itemID;
        Play.Type($"call TechTreeController.ResearchTechnology {flashBangs}");
        Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.Ambush}", "wait 6");
        Assert.Equal(ammo - 1, Ammo);
        Assert.NotEmpty(Object.FindObjectsOfType<FlashBang>());
    }

    [Fact]
    public void BeaconsLaunchedFromASonarTowerRevealADepositAHabitatAndAPointOfInterestOnTheTowersInterval()
    {
        Play.Start();
        Play.NewGame();
        var sonar = SR.sonarTowerManager;
        var hub = SR.buildingManager.centralHubModule.transform.position;
        var tower = Play.PlaceNearHub(BuildingTypesEnum.SonarTower, new Vector3(-40, 0, -60));
        Play.Type("wait 1");
        Click(tower);
        Assert.Equal(tower, SR.clickController.clickedScanningModule);

        // A beacon of each kind chosen in the tower's panel and put down with a click, out in the dark within the tower's range.
        int deposits = sonar.scannedResources.Count;
        var kinds = new[] { (SonarScanType.Ore, new Vector3(-104, 0, 56)), (SonarScanType.Habitat, new Vector3(-144, 0, 40)), (SonarScanType.PointOfInterest, new Vector3(45, 0, -262)) };
        Play.Type("hold S 2"); // the camera back, over the sunken ship's side of the hub too
        foreach (var (kind, offset) in kinds)
        {
            var spot = hub + offset;
            spot.y = SR.terrainUtilities.SampleTerrainHeight(spot);
            Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)kind}", "wait 0.5");
            Play.PointAt(spot, 0.5f);
            Play.Type("wait 0.5", "key Mouse0", "wait 0.5");
        }
        Assert.Equal(kinds.Select(k => k.Item1), sonar.sonarBeacons.Select(b => b.sonarModule.sonarScanType));
        Assert.Equal(deposits, sonar.scannedResources.Count);
        Assert.Empty(sonar.scannedHabitats);
        Assert.Empty(sonar.scannedPointsOfInterest);

        // At the tower's interval (30 s) each beacon reveals one thing of its kind in its reach.
        Play.Type("key 3", "wait 12");
        Assert.Equal(deposits + 1, sonar.scannedResources.Count);
        Assert.True(Assert.Single(sonar.scannedHabitats).IsTaggedBySonar);
        Assert.True(Assert.Single(sonar.scannedPointsOfInterest).IsTaggedBySonar);

        // The three beacons hold the tower's three slots; its cooldown (60 s) frees one a time, the first a minute after the last launch.
        Assert.Equal(3, tower.scanModule.currentNumberOfSonarBeacons);
        Play.Type("wait 9");
        Assert.Equal(2, tower.scanModule.currentNumberOfSonarBeacons);
    }

    [Fact]
    public void TheTrenchsExpeditionRaisesItsDecisionTheFinalDestinationAsksFirstAndADemolitionBeaconDestroysATumourWakingTheEndgameWave()
    {
        Play.Start();
        Play.NewGame();
        var units = SR.controllableUnitManager;
        var bay = Play.PlaceNearHub(BuildingTypesEnum.VehicleManufacturing, new Vector3(60, 0, 0));
        Play.Type("wait 1");
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} 100", $"call ResourceController.AddResource {(int)ResourceType.Aluminium} 40", $"call ResourceController.AddResource {(int)ResourceType.Ammo} 10", $"call ResourceController.AddResource {(int)ResourceType.LowQualityFood} 60");
        // Two drones scrapped leave three docks free at the hub: room for three submarines.
        foreach (var drone in new[] { SubmarineType.MiningDrone, SubmarineType.ConstructionDrone })
        {
            Play.PointAt(units.controllableUnits.First(u => u.submarineType == drone).transform.position);
            Play.Type("key Mouse0", "wait 0.5", "call MenuControllerClickableObject.OnClickDestroySubmarine", "wait 0.5");
        }
        Click(bay);
        Play.Type("call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "key 3", "wait 26", "call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle");

        // The story's discovery tasks put the trench and the anomaly's creature habitat on the map, the sonar a sunken ship. The submarine built goes to
        // the ship; the first goes to the trench as soon as it is built (on its way to its dock: sent from the dock it would reach the trench seconds
        // sooner, and its flares would burn out before the trench is looked at).
        Play.Type("call SonarTowerManager.SonarDiscoverSpecificPOI Trench", "call SonarTowerManager.SonarDiscoverSpecificPOI CreatureHabitat", "call SonarTowerManager.SonarDiscoverSpecificPOI SunkenShip", "key M", "wait 0.5");
        Send(SR.pointOfInterestController.pointsOfInterest.First(p => p.pointOfInterestType == PointOfInterestTypes.SunkenShip).GetComponent<ExpeditionObject>());
        Play.Until(() => units.GetSubmarineCount(SubmarineType.Exploration) == 2);
        Play.Type("call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle");
        var trench = SR.pointOfInterestController.pointsOfInterest.Single(p => p.pointOfInterestType == PointOfInterestTypes.Trench);
        var habitat = SR.pointOfInterestController.pointsOfInterest.Single(p => p.pointOfInterestType == PointOfInterestTypes.CreatureHabitat);
        var first = Send(trench.GetComponent<ExpeditionObject>());
        Assert.True(first.explorationSubmarineModule.expeditionActive);

        // With the second built, the final destination asks first (time stops), and confirming sends it on the endgame mission.
        Play.Type("wait 26");
        var setup = SR.menuController.menuControllerExploration.expeditionSetup;
        var dialogue = (GameObject)setup.Get("confirmationDialogue");
        var second = Send(habitat.GetComponent<ExpeditionObject>());
        Assert.NotEqual(first, second);
        Assert.True(dialogue.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.False(second.explorationSubmarineModule.expeditionActive);
        Play.Type("call MenuControllerExpeditionSetup.DialogueOnConfirm", "wait 0.5");
        Assert.False(dialogue.activeSelf);
        Assert.True(SR.gameEnding.EndgameMissionStarted);
        Assert.True(SR.explorationManager.CreatureHabitatExpeditionSent);
        Assert.True(second.explorationSubmarineModule.expeditionActive);
        Assert.Equal(4, Time.timeScale);
        Play.Type("key M", "wait 0.5");
        Assert.False(SR.menuController.menuControllerExploration.isOpen);

        // A defensive tower out by the anomaly's nearest tumour (built at once, where a test stands in for its placement) launches a demolition beacon placed with a click on the tumour.
        var hub = SR.buildingManager.centralHubModule.transform.position;
        var tumor = SR.tumorManager.allTumors.OrderBy(t => Vector3.Distance(t.transform.position, hub)).First();
        int tumors = SR.tumorManager.allTumors.Count, ammo = Ammo;
        var toHub = (hub - tumor.transform.position).normalized;
        var tower = Play.PlaceNearHub(BuildingTypesEnum.DefensiveTower, tumor.transform.position + toHub * 120 - hub);
        Play.MapClick(tumor.transform.position);
        Play.Type("wait 3");
        SR.clickController.clickedScanningModule = tower; // until the click lands: the tower stands in a hollow of the rough ground, out of the camera's sight
        var threat = SR.threatManager;
        Assert.IsType<ThreatInactiveState>(threat.CurrentThreatState);
        Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.Demolition}", "wait 0.5");
        Play.PointAt(tumor.transform.position, 0.5f);
        Play.Type("wait 1", "key Mouse0", "wait 1");
        Assert.Equal(ammo - DemolitionBeaconModule.AmmoCost, Ammo);
        // The tower's torpedoes detonate there: the tumour is gone and the anomaly's endgame tier sends its wave.
        Play.Type("wait 6");
        Assert.True(tumor == null);
        Assert.Equal(tumors - 1, SR.tumorManager.allTumors.Count);
        Assert.Empty(Object.FindObjectsOfType<DemolitionBeaconModule>());
        Assert.Equal(threat.ThreatTiers.Count - 1, threat.CurrentThreatTier);
        Assert.True(threat.ThreatActive);
        Play.Type("wait 6");
        Assert.IsType<ThreatAttackState>(threat.CurrentThreatState);

        // At the trench the first drops flares at its second and fourth snap points and raises the trench's decision; investigating pays research data and sends it home.
        for (int i = 0; i < 40 && EventTests.Queued("POITrench") == null; i++) Play.Type("wait 1");
        var decision = EventTests.Queued("POITrench");
        var flares = Object.FindObjectsOfType<TimedBuildingModule>().Select(f => f.transform.position).ToList();
        foreach (int i in new[] { 1, 3 }) Assert.Contains(flares, f => new Vector2(f.x - trench.snapPointsObjects[i].transform.position.x, f.z - trench.snapPointsObjects[i].transform.position.z).magnitude < 12); // on the 8 m grid
        // The ship's event, waiting since, reads in English; investigating it sends that submarine home.
        EventTests.ClickTag(EventTests.Queued("POISunkenShip"));
        var prompt = SR.menuController.menuControllerCrewRelations;
        Assert.Equal("A sunken ship", prompt.promptHeaderText.text);
        Assert.Equal("The expedition has reached the wreck of a sunken ship. The crew search it for anything worth studying.", prompt.promptDescriptionTMP.text);
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 0.5");
        EventTests.ClickTag(decision);
        float research = SR.techTreeController.TotalResearchData;
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 0.5");
        Assert.Equal(research + 25, SR.techTreeController.TotalResearchData);
        Assert.True(first.explorationSubmarineModule.expeditionCompleted);
        Assert.True(trench.poiCompleted);
    }
}
