/*
 * Holds the parts of a construction material row and its Inspector colours for the normal state
 * and for when resources are short.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingPlacementMaterialItem : MonoBehaviour
{
    public Image backgroundImage;
    public Image resourceIcon;
    public Text resourceAmountText;

    [Header("Colours")]
    public Color defaultColor;
    public Color defaultIconColor;
    public Color defaultResourceAmountColor;
    public Color notEnoughResourcesBackgroundColor;
    public Color notEnoughResourcesColor;
}
