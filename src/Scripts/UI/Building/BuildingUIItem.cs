/*
 * Holds references to a building entry's name text and its droneReassingmentButton.
 */
#region

using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class BuildingUIItem : MonoBehaviour
{
    [Header("General References")] public Text buildingNameText;

    public Button droneReassingmentButton;
}
