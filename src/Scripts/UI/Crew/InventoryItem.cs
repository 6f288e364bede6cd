/*
 * Provides a general inventory row that can represent many kinds of data, such as an animal, crew,
 * unit, submarine, point of interest, resource, expedition object or message. It keeps loose lists
 * of texts, images, buttons and objects for prefabs to fill. It also holds selection, highlight,
 * lock and colour state, and can pin its message through the menu controller.
 */
#region

using System;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#endregion

public class InventoryItem : MonoBehaviour
{
    public bool inUse;
    [Header("Inventory Data")]
    [HideInInspector] public AnimalInstance animal;
    [HideInInspector] public Crew crew;
    [HideInInspector] public ControllableUnit controllableUnit;
    [HideInInspector] public DestroyedSubmarine destroyedSubmarine;
    [HideInInspector] public PointOfInterest pointOfInterest;
    [HideInInspector] public Resource resource;
    [HideInInspector] public ExpeditionObject expeditionObjectReferance;
    [HideInInspector] public AnimalTypes animalType;
    [HideInInspector] public AnimalTypeListing animalTypeListing;
    [HideInInspector] public AnimalInstance animalInstance;
    public MessageObject message;

    [Header("Inventory References")]
    public List<TextMeshProUGUI> textItemsTMP;

    public List<Text> textItems;
    public List<Image> imagesItems;
    public List<Button> buttons;
    public List<GameObject> gameObjects;
    public List<GroupedUIImages> groupedUIItems;
    public Text inventoryItemTextToChangeColour;
    public Image inventoryItemImage;
    public Text genericInventoryItemNumberText;
    public Button inventoryItemSelectionButton;
    public SharedButtonBehaviour inventoryItemSelectionButtonBehavior;
    public GameObject inventoryItemHighlight;
    public GameObject greyedOutGameObject;
    public EventTrigger eventTrigger;
    public int stackedNum;

    public bool isLocked;
    public bool requiresTextColourChange;
    public Color defaultColour;
    public Color selectedColor;
    /// <summary>
    /// message must be set before this is called. After pinning, the tooltip is closed and the
    /// messaging layouts are rebuilt so the pinned message appears in its new place.
    /// </summary>
    public void PinMessage()
    {
        message.PinMessage();
        SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RebuildLayouts();
    }
    /// <summary>
    /// Serializable lets Unity show a list of image groups in the Inspector, which it cannot do
    /// with a list of lists directly.
    /// </summary>
    [Serializable]
    public struct GroupedUIImages
    {
        public List<Image> groupedImages;

    }
}
