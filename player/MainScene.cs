using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pathfinding;
using Unity.AI.Navigation;
using UnityEngine;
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

        var sr = Root("SceneReferenceController", typeof(SceneReferenceController)).GetComponent<SceneReferenceController>();
        var volume = GlobalVolume(); roots.Add(volume);

        // Camera rig: the controller moves the parent; the main camera (tag MainCamera) sits under it; a separate intro camera.
        var rig = Root("CameraRig", typeof(CameraController), typeof(CameraMovmentTemp), typeof(CameraOrbitFunctionality));
        var cam = Obj("Main Camera", rig.transform, typeof(Camera), typeof(HDAdditionalCameraData), typeof(AudioListener));
        cam.tag = "MainCamera";
        var intro = Root("IntroCamera", typeof(Camera), typeof(HDAdditionalCameraData));
        var cameras = Root("SceneCameras", typeof(SceneCameras)).GetComponent<SceneCameras>();
        cameras.allCameras = new[] { cam.GetComponent<HDAdditionalCameraData>(), intro.GetComponent<HDAdditionalCameraData>() };
        var move = rig.GetComponent<CameraMovmentTemp>();
        move.minWorldXRestriction = move.minWorldZRestriction = 256; move.maxWorldXRestriction = move.maxWorldZRestriction = 3840;

        Root("AstarPath", typeof(AstarPath));
        Root("NavMeshSurface", typeof(NavMeshSurface));
        var terrain = BuildTerrain(); roots.Add(terrain);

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

        sr.mainCamera = cam.GetComponent<Camera>();
        sr.introCamera = intro.GetComponent<Camera>();
        SetupManagers(roots);
        Wire(roots, GameData.All);
        Dump("MainScene", roots);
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
        var resources = Find<ResourceController>();
        resources.startingStockpileLimit = 500;
        var terrain = Find<TerrainGenerator3>();
        terrain.listOfBiomeScriptableObjects = GameData.Biomes.ToList();
        var biomes = Find<BiomeController>();
        biomes.defaultBiome = GameData.Biomes[0];
    }
}
