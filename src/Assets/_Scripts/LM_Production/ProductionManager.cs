/*
 * Periodically works out daily food production, daily food consumption and how many days the
 * stored food will last, and publishes each figure through int events. Initialise starts a
 * coroutine that waits five seconds and then calls UpdateProductionSystem once per second. Each
 * pass sets production first, then consumption, then days remaining. That order matters because
 * CalculateFoodDaysRemaining reads the backing fields the two earlier steps wrote.
 * UpdateResourceModel separately writes one attribute into the UI resource model whose type
 * matches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProductionManager : MonoBehaviour, IInitialise
{
    [Header("General References")]
    public ResourceController resourceController;
    public DayCycleController dayCycleController;
    public List<BuildingModule> productionModules;
    public List<ProductionResourceScriptableObject> allProductionResources;

    private float foodProducedPerDay;
    private int foodDaysRemaining;
    private int foodConsumedPerDay;
    /// <summary>
    /// Both waits are cached and reused on every yield, so no new WaitForSeconds is allocated each
    /// tick.
    /// </summary>
    private readonly WaitForSeconds calculateProductionDelay = new WaitForSeconds(1f);
    private readonly WaitForSeconds calculateProductionPerDayDelay = new WaitForSeconds(5);
    public System.EventHandler<int> highQualityFoodProducedPerDayEventHandler;
    public System.EventHandler<int> lowQualityFoodProducedPerDayEventHandler;
    public System.EventHandler<int> foodProducedPerDayEventHandler;
    public System.EventHandler<int> foodConsumedPerDayEventHandler;
    public System.EventHandler<int> foodDaysRemainingEventHandler;

    public float globalExtractionMultiplier;

    /// <summary>
    /// Unlike the two properties below, this setter raises its event on every assignment, even when
    /// the value is unchanged.
    /// </summary>
    public int FoodDaysRemaining
    {
        get
        {
            return foodDaysRemaining;
        }
        set
        {
            foodDaysRemaining = value;
            foodDaysRemainingEventHandler?.Invoke(this, foodDaysRemaining);
        }
    }

    public int FoodConsumedPerDay
    {
        get
        {
            return foodConsumedPerDay;
        }
        private set
        {
            if (foodConsumedPerDay != value)
            {
                foodConsumedPerDay = value;
                foodConsumedPerDayEventHandler?.Invoke(this, foodConsumedPerDay);
            }
        }
    }
    
    /// <summary>
    /// Listeners receive the value truncated to int, so 12.7 is reported as 12.
    /// </summary>
    public float FoodProducedPerDay
    {
        get
        {
            return foodProducedPerDay;
        }
        private set
        {
            if (foodProducedPerDay != value)
            {
                foodProducedPerDay = value;
                foodProducedPerDayEventHandler?.Invoke(this, (int)foodProducedPerDay);
            }
        }
    }

    /// <summary>
    /// Updates only the first model whose ResourceType matches. It returns silently when the model
    /// list is null and logs a warning when no model matches. LensTotal is truncated to int, and
    /// enum values not listed in the switch change nothing.
    /// </summary>
    void UpdateResourceModel(ResourceType resourceType, ResourceAttributeType consumptionRate, float updateValue)
    {
        if (SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels == null)
        {
            return;
        }

        ResourceModel resourceModel = SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels.FirstOrDefault(x => x.ResourceType == resourceType);

        if (resourceModel != null)
        {
            switch (consumptionRate)
            {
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
                    resourceModel.LensAmount = (int)updateValue;
                    break;
            }
        }
        else
        {
            Debug.LogWarning("ResourceModel not found.");
        }
    }

    public void Initialise(bool isLoaded)
    {
        ToggleCoroutines();
    }

    /// <summary>
    /// Each call starts another independent loop, so two calls leave two loops updating every
    /// second.
    /// </summary>
    public void ToggleCoroutines()
    {
        StartCoroutine(CalculateProductionPerDay());
    }

    /// <summary>
    /// The first update runs about six seconds after start: the five-second delay plus one tick.
    /// The loop then runs until the coroutine is stopped or its GameObject is deactivated or
    /// destroyed.
    /// </summary>
    public IEnumerator CalculateProductionPerDay()
    {
        yield return calculateProductionPerDayDelay;
        while (true)
        {
            yield return calculateProductionDelay;
            UpdateProductionSystem();
        }
    }

    public void UpdateProductionSystem()
    {
        FoodProducedPerDay = CalculateResourceProductionPerDay(ResourceType.LowQualityFood)
            + CalculateResourceProductionPerDay(ResourceType.HighQualityFood);
        
        // Per-type figures are recomputed here rather than reused from the line above, and are
        // truncated to int before being sent.
        highQualityFoodProducedPerDayEventHandler?.Invoke(this, (int)CalculateResourceProductionPerDay(ResourceType.HighQualityFood));
        lowQualityFoodProducedPerDayEventHandler?.Invoke(this, (int)CalculateResourceProductionPerDay(ResourceType.LowQualityFood));

        // When production is positive this raises the event again, so a listener can get the same
        // value twice in one tick if the setter above also fired.
        if (foodProducedPerDay > 0f)
        {
            foodProducedPerDayEventHandler?.Invoke(this, (int)foodProducedPerDay);
        }

        // This must run before CalculateFoodDaysRemaining, which reads foodConsumedPerDay.
        FoodConsumedPerDay = SceneReferenceController.SR.resourceController.CalculateDailyFoodConsumption();
        CalculateFoodDaysRemaining();
    }

    /// <summary>
    /// A module counts only if it produces this resource type, the building manager reports it
    /// functional, and its estimated time, truncated to int, is positive. Batches per day use
    /// integer division. For example, a 300 s day and a 70 s batch give 4 batches, and at
    /// productionRate 2.5 that adds 10. A batch time longer than the day gives 0 batches, so the
    /// module adds nothing.
    /// </summary>
    public float CalculateResourceProductionPerDay(ResourceType resourceType)
    {
        float productionAmount = 0;

        for (int i = 0; i < productionModules.Count; i++)
        {
            if (productionModules[i].productionModule.resource == resourceType && SceneReferenceController.SR.buildingManager.isBuildingFunctional(productionModules[i]) && (int)productionModules[i].productionModule.estimatedTime.estimatedTime > 0)
            {
                int batchesProducedPerDay = (int)dayCycleController.lengthOfDayInSeconds / (int)productionModules[i].productionModule.estimatedTime.estimatedTime;

                if (batchesProducedPerDay > 0)
                {
                    productionAmount += batchesProducedPerDay * productionModules[i].productionModule.productionRate;
                }
            }
        }

        return productionAmount;
    }

    /// <summary>
    /// Does nothing while there is no crew, so the previous value stays. Net food is produced minus
    /// consumed. Total food, truncated to int, is divided by the absolute net and floored. For
    /// example, 100 food with 10 produced and 30 consumed gives a net of -20, which is 5 days.
    /// </summary>
    public void CalculateFoodDaysRemaining()
    {
        if (SceneReferenceController.SR.crewManager.allCrew.Count > 0)
        {
            float dailyFoodProductionAfterConsumption = foodProducedPerDay - foodConsumedPerDay;

            int daysRemaining = (int)Mathf.Floor((int)SceneReferenceController.SR.resourceController.TotalFood / Mathf.Abs(dailyFoodProductionAfterConsumption));

            // A zero or positive net means stock never runs down, so int.MaxValue replaces the
            // division result.
            if (dailyFoodProductionAfterConsumption >= 0f)
            {
                daysRemaining = int.MaxValue;
            }

            FoodDaysRemaining = daysRemaining;
        }
    }
}
