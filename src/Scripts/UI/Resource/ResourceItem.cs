/*
 * Holds references for one resource row: buttons to lower or raise the maximum capacity and to
 * manufacture, the name, capacity and image, lists of objects and texts for input and output
 * resources and their counts, and the output ProductionResource.
 */
#region

using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class ResourceItem : MonoBehaviour
{
    [Header("General References")] public Button decreaseMaximumResourceCapacity;

    public Button increaseMaximumResourceCapacity;
    public Button manufactureResource;
    public Text resourceName;
    public Text resourceMaximumCapacity;
    public Image resourceImage;

    public List<GameObject> inputResourceGameObjects;

    public List<GameObject> inputResourceGameObjectsForOutputResource;

    public List<Text> inputResourceNameTextList;

    public List<Text> outputResourcesTextList;

    public List<Text> outputResourceCountList;

    public List<Text> inputResourceCountTextList;

    public ProductionResource outputResource;
}
