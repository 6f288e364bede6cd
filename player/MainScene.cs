using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.HighDefinition;
using static Kit;

// Scene 2 "MainScene": the world. GameController and the hub (SceneReferenceController) with every manager it holds,
// the camera rig, the terrain tiles, A* and the NavMesh surface, the prefab manager and the cost importers.
public static partial class Scenes
{
    // Hub members the scene file leaves empty: GameController copies them in from the persistent controller and the UI scene.
    static readonly HashSet<string> copiedAtRuntime = new() { "persistantController", "persistentAudioController", "menuControllerGameStart", "sceneController", "modLoader", "timeController", "developerConsoleBehaviour", "menuController" };

    static void BuildMainScene()
    {
        var roots = new List<GameObject>();
        GameObject Root(string name, params Type[] types) { var go = Obj(name, null, types); roots.Add(go); return go; }

        Root("SceneReferenceController", typeof(SceneReferenceController)); // first: its Awake sets SR for the others
        roots.Add(GlobalVolume());

        // Camera rig: the controller moves the parent; the main camera (tag MainCamera) sits under it; a separate intro camera.
        var rig = Root("CameraRig", typeof(CameraController), typeof(CameraMovmentTemp), typeof(CameraOrbitFunctionality));
        var cam = Obj("Main Camera", rig.transform, typeof(Camera), typeof(HDAdditionalCameraData), typeof(AudioListener));
        cam.tag = "MainCamera";
        var intro = Root("IntroCamera", typeof(Camera), typeof(HDAdditionalCameraData));
        var cameras = Root("SceneCameras", typeof(SceneCameras)).GetComponent<SceneCameras>();
        cameras.allCameras = new[] { cam.GetComponent<HDAdditionalCameraData>(), intro.GetComponent<HDAdditionalCameraData>() };
        var controller = rig.GetComponent<CameraController>();
        controller.cameraParent = rig; controller.cameraChild = cam;
        controller.cameraParentTarget = Root("CameraParentTarget"); controller.cameraOrbitTarget = Root("CameraOrbitTarget"); controller.cameraOrbitRaycaster = Root("CameraOrbitRaycaster");
        controller.terrainLayerMask = LayerMask.GetMask("Terrain");
        var move = rig.GetComponent<CameraMovmentTemp>();
        move.minWorldXRestriction = move.minWorldZRestriction = 256; move.maxWorldXRestriction = move.maxWorldZRestriction = 3840;
        move.MaxSpeed = 60; move.accelerationRate = 2; move.deaccelerationRate = 4;

        // A* over the whole map: one node per 8 m grid square (the grid textures' pixels).
        var astar = Root("AstarPath", typeof(AstarPath)).GetComponent<AstarPath>();
        astar.data.gridGraph.width = astar.data.gridGraph.depth = 512;
        astar.data.gridGraph.nodeSize = 8; astar.data.gridGraph.center = new Vector3(2048, 0, 2048);
        // The NavMesh surface: the walkable floors of buildings and tunnels, and the data the scene's bake left in it.
        var surface = Root("NavMeshSurface", typeof(NavMeshSurface)).GetComponent<NavMeshSurface>();
        surface.layerMask = LayerMask.GetMask("NavMesh", "NavMeshTunnel"); surface.navMeshData = new NavMeshData { name = "NavMeshSurface" };
        roots.Add(BuildTerrain());

        var game = Root("GameController", typeof(GameController), typeof(ObjectPlacement), typeof(GameIntro));
        game.GetComponent<GameController>().Set("persistantControllerPrefab", PersistentControllerPrefab);
        var prefabs = Root("PrefabManager", typeof(PrefabManager), typeof(BuildingResourceCostCSVImporter), typeof(SubmarineResourceCostCSVImporter));
        prefabs.GetComponent<BuildingResourceCostCSVImporter>().buildingResourceCost = GameData.BuildingCostCsv;
        prefabs.GetComponent<SubmarineResourceCostCSVImporter>().submarineResourceCost = GameData.SubmarineCostCsv;

        // One object per manager the hub holds, unless the scene already has it.
        foreach (var f in typeof(SceneReferenceController).GetFields(BindingFlags.Instance | BindingFlags.Public))
            if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(GameController).Assembly && !f.FieldType.IsAbstract
                && !copiedAtRuntime.Contains(f.Name) && !roots.Any(r => r.GetComponentInChildren(f.FieldType, true) != null))
                Root(f.FieldType.Name, f.FieldType);
        foreach (var t in MainSceneExtras) if (!roots.Any(r => r.GetComponentInChildren(t, true) != null)) Root(t.Name, t);

        Finish(roots, t => persistentTypes.Contains(t) || MenuType(t) || typeof(SceneReferenceController).GetFields().Any(f => copiedAtRuntime.Contains(f.Name) && f.FieldType == t));
        SetupManagers(roots);
        GameData.SetupVehicles(roots);
        // The scene's one A* object: the blanks made for the hub's and the grid handler's references go (the last awake would be the active graph).
        foreach (var holder in new Component[] { roots[0].GetComponent<SceneReferenceController>(), roots.Select(r => r.GetComponentInChildren<TerrainGridHandler>(true)).First(c => c != null) }) UnityEngine.Object.DestroyImmediate(holder.transform.Find("astarPath").gameObject);
        GameData.BuildingMasks(roots);
        GameData.SetupTunnels(roots);
        GameData.SetupResearch(roots);
        Savables(roots);
        WireCameras(roots, cam, intro);
        GameData.PhotoModeRig(roots, rig, cam);
        Sounds(roots);
        GameData.Pools(roots.Select(r => r.GetComponentInChildren<LensController>(true)).First(c => c != null).lensObjectPooler, 8, ("TCMarker", GameData.TunnelConnectionMarkerPrefab));
        GameData.Pools(roots.Select(r => r.GetComponentInChildren<PathController>(true)).First(c => c != null).tunnelObjectPooler, 4, GameData.TunnelSegments.Zip(GameData.TunnelSegmentPrefabs).ToArray());
        mainTypes.Clear(); mainTypes.UnionWith(roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).Select(c => c.GetType()).Where(Singleton));
    }

    // The scene's camera references by name: the player's (main) camera, or the intro camera; others (photo mode…) keep their own.
    static void WireCameras(List<GameObject> roots, GameObject main, GameObject intro)
    {
        foreach (var c in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).Where(c => c.GetType().Assembly == typeof(GameController).Assembly))
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType != typeof(Camera) && f.FieldType != typeof(GameObject)) continue;
                var n = f.Name.ToLowerInvariant();
                var go = n.EndsWith("introcamera") ? intro : n.EndsWith("maincamera") || n.EndsWith("playercamera") || n == "currentcamera" ? main : null;
                if (go != null) f.SetValue(c, f.FieldType == typeof(Camera) ? go.GetComponent<Camera>() : go);
            }
    }

    // Components the managers reference that the hub does not hold.
    static readonly Type[] MainSceneExtras =
    {
        typeof(CrewAssignmentManager), typeof(TerrainGridHandler), typeof(PowerlineBuilder),
    };

    // The 4096 m world: 16 tiles of 1024 m, heightmap 513 (2 m a sample), alphamap 512 with 13 layers, indexed as TerrainUtilities.GetCurrentTerrain reads them.
    static GameObject BuildTerrain()
    {
        var root = Obj("Terrain", null, typeof(TerrainUtilities));
        var utils = root.GetComponent<TerrainUtilities>();
        var tiles = new Terrain[16];
        var colliders = new TerrainCollider[16];
        for (int xi = 0; xi < 4; xi++)
            for (int zi = 0; zi < 4; zi++)
            {
                int index = xi / 2 * 8 + xi % 2 * 2 + zi / 2 * 4 + zi % 2;
                var tile = Obj("Terrain " + index, root.transform, typeof(Terrain), typeof(TerrainCollider));
                tile.layer = LayerMask.NameToLayer("Terrain");
                tile.transform.position = new Vector3(xi * 1024, 0, zi * 1024);
                var data = GameData.TerrainTile();
                tiles[index] = tile.GetComponent<Terrain>();
                tiles[index].terrainData = data;
                colliders[index] = tile.GetComponent<TerrainCollider>();
                colliders[index].terrainData = data;
            }
        utils.terrainList = tiles.ToList();
        utils.terrainDataList = tiles.Select(t => t.terrainData).ToList();
        utils.terrainColliderList = colliders.ToList();
        utils.terrainDirtyList = tiles.Select(_ => false).ToList();
        var grid = Obj("TerrainGridHandler", root.transform, typeof(TerrainGridHandler)).GetComponent<TerrainGridHandler>();
        grid.gridTerrains = tiles.ToList();
        grid.gridTerrainData = utils.terrainDataList.ToList();
        utils.terrainGridHandler = grid;
        return root;
    }

    // The values the scene file holds on the managers (tuning numbers, data references, lists).
    static void SetupManagers(List<GameObject> roots)
    {
        T Find<T>() where T : Component => roots.Select(r => r.GetComponentInChildren<T>(true)).First(c => c != null);
        Find<CrewObjectPoolManager>().allCrewOjectPrefabs = GameData.CrewBodies.ToList();
        // The wildlife pool: its functionality beside the crew's, and an animal body per species (by animal ID).
        var pool = Find<ObjectPoolController>();
        var wildlifePool = Obj("wildlifeObjectPoolFunctionality", pool.transform, typeof(WildlifeObjectPoolFunctionality)).GetComponent<WildlifeObjectPoolFunctionality>();
        wildlifePool.wildlifeManager = Find<WildlifeManager>();
        pool.wildlifeObjectPoolFunctionality = wildlifePool;
        Find<WildlifeObjectPoolManager>().allPrefabs = GameData.AnimalBodies.ToList();
        var crew = Find<CrewManager>(); // hunger out of 100: hungry below 50, one food restores 10
        crew.hungryThreshold = 50; crew.hungerDepleteBaseAmount = 1; crew.foodEatenHungerBaseAmount = 10;
        GameData.CrewSurvival(crew);
        Find<ControllableUnitManager>().Set("startingDrones", new List<SubmarineType> { SubmarineType.ConstructionDrone, SubmarineType.ConstructionDrone, SubmarineType.MiningDrone });
        var relations = Find<CrewRelationsManager>();
        relations.verylowThresold = 10; relations.lowThresold = 30; relations.mediumThresold = 50; relations.highThresold = 70; relations.veryHighThresold = 90;
        relations.baseCrewRelationValue = relations.currentCrewRelationValue = relations.currentDisplayCrewRelationValue = 60;
        relations.crewRelationTick = 5; relations.moveTowardsSpeed = 5;
        relations.individualCrewDeathAffector = GameData.DeathAffector; relations.individualCrewUnhousedAffector = GameData.UnhousedAffector;
        relations.individualCrewNoLightAffector = GameData.NoLightAffector; relations.individualCrewUnemployedAffector = GameData.UnemployedAffector;
        relations.individualCrewHungryAffector = GameData.HungryAffector; relations.individualCrewStarvingAffector = GameData.StarvingAffector;
        relations.Set("crewRelationsEventAffector", GameData.EventAffector).Set("persistantRecreationAffector", GameData.RecreationAffector);
        var resources = Find<ResourceController>();
        resources.startingStockpileLimit = 500;
        var terrain = Find<TerrainGenerator3>();
        terrain.listOfBiomeScriptableObjects = GameData.Biomes.ToList();
        terrain.tiers = GameData.Tiers; terrain.rapidTestingTiers = GameData.Tiers;
        terrain.habitatPrefab = terrain.anomalyHabitatPrefab = GameData.HabitatPrefab;
        terrain.minSeed = 0; terrain.maxSeed = 10000; terrain.firstTierInnerRadius = 150; terrain.startingAreaFlattenRadius = 352;
        terrain.numberOfStarterHabitats = 2; terrain.maxResourceChance = 100; terrain.resourceChance = 10; terrain.smoothingPasses = 1; terrain.perlinScale = 0.0015f;
        typeof(TerrainGenerator3).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(terrain, null); // as the editor does on a scene change
        // The selection wheel: one category per building category, listing the buildings the prefab manager has in it.
        var wheel = Find<WheelSelectionController>();
        foreach (BuildingCategoryEnum category in Enum.GetValues(typeof(BuildingCategoryEnum)))
        {
            if (category == BuildingCategoryEnum.Unused) continue;
            var w = Obj(category + "Wheel", wheel.transform, typeof(WheelCategory)).GetComponent<WheelCategory>();
            w.categoryType = category;
            w.allBuildings = GameData.Prefabs.buildings.Where(b => b.buildingModule.buildingCategory == category).Select(b => b.buildingModule.buildingType).ToList();
            w.currentWheelSelectionCategoryLocalisationKeys = w.allBuildings.Select(b => "_Building" + b).ToList();
            w.currentWheelCategoryLocalisationKey = "_BuildingCategory" + category;
            wheel.allWheelCategories.Add(w);
        }
        Find<TechTreeController>().tierBiomeRequirements = GameData.TierBiomeRequirements;
        var upgrades = Find<UpgradeController>();
        upgrades.ResetModuleUpgrades(); // the editor's "Reset Module Upgrades": one entry per building type, saved with the scene
        foreach (var u in upgrades.allModuleUpgrades) Serialized(u);
        var triggers = Find<EventTriggerManager>();
        triggers.firstObjectiveEventStrandNormal = GameData.FirstStrandNormal; triggers.firstObjectiveEventStrandTutorial = GameData.FirstStrandTutorial;
        triggers.anomalyEventStrand = GameData.AnomalyStrand; triggers.unlockUVModeStrand = GameData.UVModeStrand;
        triggers.biomeScanEvent = GameData.BiomeScanEvent; triggers.distressBeaconEvent = GameData.DistressBeaconEvent;
        triggers.anomalyDarknessAttack = GameData.DarknessAttackEvent; triggers.anomalyTentacleAttack = GameData.TentacleAttackEvent;
        triggers.Set("lastDitchEvent", GameData.LastDitchEvent).Set("aggresionInjuryEventGeneralist", GameData.InjuryEventGeneralist).Set("aggresionInjuryEventSpecalist", GameData.InjuryEventSpecialist);
        var cine = Find<CineMachineManager>();
        cine.virtualCamera1.gameObject.AddComponent<Cinemachine.CinemachineOrbitalTransposer>();
        cine.cinematicCamera.SetActive(false);
        // Photo mode's free camera is the photo mode camera (off until photo mode), orbiting through its own virtual camera.
        var photo = Find<PhotoModeController2>();
        photo.photoModeFreeCamera.virtualCamera1.gameObject.AddComponent<Cinemachine.CinemachineOrbitalTransposer>();
        photo.photoModeCamera = photo.photoModeFreeCamera.gameObject; photo.photoModeCamera.SetActive(false);
        photo.photoModeCamera.AddComponent<Camera>(); photo.photoModeCamera.AddComponent<Cinemachine.CinemachineVirtualCamera>();
        var culling = Find<TerrainCameraCulling>();
        culling.pixelErrors = new[] { 5, 10, 20, 40 }; culling.highestPixelError = 40; culling.cutoffPixelError = 5; culling.Set("lowestQualityDistance", 512);
        var placement = Find<ObjectPlacement>().Items(4, "buildingGridMovementAudio");
        Find<GameAudioController>().Items(3, "attackImpactSounds", "buildingSelectionAudioSources", "musicAudioSources", "mediumTensionAudioSources", "highTensionAudioSources", "threatVocalSound");
        placement.spawnablePointsOfInterest = GameData.PointsOfInterest.ToList();
        placement.resourceSpawnMinimumDistanceFromCentralHub = 100;
        Find<AreaLightManager>().resourceLayer = 1 << GameData.ResourceLayer;
        var biomes = Find<BiomeController>();
        biomes.defaultBiome = GameData.Biomes[0];
        biomes.Set("newBiomeExpeditionDestinationGameobject", GameData.ExpeditionDestinationPrefab);
        var gridMat = new Material(Shader.Find("Shader Graphs/TerrainGrid")) { name = "TerrainGrid" };
        gridMat.SetFloat("_GridSpacing", 0.04f); // 8 m squares: ObjectPlacement.SetUpGridSpacing turns it into 200 × spacing
        var grid = Find<TerrainGridHandler>().Set("gridMat", gridMat);
        // The grid textures (8 m a pixel): the premade main grid is valid ground with an out-of-bounds border, as the editor tools bake it.
        Texture2D Tex(string name) => new Texture2D(512, 512, TextureFormat.RGB24, false) { name = name };
        grid.premadeMainTexture = Tex("PremadeMainGrid"); grid.texLights = Tex("LightArea"); grid.texAnomaly = Tex("AnomalyArea"); grid.biomeTexture2D = Tex("Biomes");
        grid.Set("heightMapTexture2D", Tex("HeightMap"));
        grid.pixelBounds = 32; grid.resourceColour = new Color(1f, 0.5f, 0f);
        grid.invalidMainGridColours = new[] { grid.invalidMainGridColour, grid.resourceColour };
        grid.invalidDirectGridColours = new[] { grid.invalidMainGridColour };
        grid.validPowerlineGridColours = new[] { grid.validPowerlineGridColour };
        grid.invalidPowerlineGridColours = new Color[0]; // no grid colour forbids a power line's path
        grid.SetPixelOutOfBounds();
        grid.ResetTexture();
        var tutorials = Find<TutorialManager>();
        tutorials.displayTime = tutorials.timer = 5;
        GameData.WireStory(triggers, tutorials);
        var day = Find<DayCycleController>();
        day.lengthOfDayInSeconds = 180; day.workStartTime = 8; day.workEndTime = 18; day.isDayNightCycle = true;
        day.Set("resourceConsumptionTime", 12).Set("scienceGenerationTime", 18);
        GameData.EconomyManagers(t => roots.Select(r => r.GetComponentInChildren(t, true)).First(c => c != null));
    }
}
