/*
 * Holds inspector references and values for one building selection entry: an angle with lower and
 * upper bounds, an active flag, its image, highlight, two shared button behaviours and name text.
 */
using UnityEngine;
using UnityEngine.UI;
public class ConsoleBuildingSelectionItem : MonoBehaviour
{
    [Header("Controller Boundary Angles")]
    public float buildingItemAngle;
    public float buildingItemLowerBoundary;
    public float buildingItemHigherBoundary;

    public bool isActive;

    [Header("UI Elements & Buttons")]
    public Image buildingImage;
    public GameObject selectionItemHighlightImage;
    public SharedButtonBehaviour selectionItemSharedButtonBehaviour,selectionItemLineDividerButtonBehaviour;

    public Text buildingNameText;
}
