/*
 * Shows one tech tree item and switches its visuals between hidden, available and unlocked states.
 * Each state method first shows or hides the whole parent object from currentItem, writes a fixed
 * status word and pushes the state to the connection slots. It then turns on that state's object
 * list and turns off the other two. Hover and selection toggle their own lists independently, and
 * selecting also forwards currentItem to the tech tree menu controller. Setting ItemNameString
 * stores the name and copies it into the name texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TechTreeUIObject : MonoBehaviour
{
    [Tooltip("The ID of the Tech Tree item.")]
    [Header("Item Data")]
    public int itemID;

    public List<TechTreeItem> previousItemID;

    [Tooltip("List of UI text elements to display the item name.")]
    [SerializeField]
    private List<Text> itemNameTexts = new List<Text>();

    /// <summary>
    /// Must be set before any Activate*UI or ActivateSelected call, since ShowHideItem and the menu
    /// controller read it.
    /// </summary>
    [HideInInspector]
    public TechTreeItem currentItem;
	
    /*
     * GameObject activation lists
     */
    [Tooltip("List of objects to display when the item is in a selected state.")]
    [Header("Hover/Selected/Locked/Unlocked GameObjects")]
    [SerializeField]
    private List<GameObject> selectedGameobjects = new List<GameObject>();
    [Tooltip("List of objects to display when the item is in a hovered state.")]
    [SerializeField]
    private List<GameObject> hoveredGameobjects = new List<GameObject>();
    [Tooltip("List of objects to display when the item is in a locked state.")]
    [SerializeField]
    private List<GameObject> lockedGameobjects = new List<GameObject>();
    [Tooltip("List of objects to display when the item is in an unlocked state.")]
    [SerializeField]
    private List<GameObject> unlockedGameobjects = new List<GameObject>();
    [Tooltip("List of objects to display when the item is in an unlocked state.")]
    [SerializeField]
    private List<GameObject> hiddenGameObjects = new List<GameObject>();

    [Tooltip("The transform of the UI object.")]
    [Header("UI General")]
    public RectTransform rectTransform;
    public GameObject parentObject;
    [Tooltip("The UI image of the tech tree UI object.")]
    public Image itemImage;
    public Image tutorialHighlightImage;
    [Tooltip("The button that determins if this UI object is selected.")]
    public Button button;
    public Text costText;
    public Text statusText;

    /*
     * Sprites to visualise a tech tree item type
     */
    [Header("Tech Tree Item Type Images")]
    [Tooltip("The sprite to represent building upgrades.")]
    public Sprite buildingItemSprite;
    [Tooltip("The sprite to represent vehicle upgrades.")]
    public Sprite upgradeItemSprite;
    [Tooltip("The sprite to represent genetic upgrades.")]
    public Sprite geneticItemSprite;

    public SharedButtonBehaviour sharedButtonBehaviour;

    [Header("Connections")] 
    public List<TechTreeConnection> techTreeConnections = new List<TechTreeConnection>();

    public RectTransform inputRectTransform;
    public RectTransform outputRectTransform;

    private string itemNameString;
    
    public string ItemNameString
    {
        get
        {
            return itemNameString;
        }
        set
        {
            itemNameString = value;
            
            // Assigning the property is what updates the visible texts; writing the field directly
            // would leave them unchanged.
            SetText(value);
        }
    }

    /// <summary>
    /// Activated when game starts and tech tree item is hidden
    /// </summary>
    public void ActivateHiddenUI()
    {
        // Runs first, so the parent object's visibility follows HiddenInTechTree whatever state is
        // shown next. An item not marked hidden stays visible even here.
        ShowHideItem();
        
        // The status words are plain strings, not localization keys.
        statusText.text = "Hidden";
        SetTechTreeSlotsState(TechTreeSlotStates.Hidden);

        foreach (GameObject hiddenGameObject in hiddenGameObjects)
        {
            hiddenGameObject.SetActive(true);
        }

        foreach (GameObject lockedGameobject in lockedGameobjects)
        {
            lockedGameobject.SetActive(false);
        }

        foreach (GameObject unlockedGameobject in unlockedGameobjects)
        {
            unlockedGameobject.SetActive(false);
        }
    }

    /// <summary>
    /// Activated when game starts and tech tree item is unlocked
    /// </summary>
    public void ActivateUnlockedUI()
    {
        ShowHideItem();
        
        statusText.text = "Unlocked";
        SetTechTreeSlotsState(TechTreeSlotStates.unlocked);

        foreach (GameObject lockedGameobject in lockedGameobjects)
        {
            lockedGameobject.SetActive(false);
        }

        foreach(GameObject hiddenGameObject in hiddenGameObjects)
        {
            hiddenGameObject.SetActive(false);
        }

        foreach (GameObject unlockedGameobject in unlockedGameobjects)
        {
            unlockedGameobject.SetActive(true);
        }
    }

    /// <summary>
    /// Activated when game starts and tech tree item is locked, but available
    /// </summary>
    public void ActivateAvailableUI()
    {
        ShowHideItem();
        
        statusText.text = "Available";
        SetTechTreeSlotsState(TechTreeSlotStates.available);

        foreach (GameObject hiddenGameObject in hiddenGameObjects)
        {
            hiddenGameObject.SetActive(false);
        }

        foreach (GameObject unlockedGameobject in unlockedGameobjects)
        {
            unlockedGameobject.SetActive(false);
        }

        foreach (GameObject lockedGameobject in lockedGameobjects)
        {
            lockedGameobject.SetActive(true);
        }
    }

    /// <summary>
    /// Activate/Deactivae name highlight. Uses a shared behaviour
    /// </summary>
    /// <param name="active">Turns on highlight</param>
    public void ActivateNameHighlight(bool active)
    {
        foreach (GameObject hoverGameObject in hoveredGameobjects)
        {
            hoverGameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Activate/Deaactivate item panel. Also uses a shared behaviour to set text in infopanel
    /// </summary>
    /// <param name="active">True = shows</param>
    public void ActivateSelected(bool active)
    {
        foreach (GameObject selectedGameObject in selectedGameobjects)
        {
            selectedGameObject.SetActive(active);
        }

        // The menu controller is told about currentItem on deselect as well as on select, since
        // this call runs for both values of active.
        SceneReferenceController.SR.menuController.menuControllerTechTree.OnClickButton(currentItem);
    }

    /// <summary>
    /// Set's the name of the UI element.
    /// </summary>
    /// <param name="stringValue">Value to set</param>
    private void SetText(string stringValue)
    {

        // Every entry gets the same string, but the check reads the first entry's active state
        // each time. An inactive first text leaves all entries unchanged, and an empty list does
        // nothing.
        for (int i = 0; i < itemNameTexts.Count; i++)
        {
            if (itemNameTexts[0].gameObject.activeSelf == true)
            {

                itemNameTexts[i].text = stringValue;
            }
        }
    }

    /// <summary>
    /// Sets the tech tree slot state for the UI element
    /// </summary>
    /// <param name="techTreeSlotStates">The state to set the item.</param>
    public void SetTechTreeSlotsState(TechTreeSlotStates techTreeSlotStates)
    {
        for (int i = 0; i < techTreeConnections.Count; i++)
        {
            for (int j = 0; j < techTreeConnections[i].connectionTechTreeSlots.Count; j++)
            {
                // The last slot of each connection is skipped. With 3 slots, indexes 0 and 1 take
                // the state and index 2 keeps its own; a connection with one slot is left
                // untouched.
                if (j == techTreeConnections[i].connectionTechTreeSlots.Count - 1)
                {
                    break;
                }
                techTreeConnections[i].connectionTechTreeSlots[j].TechTreeSlotState = techTreeSlotStates;
            }
        }
    }

    public void ShowHideItem()
    {
        // A hidden item deactivates its whole parent object, children included.
        parentObject.SetActive(!currentItem.HiddenInTechTree);
    }
}
