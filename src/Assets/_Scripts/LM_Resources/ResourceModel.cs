using System;

/// <summary>
/// The figures the resource tooltips and lenses show for one resource type. Each change raises AttributeChanged with the
/// matching ResourceAttributeType, so the UI registered for it (ResourceUIManager) can refresh its text.
/// </summary>
public class ResourceModel
{
    public event Action<ResourceModel, ResourceAttributeType> AttributeChanged;

    public ResourceType ResourceType { get; }

    float gatherRate, consumptionRate, daysRemaining;
    int lensAmount;

    public ResourceModel(ResourceType resourceType) { ResourceType = resourceType; }

    public float GatherRate { get => gatherRate; set => Set(ref gatherRate, value, ResourceAttributeType.GatherRate); }
    public float ConsumptionRate { get => consumptionRate; set => Set(ref consumptionRate, value, ResourceAttributeType.ConsumptionRate); }
    public float DaysRemaining { get => daysRemaining; set => Set(ref daysRemaining, value, ResourceAttributeType.DaysRemaining); }
    public int LensAmount { get => lensAmount; set { if (lensAmount == value) return; lensAmount = value; AttributeChanged?.Invoke(this, ResourceAttributeType.LensTotal); } }

    /// <summary>The value of an attribute, as the UI registered for it shows it.</summary>
    public float GetAttribute(ResourceAttributeType attribute) => attribute switch
    {
        ResourceAttributeType.GatherRate => gatherRate,
        ResourceAttributeType.ConsumptionRate => consumptionRate,
        ResourceAttributeType.DaysRemaining => daysRemaining,
        _ => lensAmount,
    };

    void Set(ref float field, float value, ResourceAttributeType attribute)
    {
        if (field == value) return;
        field = value;
        AttributeChanged?.Invoke(this, attribute);
    }
}
