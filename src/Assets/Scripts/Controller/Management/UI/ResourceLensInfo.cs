using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A row of the resource lens panel: which resource (as ResourceType and ResourceCategory numbers) and how much there is.</summary>
public class ResourceLensInfo : MonoBehaviour
{
    public TMP_Text resourceAmount;
    public TMP_Text resourceName;
    public Image icon;
    public Image backgroundImage;
    public Image fillImage;
    public int resourceType;
    public int resourceCategory;
}
