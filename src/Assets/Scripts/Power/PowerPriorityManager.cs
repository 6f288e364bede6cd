/*
 * Recomputes the power grid every two real-time seconds and whenever PowerManager raises
 * OnPowerSystemChanged. Each pass clears consumers' temporary power, sets generator outputs from
 * their efficiency scores, then hands each grid's output to its buildings in build order, with UV
 * attachment and automation modules served last. Leftover output is recorded on the grid's first
 * generator. TempPower becomes CurrentPower only after all grids are done. It then totals output
 * and demand for the HUD, refreshes fuel rates in PowerManager and reports days of fuel left,
 * flagging an emergency when low.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerPriorityManager : MonoBehaviour, IInitialise
{
    // HUD
    public event EventHandler<EventInfo> PowerOutputEventHandler; // Event for the power output HUD
    /// <summary>
    /// Carries the combined days from GetFuelDaysRemaining, where -1 means no estimate applies.
    /// </summary>
    public event EventHandler<int> OnFuelDaysRemaining;           // Event used for UI updates to show remaining days of fuel
    public event EventHandler<int> OnCoalDaysRemaining;           // Event used for UI updates to show remaining days of coal
    public event EventHandler<int> OnOilDaysRemaining;            // Event used for UI updates to show remaining days of oil
    public event EventHandler<int> OnUraniumDaysRemaining;        // Event used for UI updates to show remaining days of uranium

    [Header("General References")]
    public PowerManager powerManager;
    public BuildingManager buildingManager;
    public PowerGridManager powerGridManager;

    private float totalRequiredPower = 0;
    /// <summary>
    /// Total grid output minus total grid demand, set in UpdatePowerHUD; negative when demand
    /// exceeds output.
    /// </summary>
    public float netPower = 0;
    private int powerGridCount = 0;
    private float totalPowerOutput = 0;
    public float TotalPowerOutput
    {
        get => totalPowerOutput;
        set
        {
            if (value == totalPowerOutput)
            {
                return;
            }
            totalPowerOutput = value;
        }
    }

    /// <summary>
    /// One cached real-time wait is reused for every yield, so the loop keeps its two-second step
    /// regardless of Time.timeScale.
    /// </summary>
    private readonly WaitForSecondsRealtime calculatePowerDelay = new(2f);
    private List<int> searchedBuildingIDs = new();

    /// <summary>
    /// EmergencyModeCheck raises the fuel-low flag at or below this many days.
    /// </summary>
    public const int FuelDaysRemainingBeforeEmergency = 5;

    private Coroutine powerSystem;
    /// <summary>
    /// Relies on Initialise having run first, since it stops the coroutine stored there.
    /// </summary>
    public void ShutdownPowerSystem() => StopCoroutine(powerSystem);
    public void Initialise(bool isLoaded)
    {
        // Starting the loop and subscribing to change events means a recompute happens both every
        // two seconds and immediately after any change.
        powerSystem = StartCoroutine(DelayedUpdatePowerSystem());
        powerManager.OnPowerSystemChanged += UpdatePowerSystem;
    }

    private IEnumerator DelayedUpdatePowerSystem()
    {
        // The first recompute waits one interval after initialisation.
        yield return calculatePowerDelay;
        while (true)
        {
            UpdatePowerSystem();
            yield return calculatePowerDelay;
        }
    }

    public void UpdatePowerSystem()
    {
        // Only finished generators take part; consumers must be discovered and either finished and
        // needing power, or grid modules.
        List<BuildingModule> powerGenerators = buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null
            && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();

        List<BuildingModule> buildings = buildingManager.buildingModules.Where(x => x.powerGeneratorModule == null
        && x.isDiscovered
        && ((x.requiresPower && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            || x.powerGridModule != null)).ToList();

        totalRequiredPower = 0;
        float totalPowerSupplied = 0;
        float tempPowerPushed = 0;

        for (int i = 0; i < buildings.Count(); i++)
        {
            // In god mode the reset stops at once, so earlier temporary and supply values stay in
            // place.
            if (DeveloperMode.DM.godMode == true)
            {
                break;
            }
            if (buildings[i].requiresPower)
            {
                // Supply is cleared only for switched-on buildings attached to a grid; TempPower
                // is cleared for every power-needing building so PushPowerToBuildings can refill
                // it.
                if (buildings[i].BuildingActivityToggle == true && buildings[i].powerGridRef != null)
                {
                    buildings[i].powerSupplyFloat = 0f;
                }
                buildings[i].TempPower = 0f;
            }
            else if (buildings[i].powerGridModule != null)
            {
                buildings[i].powerGridModule.temporaryCurrentPower = 0f;
                buildings[i].powerGridModule.gridCurrentDemand = 0f;
            }
        }

        for (int i = 0; i < powerGenerators.Count; i++)
        {
            if (powerGenerators[i].BuildingActivityToggle)
            {
                // A switched-off generator produces 0 this pass.
                powerGenerators[i].powerGeneratorModule.PowerOutput = powerGenerators[i].powerGeneratorModule.CalculatePowerOutputFromScore(powerGenerators[i].buildingEfficiencyScore);
            }
            else
            {
                powerGenerators[i].powerGeneratorModule.PowerOutput = 0f;
            }

            // A generator's own CurrentPower is capped at its RequiredPower, e.g. a supply of 8
            // against a requirement of 5 gives 5.
            if (powerGenerators[i].CurrentPower != Mathf.Min(powerGenerators[i].powerSupplyFloat, powerGenerators[i].RequiredPower))
            {
                powerGenerators[i].CurrentPower = Mathf.Min(powerGenerators[i].powerSupplyFloat, powerGenerators[i].RequiredPower);
            }
        }

        for (int j = 0; j < powerGridManager.allPowerGrids.Count(); j++)
        {
            // Grid totals must be recalculated before their output is read below.
            SceneReferenceController.SR.powerGridManager.CalculateGridPowerInformation(powerGridManager.allPowerGrids[j]);

            float powerProductionTotal = powerGridManager.allPowerGrids[j].totalGridPowerOutput;
            totalPowerSupplied += powerProductionTotal;
            // Assigned on each grid, so after the loop it holds the sum across all grids.
            TotalPowerOutput = totalPowerSupplied;
            float batteryPowerSupplied = 0;

            List<BuildingModule> gridBuildingModules = powerGridManager.allPowerGrids[j].buildingModules;
            // Sort reorders the grid's own list in place by build order. The grouping then builds
            // a new list where the false key, ordinary buildings, comes before the true key, UV
            // attachment and automation modules, keeping build order within each group, so
            // earlier-built buildings get power first.
            gridBuildingModules.Sort((x, y) => x.builtOrderID.CompareTo(y.builtOrderID));
            gridBuildingModules = gridBuildingModules
                .GroupBy(b => b.buildingType == BuildingTypesEnum.UVAttachmentModule || b.buildingType == BuildingTypesEnum.AutomationModule)
                .OrderBy(g => g.Key)
                .SelectMany(g => g)
                .ToList();

            batteryPowerSupplied = PushPowerToBuildings(gridBuildingModules, powerProductionTotal);
            tempPowerPushed += batteryPowerSupplied;
            // What was handed out is subtracted, and the rest, floored at 0, is stored as
            // remaining output on the grid's first generator only.
            powerProductionTotal -= batteryPowerSupplied;

            BuildingModule powerGenerator = powerGridManager.GetFirstPowerGen(powerGridManager.allPowerGrids[j]);
            if (powerGenerator != null)
            {
                powerGenerator.powerGeneratorModule.remainingPowerOutput = Mathf.Max(0, powerProductionTotal);
            }
        }

        // Committing TempPower only after every grid is processed keeps CurrentPower steady during
        // the calculation.
        for (int i = 0; i < buildings.Count(); i++)
        {
            if (buildings[i].powerGeneratorModule == null)
            {
                buildings[i].CurrentPower = buildings[i].TempPower;
            }
        }

        // UpdatePowerHUD runs before fuel rates are recalculated, so the days-remaining events it
        // raises use rates from the previous pass.
        UpdatePowerHUD(powerGenerators);
        UpdateConsumableDaysRemainingInfo();
    }

    private void UpdateConsumableDaysRemainingInfo()
    {
        // Called for its side effect of refreshing PowerManager's coal and oil per-day rates,
        // which the days-remaining getters below read.
        powerManager.GetTotalRemainingBurnTime();
        List<BuildingModule> poweredBuildingList = buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null
        && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();
        // Nothing is reported when no finished generator exists.
        if (poweredBuildingList.Count > 0)
        {
            OnCoalDaysRemaining?.Invoke(this, GetCoalDaysRemaining());
            OnOilDaysRemaining?.Invoke(this, GetOilDaysRemaining());
            OnUraniumDaysRemaining?.Invoke(this, GetUraniumDaysRemaining());
            EmergencyModeCheck();
        }
    }

    private void UpdatePowerHUD(List<BuildingModule> powerGenerators)
    {
        float powerOutput = 0f;
        float powerDemand = 0f;

        for (int i = 0; i < powerGridManager.allPowerGrids.Count(); i++)
        {
            powerDemand += powerGridManager.allPowerGrids[i].totalGridPowerDemand;
            powerOutput += powerGridManager.allPowerGrids[i].totalGridPowerOutput;
        }

        netPower = powerOutput - powerDemand;
        powerGridCount = powerGridManager.allPowerGrids.Count;
        // The int value is truncated, e.g. 12.8 becomes 12.
        PowerOutputEventHandler?.Invoke(this, new EventInfo() { valueFloat = powerOutput, valueInt = (int)powerOutput });

        List<BuildingModule> poweredBuildingList = buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null
        && x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();
        if (poweredBuildingList.Count > 0)
        {
            OnCoalDaysRemaining?.Invoke(this, GetCoalDaysRemaining());
            OnOilDaysRemaining?.Invoke(this, GetOilDaysRemaining());
            OnUraniumDaysRemaining?.Invoke(this, GetUraniumDaysRemaining());
            EmergencyModeCheck();
        }
    }

    public void EmergencyModeCheck()
    {
        int fuelDaysRemaining = GetFuelDaysRemaining();
        OnFuelDaysRemaining?.Invoke(this, fuelDaysRemaining);
        // -1 means no estimate; otherwise, e.g., 3 days left raises the FuelLow flag while 6 does
        // not.
        if (fuelDaysRemaining <= FuelDaysRemainingBeforeEmergency && fuelDaysRemaining != -1)
        {
            SceneReferenceController.SR.resourceController.AddEmergencyModeFlag(ResourceController.EmergencyModeFlags.FuelLow);
        }
    }

    /// <summary>
    /// Walks the ordered buildings, giving each switched-on consumer its full RequiredPower while
    /// the remaining amount covers it. A building it cannot fully cover gets nothing, and later,
    /// smaller ones may still fit. Example with 10 to push and supply starting at 0: needs of 4, 8
    /// and 3 give 4 (6 left), skip the 8, then give 3 (3 left), returning 7.
    /// </summary>
    private float PushPowerToBuildings(List<BuildingModule> buildingModules, float pushAmount)
    {
        float totalPowerTransferred = 0;

        for (int i = 0; i < buildingModules.Count(); i++)
        {
            // Skip buildings that are switched off, that are power generators, or that are already fully powered
            if (buildingModules[i].BuildingActivityToggle == false ||
                buildingModules[i].powerGeneratorModule != null ||
                buildingModules[i].TempPower >= buildingModules[i].RequiredPower)
            {
                continue;
            }

            // The whole remaining amount is added to supply before comparing; a negative amount
            // adds nothing.
            buildingModules[i].powerSupplyFloat += Mathf.Max(0, pushAmount);

            if (buildingModules[i].powerSupplyFloat >= buildingModules[i].RequiredPower)
            {
                buildingModules[i].TempPower = buildingModules[i].RequiredPower; // Set this temp power, because there might be more power modules afterwards.
                pushAmount -= buildingModules[i].RequiredPower;
                totalPowerTransferred += buildingModules[i].RequiredPower; // Add the transferred power
            }
            else
            {
                // Partial supply is discarded, so a building is either fully powered or not
                // powered at all.
                buildingModules[i].powerSupplyFloat = 0;
            }

            if (pushAmount <= 0)
            {
                return totalPowerTransferred;
            }
        }

        return totalPowerTransferred; // Return the total power transferred if no more buildings can be powered
    }

    /// <summary>
    /// Returns how many times output covers demand, truncated: 25 over 10 gives 2, and a zero on
    /// either side returns 0.
    /// </summary>
    public int GetPowerDeficit() => TotalPowerOutput == 0 || totalRequiredPower == 0 ? 0 : (int)(TotalPowerOutput / totalRequiredPower);

    public int GetFuelDaysRemaining()
    {
        // A coal or oil stock that is not shrinking makes the total -1, the same as having no
        // estimate.
        if (GetCoalDaysRemaining() == int.MaxValue)
        {
            return -1;
        }

        if (GetOilDaysRemaining() == int.MaxValue)
        {
            return -1;
        }

        // The sum is -3 when all three getters return -1.
        if ((GetCoalDaysRemaining() + GetOilDaysRemaining() + GetUraniumDaysRemaining() == -3))
        {
            return -1;
        }

        // Remaining negatives count as 0: coal 4, oil -1 and uranium 2 give 6. Each getter call
        // also rewrites PowerManager's days-remaining properties.
        var coalDays = GetCoalDaysRemaining() > 0 ? GetCoalDaysRemaining() : 0;
        var oilDays = GetOilDaysRemaining() > 0 ? GetOilDaysRemaining() : 0;
        var uraniumDays = GetUraniumDaysRemaining() > 0 ? GetUraniumDaysRemaining() : 0;
        return coalDays + oilDays + uraniumDays;
    }

    public int GetCoalDaysRemaining()
    {
        // -1 is reported and stored when the stock is missing or empty, or when no coal is burnt.
        if (SceneReferenceController.SR.resourceController.allResources == null
        || SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Coal] <= 0
        || SceneReferenceController.SR.powerManager.TotalCoalConsumedPerDay == 0)
        {
            powerManager.CoalDaysRemaining = -1;
            return -1;
        }

        float totalResources = SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Coal];
        float consumedPerDay = SceneReferenceController.SR.powerManager.TotalCoalConsumedPerDay;
        float gatheredPerDay = SceneReferenceController.SR.resourceController.CalculateGatheringRate(ResourceType.Coal);
        float lossPerDay = gatheredPerDay - consumedPerDay;
        // Computed before the sign check; when the loss is 0 the division has no finite result,
        // but the branch below discards it.
        int daysRemaining = (int)Mathf.Floor(totalResources / Mathf.Abs(lossPerDay));

        // Gathering at or above consumption means the stock never runs out, reported as
        // int.MaxValue. Otherwise, e.g., 100 coal with 10 gathered and 30 burnt per day gives a
        // loss of 20 and 5 days.
        if (lossPerDay >= 0)
        {
            powerManager.CoalDaysRemaining = int.MaxValue;
            return int.MaxValue;
        }

        powerManager.CoalDaysRemaining = daysRemaining;

        return daysRemaining;
    }

    public int GetOilDaysRemaining()
    {
        // Same rules as coal: -1 when oil is missing, empty or not burnt.
        if (SceneReferenceController.SR.resourceController.allResources == null
        || SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Oil] <= 0
        || SceneReferenceController.SR.powerManager.TotalOilConsumedPerDay == 0)
        {
            powerManager.OilDaysRemaining = -1;
            return -1;
        }

        float totalResources = SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Oil];
        float consumedPerDay = SceneReferenceController.SR.powerManager.TotalOilConsumedPerDay;
        float gatheredPerDay = SceneReferenceController.SR.resourceController.CalculateGatheringRate(ResourceType.Oil);
        float lossPerDay = gatheredPerDay - consumedPerDay;
        int daysRemaining = (int)Mathf.Floor(totalResources / Mathf.Abs(lossPerDay));

        if (lossPerDay >= 0)
        {
            powerManager.OilDaysRemaining = int.MaxValue;
            return int.MaxValue;
        }

        powerManager.OilDaysRemaining = daysRemaining;
        
        return daysRemaining;
    }

    public int GetUraniumDaysRemaining()
    {
        if (SceneReferenceController.SR.resourceController.allResources == null)
        {
            return -1;
        }

        if (SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Uranium] == 0 
        || SceneReferenceController.SR.powerManager.TotalUraniumConsumedPerDay == 0)
        {
            return -1;
        }

        // Uranium ignores gathering and does not write to PowerManager: 90 uranium at 20 per day
        // gives 4 days after truncation.
        return (int)(SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Uranium] /
                    SceneReferenceController.SR.powerManager.TotalUraniumConsumedPerDay);
    }

    /// <summary>
    /// Linear search returning true if the value appears in the list; an empty list returns false.
    /// </summary>
    private bool SearchBuildingComp(List<int> Buildings, int value)
    {
        for (int i = 0; i < Buildings.Count; i++)
        {
            if (Buildings[i] == value)
            {
                return true;
            }
        }

        return false;
    }
}
