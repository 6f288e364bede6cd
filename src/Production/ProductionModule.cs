/*
 * Runs one building's resource production cycle each frame and handles its save data. Update calls
 * ResourceProduction while isProducing is true. That method first checks several gates: whether
 * the building is functional, the linked oil well, the stockpile limit and the farm habitat. It
 * then advances estimatedTime from BaseProductionTime and an efficiency multiplier, and when a
 * cycle completes it adds output to the global stockpile, drains the extracted deposit and charges
 * input costs. Shared game state is reached through SceneReferenceController.SR, and saved
 * references to the deposit and oil well are rebuilt from unique IDs in LoadData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;
using static Habitat;
using static Resource;


public class ProductionModule : MonoBehaviour, ISaveable, IModdable, IBuildingFunctions
{
    /// <summary>
    /// Copy of the values exposed to mods; it is filled by SetModdableValuesVariable and returned
    /// by GetModProperties, and it is not read by the production logic.
    /// </summary>
    [SerializeField] private ModdableValues moddableValues;
    [System.Serializable]
    public struct ModdableValues 
    {
        public ResourceType resource;
        public float baseProductionTime;
        public int amountProducedPerCycle;
    }
    
    /// <summary>
    /// Reading applies upgrades to the stored time. For example, with a stored 10, an output
    /// multiplier of 0.8 and a depleted multiplier of 2, it returns 8, or 16 once resourceDepleted
    /// is set.
    /// </summary>
    public float BaseProductionTime
    {
        get
        {
            // The cache is only filled while it is null and SR exists, so it is set at most once;
            // the return values below query the upgrade controller again on every read.
            if (cachedResourceProductionUpgrades == null) // Check if there is any special upgrades affecting this production type
            {
                if (SceneReferenceController.SR != null)
                {
                    cachedResourceProductionUpgrades = SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).resourceProductionUpgrades;
                }
            }

            // Before SR is available, the unscaled stored time is returned.
            if (SceneReferenceController.SR == null)
            {
                return baseProductionTime;
            }
            if (resourceDepleted)
            {
                return baseProductionTime * SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).resourceProductionUpgrades.ResourceProductionOutputMult *
                       SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).resourceProductionUpgrades.ResourceDepletedProductionMult;
                
            }
            
            return baseProductionTime * SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).resourceProductionUpgrades.ResourceProductionOutputMult;
        }

        // Stores the raw value; multipliers are applied only on read, so reading back after a set
        // can give a different number.
        set
        {
            baseProductionTime = value;
        }
    }

    [SerializeField] private float baseProductionTime = 10f; 
    /// <summary>
    /// Compared against a roll from Random.Range(0, 100), whose values run 0 to 99. At the default
    /// of 100 the roll never exceeds it, so the extra deposit drain in ResourceProduction never
    /// happens.
    /// </summary>
    public float resourceChance = 100f;
    [Header("General References")]
    public BuildingModule buildingModule;
    
    [Header("Extractor Settings")]
    public List<ResourceType> resourcesToMine;
    
    UpgradeController.ResourceProductionUpgrades cachedResourceProductionUpgrades;
    
    
    
     public ResourceType resource;
    /// <summary>
    /// Units produced per completed cycle; the oil refinery branch also uses it as the width of
    /// each refinery's share of the well's rate.
    /// </summary>
    public int productionRate;
    
    
    
    
    
    public Resource resourceExtracting;
    
    public BuildingProductionState state;
    
    [Header("Production Settings")]
    public ProductionModuleState currentState;
    public bool isProducing;
    public float currentResourceProducedAmount; // The current amount of resource produced
    public ResourceType inputProductionResource;
    public ResourceType inputProductionResource2;
    public int inputCost;
    private int randomChance;
    /// <summary>
    /// Set when the deposit reaches zero, at construction on an empty deposit, or from the farm
    /// habitat's status; while true, BaseProductionTime applies the depleted multiplier.
    /// </summary>
    public bool resourceDepleted;
    
    [Header("Habitat Settings")]
    public bool requiresHabitat = false;

    [Header("Trench Settings")] public bool requiresTrench;
    
    [Header("Available Production")]
    public List<int> allAvailableProductionIDs = new List<int>();
    public List<int> calculatedTotalResourceCounts;
    public List<int> resourcesHeldInProductionBuilding;

    [Header("Current Production Information")] 
    public MathUtilities.EstimatedTime estimatedTime = new MathUtilities.EstimatedTime();
    public float timeRemaining;
    public float currentProductionPercentageProgress;
    
    [Header("Input Resource Information")]
    public List<ResourceType> allHeldResourceTypes = new List<ResourceType>();
    public List<float> allHeldResourceAmounts = new List<float>();
    
    [Header("Localisation")]
    [SerializeField]
    public List<string> productionModuleResourcesToConsumeKeys;
    
    /// <summary>
    /// Four display labels, listed in the order paused, producing, stockpile limit, input required.
    /// </summary>
    public string[] ProductionStateStrings = new string[4] { "PAUSED", "PRODUCING", "STOCKPILE LIMIT REACHED", "INPUT RESOURCE REQUIRED" };
    
    /// <summary>
    /// Serialized snapshot used by SaveData and LoadData; the deposit and oil well are stored as
    /// unique ID strings, with "-1" meaning none.
    /// </summary>
    [System.Serializable]
    public struct SaveEntityData
    {
       
        public float currentResourceProducedAmount;
        public ProductionModuleState currentState;
        public bool isProducing;
        public float stockpileLimit;
        public int[] calculatedTotalResourceCounts;
        public int[] resourcesHeldInProductionBuilding;
        public int[] allAvailableProductionIDs;
        public MathUtilities.EstimatedTime estimatedTime;
        public float timeRemaining;
        public float currentProductionPercentageProgress;
        public ResourceType[] allHeldResourceTypes;
        public float[] allHeldResourceAmounts;
        public string[] productionModuleResourcesToConsumeKeys;
        
        public ResourceType resource;
        
        public string resourceExtractingUID;
        public string oilWellExtractingUID;
        
        public int tickCounter;
    }

    float lengthOfDayInSeconds = 120f;
    
    private OilWellModule oilWellSnappedOnto;
    
    private float timeElapsed = 0f;
    private float remainingTime;
    float remainingTimeInHours;
    float productionCycleProgress;
    /// <summary>
    /// Last nonzero cycles-per-day value, reused by GetDailyResourceProduction when the estimated
    /// time is not positive.
    /// </summary>
    float lastValidDailyProductionRate;










    /// <summary>
    /// Production is switched on at start, so a module produces without any call to
    /// StartProduction.
    /// </summary>
    public void Start()
    {
        isProducing = true;
    }

    void OnDisable()
    {
        
    }

    public void Update()
    {
        if (isProducing)
        {
            ResourceProduction();
        }
    }

    /// <summary>
    /// Both overloads ignore their argument and only raise the flag; if production is already
    /// running, they do nothing.
    /// </summary>
    public void StartProduction(List<ResourceType> resourceTypes)
    {
        if (isProducing == true) return;
        
        isProducing = true;
    }

    public void StartProduction(int id)
    {
        if (isProducing == true) return;
        
        isProducing = true;
    }
    
    /// <summary>
    /// Besides clearing the flag, this marks the state Paused; because Update then stops calling
    /// ResourceProduction, the state stays Paused until production restarts.
    /// </summary>
    public void StopProduction()
    {
        if (isProducing == false) return;
        
       isProducing = false;
       SetProductionState(ProductionModuleState.Paused);
    }
   
    
    
    /// <summary>
    /// Called every frame from Update. The guards run in order, and each early return leaves the
    /// cycle timer unadvanced for that frame.
    /// </summary>
    public void ResourceProduction()
    {
        int resourceAmount = productionRate;
        
        // An unfinished building or one switched off by the player goes Inactive without advancing
        // its timer.
        if (buildingModule.FullyFunctional == false || buildingModule.BuildingActivityToggle == false) // user toggle on/off
        {
            SetProductionState(ProductionModuleState.Inactive);
            return;
        }
        
        // For refineries, oilWellSnappedOnto must already be assigned by OnConnectionCompleteMale
        // or LoadData, because it is dereferenced here.
        if (buildingModule.buildingType == BuildingTypesEnum.OilRefinery)
        {
            if (oilWellSnappedOnto.buildingModule.FullyFunctional == false || oilWellSnappedOnto.buildingModule.BuildingActivityToggle == false) // user toggle on/off
            {
                SetProductionState(ProductionModuleState.Inactive);
                return;
            }
        }
        
        // Resources of NullType skip the limit check. The state is written only on change, and
        // returning before the timer update freezes the cycle's progress.
        if (resource != ResourceType.NullType && SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)resource))
        {
            if (currentState != ProductionModuleState.StockpileLimitReached) 
            {
                SetProductionState(ProductionModuleState.StockpileLimitReached);
            }
            return;
        }

        // A farm with no habitat or no habitant keeps its previous state, so the check below lets
        // it continue only if it was already Producing.
        if (buildingModule.buildingType == BuildingTypesEnum.BasicHighQualityFarm ||
           buildingModule.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm)
        {
            
            if (buildingModule.snappedHabitat != null && buildingModule.snappedHabitat.habitant != null)
            {
                if (requiresHabitat && buildingModule.snappedHabitat.habitant.CurrentPopulationStatus == Habitant.PopulationStatus.Depleted)
                {
                    SetProductionState(ProductionModuleState.WaitingForInputResorces);
                }
                else
                {
                    SetProductionState(ProductionModuleState.Producing);
                }
            }
            if (currentState != ProductionModuleState.Producing) return;
        }
        else
        {
            SetProductionState(ProductionModuleState.Producing);
        }
        
        // The multiplier adds efficiency as a fraction to the global extraction multiplier; for
        // example, an efficiency score of 80 and a global value of 0.5 give 1.3.
        estimatedTime.baseTimeRequirment = BaseProductionTime;
        estimatedTime.currentTimeMultiplier = ((float)buildingModule.buildingEfficiencyScore / 100f) + SceneReferenceController.SR.productionManager.globalExtractionMultiplier;
        estimatedTime.UpdateTime();

        //Update the UserInterface
        SceneReferenceController.SR.menuController.menuControllerManufacturing.UpdateManufacturingUI();
        // The timer is reset before the checks that follow, so any early return below discards the
        // finished cycle instead of retrying it on the next frame.
        if (estimatedTime.isComplete)
        {
            estimatedTime.Reset();
            
            // An extractor that has a mining list but no deposit produces nothing, unless it is a
            // trench building.
            if (resourceExtracting == null && resourcesToMine.Count > 0 && !requiresTrench) return;

            // not enough resource to convert, skip production cycle.
            if (buildingModule.buildingType == BuildingTypesEnum.AlloyFurnace &&
                SceneReferenceController.SR.resourceController.allResources[(int)inputProductionResource] < inputCost)
            {
                return;
            }
            
            // The munitions factory needs at least inputCost of each of its two input resources.
            if (buildingModule.buildingType == BuildingTypesEnum.MunitionsFactory)
            {
                if (SceneReferenceController.SR.resourceController.allResources[(int)inputProductionResource] < inputCost ||
                    SceneReferenceController.SR.resourceController.allResources[(int)inputProductionResource2] < inputCost)
                {
                    return;
                }
            }

            // When requiresHabitat is set, both snappedHabitat and its habitant must be non-null
            // here.
            if (requiresHabitat && buildingModule.snappedHabitat.habitant.CurrentPopulationStatus ==
                Habitant.PopulationStatus.Depleted)
            {
                return;
            }

            if (resourceExtracting != null)
            {
                // Rolls above resourceChance drain an extra productionRate from a finite deposit.
                // For example, with a chance of 70, rolls of 71 to 99 trigger the drain, which is
                // 29 out of 100.
                randomChance = Random.Range(0, 100);
                if (randomChance > resourceChance && !resourceExtracting.isInfiniteDeposit)
                {
                    resourceExtracting.ResourceAmount -= resourceAmount;
                }
            }
            
            // Counts productionRate for each completed cycle, before the refinery cap and
            // stockpile waste are applied.
            currentResourceProducedAmount += resourceAmount;
            
            if (resource == ResourceType.LowQualityFood)
            {
                // The food events carry the stockpile total from before this cycle's output is
                // added further down.
                SceneReferenceController.SR.resourceController.lowQualityFoodEventHandler?.Invoke(this, (int)SceneReferenceController.SR.resourceController.allResources[((int) resource)]);
            }
            else if(resource == ResourceType.HighQualityFood)
            {
                SceneReferenceController.SR.resourceController.highQualityFoodEventHandler?.Invoke(this, (int)SceneReferenceController.SR.resourceController.allResources[((int) resource)]);
            }

            // Each refinery takes its share of the well's rate by its index in the well's list.
            // With maxGatheringRate 25 and rate 10, indices 0 and 1 get 10, index 2 gets 5, and
            // index 3 gets -5, which ends the cycle with no output.
            if (buildingModule.buildingType == BuildingTypesEnum.OilRefinery)
            {
                int id = oilWellSnappedOnto.oilRefineryBuildingModules.FindIndex(x => x.productionModule == this);
                        
                if (id == -1) return;
                
                resourceAmount = Math.Min(oilWellSnappedOnto.maxGatheringRate - id * productionRate, productionRate);
                if (resourceAmount <= 0) return;
                
                isProducing = true;
            }
            
            // The returned waste is the portion that was not stored, and it is subtracted so that
            // the deposit loses only what was kept; for example, 10 produced with 3 wasted leaves
            // 7.
            int waste = SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(Mathf.CeilToInt(resourceAmount), (int)resource);
            resourceAmount -= waste;
            
            if (resourceAmount < 0) resourceAmount = 0;

            // Finite deposits lose the stored amount; reaching zero marks the module depleted,
            // which lengthens later cycles through BaseProductionTime while production stays on.
            if (resourceExtracting != null)
            {
                if (!resourceExtracting.isInfiniteDeposit)
                {
                    resourceExtracting.ResourceAmount -= resourceAmount;
                }

                if (resourceExtracting.ResourceAmount <= 0)
                {
                    resourceDepleted = true;
                    return;
                }
            }
            else
            {
                // Input costs are charged by adding negative amounts, after the output has already
                // been added to the stockpile.
                if (buildingModule.buildingType == BuildingTypesEnum.AlloyFurnace)
                {
                    isProducing = true;
                    SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-inputCost, (int)inputProductionResource);
                }
                else if (buildingModule.buildingType == BuildingTypesEnum.MunitionsFactory)
                {
                    isProducing = true;
                    SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-inputCost, (int)inputProductionResource);
                    SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-inputCost, (int)inputProductionResource2);
                }
                else if (buildingModule.buildingType == BuildingTypesEnum.TrenchExtractor)
                {
                }
                else if (buildingModule.buildingType == BuildingTypesEnum.BasicHighQualityFarm ||
                         buildingModule.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm)
                {
                    isProducing = true;
                    // The farm's depleted flag tracks the habitant status each cycle, which feeds
                    // the depleted multiplier in BaseProductionTime.
                    resourceDepleted = buildingModule.snappedHabitat.habitant.CurrentPopulationStatus == Habitant.PopulationStatus.Depleted;
                }
            }
        }
    }

    /// <summary>
    /// Converts cycle timing into per-day figures. For example, a 120 s day with a 10 s estimated
    /// cycle gives 12 cycles, and a rate of 5 gives 60 per day. For the remaining hours, 7.5 s
    /// gives 7.5 × 0.2 + 1 = 2.5, which floors to 2.
    /// </summary>
    public (int averageDailyProductionRate, int remainingProductionTimeInHours, float productionCycleProgress) GetDailyResourceProduction()
    {
        float estimatedTimeTaken = estimatedTime.estimatedTime;
        float cyclesPerDay;
        
        float productionTimeRemaining = estimatedTime.calculatedTimeRemaining;
        
        if (estimatedTimeTaken > 0)
        {
            cyclesPerDay = SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / estimatedTimeTaken;
            
            // Keep track of the last valid production rate, used when the estimated time is 0.
            lastValidDailyProductionRate = cyclesPerDay;
        }
        else
        {
            // Without a valid estimated time, use the last logged nonzero daily production rate instead.
            cyclesPerDay = lastValidDailyProductionRate;
        }
        
        cyclesPerDay *= productionRate;
        
        

        // When no time remains, the hours and progress values from the previous call are returned,
        // since they are kept in fields.
        if (productionTimeRemaining > 0)
        {
            remainingTimeInHours = (productionTimeRemaining * 0.2f) + 1;
            productionCycleProgress = estimatedTime.percentageProgress;
        }
        
        
        return (Mathf.FloorToInt(cyclesPerDay), Mathf.FloorToInt(remainingTimeInHours), productionCycleProgress);
    }

    private void UpdateProductionHabitatInfo()
    {
        if (buildingModule.snappedHabitat != null)
        {
           
        }
    }

    // Getting the outcome from one of the production resources
    public ProductionResourceScriptableObject GetOutputResource(int id)
    {
        // Returns the first production resource whose id matches, or null if none matches.
        return SceneReferenceController.SR.productionManager.allProductionResources.FirstOrDefault(x => x.productionResource.id == id);
    }
    
    public ProductionResourceScriptableObject GetOutputResource(ResourceType resourceType)
    {
        return SceneReferenceController.SR.productionManager.allProductionResources.FirstOrDefault(x => x.productionResource.outputResource == resourceType);
    }

    /// <summary>
    /// Input types and amounts are parallel lists matched by index; an empty input list returns
    /// true.
    /// </summary>
    public bool hasEnoughInputResources(ProductionResource productionResource)
    {
        for (int i = 0; i < productionResource.inputResources.Count; i++)
        {
            if (SceneReferenceController.SR.resourceController.allResources[((int) productionResource.inputResources[i])] < productionResource.inputResourcesAmounts[i])
            {
                return false;
            }
        }
        
        return true;
    }

    public void RecieveResources(ControllableUnit controllableUnit)
    {

    }

    public void TranferResourcesToSub(ControllableUnit controllableUnit)
    {
        
    }

    /// <summary>
    /// For farms, the habitant's InUse flag mirrors whether the state is Producing, so every state
    /// change updates the habitat.
    /// </summary>
    public void SetProductionState(ProductionModuleState productionModuleState)
    {
        currentState = productionModuleState;

        if (buildingModule.buildingType == BuildingTypesEnum.BasicHighQualityFarm ||
            buildingModule.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm)
        {
            if (buildingModule.snappedHabitat != null && buildingModule.snappedHabitat.habitant != null)
            {
                buildingModule.snappedHabitat.habitant.InUse = currentState == ProductionModuleState.Producing;
            }
        }
    }

    #region Interface

    public void OnPrePlacement()
    {
        
    }

    public void OnCancelPrePlacement()
    {
        
    }

    public void OnPlacementComplete()
    {
        
    }

    /// <summary>
    /// Building on an already empty deposit starts the module in the depleted, slower mode.
    /// </summary>
    public void OnConstructionComplete()
    {
        if (resourceExtracting != null && resourceExtracting.ResourceAmount <= 0) // Dont build on a depleting resource deposits
        {
            resourceDepleted = true;
        }
    }

    public void OnFunctional()
    {
    }

    public void OnNonFunctional()
    {
        
    }

    public void OnSelect()
    {
        
    }

    public void OnDeselect()
    {
        
    }

    /// <summary>
    /// Clears the snapped flags on the deposit, habitat and point of interest so that they can be
    /// used by another building.
    /// </summary>
    public void OnDestroyBuilding()
    {
        // Remove the building for a detected resource deposit
        if (resourceExtracting != null)
        {
            resourceExtracting.hasSnappedBuilding = false;
        }

        if (buildingModule.snappedHabitat != null)
        {
            buildingModule.snappedHabitat.hasSnappedBuilding = false;
        }

        if (buildingModule.snappedPointOfInterest != null)
        {
            buildingModule.snappedPointOfInterest.hasSnappedBuilding = false;
        }
    }

    public void OnNoEnergy()
    {
        
    }
    
    public void OnNoOxygen()
    {

    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    /// <summary>
    /// Connecting to an oil well stores its module, which the refinery branch of ResourceProduction
    /// requires.
    /// </summary>
    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
        if (buildingModule.buildingType == BuildingTypesEnum.OilWell)
        {
            oilWellSnappedOnto = buildingModule.oilWellModule;
        }
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
        
    }

    /// <summary>
    /// Placement is always accepted, with an empty message.
    /// </summary>
    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    #endregion
    
    #region Modding

    //Mods
    public object GetModProperties() {
        // Returns a boxed copy of the struct, reflecting its values as of the last
        // SetModdableValuesVariable call.
        return moddableValues;
    }

    public void SyncModdableValues(object values) {
        // This local shadows the field, so the moddableValues field itself is left unchanged here;
        // the live fields are updated through the BaseProductionTime setter.
        var moddableValues = (ModdableValues)values;
        resource = moddableValues.resource;
        BaseProductionTime = moddableValues.baseProductionTime;
        productionRate = moddableValues.amountProducedPerCycle;

    }

    public void SetModdableValuesVariable() {
        moddableValues.amountProducedPerCycle = productionRate;
        // This reads through the getter, so once SR exists the copied time includes the current
        // upgrade multipliers.
        moddableValues.baseProductionTime = BaseProductionTime;
        moddableValues.resource = resource;
    }

    #endregion

    #region SaveSystem

    /// <summary>
    /// Lists are copied into arrays, tickCounter is always written as 0, and absent references are
    /// saved as "-1".
    /// </summary>
    public object SaveData()
    {
        
        string resourceExtractingUID = "-1";
        string oilWellExtractingUID = "-1";

        if (resourceExtracting != null)
        {
            resourceExtractingUID = resourceExtracting.savableEntity.uniqueID;
        }

        if (oilWellSnappedOnto != null)
        {
            oilWellExtractingUID = oilWellSnappedOnto.GetComponent<SavableEntity>().uniqueID;
        }
        
        var saveData = new SaveEntityData()
        {
            currentResourceProducedAmount = this.currentResourceProducedAmount,
            currentState = this.currentState,
            isProducing = this.isProducing,
            calculatedTotalResourceCounts = this.calculatedTotalResourceCounts.ToArray(),
            resourcesHeldInProductionBuilding = this.resourcesHeldInProductionBuilding.ToArray(),
            allAvailableProductionIDs = this.allAvailableProductionIDs.ToArray(),
            estimatedTime = this.estimatedTime,
            timeRemaining = this.timeRemaining,
            currentProductionPercentageProgress = this.currentProductionPercentageProgress,
            allHeldResourceTypes = this.allHeldResourceTypes.ToArray(),
            allHeldResourceAmounts = this.allHeldResourceAmounts.ToArray(),
            productionModuleResourcesToConsumeKeys = this.productionModuleResourcesToConsumeKeys.ToArray(),
            resource = this.resource,
            tickCounter = 0,
            resourceExtractingUID = resourceExtractingUID,
            oilWellExtractingUID = oilWellExtractingUID
        };

        return saveData;
    }

    /// <summary>
    /// Restores fields from the cast snapshot, then relinks the deposit and oil well by unique ID
    /// through the prefab manager.
    /// </summary>
    public void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;

        currentResourceProducedAmount = data.currentResourceProducedAmount;
        currentState = data.currentState;
        isProducing = data.isProducing;
        calculatedTotalResourceCounts = data.calculatedTotalResourceCounts.ToList();
        resourcesHeldInProductionBuilding = data.resourcesHeldInProductionBuilding.ToList();
        allAvailableProductionIDs = data.allAvailableProductionIDs.ToList();
        estimatedTime = data.estimatedTime;
        timeRemaining = data.timeRemaining;
        currentProductionPercentageProgress = data.currentProductionPercentageProgress;
        allHeldResourceTypes = data.allHeldResourceTypes.ToList();
        allHeldResourceAmounts = data.allHeldResourceAmounts.ToList();
        productionModuleResourcesToConsumeKeys = data.productionModuleResourcesToConsumeKeys.ToList();
        resource = data.resource;

        if (data.resourceExtractingUID != "-1")
        {
            resourceExtracting = SceneReferenceController.SR.prefabManager.GetUniqueResource(data.resourceExtractingUID);
        }
        
        if (data.oilWellExtractingUID != "-1")
        {
            oilWellSnappedOnto = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.oilWellExtractingUID).oilWellModule;
        }
        
        // For trench extractors, the first lit Trench point of interest is snapped again when it
        // is not flagged or when the building has no reference to it.
        if (buildingModule.buildingType == BuildingTypesEnum.TrenchExtractor)
        {
            PointOfInterest poi = SceneReferenceController.SR.pointOfInterestController.GetAllLitPointsOfInterest().Where(x => x.pointOfInterestType == PointOfInterestTypes.Trench).FirstOrDefault();

            if (poi != null)
            {
                if (poi.hasSnappedBuilding == false || buildingModule.snappedPointOfInterest == null) // if setting back locations, and they were not set correctly
                {
                    poi.hasSnappedBuilding = true;
                    buildingModule.snappedPointOfInterest = poi;
                }
            }
        }
    }

    #endregion
}
