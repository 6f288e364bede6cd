/*
 * Grants or takes a resource by the signed outcomeAmount, and handles food separately from other
 * resource types. IsRequirementsMet checks whether a cost can be paid and sets
 * optionAvailabilityText and hasFailedRequirements for the option. TriggerOutcome applies the
 * change, sets localized reward text and picks a sprite from the prefab manager's resource prefab
 * list.
 */
using System;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Serialization;

public class ResourceOutcome : EventOutcome
{
    public ResourceType resourceType;

    public override bool IsRequirementsMet()
    {
        optionAvailabilityText = LocalizationManager.Localize("_IsSelectableOutcomes");
        hasFailedRequirements = false;

        // Either food type is checked against both high and low quality stock, each on its own.
        if (resourceType == ResourceType.LowQualityFood || resourceType == ResourceType.HighQualityFood)
        {
            // Negated so a cost of -20 becomes a requirement of 20.
            var foodAmount = outcomeAmount * -1;
            // One list is reused for both checks and cleared after each, so each call sees a
            // single entry.
            var requiredResources = new List<ResourceCapacity>(0);

            //get HQ food first
            var resourceCap = new ResourceCapacity()
                { resourceType = ResourceType.HighQualityFood, amount = foodAmount };
            requiredResources.Add(resourceCap);

            var hasHQ = SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources);
            requiredResources.Clear();

            //get LQ food
            resourceCap = new ResourceCapacity() { resourceType = ResourceType.LowQualityFood, amount = foodAmount };
            requiredResources.Add(resourceCap);

            var hasLQ = SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources);
            requiredResources.Clear();

            // Stocks are not summed: 15 high quality and 10 low quality fail a cost of 20.
            if (hasHQ || hasLQ)
                return true;

            optionAvailabilityText = LocalizationManager.Localize("_FailedRequirementInsufficientResourcesText");
            hasFailedRequirements = true;
            return false;
        }

        // For other types only costs are checked; zero or positive amounts pass.
        if (outcomeAmount < 0)
        {
            var ResourceAmount = outcomeAmount * -1;
            var resourceCap = new ResourceCapacity() { resourceType = resourceType, amount = ResourceAmount };
            var requiredResources = new List<ResourceCapacity>(0);
            requiredResources.Add(resourceCap);
            
            // hasFailedRequirements is the negation of the same check the method returns, so the
            // flag and the result agree.
            hasFailedRequirements = !SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources);
            if (hasFailedRequirements)
            {
                optionAvailabilityText = LocalizationManager.Localize("_FailedRequirementInsufficientResourcesText");
            }
            return SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources);
        }

        return true;
    }


    public override void TriggerOutcome(string eventName)
    {
        if (resourceType == ResourceType.LowQualityFood || resourceType == ResourceType.HighQualityFood)
        {
            // Food gains go through AddResource with the configured type. Losses go through
            // DeductFood with the magnitude, e.g. -20 deducts 20, and resourceType is not passed
            // to it.
            if (outcomeAmount >= 0)
            {
                outcomeDescription = LocalizationManager.Localize("_ResourceAddedFoodReward");
                SceneReferenceController.SR.resourceController.AddResource((int)resourceType, outcomeAmount);                
            }
            else
            {
                outcomeDescription = LocalizationManager.Localize("_ResourceRemovedFoodReward");
                SceneReferenceController.SR.resourceController.DeductFood(Math.Abs(outcomeAmount));
            }

            // Food uses a fixed entry of resourcePrefabs for its sprite rather than a lookup by
            // type.
            defaultSpriteForMissionRewards =
                SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[14]
                    .resourceSprite;
        }
        else
        {
            if (outcomeAmount >= 0)
            {
                outcomeDescription = string.Format(LocalizationManager.Localize("_ResourceAddedMissionReward"),
                    resourceType.ToString().ToUpper());
            }
            else
            {
                outcomeDescription = string.Format(LocalizationManager.Localize("_ResourceRemovedMissionReward"),
                    resourceType.ToString().ToUpper());
            }

            // The signed amount is passed as is, negative included.
            SceneReferenceController.SR.resourceController.AddResource((int)resourceType, outcomeAmount);
            // The sprite index comes from GetIndex. An out-of-range index is logged and rethrown
            // after the resource change has already been applied.
            try
            {
                defaultSpriteForMissionRewards =
                    SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[
                            SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(
                                resourceType, false)]
                        .resourceSprite;
            }
            catch (IndexOutOfRangeException ex)
            {
                Debug.Log("Resource not in prefab list" + ex.Data);
                throw;
            }
        }
    }
}
