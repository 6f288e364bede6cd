/*
 * Binds tooltip texts to (resource, attribute) pairs and keeps them current. Subscribing a model
 * hooks its AttributeChanged once and writes its values at once, and each later change rewrites
 * all four of that model's texts, skipping pairs whose text is missing or destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;

// The resource models the tooltips show, and the tooltip texts bound to their attributes; a subscribed model writes its
// values into its registered texts.
public class ResourceUIManager
{
    public List<ResourceModel> resourceModels = new List<ResourceModel>();
    public ResourceType currentActiveResource;

    readonly Dictionary<(ResourceType, ResourceAttributeType), TextMeshProUGUI> uiElements = new Dictionary<(ResourceType, ResourceAttributeType), TextMeshProUGUI>();
    readonly HashSet<ResourceModel> subscribedModels = new HashSet<ResourceModel>();

    /// <summary>
    /// Null entries are passed over, and no match gives null.
    /// </summary>
    public ResourceModel GetResourceModel(ResourceType resourceType) => resourceModels.FirstOrDefault(x => x != null && x.ResourceType == resourceType);

    /// <summary>
    /// Registering a pair again replaces its earlier text.
    /// </summary>
    public void RegisterUIElement(ResourceType resourceType, ResourceAttributeType attributeType, TextMeshProUGUI text) => uiElements[(resourceType, attributeType)] = text;

    public void SubscribeToModel(ResourceModel resourceModel)
    {
        if (resourceModel == null) return;
        // HashSet.Add is false for a model already subscribed, so the handler is never attached
        // twice, though the texts are still refreshed.
        if (subscribedModels.Add(resourceModel)) resourceModel.AttributeChanged += OnAttributeChanged;
        UpdateUIElements(resourceModel);
    }

    public void UnSubscribeToModel(ResourceModel resourceModel) { if (subscribedModels.Remove(resourceModel)) resourceModel.AttributeChanged -= OnAttributeChanged; }

    /// <summary>
    /// The changed attribute is ignored; every text of the model is rewritten.
    /// </summary>
    void OnAttributeChanged(ResourceModel resourceModel, ResourceAttributeType attributeType) => UpdateUIElements(resourceModel);

    void UpdateUIElements(ResourceModel resourceModel)
    {
        // With "0.##", 2.456 shows as 2.46 and 3 as 3; days keep one decimal.
        SetText(resourceModel.ResourceType, ResourceAttributeType.GatherRate, resourceModel.GatherRate.ToString("0.##"));
        SetText(resourceModel.ResourceType, ResourceAttributeType.ConsumptionRate, resourceModel.ConsumptionRate.ToString("0.##"));
        SetText(resourceModel.ResourceType, ResourceAttributeType.DaysRemaining, resourceModel.DaysRemaining.ToString("0.#"));
        SetText(resourceModel.ResourceType, ResourceAttributeType.LensTotal, resourceModel.LensAmount.ToString());
    }

    void SetText(ResourceType resourceType, ResourceAttributeType attributeType, string value)
    {
        // A text object that has been destroyed also compares equal to null here.
        if (uiElements.TryGetValue((resourceType, attributeType), out TextMeshProUGUI text) && text != null) text.text = value;
    }
}
