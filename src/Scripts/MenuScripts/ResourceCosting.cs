using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>One line of a building's cost on the selection wheel: the resource's icon and the amount.</summary>
public class ResourceCosting : MonoBehaviour
{
    public Image resourceIcon;
    public TMP_Text costText;

    public void UpdateCostUI(ResourceType resourceType, string cost)
    {
        if (resourceIcon != null) resourceIcon.sprite = UIStyle.Instance.GetResourceSprite(resourceType);
        if (costText != null) costText.text = cost;
    }
}
