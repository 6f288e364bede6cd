/*
 * Runs a generator building's power cycle. Each frame Update decides whether the generator is
 * active: it counts down the fuel burn time and refills it through ConsumeFuel, which either takes
 * a global resource or checks a snapped habitat. The GeneratorState setter mirrors that state into
 * the power manager's active renewable or combustion lists. Output is written through PowerOutput,
 * which applies the penalty, clamps and rounds, then raises OnPowerOutputChange; for fish fuel the
 * value comes from CalculatePowerOutputFromScore, which bands the building's efficiency score
 * against MaxPowerOutput. A one-second coroutine syncs sound, animation and habitat use to the
 * state, and the save, load and mod hooks copy these fields in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PowerGeneratorModule : MonoBehaviour, ISaveable, IModdable, IBuildingFunctions
{
    public float fuelConsumptionMultiplier = 1;

    #region General
    public BuildingModule buildingModule;

    [SerializeField]
    private ModdableValues moddableValues;

    [Serializable]
    public struct ModdableValues
    {
        public float maxPowerOutput;
        public bool requiresFuel;
        public int amountOfResourceToUse;
        public ResourceType resourceType;
    }

    [Header("Power Generator: General")]
    public EventHandler<BuildingModule> OnPowerOutputChange;
    /// <summary>
    /// Set by OnFunctional and cleared by OnNonFunctional; while false, Update keeps the generator
    /// inactive.
    /// </summary>
    bool isFullyFunctionalCached = false;

    /// <summary>
    /// Fraction removed from every output written through PowerOutput, where 0 means no penalty;
    /// here it is only restored from saves.
    /// </summary>
    float powerOutputPenaltyModifier = 0;
    float powerOutput;
    public float PowerOutput
    {
        get
        {
            return powerOutput;
        }

        set
        {
            // A nonzero penalty forces the write even when the value is unchanged, so the penalty
            // is applied again and listeners are notified again.
            if (powerOutput != value || powerOutputPenaltyModifier != 0)
            {
                powerOutput = value;
                if(powerOutputPenaltyModifier != 0)
                {
                    // Example: writing 100 with a penalty of 0.25 stores 75; a penalty above 1
                    // gives a negative result, which is clamped to 0 below.
                    powerOutput *= (1 - powerOutputPenaltyModifier);
                }

                if(powerOutput <= 0)
                {
                    powerOutput = 0;
                }

                // Rounded to a whole number before notifying, so 74.6 becomes 75.
                powerOutput = (float)Math.Round(powerOutput);
                OnPowerOutputChange?.Invoke(this, buildingModule);
            }
        }
    }

    [SerializeField]
    float maxPowerOutput;
    public float MaxPowerOutput
    {
        get
        {
            // Without a scene reference the raw base is returned; otherwise a base of 100 with
            // upgrade 1.2, research 1.5 and scenario 1 gives 180.
            return (SceneReferenceController.SR == null) ? 
                maxPowerOutput : maxPowerOutput 
                                 * SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).PowerGeneratorUpgrades.maxPowerOutputMult
                                 * SceneReferenceController.SR.researchManager.powerMultiplier * Game.current.scenarioSettings.powerOutputMult;
        }

        set
        {
            maxPowerOutput = value;
        }
    }

    UpgradeController.PowerGeneratorUpgrades cachedPowerGeneratorUpgrades;

    [SerializeField]
    float fuelBurnTime;
    public float FuelBurnTime
    {
        get
        {
            // The upgrade entry is looked up on the first read that has a scene reference and is
            // then held in cachedPowerGeneratorUpgrades.
            if (cachedPowerGeneratorUpgrades == null && SceneReferenceController.SR != null)
            {
                cachedPowerGeneratorUpgrades = SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(buildingModule.buildingType).PowerGeneratorUpgrades;
            }
            // Example: a base of 30 seconds with fuelUsageMult 0.5 gives 15 seconds per
            // consumption; when no upgrade entry is available the multiplier is 1.
            return fuelBurnTime * (cachedPowerGeneratorUpgrades != null ? cachedPowerGeneratorUpgrades.fuelUsageMult : 1);
        }
    }

    public float remainingPowerOutput; // this isn't use but it is saved. Leaving it for backwards compatibility, careful when removing this though.

    #endregion

    #region Power Line Modules
    [Header("Power Line Modules")]
    public PowerGridModule connectedGridModule;
    public List<PowerLineModule> powerLineModules;

    public List<GameObject> allPowerlines = new List<GameObject>();
    public List<MeshRenderer> allPowerlinesMeshRenderers = new List<MeshRenderer>();

    BuildingProductionState generatorState = BuildingProductionState.Inactive;
    public BuildingProductionState GeneratorState
    {
        get
        {
            return generatorState;
        }
        set
        {
            // Skipping unchanged values keeps the per-frame writes from Update from adding the
            // same generator to a list more than once.
            if(value == generatorState)
            {
                return;
            }
            generatorState = value;
            // The list is chosen from requiresFuel at the moment of each change, so adding and
            // removing use the same list only while that flag stays the same.
            if (generatorState == BuildingProductionState.Active)
            {
                if (!requiresFuel)
                {
                    SceneReferenceController.SR.powerManager.allActiveRenewableGenerators.Add(this);
                }
                else
                {
                    SceneReferenceController.SR.powerManager.allActiveCombustionGenerators.Add(this);
                }
            }
            else
            {
                if (!requiresFuel)
                {
                    SceneReferenceController.SR.powerManager.allActiveRenewableGenerators.Remove(this);
                }
                else
                {
                    SceneReferenceController.SR.powerManager.allActiveCombustionGenerators.Remove(this);
                }
            }
        }
    }

    #endregion

    #region Fuel

    [Header("Power Generator: Fuel")]
    public bool requiresFuel;
    /// <summary>
    /// Seconds left on the fuel currently burning; Update counts it down and refills it from
    /// FuelBurnTime.
    /// </summary>
    public float remainingBurnTimeSeconds;
    public int amountOfResourceToUse;
    public ResourceType resourceType;
    [SerializeField]
    bool fishFuel;

    #endregion

    #region Other
    [Header("Power Generator: Other")]
    public AudioSource powerGenAudioSource;
    #endregion

    private void Start()
    {
        remainingPowerOutput = PowerOutput;
        // The check loop runs for the life of the component, once per second.
        StartCoroutine(CheckPowerGeneratorProvidingPower());
    }

    public void Update()
    {
        // Both the activity toggle and the functional state must hold; otherwise the generator
        // leaves the active lists at once.
        if (!buildingModule.BuildingActivityToggle || !isFullyFunctionalCached)
        {
            GeneratorState = BuildingProductionState.Inactive;
            return;
        }

        // Renewable generators are active whenever they are functional; fuelled ones only while
        // burn time remains or fresh fuel can be taken.
        if (requiresFuel)
        {
            if (remainingBurnTimeSeconds > 0)
            {
                remainingBurnTimeSeconds -= Time.deltaTime;
                GeneratorState = BuildingProductionState.Active;
            }
            else
            {
                // Burn time has run out, so try to take more fuel. On success the state is not
                // touched here, and the next frame's countdown branch keeps it active.
                if (!ConsumeFuel())
                {
                    remainingBurnTimeSeconds = 0;
                    GeneratorState = BuildingProductionState.Inactive;
                    if (buildingModule.buildingType == BuildingTypesEnum.BiomassGenerator)
                    {
                        // Biomass generators show a low-importance status tag when their fuel
                        // source fails; it is removed again below once fuel is taken.
                        buildingModule.AddStatusTag(TagType.Building, ((int)NotificationsController.NotificationTypes.AbleToRetrieveRuins).ToString(), TerminalModule.MessageManager.ImportanceLevels.Low, SubTagTypes.FaunaPopulationEmpty, gameObject, this.buildingModule.buildingStatusTagPosition, -1, "-1", false);
                    }
                }
                else
                {
                    remainingBurnTimeSeconds = FuelBurnTime;
                    if (buildingModule.buildingType == BuildingTypesEnum.BiomassGenerator)
                    {
                        buildingModule.RemoveObjectStatusTag(string.Format("{0}", ((int)NotificationsController.NotificationTypes.AbleToRetrieveRuins)));
                    }
                }
            }
        }
        else
        {
            GeneratorState = BuildingProductionState.Active;
        }
    }

    bool ConsumeFuel()
    {
        bool fuelExhausted = false;
        try
        {
            // Both sources can apply; when fishFuel is set, its result replaces the one from the
            // global resource.
            if (resourceType != ResourceType.NONE)
            {
                fuelExhausted = ConsumedFuelResource();
            }

            if (fishFuel)
            {
                fuelExhausted = ConsumeFishResource();
            }
        }
        catch (Exception)
        {
            fuelExhausted = true;
        }

        return fuelExhausted;
    }

    bool ConsumedFuelResource()
    {
        // The check succeeds whenever the global stock of resourceType is above zero.
        if(SceneReferenceController.SR.resourceController.allResources[(int)resourceType] <= 0)
        {
            return false;
        }

        int fuelToConsume = amountOfResourceToUse;
        // In god mode the fuel counts as consumed, but the stockpile is left untouched.
        if(!DeveloperMode.DM.godMode)
        {
            SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-fuelToConsume, (int)resourceType);
        }

        return true;
    }

    bool ConsumeFishResource()
    {
        // A missing habitat or a depleted population means there is no fuel.
        if(buildingModule.snappedHabitat == null)
        {
            return false;
        }
        else if(buildingModule.snappedHabitat.habitant.CurrentPopulationStatus == Habitat.Habitant.PopulationStatus.Depleted)
        {
            return false;
        }

        // Fish fuel also refreshes the output from the current efficiency score each time a burn
        // cycle starts.
        PowerOutput = CalculatePowerOutputFromScore(buildingModule.buildingEfficiencyScore);

        return true;
    }

    public (int iconsPerDay, int currentIconCount) GetFuelConsumptionInfo()
    {
        // Example: a 1200-second day, a 60-second burn time and 2 resources per burn give 40 per
        // day; 300 seconds left at 0.02 game hours per second gives 6 hours, reported as 7 after
        // the added 1 and truncation.
        float secondsInDay = SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;
        float hoursInSecond = 24f / secondsInDay;
        float burnTime = FuelBurnTime;
        float iconsPerDay = (secondsInDay / burnTime) * amountOfResourceToUse;
        float timeRemainingInformation = (remainingBurnTimeSeconds * hoursInSecond) + 1;
        return ((int)iconsPerDay, (int)timeRemainingInformation);
    }

    /// <summary>
    /// Cached so the coroutine reuses one wait object instead of creating a new one every second.
    /// </summary>
    WaitForSeconds checkProvidingPowerDelay = new WaitForSeconds(1f);
    IEnumerator CheckPowerGeneratorProvidingPower()
    {
        while (true)
        {
            // Errors are caught for each pass, so one failure does not stop the loop.
            try
            {
                // Sound and animation are only driven when both the audio source and the child
                // prefab's animation controller exist.
                if(powerGenAudioSource != null && buildingModule.childBuildingPrefab.animationController != null){ 
                    if (generatorState == BuildingProductionState.Active)
                    {
                        if (!powerGenAudioSource.isPlaying) powerGenAudioSource.Play();
                        buildingModule.childBuildingPrefab.animationController.speed = 5;
                    }
                    else
                    {
                        if (powerGenAudioSource.isPlaying) powerGenAudioSource.Stop();
                    }
                }
                
                // Marks the habitat as in use only while the generator is active.
                if(fishFuel && buildingModule.snappedHabitat != null && buildingModule.snappedHabitat.habitant != null)
                {
                    buildingModule.snappedHabitat.habitant.InUse = generatorState == BuildingProductionState.Active;
                }
            }
            catch (Exception)
            {

            }

            yield return checkProvidingPowerDelay;
        }
    }

    public int CalculatePowerOutputFromScore(float currentScore)
    {
        // Inactive generators produce 0 whatever the score.
        if(generatorState == BuildingProductionState.Inactive)
        {
            return 0;
        }

        float powerOutput;


        // Scores fall into 20-point bands, each with an inclusive upper bound. A score of 75 with
        // MaxPowerOutput 180 lands in the 80 percent band and gives 144; 0, negative scores and
        // anything above 100 give 0.
        if (currentScore <= 100 && currentScore > 80)
        {
            powerOutput = MaxPowerOutput;
        }
        else if (currentScore <= 80 && currentScore > 60)
        {
            powerOutput = MaxPowerOutput * (80f / 100f);
        }
        else if (currentScore <= 60 && currentScore > 40)
        {
            powerOutput = MaxPowerOutput * (60f / 100f);
        }
        else if (currentScore <= 40 && currentScore > 20)
        {
            powerOutput = MaxPowerOutput * (40f / 100f);
        }
        else if (currentScore <= 20 && currentScore > 0)
        {
            powerOutput = MaxPowerOutput * (20f / 100f);
        }
        else
        {
            powerOutput = 0;
        }

        // The float is truncated toward zero, so 143.9 becomes 143.
        return (int)powerOutput;
    }

    public void AddPowerLineModule(PowerLineModule powerLineModule)
    {
        // Duplicates are ignored, so each power line is saved and highlighted only once.
        if (powerLineModules.Contains(powerLineModule))
            return;

        powerLineModules.Add(powerLineModule);
    }
    public void RemovePowerLineModule(PowerLineModule powerLineModule)
    {
        if (!powerLineModules.Contains(powerLineModule))
            return;

        powerLineModules.Remove(powerLineModule);
    }

    public void SetFuelConsumptionMultiplier(float value)
    {
        fuelConsumptionMultiplier = value;
    }

    public void ToggleAllConnectedPowerLines()
    {
        // Asks every linked power line to highlight itself.
        for(int i = 0; i < powerLineModules.Count; i++)
        {
            powerLineModules[i].HighlightPowerlines();
        }
    }

    public object GetModProperties()
    {
        return moddableValues;
    }

    public void SyncModdableValues(object values)
    {
        // The cast throws if values is not a ModdableValues. MaxPowerOutput stores the mod value
        // as the raw base, before any multipliers.
        ModdableValues values1 = (ModdableValues)values;
        moddableValues = values1;
        this.MaxPowerOutput = values1.maxPowerOutput;
        this.requiresFuel = values1.requiresFuel;
        this.amountOfResourceToUse = values1.amountOfResourceToUse;
        this.resourceType = values1.resourceType;
    }

    public void SetModdableValuesVariable()
    {
        // Reads through the MaxPowerOutput getter, so when a scene reference is present the stored
        // value already includes the upgrade, research and scenario multipliers.
        moddableValues.maxPowerOutput = this.MaxPowerOutput;
        moddableValues.requiresFuel = this.requiresFuel;
        moddableValues.amountOfResourceToUse = this.amountOfResourceToUse;
        moddableValues.resourceType = this.resourceType;
    }

    #region Save & Load
    [Serializable]
    public struct SavableEntityData
    {
        public float powerOutput;
        public float powerPenaltyMult;
        public float remainingPowerOutput;
        public List<string> powerLineModulesUIDs;
        public bool requiresFuel;
        public float remainingBurnTimeSeconds;
        public float fuelRequiredPerTick;
        public BuildingProductionState generatorState;
    }

    public object SaveData()
    {
        List<string> allPowerlinesToSave = new List<string>();
        // Power lines are saved by the unique ID of their building and resolved back through the
        // prefab manager on load.
        for (int i = 0; i < powerLineModules.Count; i++)
        {
            allPowerlinesToSave.Add(powerLineModules[i].buildingModule.savableEntity.uniqueID);
        }

        SavableEntityData data = new SavableEntityData()
        {
            powerPenaltyMult = powerOutputPenaltyModifier,
            powerOutput = PowerOutput,
            remainingPowerOutput = remainingPowerOutput,
            powerLineModulesUIDs = allPowerlinesToSave,
            requiresFuel = requiresFuel,
            remainingBurnTimeSeconds = remainingBurnTimeSeconds,
            generatorState = generatorState
        };

        return data;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        // Goes through the setter, so the penalty held at this moment is applied and listeners
        // fire.
        this.PowerOutput = data.powerOutput;
        this.remainingPowerOutput = data.remainingPowerOutput;

        for (int i = 0; i < data.powerLineModulesUIDs.Count; i++)
        {
            this.powerLineModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.powerLineModulesUIDs[i]).powerLineModule);
        }

        this.powerOutputPenaltyModifier = data.powerPenaltyMult;

        this.requiresFuel = data.requiresFuel;
        // Biomass generators always burn fuel, whatever the save says.
        if (buildingModule.buildingType == BuildingTypesEnum.BiomassGenerator && !this.requiresFuel)
        {
            this.requiresFuel = true;
        }
        this.remainingBurnTimeSeconds = data.remainingBurnTimeSeconds;

        // The field is set directly, bypassing the setter, so registration with the power manager
        // is done by hand below; requiresFuel is restored first so the right list is picked.
        this.generatorState = data.generatorState;
        SceneReferenceController.SR.powerManager.allPowerGenerators.Add(this);
        if(generatorState == BuildingProductionState.Active)
        {
            if (!requiresFuel)
            {
                SceneReferenceController.SR.powerManager.allActiveRenewableGenerators.Add(this);
            }
            else
            {
                SceneReferenceController.SR.powerManager.allActiveCombustionGenerators.Add(this);
            }
        }
    }
    #endregion

    #region Building Funcitons
    public void OnPrePlacement()
    {

    }

    public void OnCancelPrePlacement()
    {

    }

    public void OnPlacementComplete()
    {

    }

    public void OnConstructionComplete()
    {

    }

    public void OnFunctional()
    {
        // Read by Update on every frame.
        isFullyFunctionalCached = true;
    }

    public void OnNonFunctional()
    {
        isFullyFunctionalCached = false;
    }

    public void OnSelect()
    {

    }

    public void OnDeselect()
    {

    }

    public void OnDestroyBuilding()
    {
        // Frees the habitat so another building can snap to it.
        if(buildingModule.snappedHabitat != null)
        {
            buildingModule.snappedHabitat.hasSnappedBuilding = false;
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

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {

    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {

    }

    public ValidityResponse OnValidityCheck()
    {
        // The generator never fails its validity check.
        return new ValidityResponse(true, "");
    }
    #endregion
}
