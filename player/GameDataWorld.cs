/*
 * Builds the world-generation assets: prefabs for points of interest, resource deposits, the
 * anomaly tumour and the habitat, the six biomes, and the three tiers that choose among them.
 * Every scattered prefab comes from WorldObject, which wraps its construction in Engine.Asset and
 * passes the half-built object to a fill callback for its type-specific parts. BuildTiers reads
 * biomes from the Biomes array by index, so it needs that array filled first, in the order
 * BuildBiomes returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// The world's data: biomes and the tiers they spawn in, and the things the generator scatters (points of interest,
// resource deposits, anomaly tumours, habitats).
public static partial class GameData
{
    /// <summary>
    /// One prefab per PointOfInterestTypes value except None, in the enum's declared order.
    /// </summary>
    public static GameObject[] PointsOfInterest;
    public static GameObject HabitatPrefab, TumorPrefab;
    public static List<Tier> Tiers;
    public static List<ResourcePrefab> ResourcePrefabs;
    /// <summary>
    /// Looked up on every read; Unity's NameToLayer gives -1 when no layer has that name.
    /// </summary>
    public static int ResourceLayer => LayerMask.NameToLayer("Resource");

    /// <summary>A thing on the sea floor: its component, a footprint (plane collider of size), an expedition target and a save entity.</summary>
    static GameObject WorldObject(string name, Type main, float size, ExpeditionDestinationObjectType destination, Action<GameObject> fill = null) => Engine.Asset(() =>
    {
        // Every world object gets the same four components. The footprint child is named
        // "FootprintPlane", and the point-of-interest and tumour fills find it by that exact name,
        // so renaming it breaks their Find calls.
        var go = Obj(name, null, main, typeof(SavableEntity), typeof(Footprint), typeof(ExpeditionObject));
        var plane = Obj("FootprintPlane", go.transform, typeof(MeshCollider));
        plane.GetComponent<MeshCollider>().sharedMesh = Square(size);
        go.GetComponent<Footprint>().footprintPlaneMeshCollider = plane.GetComponent<MeshCollider>();
        go.GetComponent<ExpeditionObject>().expeditionDestinationObjectType = destination;
        go.GetComponent<SavableEntity>().savableType = SavableType.Resource; // made again on load and restored with the resources, under whose parent they stand
        Renderer(go.transform, name + "Visual");
        // The fill runs after the visual renderer exists and before FinishPrefab, so whatever it
        // adds is part of the finished prefab.
        fill?.Invoke(go);
        Scenes.FinishPrefab(go);
        return go;
    });

    static void BuildWorldPrefabs()
    {
        // The trench gets a 48 footprint and every other type gets 16. All of them are expedition
        // destinations of type PointOfInterest.
        PointsOfInterest = Enum.GetValues(typeof(PointOfInterestTypes)).Cast<PointOfInterestTypes>().Where(t => t != PointOfInterestTypes.None)
            .Select(t => WorldObject(t.ToString(), typeof(PointOfInterest), t == PointOfInterestTypes.Trench ? 48 : 16, ExpeditionDestinationObjectType.PointOfInterest, go =>
            {
                var poi = go.GetComponent<PointOfInterest>();
                poi.pointOfInterestType = t; poi.objectName = "_POI" + t;
                go.GetComponent<ExpeditionObject>().destinationPointOfInterest = poi;
                go.GetComponent<ExpeditionObject>().showConfirmationDialogue = t == PointOfInterestTypes.CreatureHabitat; // the final destination asks first
                go.transform.Find("FootprintPlane").gameObject.layer = LayerMask.NameToLayer("ClickableObject"); // where an area of effect (a sonar beacon's) finds it
                // The trench's four snap points along its length (generators snap to them; an expedition drops flares at the second and fourth).
                if (t == PointOfInterestTypes.Trench) poi.snapPointsObjects = Enumerable.Range(0, 4).Select(i =>
                {
                    var snap = Obj("SnapPoint" + i, go.transform, typeof(SnapPoint), typeof(Footprint)).GetComponent<SnapPoint>();
                    // x = i * 12 - 18 places the four snap points at -18, -6, 6 and 18 along the
                    // trench: evenly spaced 12 apart and centred on its origin.
                    snap.transform.localPosition = new Vector3(i * 12 - 18, 0, 0);
                    snap.footprint = snap.GetComponent<Footprint>();
                    snap.footprint.footprintPlaneMeshCollider = Obj("FootprintPlane", snap.transform, typeof(MeshCollider)).GetComponent<MeshCollider>();
                    // Each snap point has its own square footprint of 8, separate from the
                    // trench's own footprint.
                    snap.footprint.footprintPlaneMeshCollider.sharedMesh = Square(8);
                    snap.visibleMesh = Renderer(snap.transform, "SnapPointVisual");
                    return snap;
                }).ToArray();
            })).ToArray();

        // Deposits the biomes spawn: small ones of every building material, large ones of coal and oil.
        ResourcePrefabs = new List<ResourcePrefab>();
        // Names the prefab after the type plus "Deposit" or "LargeDeposit", for example
        // "IronDeposit" or "CoalLargeDeposit". Small deposits get footprint and box width 8; large
        // ones get 24. The sprites and localization key come from the type name, so assets must
        // follow that naming.
        void Deposit(ResourceType type, bool large, ResourceCategory category, int min, int max) => ResourcePrefabs.Add(new ResourcePrefab
        {
            gameObject = WorldObject(type + (large ? "LargeDeposit" : "Deposit"), typeof(Resource), large ? 24 : 8, large ? ExpeditionDestinationObjectType.LargeResouceDeposit : ExpeditionDestinationObjectType.SmallResourceDeposit, go =>
            {
                var r = go.GetComponent<Resource>();
                r.resourceType = type; r.isLargeResourceDeposit = large; r.resourceCategory = category; r.objectName = type.ToString();
                r.minDepositThreshold = min; r.maxDepositThreshold = max; r.resourcePerTick = 1;
                go.GetComponent<ExpeditionObject>().destinationResource = r;
                var hit = Obj("ResourceCollider", go.transform, typeof(BoxCollider));
                // The tag and the Resource layer let layer-filtered queries find deposits; the
                // area light manager's resource mask is built from this same layer.
                hit.tag = "Resource"; hit.layer = ResourceLayer;
                hit.GetComponent<BoxCollider>().size = new Vector3(large ? 24 : 8, 8, large ? 24 : 8);
            }),
            localizationKey = "_Resource" + type, resourceSprite = Sprite(type + "Sprite"), resourceClickedSprite = Sprite(type + "ClickedSprite"),
        });
        // The list ends with 13 entries: eight small deposits (the seven materials here and coal)
        // and five large ones (concrete, iron, quartz glass, coal, oil).
        foreach (var t in new[] { ResourceType.Concrete, ResourceType.Iron, ResourceType.Copper, ResourceType.Aluminium, ResourceType.Lead, ResourceType.QuartzGlass, ResourceType.Uranium })
            Deposit(t, false, ResourceCategory.Resource, 150, 300);
        Deposit(ResourceType.Coal, false, ResourceCategory.Fuel, 150, 300);
        foreach (var t in new[] { ResourceType.Concrete, ResourceType.Iron, ResourceType.QuartzGlass })
            Deposit(t, true, ResourceCategory.Resource, 1000, 2000);
        Deposit(ResourceType.Coal, true, ResourceCategory.Fuel, 1000, 2000);
        Deposit(ResourceType.Oil, true, ResourceCategory.Fuel, 1000, 2000);
        // Stores each entry back with ResourcePrefabs[i] = p, so the change holds even if
        // ResourcePrefab is a struct. resourceScript is taken from the finished prefab's Resource
        // component.
        for (int i = 0; i < ResourcePrefabs.Count; i++) { var p = ResourcePrefabs[i]; p.resourceScript = p.gameObject.GetComponent<Resource>(); ResourcePrefabs[i] = p; }

        // A single decal prefab, built once and handed to the tumour prefab below.
        var decal = Engine.Asset(() => { var d = Obj("AnomalousDecal", null, typeof(AnomalousDecal)); Scenes.FinishPrefab(d); return d; });
        TumorPrefab = WorldObject("AnomalyTumor", typeof(AnomalyTumor), 8, ExpeditionDestinationObjectType.Tumor, go =>
        {
            var tumor = go.GetComponent<AnomalyTumor>();
            go.GetComponent<ExpeditionObject>().destinationTumor = tumor;
            // A one-element array, so the tumour has exactly one mesh variation to choose from.
            tumor.meshVariations = new[] { Square(8, 4) };
            tumor.visualsMesh = Obj("Visuals", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            tumor.lensMesh = Obj("Lens", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>();
            tumor.decalPrefab = decal;
            go.transform.Find("FootprintPlane").gameObject.layer = LayerMask.NameToLayer("ClickableObject"); // where a demolition beacon's area of effect finds it
        });
        // The habitat has a footprint of 12 and is its own expedition destination, with nothing
        // else added.
        HabitatPrefab = WorldObject("Habitat", typeof(Habitat), 12, ExpeditionDestinationObjectType.Habitat, go => go.GetComponent<ExpeditionObject>().destinationHabitat = go.GetComponent<Habitat>());
    }

    // The starting biome (shallows, around the hub), two reefs in the first tier, the volcanic trench biome in the second, the anomaly in the third.
    static Biome[] BuildBiomes()
    {
        // edge stays at 1 from 0 to 0.8, then falls to 0 at 1. rise climbs linearly from 0 to 1.
        // Every biome shares these same curve instances.
        var edge = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0));
        var rise = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        ResourceSpawnInfo Res(ResourceType t, int min, int max, bool large = false) => new ResourceSpawnInfo { resourceType = t, minimumAmountToSpawn = min, maximumAmountToSpawn = max, isLargeDeposit = large };
        PointOfInterestSpawnInfo Poi(PointOfInterestTypes t, int min, int max) => new PointOfInterestSpawnInfo { pointOfInterestType = t, minimumAmountToSpawn = min, maximumAmountToSpawn = max };
        Biome Make(string name, BiomeTypes type, ResourceType primary, ResourceSpawnInfo[] resources, PointOfInterestSpawnInfo[] pois, BiomeEffect effect = null) => Asset<Biome>(name, b =>
        {
            b.biomeName = name; b.biomeDescription = "_Biome" + type + "Description"; b.biomeType = type; b.primaryResource = primary;
            b.biomeEdgeGradient = edge; b.biomeEdgeGradient2 = rise; b.biomeEdgeGradientEdgeNoise = edge;
            // No tree densities and rockType -1.
            b.treeDensities = new float[0]; b.averageTreeDensity = 0; b.rockType = -1; b.averageRockDensity = 100;
            b.resourceSpawnInfos = resources.ToList(); b.pointOfInterestSpawnInfo = pois.ToList();
            b.animalSpecies = new List<AnimalDefinition>(); b.totalResourceAmount = new List<ResourceCapacity>();
            b.maxActiveAnimals = 10; b.biomeEffect = effect;
            // The light hue comes from the biome type's numeric value divided by 6. A type valued
            // 3 gets hue 0.5, and saturation 0.2 keeps the tint pale. Each biome also gets its own
            // 4×4 cookie texture.
            b.BiomeLightSettings = Asset<BiomeLightSettingsSC>(name + " Light", l => l.biomeLightSettings = new BiomeLightSettings { lightColor = Color.HSVToRGB((int)type / 6f, 0.2f, 1f), volumetricLightColor = Color.white, cookie = new Texture2D(4, 4) { name = name + "Cookie" } });
        });
        // Index order is relied on elsewhere. Index 0 is the BiomeController's default biome, 1–2
        // feed the inner tier, 3–4 the middle tier and 5 the outer tier. Reordering this array
        // changes which biome each tier spawns.
        return new[]
        {
            Make("Shallows", BiomeTypes.SeaGrassDunes, ResourceType.Concrete,
                new[] { Res(ResourceType.Concrete, 3, 5), Res(ResourceType.Iron, 3, 5), Res(ResourceType.Coal, 2, 4), Res(ResourceType.QuartzGlass, 2, 3) }, new PointOfInterestSpawnInfo[0]),
            Make("Coral Reef", BiomeTypes.CoralReef, ResourceType.Copper,
                new[] { Res(ResourceType.Copper, 2, 4), Res(ResourceType.Aluminium, 1, 3) }, new[] { Poi(PointOfInterestTypes.SunkenShip, 1, 2) }),
            Make("Kelp Forest", BiomeTypes.KelpForest, ResourceType.Lead,
                new[] { Res(ResourceType.Lead, 2, 4), Res(ResourceType.Coal, 1, 2, true) }, new[] { Poi(PointOfInterestTypes.SunkenSubmarine, 1, 2) }),
            Make("Dark Glows", BiomeTypes.DarkGlows, ResourceType.Aluminium,
                new[] { Res(ResourceType.Aluminium, 2, 3), Res(ResourceType.Iron, 1, 2, true) }, new[] { Poi(PointOfInterestTypes.DarkGlowsRecovery, 1, 1) }),
            Make("Volcanic Vents", BiomeTypes.Volcanic, ResourceType.Oil,
                new[] { Res(ResourceType.Oil, 1, 2, true), Res(ResourceType.Uranium, 1, 3) }, new[] { Poi(PointOfInterestTypes.BrinePool, 1, 2) },
                Asset<BiomeEffect>("Heat", e => { e.biomeEffectStrength = 10; e.alwaysDegradeIntegrity = true; })), // 10 integrity every 30 s off an uncooled building
            Make("Anomaly", BiomeTypes.Anomalous, ResourceType.Uranium, new ResourceSpawnInfo[0], new PointOfInterestSpawnInfo[0]),
        };
    }

    /// <summary>
    /// Gives each biome a minimum of one spawn, a chanceOfSpawning (50 in the two-biome tiers, 100
    /// in the outer tier) and a forced square size of diameter × diameter. The tier outer radii
    /// follow the cumulative sizes over a 2048 radius: 30% gives 614.4 → 614, 65% gives 1331.2 →
    /// 1331, and 100% gives 2048.
    /// </summary>
    static Tier.BiomeDetails Detail(Biome biome, int chance, float diameter) => new()
    {
        biome = biome, minimumAmountToSpawn = 1, chanceOfSpawning = chance, overrideSize = true, overrideXDiameter = diameter, overrideZDiameter = diameter, xSize = 1, zSize = 1,
    };

    // Tier sizes are percentages of the map radius (summing to 100); the editor's OnValidate works out the rest.
    static List<Tier> BuildTiers() => new()
    {
        new Tier { name = "Inner", tierSize = 30, outerRadius = 614, numberOfBiomesToSpawn = 2, biomeDetails = { Detail(Biomes[1], 50, 320), Detail(Biomes[2], 50, 320) } },
        new Tier { name = "Middle", tierSize = 35, outerRadius = 1331, numberOfBiomesToSpawn = 2, biomeDetails = { Detail(Biomes[3], 50, 500), Detail(Biomes[4], 50, 500) } },
        new Tier { name = "Outer", tierSize = 35, outerRadius = 2048, numberOfBiomesToSpawn = 1, biomeDetails = { Detail(Biomes[5], 100, 600) } },
    };
}
