/*
 * Shows expedition destinations either as markers on the exploration map or as rows in a list,
 * depending on showOnMap. CreateInventory hides pooled slots beyond the new list, clears
 * inventorySlots and repopulates slots by index, reusing pooled ones first.
 * PopulateInventoryUIElements resolves each data object to an expedition object, gets its icon and
 * colours from FindExpeditionColorAndIcon through three shared fields, fills the chosen layout and
 * rewires click and hover listeners. Those listeners keep the selected and hovered objects and
 * raise the matching events, and the highlight is re-synced to the selection on each populate.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExpeditionInventory : MonoBehaviour, IInventorySharedFunctionality
{
    [Header("Inventory Variables")]
    public InventoryBase inventoryBase;
    /// <summary>
    /// Chooses the layout: map markers positioned through the exploration menu, or list rows with
    /// names and biome unlock counts.
    /// </summary>
    [SerializeField] private bool showOnMap = default;
    /// <summary>
    /// Written by the slot listeners before each event is raised, so event handlers can read the
    /// selected or hovered object here.
    /// </summary>
    [HideInInspector] public ExpeditionObject currentlySelectedExpeditionObject;
    [HideInInspector] public ExpeditionObject currentlyHoveredExpeditionObject;

    [Header("Colors")]
    [SerializeField] private Color inactiveGrayColor;
    [SerializeField] private Color activeWhiteColor;

    /// <summary>
    /// These three fields are scratch values set by FindExpeditionColorAndIcon and read straight
    /// after for the same slot, so they only hold the last populated object's look.
    /// </summary>
    private Color currentExpeditionItemColor;
    private Color currentExpeditionItemDarkColor;
    private Sprite currentExpeditionItemIcon;
    
    /// <summary>
    /// Size range of the small deposit marker, interpolated by zoom in the three-argument
    /// SetIconScale.
    /// </summary>
    Vector2 minSize = new Vector2(8, 8);
    Vector2 maxSize = new Vector2(20, 20);

    private const int minZoom = 1;
    /// <summary>
    /// Above this zoom every deposit shows the large marker; below it the small marker grows from
    /// minSize at zoom 1 to maxSize at this value.
    /// </summary>
    private const int maxZoom = 3;

    #region Events
    /// <summary>
    /// The events carry EventArgs.Empty, so handlers must read currentlySelectedExpeditionObject or
    /// currentlyHoveredExpeditionObject to learn which object changed.
    /// </summary>
    [HideInInspector] public event System.EventHandler onHoveredEventHandler;
    [HideInInspector] public event System.EventHandler onUnHoveredEventHandler;
    [HideInInspector] public event System.EventHandler onSelectedEventHandler;
    [HideInInspector] public event System.EventHandler onUnSelectedEventHandler;
    #endregion
    #region Inventory Methods
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        //if the total inventory is less than the previous inventory refesh of the open  disable those slots

        for (int i = 0; i < inventoryBase.queuedSlots.Count; i++)
        {
            // Pooled slots past the new list length are hidden along with their highlight, so a
            // shorter list leaves no stale rows or map markers.
            if (i >= objectList.Count)
            {
                inventoryBase.queuedSlots[i].inventoryItemHighlight.SetActive(false);
                inventoryBase.queuedSlots[i].gameObject.SetActive(false);
            }
        }
        //refresh the inventory so it is empty of the last item
        inventoryBase.inventorySlots.Clear();


        //Only open slots that are need for the objects wanting to be shown

        //for each item to be displayed
        for (int i = 0; i < objectList.Count; i++)
        {
            //does the slot already exist?
            if (inventoryBase.queuedSlots.Count > i)
            {
                //get and populate the inventory
                InventoryItem newInventoryItem = inventoryBase.GetInventoryItem(i);

                PopulateInventoryUIElements(newInventoryItem, objectList[i], i);
            }
            else
            {
                //create the slot and add data
                InventoryItem newInventoryItem = inventoryBase.CreateInventorySlot(objectList[i]);

                PopulateInventoryUIElements(newInventoryItem, objectList[i], i);
            }

            
        }

        // When the refresh leaves no slots, selection and hover are reset so they point at nothing
        // that is no longer shown; no events are raised for this reset.
        if(inventoryBase.inventorySlots.Count <= 0)
        {
            currentlySelectedExpeditionObject = null;
            currentlyHoveredExpeditionObject = null;
        }
        return inventoryBase.listOfInventoryItems;
    }
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object dataObject, int inventoryIndex)
    {
        // Slot index captured by the click and hover listeners below.
        int i = inventoryIndex;
        inventoryItem.expeditionObjectReferance = SceneReferenceController.SR.explorationManager.FindExpeditionObjectReferance(dataObject, false);
        
        // With no matching expedition object the method returns before touching visuals or
        // listeners, so the slot keeps the content and handlers from its last use.
        if(inventoryItem.expeditionObjectReferance == null)
        {
            return;
        }

        // Must run first, since it sets the icon and colour fields read by both layouts and by
        // SetIconScale.
        FindExpeditionColorAndIcon(inventoryItem.expeditionObjectReferance.expeditionDestinationObjectType ,inventoryItem.expeditionObjectReferance.resourceCategory, inventoryItem.expeditionObjectReferance.resourceType);
        #region Populate Based On ShowOnMap
        //Populate objects based on whether show on map is true or false
        if (showOnMap)
        {
            inventoryItem.imagesItems[0].color = currentExpeditionItemColor;

            foreach (Image image in inventoryItem.groupedUIItems[1].groupedImages)
            {
                image.color = currentExpeditionItemDarkColor;
            }

            foreach (Image image in inventoryItem.groupedUIItems[2].groupedImages)
            {
                image.color = currentExpeditionItemColor;
            }

            // The active marker shows only while a submarine is assigned and its expedition is
            // running; a null AssignedSub short-circuits before the module is read.
            inventoryItem.gameObjects[0].SetActive(inventoryItem.expeditionObjectReferance.AssignedSub != null && inventoryItem.expeditionObjectReferance.AssignedSub.explorationSubmarineModule.expeditionActive);

            // The two-argument overload: non-small destinations show the icon at 42x42, small
            // deposits hide the grouped images and use 24x24.
            SetIconScale(inventoryItem);

            // Moves this slot's game object to the expedition object's world position on the map.
            SceneReferenceController.SR.menuController.menuControllerExploration.ShowObjectOnMap(inventoryItem.expeditionObjectReferance.transform.position, inventoryItem.gameObject);
        }
        else
        {
            inventoryItem.gameObjects[1].SetActive(inventoryItem.expeditionObjectReferance.AssignedSub != null && inventoryItem.expeditionObjectReferance.AssignedSub.explorationSubmarineModule.expeditionActive);

            // The same name goes into two text elements coloured white and black, and images 2 and
            // 3 likewise get the same icon in colour and in black.
            inventoryItem.textItems[0].text = LocalizationManager.Localize(inventoryItem.expeditionObjectReferance.ExpeditionNameKey);
            inventoryItem.textItems[1].text = LocalizationManager.Localize(inventoryItem.expeditionObjectReferance.ExpeditionNameKey);
            inventoryItem.textItems[0].color = activeWhiteColor;
            inventoryItem.textItems[1].color = Color.black;

            inventoryItem.imagesItems[0].color = currentExpeditionItemDarkColor;
            inventoryItem.imagesItems[1].color = currentExpeditionItemColor;
            inventoryItem.imagesItems[2].color = currentExpeditionItemColor;
            inventoryItem.imagesItems[3].color = Color.black;

            inventoryItem.imagesItems[2].sprite = currentExpeditionItemIcon;
            inventoryItem.imagesItems[3].sprite = currentExpeditionItemIcon;

            if(inventoryItem.expeditionObjectReferance.expeditionDestinationObjectType == ExpeditionDestinationObjectType.Biome)
            {
                inventoryItem.textItems[2].color = activeWhiteColor;
                inventoryItem.textItems[3].color = Color.black;


                // Biome rows show unlock progress out of a fixed 3; a biomeUnlockAmount of 2 shows
                // "2/3" in both elements.
                inventoryItem.textItems[2].text = string.Format("{0}/3", inventoryItem.expeditionObjectReferance.destinationBiomeScriptableObject.biomeUnlockAmount);
                inventoryItem.textItems[3].text = string.Format("{0}/3", inventoryItem.expeditionObjectReferance.destinationBiomeScriptableObject.biomeUnlockAmount);
            }
            else
            {
                // Other destination types blank the count so a reused slot does not keep a biome's
                // progress.
                inventoryItem.textItems[2].text = "";
                inventoryItem.textItems[3].text = "";
            }
        }
        #endregion

        #region Add Listeners To Inventory Button
        //remove all previous listeners
        inventoryItem.inventoryItemSelectionButton.onClick.RemoveAllListeners();
        // Listeners are removed first because slots are reused; without that, each refresh would
        // stack another handler and one click would toggle the selection several times.
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(() =>
        {
            int tempI = i;

            //if they are sharing the same inventory we want to deselect the currently selected item

            if (inventoryBase.inventorySlots[tempI].expeditionObjectReferance == currentlySelectedExpeditionObject)
            {
                currentlySelectedExpeditionObject = null;
                onUnSelectedEventHandler?.Invoke(this, System.EventArgs.Empty);
            }
            else
            {
                // The selection is stored before the event is raised, so handlers already see the
                // new object.
                currentlySelectedExpeditionObject = inventoryBase.inventorySlots[tempI].expeditionObjectReferance;
                inventoryBase.SelectInventoryItem(inventoryIndex);
                onSelectedEventHandler?.Invoke(this, System.EventArgs.Empty);
            }
        });


        //Remove all previous pointer events
        inventoryItem.inventoryItemSelectionButtonBehavior.OnPointerEnterEvent.RemoveAllListeners();
        inventoryItem.inventoryItemSelectionButtonBehavior.OnPointerEnterEvent.AddListener(() =>
        {
            int tempI = i;
            // Hover also looks up the slot at event time and stores its object before raising the
            // hovered event.
            currentlyHoveredExpeditionObject = inventoryBase.inventorySlots[tempI].expeditionObjectReferance;

            onHoveredEventHandler?.Invoke(this, System.EventArgs.Empty);
        });

        inventoryItem.inventoryItemSelectionButtonBehavior.OnPointerExitEvent.RemoveAllListeners();
        inventoryItem.inventoryItemSelectionButtonBehavior.OnPointerExitEvent.AddListener(() =>
        {


            // Leaving any slot clears the hover, whichever object it held.
            currentlyHoveredExpeditionObject = null;
            onUnHoveredEventHandler?.Invoke(this, System.EventArgs.Empty);
        });
        #endregion

        #region Highlight Inventory Item
        //Highlight the inventory item if it is selected.
        if (currentlySelectedExpeditionObject != null && currentlySelectedExpeditionObject == inventoryItem.expeditionObjectReferance)
        {
            inventoryBase.HighlightSelectedInventoryItem(inventoryIndex);
        }
        else
        {
            inventoryBase.DisableHighlightAtIndex(inventoryIndex);
        }
        #endregion       
    }

    #region Populate Helper Methods
    /// <summary>
    /// Non-small destinations show the icon on every grouped image and get a 42x42 marker; small
    /// deposits hide those images and shrink it to 24x24.
    /// </summary>
    public void SetIconScale(InventoryItem inventoryItem)
    {
        //Slightly downscale small resource deposit icon for map
        if (inventoryItem.expeditionObjectReferance.expeditionDestinationObjectType != ExpeditionDestinationObjectType.SmallResourceDeposit)
        {
            foreach (Image image in inventoryItem.groupedUIItems[0].groupedImages)
            {
                image.sprite = currentExpeditionItemIcon;
                image.gameObject.SetActive(true);
            }

            inventoryItem.gameObjects[1].GetComponent<RectTransform>().sizeDelta = new Vector2(42, 42);
        }
        else
        {
            foreach (Image image in inventoryItem.groupedUIItems[0].groupedImages)
            {
                image.gameObject.SetActive(false);
            }

            inventoryItem.gameObjects[1].GetComponent<RectTransform>().sizeDelta = new Vector2(24, 24);
        }
    }

    /// <summary>
    /// Zoom-aware variant: the large marker shows for non-small deposits, when zoom exceeds 3, or
    /// when the slot is selected; otherwise the small marker shows and is scaled by zoom.
    /// </summary>
    public void SetIconScale(InventoryItem inventoryItem, bool selected, float zoom)
    {

        bool lgDeposit = inventoryItem.expeditionObjectReferance.expeditionDestinationObjectType != ExpeditionDestinationObjectType.SmallResourceDeposit;
        bool aboveMaxZoom = zoom > maxZoom;

        // large deposit, zoomed in far enough or selected
        bool isShowingLg = lgDeposit || aboveMaxZoom || selected;

        inventoryItem.gameObjects[1].SetActive(isShowingLg);
        inventoryItem.gameObjects[2].SetActive(!isShowingLg);

        if (!isShowingLg)
        {
            // InverseLerp clamps to 0..1, so zoom 2 gives t = 0.5 and a 14x14 marker, and zoom 1
            // or lower gives 8x8.
            float t = Mathf.InverseLerp(1, maxZoom, zoom);

            inventoryItem.gameObjects[2].GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(minSize, maxSize, t);
        }
    }

    #region Set Colors
    /// <summary>
    /// Sets the three shared icon and colour fields from the destination type; a type with no case
    /// leaves the previous object's values in place.
    /// </summary>
    private void FindExpeditionColorAndIcon(ExpeditionDestinationObjectType expeditionType, ResourceCategory resourceCategory, ResourceType resourceType)
    {
        switch (expeditionType)
        {
            case ExpeditionDestinationObjectType.Biome:
                currentExpeditionItemIcon = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[17];
                currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[3];
                currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[3];
                break;
            case ExpeditionDestinationObjectType.Habitat:
                currentExpeditionItemIcon = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[18];
                currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[4];
                currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[4];
                break;
            case ExpeditionDestinationObjectType.LargeResouceDeposit:


                // Fuel is tested before the specific resource types, so a fuel deposit always gets
                // the fuel colour and its resource prefab sprite.
                if (resourceCategory == ResourceCategory.Fuel)
                {
                    // The sprite comes from the resource prefab found through GetIndex for this
                    // resource type.
                    currentExpeditionItemIcon = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceType, false)].resourceSprite;
                    currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[2];
                    currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[2];
                }
                else if (resourceType == ResourceType.HydroCurrent)
                {
                    currentExpeditionItemIcon = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[2];
                    currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[2];
                    currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[2];
                }
                else if (resourceType == ResourceType.OxygenCollection)
                {
                    currentExpeditionItemIcon = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[3];
                    currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[5];
                    currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[5];
                }
                else
                {
                    currentExpeditionItemIcon = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceType, false)].resourceSprite;
                    currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[1];
                    currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[1];
                }

                break;
            case ExpeditionDestinationObjectType.SmallResourceDeposit:

                if (resourceCategory == ResourceCategory.Fuel)
                {
                    currentExpeditionItemIcon = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceType, false)].resourceSprite;
                    currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[2];
                    currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[2];
                }
                else
                {
                    currentExpeditionItemIcon = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceType, false)].resourceSprite;
                    currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[1];
                    currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[1];
                }

                // Small deposits get a partly transparent colour, alpha 150/255 (about 0.59),
                // while the dark colour keeps its alpha.
                currentExpeditionItemColor.a = 150f / 255f;

                break;
            case ExpeditionDestinationObjectType.PointOfInterest:
                currentExpeditionItemIcon = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[22];
                currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[0];
                currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[0];
                break;
            case ExpeditionDestinationObjectType.Tumor:
                currentExpeditionItemIcon = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[34];
                currentExpeditionItemColor = SceneReferenceController.SR.resourceController.categoryColours[6];
                currentExpeditionItemDarkColor = SceneReferenceController.SR.resourceController.categoryColoursDark[6];
                break;
        }
    }
    #endregion
    #endregion
    #endregion

}
