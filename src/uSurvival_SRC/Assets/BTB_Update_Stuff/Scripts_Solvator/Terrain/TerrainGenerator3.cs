/*
 * Builds and rebuilds a tiled world terrain. Seeded Perlin noise terraces the base heightmap. A
 * starter biome at the world centre and tiered biomes around it each raise their own area and
 * scatter trees and rocks. Splat weights are then painted from the biomes covering each tile. A
 * fresh game also spawns a trench, points of interest, habitats, resources, anomaly tumors and
 * starter-area rocks, then refreshes the grid textures. Random.state is recorded before each biome
 * is placed, and SaveData stores those states with biome bounds and seeds, so LoadData can rerun
 * the same passes, replay the per-biome random draws and finish by splitting the terrain as
 * generation does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using UnityEngine.Serialization;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Drives world generation through IInitialise and persistence through ISaveable. Heights, the
/// biome list and splat maps live on the terrain tiles and on biomeController. The class itself
/// keeps the seeds, the hub position, the recorded random states and the scratch splat arrays that
/// SetAlphaMaps and ResetTerrainAlphamaps share.
/// </summary>
public class TerrainGenerator3 : MonoBehaviour, IInitialise, ISaveable
{
    [SerializeField] private ObjectPlacement objectPlacement;
    [SerializeField] private BiomeController biomeController;
    /// <summary>
    /// Split is the last call of both GenerateHeights and LoadData, made after heights, splats and
    /// objects are in place.
    /// </summary>
    public TerrainSplitter terrainSplitter;
    
    
    [SerializeField] private TerrainUtilities terrainUtilities;

    [SerializeField] private GameObject rockObj;
    [SerializeField] private GameObject rockType2Obj;
    [SerializeField] private GameObject hydrothermalVentObj;
    [SerializeField] private GameObject steelObj;

    [SerializeField] private List<GameObject> smallRocks;

    /// <summary>
    /// Templates looked up by biomeType when saved biomes are restored; when several share a type,
    /// the last one in the list wins. Fresh generation calls CalculateBiomeOffsets on each of them
    /// first.
    /// </summary>
    public List<Biome> listOfBiomeScriptableObjects; 
    public LayerMask blockingLayers;
    public int maxResourceChance;
    /// <summary>
    /// Compared against Random.Range(0, averageRockDensity) when rocks are placed. With a density
    /// of 10 and resourceChance 3, a candidate that passed its noise test goes on 3 times in 10.
    /// </summary>
    public int resourceChance;

    [SerializeField] private Transform spawnedObjectsParent;
    [SerializeField, Header("Rocks")] private GameObject[] decorativeRocksType1;
    [SerializeField] private GameObject[] decorativeRocksType2;
    [SerializeField] private GameObject[] decorativeRocksType3;
    [SerializeField] private GameObject[] volcanicRocksType;
    [SerializeField] private GameObject[] anomalousRocksType;
    [SerializeField] private GameObject[] darkGlowsRocksType;
    /// <summary>
    /// Yaw angles in degrees. The index picked from this array sets both the Instantiate rotation
    /// and the number of Footprint.Rotate calls, so the grid footprint turns with the mesh.
    /// </summary>
    private float[] fixedRockRotations = new float[] {0, 90, 180, 270};

    [SerializeField] private Transform instantiatedObjectsParent;

    [Header("Biome distribution")]
    public float startingAreaFlattenRadius;

    /// <summary>
    /// Switches GenerateBiomeHeights to rapidTestingTiers. SetBiomePositions and
    /// AnomalousBiomeOutpostPosition read tiers whatever this flag is set to.
    /// </summary>
    public bool rapidTesting = false;
    /// <summary>
    /// In SeaGrassDunes biomes, this many of the first habitat slots are spawned with the starter
    /// flag passed to SpawnHabitatAndPlaceAtLocationInBiome.
    /// </summary>
    public int numberOfStarterHabitats;
    [Tooltip(
        "If enabled, habitats will progress in rarity based on their distance from the Central Hub. If disabled, habitats will progress in rarity from the center of their biome."
    )]
    public bool habitatRarityDirection = false;

    /// <summary>
    /// OnValidate keeps the tierSize total and each tier's biome chances from exceeding 100. It
    /// derives relativeMapSize and the lowLim/hiLim roll bands from these values.
    /// </summary>
    public List<Tier> tiers;
    public List<Tier> rapidTestingTiers;
    /// <summary>
    /// Serves as the inner ring radius for tier 0 placements. Doubled, it is also the size input
    /// for the fresh starter biome's bounds.
    /// </summary>
    public float firstTierInnerRadius = 150;
    
    public GameObject habitatPrefab;
    public GameObject anomalyHabitatPrefab;
    [HideInInspector] public List<Vector3> centralHubPositions = new List<Vector3>(0);
    public List<Texture2D> terrainNoise = new List<Texture2D>(0);
    public List<Mesh> habitatRarityMeshes;
    /// <summary>
    /// Assigned from BTBUtilities.GetCenterOfWorld before the starter biome is placed. The starter
    /// position, habitat rarity ordering, hub-distance filters, footprint exclusion around the hub
    /// and the anomalous outpost direction all read it, so it must be set before any of them runs.
    /// </summary>
    private Vector3 centralHubStartingPosition;


    [Header("Terrain first pass")]
    public float perlinScale = 0.15f;
    public float perlinCliff = 0;
    public float biomePlateauFallOff = 0.8f;

    /// <summary>
    /// Each world seed is drawn between minSeed and maxSeed and added to every sample's world
    /// position before the noise lookups. SaveData stores the drawn seedX and seedZ, so LoadData
    /// rebuilds the same first-pass terrain without drawing them again.
    /// </summary>
    public float minSeed;
    public float maxSeed;

    private float seedX;
    private float seedZ;

    /// <summary>
    /// Number of full 3x3 averaging sweeps that TerrainSmoothPass makes; zero leaves heights
    /// untouched.
    /// </summary>
    public int smoothingPasses = 1;

    /// <summary>
    /// Random.state snapshots. Index 0 is taken when the starter biome is placed, then one is taken
    /// per tier biome in creation order, so index i lines up with generatedBiomes[i]. One more is
    /// taken before points of interest. Generation only appends to this list, so it must start
    /// empty for these indices to hold.
    /// </summary>
    private List<Random.State> states = new List<Random.State>(0);

    private const float DistanceToKeepClearOfObstructionInCenterOfBiome = 40f; // top prevent grid overlap with obsticals
    private const float DistanceToKeepClearInCenterOfBiome = 10f; // to clear mining points

    /// <summary>
    /// Per-cell noise terms and steepness written by SetAlphaMaps and read back within the same
    /// call.
    /// </summary>
    private float perlinBiomeSplat1;
    private float perlinBiomeSplat2;
    private float perlinBiomeSplat3;
    private float perlinBiomeSplat4;
    private float perlinBiomeSplat5;
    private float steepness;
    private float splatWeightSum;

    /// <summary>
    /// World-unit height. ResetHeights divides it by the tile's size.y because heightmap values are
    /// normalised, so 143 on a tile 600 units tall stores 0.238.
    /// </summary>
    public float defaultHeight = 143f;
    /// <summary>
    /// Sized for 13 terrain layers. SetAlphaMaps reads 13 layers from the splat array and writes
    /// back alphamapLayers entries from this array, so tiles need exactly 13 alphamap layers and
    /// every biome texture index must be below 13.
    /// </summary>
    private float[] splatWeights = new float[13];
    /// <summary>
    /// Holds the cell's original weights from the latest SetAlphaMaps call. ResetTerrainAlphamaps
    /// normalises them and spreads them across whole tiles.
    /// </summary>
    private float[] oldSplatWeights = new float[13];

    /// <summary>
    /// Trees made by one biome on one terrain tile, tagged with the tile's GameObject name.
    /// PlaceBiome adds one entry per tile to the biome's trees list; the tile itself receives trees
    /// only later, when GenerateAlphaMaps calls SetTreeInstances.
    /// </summary>
    public struct Trees
    {
        public string terrainName;
        public List<TreeInstance> trees;
    }

    /// <summary>
    /// Runs in the editor when values change. For each tier it sums the biome chances and, if the
    /// sum exceeds 100, subtracts the excess from the largest chance: 50, 40 and 20 sum to 110, so
    /// 50 becomes 40. The lambdas capture the running sum and run after the loop, so they see the
    /// final total.
    /// </summary>
    private void OnValidate()
    {
        // Calculate tierSum discrepancy and adjust biggest volume.
        float biggestTier = 0;
        // Points at the tier with the largest tierSize seen so far. The comparison is strict, so
        // on a tie the earlier tier keeps the adjustment.
        Action adjust = null;
        int tierSum = 0;
        foreach(Tier tier in tiers){
            if(tier.tierSize > biggestTier){
                biggestTier = tier.tierSize;
                adjust = () => {tier.tierSize -= tierSum - 100;};
            }
            tierSum += tier.tierSize;
            // Calculate tier biome sum discrepancy and adjust biggest volume.
            float biggestChance = 0;
            Action adjustChance = null;
            int sum = 0;
            foreach(Tier.BiomeDetails biome in tier.biomeDetails){
                if(biome.chanceOfSpawning > biggestChance){
                    biggestChance = biome.chanceOfSpawning;
                    adjustChance = () => {biome.chanceOfSpawning -= sum - 100;};
                }
                sum += biome.chanceOfSpawning;
            }
            // Totals under 100 are not topped up. In GenerateBiomeHeights, a roll above the last
            // hiLim then matches no entry.
            if(sum > 100){
                if(adjustChance != null) adjustChance();
            }

            // Builds contiguous inclusive bands from the adjusted chances: 40, 35 and 25 give
            // [0,40], [40,75] and [75,100]. Shared edges belong to both neighbours, and the later
            // entry wins during selection.
            for(int i=0; i<tier.biomeDetails.Count; i++){
                if(i==0){
                    tier.biomeDetails[0].lowLim = 0;
                    tier.biomeDetails[0].hiLim = tier.biomeDetails[0].chanceOfSpawning;
                    continue;
                }
                tier.biomeDetails[i].lowLim = tier.biomeDetails[i-1].hiLim;
                tier.biomeDetails[i].hiLim = tier.biomeDetails[i].lowLim + tier.biomeDetails[i].chanceOfSpawning;
            }
        }
        if(tierSum > 100){
            if(adjust != null) adjust();
        }
        // relativeMapSize is the running total of tierSize, so sizes 40, 40 and 20 give 40, 80 and
        // 100.
        for(int i=0; i<tiers.Count; i++){
            if(i==0){
                tiers[i].relativeMapSize = tiers[i].tierSize;
                continue;
            }
            tiers[i].relativeMapSize = tiers[i].tierSize + tiers[i-1].relativeMapSize;
        }
    }

    /// <summary>
    /// Flattens every tile to defaultHeight. Tiles and their data are paired by index, so
    /// terrainDataList and terrainList must keep the same order and length.
    /// </summary>
    public void ResetHeights()
    {
        for (int i = 0; i < terrainUtilities.terrainDataList.Count; i++)
        {
            TerrainData tileData = terrainUtilities.terrainDataList[i];
            Terrain tile = terrainUtilities.terrainList[i];
            float[,] heights = tileData.GetHeights(0, 0, tileData.heightmapResolution,
                tileData.heightmapResolution);

            for (int y = 0; y < tileData.heightmapResolution; y++)
            {
                for (int x = 0; x < tileData.heightmapResolution; x++)
                {
                    heights[x, y] = defaultHeight / tileData.size.y;
                }
            }

            tileData.SetHeights(0, 0, heights);
            tile.Flush();
        }
    }

    /// <summary>
    /// Adds three noise octaves to the heights already on each tile, then pulls each sample up
    /// toward a terrace step. A second call stacks more noise on top. The parameters shadow the
    /// seed fields of the same name.
    /// </summary>
    public void TerrainFirstPass(float seedX, float seedZ)
    {
        for (int i = 0; i < terrainUtilities.terrainDataList.Count; i++)
        {
            TerrainData tileData = terrainUtilities.terrainDataList[i];
            Terrain tile = terrainUtilities.terrainList[i];
            float[,] heights = tileData.GetHeights(0, 0, tileData.heightmapResolution, tileData.heightmapResolution);

            for (int y = 0; y < tileData.heightmapResolution; y++)
            {
                for (int x = 0; x < tileData.heightmapResolution; x++)
                {
                    // GetHeights indexes [row, column] with rows along world z. Loop variable x is
                    // the row index and feeds globalPositionZ, while y feeds globalPositionX. The
                    // factor 2 turns sample indices into world units, treating samples as two
                    // units apart.
                    float globalPositionX = seedX + (tile.transform.position.x + (y * 2));
                    float globalPositionZ = seedZ + (tile.transform.position.z + (x * 2));
                    // Three octaves are used: half perlinScale on x only, base scale, and double
                    // scale. The first is also halved in amplitude. Each is scaled by
                    // terrainVerticality, and their average is added to the existing height.
                    float perlinNoise = Mathf.PerlinNoise(globalPositionX * (perlinScale / 2),
                        globalPositionZ * perlinScale) / 2 * Game.current.scenarioSettings.terrainVerticality;
                    float perlinNoise2 = Mathf.PerlinNoise(globalPositionX * perlinScale,
                        globalPositionZ * perlinScale) * Game.current.scenarioSettings.terrainVerticality;
                    float perlinNoise3 = Mathf.PerlinNoise(globalPositionX * (perlinScale * 2),
                        globalPositionZ * (perlinScale * 2)) * Game.current.scenarioSettings.terrainVerticality;
                    float baseHeight = heights[x, y] + (perlinNoise + perlinNoise2 + perlinNoise3) / 3;

                    // Terracing. RoundUpToNearest(0.08f) gives the step for this height, and the
                    // gap to it times 16 is the cliff input. A height of 0.21 with a step of 0.24
                    // gives a gap of 0.03 and an input of 0.48.
                    float roundedBaseHeight = baseHeight.RoundUpToNearest(0.08f);
                    float distanceToRoundedHeight = roundedBaseHeight - baseHeight;
                    float cliffEdgeSteepness = distanceToRoundedHeight * 16;

                    // Three low-frequency noise fields, offset and clamped, combine into a 0..1
                    // mask that scales the cliff input. Where the mask is low, the edge gradient
                    // is sampled nearer its start.
                    float noiseBiome = Mathf.Clamp(Mathf.PerlinNoise((globalPositionX / tileData.heightmapResolution) * 6,
                        (globalPositionZ / tileData.heightmapResolution) * 6) + 0.2f, 0.5f, 1f);
                    float noiseBiome2 = Mathf.Clamp(Mathf.PerlinNoise(
                        (globalPositionX / tileData.heightmapResolution) * DistanceToKeepClearInCenterOfBiome,
                        (globalPositionZ / tileData.heightmapResolution) * DistanceToKeepClearInCenterOfBiome) + 0.7f, 0.5f, 1f);
                    float noiseBiome3 = Mathf.Clamp(Mathf.PerlinNoise((globalPositionX / tileData.heightmapResolution) * 3,
                        (globalPositionZ / tileData.heightmapResolution) * 3) + 0.6f, 0.2f, 1f);
                    noiseBiome = Mathf.Clamp((noiseBiome + noiseBiome2) / 2 * noiseBiome3, 0, 1);
                    float plateauAmount = biomeController.defaultBiome.biomeEdgeGradient.Evaluate(
                        (cliffEdgeSteepness) * noiseBiome);
                    // The gradient value sets how much of the gap is filled. The clamp keeps the
                    // result between the noisy height and the step, so a gradient of 0 leaves the
                    // noise as it is and 1 lifts the sample onto the step.
                    float heightIncreaseLimit = distanceToRoundedHeight * plateauAmount;
                    float combinedHeights = Mathf.Clamp(baseHeight + heightIncreaseLimit, baseHeight, roundedBaseHeight);
                    heights[x, y] = combinedHeights;
                }
            }

            tileData.SetHeights(0, 0, heights);
            tile.Flush();
        }
    }

    /// <summary>
    /// Each pass reads fresh heights from every tile and writes the averages into a new array, so
    /// each average within a pass uses pre-pass values. Tiles are smoothed one by one, and
    /// SumOfAllNeighbours sees no samples across a tile seam.
    /// </summary>
    public void TerrainSmoothPass()
    {
        for (int passes = 0; passes < smoothingPasses; passes++)
        {
            for (int i = 0; i < terrainUtilities.terrainDataList.Count; i++)
            {
                TerrainData tileData = terrainUtilities.terrainDataList[i];
                Terrain tile = terrainUtilities.terrainList[i];
                float[,] heights = tileData.GetHeights(0, 0, tileData.heightmapResolution, tileData.heightmapResolution);
                float[,] smoothedHeights = new float[tileData.heightmapResolution, tileData.heightmapResolution];

                for (int smoothYPosition = 0; smoothYPosition < tileData.heightmapResolution; smoothYPosition++)
                {
                    for (int smoothXPosition = 0; smoothXPosition < tileData.heightmapResolution; smoothXPosition++)
                    {
                        float result = SumOfAllNeighbours(smoothXPosition, smoothYPosition, heights,
                            tileData.heightmapResolution);
                        smoothedHeights[smoothXPosition, smoothYPosition] = result;
                    }
                }

                tileData.SetHeights(0, 0, smoothedHeights);
                tile.Flush();
            }
        }
    }

    /// <summary>
    /// Returns the mean of the 3x3 block around [x, y]. If any of the eight neighbours fails its
    /// bounds test, the sample's own height comes back instead of a partial mean. The tests reject
    /// indices 0 and 1 and the last index, so those rows and columns keep their values. Example: a
    /// centre of 0.3 with eight neighbours of 0.2 gives 1.9 / 9 = 0.211.
    /// </summary>
    public float SumOfAllNeighbours(int x, int y, float[,] heights, int resolution)
    {
        float result = heights[x, y];
        int amountAdded = 1;

        if (x - 1 > 0)
        {
            result += heights[x - 1, y];
            amountAdded += 1;
            if (y - 1 > 0)
            {
                result += heights[x - 1, y - 1];
                amountAdded += 1;
            }
            else
            {
                return heights[x, y];
            }

            if (y + 1 < resolution)
            {
                result += heights[x - 1, y + 1];
                amountAdded += 1;
            }
            else
            {
                return heights[x, y];
            }
        }
        else
        {
            return heights[x, y];
        }

        if (y - 1 > 0)
        {
            result += heights[x, y - 1];
            amountAdded += 1;

            if (x + 1 < resolution)
            {
                result += heights[x + 1, y - 1];
                amountAdded += 1;
            }
            else
            {
                return heights[x, y];
            }
        }
        else
        {
            return heights[x, y];
        }

        if (x + 1 < resolution)
        {
            result += heights[x + 1, y];
            amountAdded += 1;
            if (y + 1 < resolution)
            {
                result += heights[x + 1, y + 1];
                amountAdded += 1;
            }
            else
            {
                return heights[x, y];
            }
        }
        else
        {
            return heights[x, y];
        }

        if (y + 1 < resolution)
        {
            result += heights[x, y + 1];
            amountAdded += 1;
        }
        else
        {
            return heights[x, y];
        }

        return result / amountAdded;
    }

    /// <summary>
    /// A loaded game skips generation here; its terrain is rebuilt by LoadData instead.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        if (!isLoaded)
        {
            GenerateHeights(isLoaded);
        }
    }

    /// <summary>
    /// Requires generatedBiomes to be non-empty. Index 0 is the starter biome added by
    /// PlaceStartingBiomes; it is marked discovered and unlocked with an unlock amount of 3.
    /// </summary>
    public void InitialiseAfterGameStart()
    {
        biomeController.generatedBiomes[0].BiomeDiscovered = true;
        biomeController.generatedBiomes[0].BiomeUnlocked = true;
        biomeController.generatedBiomes[0].biomeUnlockAmount = 3;
    }

    /// <summary>
    /// The order of steps matters. Noise heights must exist before biomes raise them, and the hub
    /// position is set before the starter biome uses it. The starter biome must land at index 0.
    /// Heights are final before alpha maps sample steepness, and biomes exist before objects are
    /// spawned inside them.
    /// </summary>
    private void GenerateHeights(bool loaded)
    {
        objectPlacement.SetUpGridSpacing();

        for (int i = 0; i < listOfBiomeScriptableObjects.Count; i++)
        {
            if (!loaded)
            {
                listOfBiomeScriptableObjects[i].CalculateBiomeOffsets();
            }
        }

        // The seeds come from the current Random sequence. They are saved by SaveData, so loading
        // does not draw them again.
        seedX = Random.Range(minSeed, maxSeed);
        seedZ = Random.Range(minSeed, maxSeed);

        Debug.Log("TerrainGenerator.GenerateHeights:" + "\n\tseedX: " + seedX + "\n\tseedZ: " + seedZ);

        TerrainFirstPass(seedX, seedZ);

        // SetUpBiomes(0) runs first and the list is cleared afterwards, so the starter biome added
        // next becomes index 0.
        biomeController.SetUpBiomes(0);
        biomeController.generatedBiomes.Clear();

        centralHubStartingPosition = BTBUtilities.GetCenterOfWorld();
        PlaceStartingBiomes();

        GenerateBiomeHeights();

        PrepareStartingArea();

        GenerateAlphaMaps();

        if (!loaded)
        {
            // Trenches

            Bounds trenchBounds = objectPlacement.SpawnTrench();

            // Points of interest
            states.Add(UnityEngine.Random.state);
            // The snapshot added just above is the extra entry at index generatedBiomes.Count.
            // LoadData restores it before SpawnRocks.
            for (int i = 0; i < biomeController.generatedBiomes.Count; i++)
            {
                SpawnPointsOfInterest(biomeController.generatedBiomes[i]);
            }

            // Habitats

            SpawnHabitats(biomeController.generatedBiomes[0], biomeController.starterBiomeHabitatOverride,
                new Bounds(centralHubStartingPosition, new Vector3(300, 0, 300)));
            // Index 0 was handled above with the starter override, so this loop spawns habitats
            // for the later biomes only.
            for (int i = 0; i < biomeController.generatedBiomes.Count; i++)
            {
                if (i > 0)
                {
                    SpawnHabitats(biomeController.generatedBiomes[i], biomeController.generatedBiomes[i].habitatSpawnOverride);
                }
            }

            // Resources

            SpawnResources(biomeController.generatedBiomes[0], null, new BTBUtilities.Range(190,
                (int)biomeController.generatedBiomes[0].bounds.extents.x));

            // The starter biome's resources above come from an annulus running from 190 units out
            // to the starter biome's x extent. Here, volcanic biomes instead pass trenchBounds as
            // exclusionBounds, which GetPositionInBiome hands to GetPointUsingExclusionBounds.
            for (int i = 0; i < biomeController.generatedBiomes.Count; i++)
            {
                if (i > 0)
                {
                    SpawnResources(biomeController.generatedBiomes[i],
                        biomeController.generatedBiomes[i].biomeType == BiomeTypes.Volcanic ? trenchBounds : null);
                }
            }

            // Only Anomalous biomes get tumor fields.
            for (int i = 0; i < biomeController.generatedBiomes.Count; i++)
            {
                if (biomeController.generatedBiomes[i].biomeType == BiomeTypes.Anomalous)
                {
                    SpawnTumors(biomeController.generatedBiomes[i]);
                }
            }

            // SpawnRocks covers the starter biome only. It throws if no generated biome is
            // Anomalous, because it looks up that biome's outpost.
            SpawnRocks(biomeController.generatedBiomes);
        }

        if (!loaded)
        {
            // The grid textures are refreshed after every placement step has marked its grid
            // squares.
            terrainUtilities.terrainGridHandler.SetHeightMapTexture();
            terrainUtilities.terrainGridHandler.UpdateBiomeTexture();
            terrainUtilities.terrainGridHandler.ResetLitAreaTexture();
            terrainUtilities.terrainGridHandler.ResetAnomalyAreaTexture();
        }

        // Split runs last, after heights, splats and trees are written to the tiles.
        terrainSplitter.Split();
    }

    /// <summary>
    /// For every chosen tier, draws numberOfBiomesToSpawn biomes. Detail entries with a remaining
    /// minimumAmountToSpawn are taken first in list order, then the rest come from a 0-99 roll
    /// against the lowLim/hiLim bands. Each chosen template is copied, given bounds and positioned,
    /// either from the queue filled by SetBiomePositions or by TryToPlaceBiome. It is then appended
    /// to generatedBiomes with a state snapshot and placed.
    /// </summary>
    public void GenerateBiomeHeights()
    {
        List<Tier> chosenTiers;
        if(!rapidTesting) chosenTiers = tiers;
        else chosenTiers = rapidTestingTiers;
        // SetBiomePositions reads minimumAmountToSpawn before the loop below decrements it, so it
        // queues one position per guaranteed spawn.
        SetBiomePositions();
        for(int j=0; j<chosenTiers.Count; j++){ // For each Tier
            chosenTiers[j].ClearVisualObjects();
            // 4096 is passed as both map dimensions.
            chosenTiers[j].CalculateTierSize(4096, 4096, centralHubStartingPosition, chosenTiers, firstTierInnerRadius, this.gameObject.transform);
            for(int i=0; i<chosenTiers[j].numberOfBiomesToSpawn; i++){ // For each Biome inside the Tier
                // Drawn even when a guaranteed spawn is used, so every biome consumes one roll.
                int biomeChance = Random.Range(0, 100);
                Biome chosenBiome = null;
                Tier.BiomeDetails biomeDetail = null;
                for(int k=0; k<chosenTiers[j].biomeDetails.Count; k++)
                {
                    if(chosenTiers[j].biomeDetails[k].minimumAmountToSpawn > 0)
                    {
                        biomeDetail = chosenTiers[j].biomeDetails[k];
                        chosenBiome = chosenTiers[j].biomeDetails[k].biome;
                        // The decrement uses up this guarantee, so a later iteration moves on to
                        // the next entry or to the weighted roll.
                        chosenTiers[j].biomeDetails[k].minimumAmountToSpawn--;
                        break;            
                    }
                }
                if(chosenBiome == null)
                {
                    for(int k=0; k<chosenTiers[j].biomeDetails.Count; k++)
                    {
                        // Bands are inclusive and the loop does not break, so a roll on a shared
                        // edge takes the later entry: with [0,40] and [40,75], a roll of 40
                        // selects the second.
                        if(biomeChance >= chosenTiers[j].biomeDetails[k].lowLim && biomeChance <= chosenTiers[j].biomeDetails[k].hiLim)
                        // Check if chosenBiome is this Biome inside the Tier
                        {
                            biomeDetail = chosenTiers[j].biomeDetails[k];
                            chosenBiome = chosenTiers[j].biomeDetails[k].biome;
                        }
                    }
                }
                if(chosenBiome == null){
                    Debug.LogError("No biome chosen, biomeChance = " + biomeChance);
                }

                Biome newBiome = BTBUtilities.CreateCopyScriptableObject<Biome>(chosenBiome);
                // Save data will override these
                newBiome.BiomeDiscovered = false;

                // Calculate bounds
                biomeDetail.SetBiomeBounds(newBiome, chosenTiers[j].TierDiff);

                // Queues are keyed by the template's name, so templates that share a name share
                // one queue.
                if (biomePositions.ContainsKey(chosenBiome.name) && biomePositions[chosenBiome.name].Count > 0)
                {
                    // Position from queue
                    Vector3 pos = biomePositions[chosenBiome.name].Dequeue();
                    newBiome.Position = pos;
                }
                else
                {
                    Debug.LogWarning("No pre-calculated position available for biome " + newBiome.name + ".");
                    // Fallback when the tier's guaranteed positions ran out or SetBiomePositions
                    // could not fit one.
                    chosenTiers[j].TryToPlaceBiome(
                        newBiome,
                        biomeDetail,
                        centralHubStartingPosition,
                        biomeController.generatedBiomes
                    );
                }

                biomeController.generatedBiomes.Add(newBiome);
                // The snapshot is taken after positioning and before PlaceBiome, so
                // LoadBiomeHeights can restore it and replay the same tree and rock draws.
                states.Add(UnityEngine.Random.state);
                PlaceBiome(newBiome, false);
            }
        }
        biomeController.SpawnExpeditionDestintationObjectsForBiomes();
    }

    /// <summary>
    /// Rebuilds biomes 1 onward from save data; index 0 is the starter, handled by
    /// PlaceStartingBiomes. Restoring states[i] before PlaceBiome replays the random draws made
    /// when that biome was first placed, provided the heights and templates match.
    /// </summary>
    private void LoadBiomeHeights(List<BiomeSaveData> loadedBiomes)
    {
        // chosenBiome is not reset per entry. A saved type with no matching template reuses the
        // previous entry's template, or defaultBiome for the first entry.
        Biome chosenBiome = biomeController.defaultBiome;
        for (int i = 1; i < loadedBiomes.Count; i++)
        {
            Random.state = states[i];

            for (int c = 0; c < listOfBiomeScriptableObjects.Count; c++)
            {
                if (listOfBiomeScriptableObjects[c].biomeType == loadedBiomes[i].biomeType)
                {
                    chosenBiome = listOfBiomeScriptableObjects[c];
                }
            }

            Biome newBiome = BTBUtilities.CreateCopyScriptableObject<Biome>(chosenBiome);

            newBiome.BiomeDiscovered = loadedBiomes[i].discovered;
            newBiome.BiomeUnlocked = loadedBiomes[i].unlocked;
            // A discovered biome is always treated as unlocked on load.
            if (newBiome.BiomeDiscovered && !newBiome.BiomeUnlocked)
            {
                newBiome.BiomeUnlocked = true;
            }

            newBiome.biomeUnlockAmount = loadedBiomes[i].biomeUnlockAmount;

            SerializableBounds loadedBiomeBounds = loadedBiomes[i].bounds;

            // Saved bounds replace SetBiomeBounds, and the biome is positioned at their centre.
            newBiome.bounds = new Bounds((Vector3)loadedBiomeBounds.center, (Vector3)loadedBiomeBounds.size);
            newBiome.Position = (Vector3)loadedBiomeBounds.center;
            newBiome.xOffset = loadedBiomes[i].seedX;
            newBiome.zOffset = loadedBiomes[i].seedZ;

            biomeController.generatedBiomes.Add(newBiome);
            PlaceBiome(newBiome, false);
        }
    }

    /// <summary>
    /// Creates the starter biome at index 0. A fresh one sits at the hub with bounds from
    /// firstTierInnerRadius * 2; otherwise it is rebuilt from save data. Its snapshot is recorded
    /// before PlaceBiome with the starter flag, which keeps rocks out of it while still allowing
    /// trees.
    /// </summary>
    private void PlaceStartingBiomes(BiomeSaveData? saveData = null)
    {
        Biome chosenBiome = biomeController.defaultBiome;

        if (saveData != null)
        {
            for (int i = 0; i < listOfBiomeScriptableObjects.Count; i++)
            {
                if (listOfBiomeScriptableObjects[i].biomeType == saveData?.biomeType)
                {
                    chosenBiome = listOfBiomeScriptableObjects[i];
                }
            }
        }

        Biome newBiome = BTBUtilities.CreateCopyScriptableObject<Biome>(chosenBiome);

        // A throwaway detail whose size factors of 1.25 are used only to size the fresh starter
        // bounds.
        Tier.BiomeDetails biomeDetail = new Tier.BiomeDetails
        {
            xSize = 1.25f,
            zSize = 1.25f,
        };

        if (saveData != null)
        {
            // The casts succeed because this branch runs only when saveData has a value.
            newBiome.bounds = new Bounds((Vector3)saveData?.bounds.center, (Vector3)saveData?.bounds.size);
            newBiome.Position = (Vector3)saveData?.bounds.center;
            newBiome.xOffset = (int)saveData?.seedX;
            newBiome.zOffset = (int)saveData?.seedZ;
            newBiome.BiomeDiscovered = (bool)saveData?.discovered;
            newBiome.BiomeUnlocked = (bool)saveData?.unlocked;
        }
        else
        {
            newBiome.BiomeDiscovered = false;
            biomeDetail.SetBiomeBounds(newBiome, firstTierInnerRadius * 2);
            newBiome.Position = centralHubStartingPosition;
        }

        biomeController.generatedBiomes.Add(newBiome);
        states.Add(UnityEngine.Random.state);
        PlaceBiome(newBiome, true);
    }

    /// <summary>
    /// For each terrain tile the biome's bounds overlap, raises heights near the biome's middle,
    /// scatters trees (stored on the biome, not on the tile) and instantiates rocks, then writes
    /// the heights back. Work is done in heightmap samples: ObjectTerrainData positions are halved
    /// to match the two world units per sample used by TerrainFirstPass. The random draws depend on
    /// the heights and on earlier placements, so a replay needs the same state and terrain.
    /// </summary>
    private void PlaceBiome(Biome newBiome, bool starterBiome)
    {
        List<ObjectTerrainData> tiles = terrainUtilities.GetEachObjectTerrainData(
            newBiome.Position,
            newBiome.bounds.size.x,
            newBiome.bounds.size.z
        );

        int centerIndex = terrainUtilities.GetCurrentTerrain(newBiome.Position);
        float centerHeight = terrainUtilities.terrainList[centerIndex].SampleHeight(newBiome.Position);
        float treeMaxHeightScale = 1;
        
        if (starterBiome)
        {
            treeMaxHeightScale = 1;
        }
        float biomeHeightNormalised = centerHeight / 200;
        
        newBiome.objectTerrainDatas = tiles;
        Vector3 calculatedPosition = Vector3.zero;

        for (int i = 0; i < tiles.Count; i++)
        {
            ObjectTerrainData tile = tiles[i];
            float[,] heights = tile.terrainData.GetHeights(0, 0, tile.terrainData.heightmapResolution, tile.terrainData.heightmapResolution);
            List<TreeInstance> treeInstanceList = new List<TreeInstance>(0);

            int middleX = tile.middleX / 2;
            int middleZ = tile.middleZ / 2;
        
            int startX = tile.xPosInsideTerrain / 2;
            int startZ = tile.zPosInsideTerrain / 2;

            // The end index is pushed one past start + size unless it already sits on the last
            // sample, and the loops below are inclusive. An xPosInsideTerrain of 100 and xSize of
            // 50 halve to 50 and 25, giving 75 and then 76, so samples 50 to 76 are visited.
            int endX = startX + (tile.xSize / 2);
            if (endX != tile.terrainData.heightmapResolution - 1) endX++;
        
            int endZ = startZ + (tile.zSize / 2);
            if (endZ != tile.terrainData.heightmapResolution - 1) endZ++;

            Vector3 terrainPosition = new Vector3(tile.middleX / 2, 0, tile.middleZ / 2);

            for (int loopX = startX; loopX <= endX; loopX++)
            {
                _ = Mathf.Abs(loopX - middleX);
                for (int loopZ = startZ; loopZ <= endZ; loopZ++)
                {
                    calculatedPosition.x = loopX;
                    calculatedPosition.z = loopZ;

                    Vector2 distanceToTreePos;
                    distanceToTreePos.x = terrainPosition.x - calculatedPosition.x;
                    distanceToTreePos.y = terrainPosition.z - calculatedPosition.z;
                    // Distance in samples from the biome's middle on this tile. Divided by a
                    // quarter of the biome's x size and clamped to 0..1, it drives the detail
                    // falloff below.
                    float distanceDirectlyToTreePos = Mathf.Sqrt((distanceToTreePos.x * distanceToTreePos.x) + (distanceToTreePos.y * distanceToTreePos.y));
                    // Global position in sample units: the loop index plus the tile's world offset
                    // halved.
                    float globalPositionX = loopX + (tile.terrain.transform.position.x / 2);
                    float globalPositionZ = loopZ + (tile.terrain.transform.position.z / 2);
                    
                    // These calls set fields on newBiome, such as biomeOffset and
                    // biomeThresholdMet, that the rest of this iteration reads. They are made
                    // again for every sample.
                    newBiome.CalculatePerlinBiomeNoise(globalPositionX, globalPositionZ, tile.terrainData.heightmapResolution, newBiome.frequencyBiome * treeMaxHeightScale);
                    newBiome.CalculateBiomeMultiplier();
                    newBiome.CalculateBiomeDetail(globalPositionX, globalPositionZ, tile.terrainData.heightmapResolution, newBiome.bounds.size.x, newBiome.bounds.size.z, Mathf.Abs(Mathf.Clamp01(distanceDirectlyToTreePos / (newBiome.bounds.extents.x / 2))));
                    float biomeOffset = newBiome.biomeOffset;

                    try
                    {
                        // Heights are indexed [z, x]. Every visited sample rises by 0.001. Within
                        // a quarter of the biome's x size of the middle, biomeOffset is added but
                        // capped at the next 0.08 step, so 0.21 with an offset of 0.1 becomes
                        // 0.211 and then ends at 0.24.
                        float heightFirstPass = heights[loopZ, loopX] + 0.001f;
                        if (distanceDirectlyToTreePos < newBiome.bounds.extents.x / 2)
                        {
                            float roundedHeight = heightFirstPass.RoundUpToNearest(0.08f);
                            heightFirstPass = Mathf.Clamp(heightFirstPass + biomeOffset, heightFirstPass, roundedHeight);
                        }
                        heights[loopZ, loopX] = heightFirstPass;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        throw;
                    }

                    // Samples within 10 of the middle get height changes but no trees or rocks.
                    if (distanceDirectlyToTreePos < DistanceToKeepClearInCenterOfBiome)
                    {
                        continue;
                    }

                    if (!newBiome.biomeThresholdMet) continue;
                    
                    bool notTooCloseForAFootprint = true;
                    
                    // Tree candidates need tree-frequency noise, scaled up by 1/0.8, above
                    // treePerlinThreshold. Then Random.Range(0, averageTreeDensity) must equal 1,
                    // which is 1 in 20 for a density of 20 and impossible for a density of 1 or
                    // less. A weighted prototype index must also exist. Both draws are made
                    // whenever the noise passes.
                    if ((Mathf.PerlinNoise(globalPositionX / tile.terrainData.heightmapResolution * newBiome.frequencyTrees, globalPositionZ / tile.terrainData.heightmapResolution * newBiome.frequencyTrees) / 0.8f) > newBiome.treePerlinThreshold)
                    {
                        int chance = Random.Range(0, newBiome.averageTreeDensity);
                        int variationIndex = GetRandomWeightedIndex(newBiome.treeDensities);
                    
                        if (chance == 1 && variationIndex != -1)
                        {
                            // Squared world distance to the hub. Under 4900, which is 70 units, no
                            // tree is placed and the cell falls through to the rock step.
                            distanceToTreePos.x = (loopZ * 2) + tile.terrain.transform.position.x - centralHubStartingPosition.x;
                            distanceToTreePos.y = (loopX * 2) + tile.terrain.transform.position.z - centralHubStartingPosition.z;
                            if (distanceToTreePos.x * distanceToTreePos.x + distanceToTreePos.y * distanceToTreePos.y < 4900)
                            {
                                notTooCloseForAFootprint = false;
                            }

                            if (notTooCloseForAFootprint)
                            {
                                TreeInstance treeInstance = default;
                                // TreeInstance positions are normalised within the tile: x and z
                                // are the sample index over the resolution, and y is the already
                                // normalised height.
                                treeInstance.position = new Vector3((float)loopX / tile.terrainData.heightmapResolution, heights[loopZ, loopX], (float)loopZ / tile.terrainData.heightmapResolution);
                                treeInstance.rotation = Random.Range(0, 360) * Mathf.Deg2Rad;
                                treeInstance.prototypeIndex = variationIndex;
                                float scale = Random.Range(0.3f, 1.5f);
                                treeInstance.widthScale = scale;
                                treeInstance.heightScale = scale;
                                treeInstance.lightmapColor = new Color(1f, 1f, 1f);
                                treeInstance.color = Color.white;
                                treeInstanceList.Add(treeInstance);
                                // A placed tree ends this cell, so a cell gets at most one tree or
                                // one rock of its own.
                                continue;
                            }
                        }
                    }

                    // Rocks also stay 40 samples clear of the middle and out of the starter biome,
                    // and a rockType of -1 turns them off.
                    if (distanceDirectlyToTreePos < DistanceToKeepClearOfObstructionInCenterOfBiome || starterBiome ||
                        newBiome.rockType == -1)
                    {
                        continue;
                    }

                    // Anomalous biomes ignore the cell's position. For each remaining cell they
                    // try one random point in a disc around the biome centre, with a radius of
                    // half the x size minus 40. A point is rejected if it falls within 40 of the
                    // outpost or if a blocker overlaps a 60 by 60 box around it.
                    if (newBiome.biomeType == BiomeTypes.Anomalous)
                    {
                        // Pick a random point inside the biome and place a rock there if nothing obstructs it.
                        Vector3 anomalyPosition = new Vector3(newBiome.Position.x, 0, newBiome.Position.z);

                        // Keep rocks away from this outpost, to preserve the walkway.
                        Vector3 outpostLocation = AnomalousBiomeOutpostPosition(newBiome);

                        float innerRadius = newBiome.bounds.size.x / 2;
                        float minimumDistanceFromCenterOfBiome = DistanceToKeepClearOfObstructionInCenterOfBiome;
                        innerRadius -= minimumDistanceFromCenterOfBiome;
                        
                        float theta = Random.Range(0f, Mathf.PI * 2);
                        float unitLenth = Random.Range(0f, innerRadius);
                        Vector3 rockPos = new Vector3(
                            anomalyPosition.x + Mathf.Cos(theta) * unitLenth,
                            0,
                            anomalyPosition.z + Mathf.Sin(theta) * unitLenth
                        );

                        if (Vector3.Distance(rockPos, anomalyPosition) > innerRadius) continue;
                        
                        // Keep rocks away from the outpost location.
                        if (Vector3.Distance(rockPos, outpostLocation) < minimumDistanceFromCenterOfBiome) continue;

                        // Set the rockPos's y-pos to be onto the terrain.
                        rockPos.y = terrainUtilities.SampleTerrainHeight(rockPos);

                        Vector3 rockHalfExtents = new Vector3(30.0f, 100.0f, 30.0f);
                        Collider[] overlappingColliders = Physics.OverlapBox(rockPos, rockHalfExtents, Quaternion.identity, blockingLayers);

                        // Abort if there's a collider. Otherwise, place a rock!
                        if (overlappingColliders.Length == 0)
                        {
                            int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);
                            int prefabIndex = UnityEngine.Random.Range(0, anomalousRocksType.Length);
                            GameObject rockPrefab = anomalousRocksType[prefabIndex];
                            GameObject spawnedRock = Instantiate(rockPrefab, rockPos,
                                Quaternion.Euler(0, fixedRockRotations[fixedRotationIndex], 0));
                            Footprint newFootprint = spawnedRock.GetComponent<Footprint>();
                            // The rock is snapped to the grid by its footprint collider's bounds,
                            // then checked against the main grid. An accepted rock marks its
                            // squares invalid with a heavy path penalty; a rejected one is
                            // destroyed.
                            spawnedRock.transform.position =
                                objectPlacement.SnapObjectToGrid(newFootprint.footprintPlaneMeshCollider.bounds);

                            for (int f = 0; f < fixedRotationIndex; f++)
                            {
                                newFootprint.Rotate(false);
                            }

                            if (terrainUtilities.terrainGridHandler.CheckValidByFootprint(
                                    spawnedRock.transform.position,
                                    newFootprint.footprintPlaneMeshCollider.bounds, 0,
                                    terrainUtilities.terrainGridHandler.texMain,
                                    terrainUtilities.terrainGridHandler.invalidMainGridColours, null, newFootprint))
                            {
                                terrainUtilities.terrainGridHandler.SetTerrainGridSquares(spawnedRock,
                                    newFootprint.footprintPlaneMeshCollider.bounds,
                                    terrainUtilities.terrainGridHandler.invalidMainGridColour, SeekerTag.HeavyPenalty,
                                    false, footprint: newFootprint);
                                spawnedRock.transform.SetParent(spawnedObjectsParent);
                            }
                            else
                            {
                                Destroy(spawnedRock);
                            }
                        }
                    }
                    else
                    {
                        // Sample units are doubled back to world x and z, and the normalised
                        // height times 200 gives the probe's y.
                        Vector3 randomRockPos = new Vector3((globalPositionX * 2), heights[loopZ, loopX] * 200,
                            (globalPositionZ * 2));

                        // Rock noise divided by 0.92 must exceed 0.566, which means raw noise
                        // above about 0.521. The density draw that follows happens only when the
                        // noise test passes.
                        float noiseRockValue = Mathf.PerlinNoise(
                            (globalPositionX / tile.terrainData.heightmapResolution) * DistanceToKeepClearInCenterOfBiome,
                            (globalPositionZ / tile.terrainData.heightmapResolution) * DistanceToKeepClearInCenterOfBiome);

                        // Cells outside the camera bounds stop here, before any random draw.
                        if (!TerrainUtilities.InsideCameraBounds(randomRockPos)) continue;
                        noiseRockValue /= 0.92f;

                        if (noiseRockValue > 0.566f && Random.Range(0, newBiome.averageRockDensity) < resourceChance)
                        {
                            distanceToTreePos.x = (loopZ * 2) + (tile.terrain.transform.position.x) - centralHubStartingPosition.x;
                            distanceToTreePos.y = (loopX * 2) + (tile.terrain.transform.position.z) - centralHubStartingPosition.z;
                            if (distanceToTreePos.x * distanceToTreePos.x + distanceToTreePos.y * distanceToTreePos.y < 4900)
                            {
                                notTooCloseForAFootprint = false;
                            }

                            if (notTooCloseForAFootprint)
                            {
                                Vector3 halfExtents = new Vector3(12, 100, 12);
                                Collider[] overlappingColliders = Physics.OverlapBox(randomRockPos, halfExtents, Quaternion.identity, blockingLayers);
                                if (overlappingColliders.Length < 1)
                                {
                                    GameObject[] rocks = null;
                                    // rockType selects the prefab set; values outside 0 to 5 fall
                                    // back to decorativeRocksType1.
                                    switch (newBiome.rockType)
                                    {
                                        case 0:
                                            rocks = decorativeRocksType1;
                                            break;
                                        case 1:
                                            rocks = decorativeRocksType2;
                                            break;
                                        case 2:
                                            rocks = decorativeRocksType3;
                                            break;
                                        case 3:
                                            rocks = volcanicRocksType;
                                            break;
                                        case 4:
                                            rocks = anomalousRocksType;
                                            break;
                                        case 5:
                                            rocks = darkGlowsRocksType;
                                            break;
                                        default:
                                            rocks = decorativeRocksType1;
                                            break;
                                    }

                                    int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);
                                    GameObject spawnedRock = Instantiate(rocks[Random.Range(0, rocks.Length)], randomRockPos,
                                        Quaternion.Euler(0, fixedRockRotations[fixedRotationIndex], 0));
                                    Footprint newFootprint = spawnedRock.GetComponent<Footprint>();
                                    spawnedRock.transform.position = objectPlacement.SnapObjectToGrid(newFootprint.footprintPlaneMeshCollider.bounds);

                                    for (int f = 0; f < fixedRotationIndex; f++)
                                    {
                                        newFootprint.Rotate(false);
                                    }

                                    if (terrainUtilities.terrainGridHandler.CheckValidByFootprint(spawnedRock.transform
                                            .position,
                                            newFootprint.footprintPlaneMeshCollider.bounds, 0,
                                            terrainUtilities.terrainGridHandler.texMain,
                                            terrainUtilities.terrainGridHandler.invalidMainGridColours, null,
                                            newFootprint))
                                    {
                                        terrainUtilities.terrainGridHandler.SetTerrainGridSquares(spawnedRock,
                                            newFootprint.footprintPlaneMeshCollider.bounds,
                                            terrainUtilities.terrainGridHandler.invalidMainGridColour,
                                            SeekerTag.HeavyPenalty, false, footprint: newFootprint);
                                        spawnedRock.transform.SetParent(spawnedObjectsParent);
                                    }
                                    else
                                    {
                                        Destroy(spawnedRock);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Heights are written back once per tile after every sample in the loop above has been
            // changed.
            tile.terrainData.SetHeights(0, 0, heights);
            // Trees are stored under the tile's name so GenerateAlphaMaps can apply them per
            // terrain later.
            newBiome.trees.Add(new Trees {terrainName = tile.terrain.name, trees = treeInstanceList});
            tile.terrain.Flush();
        }
    }

    /// <summary>
    /// Spawns one habitat per slot from SetRuntimeHabitatDistributions. The placed habitats are
    /// then ordered by squared distance from the progression centre, and the nearest gets the
    /// highest level.
    /// </summary>
    private void SpawnHabitats(
        Biome newBiome,
        HabitatSpawnOverride habitatSpawnOverride = null,
        Bounds? exclusionBounds = null)
    {
        int terrainResolution = terrainUtilities.terrainList[0].terrainData.heightmapResolution;

        Vector3 habitatProgressionCenter = habitatRarityDirection ? centralHubStartingPosition : newBiome.Position;
        int numberOfHabitats = newBiome.SetRuntimeHabitatDistributions();

        List<Habitat> levelCountHabitats = new List<Habitat>(numberOfHabitats);

        for (int habitatLevel = 0; habitatLevel < numberOfHabitats; habitatLevel++)
        {
            // Only SeaGrassDunes biomes use the starter flag, and only for their first
            // numberOfStarterHabitats slots.
            if (habitatLevel < numberOfStarterHabitats &&
                newBiome.biomeType == BiomeTypes.SeaGrassDunes)
            {
                Habitat spawnedHabitat = SceneReferenceController.SR.objectPlacement
                    .SpawnHabitatAndPlaceAtLocationInBiome(Vector3.zero, newBiome, true, null);
                if (spawnedHabitat != null)
                {
                    levelCountHabitats.Add(spawnedHabitat);
                }
                else
                {
                    // A failed spawn is logged and dropped, so the list can end up shorter than
                    // numberOfHabitats.
                    Debug.LogError("Could not find location to spawn habitat");
                }
            }
            else
            {
                Habitat spawnedHabitat = SceneReferenceController.SR.objectPlacement
                    .SpawnHabitatAndPlaceAtLocationInBiome(Vector3.zero, newBiome, false, null);
                if (spawnedHabitat != null)
                {
                    levelCountHabitats.Add(spawnedHabitat);
                }
                else
                {
                    Debug.LogError($"Could not find location to spawn habitat in: {newBiome}");
                }
            }
        }

        // Each habitat should now have a transform.
        // Sort the levelCount habitats by distance to either central hub or biome center, starting with the shortest.
        // When setting them up, invert the habitat level index.
        levelCountHabitats = levelCountHabitats.OrderBy(x => (x.transform.position - habitatProgressionCenter).sqrMagnitude).ToList();

        // Levels count down from numberOfHabitats, not from the number placed: with 4 slots and
        // one failed spawn, the three placed habitats get 4, 3 and 2. Each name gets its squared
        // distance appended.
        for (int habitatLevel = 0; habitatLevel < levelCountHabitats.Count; habitatLevel++)
        {
            levelCountHabitats[habitatLevel].gameObject.name =
                levelCountHabitats[habitatLevel].gameObject.name + "_" + (levelCountHabitats[habitatLevel].transform.position - habitatProgressionCenter).sqrMagnitude;
            levelCountHabitats[habitatLevel].PopulateHabitat(newBiome, numberOfHabitats - habitatLevel);
        }
    }

    /// <summary>
    /// Samples up to maxAttempts + 1 random points in the bounds and skips any within 40 units of
    /// the flat centre. A surviving sample may be replaced by a point from the exclusion or annulus
    /// sampler and is then dropped onto the terrain. It is accepted when the footprint grid check
    /// and the filter pass, or when no blocking collider lies within halfExtents and the filter
    /// passes. If no candidate passes, position holds the last one sampled.
    /// </summary>
    public bool GetPositionInBiome(
        Bounds bounds,
        int maxAttempts,
        Vector3 halfExtents,
        Func<Vector3, float, bool> filter,
        out Vector3 potentialPosition,
        Bounds? exclusionBounds = null,
        Footprint footprint = null,
        BTBUtilities.Range? radialRange = null
    )
    {
        // Calculate the bounds of hte biome.
        float maxX = bounds.center.x + (bounds.extents.x);
        float maxZ = bounds.center.z + (bounds.extents.z);
        float minX = bounds.center.x - (bounds.extents.x);
        float minZ = bounds.center.z - (bounds.extents.z);
        
        // Start with the center of the biome.
        potentialPosition = bounds.center;

        float minimumDistanceFromCenterOfBiome = DistanceToKeepClearOfObstructionInCenterOfBiome;

        Vector3 centerFlat = new Vector3(bounds.center.x, 0, bounds.center.z);

        for (int attempts = 0; attempts <= maxAttempts; attempts++)
        {
            // x and z represent coordinates, y represent how far up or down it should go
            potentialPosition = new Vector3(Random.Range(minX, maxX), 0, Random.Range(minZ, maxZ));
            if (Vector3.Distance(potentialPosition, centerFlat) >= minimumDistanceFromCenterOfBiome)
            {
                // Declare distanceToCenterHub up here so that it's visible in elseif statement.
                float distanceToCenterHub;
                if (exclusionBounds != null)
                {
                    // exclusionBounds takes priority over radialRange. The 40-unit centre test
                    // above applied to the discarded sample, not to this replacement.
                    potentialPosition = BTBUtilities.GetPointUsingExclusionBounds(bounds, (Bounds)exclusionBounds);
                }
                else if (radialRange != null)
                {
                    potentialPosition =
                        MathUtilities.RandomPointInAnnulus(bounds.center, (float)radialRange?.min, (float)radialRange?.max);
                }

                // Adjust the final Y-coordinate to be that of the sampled terrain height.
                potentialPosition.y = terrainUtilities.SampleTerrainHeight(potentialPosition);


                if (footprint != null)
                {
                    Bounds footPrintBounds = new Bounds(potentialPosition, footprint.footprintPlaneMeshCollider.bounds.size);
                    potentialPosition = objectPlacement.SnapObjectToGrid(footPrintBounds);
                    if (terrainUtilities.terrainGridHandler.CheckValidByFootprint(
                                            potentialPosition,
                                            footprint.footprintPlaneMeshCollider.bounds, 0,
                                            terrainUtilities.terrainGridHandler.texMain,
                                            terrainUtilities.terrainGridHandler.invalidMainGridColours, null, footprint))
                    {
                        // Horizontal distance: the candidate's y is swapped for the hub's before
                        // measuring.
                        distanceToCenterHub = Vector3.Distance(new Vector3(potentialPosition.x, centralHubStartingPosition.y, potentialPosition.z), centralHubStartingPosition);

                        if (filter(potentialPosition, distanceToCenterHub))
                        {
                            // Renames the footprint's GameObject to record the accepted distance
                            // to the hub.
                            footprint.name = "Valid_" + distanceToCenterHub;
                            return true;
                        }
                    }
                }

                // Ensure there are no other colliders at this location (i.e., buildings or large rocks)
                Collider[] colliders = Physics.OverlapBox(potentialPosition, halfExtents, Quaternion.identity, blockingLayers);
                // Also reached when the footprint check or its filter failed, so the filter can
                // run twice for one candidate.
                if (colliders.Length < 1)
                {
                    distanceToCenterHub = Vector3.Distance(new Vector3(potentialPosition.x, centralHubStartingPosition.y, potentialPosition.z), centralHubStartingPosition);
                    if (filter(potentialPosition, distanceToCenterHub))
                    {
                        return true;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns a point on the line from the biome centre toward the hub, 25 units inside the
    /// diameter given by tiers[2]'s Anomalous entry. It throws if there are fewer than three tiers
    /// or that tier has no Anomalous entry. Example: a diameter of 500 gives a radius of 225, so a
    /// biome at (3000, 0, 2048) with the hub at (2048, 0, 2048) yields (2775, 0, 2048).
    /// </summary>
    public Vector3 AnomalousBiomeOutpostPosition(Biome biome)
    {
        Tier.BiomeDetails matchingBiome = tiers[2].biomeDetails.First(x => x.biome.biomeType == BiomeTypes.Anomalous);
        Vector3 center = biome.Position;
        float radius = matchingBiome.overrideXDiameter / 2 - 25;
        Vector3 directionFromHub = center - centralHubStartingPosition;
        directionFromHub.Normalize();
        return center - directionFromHub * radius;
    }

    /// <summary>
    /// Scatters decorative rocks over the starter biome only, testing every integer world
    /// coordinate in its bounds. A point must be 40 units from every other biome centre and from
    /// the anomalous outpost, inside the camera bounds and past the density, noise and
    /// biome-threshold tests. It must also lie 113 units from the hub and clear of blockers in a 40
    /// by 40 box. Unlike PlaceBiome, this method places rocks without a grid validity check.
    /// </summary>
    private void SpawnRocks(List<Biome> generatedBiomes)
    {
        Biome biome = generatedBiomes[0];
        if (biome.rockType == -1)
        {
            return;
        }

        float terrainTileRes = terrainUtilities.terrainList[0].terrainData.heightmapResolution;

        List<Vector3> disallowedBiomePositions = new List<Vector3>();
        for(int i = 1; i < generatedBiomes.Count; i++)
        {
            disallowedBiomePositions.Add(new Vector3(generatedBiomes[i].Position.x, 0, generatedBiomes[i].Position.z));
        }
        // First throws when no generated biome is Anomalous.
        Biome anomalyBiome = generatedBiomes.First(x => x.biomeType == BiomeTypes.Anomalous);
        disallowedBiomePositions.Add(AnomalousBiomeOutpostPosition(anomalyBiome));

        for (int x = Mathf.RoundToInt(biome.bounds.min.x); x < Mathf.RoundToInt(biome.bounds.max.x); x++)
        {
            for (int z = Mathf.RoundToInt(biome.bounds.min.z); z < Mathf.RoundToInt(biome.bounds.max.z); z++)
            {
                // x and z are ints, so x / 2 truncates before the float division.
                float noiseRockValue = Mathf.PerlinNoise(x / 2 / terrainTileRes * 10,
                    z / 2 / terrainTileRes * 10);
                noiseRockValue /= 0.92f;

                // This draw is made for every coordinate before any test, so the random sequence
                // advances once per coordinate.
                int chance = Random.Range(0, biome.averageRockDensity);

                Vector3 checkPoint = new Vector3(x, 0, z);

                // Check if the noise rock value exceeds the threshold
                bool isValidPosition = true;
                foreach (Vector3 disallowedBiomePosition in disallowedBiomePositions)
                {
                    if (Vector3.Distance(checkPoint, disallowedBiomePosition) < DistanceToKeepClearOfObstructionInCenterOfBiome)
                    {
                        isValidPosition = false;
                        break;
                    }
                }
                if (isValidPosition && 
                    TerrainUtilities.InsideCameraBounds(checkPoint) && 
                    chance < this.resourceChance &&
                    noiseRockValue > 0.566f && 
                    biome.CheckWithinBiomeThreshold(x, z, terrainTileRes))
                {
                    bool notTooCloseForAFootprint = true;
                    Vector2 distanceToCenter = default;
                    distanceToCenter.x = (x) - centralHubStartingPosition.x;
                    distanceToCenter.y = (z) - centralHubStartingPosition.z;
                    float distanceDirectlyToTreePos = distanceToCenter.x * distanceToCenter.x + distanceToCenter.y * distanceToCenter.y;
                    // 12800 is about 113.1 squared, so rocks keep roughly 113 world units from the
                    // hub.
                    if (distanceDirectlyToTreePos < 12800)
                    {
                        notTooCloseForAFootprint = false;
                    }

                    if (notTooCloseForAFootprint)
                    {
                        checkPoint.y = terrainUtilities.SampleTerrainHeight(checkPoint);
                        Vector3 rockHalfExtents = new Vector3(20, 100, 20);
                        Collider[] overlappingColliders = Physics.OverlapBox(checkPoint, rockHalfExtents, Quaternion.identity, blockingLayers);
                        if (overlappingColliders.Length < 1)
                        {
                            GameObject[] rocks;
                            // rockType 0 and 1 pick their own sets; every other value, including 3
                            // to 5, uses decorativeRocksType3.
                            if (biome.rockType == 0)
                            {
                                rocks = decorativeRocksType1;
                            }
                            else if (biome.rockType == 1)
                            {
                                rocks = decorativeRocksType2;
                            }
                            else
                            {
                                rocks = decorativeRocksType3;
                            }

                            int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);
                            GameObject spawnedRock = Instantiate(rocks[Random.Range(0, rocks.Length)], checkPoint, Quaternion.Euler(0, fixedRockRotations[fixedRotationIndex], 0));
                            Footprint newFootprint = spawnedRock.GetComponent<Footprint>();
                            spawnedRock.transform.position = objectPlacement.SnapObjectToGrid(newFootprint.footprintPlaneMeshCollider.bounds);
                           
                            for (int f = 0; f < fixedRotationIndex; f++)
                            {
                                newFootprint.Rotate(false);
                            }

                            terrainUtilities.terrainGridHandler.SetTerrainGridSquares(spawnedRock,
                                newFootprint.footprintPlaneMeshCollider.bounds,
                                terrainUtilities.terrainGridHandler.invalidMainGridColour, SeekerTag.HeavyPenalty, false, footprint:newFootprint);
                            spawnedRock.transform.SetParent(spawnedObjectsParent);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each resource entry, places a count drawn from min to max, each multiplied by
    /// resourceSpawnDensity, with the upper bound exclusive. The density is cast to int before
    /// multiplying: min 2, max 5 and a density of 2.7 give Random.Range(4, 10), so 4 to 9 attempts.
    /// </summary>
    private void SpawnResources(Biome newBiome, Bounds? exclusionBounds = null, BTBUtilities.Range? radialRange = null)
    {
        for (int typeIndex = 0; typeIndex < newBiome.resourceSpawnInfos.Count; typeIndex++)
        {
            for (int i = Random.Range(newBiome.resourceSpawnInfos[typeIndex].minimumAmountToSpawn * (int)Game.current.scenarioSettings.resourceSpawnDensity, (newBiome.resourceSpawnInfos[typeIndex].maximumAmountToSpawn * (int)Game.current.scenarioSettings.resourceSpawnDensity)); i > 0; i--)
            {
                TryToPlaceResourceInBounds(
                    newBiome.resourceSpawnInfos[typeIndex].resourceType,
                    newBiome.resourceSpawnInfos[typeIndex].isLargeDeposit,
                    newBiome.bounds,
                    exclusionBounds,
                    radialRange
                );
            }
        }

        // The biome's resource list and totals are rebuilt once, after every attempt.
        newBiome.GetAllResourcesInBiome();

        newBiome.CalculateTotalResources();
    }

    /// <summary>
    /// Lays two grids of cells over the anomaly zone and makes one tumor attempt per cell. A tumor
    /// is kept only if it lands 60 to 475 units from the biome centre and at least 180 from the
    /// outpost.
    /// </summary>
    private void SpawnTumors(Biome newBiome, Bounds? exclusionBounds = null, BTBUtilities.Range? radialRange = null)
    {
        // Spawn tumor segments spread out within the anomaly zone.

        // Find the center of the anomaly zone.
        Vector3 anomalyHub = newBiome.bounds.center;
        
        Vector3 outpostLocation = AnomalousBiomeOutpostPosition(newBiome);
        
        // These includes both the boundary tumor segments and the inner one (thus far).
        int anomalyOuterTumorPairLoops = 4;
        int anomalyOuterTumorPairMargin = 150;
        int anomalyOuterTumorPairOffset = 140;
        Vector3 anomalyOuterTumorPairScale = new Vector3(anomalyOuterTumorPairOffset, 1, anomalyOuterTumorPairOffset);
        // x and z run from -4 to 4: a 9 by 9 grid of cell centres 150 apart, each cell 140 wide.
        // The corners reach 600 units along each axis, beyond the 475 limit.
        for (int x = -anomalyOuterTumorPairLoops; x <= anomalyOuterTumorPairLoops; x++)
        {
            for (int z = -anomalyOuterTumorPairLoops; z <= anomalyOuterTumorPairLoops; z++)
            {
                Vector3 specificOuterAnomalyTumorCenter = anomalyHub + new Vector3(x * anomalyOuterTumorPairMargin, anomalyHub.y, z * anomalyOuterTumorPairMargin);
                Bounds outerAnomalyTumorPairBounds = new Bounds(specificOuterAnomalyTumorCenter, anomalyOuterTumorPairScale);
                SpawnTumorAtLocation(outerAnomalyTumorPairBounds, anomalyHub, outpostLocation, 60, 475);
            }
        }
        
        
        // Now, make the inner ones.
        int innerTumorLoops = 2;
        int innerTumorMargin = 110;
        int innerTumorOffset = 90;
        Vector3 innerTumorScale = new Vector3(innerTumorOffset, 1, innerTumorOffset);
        // x and z run from -2 to 2: 25 cells 110 apart, each 90 wide, which overlap the inner part
        // of the outer grid.
        for (int x = -innerTumorLoops; x <= innerTumorLoops; x++)
        {
            for (int z = -innerTumorLoops; z <= innerTumorLoops; z++)
            {
                Vector3 specificInnerTumorCenter = anomalyHub + new Vector3(x * innerTumorMargin, anomalyHub.y, z * innerTumorMargin);
                Bounds innerTumorBounds = new Bounds(specificInnerTumorCenter, innerTumorScale);
                SpawnTumorAtLocation(innerTumorBounds, anomalyHub, outpostLocation, 60, 475);
            }
        }
    }

    /// <summary>
    /// Spawns the resource object first, aligns and rotates its footprint, then asks
    /// GetPositionInBiome for up to 101 candidates filtered by the rules below. The result is
    /// handed to PlaceResource.
    /// </summary>
    public Resource TryToPlaceResourceInBounds(ResourceType type, bool isLargeDeposit, Bounds boundsOfPlacement, Bounds? exclusionBounds = null, BTBUtilities.Range? radialRange = null)
    {
        int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);
        GameObject spawnedType =
            objectPlacement.SpawnResource(type, isLargeDeposit, fixedRockRotations[fixedRotationIndex]);
        Footprint footprint = spawnedType.GetComponent<Footprint>();
        int maxAttempts = 100;
        Vector3 position;

        if (footprint != null)
        {
            spawnedType.transform.position = objectPlacement.SnapObjectToGrid(footprint.footprintPlaneMeshCollider.bounds);
            for (int f = 0; f < fixedRotationIndex; f++)
            {
                footprint.Rotate(false);
            }
        }
        else
        {
            Debug.LogError("Missing footprint: " + spawnedType.name);
        }
        
        // Oil may not land inside the starter biome's bounds.
        GetPositionInBiome(boundsOfPlacement, maxAttempts, new Vector3(4, 4, 4),
            (potentialPosition, distanceFromHub) =>
            {
                // this will check if its valid outside the biome or not, in case there area multiple oil spawns (in the default biome)
                if (type == ResourceType.Oil &&
                    biomeController.generatedBiomes[0].bounds.Contains(potentialPosition))
                {
                    return false;
                }

                // Large deposits also need flat terrain under the footprint and at least 190 units
                // from the hub; smaller ones use resourceSpawnMinimumDistanceFromCentralHub
                // instead.
                if (isLargeDeposit && !terrainUtilities.IsTerrainFlat(footprint, potentialPosition))
                {
                    return false;
                }
                
                if (distanceFromHub < (isLargeDeposit
                    ? 190
                    : SceneReferenceController.SR.objectPlacement.resourceSpawnMinimumDistanceFromCentralHub))
                {
                    return false;
                }

                if (!TerrainUtilities.InsideCameraBounds(potentialPosition))
                {
                    return false;
                }

                return true;
            }, out position, exclusionBounds, footprint, radialRange);

        return objectPlacement.PlaceResource(position, spawnedType, true, isLargeDeposit);
    }

    /// <summary>
    /// Makes a single attempt. It picks a point in the cell and returns without spawning if that
    /// point lies outside [minDistance, maxDistance] from the centre or within 180 of the outpost.
    /// Otherwise it spawns a tumor, rotates its footprint, and moves it to that point on the
    /// terrain, replacing the snapped position.
    /// </summary>
    public void SpawnTumorAtLocation(Bounds boundsOfPlacement, Vector3 center, Vector3 outpostLocation, float minDistance, float maxDistance)
    {
        Vector3 specificTumorCenter = new Vector3(
            Random.Range(boundsOfPlacement.min.x, boundsOfPlacement.max.x),
            boundsOfPlacement.center.y,
            Random.Range(boundsOfPlacement.min.z, boundsOfPlacement.max.z)
        );
        float distanceToCenter = Vector3.Distance(center, specificTumorCenter);
        if (distanceToCenter < minDistance || distanceToCenter > maxDistance) return;

        // Keep tumors away from the outpost location.
        // Note: this bound is intentionally large.
        if (Vector3.Distance(specificTumorCenter, outpostLocation) < 180) return;

        int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);
        GameObject spawnedTumor =
            objectPlacement.SpawnTumor(fixedRockRotations[fixedRotationIndex]);
        Footprint footprint = spawnedTumor.GetComponent<Footprint>();
        
        if (footprint != null)
        {
            spawnedTumor.transform.position = objectPlacement.SnapObjectToGrid(footprint.footprintPlaneMeshCollider.bounds);
            for (int f = 0; f < fixedRotationIndex; f++)
            {
                footprint.Rotate(false);
            }
        }
        else
        {
            Debug.LogError("Missing footprint: " + spawnedTumor.name);
        }
        
        float yCoord = terrainUtilities.SampleTerrainHeight(specificTumorCenter);
        specificTumorCenter = new Vector3(specificTumorCenter.x, yCoord, specificTumorCenter.z);
        spawnedTumor.transform.position = specificTumorCenter;
    }

    /// <summary>
    /// Works like TryToPlaceResourceInBounds, but the filter only keeps the tumor 40 units from
    /// each tumor in placedTumors. Spacing builds up only if the caller adds each returned tumor to
    /// that list.
    /// </summary>
    public AnomalyTumor TryToPlaceTumorInBounds(List<AnomalyTumor> placedTumors, Bounds boundsOfPlacement, Bounds? exclusionBounds = null, BTBUtilities.Range? radialRange = null)
    {
        int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);
        GameObject spawnedType = objectPlacement.SpawnTumor(fixedRockRotations[fixedRotationIndex]);
        Footprint footprint = spawnedType.GetComponent<Footprint>();
        float minimumDistanceFromCenterOfBiome = DistanceToKeepClearOfObstructionInCenterOfBiome;
        int maxAttempts = 100;
        Vector3 position;

        if (footprint != null)
        {
            spawnedType.transform.position = objectPlacement.SnapObjectToGrid(footprint.footprintPlaneMeshCollider.bounds);
            for (int f = 0; f < fixedRotationIndex; f++)
            {
                footprint.Rotate(false);
            }
        }
        else
        {
            Debug.LogError("Missing footprint: " + spawnedType.name);
        }
        
        GetPositionInBiome(boundsOfPlacement, maxAttempts, new Vector3(4, 4, 4),
            (potentialPosition, distanceFromHub) =>
            {
                foreach (AnomalyTumor tumor in placedTumors)
                {
                    if(Vector3.Distance(potentialPosition, tumor.transform.position) < minimumDistanceFromCenterOfBiome) return false;
                }

                return true;
            }, out position, exclusionBounds, footprint, radialRange);

        spawnedType.transform.position = position;
        return spawnedType.GetComponent<AnomalyTumor>();
    }

    /// <summary>
    /// For each point-of-interest entry, tries a count drawn from min to max with an exclusive
    /// upper bound. Each spawn needs a clear 40 by 40 box and must pass the filter below.
    /// </summary>
    private void SpawnPointsOfInterest(Biome newBiome, Bounds? exclusionBounds = null)
    {
        float terrainTileRes = terrainUtilities.terrainList[0].terrainData.heightmapResolution;

        for (int poiType = 0; poiType < newBiome.pointOfInterestSpawnInfo.Count; poiType++)
        {
            for (int i = Random.Range(newBiome.pointOfInterestSpawnInfo[poiType].minimumAmountToSpawn, newBiome.pointOfInterestSpawnInfo[poiType].maximumAmountToSpawn); i > 0; i--)
            {
                int maxAttempts = 100;
                Vector3 position;
                if (GetPositionInBiome(newBiome.bounds, maxAttempts, new Vector3(20, 100, 20),
                        (potentialPosition, distanceFromHub) =>
                        {
                            bool isSeaGrass = newBiome.biomeType == BiomeTypes.SeaGrassDunes;
                            
                            // In SeaGrassDunes, points of interest must lie more than 160 and at
                            // most 400 units from the hub; other biomes need more than 800. Every
                            // candidate must also be inside the biome threshold and the camera
                            // bounds.
                            if (isSeaGrass && distanceFromHub > 400)
                            {
                                return false;
                            }
                            
                            float minimumDistance = isSeaGrass ? 160f : 800f;

                            return newBiome.CheckWithinBiomeThreshold(potentialPosition.x, potentialPosition.z,
                                       terrainTileRes) && distanceFromHub > minimumDistance
                                                       && TerrainUtilities.InsideCameraBounds(potentialPosition);
                        }, out position, exclusionBounds))
                {
                    SpawnPointOfInterest(newBiome.pointOfInterestSpawnInfo[poiType].pointOfInterestType, position);
                }
            }
        }
    }

    /// <summary>
    /// Spawns the point of interest with its rotation and matching footprint turns, then lets
    /// ObjectPlacement move it to the given position.
    /// </summary>
    public GameObject SpawnPointOfInterest(PointOfInterestTypes type, Vector3 position)
    {
        int fixedRotationIndex = Random.Range(0, fixedRockRotations.Length - 1);

        // Reset Trench fixed rotation because if rotates other objects on same location
        if (type == PointOfInterestTypes.Trench)
        {
            fixedRotationIndex = 0;
        }

        GameObject spawnedType =
            objectPlacement.SpawnPointOfInterest((int)type, fixedRockRotations[fixedRotationIndex]);
        Footprint footprint = spawnedType.GetComponent<Footprint>();
        if (footprint != null)
        {
            spawnedType.transform.position = objectPlacement.SnapObjectToGrid(footprint.footprintPlaneMeshCollider.bounds);
            for (int f = 0; f < fixedRotationIndex; f++)
            {
                footprint.Rotate(false);
            }
        }
        else
        {
            Debug.LogError("Missing footprint: " + spawnedType.name);
        }

        objectPlacement.PlacePointOfInterest(spawnedType, position);
        return spawnedType;
    }

    /// <summary>
    /// For each terrain tile, paints splat weights for every biome region overlapping it and
    /// assigns the trees collected by PlaceBiome. Tiles with no region keep their splat map but
    /// still get SetTreeInstances with the list the controller returns. It must run after all
    /// height changes, since SetAlphaMaps samples steepness.
    /// </summary>
    private void GenerateAlphaMaps()
    {
        for (int i = 0; i < terrainUtilities.terrainList.Count; i++)
        {
            // this moves though each terrain tile
            List<ObjectTerrainData> affectedTerrains = biomeController.GetAllAffectedTerrainData(terrainUtilities.terrainList[i]);
            List<Biome> allAffectedBiomes = biomeController.GetBiomesAffectingTerrain(terrainUtilities.terrainList[i]);
            List<TreeInstance> allAffectedTrees = biomeController.GetAllTreesOnTerrain(terrainUtilities.terrainList[i]);
            float[,,] splatData = new float[0, 0, 0];
            // Reads the whole map once, passing alphamapWidth for both sizes, so the alphamap is
            // assumed square.
            if (affectedTerrains.Count > 0)
            {
                splatData = terrainUtilities.terrainDataList[i].GetAlphamaps(0, 0, terrainUtilities.terrainDataList[i].alphamapWidth, terrainUtilities.terrainDataList[i].alphamapWidth);
            }

            for (int j = 0; j < affectedTerrains.Count; j++)
            {
                // this is going to look through each biome terrain tiles affecting this current terrain
                // but takes into account multiple biomes affecting it
                Biome newBiome = allAffectedBiomes.FirstOrDefault(x => x.objectTerrainDatas.Contains(affectedTerrains[j]));

                // Region coordinates are halved. The end is pushed one past start + size unless it
                // equals the map size, and these loops are exclusive.
                int endX = affectedTerrains[j].xPosInsideTerrain / 2 + affectedTerrains[j].xSize / 2;
                if (endX != affectedTerrains[j].terrainData.alphamapWidth) endX++;

                int endZ = affectedTerrains[j].zPosInsideTerrain / 2 + affectedTerrains[j].zSize / 2;
                if (endZ != affectedTerrains[j].terrainData.alphamapHeight) endZ++;

                for (int xCoord = affectedTerrains[j].xPosInsideTerrain / 2; xCoord < endX; xCoord++)
                {
                    for (int zCoord = affectedTerrains[j].zPosInsideTerrain / 2; zCoord < endZ; zCoord++)
                    {
                        Vector2 distanceToTreePos;
                        distanceToTreePos.x = affectedTerrains[j].middleX / 2 - xCoord;
                        distanceToTreePos.y = affectedTerrains[j].middleZ / 2 - zCoord;
                        float distanceDirectlyToTreePos = Mathf.Sqrt((distanceToTreePos.x * distanceToTreePos.x) + (distanceToTreePos.y * distanceToTreePos.y));
                        float globalPositionX = xCoord + (affectedTerrains[j].terrain.transform.position.x / 2);
                        float globalPositionZ = zCoord + (affectedTerrains[j].terrain.transform.position.z / 2);

                        // The biome's noise fields are recomputed here because PlaceBiome left
                        // them at the values of its last sample.
                        newBiome.CalculatePerlinBiomeNoise(globalPositionX, globalPositionZ, affectedTerrains[j].terrainData.heightmapResolution, newBiome.frequencyBiome);
                        newBiome.CalculateBiomeMultiplier();
                        newBiome.CalculateBiomeDetail(globalPositionX, globalPositionZ, affectedTerrains[j].terrainData.heightmapResolution, newBiome.bounds.size.x, newBiome.bounds.size.z, Mathf.Abs(Mathf.Clamp01(distanceDirectlyToTreePos / (newBiome.bounds.extents.x / 2))));
                        // Arguments go in as (zCoord, xCoord) because alphamaps are indexed [z,
                        // x].
                        splatData = SetAlphaMaps(splatData, newBiome, affectedTerrains[j], zCoord, xCoord, globalPositionX, globalPositionZ);
                    }
                }
            }
            // this sets the alpha maps to the terrain after it has moved through each terrain tile affecting it
            terrainUtilities.terrainDataList[i].SetTreeInstances(allAffectedTrees.ToArray(), true);
            if (affectedTerrains.Count > 0)
            {
                affectedTerrains[0].terrainData.SetAlphamaps(0, 0, splatData);
                affectedTerrains[0].terrain.Flush();
            }
        }
    }

    /// <summary>
    /// Fills every cell of every tile with the same weights: oldSplatWeights from the latest
    /// SetAlphaMaps call divided by their sum. For example, 0.05, 0.2 and 0.15 become 0.125, 0.5
    /// and 0.375. splatWeights is zeroed but not read by this method.
    /// </summary>
    public void ResetTerrainAlphamaps()
    {
        float[,,] splatData = new float[0, 0, 0];
        for (int i = 0; i < terrainUtilities.terrainList.Count; i++)
        {
            splatData = terrainUtilities.terrainDataList[i].GetAlphamaps(0, 0, terrainUtilities.terrainDataList[i].alphamapWidth, terrainUtilities.terrainDataList[i].alphamapWidth);
            for (int j = 0; j < splatWeights.Length; j++)
            {
                if (j == 0)
                {
                    splatWeights[j] = 0;
                }
                else
                {
                    splatWeights[j] = 0;
                }
            }
            splatWeightSum = oldSplatWeights.Sum();

            for (int y = 0; y < terrainUtilities.terrainDataList[i].alphamapHeight; y++)
            {
                for (int x = 0; x < terrainUtilities.terrainDataList[i].alphamapWidth; x++)
                {
                    for (int z = 0; z < terrainUtilities.terrainDataList[i].alphamapLayers; z++)
                    {
                        splatData[y, x, z] = oldSplatWeights[z] / splatWeightSum;
                    }
                }
            }
            terrainUtilities.terrainDataList[i].SetAlphamaps(0, 0, splatData);
            terrainUtilities.terrainList[i].Flush();
        }
    }

    /// <summary>
    /// Starts from the cell's current 13 weights, so layers the biome does not touch keep their
    /// values. It then overwrites layer 0 with 0.05 and the biome's texture layers with values from
    /// noise, steepness and the edge gradient. When two texture indices match, the later assignment
    /// wins. The weights are written back without normalising.
    /// </summary>
    private float[,,] SetAlphaMaps(float[,,] splatData, Biome newBiome, ObjectTerrainData tile, int x, int y, float globalPositionX, float globalPositionZ)
    {
        for (int j = 0; j < splatWeights.Length; j++)
        {
            splatWeights[j] = splatData[x, y, j];
            oldSplatWeights[j] = splatData[x, y, j];
        }

        // Inside the biome threshold, the textures follow perlinBiome. Outside it, the inverse
        // texture is painted and the secondary to quaternary terms are damped.
        if (newBiome.biomeThresholdMet)
        {
            // this is so we can have a border moisture so you can tell when the biome will start
            splatWeights[0] = 0.05f;
            //this is to make the biome edge act like diffent terrain than the rest of the biome
            perlinBiomeSplat1 = Mathf.PerlinNoise((globalPositionX / tile.terrainData.heightmapResolution) * 10, (globalPositionZ / tile.terrainData.heightmapResolution) * 10) / 6;
            perlinBiomeSplat2 = Mathf.PerlinNoise(((globalPositionX + 1000) / tile.terrainData.heightmapResolution) * 10, ((globalPositionZ + 1000) / tile.terrainData.heightmapResolution) * 10) / 6;
            perlinBiomeSplat3 = Mathf.PerlinNoise(((globalPositionX + 2000) / tile.terrainData.heightmapResolution) * 10, ((globalPositionZ + 2000) / tile.terrainData.heightmapResolution) * 10) / 6;
            perlinBiomeSplat4 = Mathf.PerlinNoise(((globalPositionX + 3000) / tile.terrainData.heightmapResolution) * 10, ((globalPositionZ + 3000) / tile.terrainData.heightmapResolution) * 10) / 8;
            perlinBiomeSplat5 = Mathf.PerlinNoise(((globalPositionX + 5000) / tile.terrainData.heightmapResolution) * 4, ((globalPositionZ + 5000) / tile.terrainData.heightmapResolution) * 4) / 6;

            // A main texture of 0 is skipped, so layer 0 keeps the 0.05 border weight.
            if (newBiome.biomeMainTex != 0)
            {
                if (newBiome.biomeMainTexAffectedByPerlinNoise)
                {
                    splatWeights[newBiome.biomeMainTex] = 4 * newBiome.perlinBiome * perlinBiomeSplat2 * newBiome.biomeEdgeGradientCalculated;
                }
                else
                {
                    splatWeights[newBiome.biomeMainTex] = 0.5f * newBiome.perlinBiome * newBiome.biomeEdgeGradientCalculated;
                }
            }

            // Steepness is sampled at normalised coordinates, with the column (xCoord from the
            // caller) first.
            steepness = tile.terrainData.GetSteepness((float)y / (float)tile.terrainData.heightmapResolution, (float)x / (float)tile.terrainData.heightmapResolution);
            splatWeights[newBiome.biomeSteepnessTex] = ((steepness / 3) * newBiome.biomeEdgeGradientCalculated) * perlinBiomeSplat1;
            splatWeights[newBiome.biomeSecondaryTex] = 4 * newBiome.perlinBiome * perlinBiomeSplat3 * newBiome.biomeEdgeGradientCalculated;
            splatWeights[newBiome.biomeTertiaryTex] = 3 * newBiome.perlinBiome * perlinBiomeSplat4 * newBiome.biomeEdgeGradientCalculated;
            if (newBiome.biomeQuaterniaryTex != 0)
            {
                // The quaternary layer adds to the cell's existing weight instead of replacing it,
                // so overlapping biomes accumulate on it.
                splatWeights[newBiome.biomeQuaterniaryTex] = splatData[x, y, newBiome.biomeQuaterniaryTex] + 3 * newBiome.perlinBiome * perlinBiomeSplat5 * newBiome.biomeEdgeGradientCalculated;
            }
        }
        else
        {
            // this is so we can have a border moisture so you can tell when the biome will start
            splatWeights[0] = 0.05f;
            //this is to make the biome edge act like diffent terrain than the rest of the biome
            perlinBiomeSplat1 = Mathf.PerlinNoise((globalPositionX / tile.terrainData.heightmapResolution) * 10, (globalPositionZ / tile.terrainData.heightmapResolution) * 10) / 6;
            perlinBiomeSplat2 = Mathf.PerlinNoise(((globalPositionX + 1000) / tile.terrainData.heightmapResolution) * 10, ((globalPositionZ + 1000) / tile.terrainData.heightmapResolution) * 10) / 6;
            perlinBiomeSplat3 = Mathf.PerlinNoise(((globalPositionX + 2000) / tile.terrainData.heightmapResolution) * 10, ((globalPositionZ + 2000) / tile.terrainData.heightmapResolution) * 10) / 6;
            perlinBiomeSplat4 = Mathf.PerlinNoise(((globalPositionX + 3000) / tile.terrainData.heightmapResolution) * 10, ((globalPositionZ + 3000) / tile.terrainData.heightmapResolution) * 10) / 8;
            perlinBiomeSplat5 = Mathf.PerlinNoise(((globalPositionX + 5000) / tile.terrainData.heightmapResolution) * 4, ((globalPositionZ + 5000) / tile.terrainData.heightmapResolution) * 4) / 6;
            // When the inverse texture is layer 0, it gets at least 0.3, which replaces the 0.05
            // border; other layers get the unclamped value.
            if (newBiome.biomeInverseTex == 0)
            {
                splatWeights[newBiome.biomeInverseTex] = Mathf.Max(0.2f * newBiome.biomeEdgeGradientCalculated * perlinBiomeSplat1, 0.3f);
            }
            else
            {
                splatWeights[newBiome.biomeInverseTex] = 0.2f * newBiome.biomeEdgeGradientCalculated * perlinBiomeSplat1;
            }

            steepness = tile.terrainData.GetSteepness((float)y / (float)tile.terrainData.heightmapResolution, (float)x / (float)tile.terrainData.heightmapResolution);
            splatWeights[newBiome.biomeSteepnessTex] = ((steepness / 3) * newBiome.biomeEdgeGradientCalculated) * perlinBiomeSplat2;
            // Outside the threshold, these terms are further scaled by
            // perlinBiomeInverseMultiplier.
            splatWeights[newBiome.biomeSecondaryTex] = 4 * newBiome.perlinBiome * perlinBiomeSplat3 * newBiome.biomeEdgeGradientCalculated * newBiome.perlinBiomeInverseMultiplier;
            splatWeights[newBiome.biomeTertiaryTex] = 3 * newBiome.perlinBiome * perlinBiomeSplat4 * newBiome.biomeEdgeGradientCalculated * newBiome.perlinBiomeInverseMultiplier;
            if (newBiome.biomeQuaterniaryTex != 0)
            {
                splatWeights[newBiome.biomeQuaterniaryTex] = splatData[x, y, newBiome.biomeQuaterniaryTex] + 3 * newBiome.perlinBiome * perlinBiomeSplat5 * newBiome.biomeEdgeGradientCalculated * newBiome.perlinBiomeInverseMultiplier;
            }
        }

        // Only alphamapLayers entries are written back; splatWeights must hold at least that many.
        for (int j = 0; j < tile.terrainData.alphamapLayers; j++)
        {
            splatData[x, y, j] = splatWeights[j];
        }

        return splatData;
    }

    /// <summary>
    /// Picks an index with probability proportional to its weight. For weights {1, 3, 0, 4}, the
    /// sum is 8 and the cumulative shares are 0.125, 0.5, skip, 1.0, so r = 0.6 gives 3 and r = 0.1
    /// gives 0. Negative and NaN weights are ignored.
    /// </summary>
    public int GetRandomWeightedIndex(float[] weights)
    {
        if (weights == null || weights.Length == 0) return -1;

        //Sum of all valid inputs 
        float s = 0;

        int len = weights.Length;
        for (int i = 0; i < len; i++)
        {
            float w = weights[i];
            // A positive-infinity weight wins outright, before any random draw.
            if (float.IsPositiveInfinity(w))
            {
                return i;
            }
            else if (w >= 0f && !float.IsNaN(w))
            {
                s += weights[i];
            }
        }
        float r = Random.value;
        float c = 0;
        for (int i = 0; i < len; i++)
        {
            float w = weights[i];
            if (float.IsNaN(w) || w <= 0f) continue;

            c += w / s;
            // Rounding can leave the final cumulative share just below 1, so r = 1 may fall
            // through to -1.
            if (c >= r) return i;
        }


        // Also returned when no weight is positive; the sum is then 0 and every entry is skipped.
        return -1;
    }

    /// <summary>
    /// Flattens a square of startingAreaFlattenRadius around the world centre to a level derived
    /// from the average hub height. If rounding gives 152, the target is 148.
    /// </summary>
    public void PrepareStartingArea()
    {
        Vector3 hub = BTBUtilities.GetCenterOfWorld();
        float hubSampledHeight = terrainUtilities.SampleAverageTerrainHeight(hub);

        // Round the sampled height to the nearest top, then move it down.
        hubSampledHeight = hubSampledHeight.RoundUpToNearest(8) - 4;
        // Number of neighbour smoothing passes FlattenTerrainUnderObject applies around the
        // flattened area.
        int hubSmoothingNeighborPasses = 5;
        terrainUtilities.FlattenTerrainUnderObject(hub, startingAreaFlattenRadius, startingAreaFlattenRadius, hubSmoothingNeighborPasses, hubSampledHeight);
    }

    /// <summary>
    /// Packs each generated biome, in list order with the starter first, together with the world
    /// seeds and the recorded random states.
    /// </summary>
    public object SaveData()
    {
        List<BiomeSaveData> biomes = new List<BiomeSaveData>(biomeController.generatedBiomes.Count);
        for (int i = 0; i < biomeController.generatedBiomes.Count; i++)
        {
            Biome biome = biomeController.generatedBiomes[i];
            biomes.Add(new BiomeSaveData
            {
                bounds = new SerializableBounds
                {
                    center = biome.bounds.center,
                    size = biome.bounds.size
                },
                biomeType = biome.biomeType,
                seedX = biome.xOffset,
                seedZ = biome.zOffset,
                discovered = biome.BiomeDiscovered,
                unlocked = biome.BiomeUnlocked,
                biomeUnlockAmount = biome.biomeUnlockAmount
            });
        }

        // The states list goes in as it is: one snapshot per biome plus the one taken before
        // points of interest.
        return new SaveEntityData
        {
            states = states,
            seedX = seedX,
            seedZ = seedZ,
            biomes = biomes
        };
    }
    /// <summary>
    /// One biome's persisted data; seedX and seedZ hold the biome's xOffset and zOffset, not the
    /// world seeds.
    /// </summary>
    [Serializable]
    public struct BiomeSaveData
    {
        public SerializableBounds bounds;
        public BiomeTypes biomeType;
        public int seedX;
        public int seedZ;
        public bool discovered;
        public bool unlocked;
        public int biomeUnlockAmount;
    }

    /// <summary>
    /// Everything LoadData needs to rebuild the terrain: snapshots, world seeds and biomes, in
    /// generation order.
    /// </summary>
    [Serializable]
    public struct SaveEntityData
    {
        public List<Random.State> states;
        public float seedX;
        public float seedZ;
        public List<BiomeSaveData> biomes;
    }

    /// <summary>
    /// Bounds stored as two serializable vectors, then cast back to Vector3 on load.
    /// </summary>
    [Serializable]
    public struct SerializableBounds
    {
        public SerializableVector3 center;
        public SerializableVector3 size;
    }

    /// <summary>
    /// Rebuilds the terrain in generation order: first pass with the saved seeds, then the starter
    /// and saved biomes with their states restored, the starting area, alpha maps, starter-biome
    /// rocks and the split. It requires states to hold at least biomes.Count + 1 entries. Points of
    /// interest, habitats, resources, tumors and the trench are not spawned by this method.
    /// </summary>
    public void LoadData(object loadData)
    {
        SaveEntityData saveEntityData = (SaveEntityData)loadData;

        states = saveEntityData.states;
        seedX = saveEntityData.seedX;
        seedZ = saveEntityData.seedZ;

        // The first pass adds noise to the heights currently on the tiles; ResetHeights is not
        // called in this method.
        TerrainFirstPass(saveEntityData.seedX, saveEntityData.seedZ);

        biomeController.SetUpBiomes(saveEntityData.biomes.Count);
        biomeController.generatedBiomes.Clear();

        centralHubStartingPosition = BTBUtilities.GetCenterOfWorld();

        // Restores the snapshot taken when the starter biome was first placed.
        Random.state = states[0];
        PlaceStartingBiomes(saveEntityData.biomes[0]);
        LoadBiomeHeights(saveEntityData.biomes);

        PrepareStartingArea();
        GenerateAlphaMaps();
        // Index biomes.Count is the extra snapshot recorded after the last biome was placed.
        Random.state = states[saveEntityData.biomes.Count];
        SpawnRocks(SceneReferenceController.SR.biomeController.generatedBiomes);
        terrainSplitter.Split();
    }

    /// <summary>
    /// A first-in, first-out queue of positions per template name, filled by SetBiomePositions and
    /// drained by GenerateBiomeHeights.
    /// </summary>
    private Dictionary<string, Queue<Vector3>> biomePositions;
    /// <summary>
    /// Every position accepted so far in SetBiomePositions; later candidates, in any tier, are
    /// checked against all of them.
    /// </summary>
    private List<DebugBiome> debugBiomes;

    public float outerLimitRadius;
    /// <summary>
    /// Precomputes a position for each guaranteed spawn, one per unit of minimumAmountToSpawn. Tier
    /// 0 searches a ring around the centre, and other tiers search a square outside tier 1.
    /// Failures are logged and simply leave the queue shorter, so GenerateBiomeHeights falls back
    /// to TryToPlaceBiome for them.
    /// </summary>
    public void SetBiomePositions()
    {
        biomePositions = new Dictionary<string, Queue<Vector3>>();
        debugBiomes = new List<DebugBiome>();

        // Loop through each tier and its biome details
        foreach (var tier in tiers)
        {
            foreach (var biomeDetail in tier.biomeDetails)
            {
                // Ensure the biome name is in the dictionary
                if (!biomePositions.ContainsKey(biomeDetail.biome.name))
                {
                    biomePositions[biomeDetail.biome.name] = new Queue<Vector3>();
                }
                // Calculate the positions for the biomes
                for (int i = 0; i < biomeDetail.minimumAmountToSpawn; i++)
                {
                    // Create a DebugBiome object for calculations
                    var debugBiome = new DebugBiome
                    {
                        name = biomeDetail.biome.name,
                        radius = biomeDetail.overrideXDiameter / 2,
                        biomeType = biomeDetail.biome.biomeType
                    };

                    Vector3 position;

                    // Tier 0 is found by reference, so a duplicated tier instance elsewhere in the
                    // list would also take the ring path.
                    if (tier == tiers[0])
                    {
                        // Use FindValidPositionForBiome for the first tier
                        if (FindValidPositionForBiome(tier, debugBiome, out position))
                        {
                            // Success: Use the position and save it
                            debugBiome.position = position;
                            // Writes the position onto the template as well as into the queue.
                            biomeDetail.biome.Position = position;
                            debugBiomes.Add(debugBiome);
                            biomePositions[biomeDetail.biome.name].Enqueue(position);
                        }
                        else
                        {
                            Debug.LogWarning($"Could not place biome {biomeDetail.biome.name} in tier {tier.name} without overlap.");
                        }
                    }
                    else if (tier != tiers[0])
                    {
                        // Use FindPositionsForOuterTiers for other tiers
                        if (FindPositionsForOuterTiers(debugBiome, out position))
                        {
                            // Successfully found a valid position
                            debugBiome.position = position;
                            biomeDetail.biome.Position = position;
                            debugBiomes.Add(debugBiome);
                            biomePositions[biomeDetail.biome.name].Enqueue(position);
                        }
                        else
                        {
                            Debug.LogWarning($"Could not place biome {biomeDetail.biome.name} in tier {tier.name} without overlap.");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Up to 1000 random points are tried in the ring for this tier: a random angle and a distance
    /// between the inner and outer radius, around the world centre.
    /// </summary>
    private bool FindValidPositionForBiome(Tier tier, DebugBiome biome, out Vector3 position)
    {
        int maxAttempts = 1000; // Maximum number of attempts to find a valid position
        Vector3 mapCenter = BTBUtilities.GetCenterOfWorld();
        // Tier 0 starts at firstTierInnerRadius; later tiers start at the previous tier's
        // outerRadius.
        float innerRadius =tier == tiers[0] ? firstTierInnerRadius : tiers[tiers.IndexOf(tier) -1].outerRadius; // Inner radius of the tier
        float outerRadius =  tier.outerRadius; // Outer radius is always from the current tier
        for (int i = 0; i < maxAttempts; i++)
        {
            // Generate a random position within the valid area
            float randomAngle = Random.Range(0f, 2f * Mathf.PI); // Random angle in radians
            float randomDistance = Random.Range(innerRadius, outerRadius); // Random distance between inner and outer radius
            position = mapCenter + new Vector3(Mathf.Cos(randomAngle), 0, Mathf.Sin(randomAngle)) * randomDistance;

            // Check if the position is valid
            if (IsValidPosition(position, biome.radius, innerRadius,outerRadius, debugBiomes))
            {
                return true; // Found a valid position
            }
        }

        position = Vector3.zero; // Return zero if no valid position is found
        return false;
    }
    /// <summary>
    /// The ring test measures from (2048, 0, 2048). Spacing needs a distance of at least the sum of
    /// the radii and at least 400. Radii of 150 and 200 at a distance of 380 fail on the 400 gap,
    /// although 350 would clear the overlap.
    /// </summary>
    private bool IsValidPosition(Vector3 position, float radius, float innerRadius,float outerRadius, List<DebugBiome> placedBiomes)
    {
        // Check if within bounds
        float distanceFromCenter = Vector3.Distance(position, new Vector3(2048, 0, 2048));
        if (distanceFromCenter < innerRadius || distanceFromCenter > outerRadius)
        {
            return false;
        }

        // Check for overlaps
        foreach (var placedBiome in placedBiomes)
        {
            float allowedRadius = radius + placedBiome.radius;
            float distance = Vector3.Distance(position, placedBiome.position);

            float distanceFromCenterHub = 400; // Minimum gap between biomes
            if ( distance < allowedRadius || distance < distanceFromCenterHub)
            {
                return false; // Overlap detected
            }
        }

        return true; // Position is valid
    }
    /// <summary>
    /// Outer-tier spacing: a distance of at least the sum of the radii and at least 800, or at
    /// least 1600 when both biomes are Anomalous or Volcanic.
    /// </summary>
    private bool IsValidPosition(Vector3 position, float radius, BiomeTypes biomeType, List<DebugBiome> placedBiomes)
    {
        // Check for overlaps
        foreach (var placedBiome in placedBiomes)
        {
            float allowedRadius = radius + placedBiome.radius;
            float distance = Vector3.Distance(position, placedBiome.position);

            // Customize distance for Anomalous or Volcanic biomes
            float distanceFromCenterHub = 800; // Default distance from center hub
            if (biomeType == BiomeTypes.Anomalous || biomeType == BiomeTypes.Volcanic)
            {
                if (placedBiome.biomeType == BiomeTypes.Anomalous || placedBiome.biomeType == BiomeTypes.Volcanic)
                {
                    distanceFromCenterHub = 1600; // Increased distance for Anomalous or Volcanic biomes
                }
            }

            if (distance < allowedRadius || distance < distanceFromCenterHub)
            {
                return false; // Overlap detected
            }
        }

        return true; // Position is valid
    }

    /// <summary>
    /// Up to 1000 points are tried in a square, each kept only if it lies beyond
    /// tiers[1].outerRadius from the centre (100 further for Anomalous) and passes the outer
    /// spacing test.
    /// </summary>
    public bool FindPositionsForOuterTiers(DebugBiome b, out Vector3 position)
    {
        int maxAttempts = 1000;
        Vector3 mapCenter = BTBUtilities.GetCenterOfWorld();
        float innerRadius = tiers[1].outerRadius;
        if (b.biomeType == BiomeTypes.Anomalous)
        {
            innerRadius += 100;
        }

        // Both axes range from 300 + radius to 3596 - radius, so a radius of 250 gives 550 to
        // 3346.
        int maxDistanceFromCenter = 3596;
        int minDistanceFromCenter = 300;
        for (int i = 0; i < maxAttempts; i++)
        {
            float x, z;

            {
                float minX = minDistanceFromCenter + b.radius;
                float maxX = maxDistanceFromCenter - b.radius;
                float minZ = minDistanceFromCenter + b.radius;
                float maxZ = maxDistanceFromCenter - b.radius;
                x = Random.Range(minX, maxX);
                z = Random.Range(minZ, maxZ);
                position = new Vector3(x, 0, z);
                if (Vector3.Distance(position, mapCenter) > innerRadius &&
                    IsValidPosition(position, b.radius, b.biomeType, debugBiomes))
                {
                    return true;
                }
            }
        }

        position = Vector3.zero;
        return false;
    }

    private void OnDrawGizmos()
    {
    }
}
