/*
 * Holds the inspector-assigned references for one resource row: its name, amount, texts, icon and
 * event trigger. It has no behaviour of its own.
 */
using System;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResourceListingBehaviour : MonoBehaviour
{
    [Header("Resource Name")] public string resourceName;
    [Header("Resource Name Text Object")] public Text resourceNameText;
    public LocalizedText localizedText;
    public int resourceAmount;
    public Text resourceAmountText;
    public Image resourceIcon;
    [HideInInspector] public MenuControllerResources menuControllerResources;
    public EventTrigger resourceEventTrigger;
}
