using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;
using Object = UnityEngine.Object;

// Vehicles, exploration, sonar and the anomaly: the vehicle bay, command building, sonar tower and both beacons, the
// defensive tower; the threat tiers and wave tuning; a decision event per point-of-interest type; the UV mode research.
public static partial class GameData
{
    public static List<ThreatTier> ThreatTiers;
    public static ThreatSingleTimeEffect TentacleAttack;
    public static List<POIEvent> PoiEvents;
    public static GameObject BiomeInfoItemPrefab;

    static void Workplaces(BuildingModule b, int n)
    {
        for (int i = 0; i < n; i++) b.buildingRoles.Add(new BuildingRole { roleType = RoleType.Workplace, specialistTypeRequired = CrewSpecialistType.Generalist, buildingModule = b });
        b.requiresCrew = true; b.buildingRequiredSpecialistType = CrewSpecialistType.Generalist;
    }

    // Its Lua callback names are empty, as a prefab file holds a string (the mod editor lists them as text fields).
    static AreaOfEffectModule Area(BuildingModule b, float radius, float tickRate = 1) => b.GetComponent<AreaOfEffectModule>().Set("moddableValues", new AreaOfEffectModule.ModdableValues { tickRate = tickRate, radius = radius,
        _luaCrewCallbackFunction = "", _luaBuildingCallbackFunction = "", _luaResourceCallbackFunction = "", _luaHabitatCallbackFunction = "", _luaPOICallbackFunction = "" });

    static GameObject Effect(string name, params Type[] types) => Prefab(name, go => { foreach (var f in new[] { "model", "vfx", "bombObject", "explosionObject" }) if (go.GetComponent(types.Last()) is Component c && c.GetType().GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public) != null) c.Set(f, Obj(f, go.transform)); }, types);

    /// <summary>The buildings of vehicles, sonar and defence, added to the prefab manager's list.</summary>
    static IEnumerable<BuildingPrefab> VehicleBuildings()
    {
        var flashBang = Effect("FlashBang", typeof(FlashBang));
        var torpedo = Effect("DemolitionTorpedo", typeof(AudioSource), typeof(DemolitionBeaconBomb));
        var outpostLight = Asset<LightSettingsSC>("OutpostLightSettings", l => l.lightSettings = new LightSettings { placeableRange = 64, innerAngle = 60, outerAngle = 90, maxIntensity = 800, distance = 100 });
        return new[]
        {
            // The outpost an expedition founds at a biome: its light discovers the biome, its dock takes the submarine.
            Building(BuildingTypesEnum.MiniHub, BuildingCategoryEnum.Infrastructure, 16, b =>
            {
                var l = b.GetComponent<LightModule>(); l.lightSettingsSC = l.LimitedRangeLightSettingsSC = outpostLight;
                b.ImmuneToHeatDamage = true; // as the hubs, which the heat's exclusion lists leave out
                var dock = Obj("DockingPoint0", b.transform); dock.transform.localPosition = new Vector3(0, 8, 14);
                b.GetComponent<DockModule>().dockingPoints = new List<DockingPoint> { new() { isFree = true, pos = dock.transform } };
            }, typeof(LightModule), typeof(DockModule)),
            // The flare an expedition drops where it arrives, gone after its minute.
            Building(BuildingTypesEnum.Beacon, BuildingCategoryEnum.Exploration, 4, b => b.buildingRequiresConstruction = false, typeof(TimedBuildingModule)),
            // The icon an attack leaves where it struck, as long as it says.
            Building(BuildingTypesEnum.TimedIcon, BuildingCategoryEnum.Exploration, 4, b => b.buildingRequiresConstruction = false, typeof(TimedBuildingModule)),
            Building(BuildingTypesEnum.VehicleManufacturing, BuildingCategoryEnum.Exploration, 24, b =>
            {
                var v = b.GetComponent<VehicleManufacturingModule>();
                v.droneSpawnPoint = Obj("DroneSpawnPoint", b.transform); v.droneSpawnPoint.transform.localPosition = new Vector3(0, 4, 16);
                v.droneIdleRestingPoint = Obj("DroneRestingPoint", b.transform);
            }, typeof(VehicleManufacturingModule)),
            Building(BuildingTypesEnum.SubmarineCommand, BuildingCategoryEnum.Exploration, 16, b =>
            {
                var c = b.GetComponent<SubmarineCommandModule>(); c.dockingPoint1 = Obj("DockingPoint", b.transform); c.repairCooldownTime = 30;
                Area(b, 100);
            }, typeof(SubmarineCommandModule), typeof(AreaOfEffectModule)),
            Building(BuildingTypesEnum.SonarTower, BuildingCategoryEnum.Exploration, 16, b =>
            {
                b.objectAreaOfEffect = Obj("AreaOfEffect", b.transform);
                b.GetComponent<SonarTowerModule>().Set("sonarPingGO", Obj("SonarPing", b.transform, typeof(ParticleSystem)));
            }, typeof(SonarTowerModule)),
            Building(BuildingTypesEnum.SonarBeacon, BuildingCategoryEnum.Exploration, 4, b =>
            {
                b.buildingRequiresConstruction = false; b.canBePlacedInDarkness = true; // it goes out into the dark, within the tower's launch range
                Area(b, 100);
            }, typeof(SonarModule), typeof(AreaOfEffectModule)),
            Building(BuildingTypesEnum.DemolitionBeacon, BuildingCategoryEnum.Exploration, 4, b =>
            {
                b.buildingRequiresConstruction = false; b.canBePlacedInDarkness = true; // it marks tumours in the dark, within the tower's launch range
                Area(b, 60);
            }, typeof(DemolitionBeaconModule), typeof(AreaOfEffectModule)),
            Building(BuildingTypesEnum.DefensiveTower, BuildingCategoryEnum.Exploration, 16, b =>
            {
                b.objectAreaOfEffect = Obj("AreaOfEffect", b.transform);
                var t = b.GetComponent<DefensiveTowerModule>();
                List<Transform> Points(string name, int n) => Enumerable.Range(0, n).Select(i => { var p = Obj(name + i, b.transform); p.transform.localPosition = new Vector3(i * 2 - 3, 10, 0); return p.transform; }).ToList();
                t.Set("TorpedoPrefab", torpedo).Set("FlashBangPrefab", flashBang).Set("deployTransforms", Points("Deploy", 4)).Set("deployTransformsFirePosition", Points("Fire", 4))
                    .Set("doors", Points("Door", 2)).Set("doorOpenRotations", Points("DoorOpen", 2));
            }, typeof(DefensiveTowerModule)),
        };
    }

    static void BuildVehicleData()
    {
        // The list item's selection button and its highlight (the exploration map's and the expedition lists' items press and light them).
        var item = InventoryItemPrefab.GetComponent<InventoryItem>();
        item.inventoryItemSelectionButtonBehavior = item.inventoryItemSelectionButton.gameObject.AddComponent<SharedButtonBehaviour>();
        // The expedition's biome lists: a fifth image, and the population slider on the first object.
        BiomeInfoItemPrefab = Engine.Asset(() =>
        {
            var go = UIItem<InventoryItem>("BiomeInfoItem");
            var info = go.GetComponent<InventoryItem>();
            info.imagesItems.Add(Obj("Image4", go.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>());
            info.gameObjects[0] = Obj("Population", go.transform, typeof(RectTransform), typeof(UnityEngine.UI.Slider));
            return go;
        });
        item.groupedUIItems = Enumerable.Range(0, 3).Select(g => new InventoryItem.GroupedUIImages { groupedImages = item.imagesItems.Take(2).ToList() }).ToList();

        // The anomaly attacks buildings that are no lights (a light becomes attackable once lit: LightModule.setAttackableOnLight).
        foreach (var b in Prefabs.buildings.Where(b => b.buildingModule.lightModule == null)) b.buildingModule.attackable = true;
        // The anomaly: the first tier acts in the dark and flickers lights out; the second, once a coral reef is found, sends tentacles
        // and takes a mining drone out in the dark, the first time with an event (a header, a text, and the one option to acknowledge).
        var creep = Prefab("AnomalyCreep", null, typeof(Anomaly_Creep_Controller));
        // The tentacle's clips call its animation events: the attack hits (after the building's rumble, 11.5 s in) and then ends; a cancel (a flash-bang) ends it.
        var tentacle = Prefab("TentacleAttack", go =>
        {
            var t = Obj("Tentacle", go.transform, typeof(Animator), typeof(TentacleAnimationEvent));
            var events = t.GetComponent<TentacleAnimationEvent>(); events.ParentEventHandler = go.GetComponent<TentacleEventHandler>(); events.objectToDestroy = go;
            t.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Clip("Attack", 16, (12, "BuildingHit", 1), (16, "DestroyObject", 0)), Clip("Cancel", 0, (0, "DestroyObject", 0)) } };
        }, typeof(TentacleEventHandler));
        TentacleAttack = Asset<ThreatTentcleAttack>("ThreatTentacleAttack", a =>
        {
            a.tentacleAttackSmallPrefab = a.tentacleAttackLargePrefab = a.tentaclePartialRevealPrefab = tentacle;
            a.attackLightGameObject = Prefab("AttackLight", null); a.attackLightGameObjectYOffset = 20;
        });
        var droneAttack = Asset<ThreatDroneAttack>("ThreatDroneAttack", a => a.firstTimeEvent = Emergent("DroneDestroyed", Message("DroneDestroyed", Messagetype.Danger)));
        ThreatTiers = new List<ThreatTier>
        {
            new()
            {
                threatTierRequirement = new ThreatTierRequirement(),
                ThreatEffects = new List<ThreatConstantEffect> { Asset<DarknessThreatEffect>("ThreatDarkness") },
                ThreatAttacks = new List<ThreatPrimaryAttack> { Asset<ThreatLightFlickerAttack>("ThreatLightFlicker") },
                ThreatAmbients = new List<ThreatAmbientEffect> { Asset<ShadowAmbientEffect>("ThreatShadowCreep", s => s.Set("ThreatCreepPrefab", creep)) },
            },
            new()
            {
                threatTierRequirement = new ThreatTierRequirement { Condition = Asset<BiomeTierRequirement>("BiomeTierRequirement"), RequiredBiome = BiomeTypes.CoralReef },
                ThreatEffects = new List<ThreatConstantEffect>(),
                ThreatAttacks = new List<ThreatPrimaryAttack> { (ThreatPrimaryAttack)TentacleAttack, Asset<ThreatAnomalyCreep>("ThreatAnomalyCreep", s => s.Set("ThreatCreepPrefab", creep)), droneAttack },
                ThreatAmbients = new List<ThreatAmbientEffect>(),
            },
        };

        // A decision event per point-of-interest type (the list is indexed by the type): investigate for research data, or leave it.
        PoiEvents = Enum.GetValues(typeof(PointOfInterestTypes)).Cast<PointOfInterestTypes>().Select(t => Asset<POIEvent>("POIEvent" + t, e =>
        {
            e.eventBaseName = "_EventPOI" + t; e.eventID = "POI" + t; e.eventIndex = Events.allEvents.Count;
            e.eventActivateMessage = Message("POI" + t, Messagetype.DecisionMaking);
            e.allObjectiveTasks = new List<EventTaskBase>(); e.successEventOutcomes = new List<EventOutcome>(); e.failureEventOutcomes = new List<EventOutcome>();
            var research = Asset<ResearchDataOutcome>("POIResearch" + t, o => { o.outcomeAmount = 25; o.outcomeDescription = "_OutcomeResearchData"; });
            e.decisions = new List<Decision> { new("_DecisionInvestigate", 100, outcomes: new List<EventOutcome> { research }), new("_DecisionLeave", 100, outcomes: new List<EventOutcome>()) };
            e.isSingleTimeEvent = false;
            Events.allEvents.Add(e);
        })).ToList();

        // UV mode: an upgrade in the exploration column of the second tier.
        var uv = Asset<UVModeUnlockUpgrade>("TechTreeUVMode", i =>
        {
            i.techTreeItemType = TechTreeItemType.Upgrade; i.techTreeCategory = TechTreeCategory.Exploration; i.techTreeTierNum = 1;
            i.itemID = TechTree.techTreeItems.Count; i.sciencePointCostToUnlock = 40; i.itemState = ItemState.Available;
            i.techTreeRowNumber = 0; i.techTreeColumnNumber = 0;
            i.itemName = "_TechTreeUVModeName"; i.itemShortDescription = "_TechTreeUVModeShort"; i.itemDetailedDescription = "_TechTreeUVModeDescription";
            i.prerequisiteTechTreeItems = new List<TechTreeItem>();
            i.techTreeUnlock = new TechTreeUnlock[] { Asset<UVModeUnlock>("UVModeUnlock", u => u.isUVModeUnlocked = true) };
        });
        TechTree.techTreeItems.Add(uv);
        // Flash-bangs: the defensive tower's ambush launch, an upgrade in the same column.
        TechTree.techTreeItems.Add(Asset<TechTreeUpgradeItem>("TechTreeFlashBangs", i =>
        {
            i.techTreeItemType = TechTreeItemType.Upgrade; i.techTreeCategory = TechTreeCategory.Exploration; i.techTreeTierNum = 1;
            i.itemID = TechTree.techTreeItems.Count; i.sciencePointCostToUnlock = 40; i.itemState = ItemState.Available;
            i.techTreeRowNumber = 1; i.techTreeColumnNumber = 0;
            i.itemName = "_TechTreeFlashBangsName"; i.itemShortDescription = "_TechTreeFlashBangsShort"; i.itemDetailedDescription = "_TechTreeFlashBangsDescription";
            i.prerequisiteTechTreeItems = new List<TechTreeItem>();
            i.techTreeUnlock = new TechTreeUnlock[] { Asset<FlashBangUnlock>("FlashBangUnlock") };
        }));
    }

    /// <summary>What the main scene's managers hold for these: wave tuning, the tiers, the POI events, the sonar interval.</summary>
    public static void SetupVehicles(IList<GameObject> roots)
    {
        T Find<T>() where T : Component => roots.Select(r => r.GetComponentInChildren<T>(true)).First(c => c != null);
        var threat = Find<ThreatManager>();
        threat.ThreatTiers = ThreatTiers;
        threat.Set("tentacleAttack", TentacleAttack);
        threat.attackDamage = 100; threat.threatInactiveTimePeriod = 600; threat.waveWarningTimePeriod = 30;
        threat.baseDuration = 60; threat.baseAttackPowerModifier = 1; threat.baseTimeBetweenWaves = 600; threat.maxNumberOfAttacksDuringWave = 2; threat.baseAttackCooldown = 10;
        threat.stateMultipliers = new[] { 1f, 1.5f, 2f }; threat.attackNumberMultipliers = new[] { 1f, 1.5f, 2f };
        threat.buildingsToIgnore = new[] { BuildingTypesEnum.ConnectingTunnel, BuildingTypesEnum.PowerLine };
        threat.uvModeColour = new Color(0.5f, 0.2f, 1f);
        Find<EventTriggerManager>().Set("allPOIEvents", PoiEvents);
        Find<ControllableUnitManager>().yPositionMovementSpeed = 5; // a unit rises and sinks to its travel height and its dock at 5 m/s
        var sonar = Find<SonarTowerManager>();
        sonar.scanIntervalInSeconds = 30; sonar.MaxNumberOfScannedResources = 10;
    }
}

public static partial class GameData
{
    /// <summary>The UI scene's vehicle and expedition panels: a build button per submarine type, the expedition's crew slots.</summary>
    public static void VehicleUI(MenuController menu)
    {
        var panel = menu.menuControllerClickableObject;
        panel.buildSubs = Enum.GetValues(typeof(SubmarineType)).Cast<SubmarineType>().Distinct().OrderBy(t => (int)t).Select(t =>
        {
            var go = Obj(t.ToString(), panel.transform, typeof(RectTransform), typeof(SubFactoryConstruction), typeof(VehicleSelectionBehaviour));
            var button = go.GetComponent<VehicleSelectionBehaviour>();
            button.vehicleID = (int)t; button.vehicleSelectionName = "_Submarine" + t;
            button.Set("associatedSubFactory", go.GetComponent<SubFactoryConstruction>());
            return go.GetComponent<SubFactoryConstruction>();
        }).ToList();
        // The sonar tower's beacon buttons, one per scan type in the order of SonarScanType.
        var beacons = (GameObject)panel.Get("sonarTowerBeaconSelectionPanel");
        panel.sonarBeaconDensityKeys = Enumerable.Range(0, 8).Select(i => "_SonarBeacon" + (SonarScanType)i + "Density").ToList();
        for (int i = 0; i < 8; i++) Obj(((SonarScanType)i).ToString(), beacons.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(SharedButtonBehaviour));
        // Added after the scene is finished: more shared button behaviours would leave the panels' single ones unwired.
        var setup = menu.menuControllerExploration.expeditionSetup;
        // The expedition panel's lists, each with its own list base on its object and the item it fills; a list base pools its item when it wakes.
        void List(Component inventory, GameObject item)
        {
            var list = inventory.GetComponent<InventoryBase>() ?? inventory.gameObject.AddComponent<InventoryBase>();
            list.specificInventoryObject = item;
            if (list.GetComponent<SimpleObjectPooler>() is SimpleObjectPooler pooled) Object.DestroyImmediate(pooled);
            list.Set("pooler", null);
            list.Awake();
            inventory.Set("inventoryBase", list);
        }
        List((Component)setup.Get("biomeAquaticLifeInventory"), BiomeInfoItemPrefab);
        List((Component)menu.menuControllerLocationDisplayPanel.Get("biomeResourceInventory"), BiomeInfoItemPrefab);
        List((Component)menu.menuControllerLocationDisplayPanel.Get("aquaticLifeResourceInventory"), BiomeInfoItemPrefab);
        List((Component)setup.Get("biomeResourceInventory"), BiomeInfoItemPrefab);
        // The crew to choose from: an item with the images and texts the crew list fills (by InventoryImageData and InventoryTextData).
        ((Component)setup.Get("externalCrewListingInventory")).Set("submarineAssignment", true);
        List((Component)setup.Get("externalCrewListingInventory"), Prefab("ExpeditionCrewItem", go => go.GetComponent<InventoryItem>()
            .Items(Enum.GetNames(typeof(InventoryImageData)).Length, "imagesItems").Items(Enum.GetNames(typeof(InventoryTextData)).Length, "textItems", "textItemsTMP").Items(4, "buttons", "gameObjects"), typeof(RectTransform), typeof(InventoryItem)));
        foreach (var slot in (List<InternalCrewAssignment>)setup.Items(5, "internalCrewSlots").Get("internalCrewSlots")) // as many as the hardest expedition asks (ExpeditionObject.maxDifficulty)
        {
            slot.Items(8, "images", "gameObjects").Items(2, "buttons");
            foreach (var b in slot.buttons) b.button.image = b.button.gameObject.AddComponent<UnityEngine.UI.Image>();
            slot.Set("menuControllerExpeditionSetup", setup);
        }
        // The map: a 1000 px square image in the middle of the screen (the lists left of it, the expedition setup right; the
        // canvas's origin is the screen's corner), zoomed in its frame. Its click reads the pointer on it (mapRect); the hub's
        // and the camera's icons are drawn on it.
        var exploration = menu.menuControllerExploration;
        var map = (RectTransform)exploration.uIZoomImage.transform;
        map.SetParent(Obj("MapFrame", exploration.subCommandCanvas.transform).transform, false);
        map.parent.localPosition = new Vector3(960, 540, 0);
        map.sizeDelta = new Vector2(1000, 1000);
        exploration.Set("mapRect", map);
        foreach (var icon in new[] { "centralHubImage", "playerIcon" }) ((GameObject)exploration.Get(icon)).transform.SetParent(map, false);
    }
}
