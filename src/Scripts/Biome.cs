/*
 * A ScriptableObject that defines one terrain biome: noise settings for placing it and shaping its
 * height, splat-texture indices, wildlife, resources and lighting. Generation works through shared
 * fields rather than return values. Offsets come from CalculateBiomeOffsets or LoadBiomeOffsets,
 * and CalculatePerlinBiomeNoise then stores perlinBiome and perlinEdgeNoise.
 * CalculateBiomeMultiplier reads perlinBiome, and CalculateBiomeDetail reads perlinEdgeNoise, so
 * these three calls must run in that order for each sample. At runtime, resources inside the
 * bounds box are collected and totalled, and habitats draw species from per-species counters that
 * SetRuntimeHabitatDistributions resets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Create Biome", menuName = "ScriptableObjects/New Biome")]
public class Biome : ScriptableObject
{
    [Header("Biome Info")]

    public string biomeName;
    public string biomeDescription;
    /// <summary>
    /// Read by UnlockedSpeciesInfos, which accepts only 0 to 3; any other value logs an error and
    /// discovers nothing.
    /// </summary>
    [HideInInspector] public int biomeUnlockAmount;
    public bool BiomeUnlocked { get; set; }
    [HideInInspector] public bool trackedBySonarTower;
    private bool biomeDiscovered;
    [HideInInspector] public ControllableUnit assignedExplorationSub;
    /// <summary>
    /// Setting true removes this biome's status tag "1" through the scene status tag controller
    /// before the flag is stored. Setting false only stores the flag.
    /// </summary>
    public bool BiomeDiscovered
    {
        get { return this.biomeDiscovered; }
        set
        {
            if(value)
            {
                SceneReferenceController.SR.statusTagController.RemoveTagProcess(this, "1");
            }
            this.biomeDiscovered = value;
        }
    }
    /// <summary>
    /// Each read has a side effect: it marks species discovered by tier. Tier 1 marks Abundant
    /// species, tier 2 marks Abundant and Common, and tier 3 marks every species. The full list is
    /// returned whatever the tier.
    /// </summary>
    public List<MenuControllerBiome.SpeciesInfo> UnlockedSpeciesInfos
    {
        get
        {
            List<MenuControllerBiome.SpeciesInfo> speciesInfos = SceneReferenceController.SR.menuController.menuControllerLocationDisplayPanel.GetBiomeSpeciesInfo(this);
            switch(biomeUnlockAmount)
            {
                case 1:
                    for (int i = 0; i < speciesInfos.Count; i++)
                    {
                        if (speciesInfos[i].animalDefinition.animalRarity == AnimalRarity.Abundant)
                        {
                            speciesInfos[i].animalDefinition.SetDiscovered(true);
                        }
                    }
                    break;

                case 2:
                    for (int i = 0; i < speciesInfos.Count; i++)
                    {
                        if (speciesInfos[i].animalDefinition.animalRarity == AnimalRarity.Abundant || speciesInfos[i].animalDefinition.animalRarity == AnimalRarity.Common)
                        {
                            speciesInfos[i].animalDefinition.SetDiscovered(true);
                        }
                    }
                    break;

                case 3:
                    for (int i = 0; i < speciesInfos.Count; i++)
                    {
                        speciesInfos[i].animalDefinition.SetDiscovered(true);
                    }
                    break;

                case 0:
                    break;

                default:
                    Debug.LogError(this.biomeName + " biome unlock amount set to incorrect value: " + this.biomeUnlockAmount);
                    break;
            }
            return speciesInfos;
        }
    }

    public BiomeTypes biomeType;
    [Header("Biome Wildlife")]
    public List<AnimalDefinition> animalSpecies;
    public HabitatSpawnOverride habitatSpawnOverride;
    public ResourceType primaryResource;

    [HideInInspector] public float biomeOffset;
    public int xOffset;
    public int zOffset;
    private Vector3 _position;
    /// <summary>
    /// The setter moves bounds.center to match. Writing bounds directly does not update Position.
    /// </summary>
    public Vector3 Position
    {
        get { return this._position; }
        set
        {
            this._position = value;
            this.bounds.center = value;
        }
    }
    // Bounds are used to store the extents of the biome for faster calculations, such as checking if a position is within the biome.
    public Bounds bounds;

    // Heightmap resolution the biome's noise is sampled at (the terrain tile's), as CheckWithinBiomeThreshold expects.
    public float biomeResolution => SceneReferenceController.SR.terrainUtilities.terrainList[0].terrainData.heightmapResolution;

    [HideInInspector] public bool biomeThresholdMet;
    [HideInInspector] public float perlinBiome;  //biome heightmap
    [HideInInspector] public float perlinEdgeNoise; //biome edge perlin noise
    /// <summary>
    /// Only written when the threshold is not met, so it keeps its last value while the threshold
    /// is met.
    /// </summary>
    public float perlinBiomeInverseMultiplier;
    [Header("Biome Detail Generation Values")]
    [SerializeField] private BiomeDetailNoiseType biomeDetailNoiseType;
    [Header("Main Biome Generation Values")]
    public float frequencyBiome = 2;
    [SerializeField] private float reduction = 1;
    [SerializeField] private float biomeThreshold = 0.01f;
    [SerializeField] [Header("Biome Edge Noise")] private float biomeEdgeNoiseReduction = 3;
    [SerializeField] private float noiseHeight;     //  biome noise height
    [SerializeField] private float amplitude = 1;
    [SerializeField] private float baseFrequency = 1;
    [SerializeField] private float baseFrequency2 = 2;
    private int octaves = 4;
    [Header("Biome Edge Gradients")] //        Edge gradients
    public AnimationCurve biomeEdgeGradient;
    public AnimationCurve biomeEdgeGradient2;
    public AnimationCurve biomeEdgeGradientEdgeNoise;
    [HideInInspector] public float perlinEdgeNoiseCalculated;
    [HideInInspector] public float biomeEdgeGradientCalculated;

    [Header("Biome Splat Map / Texture")]
    public int biomeBaseTex = 0;
    public int biomeMainTex = 4;
    public int biomeSteepnessTex = 1;
    public int biomeInverseTex = 2;
    public int biomeSecondaryTex = 7;
    public int biomeTertiaryTex = 8;
    public int biomeQuaterniaryTex = 9;
    public bool biomeMainTexAffectedByPerlinNoise = true;

    [Header("Trees")]
    public float[] treeDensities;
    public int averageTreeDensity;
    public float frequencyTrees;
    public float treePerlinThreshold;
    [HideInInspector] public List<ObjectTerrainData> objectTerrainDatas = new List<ObjectTerrainData>(0);
    [HideInInspector] public int targetObjectTerrainData;
    [HideInInspector] public List<TerrainGenerator3.Trees> trees = new List<TerrainGenerator3.Trees>(0);

    [Header("Resources")]
    public List<ResourceSpawnInfo> resourceSpawnInfos;
    public int maxActiveAnimals = 10;
    public List<AnimalInstance> activeAnimalsInBiome = new List<AnimalInstance>();

    public List<Resource> resources = new List<Resource>(0);
    public List<ResourceCapacity> totalResourceAmount;
    [HideInInspector]public float minimumResourcesMultiplier;
    [Header("Points of Interest")]
    public List<PointOfInterestSpawnInfo> pointOfInterestSpawnInfo;

    [Header("Rocks")]
    public int averageRockDensity = 100;
    public int rockType;


    [Header("Lighting")]
    public BiomeLightSettingsSC BiomeLightSettings;

    [Header("Biome Effects")]
    public BiomeEffect biomeEffect;

    [Header("Game Object")]
    public GameObject gameObjectReference;

    //Private Variables
    private Vector2[] octavesOffset = new Vector2[4];
    float frequency;
    float xResult;    float yResult;    float generatedValue;
    float evalEdgeNoise;
    float posWidthDiff;    float posHeightDiff;
    float adjustedScale;    float[] adjustedScales;
    float[] amplitudes;
    float[] frequencies;
    float[] superComps;

    /// <summary>
    /// Only slot 0 takes the inspector amplitude and baseFrequency; the other three slots start at
    /// zero.
    /// </summary>
    public void SetupDetailVariables()
    {
        amplitudes = new float[] { amplitude, 0, 0, 0 };
        frequencies = new float[] { baseFrequency, 0, 0, 0 };
    }



    public void CalculateBiomeOffsets()
    {
        // The integer Random.Range excludes its upper bound, so each offset lands in 0 to 4999.
        // The offsets shift this biome's sampling so that biomes do not share one noise field.
        xOffset = Random.Range(0, 5000);
        zOffset = Random.Range(0, 5000);
    }

    /// <summary>
    /// The frequencyBiome parameter hides the field of the same name. For example, positionX 100
    /// with xOffset 400, resolution 513 and frequency 2 samples at 500/513*2 ≈ 1.95. The edge noise
    /// uses a fixed frequency of 20 and is divided by biomeEdgeNoiseReduction, so a value of 3
    /// keeps it near 0 to 0.33.
    /// </summary>
    public void CalculatePerlinBiomeNoise(float positionX, float positionZ, float terrainHeightMapResolution, float frequencyBiome)
    {
        positionX = positionX + xOffset;
        positionZ = positionZ + zOffset;
        perlinBiome = ((Mathf.PerlinNoise(positionX / (float)terrainHeightMapResolution * frequencyBiome, positionZ / (float)terrainHeightMapResolution * frequencyBiome)) / reduction);
        perlinEdgeNoise = ((Mathf.PerlinNoise(positionX / (float)terrainHeightMapResolution * 20, positionZ / (float)terrainHeightMapResolution * 20)) / biomeEdgeNoiseReduction);
    }

    public void LoadBiomeOffsets(int _xOffset, int _zOffset)
    {
        xOffset = _xOffset;
        zOffset = _zOffset;
    }

    public bool CheckWithinBiomeThreshold(float positionXworldPos, float positionZworldPos, float terrainHeightMapResolution)
    {

        // Unlike CalculatePerlinBiomeNoise, this halves the world position before adding the
        // offset and uses the field frequencyBiome. It overwrites perlinBiome as a side effect.
        perlinBiome = ((Mathf.PerlinNoise(((positionXworldPos / 2) + xOffset) / (float)terrainHeightMapResolution * frequencyBiome, ((positionZworldPos / 2) + zOffset) / (float)terrainHeightMapResolution * frequencyBiome)) / reduction);

        // The comparison is strict, so a value exactly at the threshold counts as outside.
        if (perlinBiome > biomeThreshold)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void CalculateBiomeMultiplier()
    {
        if (perlinBiome > biomeThreshold)
        {
            biomeThresholdMet = true;
        }
        else
        {
            // The curve is sampled by how far the value falls below the threshold. For example,
            // with threshold 0.01, perlinBiome 0.004 and reduction 1, the deficit is 0.006: the
            // curve is evaluated at 0.994 and 0.006 is subtracted. Deeper deficits sample lower on
            // the curve and subtract more, and the result is clamped at 0.
            float eval = biomeEdgeGradient2.Evaluate(1 - ((biomeThreshold - perlinBiome) * reduction));
            perlinBiomeInverseMultiplier = Mathf.Max(0, eval - ((biomeThreshold - perlinBiome) * reduction));
            biomeThresholdMet = false;
        }
    }

    public void CalculateBiomeDetail(float positionX, float positionZ, float terrainHeightMapResolution, float areaWidth, float areaHeight, float distanceFromCenter)
    {       
        if (biomeDetailNoiseType == BiomeDetailNoiseType.Normal)
        {
            // Two Perlin samples at baseFrequency and baseFrequency2 are averaged, each scaled by
            // amplitude. The fixed +5000 offset ignores xOffset and zOffset, so biomes with equal
            // frequencies share the same detail pattern.
            noiseHeight = Mathf.PerlinNoise((positionX + 5000) / terrainHeightMapResolution * baseFrequency, (positionZ + 5000) / terrainHeightMapResolution * baseFrequency) * amplitude;

            float x = Mathf.PerlinNoise((positionX + 5000) / terrainHeightMapResolution * baseFrequency2, (positionZ + 5000) / terrainHeightMapResolution * baseFrequency2) * amplitude;
            noiseHeight = (noiseHeight + x) / 2;
        }
        else
        {
            noiseHeight = Mathf.PerlinNoise((positionX + 5000) / terrainHeightMapResolution * baseFrequency, (positionZ + 5000) / terrainHeightMapResolution * baseFrequency) * amplitude;
            float x = Mathf.PerlinNoise((positionX + 5000) / terrainHeightMapResolution * baseFrequency2, (positionZ + 5000) / terrainHeightMapResolution * baseFrequency2) * amplitude;
            noiseHeight = (noiseHeight + x) / 2;
            // The other noise type keeps only a narrow band. For example, an average of 0.02
            // survives, while 0.005 or 0.05 becomes 0.
            if (noiseHeight < 0.01 | noiseHeight > 0.03)
            {
                noiseHeight = 0;
            }
        }

        // All three edge values are sampled from curves at distanceFromCenter, so the curve shapes
        // set how detail fades toward the biome edge.
        biomeEdgeGradientCalculated = biomeEdgeGradient.Evaluate(distanceFromCenter);

        evalEdgeNoise = biomeEdgeGradientEdgeNoise.Evaluate(distanceFromCenter);
        // This equals eval * (1 + perlinEdgeNoise), clamped to 0..1. For example, eval 0.6 with
        // edge noise 0.2 gives 0.72.
        perlinEdgeNoiseCalculated = Mathf.Clamp01(evalEdgeNoise + (perlinEdgeNoise * evalEdgeNoise));
        noiseHeight *= biomeEdgeGradientCalculated;

        if (!biomeThresholdMet)
        {
            biomeOffset = noiseHeight;
        }
        else
        {
            biomeOffset = noiseHeight;
        }
    }

    public List<Resource> GetAllResourcesInBiome()
    {
        resources.Clear();
        // OverlapBox takes half-extents, and bounds.extents is already half the size, so the query
        // box matches bounds. Only colliders on the resource layer that are tagged "Resource" are
        // kept. Because of GetComponentInParent, the Resource component may sit above the collider
        // in the hierarchy.
        Collider[] hitColliders = Physics.OverlapBox(bounds.center, bounds.extents, Quaternion.identity, SceneReferenceController.SR.areaLightManager.resourceLayer);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject.CompareTag("Resource"))
            {
                Resource resource = hitColliders[i].gameObject.GetComponentInParent<Resource>();
                if(resource != null)
                {
                    resources.Add(resource);
                }
            }
        }
        // Sorts by the numeric enum value. OrderBy keeps the found order within a type and assigns
        // a new list, so references to the old list are not updated.
        resources = resources.OrderBy(x => (int)x.resourceType).ToList();
        return resources;
    }

    /// <summary>
    /// Works from the current resources list, so GetAllResourcesInBiome must run first for fresh
    /// data. Totals are built as one entry per resource type, in first-seen order, and each entry
    /// takes its category from the first resource of that type.
    /// </summary>
    public void CalculateTotalResources()
    {
        totalResourceAmount.Clear();
        for(int i = 0; i < resources.Count; i++)
        {
            ResourceCapacity rc = totalResourceAmount.FirstOrDefault(x => x.resourceType == resources[i].resourceType);
            if (rc != null)
            {
                rc.amount += resources[i].resourceAmount;
                rc.maxAmount += resources[i].resourceMaxAmount;
            }
            else
            {
                ResourceCapacity newROC = new ResourceCapacity
                {
                    resourceType = resources[i].resourceType,
                    resourceCategory = resources[i].resourceCategory,
                    amount = resources[i].resourceAmount,
                    maxAmount = resources[i].resourceMaxAmount
                };
                totalResourceAmount.Add(newROC);
            }
        }
    }

    public int CalculateSingleResourceTotal(ResourceType resourceType)
    {
        // With no existing entry, a temporary ResourceCapacity is built and never added to
        // totalResourceAmount. With an existing entry, its amount is recounted and overwritten,
        // but maxAmount is left as it was.
        ResourceCapacity rc = totalResourceAmount.FirstOrDefault(x => x.resourceType == resourceType) ?? new ResourceCapacity { resourceType = resourceType };
        rc.amount = 0;
        for (int i = 0; i < resources.Count; i++)
        {
            if(resources[i].resourceType == resourceType)
            {
                rc.amount += resources[i].resourceAmount;
            }
        }
        return rc.amount;
    }

    /// <summary>
    /// This is used at the runtime end of the Animal Distribution table.
    /// Runtime distributions are reset to their base values, and then the total distribution sum is returned for use.
    /// </summary>
    /// <returns> The sum total distribution amount</returns>
    public int SetRuntimeHabitatDistributions()
    {
        // For example, weights 5, 3 and 2 make this return 10 and set the counters to 5, 3 and 2.
        int overallSum = 0;
        for (int i = 0; i < this.animalSpecies.Count; i++)
        {
            overallSum += this.animalSpecies[i].weightedDistribution;
            this.animalSpecies[i].runtimeDistributionCounter = this.animalSpecies[i].weightedDistribution;
        }

        return overallSum;
    }

    /// <summary>
    /// Returns the first species in list order whose rarity matches and whose counter is still
    /// positive, writing it through the ref parameter.
    /// </summary>
    private bool FindAnimalForHabitat(AnimalRarity rarity, ref AnimalDefinition animalDefinition)
    {
        for (int i = 0; i < this.animalSpecies.Count; i++)
        {
            if (this.animalSpecies[i].animalRarity.Equals(rarity) && this.animalSpecies[i].runtimeDistributionCounter > 0)
            {
                animalDefinition = this.animalSpecies[i];
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same as w/o the out parameter, but just use this for the chance to return habitant, and not have to initialize the animalDefinition in all the previous scopes
    /// </summary>
    /// <returns>True if a careful look ale's us to return something valid that wont product errors elsewhere</returns>
    public bool GetHabitantFromDistribution(int habitatCount, out Habitat.Habitant habitant)
    {
        AnimalDefinition animal = null;
        // Rarities are tried in ascending numeric order starting at 1, so enum value 0 is never
        // requested. The first rarity that yields a species wins.
        for (int i = 1; i < System.Enum.GetNames(typeof(AnimalRarity)).Length; i++)
        {
            if (this.FindAnimalForHabitat((AnimalRarity)i, ref animal))
            {
                break;
            }
        }

        if (animal == null)
        {
            Debug.LogError($"Biome.GetHabitantFromDistribution:\n\tCouldn't find a species from animalSpecies to use for a spawned habitat.\n\tHabitat will be empty");
            habitant = null;
            return false;
        }

        // The habitant starts at populationMax with the same cap. Decrementing the counter moves
        // later draws on once a species' share is used up. For example, an Abundant species with
        // counter 2 supplies two habitats, after which draws fall to another species of that
        // rarity or to the next rarity.
        habitant = new Habitat.Habitant(animal.animalID, animal.populationMax, animal.populationMax);
        animal.runtimeDistributionCounter--;
            
        return true;
    }
}

/// <summary>
/// Serializable, so lists of this struct are edited inline in the inspector.
/// </summary>
[System.Serializable]
public struct ResourceSpawnInfo
{
    public bool isLargeDeposit;
    public ResourceType resourceType;
    public int minimumAmountToSpawn;
    public int maximumAmountToSpawn;
    /// <summary>
    /// Integer division truncates; for example, a minimum of 3 and a maximum of 6 give 4.
    /// </summary>
    public int AverageAmount { get { return (minimumAmountToSpawn + maximumAmountToSpawn) / 2; } }
}

[System.Serializable]
public struct PointOfInterestSpawnInfo
{
    public PointOfInterestTypes pointOfInterestType;
    public int minimumAmountToSpawn;
    public int maximumAmountToSpawn;
    /// <summary>
    /// Same truncating average as ResourceSpawnInfo; for example, a minimum of 1 and a maximum of 2
    /// give 1.
    /// </summary>
    public int AverageAmount { get { return (minimumAmountToSpawn + maximumAmountToSpawn) / 2; } }
}
