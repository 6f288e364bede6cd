/*
 * Tracks the scene's power economy. It counts buildings with and without enough power, turns
 * generator burn times into per-day coal and oil consumption, sums generation against demand, and
 * swaps power-line materials between the powered and unpowered looks. The consumption and
 * days-remaining properties forward each new value to the matching resource UI model through
 * UpdateResourceModel, or raise the uranium event, so assigning them is how the HUD learns of
 * changes. GetPowerDeficit feeds CheckPowerCount, which raises a low-power alert at most once per
 * cooldown, guarded by powerAlertTriggered. UpdatePowerSystem only raises OnPowerSystemChanged so
 * listeners can recalculate on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;

/// <summary>
/// All management components relating to fuel and power production/consumption.
/// </summary>
public class PowerManager : MonoBehaviour
{
    // Event used to update the power info on the HUD
    public event Action OnPowerSystemChanged;
    // Event used for consumable tooltip info                 
    public event EventHandler<int> OnFuelConsumptionChange;
    public event EventHandler<int> OnCoalConsumptionChange;
    public event EventHandler<int> OnOilConsumptionChange;
    /// <summary>
    /// Raised by the TotalUraniumConsumedPerDay setter with the new rate truncated to an int, e.g.
    /// 2.9 becomes 2.
    /// </summary>
    public event EventHandler<int> OnUraniumConsumptionChange;
    [Header("General references")]
    public BuildingManager buildingManager;
    
    [Header("Parent GameObjects")]
    [SerializeField] private GameObject powerLineParentGameObject; // The parent game object where power lines are placed
    
    [Header("Power Generators")]
    public List<PowerGeneratorModule> allPowerGenerators = new List<PowerGeneratorModule>();
    /// <summary>
    /// Generators currently burning fuel. GetTotalRemainingBurnTime counts the coal and oil entries
    /// here to know how many generators draw on each resource.
    /// </summary>
    public List<PowerGeneratorModule> allActiveCombustionGenerators = new List<PowerGeneratorModule>();
    public List<PowerGeneratorModule> allActiveRenewableGenerators = new List<PowerGeneratorModule>();
    /// <summary>
    /// Every building holding a power line. PowerLinesOn and PowerLinesOff without a grid argument
    /// recolour each of them, so each entry needs a powerLineModule.
    /// </summary>
    public List<BuildingModule> powerLineBuildingModules = new List<BuildingModule>();

    [Header("Power Information")]               
    public float totalPowerOutput = 0f;
    public float totalPowerDemand = 0f;
    private float totalCoalConsumedPerDay = 0f;
    /// <summary>
    /// Setting the coal rate also pushes it to the coal resource model as its consumption rate; the
    /// null check skips that while the resource models do not exist yet.
    /// </summary>
    public float TotalCoalConsumedPerDay
    {
        get => totalCoalConsumedPerDay;
        set 
        {
            totalCoalConsumedPerDay = value;
            if (SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels != null)
            {
                UpdateResourceModel(ResourceType.Coal, ResourceAttributeType.ConsumptionRate, totalCoalConsumedPerDay);
            }
        }
    }

    private int coalDaysRemaining = 0;
    /// <summary>
    /// Days of coal left, as set by the days-remaining calculation; -1 and int.MaxValue are stored
    /// as given and reach the resource model as floats.
    /// </summary>
    public int CoalDaysRemaining
    {
        get => coalDaysRemaining;
        set 
        {
            coalDaysRemaining = value;
            UpdateResourceModel(ResourceType.Coal, ResourceAttributeType.DaysRemaining, coalDaysRemaining);
        }
    }
    private float totalOilConsumedPerDay = 0f;
    /// <summary>
    /// Setting the oil rate pushes it to the oil resource model as its consumption rate;
    /// UpdateResourceModel itself skips the write while no models exist.
    /// </summary>
    public float TotalOilConsumedPerDay
    {
        get => totalOilConsumedPerDay;
        set 
        {
            totalOilConsumedPerDay = value;
            UpdateResourceModel(ResourceType.Oil, ResourceAttributeType.ConsumptionRate, totalOilConsumedPerDay);
        }
    }

    private int oilDaysRemaining = 0;
    public int OilDaysRemaining
    {
        get => oilDaysRemaining;
        set 
        {
            oilDaysRemaining = value;
            UpdateResourceModel(ResourceType.Oil, ResourceAttributeType.DaysRemaining, oilDaysRemaining);
        }
    }
    private float totalUraniumConsumedPerDay = 0f;
    /// <summary>
    /// Unlike coal and oil, the uranium rate is not written to a resource model; its setter raises
    /// OnUraniumConsumptionChange instead.
    /// </summary>
    public float TotalUraniumConsumedPerDay
    {
        get => totalUraniumConsumedPerDay;
        set 
        {
            totalUraniumConsumedPerDay = value;
            OnUraniumConsumptionChange?.Invoke(this, (int)value);
        }
    }
    private float totalFuelConsumedPerDay = 0f;
    /// <summary>
    /// Plain storage for coal plus oil per day; GetTotalRemainingBurnTime fills it and nothing else
    /// happens on assignment.
    /// </summary>
    public float TotalFuelConsumedPerDay
    {
        get => totalFuelConsumedPerDay;
        set => totalFuelConsumedPerDay = value;
    }

    /// <summary>
    /// True while the PowerCheck coroutine is waiting, which stops CheckPowerCount from starting a
    /// second alert.
    /// </summary>
    private bool powerAlertTriggered = false;
    
    /// <summary>
    /// Retrieves the amount of powered buildings.
    /// </summary>
    public int GetPoweredBuildings()
    {
        var poweredBuildingList = new List<BuildingModule> { };
        // Generators count too, so a generator whose CurrentPower reaches its RequiredPower is
        // included alongside consumer buildings.
        var powerBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.requiresPower || x.powerGeneratorModule != null).ToList();
        for (int i = 0; i < powerBuildingModules.Count; i++)
        {
            if (powerBuildingModules[i].CurrentPower >= powerBuildingModules[i].RequiredPower)
            {
                poweredBuildingList.Add(powerBuildingModules[i]);
            }
        }
        return poweredBuildingList.Count;
    }

    /// <summary>
    /// Retrieves the amount of unpowered buildings.
    /// </summary>
    public int GetUnpoweredBuildings()
    {
        var unpoweredBuildingList = new List<BuildingModule> { };
        // Only consumers are checked here, so generators never count as unpowered, whereas
        // GetPoweredBuildings also includes them.
        var buildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.requiresPower).ToList();
        for (int i = 0; i < buildingModules.Count; i++)
        {
            if (buildingModules[i].CurrentPower < buildingModules[i].RequiredPower)
            {
                unpoweredBuildingList.Add(buildingModules[i]);
            }
        }
        return unpoweredBuildingList.Count;
    }
    
    /// <summary>
    /// Updates the resource model with the specified values.
    /// </summary>
    /// <param name="resourceType">The type of resource.</param>
    /// <param name="consumptionRate">The attribute type to update.</param>
    /// <param name="updateValue">The value used to update the resource model.</param>
    private void UpdateResourceModel(ResourceType resourceType, ResourceAttributeType consumptionRate, float updateValue)
    {
        // Returning early lets the property setters run before the resource UI has built its
        // models.
        if (SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels == null)
        {
            return;
        }

        // Only the first model of the matching type is updated; if none exists, the value is
        // dropped.
        var resourceModel = SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels.FirstOrDefault(x => x.ResourceType == resourceType);

        if (resourceModel != null)
        {
            switch (consumptionRate)
            {
                // Attribute types without a case leave the model unchanged.
                default:
                    return;
                case ResourceAttributeType.GatherRate:
                    resourceModel.GatherRate = updateValue;
                    break;
                case ResourceAttributeType.ConsumptionRate:
                    resourceModel.ConsumptionRate = updateValue;
                    break;
                case ResourceAttributeType.DaysRemaining:
                    resourceModel.DaysRemaining = updateValue;
                    break;
                case ResourceAttributeType.LensTotal:
                    // LensAmount is an int, so the value is truncated, e.g. 7.9 becomes 7.
                    resourceModel.LensAmount = (int)updateValue;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Calculates the average fuel burn time of the given modules, adjusted by their fuel consumption multiplier.
    /// </summary>
    /// <param name="modules">The collection of BuildingModule objects.</param>
    /// <returns>The average burn time, or 0 if there are no modules.</returns>
    public float CalculateAverageBurnTime(IEnumerable<BuildingModule> modules)
    {
        // Returning 0 here avoids Average throwing on an empty sequence;
        // CalculateTotalConsumedPerDay then treats 0 as no consumption.
        if (!modules.Any())
        {
            return 0f;
        }
        
        // Every module must have a powerGeneratorModule, which callers ensure by filtering.
        // Dividing by the multiplier shortens the effective burn time: burn times 60 and 30 with
        // multipliers 2 and 1 both give 30, so the average is 30.
        return modules.Average(x => x.powerGeneratorModule.FuelBurnTime / x.powerGeneratorModule.fuelConsumptionMultiplier);
    }

    /// <summary>
    /// Calculates the total consumed per day based on the average burn time and active generator count.
    /// </summary>
    /// <param name="averageBurnTime">The average burn time in seconds.</param>
    /// <param name="activeGeneratorCount">The number of active generators.</param>
    /// <returns>The total consumed per day.</returns>    
    public float CalculateTotalConsumedPerDay(float averageBurnTime, int activeGeneratorCount)
    {
        // Both zero cases return 0, so the division below never divides by a zero burn time.
        if (averageBurnTime == 0f || activeGeneratorCount == 0)
        {
            return 0f;
        }
        // Each active generator is treated as using one unit every averageBurnTime seconds: a 600
        // second day, 3 generators and a 30 second burn time give 600 * 3 / 30 = 60 units per day.
        return (float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds 
               * activeGeneratorCount / averageBurnTime;
    }
    
    /// <summary>
    /// Calculates the consumption per day for coal and oil based on the active combustion generators.
    /// </summary>
    /// <returns>The coal and oil consumed per day combined, rounded to the nearest whole number.</returns>
    public float GetTotalRemainingBurnTime()
    {
        float totalBurnTime = 0f;

        // With nothing burning, all three rates are reset to 0 through their setters so the UI
        // shows no consumption.
        if (allActiveCombustionGenerators.Count <= 0)
        {
            TotalCoalConsumedPerDay = 0f;
            TotalOilConsumedPerDay = 0f;
            TotalUraniumConsumedPerDay = 0f;
            return 0f;
        }

        // The average covers every coal or oil generator building, active or not, while the count
        // passed below includes only active generators.
        var coalAverageBurnTime = CalculateAverageBurnTime(buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null 
            && x.powerGeneratorModule.resourceType == ResourceType.Coal));
        var oilAverageBurnTime = CalculateAverageBurnTime(buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null 
            && x.powerGeneratorModule.resourceType == ResourceType.Oil));

        // Assigning through the properties pushes each rate to its resource model.
        TotalCoalConsumedPerDay = CalculateTotalConsumedPerDay(coalAverageBurnTime,
            allActiveCombustionGenerators.Count(x => x.resourceType == ResourceType.Coal));
        TotalOilConsumedPerDay = CalculateTotalConsumedPerDay(oilAverageBurnTime,
            allActiveCombustionGenerators.Count(x => x.resourceType == ResourceType.Oil));
        // Uranium is not part of this total.
        TotalFuelConsumedPerDay = TotalCoalConsumedPerDay + TotalOilConsumedPerDay;
        totalBurnTime = totalFuelConsumedPerDay;

        // The combined rate is rounded, e.g. 60.4 coal plus 12.3 oil gives 72.7, returned as 73.
        return Mathf.Round(totalBurnTime);
    }
    
    /// <summary>
    /// Gets the power deficit, which is the difference between the total power generated by power generators
    /// and the total required power by buildings.
    /// </summary>
    /// <returns>The power deficit.</returns>
    public float GetPowerDeficit()
    {
        // This list holds generator buildings, whose output is added only when
        // isBuildingFunctional accepts them.
        var poweredBuildings = buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null).ToList();
        // Non-generators are counted only when they already hold some power, and below only if
        // they also require power and have finished construction.
        var unpoweredBuildings = buildingManager.buildingModules.Where(x => x.powerGeneratorModule == null && x.CurrentPower > 0).ToList();

        var powerGenerated = 0f;
        var requiredPower = 0f;

        for (int i = 0; i < poweredBuildings.Count; i++)
        {
            if (buildingManager.isBuildingFunctional(poweredBuildings[i]))
            {
                powerGenerated += poweredBuildings[i].powerGeneratorModule.PowerOutput;
            }            
        }
        
        for (int i = 0; i < unpoweredBuildings.Count; i++)
        {
            if (unpoweredBuildings[i].requiresPower && unpoweredBuildings[i].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                requiredPower += unpoweredBuildings[i].RequiredPower;
            }   
        }

        // The value is positive when generation exceeds demand, e.g. 12 generated against 10
        // required passes 2, which is within the alert range of CheckPowerCount.
        CheckPowerCount(powerGenerated-requiredPower);
        
        return powerGenerated - requiredPower;
    }

    /// <summary>
    /// Checks if a power generator has enough remaining power to supply a connected building module.
    /// </summary>
    /// <param name="powerGeneratorModule">The power generator module.</param>
    /// <param name="connectedBuildingModule">The connected building module.</param>
    /// <returns>True if the power generator has enough remaining power, false otherwise.</returns>
    public bool HasEnoughRemainingPower(PowerGeneratorModule powerGeneratorModule, BuildingModule connectedBuildingModule)
    {
        // A generator with exactly the required amount left still passes: 5 remaining against 5
        // required returns true.
        if (powerGeneratorModule.remainingPowerOutput < connectedBuildingModule.RequiredPower)
        {
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Recolours every registered power line, and the connector of every building in any grid, with
    /// the powered material.
    /// </summary>
    public void PowerLinesOn()
    {
        for (int i = 0; i < powerLineBuildingModules.Count; i++)
        {
            for (int j = 0; j < powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers.Count; j++)
            {
                // A fresh array of the same length is filled and assigned as a whole, since the
                // renderer picks up sharedMaterials only when the array is assigned; every slot
                // gets the same powered material.
                var materials = new Material[powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers[j].sharedMaterials.Length];
                for (int k = 0; k < powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers[j].sharedMaterials.Length; k++)
                {
                    materials[k] = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
                }
                powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers[j].sharedMaterials = materials;
            } 
        }
        for (int i = 0; i < SceneReferenceController.SR.powerGridManager.allPowerGrids.Count; i++)
        {
            for (int j = 0; j < SceneReferenceController.SR.powerGridManager.allPowerGrids[i].buildingModules.Count; j++)
            {
                BuildingModule buildingModule = SceneReferenceController.SR.powerGridManager.allPowerGrids[i].buildingModules[j];
                // Buildings without a connector renderer are skipped.
                if (buildingModule.powerLineConnectorMeshRenderer != null)
                {
                    buildingModule.powerLineConnectorMeshRenderer.sharedMaterial = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
                }
            }
        }
    }
    
    /// <summary>
    /// Same recolouring limited to one grid; a grid with no power lines leaves its connectors
    /// untouched too, because the connector loop sits inside the same count check.
    /// </summary>
    public void PowerLinesOn(PowerGrid powerGrid)
    {
        if (powerGrid.powerLineModules.Count > 0)
        {
            for (int i = 0; i < powerGrid.powerLineModules.Count; i++)
            {
                for (int j = 0; j < powerGrid.powerLineModules[i].powerLineMeshRenderers.Count; j++)
                {
                    var materials = new Material[powerGrid.powerLineModules[i].powerLineMeshRenderers[j].sharedMaterials.Length];
                    for (int k = 0; k < powerGrid.powerLineModules[i].powerLineMeshRenderers[j].sharedMaterials.Length; k++)
                    {
                        materials[k] = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
                    }
                    powerGrid.powerLineModules[i].powerLineMeshRenderers[j].sharedMaterials = materials;
                }
            }

            for (int i = 0; i < powerGrid.buildingModules.Count; i++)
            {
                BuildingModule buildingModule = powerGrid.buildingModules[i];
                if (buildingModule.powerLineConnectorMeshRenderer != null)
                {
                    buildingModule.powerLineConnectorMeshRenderer.sharedMaterial = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
                }
            }
        }
    }
    
    /// <summary>
    /// Mirror of PowerLinesOn using the unpowered material for lines and connectors.
    /// </summary>
    public void PowerLinesOff()
    {
        for (int i = 0; i < powerLineBuildingModules.Count; i++)
        {
            for (int j = 0; j < powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers.Count; j++)
            {
                var materials = new Material[powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers[j].sharedMaterials.Length];
                for (int k = 0; k < powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers[j].sharedMaterials.Length; k++)
                {
                    materials[k] = SceneReferenceController.SR.buildingManager.powerLineUnpoweredMaterial;
                }
                powerLineBuildingModules[i].powerLineModule.powerLineMeshRenderers[j].sharedMaterials = materials;
            }
        }
        for (int i = 0; i < SceneReferenceController.SR.powerGridManager.allPowerGrids.Count; i++)
        {
            for (int j = 0; j < SceneReferenceController.SR.powerGridManager.allPowerGrids[i].buildingModules.Count; j++)
            {
                BuildingModule buildingModule = SceneReferenceController.SR.powerGridManager.allPowerGrids[i].buildingModules[j];
                if (buildingModule.powerLineConnectorMeshRenderer != null)
                {
                    buildingModule.powerLineConnectorMeshRenderer.sharedMaterial = SceneReferenceController.SR.buildingManager.powerLineUnpoweredMaterial;
                }
            }
        }
    }
    
    public void PowerLinesOff(PowerGrid powerGrid)
    {
        if (powerGrid.powerLineModules.Count > 0)
        {
            for (int i = 0; i < powerGrid.powerLineModules.Count; i++)
            {
                for (int j = 0; j < powerGrid.powerLineModules[i].powerLineMeshRenderers.Count; j++)
                {
                    var materials = new Material[powerGrid.powerLineModules[i].powerLineMeshRenderers[j].sharedMaterials.Length];
                    for (int k = 0; k < powerGrid.powerLineModules[i].powerLineMeshRenderers[j].sharedMaterials.Length; k++)
                    {
                        materials[k] = SceneReferenceController.SR.buildingManager.powerLineUnpoweredMaterial;
                    }
                    powerGrid.powerLineModules[i].powerLineMeshRenderers[j].sharedMaterials = materials;
                }
            }
        }

        // Unlike the powered version, connectors here are reset even when the grid has no power
        // lines, because this loop sits outside the count check.
        for (int i = 0; i < powerGrid.buildingModules.Count; i++)
        {
            BuildingModule buildingModule = powerGrid.buildingModules[i];
            if (buildingModule.powerLineConnectorMeshRenderer != null)
            {
                buildingModule.powerLineConnectorMeshRenderer.sharedMaterial = SceneReferenceController.SR.buildingManager.powerLineUnpoweredMaterial;
            }
        }
    }

    /// <summary>
    /// Checks if there is a power deficit within a certain range and triggers a power check coroutine.
    /// </summary>
    /// <param name="deficit">The power deficit value.</param>
    public void CheckPowerCount(float deficit)
    {
        // Only a value above 0 and at most 3 starts the alert, e.g. 2.5 does while 0 or 4 do not,
        // and a negative value never does.
        if (deficit > 0 && deficit <= 3 && !powerAlertTriggered)
        {
            // 1000 is passed as seconds, so after one alert no other can start until that wait
            // ends.
            StartCoroutine(PowerCheck(1000));
        }
    }

    /// <summary>
    /// Coroutine that handles the power check and displays an alert panel.
    /// </summary>
    /// <param name="t">The waiting time in seconds.</param>
    /// <returns>IEnumerator object.</returns>
    IEnumerator PowerCheck(int t)
    {
        // The alert is shown and the flag set before waiting; WaitForSeconds uses scaled time, so
        // a paused or slowed game stretches the cooldown.
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_LowPowerMessageHeaderText"), OutcomePanels.Negative);
        powerAlertTriggered = true;
        yield return new WaitForSeconds(t);
        powerAlertTriggered = false;
    }
    
    /// <summary>
    /// EventHandler to update power information for the HUD. Triggered when a change occurs with any buildings that affect power info.
    /// </summary>
    public void UpdatePowerSystem()
    {
        // PowerPriorityManager subscribes in its Initialise and recomputes the grid when this
        // fires; with no subscribers nothing happens.
        OnPowerSystemChanged?.Invoke();
    }
}
