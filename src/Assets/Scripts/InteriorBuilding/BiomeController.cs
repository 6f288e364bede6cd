using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Game;
public class BiomeController : MonoBehaviour, IInitialise
{
    public List<Vector2> biomePositions;
    public List<Biome> generatedBiomes;

    private int discoveredBiomes = 0;

    // The default Biome will be the outer, Shallow biome.
    public Biome defaultBiome;
    
    public HabitatSpawnOverride starterBiomeHabitatOverride;

    [SerializeField] private GameObject newBiomeExpeditionDestinationGameobject;
    [SerializeField] private bool ShowBiomeBounds;
    public int DiscoveredBiomes
    {
        get => discoveredBiomes;
        private set => discoveredBiomes = value;
    }

    public event EventHandler<BiomeTypes> OnSonarScanPerformed;
    public event EventHandler<Biome> OnDiscoverNewBiome;
    public event EventHandler<Biome> OnBiomeUnlocked;
    
    public bool IsBiomeUnlocked(BiomeTypes biomeType)
    {
        foreach (Biome biome in generatedBiomes)
        {
            if (biome.biomeType == biomeType && biome.BiomeUnlocked)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Initiates the biome lists to a certian size
    /// </summary>
    /// <param name="size"></param>
    public void SetUpBiomes(int size)
    {
        biomePositions = new List<Vector2>(size);
        generatedBiomes = new List<Biome>(size);
    }

    /// <summary>
    /// Every biome that is generated as part of the procedural generation will have an expedition destination gameobject attached to it
    /// This is so the biomes can be selected for expedition missions
    /// </summary>
    public void SpawnExpeditionDestintationObjectsForBiomes()
    {
        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            GameObject obj = GameObject.Instantiate(newBiomeExpeditionDestinationGameobject);
                generatedBiomes[i].gameObjectReference = obj;
                obj.transform.SetParent(SceneReferenceController.SR.objectPlacement.resourceSceneParentTransform); // Set the newBiomeExpeditionDestinationGameobject to be a child of resourceScene
                obj.transform.position = generatedBiomes[i].Position;

                ExpeditionObject exp = obj.GetComponent<ExpeditionObject>();
                exp.destinationBiomeGameObject = obj;
                exp.destinationBiomeScriptableObject = generatedBiomes[i];
                exp.Initialize();
                SceneReferenceController.SR.explorationManager.expeditionObjects.Add(exp);

        }
    }


    /// <summary>
    /// Call when a submarine enters a biome, so it is recorded in the game that we have 'discovered' a biome and can
    /// send expeditions to it or perform other actions
    /// </summary>
    /// <param name="discoveredBiome"></param>
    public void CheckDiscoverBiome(Biome discoveredBiome)
    {
        if (!discoveredBiome.BiomeDiscovered)
        {
            discoveredBiome.BiomeDiscovered = true;
            if (discoveredBiome == defaultBiome)
            {
                return;
            }

            DiscoveredBiomes++;
            SceneReferenceController.SR.techTreeController.AddResearchData(100);
            OnDiscoverNewBiome?.Invoke(discoveredBiome,discoveredBiome);
            SceneReferenceController.SR.menuController.menuControllerExploration.OnRebuildSubMapInfo?.Invoke(this,null);
        }
    }
    
    private List<BuildingTypesEnum> exculsionList = new List<BuildingTypesEnum>()
    {
        BuildingTypesEnum.CentralHub,
        BuildingTypesEnum.MiniHub,
        BuildingTypesEnum.ConnectingTunnel,
        BuildingTypesEnum.Elevator,
        BuildingTypesEnum.CoolingBuilding
    };

    public void SonarScanPerformed(Biome sourceBiome)
    {
        OnSonarScanPerformed?.Invoke(this, sourceBiome.biomeType);
        SceneReferenceController.SR.eventTriggerManager.TriggerBiomeScanEvent();
        UnlockNextBiome(sourceBiome);
    }

    public void UnlockNextBiome(Biome sourceBiome)
    {
        if (!sourceBiome.BiomeUnlocked)
        {
            switch (sourceBiome.biomeType)
            {
                case BiomeTypes.KelpForest:
                    UnlockBiome(BiomeTypes.CoralReef);
                    UnlockBiome(BiomeTypes.KelpForest);
                    break;
                case BiomeTypes.CoralReef:
                    UnlockBiome(BiomeTypes.CoralReef);
                    UnlockBiome(BiomeTypes.KelpForest);
                    break;
                case BiomeTypes.DarkGlows:
                    UnlockBiome(BiomeTypes.DarkGlows);
                    break;
                case BiomeTypes.Volcanic:
                    UnlockBiome(BiomeTypes.Volcanic);
                    break;
                case BiomeTypes.Anomalous:
                    UnlockBiome(BiomeTypes.Anomalous);
                    break;
            }
        }
        switch (sourceBiome.biomeType)
        {
            case BiomeTypes.SeaGrassDunes:
                UnlockBiome(BiomeTypes.CoralReef);
                UnlockBiome(BiomeTypes.KelpForest);
                break;
            case BiomeTypes.KelpForest:
                UnlockBiome(BiomeTypes.Volcanic);
                break;
            case BiomeTypes.CoralReef:
                UnlockBiome(BiomeTypes.DarkGlows);
                break;
            case BiomeTypes.DarkGlows:
                UnlockBiome(BiomeTypes.Anomalous);
                break;
        }
    }

    public void UnlockBiome(BiomeTypes biomeType)
    {
        UnlockBiomes(SceneReferenceController.SR.biomeController.generatedBiomes.Where(biome => biome.biomeType == biomeType));
    }
    
    private void UnlockBiomes(IEnumerable<Biome> biomesToUnlock)
    {
        bool hasUnlockedBiome = false;
        foreach (Biome biome in biomesToUnlock)
        {
            if (!biome.BiomeUnlocked)
            {
                biome.BiomeUnlocked = true;
                if (!hasUnlockedBiome)
                {
                    hasUnlockedBiome = true;
                    OnBiomeUnlocked?.Invoke(this,biome);    
                }
            }
        }

        if (hasUnlockedBiome)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("New Biome Expeditions Available", OutcomePanels.Biome);    
        }
    }

    public Biome GetNearestBiome(Vector3 position, float minDistanceThreshold, Func<Biome, bool> filter = null)
    {
        int nearestBiome = GetNearestBiomeIndex(position, minDistanceThreshold, filter);

        if (nearestBiome < 0 || nearestBiome >= generatedBiomes.Count)
        {
            return defaultBiome;
        }
        
        return generatedBiomes[nearestBiome];
    }

    public Biome GetBiome(BiomeTypes type)
    {
        foreach (Biome biome in generatedBiomes)
        {
            if (biome.biomeType == type)
            {
                return biome;
            }
        }

        return null;
    }

    /// <summary>
    /// Pass in a world space position and return the closest biome index so we know what BIOME this object shoud have its effect representatuve of. 
    /// </summary>
    /// <param name="targetPosition">The item world space position</param>
    /// <param name="minDistanceThreshold">The existing min distance threshhold, this will usually be height</param>
    /// <param name="filter"></param>
    /// <returns></returns>
    public int GetNearestBiomeIndex(Vector3 targetPosition, float minDistanceThreshold, Func<Biome,bool> filter=null)
    {
        
        float minDist = 99999;
        int index = -1;

        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            if (generatedBiomes[i].bounds.Contains(targetPosition))
            {
                if(filter!=null)
                {
                    if (filter(generatedBiomes[i]))
                    {
                        index =  i;
                    }
                } 
                else
                {
                    if (generatedBiomes[i].biomeType == BiomeTypes.Anomalous)
                    {
                        return i;
                    }
                    else if (index < 0)
                    {
                        index = i;
                    }
                }
                
            }
            
            float distX = Mathf.Abs(targetPosition.x - generatedBiomes[i].Position.x);
            float distZ = Mathf.Abs(targetPosition.z - generatedBiomes[i].Position.z);
            float distY = Vector2.Distance(new Vector2(targetPosition.x,targetPosition.z),
                new Vector2(generatedBiomes[i].Position.x, generatedBiomes[i].Position.z)); // Find the closest biome in the XZ plane

            if (distY < minDist && distY < minDistanceThreshold)
            {
                if (filter!=null)
                {
                    if (filter(generatedBiomes[i]))
                    {
                        minDist = distY;
                        index =  i;
                    }
                } else
                {
                    minDist = distY;
                    index = i;
                }
            }

        }

        return index;
    }

    public List<Biome> GetAllBiomesInRange(Vector3 origin, float radius)
    {
        List<Biome> inRangeBiomes= new List<Biome>(0);
        
        Bounds bounds = new Bounds(origin,new Vector3(radius * 2, radius, radius * 2));

        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            if (generatedBiomes[i].bounds.Contains(origin) || generatedBiomes[i].bounds.Intersects(bounds))
            {
                inRangeBiomes.Add(generatedBiomes[i]);
            }
        }

        return inRangeBiomes;
    }
    
    public void SetBuildingBiomeEffects(BuildingModule buildingModule, int biomeIndex = -1)
    {
        if (biomeIndex != -1)
        {
            buildingModule.buildingParentBiome =  generatedBiomes[biomeIndex];

            if (buildingModule.buildingParentBiome.biomeType == BiomeTypes.Volcanic && !exculsionList.Contains(buildingModule.buildingType))
            {
                if (buildingModule.alwaysDegradeIntegrity)
                {
                    buildingModule.alwaysDegradeIntegrity =
                        buildingModule.buildingParentBiome.biomeEffect.alwaysDegradeIntegrity;
                }
            }
            
        }
        else
        {
            buildingModule.buildingParentBiome = defaultBiome;
        }
    }

    /// <summary>
    /// Retrieves all terrain data for a given terrain.
    /// </summary>
    /// <param name="t">The terrain.</param>
    /// <returns>All terrain data of the given terrain.</returns>
    public List<ObjectTerrainData> GetAllAffectedTerrainData(Terrain t)
    {
        List<ObjectTerrainData> objData = new List<ObjectTerrainData>(0);

        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            objData.AddRange(generatedBiomes[i].objectTerrainDatas.Where(x => x.terrain.Equals(t)));
        }

        return objData;
    }

    /// <summary>
    /// Retrieves all biomes that have terrain data on a given terrain.
    /// </summary>
    /// <param name="t">The terrain.</param>
    /// <returns>All biomes affecting the given terrain.</returns>
    public List<Biome> GetBiomesAffectingTerrain(Terrain t)
    {
        List<Biome> biome = new List<Biome>(0);

        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            for (int o = 0; o < generatedBiomes[i].objectTerrainDatas.Count; o++)
            {
                if (generatedBiomes[i].objectTerrainDatas[o].terrain.Equals(t))
                {
                    biome.Add(generatedBiomes[i]);
                }
            }
        }

        return biome;
    }

    /// <summary>
    /// Returns all trees in all biomes that are on the given terrain
    /// </summary>
    /// <param name="t">The terrain to retrieve all trees from.</param>
    /// <returns>List of all trees in all biomes.</returns>
    public List<TreeInstance> GetAllTreesOnTerrain(Terrain t)
    {
        List<TreeInstance> allTrees = new List<TreeInstance>(0);

        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            for (int o = 0; o < generatedBiomes[i].trees.Count; o++)
            {
                if (generatedBiomes[i].trees[o].terrainName.Equals(t.name))
                {
                    allTrees.AddRange(generatedBiomes[i].trees[o].trees);
                }
            }
        }

        return allTrees;
    }
    
    public void Initialise(bool isLoaded)
    {
        CheckDiscoveredBiomes();
        
        for (int i = 0; i < generatedBiomes.Count; i++)
        {
            generatedBiomes[i].GetAllResourcesInBiome();
            generatedBiomes[i].CalculateTotalResources();
        }
    }

    public bool IsBiomeDiscovered(BiomeTypes biomeType)
    {
        for (int i = 0; i < generatedBiomes.Count(); i++)
        {
            if (generatedBiomes[i].BiomeDiscovered && generatedBiomes[i].biomeType == biomeType)
            {
                return true;
            }
        }

        return false;
    }
    
    private void CheckDiscoveredBiomes()
    {
        discoveredBiomes = 0;
        for (int i = 0; i < generatedBiomes.Count(); i++)
        {
            if (generatedBiomes[i].BiomeDiscovered && generatedBiomes[i].biomeType != defaultBiome.biomeType)
            {
                discoveredBiomes++;
            }
        }
    }
    
    private void OnDrawGizmos()
    {
#if UNITY_EDITOR
        if (ShowBiomeBounds)
        {
            if (generatedBiomes != null)
            {
                Color color;
                foreach (var biome in generatedBiomes)
                {
                    color = biome.biomeColour;
                    Vector3 center = new Vector3(
                        biome.bounds.center.x,
                        biome.bounds.center.y - biome.bounds.size.y / 2, 
                        biome.bounds.center.z
                    );
                    Vector3 size = biome.bounds.size;

                    Gizmos.color = color;
                    Gizmos.DrawWireCube(center,size);
                    Gizmos.DrawWireCube(biome.bounds.center,biome.bounds.size);
   
                    
                }

                
                
            }
        }
#endif
        
    }
}
