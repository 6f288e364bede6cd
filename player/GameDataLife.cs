/*
 * Builds the wildlife data: four animal definitions with their genomes, the clone bonus settings,
 * and pooled bodies for the crew and for each animal. It also builds the crew-mood affectors.
 * BuildWildlife drives the whole path. It creates the definitions and stores them on the
 * WildlifeSCManager asset, then builds the bodies from them and calls BuildAffectors. It fills
 * each biome's species list last, from each definition's preferredBiome. The results sit in static
 * fields for other GameData code to read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// Fauna: a few species the biomes' habitats hold (genomes for cloning come from them).
public static partial class GameData
{
    public static WildlifeSCManager Wildlife;
    public static ObjectToPool[] CrewBodies;
    /// <summary>
    /// One body per animal, in the order of the animals array.
    /// </summary>
    public static ObjectToPool[] AnimalBodies;

    // The crew's bodies (three builds, Crew.crewBodyTypeIndex 0-2): a walking, clickable figure with a NavMesh agent.
    static void BuildCrewBodies() => CrewBodies = Enumerable.Range(0, 3).Select(i => Prefab("CrewBody" + i, go =>
    {
        var body = go.GetComponent<CrewClickableObject>();
        // All three builds share one agent speed, 3.5.
        body.navMeshAgent = go.GetComponent<UnityEngine.AI.NavMeshAgent>(); body.navMeshAgent.speed = 3.5f;
        body.animator = go.GetComponent<Animator>(); body.savableEntity = go.GetComponent<SavableEntity>();
        body.objectName = "_Crew";
        go.GetComponent<ObjectToPool>().crewClickableObject = body;
        // A 1 x 2 x 1 box, an upright figure's click target, placed on the Crew layer rather than
        // ClickableObject.
        go.GetComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        go.layer = LayerMask.NameToLayer("Crew");
    }, typeof(ObjectToPool), typeof(CrewClickableObject), typeof(UnityEngine.AI.NavMeshAgent), typeof(Animator), typeof(BoxCollider), typeof(SavableEntity)).GetComponent<ObjectToPool>()).ToArray();

    // A swimming animal's body (WildlifeObjectPoolManager.allPrefabs, by animal ID): a clickable fish that paths at its speed.
    static ObjectToPool AnimalBody(AnimalDefinition animal) => Prefab(animal.name.Replace(" ", ""), go =>
    {
        // The prefab's name is the definition's name without spaces: "Glass Eel" gives GlassEel.
        var body = go.GetComponent<AnimalClickableObject>();
        // aIPath and movingObjectPathfinding are the same component, and its top speed comes from
        // the definition.
        body.movingObjectPathfinding = go.GetComponent<MovingObjectPathfinding>(); body.aIPath = body.movingObjectPathfinding; body.movingObjectPathfinding.maxSpeed = animal.maxAnimalSpeed;
        body.animator = go.GetComponent<Animator>(); body.animalVisualObject = Renderer(go.transform, "Body").gameObject;
        body.objectName = animal.animalNameLocalisationKey;
        go.GetComponent<ObjectToPool>().animalClickableObject = body;
        // The box is 2 long along local z and 1 across; the Fish tag and ClickableObject layer go
        // on the same root object.
        go.GetComponent<BoxCollider>().size = new Vector3(1, 1, 2);
        go.layer = LayerMask.NameToLayer("ClickableObject"); go.tag = "Fish";
    }, typeof(ObjectToPool), typeof(AnimalClickableObject), typeof(Pathfinding.Seeker), typeof(MovingObjectPathfinding), typeof(Animator), typeof(BoxCollider)).GetComponent<ObjectToPool>();

    static void BuildWildlife()
    {
        // swim picks the pool type, and an OceanFloorType animal is marked as having no art asset,
        // as Sand Shrimp is.
        AnimalDefinition Animal(int id, string name, AnimalRarity rarity, BiomeTypes biome, CrewSpecialistType specialist, ObjectPoolableType swim) => Asset<AnimalDefinition>(name, a =>
        {
            // Keys come from the name without spaces, so Sand Shrimp gets _AnimalSandShrimp and
            // _AnimalSandShrimpDescription; the spaced name stays as animalNameLatin.
            a.animalID = id; a.animalNameLocalisationKey = "_Animal" + name.Replace(" ", ""); a.animalDescriptionLocalisationKey = a.animalNameLocalisationKey + "Description";
            a.animalNameLatin = name; a.animalRarity = rarity; a.preferredBiome = biome; a.objectPoolableType = swim; a.animalSprite = Sprite(name);
            // Every species shares a population of 3 to 8, a weight of 2 and a capture time of 3.
            a.populationMin = 3; a.populationMax = 8; a.weightedDistribution = 2; a.hasArtAsset = swim != ObjectPoolableType.OceanFloorType; a.captureTime = 3;
            a.genomeData = new GenomeData { genomeSpecialistType = specialist, lifespan = 10, MutationChance = 5 };
            a.genomeData.GenomePotency = 10;
            // Only Sand Shrimp, the one Abundant species, is kept out; the other three qualify.
            a.genomeData = (GenomeData)((object)a.genomeData).Set("canBeUsedInRestoredLab", rarity != AnimalRarity.Abundant); // the ruined lab takes samples of the rarer species
        });
        var animals = new[]
        {
            Animal(0, "Sand Shrimp", AnimalRarity.Abundant, BiomeTypes.SeaGrassDunes, CrewSpecialistType.Generalist, ObjectPoolableType.OceanFloorType),
            Animal(1, "Glass Eel", AnimalRarity.Common, BiomeTypes.SeaGrassDunes, CrewSpecialistType.Scientist, ObjectPoolableType.LowSwiming),
            Animal(2, "Reef Grouper", AnimalRarity.Common, BiomeTypes.CoralReef, CrewSpecialistType.Engineer, ObjectPoolableType.MidSwimming),
            Animal(3, "Kelp Ray", AnimalRarity.Uncommon, BiomeTypes.KelpForest, CrewSpecialistType.Explorer, ObjectPoolableType.HighSwimming),
        };
        Wildlife = Asset<WildlifeSCManager>("WildlifeSCManager", w => w.animalDefinitions = animals.ToList());
        // One bonus setting per BonusType value, with the hue stepping by a seventh: type 0 gets
        // hue 0 and type 3 gets 3/7 ≈ 0.43, all at saturation 0.5 and value 0.9.
        Asset<CloneBonusSettings>("CloneBonusSettings", c => c.Set("bonusSettings", System.Enum.GetValues(typeof(CloneBonusSettings.BonusType)).Cast<CloneBonusSettings.BonusType>()
            .Select(t => new CloneBonusSettings.BonusSettings { Type = t, Colour = Color.HSVToRGB((int)t / 7f, 0.5f, 0.9f), Icon = Sprite("Bonus" + t), IconSize = 28, TextFormat = "{0}%", Tooltip = "_CloneBonus" + t }).ToList()));
        // Bodies are built after the definitions, since each animal body reads its name, speed and
        // localisation key from one.
        BuildCrewBodies();
        // The bodies keep the animals' order, and IDs run 0 to 3 in that order, so index 2 holds
        // the Reef Grouper, ID 2.
        AnimalBodies = animals.Select(AnimalBody).ToArray();
        BuildAffectors();
        // Runs last, once the definitions exist: SeaGrassDunes gets Sand Shrimp and Glass Eel,
        // CoralReef and KelpForest get one each, and any other biome gets an empty list.
        foreach (var b in Biomes) b.animalSpecies = animals.Where(a => a.preferredBiome == b.biomeType).ToList();
    }
}

// Crew relations: what raises or lowers the crew's mood (added to the relation value each tick, per crew member affected).
public static partial class GameData
{
    public static Affector DeathAffector, UnhousedAffector, NoLightAffector, UnemployedAffector, HungryAffector, StarvingAffector, EventAffector, RecreationAffector;

    static void BuildAffectors()
    {
        // id counts up with each Make call, so the order below sets the ids, from CrewDeath 0 to
        // Recreation 7.
        int id = 0;
        Affector Make(string key, AffectorType type, float amount, bool individual = true) => Asset<Affector>("Affector" + key, a =>
        {
            a.id = id++; a.type = type; a.baseAffectAmount = amount; a.isIndividual = individual; a.name = "_Affector" + key;
            // A flat curve, 1 at both ends.
            a.affectorCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        });
        // Starving at -2 is twice Hungry, and a crew death at -4 weighs most of all.
        DeathAffector = Make("CrewDeath", AffectorType.Cumulative, -4);
        UnhousedAffector = Make("Unhoused", AffectorType.Cumulative, -0.5f);
        NoLightAffector = Make("NoLight", AffectorType.Cumulative, -0.5f);
        UnemployedAffector = Make("Unemployed", AffectorType.Cumulative, -0.25f);
        HungryAffector = Make("Hungry", AffectorType.Cumulative, -1);
        StarvingAffector = Make("Starving", AffectorType.Cumulative, -2);
        // Event and Recreation are the only positive affectors and the only ones not individual;
        // Event is timed, while Recreation is persistent.
        EventAffector = Make("Event", AffectorType.Timed, 5, false);
        RecreationAffector = Make("Recreation", AffectorType.Persistent, 2, false);
    }
}
