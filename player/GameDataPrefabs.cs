/*
 * Builds every prefab the prefab manager asset lists and then gives each savable one its save
 * data. Square and Renderer make the shared pieces, a flat quad mesh and a lit mesh child.
 * BuildingObject puts together a building's root, footprint, volume and assets, then runs a
 * per-building fill delegate. Unit does the same for submarines and drones. BuildPrefabs lists the
 * buildings in order and appends those that other builders make. It then stores everything in the
 * Prefabs asset and, last, walks allPrefabs to set up each SavableEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// The prefabs the prefab manager lists: a few buildings with their modules, resources, points of interest and units.
public static partial class GameData
{
    /// <summary>
    /// Assigned near the end of BuildPrefabs, so code reading it must run after that call.
    /// </summary>
    public static PrefabManagerScriptableObject Prefabs;

    /// <summary>
    /// A quad centred on the origin in the XZ plane: size 32 puts its corners at ±16. A nonzero
    /// height lifts the +z edge, tilting the quad. Only vertices and triangles are set, so it has
    /// no normals or UVs.
    /// </summary>
    static Mesh Square(float size, float height = 0)
    {
        var m = new Mesh { name = "Square" + size };
        float h = size / 2;
        m.vertices = new[] { new Vector3(-h, 0, -h), new Vector3(h, 0, -h), new Vector3(h, height, h), new Vector3(-h, height, h) };
        // Both triangles wind clockwise seen from above, so the quad faces up (+Y) in Unity.
        m.triangles = new[] { 0, 2, 1, 0, 3, 2 };
        m.RecalculateBounds();
        return m;
    }

    static MeshRenderer Renderer(Transform parent, string name)
    {
        var go = Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
        var r = go.GetComponent<MeshRenderer>();
        // Each call makes its own material instance named after the object. The MeshFilter is left
        // without a mesh.
        r.sharedMaterials = new[] { new Material(Shader.Find("HDRP/Lit")) { name = name } };
        return r;
    }

    /// <summary>A building prefab: BuildingModule with its footprint, volume, exterior and the given modules on the root.</summary>
    static BuildingPrefab Building(BuildingTypesEnum type, BuildingCategoryEnum category, float size, Action<BuildingModule> fill, params Type[] modules)
    {
        var go = Engine.Asset(() => BuildingObject(type, category, size, fill, modules));
        // The selection sprite is looked up by the type name plus "Icon", such as
        // "LivingQuartersIcon".
        return new BuildingPrefab { gameObject = go, buildingModule = go.GetComponent<BuildingModule>(), buildingSelectionSprite = Sprite(type + "Icon") };
    }
    static GameObject BuildingObject(BuildingTypesEnum type, BuildingCategoryEnum category, float size, Action<BuildingModule> fill, Type[] modules)
    {
        var go = Obj(type.ToString());
        var module = go.AddComponent<BuildingModule>();
        // Keys are built from the enum name: LivingQuarters gives "_BuildingLivingQuarters" and
        // "_BuildingLivingQuartersDescription".
        module.buildingType = type; module.buildingCategory = category; module.objectName = "_Building" + type; module.objectDescription = "_Building" + type + "Description";
        module.savableEntity = go.AddComponent<SavableEntity>();
        // The extra modules are added before fill runs, so fill can fetch them with GetComponent
        // (the hub's DockModule, for example).
        foreach (var t in modules) go.AddComponent(t);
        var footprint = Obj("Footprint", go.transform, typeof(MeshCollider), typeof(MeshFilter), typeof(MeshRenderer));
        footprint.GetComponent<MeshCollider>().sharedMesh = Square(size);
        module.buildingFootprintCollider = footprint.GetComponent<MeshCollider>();
        module.buildingFootprintMeshRenderer = footprint.GetComponent<MeshRenderer>();
        // Runs only after both footprint references are on the module.
        BuildingFootprint(module, size);
        var volume = Obj("Volume", go.transform, typeof(BoxCollider));
        // Footprint-wide and 10 tall, centred on the root: size 16 gives a 16×10×16 box reaching 5
        // below and 5 above.
        volume.GetComponent<BoxCollider>().size = new Vector3(size, 10, size);
        volume.layer = BuildingVolumeLayer;
        module.buildingVolumeCollider = volume.GetComponent<BoxCollider>();
        var assets = Obj("BuildingAssets", go.transform, typeof(ChildBuildingPrefab));
        module.buildingAssets = assets;
        module.childBuildingPrefab = assets.GetComponent<ChildBuildingPrefab>();
        // One default exterior renderer; a fill may replace the array, as the ruined hub's does.
        module.childBuildingPrefab.exteriorMeshes = new Renderer[] { Renderer(assets.transform, "Exterior") };
        module.childBuildingPrefab.buildingLODs = new List<GameObject>();
        var nav = Obj("NavMesh", assets.transform, typeof(MeshFilter));
        nav.GetComponent<MeshFilter>().sharedMesh = Square(size); // the floor crew walk on, out to the building's sides (its tunnels' doors)
        nav.layer = LayerMask.NameToLayer("NavMesh");
        module.childBuildingPrefab.navMeshFilter = nav.GetComponent<MeshFilter>();
        // Runs after every part exists, so a fill can reach buildingAssets, childBuildingPrefab
        // and the colliders. A null fill leaves the defaults.
        fill?.Invoke(module);
        // Called last, after fill, so it sees the finished object.
        Scenes.FinishPrefab(go);
        return go;
    }

    /// <summary>A submarine or drone: the unit, its pathfinding and its one module, with a body to see and click.</summary>
    static ControllableUnitPrefab Unit(SubmarineType type, Type module)
    {
        var go = Engine.Asset(() =>
        {
            // The given module type is added along with the unit's movement, save and collider
            // components, on a root with no parent.
            var unit = Obj(type + "Unit", null, typeof(ControllableUnit), typeof(Pathfinding.Seeker), typeof(MovingObjectPathfinding), typeof(SavableEntity), module, typeof(BoxCollider));
            var u = unit.GetComponent<ControllableUnit>();
            u.submarineType = type; u.objectName = "_Submarine" + type;
            u.meshRenderer = Renderer(unit.transform, "Hull");
            // Both visibility fields point at the hull child, not the unit root.
            u.visualMeshGameObject = u.visableObject = u.meshRenderer.gameObject;
            // The click box is 4 wide, 2 tall and 6 long, on the ClickableObject layer set below.
            unit.GetComponent<BoxCollider>().size = new Vector3(4, 2, 6);
            unit.layer = LayerMask.NameToLayer("ClickableObject");
            unit.GetComponent<MovingObjectPathfinding>().maxSpeed = 10;
            Scenes.FinishPrefab(unit);
            return unit;
        });
        // localizationKey is the same string as the unit's objectName, for example
        // "_SubmarineMiningDrone".
        return new ControllableUnitPrefab { gameObject = go, controllableUnitScript = go.GetComponent<ControllableUnit>(), localizationKey = "_Submarine" + type, controllableUnitSprite = Sprite(type + "Icon") };
    }

    static void BuildPrefabs()
    {
        // Each settings asset is shared by every building of its kind. The hub's reaches twice as
        // far as the small light's (96 against 48).
        var hubLight = Asset<LightSettingsSC>("HubLightSettings", l => l.lightSettings = new LightSettings { placeableRange = 96, innerAngle = 60, outerAngle = 90, maxIntensity = 1000, distance = 120 });
        var smallLight = Asset<LightSettingsSC>("IncandescentLightSettings", l => l.lightSettings = new LightSettings { placeableRange = 48, innerAngle = 50, outerAngle = 80, maxIntensity = 600, distance = 80 });
        // Both light fields get the same asset, so the limited-range settings match the normal
        // ones.
        void Light(BuildingModule b, LightSettingsSC settings) { var l = b.GetComponent<LightModule>(); l.lightSettingsSC = l.LimitedRangeLightSettingsSC = settings; }
        // Crew slots: beds (residential) or jobs (workplace, for the given specialism).
        void Roles(BuildingModule b, RoleType type, int n, CrewSpecialistType specialist = CrewSpecialistType.Any)
        {
            // Adds n identical slots. Only a workplace marks the building as needing crew and sets
            // its required specialist; residential slots just add beds.
            for (int i = 0; i < n; i++) b.buildingRoles.Add(new BuildingRole { roleType = type, specialistTypeRequired = specialist, buildingModule = b });
            if (type == RoleType.Workplace) { b.requiresCrew = true; b.buildingRequiredSpecialistType = specialist; }
        }
        var buildings = new List<BuildingPrefab>
        {
            Building(BuildingTypesEnum.CentralHub, BuildingCategoryEnum.Infrastructure, 32, b =>
            {
                b.buildingRequiresConstruction = false; b.playerCanDestroyInMenu = false; Light(b, hubLight);
                // Four docks around the hub, where the drones rest.
                b.GetComponent<DockModule>().dockingPoints = Enumerable.Range(0, 4).Select(i =>
                {
                    var dock = Obj("DockingPoint" + i, b.transform);
                    // Rotates (0, 8, 20) by 90° steps about Y: i=0 → (0,8,20), i=1 → (20,8,0), i=2
                    // → (0,8,-20), i=3 → (-20,8,0), all 8 up and 20 out.
                    dock.transform.localPosition = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 8, 20);
                    return new DockingPoint { isFree = true, pos = dock.transform };
                }).ToList();
            }, typeof(HabitationModule), typeof(LightModule), typeof(DockModule), typeof(PowerGeneratorModule), typeof(OxygenGeneratorModule)),
            Building(BuildingTypesEnum.DestroyedCentralHub, BuildingCategoryEnum.Research, 32, b =>
            {
                b.playerCanDestroyInMenu = false; // built on the spot (SpawnBuildingAndPlaceAtLocation), so it joins the buildings list as a loaded one does
                // Three scientists repair it and research the samples assigned to it. It needs them to work (as the crew lens and the crew
                // requirements task take it), so it is no working building, which drops its point of interest, until staffed.
                Roles(b, RoleType.Workplace, 3, CrewSpecialistType.Scientist);
                // Replaces the single default exterior with four named renderers under the
                // building's assets.
                b.childBuildingPrefab.exteriorMeshes = new[] { "Repaired", "Glass", "Destroyed", "GlassBroken" }.Select(n => (Renderer)Renderer(b.buildingAssets.transform, n)).ToArray();
                var poi = b.GetComponent<PointOfInterest>(); poi.pointOfInterestType = PointOfInterestTypes.DestroyedCentralHub; poi.objectName = "_POIDestroyedCentralHub";
                // Makes the ruin an expedition destination that points at its own point of
                // interest.
                var target = b.GetComponent<ExpeditionObject>(); target.expeditionDestinationObjectType = ExpeditionDestinationObjectType.PointOfInterest; target.destinationPointOfInterest = poi;
                b.GetComponent<DockModule>().dockingPoints = new List<DockingPoint>(); // the old hub's dock: transport submarines set crew down; no berth is left
            }, typeof(DestroyedLabModule), typeof(PointOfInterest), typeof(ExpeditionObject), typeof(DockModule)),
            Building(BuildingTypesEnum.LivingQuarters, BuildingCategoryEnum.Population, 16, b => Roles(b, RoleType.Residential, 8), typeof(HabitationModule)),
            Building(BuildingTypesEnum.ConnectingTunnel, BuildingCategoryEnum.Infrastructure, 8, null, typeof(TunnelModule)),
            Building(BuildingTypesEnum.PowerLine, BuildingCategoryEnum.Power, 4, null, typeof(PowerLineModule)),
            Building(BuildingTypesEnum.IncandescentLight, BuildingCategoryEnum.Infrastructure, 8, b => { Light(b, smallLight); b.canBePlacedInDarkness = true; }, typeof(LightModule)), // placed where its light reaches another's
            Building(BuildingTypesEnum.FuelBurningGenerator, BuildingCategoryEnum.Power, 16, b => Roles(b, RoleType.Workplace, 2, CrewSpecialistType.Generalist), typeof(PowerGeneratorModule)),
            Building(BuildingTypesEnum.OxygenGenerator, BuildingCategoryEnum.LifeSupport, 16, b => Roles(b, RoleType.Workplace, 2, CrewSpecialistType.Generalist), typeof(OxygenGeneratorModule)),
            Building(BuildingTypesEnum.LowQualityFarm, BuildingCategoryEnum.Agriculture, 16, b => Roles(b, RoleType.Workplace, 3, CrewSpecialistType.Generalist), typeof(ProductionModule)),
            Building(BuildingTypesEnum.BasicResearchLab, BuildingCategoryEnum.Research, 16, b => Roles(b, RoleType.Workplace, 2, CrewSpecialistType.Scientist), typeof(ResearchModule)),
            Building(BuildingTypesEnum.FoodStockpile, BuildingCategoryEnum.Resources, 16, null, typeof(StockpileModule)),
            // Cools the buildings within 48 m, which the volcanic vents' heat otherwise damages and empties of crew; it stands the heat itself.
            Building(BuildingTypesEnum.CoolingBuilding, BuildingCategoryEnum.LifeSupport, 16, b => { b.ImmuneToHeatDamage = true; b.objectAreaOfEffect = Obj("AreaOfEffect", b.transform); Area(b, 48); }, typeof(CoolingModule), typeof(AreaOfEffectModule)),
            Building(BuildingTypesEnum.Elevator, BuildingCategoryEnum.Infrastructure, 8, Elevator),
        };
        // These builders run in this order, each adding to or reading the list built so far.
        buildings.AddRange(VehicleBuildings());
        EconomyPrefabs(buildings);
        buildings.AddRange(CrewBuildings());
        buildings.AddRange(ResearchBuildings());
        TunnelPrefabs(buildings);
        // ToList materialises the attachments before AddRange. If Attachments yielded lazily while
        // reading buildings, adding to that same list mid-enumeration would throw.
        buildings.AddRange(Attachments(buildings).ToList()); // after the tunnels: the ones joining a building at a connection point use its connection points
        var units = new List<ControllableUnitPrefab>
        {
            Unit(SubmarineType.ConstructionDrone, typeof(ConstructionSubmarineModule)),
            Unit(SubmarineType.MiningDrone, typeof(MiningSubmarineModule)),
            Unit(SubmarineType.Exploration, typeof(ExplorationSubmarineModule)),
            Unit(SubmarineType.Transportation, typeof(TransportationSubmarineModule)),
            Unit(SubmarineType.NULL, typeof(HuntingSubmarineModule)),
        };
        Prefabs = Asset<PrefabManagerScriptableObject>("Prefab Manager", p =>
        {
            p.masterAudioMixerGroup = MixerGroup;
            p.buildings = buildings;
            p.resourcePrefabs = ResourcePrefabs;
            // Each point of interest takes its keys from its object name: "_POI" plus the name,
            // and the name plus "Sprite" for its sprite.
            p.pointOfInterestPrefabs = PointsOfInterest.Select(g => new PointOfInterestPrefab { gameObject = g, pointOfInterestScript = g.GetComponent<PointOfInterest>(), localizationKey = "_POI" + g.name, pointOfInterestSprite = Sprite(g.name + "Sprite") }).ToList();
            p.controllableUnitPrefabs = units;
            // The order of this chain is the order of allPrefabs. Moving or inserting an entry
            // shifts the index of every prefab after it.
            p.allPrefabs = buildings.Select(b => b.gameObject).Concat(ResourcePrefabs.Select(r => r.gameObject)).Concat(PointsOfInterest).Append(TumorPrefab).Append(HabitatPrefab).Concat(TunnelSegmentPrefabs).Append(TunnelSplinePrefab).Append(PowerSplinePrefab)
                .Concat(units.Select(u => u.gameObject)).Concat(CrewBodies.Select(c => c.gameObject)).Append(ExpeditionDestinationPrefab).ToList();
        });
        // Save ids: each prefab's index in allPrefabs; instances made from it get their own unique id on Awake.
        foreach (var go in Prefabs.allPrefabs)
        {
            var entity = go.GetComponent<SavableEntity>();
            // Prefabs without a SavableEntity are skipped, so they get no manager reference or id.
            if (entity == null) continue;
            entity.PrefabManagerScriptableObject = Prefabs;
            entity.GeneratePrefabID(); entity.SetSavabletype(); entity.isInstantiated = true;
            entity.isReadyToSave = go.GetComponent<BuildingModule>() == null; // as the editor's UpdateReadyToSave leaves them: a building gets ready once placed
        }
    }
}
