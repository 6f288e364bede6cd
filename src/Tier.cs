/*
 * Describes one ring of biome placement around a central hub and picks positions for biomes inside
 * it. CalculateTierSize takes the inner radius from the previous tier in the list, or from the
 * given first radius. It computes the outer radius from map size, hub offset and relativeMapSize,
 * so tiers must be sized in list order. TryToPlaceBiome keeps asking GetPointInsideTier for points
 * between the radii and rejects any whose biome bounds leave the camera area or cover the hub.
 * Each candidate advances the Quadrant property, which rotates placement direction through four
 * quadrants.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Tier
{    
    public string name;

    public int placementAttemptLimit = 100;

    /// <summary>
    /// Set only by CalculateTierSize, and 0 until then.
    /// </summary>
    float innerRadius;
    [SerializeField] public float outerRadius;
    
    [SerializeField] public int numberOfBiomesToSpawn;

    [Range (1f, 100f), SerializeField] public int tierSize;
    
    [HideInInspector]public int relativeMapSize;
    
    public bool debugTierVisuals;

    public List<BiomeDetails> biomeDetails = new List<BiomeDetails>();
    

    /// <summary>
    /// With these at 1 and xMin and zMin at 0, the unset quadrant 0 already covers positive x and
    /// z, the same ranges that case 4 sets.
    /// </summary>
    float xMax = 1, zMax = 1;
    

    /// <summary>
    /// Each biome passed to TryToPlaceBiome is recorded here once.
    /// </summary>
    List<Biome> biomesInTier = new List<Biome>();

    List<GameObject> visualObjects = new List<GameObject>();
    
    [System.Serializable]
    public class BiomeDetails
    {
        public Biome biome;
        public int minimumAmountToSpawn;
        [Range (1f, 100f), SerializeField] public int chanceOfSpawning;
        [HideInInspector] public int lowLim;
        [HideInInspector] public int hiLim;
        
        [Tooltip("Specify a fixed size for the biome to spawn with.")]
        public bool overrideSize;
        public float overrideXDiameter;
        public float overrideZDiameter;
        public float overrideXDiameterVariation;
        public float overrideZDiameterVariation;
        
        [Tooltip("Specify a fixed radius from the hub for this biome to spawn at.")]
        public bool useFixedRadius;
        public float fixedRadius;
        public float fixedRadiusVariation;
        

        [Range (0.1f, 3f)] public float xSize = 1;
        [Range (0.1f, 3f)] public float zSize = 1;

        public void SetBiomeBounds(Biome b, float tierSize)
        {
            var calcCenter = b.Position;
            // X and z are capped at 1024 but y is not. Example: tierSize 800, xSize 2 and zSize
            // 0.5 give a size of 1024 by 1600 by 400.
            var calcSize = new Vector3(tierSize * xSize > 1024 ? 1024 : tierSize * xSize, tierSize * xSize, tierSize * zSize > 1024 ? 1024 : tierSize * zSize);

            if (overrideSize)
            {
                // Overrides replace only x and z, each with a diameter plus a random offset within
                // plus or minus its variation; y keeps the computed height.
                calcSize.x = overrideXDiameter + UnityEngine.Random.Range(-overrideXDiameterVariation, overrideXDiameterVariation);
                calcSize.z = overrideZDiameter + UnityEngine.Random.Range(-overrideZDiameterVariation, overrideZDiameterVariation);
            }
            
            b.bounds = new Bounds(calcCenter, calcSize);
            
            // This is the average of the two size factors (1.25 in the example above), whether or
            // not the size was overridden.
            b.minimumResourcesMultiplier = (xSize + zSize) / 2f;
        }
    }
    
    public float TierDiff 
    {
        // Returns the size of the tier.
        get 
        { 
            // Recomputed from the current radii on every read.
            _tierDiff = outerRadius - innerRadius;  
            return _tierDiff; 
        } 
        set { _tierDiff = value; } 
    }

    public float TierDiffFraction
    {
        get
        {
            // With innerRadius 0, the float division gives infinity, or NaN if both radii are 0.
            _tierDiffFraction = outerRadius / innerRadius;
            return _tierDiffFraction;
        }
        set { _tierDiffFraction = value; }
    }
    
    float _tierDiff;
    float _tierDiffFraction;

    float xMin, zMin;
    
    Vector3 centralHubPosition;
    
    int quadrant;
    
    public int Quadrant
    {
        get
        {
            return quadrant;
        }
        set
        {
            // Cases 1 to 3 face -x+z, -x-z and +x-z. Case 4 faces +x+z but stores 0, so the next
            // increment wraps to 1. Any other value, including 0, changes nothing and keeps the
            // previous ranges.
            switch (value)
            {
                case 1:
                    quadrant = 1;
                    xMin = -1;
                    xMax = 0;
                    zMin = 0;
                    zMax = 1;
                    break;
                case 2:
                    quadrant = 2;
                    xMin = -1;
                    xMax = 0;
                    zMin = -1;
                    zMax = 0;
                    break;
                case 3:
                    quadrant = 3;
                    xMin = 0;
                    xMax = 1;
                    zMin = -1;
                    zMax = 0;
                    break;
                case 4:
                    quadrant = 0;
                    xMin = 0;
                    xMax = 1;
                    zMin = 0;
                    zMax = 1;
                    break;
            }
        }
    }

    public void AddVisualObject(GameObject obj)
    {
        visualObjects.Add(obj);
    }

    public void ClearVisualObjects()
    {
        foreach (var obj in visualObjects)
        {
            // Destroys each tracked object at once rather than at the end of the frame, then
            // empties the list.
            UnityEngine.Object.DestroyImmediate(obj);
        }
        
        visualObjects.Clear();
    }
    
    public void CalculateTierSize(int mapWidth, int mapLength, Vector3 centralHubPos, List<Tier> allTiers, float firstTierInnerRadius, Transform parent)
    {
        centralHubPosition = centralHubPos;
        
        //func for calculating tier sizes
        var index = allTiers.IndexOf(this);

        //grab the average map size 
        var averageMapSize = (mapWidth + mapLength) / 2;

        // Distance on the XZ plane from the hub to the map centre, where the map halves use
        // integer division.
        var distanceFromHub =
            Vector2.Distance(new Vector2(centralHubPos.x, centralHubPos.z), new Vector2((mapWidth / 2), mapLength / 2));

        // Example: a 4096 by 2048 map averages 3072. With the hub at the centre the distance is 0,
        // so relativeMapSize 50 gives (1536 + 0) * 0.5 = 768.
        var newTierRadius = (averageMapSize / 2f + distanceFromHub) * (relativeMapSize / 100f);


        if (index == 0)
        {
            innerRadius = firstTierInnerRadius;

        }
        else
        {
            // This reads the previous tier's current outerRadius, so that tier must be sized
            // first.
            innerRadius = allTiers[index - 1].outerRadius;
        }

        outerRadius = newTierRadius;


        if (debugTierVisuals)
        {

            var visual = GameObject.CreatePrimitive(PrimitiveType.Sphere);

            switch (index)
            {
                case 0:
                    visual.name = "First";
                    break;
                case 1:
                    visual.name = "Second";
                    break;
                case 2:
                    visual.name = "Third";
                    break;
            }

            visual.transform.position = centralHubPosition;
            // A primitive sphere has diameter 1, so a scale of twice the radius marks the outer
            // edge; tiers after the third keep the primitive's default name.
            visual.transform.localScale = new Vector3(outerRadius * 2, outerRadius * 2, outerRadius * 2);
            visual.transform.SetParent(parent);
        }
    }

    Vector3 GetPointInsideTier(Vector3 center, BiomeDetails biomeDetails = null)
    {

        var calcRadius = 1f;
        
        if (biomeDetails != null && biomeDetails.useFixedRadius)
        {
            // A fixed radius is measured from center and can fall outside this tier's inner and
            // outer radii.
            calcRadius = biomeDetails.fixedRadius + UnityEngine.Random.Range(-biomeDetails.fixedRadiusVariation, biomeDetails.fixedRadiusVariation);
        }
        else
        {
            // Without a fixed radius, the distance is uniform between the inner and outer radius.
            calcRadius = UnityEngine.Random.Range(innerRadius, outerRadius);
        }

        // get a random vector 2 facing a certain direction
        float xTier = UnityEngine.Random.Range(xMin, xMax);
        float zTier = UnityEngine.Random.Range(zMin, zMax);

        // Advancing here means every call, including rejected attempts, moves to the next
        // quadrant.
        Quadrant++;

        // If both random components are 0, normalizing gives a zero vector and the point lands on
        // center.
        var tierDir = new Vector2(xTier, zTier);

        //We need to offset this vector by the Central Hub so the tier spreads out from there
        var calcPos = new Vector2(center.x, center.z) + tierDir.normalized * calcRadius;

        //We're finally back at the Vector3 position now.
        var calcFinalPos = new Vector3(calcPos.x, center.y, calcPos.y);

        return calcFinalPos;
    }

    /// <summary>
    /// recursionCount counts attempts, and a non-zero starting value leaves fewer of the
    /// placementAttemptLimit attempts.
    /// </summary>
    public void TryToPlaceBiome(Biome biome, BiomeDetails biomeDetails, Vector3 center, List<Biome> placedBiomes, int recursionCount = 0)
    {
        if (!biomesInTier.Contains(biome))
        {
            biomesInTier.Add(biome);
        }

        while (recursionCount < placementAttemptLimit)
        {
            biome.Position = GetPointInsideTier(center, biomeDetails);


            // Both checks read biome.bounds after Position is set: a candidate is rejected if
            // those bounds are outside the camera bounds or contain the hub.
            if (!TerrainUtilities.InsideCameraBounds(biome.bounds))
            {
                recursionCount++;
                continue;
            }

            if (biome.bounds.Contains(centralHubPosition))
            {
                recursionCount++;
                continue;
            }
            
            Debug.Log("Found position after " + recursionCount + " attempts");
            
            break;
        }
        
        // Once the attempts run out, the biome keeps its last rejected position and only an error
        // is logged.
        if (recursionCount >= placementAttemptLimit)
            Debug.LogError("Couldn't find suitable position for biome: " + biome.biomeName + " in " + name + " tier");
        

    }
}
