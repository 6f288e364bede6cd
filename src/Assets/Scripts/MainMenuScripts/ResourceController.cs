/*
 * Keeps a float stock for every resource type in allResources, indexed by (int)ResourceType, with
 * a matching cap at the same index in allResourcesMaxStorage. Additions go from AddResource or
 * AddResources to AddResourceToGlobalStockPile, which marks the type discovered. That call hands
 * off to AddResourceByIndex, which clamps to the cap, shows a floating number, refreshes menus and
 * handlers and returns what did not fit. Update polls food and coal each frame once gameReady is
 * set by Initialise or LoadData. Emergency mode is a set of reason flags whose entry and exit run
 * through timed coroutines with a cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Quantum.EventExtensions;
using UnityEngine;
using static GamePricesController;
using Random = UnityEngine.Random;

/// <summary>
/// Needs Initialise, or LoadData followed by Initialise(true), before Update or any add, since
/// every index lookup assumes both collections already hold one entry per ResourceType.
/// </summary>
public class ResourceController : MonoBehaviour, IInitialise, ISaveable
{
    [Header("General References")]
    public PersistantController mainController;

    [Header("Resources")]
    public ObservableCollection<float> allResources;

    [Header("Resource Categories")]
    public List<ResourceType> primaryResources;
    public List<ResourceType> secondaryResources;
    public List<ResourceType> tertiaryResources;
    public List<ResourceType> foodResources;

    public BuildingManager buildingManager;

    bool devModeOn;

    [Header("Daily Consumption Amounts")]
    public float foodPerCrewDailyConsumption;

    [Header("With&WithoutTutorialResourceLists")]
    public List<ResourceCapacity> nonTutorialResources;

    /// <summary>
    /// Stays true while CoalCheck waits, so the empty-coal alert is not raised again every frame.
    /// </summary>
    bool coalAlertTriggered;
    /// <summary>
    /// Gates Update. The new-game branch of Initialise sets it, and a loaded game takes it from the
    /// save.
    /// </summary>
    bool gameReady;

    [Header("Objective Variables & Events")]
    public bool startingResourcesCalculated;

    /// <summary>
    /// Backing store for TotalFood, recomputed every frame by CheckResourceCounts.
    /// </summary>
    float totalFood;
    public Color[] categoryColours;
    public Color[] categoryColoursDark;

    /// <summary>
    /// Raised by the TotalFood setter below 20. The low-quality food amount is boxed as the sender
    /// and the new total is the argument.
    /// </summary>
    public event System.EventHandler<float> OnFoodCriticalThreshold;

    public float TotalFood
    {
        get { return totalFood; }
        set 
        { 
            totalFood = value;

            // CheckResourceCounts assigns this every frame, so the event fires on every frame the
            // total stays under 20. With 15 food, for example, it fires once per Update.
            if (value < 20)
            {
                OnFoodCriticalThreshold?.Invoke(allResources[(int)(ResourceType.LowQualityFood)], value);
            }
        }
    }

    #region Events

    /// <summary>
    /// These are plain delegate fields, not events. UpdateResourcesMenu calls each one with its
    /// resource's current amount truncated to int.
    /// </summary>
    public System.EventHandler<int> highQualityFoodEventHandler;
    public System.EventHandler<int> lowQualityFoodEventHandler;
    public System.EventHandler<int> TotalFoodEventHandler;
    public System.EventHandler<int> SteelEventHandler;
    public System.EventHandler<int> ConcreteEventHandler;
    public System.EventHandler<int> QuartsGlassEventHandler;
    public System.EventHandler<int> IronEventHandler;
    public System.EventHandler<int> AluminiumEventHandler;
    public System.EventHandler<int> CopperEventHandler;
    public System.EventHandler<int> LeadEventHandler;
    public System.EventHandler<int> CoalEventHandler;
    public System.EventHandler<int> OilEventHandler;
    public System.EventHandler<int> UraniumEventHandler;
    public System.EventHandler<int> AmmoEventHandler;

    #region Emergency Mode
    /// <summary>
    /// Invoked with true when the entry buffer finishes and with false when the exit buffer
    /// finishes.
    /// </summary>
    public System.EventHandler<bool> EmergencyModeActivateEventHandler;

    /// <summary>
    /// Each reason is its own bit, so several causes can be held at once. With
    /// FuelLow|CrewSuffocating (value 3), removing FuelLow leaves 2, so the mode stays on.
    /// </summary>
    [System.Flags]
    public enum EmergencyModeFlags
    {
        None = 0,
        FuelLow = 1 << 0,
        CrewSuffocating = 1 << 1,
    }

    EmergencyModeFlags emergencyModeFlags = EmergencyModeFlags.None;
    /// <summary>
    /// While true, AddEmergencyModeFlag records nothing. DisableEmergencyFlags sets it and
    /// EnableEmergencyFlags clears it.
    /// </summary>
    private bool _emergencyModeDisabled = false;

    [Header("Emergency Mode")]

    bool isEmergencyMode = false;

    [Header("Stockpiles")]
    public int startingStockpileLimit;

    /// <summary>
    /// The bit is stored even when the setter ignores the turn-on request because the mode is
    /// already on or in cooldown.
    /// </summary>
    public void AddEmergencyModeFlag(EmergencyModeFlags reason)
    {
        // Is there a reason not to trigger emergency mode?
        if (_emergencyModeDisabled)
        {
            return;
        }

        emergencyModeFlags |= reason;
        IsEmergencyMode = true;
    }

    public void RemoveEmergencyModeFlag(EmergencyModeFlags reason)
    {
        // The mode is asked to turn off only when no reason bit remains.
        emergencyModeFlags &= ~reason;
        IsEmergencyMode = emergencyModeFlags != EmergencyModeFlags.None;
    }

    /// <summary>
    /// Clears every reason and blocks new ones until EnableEmergencyFlags. If the mode is on, the
    /// setter starts the exit sequence.
    /// </summary>
    public void DisableEmergencyFlags()
    {
        emergencyModeFlags = EmergencyModeFlags.None;
        _emergencyModeDisabled = true;
        IsEmergencyMode = emergencyModeFlags != EmergencyModeFlags.None;
    }

    /// <summary>
    /// Only lifts the block. Reasons cleared by DisableEmergencyFlags stay cleared until they are
    /// added again.
    /// </summary>
    public void EnableEmergencyFlags()
    {
        _emergencyModeDisabled = false;
    }

    /// <summary>
    /// Only on/off transitions do anything, and assigning the current value is ignored. A turn-on
    /// during cooldown is dropped entirely, so the mode stays off until a later
    /// AddEmergencyModeFlag call after the cooldown.
    /// </summary>
    public bool IsEmergencyMode 
    { 
        get { return isEmergencyMode; } 
        private set
        {
            if (!isEmergencyMode && value == true) // not already in emergency mode, and we want to turn it on
            {
                if (!emergencyModeOnCooldown) // are we off cooldown?
                {
                    // Started by name, so Unity finds the method by its string. Renaming
                    // EnterEmergencyModeBuffer without changing this string stops the entry
                    // sequence from running.
                    StartCoroutine("EnterEmergencyModeBuffer");
                    isEmergencyMode = true;
                }
            }
            else if (isEmergencyMode && value == false) // already in emergency mode, and we want to turn it off
            {
                StartCoroutine("ExitEmergencyModeBuffer");
                isEmergencyMode = false;
            }
        }
    } 

    /// <summary>
    /// Seconds between a request and its audio, popup and lights, used for both entry and exit. The
    /// second field is the seconds after exit during which entry is refused.
    /// </summary>
    public float emergencyModeBufferTime = 5.0f;
    public float emergencyModeCoolDownTime = 15.0f;

    bool emergencyModeOnCooldown;

    /// <summary>
    /// After the buffer delay this plays the alarm and shows the popup with the flags current at
    /// that moment, not those at request time. It then notifies listeners and switches the area
    /// lights.
    /// </summary>
    IEnumerator EnterEmergencyModeBuffer()
    {
        yield return new WaitForSeconds(emergencyModeBufferTime);

        // At this point, we've triggered emergency mode

        SceneReferenceController.SR.gameAudioController.emergencyModeAudio.Play();
        
        SceneReferenceController.SR.menuController.menuControllerResources.DisplayEmergencyModePopup(emergencyModeFlags);

        EmergencyModeActivateEventHandler?.Invoke(this, true);

        isEmergencyMode = true;

        SceneReferenceController.SR.areaLightManager.EmergencyModeEnter();
    }

    /// <summary>
    /// After the same delay this stops the alarm, notifies listeners, begins the cooldown and
    /// restores the lights.
    /// </summary>
    IEnumerator ExitEmergencyModeBuffer()
    {
        yield return new WaitForSeconds(emergencyModeBufferTime);

        SceneReferenceController.SR.gameAudioController.emergencyModeAudio.Stop();

        EmergencyModeActivateEventHandler?.Invoke(this, false);

        StartCoroutine("EmergencyModeCoolDown");
        isEmergencyMode = false;

        SceneReferenceController.SR.areaLightManager.EmergencyModeExit();
    }

    /// <summary>
    /// Blocks re-entry for emergencyModeCoolDownTime seconds from when the exit buffer ends. With
    /// the defaults, entry is refused for 5 + 15 = 20 seconds after an exit request.
    /// </summary>
    IEnumerator EmergencyModeCoolDown()
    {
        emergencyModeOnCooldown = true;

        yield return new WaitForSeconds(emergencyModeCoolDownTime);

        emergencyModeOnCooldown = false;
    }
    #endregion
    #endregion

    /// <summary>
    /// A new game builds zeroed stock and caps of enum length. A loaded game leaves allResources as
    /// LoadData set it and only rebuilds the caps.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        int resourceCount;

        if (!isLoaded)
        {
            resourceCount = System.Enum.GetNames(typeof(ResourceType)).Length;
            allResources = new ObservableCollection<float>(new float[resourceCount]);
            // The caps must be allocated first, because AddAllResourcesMaxStorage loops over their
            // Count and does nothing on an empty list. With startingStockpileLimit 500, each cap
            // becomes 0 + 500.
            allResourcesMaxStorage = new ObservableCollection<float>(new float[resourceCount]);
            InitGlobalStockPileMaxStorage();
            InitGlobalStockPile();

            gameReady = true;
        }
        else
        {
            resourceCount = System.Enum.GetNames(typeof(ResourceType)).Length;
            // Each cap starts at the base limit. SetStockpileMaxStorage then adds every completed
            // stockpile building's increase on top.
            allResourcesMaxStorage = new ObservableCollection<float>(Enumerable.Repeat((float)startingStockpileLimit, resourceCount));
            SetStockpileMaxStorage();
        }

       
    }

    void Update()
    {
        if (gameReady)
        {
            CheckResourceCounts();
        }
    }

    /// <summary>
    /// Either tutorial setting adds nonTutorialResources through AddResources, so each entry is
    /// capped and marks its type discovered.
    /// </summary>
    public void AddStartingResources()
    {
        if (Game.current.scenarioSettings.isIntroductionObjectivesActive)
        {
            AddResources(nonTutorialResources);
        } else
        {
            AddResources(nonTutorialResources);
        }
    }

    /// <summary>
    /// Each entry goes through the discovery-aware path. Any overflow returned for an entry is
    /// discarded.
    /// </summary>
    public void AddResources(List<ResourceCapacity> startingResources)
    {
        for (int i = 0; i < startingResources.Count; i++)
        {
            AddResourceToGlobalStockPile(startingResources[i].amount, (int)startingResources[i].resourceType);
        }
    }

    /// <summary>
    /// Takes the index before the amount, the reverse of AddResourceToGlobalStockPile.
    /// </summary>
    public void AddResource(int resourceIndex, int amount)
    {
        AddResourceToGlobalStockPile(amount, resourceIndex);
    }

    /// <summary>
    /// Refreshes the resource and building-cost panels, then pushes each tracked amount to its
    /// handler.
    /// </summary>
    public void UpdateResourcesMenu()
    {
        //update resource UI panel.
        SceneReferenceController.SR.menuController.menuControllerResources.UpdateResources();
        SceneReferenceController.SR.menuController.menuControllerBuilding.UpdateBuildingCost();
        //special event for food display, so its visibility can be toggled if food is empty or not.
        try
        {
            // An exception from any handler, or an index past the end of allResources, is caught.
            // Handlers after the failing one are skipped, but the building-lock refresh below
            // still runs.
            if (allResources != null)
            {
                // Amounts are truncated, so 12.7 is reported as 12.
                highQualityFoodEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.HighQualityFood]);
                lowQualityFoodEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.LowQualityFood]);
                SteelEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Steel]);
                ConcreteEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Concrete]);
                QuartsGlassEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.QuartzGlass]);
                IronEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Iron]);
                AluminiumEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Aluminium]);
                CopperEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Copper]);
                LeadEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Lead]);
                CoalEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Coal]);
                OilEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Oil]);
                UraniumEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Uranium]);
                AmmoEventHandler?.Invoke(this, (int)allResources[(int)ResourceType.Ammo]);
            }
        }
        catch (System.Exception)
        {
            //do nothing.
        }
        // Update certain UI options (such as Lock/Unlock when resources change)
        if (SceneReferenceController.SR.menuController.menuControllerBuilding.buildingSelectionMenuOpen)
        {
            // Lock states are only re-evaluated while the building selection menu is open.
            SceneReferenceController.SR.menuController.menuControllerBuilding.CompareToActivateLock();
        }
    }

    /// <summary>
    /// Adds the base limit to each cap. Called only on freshly zeroed caps, so each ends equal to
    /// startingStockpileLimit.
    /// </summary>
    public void InitGlobalStockPileMaxStorage()
    {
        AddAllResourcesMaxStorage(startingStockpileLimit);
    }

    public void InitGlobalStockPile()
    {
        for (int i = 0; i < allResources.Count; i++)
        {
            allResources[i] = 0;
        }
    }

    /// <summary>
    /// Only completed buildings with a stockpile module count. Each one adds its increase to the
    /// caps, so calling this twice adds again. For example, base 500 plus two completed food
    /// stockpiles of 250 each gives food caps of 1000.
    /// </summary>
    public void SetStockpileMaxStorage()
    {
        List<BuildingModule> buildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.stockpileModule != null).Where(x => x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();
        for (int i = 0; i < buildingModules.Count; i++)
        {
            SetResourceTypeMaxStorage(buildingModules[i].stockpileModule.stockpileType, buildingModules[i].stockpileModule.maxStockpileIncreaseAmount);
        }
    }

    /// <summary>
    /// Applies amount to one resource and returns the part that would exceed the cap. Positive
    /// amounts are clamped, while zero and negative amounts are applied unchecked.
    /// </summary>
    public float AddResourceByIndex(float amount, int resourceIndex)
    {
        //protect against negative resource amounts.
        bool resourceFullValueApplied = false;
        // Resets a negative stock to zero before applying the new amount.
        if (allResources[resourceIndex] < 0)
        {
            allResources[resourceIndex] = 0;
        }

        HUDStatUIItem itemToSet = null;
        float overCapacity = 0;

        // Protection mechanism to make sure we dont overflow stockpiles, also the visual indicator of stockpile limit reached.
        if (amount > 0)
        {
            // Example with cap 100 and stock 90: adding 5 gives 95 and returns 0. Adding 30 hits
            // the partial branch: 10 fits, the floating number shows 10, stock becomes 100 and 20
            // is returned.
            if (allResources[resourceIndex] + amount <= allResourcesMaxStorage[resourceIndex])
            {
                allResources[resourceIndex] += amount;
                resourceFullValueApplied = true;
            } else if (allResources[resourceIndex] >= allResourcesMaxStorage[resourceIndex])
            {
                overCapacity = amount;
                resourceFullValueApplied = false;
            } else if (allResources[resourceIndex] < allResourcesMaxStorage[resourceIndex])
            {
                // Fills to the cap exactly. amount is reduced so the pop-up shows only what was
                // stored.
                float remainingCapacity = allResourcesMaxStorage[resourceIndex] - allResources[resourceIndex];
                overCapacity = amount - remainingCapacity;
                amount = remainingCapacity;
                allResources[resourceIndex] = allResourcesMaxStorage[resourceIndex];
                resourceFullValueApplied = true;
            }
            
        }
        else
        {
            // A negative amount can take the stock below zero. An amount of 0 is how
            // AddResourceMaxStorage refreshes the HUD without changing stock.
            allResources[resourceIndex] += amount;
            resourceFullValueApplied = true;
        }



        // Types with no case here get no pop-up, and itemToSet stays null for them.
        if (resourceFullValueApplied)
        {
            // spawn pop-up effect
            switch (resourceIndex)
            {
                case ((int)ResourceType.LowQualityFood):
                    // Both food types share one HUD item, so its limit flag is decided again
                    // afterwards by CheckIfFoodIsFull.
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.foodStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.foodStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.HighQualityFood):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.foodStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.foodStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Coal):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.coalStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.coalStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Concrete):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.concreteStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.concreteStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Steel):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.steelStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.steelStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.QuartzGlass):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.quartzGlassStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.quartzGlassStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Iron):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.ironStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.ironStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Aluminium):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.aluminiumStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.aluminiumStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Copper):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.copperStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.copperStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Lead):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.leadStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.leadStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Uranium):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.uraniumStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.uraniumStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Oil):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.oilStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.oilStatUIItem.RequestFloatingNumber(amount);
                    break;
                case ((int)ResourceType.Ammo):
                    itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.ammoStatUIItem;
                    SceneReferenceController.SR.menuController.menuControllerHUD.ammoStatUIItem.RequestFloatingNumber(amount);
                    break;
            }
        }

        // From here on, all currentState values remain, including the 0 value or the `max allocated value.
        UpdateResourcesMenu();

        // Sets the stockpile-limit animation flag on the item at or above the cap, and clears it
        // otherwise.
        if (itemToSet != null)
        {
            if (allResources[resourceIndex] >= allResourcesMaxStorage[resourceIndex])
            {
                itemToSet.stockpileLimitAnimator.SetBoolParam(isStockpileLimitReachedHash, true);
            } else
            {
                itemToSet.stockpileLimitAnimator.SetBoolParam(isStockpileLimitReachedHash, false);
            }
        }

        // A hack, to make sure low quality and high quality food is indicated correctly when it should be.
        CheckIfFoodIsFull();

        // Overflow that was not stored. It is 0 for any zero or negative amount.
        return overCapacity;
    }

    /// <summary>
    /// The shared food item shows full only when both food types exactly equal their caps. For
    /// example, LQ 200/200 with HQ 150/200 clears the flag.
    /// </summary>
    public void CheckIfFoodIsFull()
    {
        HUDStatUIItem itemToSet = SceneReferenceController.SR.menuController.menuControllerHUD.foodStatUIItem;

        if (allResources[(int)ResourceType.LowQualityFood] == allResourcesMaxStorage[(int)ResourceType.LowQualityFood] && 
            allResources[(int)ResourceType.HighQualityFood] == allResourcesMaxStorage[(int)ResourceType.HighQualityFood])
        {
            itemToSet.stockpileLimitAnimator.SetBoolParam(isStockpileLimitReachedHash, true);
        } else
        {
            itemToSet.stockpileLimitAnimator.SetBoolParam(isStockpileLimitReachedHash, false);
        }
    }

    /// <summary>
    /// Adds amount to every enum index except BuildingMaterial and FuelResources. Indexes run from
    /// 0 to count-1, which matches the enum only while its values run contiguously from zero.
    /// </summary>
    public void AddAllResources(int amount)
    {
        int maxResources = System.Enum.GetValues(typeof(ResourceType)).Length;
        for (int ind = 0; ind < maxResources; ind++)
        {
            switch (ind)
            {
                case (int)ResourceType.BuildingMaterial:
                    continue;
                case (int)ResourceType.FuelResources:
                    continue;
            }
            AddResource(ind, amount);
        }
    }

    /// <summary>
    /// Returns the floored overflow from the add.
    /// </summary>
    public int ConsoleAddResourceToStockpile(int amount, int resourceIndex)
    {
        return AddResourceToGlobalStockPile(amount, resourceIndex);
    }

    /// <summary>
    /// Returns null when no completed stockpile exists. The first entry seeds the minimum, and ties
    /// keep the earlier building. This reads the buildingManager field, whereas
    /// SetStockpileMaxStorage reads the scene reference.
    /// </summary>
    public BuildingModule GetNearestStockpile(Vector3 origin)
    {
        List<BuildingModule> buildingModules = buildingManager.buildingModules.Where(x => x.stockpileModule != null).Where(x => x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();
        if (buildingModules.Count == 0)
        {
            return null;
        }
        BuildingModule closestStockpile = buildingModules[0];
        float closestStockpileDistance = Vector3.Distance(origin, buildingModules[0].transform.position);
        for (int i = 0; i < buildingModules.Count; i++)
        {
            float distance = Vector3.Distance(origin, buildingModules[i].transform.position);
            if (distance < closestStockpileDistance)
            {
                closestStockpile = buildingModules[i];
                closestStockpileDistance = distance;
            }
        }
        return closestStockpile;
    }

    /// <summary>
    /// An empty list returns true. Entries of the same type are checked one at a time and never
    /// summed, so two Steel entries of 30 pass with 40 steel in stock.
    /// </summary>
    public bool HasRequiredResources(List<ResourceCapacity> resourcesRequired)
    {
        for (int i = 0; i < resourcesRequired.Count; i++)
        {
            if (allResources[(int)resourcesRequired[i].resourceType] < resourcesRequired[i].amount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the unmet entries with their required amounts, not the shortfall.
    /// </summary>
    public List<ResourceCapacity> GetMissingResources(List<ResourceCapacity> resourcesRequired)
    {
        List<ResourceCapacity> missingResources = new List<ResourceCapacity>();
        for (int i = 0; i < resourcesRequired.Count; i++)
        {
            if (allResources[(int)resourcesRequired[i].resourceType] < resourcesRequired[i].amount)
            {
                missingResources.Add(resourcesRequired[i]);
            }
        }
        return missingResources;
    }

    /// <summary>
    /// Estimates the food eaten per day by all crew, rounded to an int. Each crew member's
    /// vitalValues must hold the hunger entry.
    /// </summary>
    public int CalculateDailyFoodConsumption()
    {
        float foodToDeplete = 0;
        VitalInstance vitalInstance;

        // Hunger ticks per quarter day. A 600-second day with hungryThreshold 30 gives 150 / 30 =
        // 5.
        float tickTime = ((float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / 4) / SceneReferenceController.SR.crewManager.hungryThreshold; // how many ticks a day
        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            SceneReferenceController.SR.crewManager.allCrew[i].vitalValues.TryGetValue((int)VitalReference.HungerVitalId, out vitalInstance);
            float decreaseMultiplier = vitalInstance.decreaseMultiplier;
            // The scenario consumption rate and drop percentage apply only when hunger is below
            // the slowdown threshold.
            if (vitalInstance.currentValue < SceneReferenceController.SR.crewManager.hungerSlowdownThreshold)
                decreaseMultiplier = (decreaseMultiplier * Game.current.scenarioSettings.foodConsumptionRate) * SceneReferenceController.SR.crewManager.hungerDropPercentage;
            float vitalDecrementationValue = decreaseMultiplier * SceneReferenceController.SR.crewManager.hungerDepleteBaseAmount;

            // Example: max 100, current 60 and foodEatenHungerBaseAmount 20 give 2. With tickTime
            // 5 and a decrement of 2, this crew member adds 5 * 2 * 2 = 20.
            int tempFood = Mathf.RoundToInt((vitalInstance.maxValue - vitalInstance.currentValue) / SceneReferenceController.SR.crewManager.foodEatenHungerBaseAmount); //If the result is 0, we want to return 1, so that the cew member will still plan to eat at some point.
            foodToDeplete += tickTime * vitalDecrementationValue * (tempFood > 0 ? tempFood : 1);
        }
        return Mathf.RoundToInt(foodToDeplete);
    }

    /// <summary>
    /// Runs every frame while gameReady. Assigning through TotalFood is what raises the
    /// critical-food event.
    /// </summary>
    public void CheckResourceCounts()
    {
        totalFood = TotalFoodCount();
        TotalFood = totalFood;
        TotalFoodEventHandler?.Invoke(this, (int)TotalFood);

        // Coal warning!
        if (allResources[(int)ResourceType.Coal] <= 0 && !coalAlertTriggered)
        {
            // The alert is shown once, then suppressed for 150 seconds. If coal is still empty
            // after that, it is raised again.
            StartCoroutine(CoalCheck(150));
        }
    }

    /// <summary>
    /// Shows the alert, then holds coalAlertTriggered for t seconds.
    /// </summary>
    IEnumerator CoalCheck(int t)
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize("_CoalReservesEmptyText"), OutcomePanels.Negative);
        coalAlertTriggered = true;
        yield return new WaitForSeconds(t);
        coalAlertTriggered = false;
    }

    /// <summary>
    /// The Count checks let this run on a list shorter than the enum. Each food type is truncated
    /// separately, so 10.9 + 5.9 gives 15.
    /// </summary>
    public int TotalFoodCount()
    {
        int lowQuality = 0;
        if (allResources.Count > (int)ResourceType.LowQualityFood)
        {
            lowQuality = (int)allResources[(int)ResourceType.LowQualityFood];
        }

        int highQuality = 0;
        if (allResources.Count > (int)ResourceType.HighQualityFood)
        {
            highQuality = (int)allResources[(int)ResourceType.HighQualityFood];
        }

        return lowQuality + highQuality;
    }

    /// <summary>
    /// Takes low-quality food first, then high-quality. If the total is short, both are set to zero
    /// and the shortfall is not reported. For example, LQ 30, HQ 50 and amount 40 end as LQ 0 and
    /// HQ 40.
    /// </summary>
    public void DeductFood(int amount)
    {
        // TotalFood is the value last computed in Update, so it does not include changes made
        // since then.
        if (TotalFood < amount)
        {
            SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.HighQualityFood] = 0;
            SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood] = 0;
        }
        else
        {
            if (SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood] >= amount)
            {
                SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood] -= amount;
            }
            else
            {
                // Low-quality stock is truncated here. With LQ 10.5 and amount 40, HQ loses 30 and
                // the 0.5 is dropped.
                amount -= (int)SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood];
                SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood] = 0;
                SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.HighQualityFood] -= amount;
            }
        }
        CheckIfFoodIsFull();

        // Only the two food handlers are called. The full UpdateResourcesMenu refresh is not run.
        SceneReferenceController.SR.resourceController.highQualityFoodEventHandler?.Invoke(this, (int)SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.HighQualityFood]);
        SceneReferenceController.SR.resourceController.lowQualityFoodEventHandler?.Invoke(this, (int)SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.LowQualityFood]);
    }

    /// <summary>
    /// Returns 0 for an amount of 0 without marking the type discovered. Any other amount, negative
    /// included, marks it discovered before adding.
    /// </summary>
    public int AddResourceToGlobalStockPile(int amount, int resourceIndex)
    {
        //prevent mining nothing.
        if (amount == 0)
        {
            return 0;
        }
        //we now have at least one of this resource, or its max storage is at least 0, count the resource as discovered, if it is not already.
        if (!resourceDiscovered.ContainsKey((ResourceType)resourceIndex))
            resourceDiscovered.Add((ResourceType)resourceIndex, false);
        if (!resourceDiscovered[(ResourceType)resourceIndex])
        {
            SetResourceDiscovered(resourceIndex);
        }
        // Returns the overflow floored to an int, for example 20.7 becomes 20.
        return Mathf.FloorToInt(SceneReferenceController.SR.resourceController.AddResourceByIndex(amount, resourceIndex));
    }

    /// <summary>
    /// Also called for each discovered type on load so the menu shows it again.
    /// </summary>
    public void SetResourceDiscovered(int resourceIndex)
    {
        resourceDiscovered[(ResourceType)resourceIndex] = true;
        SceneReferenceController.SR.menuController.menuControllerResources.DiscoverResource(resourceIndex);
    }

    /// <summary>
    /// Maps a stockpile category to the types whose caps it raises. AllResources covers the seven
    /// building materials, both foods, coal and oil. Each cap goes through AddResourceMaxStorage,
    /// so the HUD refreshes once per type. Other categories change nothing.
    /// </summary>
    public void AddResourceTypeMaxStorage(StockpileTypeEnum stockpileType, int amount)
    {
        switch (stockpileType)
        {
            case StockpileTypeEnum.BuildingMaterial:
                AddResourceMaxStorage((int)ResourceType.Steel, amount);
                AddResourceMaxStorage((int)ResourceType.Concrete, amount);
                AddResourceMaxStorage((int)ResourceType.Iron, amount);
                AddResourceMaxStorage((int)ResourceType.QuartzGlass, amount);
                AddResourceMaxStorage((int)ResourceType.Lead, amount);
                AddResourceMaxStorage((int)ResourceType.Aluminium, amount);
                AddResourceMaxStorage((int)ResourceType.Copper, amount);
                break;
            case StockpileTypeEnum.Food:
                AddResourceMaxStorage((int)ResourceType.HighQualityFood, amount);
                AddResourceMaxStorage((int)ResourceType.LowQualityFood, amount);
                break;
            case StockpileTypeEnum.Fuel:
                AddResourceMaxStorage((int)ResourceType.Coal, amount);
                AddResourceMaxStorage((int)ResourceType.Oil, amount);
                break;
            case StockpileTypeEnum.AllResources:
                AddResourceMaxStorage((int)ResourceType.Steel, amount);
                AddResourceMaxStorage((int)ResourceType.Concrete, amount);
                AddResourceMaxStorage((int)ResourceType.Iron, amount);
                AddResourceMaxStorage((int)ResourceType.QuartzGlass, amount);
                AddResourceMaxStorage((int)ResourceType.Lead, amount);
                AddResourceMaxStorage((int)ResourceType.Aluminium, amount);
                AddResourceMaxStorage((int)ResourceType.Copper, amount);
                AddResourceMaxStorage((int)ResourceType.HighQualityFood, amount);
                AddResourceMaxStorage((int)ResourceType.LowQualityFood, amount);
                AddResourceMaxStorage((int)ResourceType.Coal, amount);
                AddResourceMaxStorage((int)ResourceType.Oil, amount);
                break;
        }
    }

    //max storage controls
    public ObservableCollection<float> allResourcesMaxStorage = new ObservableCollection<float>();

    /// <summary>
    /// Adds to every existing cap, and does nothing while the cap list is empty.
    /// </summary>
    public void AddAllResourcesMaxStorage(int amount)
    {
        for (int i = 0; i < allResourcesMaxStorage.Count; i++)
        {
            AddResourceMaxStorage(i, amount);
        }
    }

    /// <summary>
    /// Adds amount to the current cap rather than replacing it, and refreshes no UI. It is skipped
    /// while caps are not yet built.
    /// </summary>
    public void SetResourceMaxStorgage(int index, int amount)
    {
        if (allResourcesMaxStorage.Count > 0)
        {
            allResourcesMaxStorage[index] += amount;
        }
    }

    /// <summary>
    /// Same mapping as AddResourceTypeMaxStorage, but uses the non-refreshing adder, and its
    /// AllResources case also includes Ammo. SetStockpileMaxStorage uses it when rebuilding caps on
    /// load.
    /// </summary>
    public void SetResourceTypeMaxStorage(StockpileTypeEnum stockpileType, int amount)
    {
        switch (stockpileType)
        {
            case StockpileTypeEnum.BuildingMaterial:
                SetResourceMaxStorgage((int)ResourceType.Steel, amount);
                SetResourceMaxStorgage((int)ResourceType.Concrete, amount);
                SetResourceMaxStorgage((int)ResourceType.Iron, amount);
                SetResourceMaxStorgage((int)ResourceType.QuartzGlass, amount);
                SetResourceMaxStorgage((int)ResourceType.Lead, amount);
                SetResourceMaxStorgage((int)ResourceType.Aluminium, amount);
                SetResourceMaxStorgage((int)ResourceType.Copper, amount);
                break;
            case StockpileTypeEnum.Food:
                SetResourceMaxStorgage((int)ResourceType.HighQualityFood, amount);
                SetResourceMaxStorgage((int)ResourceType.LowQualityFood, amount);
                break;
            case StockpileTypeEnum.Fuel:
                SetResourceMaxStorgage((int)ResourceType.Coal, amount);
                SetResourceMaxStorgage((int)ResourceType.Oil, amount);
                break;
            case StockpileTypeEnum.AllResources:
                SetResourceMaxStorgage((int)ResourceType.Steel, amount);
                SetResourceMaxStorgage((int)ResourceType.Concrete, amount);
                SetResourceMaxStorgage((int)ResourceType.Iron, amount);
                SetResourceMaxStorgage((int)ResourceType.QuartzGlass, amount);
                SetResourceMaxStorgage((int)ResourceType.Lead, amount);
                SetResourceMaxStorgage((int)ResourceType.Aluminium, amount);
                SetResourceMaxStorgage((int)ResourceType.Copper, amount);
                SetResourceMaxStorgage((int)ResourceType.HighQualityFood, amount);
                SetResourceMaxStorgage((int)ResourceType.LowQualityFood, amount);
                SetResourceMaxStorgage((int)ResourceType.Coal, amount);
                SetResourceMaxStorgage((int)ResourceType.Oil, amount);
                SetResourceMaxStorgage((int)ResourceType.Ammo, amount);
                break;
        }
    }

    /// <summary>
    /// Raises the cap, then adds 0 so the HUD and limit indicator update. For example, a full
    /// 100/100 raised by 50 becomes 100/150 and the full indicator clears.
    /// </summary>
    public void AddResourceMaxStorage(int index, int amount)
    {
        if (allResourcesMaxStorage.Count > 0)
        {
            allResourcesMaxStorage[index] += amount;
            AddResourceByIndex(0, index);
        }
    }

    /// <summary>
    /// Returns false until caps exist. Otherwise true when stock is at or over the cap.
    /// </summary>
    public bool isResourceStockpileLimitReached(int index)
    {
        if (allResourcesMaxStorage.Count > 0)
        {
            if (allResources[index] >= allResourcesMaxStorage[index])
            {
                return true;
            } else
            {
                return false;
            }
        }
        return false;
    }

    [SerializeField]
    float gatheringSpeedMultiplier = 0.15f;
    /// <summary>
    /// Animator parameter hash, computed once and shared by every limit-indicator update.
    /// </summary>
    private int isStockpileLimitReachedHash = Animator.StringToHash("isStockpileLimitReached");

    /// <summary>
    /// Estimates the amount of resourceType gathered per day. If that resource is at its cap this
    /// returns 0 early, and the UI model keeps its previous rate.
    /// </summary>
    public float CalculateGatheringRate(ResourceType resourceType)
    {
        float gatheringRate = 0;

        if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)resourceType)) return 0;

        List <ControllableUnit> units = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList();
        units = units.Where(x => x.miningSubmarineModule.targetResourceToMine != null && x.miningSubmarineModule.targetResourceToMine.resourceType == resourceType).ToList();
        for (int i = 0; i < units.Count; i++)
        {
            float temp = 0;
            // Example: path 100 * 0.15 * 2 = 30 seconds, plus a 10-second mine time, is 40 seconds
            // per trip. A 600-second day gives 15 trips, and at 5 per trip that is 75 per day.
            temp = units[i].pathLength * gatheringSpeedMultiplier * 2; // the '2' is due to the unit needing to return home.
            temp += units[i].miningSubmarineModule.targetResourceToMine.resourceMineTime;
            temp = (float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / temp;
            gatheringRate += (temp * units[i].miningSubmarineModule.targetResourceToMine.resourcePerTick);
        }

        // Each producing module adds (day length / estimated cycle time) * productionRate.
        List<BuildingModule> productionModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.productionModule != null).Where(x => x.productionModule.currentState == ProductionModuleState.Producing && x.productionModule.resource == resourceType).ToList();
        for (int i = 0; i < productionModules.Count; i++)
        {
            float temp = 0;
            temp = (float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / productionModules[i].productionModule.estimatedTime.estimatedTime;
            gatheringRate += (temp * productionModules[i].productionModule.productionRate);
        }

        // Stores the result on the first UI model for this type, if one exists.
        var matchingResourceModel = SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels
            .FirstOrDefault(x => x.ResourceType == resourceType);
        if (matchingResourceModel != null)
        {
            matchingResourceModel.GatherRate = gatheringRate;
        }
        return gatheringRate;
    }

    /// <summary>
    /// Lists every index, unused types included, sorted by truncated amount. OrderBy is stable, so
    /// ties stay in enum order.
    /// </summary>
    public List<ResourceCapacity> GetLowestResourcesList()
    {
        List<ResourceCapacity> resources = new List<ResourceCapacity>();
        for (int i = 0; i < allResources.Count; i++)
        {
            resources.Add(new ResourceCapacity
            {
                resourceType = (ResourceType)i,
                amount = (int)allResources[i],
                maxAmount = (int)allResourcesMaxStorage[i]
            });
        }
        return resources.OrderBy(x => x.amount).ToList();
    }

    #region Save & Load
    /// <summary>
    /// Snapshot passed through ISaveable. LoadData reads back the fields that SaveData fills.
    /// </summary>
    [System.Serializable]
    public struct SavableEntityData
    {
        public List<float> allResources;
        public List<float> allResourcesMaxStorage;
        public List<ProductionResource> outputResourceList;
        public bool devModeOn;
        public float foodPerCrewDailyConsumption;
        public List<ResourceCapacity> nonTutorialResources;
        public bool coalAlertTriggered;
        public bool gameReady;
        public bool startingResourcesCalculated;
        public float totalFood;
        public float emergencyModeBufferTime;
        public float emergencyModeCoolDownTime;
        public float totalHighQualityFood;
        public float totalLowQualityFood;
        public bool isEmergencyMode;
        public bool emergencyModeOnCooldown;
        public Dictionary<ResourceType, bool> resourceDiscovered;
    }

    /// <summary>
    /// allResources is copied into a new list. nonTutorialResources and resourceDiscovered are
    /// stored as the same object references.
    /// </summary>
    public object SaveData()
    {
        var saveData = new SavableEntityData()
        {
            allResources = allResources.ToList(),
            devModeOn = devModeOn,
            foodPerCrewDailyConsumption = foodPerCrewDailyConsumption,
            nonTutorialResources = nonTutorialResources,
            coalAlertTriggered = coalAlertTriggered,
            gameReady = gameReady,
            startingResourcesCalculated = startingResourcesCalculated,
            totalFood = totalFood,
            emergencyModeBufferTime = emergencyModeBufferTime,
            emergencyModeCoolDownTime = emergencyModeCoolDownTime,
            isEmergencyMode = IsEmergencyMode,
            emergencyModeOnCooldown = emergencyModeOnCooldown,
            resourceDiscovered = resourceDiscovered
        };
        return saveData;
    }
    #region Resource Discover
    /// <summary>
    /// Sets which types start visible. Types missing here are added as undiscovered by
    /// AddResourceToGlobalStockPile.
    /// </summary>
    [Header("Resource Discover")]
    [SerializeField]
    public Dictionary<ResourceType, bool> resourceDiscovered = new Dictionary<ResourceType, bool>()
    {
        { ResourceType.Aluminium, false },
        { ResourceType.Unused2, false },
        { ResourceType.Coal, true },
        { ResourceType.Concrete, true },
        { ResourceType.Copper, false },
        { ResourceType.Unused1, false},
        { ResourceType.Unused5, false },
        { ResourceType.HighQualityFood, true },
        { ResourceType.Unused6, false },
        { ResourceType.Iron, true },
        { ResourceType.Lead, false },
        { ResourceType.Unused4, false },
        { ResourceType.LowQualityFood, true },
        { ResourceType.None, false },
        { ResourceType.Unused3, false },
        { ResourceType.Oil, false },
        { ResourceType.QuartzGlass, true },
        { ResourceType.Steel, true },
        { ResourceType.Uranium, false },
        { ResourceType.OxygenCollection, false },
        { ResourceType.HydroCurrent, false },
        { ResourceType.Ammo, false },
    };
    #endregion
    /// <summary>
    /// Restores saved state. The caps are not restored here; Initialise(true) rebuilds them.
    /// </summary>
    public void LoadData(object loadData)
    {
        var data = (SavableEntityData)loadData;
        allResources = new ObservableCollection<float>(data.allResources);

        int resourceCount = System.Enum.GetNames(typeof(ResourceType)).Length;
        // Pads a save made with fewer resource types. For example, 20 saved entries with a
        // 22-value enum get two zeros appended.
        if (allResources.Count < resourceCount)
        {
            for (int i = allResources.Count; i < resourceCount; i++)
            {
                allResources.Add(0f);
            }
        }

        devModeOn = data.devModeOn;
        foodPerCrewDailyConsumption = data.foodPerCrewDailyConsumption;
        nonTutorialResources = data.nonTutorialResources;
        coalAlertTriggered = data.coalAlertTriggered;
        gameReady = data.gameReady;
        startingResourcesCalculated = data.startingResourcesCalculated;
        totalFood = data.totalFood;
        emergencyModeBufferTime = data.emergencyModeBufferTime;
        emergencyModeCoolDownTime = data.emergencyModeCoolDownTime;
        // Writes the backing field directly, bypassing the setter. No coroutine runs, so a saved
        // active mode comes back without alarm, popup or light change.
        isEmergencyMode = data.isEmergencyMode;
        emergencyModeOnCooldown = data.emergencyModeOnCooldown;
        // Replaces the default dictionary with the saved one.
        resourceDiscovered = data.resourceDiscovered;
        //discover resources
        for (int i = 0; i < resourceDiscovered.Count; i++)
        {
            // Casts indexes 0 to Count-1 to ResourceType, so every such value must be a key in the
            // loaded dictionary.
            if (resourceDiscovered[(ResourceType)i])
            {
                SetResourceDiscovered(i);
            }
        }
    }
    #endregion
}
