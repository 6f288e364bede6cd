/*
 * Fills the exploration submarine list held by an InventoryBase from a list of ControllableUnit
 * and DestroyedSubmarine objects. CreateInventory hides and clears slots past the new count, then
 * reuses or creates a slot per entry and toggles an empty-state panel. PopulateInventoryUIElements
 * sends each entry by runtime type to one of two setup methods. Those methods write text, colours,
 * sprites and crew role icons into fixed indices of the item's UI arrays. The slot lists in
 * inventoryBase are shared state changed by both this class and the base.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

/// <summary>
/// <br /> This class provides the exploration submarine inventory functionality called by the InventoryBase class.
/// <br /> It adheres to IInventorySharedFunctionality interface methods that are used by the InventoryBase class to create the UI list elements and populate them.
/// </summary>
/// <see cref="InventoryBase"/>
/// <seealso cref="InventoryBase"/>
public class SubExplorationInventory : MonoBehaviour, IInventorySharedFunctionality
{
    /// <summary>
    /// Must be assigned before any call, since every method uses it without a null check; its
    /// queuedSlots, inventorySlots and listOfInventoryItems are read and changed here.
    /// </summary>
    public InventoryBase inventoryBase;

    /// <summary>
    /// Shown only when inventorySlots is still empty after CreateInventory has rebuilt the list.
    /// </summary>
    [SerializeField]
    private GameObject noExplorationSubsPanel;

    /// <summary>
    /// idleGrayColor tints the main image of idle subs. assignedWhiteColor tints assigned and
    /// returning subs, plus the status text of idle and destroyed ones. deadRedColor marks
    /// destroyed subs.
    /// </summary>
    [Header("Colors")]
    [SerializeField]
    private Color idleGrayColor;
    [SerializeField]
    private Color assignedWhiteColor;
    [SerializeField]
    private Color deadRedColor;
    [SerializeField]
    private Color generalistColor;
    [SerializeField]
    private Color scientistColor;
    [SerializeField]
    private Color engineerColor;
    [SerializeField]
    private Color explorerColor;

    [Header("Icons")]
    [SerializeField]
    private Sprite generalistIcon;
    [SerializeField]
    private Sprite engineerIcon;
    [SerializeField]
    private Sprite scientistIcon;
    [SerializeField]
    private Sprite explorerIcon;

    
    /// <summary>
    /// <br /> Interface method that adheres the classes functionality to the SharedFunctionality Interface.
    /// <br /> Used by the inventory base class to create the inventory munu lists.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // Remove any references to data/list items beyond the count of object list passed to this method.
        for (int i = 0; i < inventoryBase.queuedSlots.Count; i++)
        {
           // Example: with 5 queued slots and 3 objects, slots 3 and 4 are cleared and hidden
           // here, while slots 0 to 2 stay for reuse in the next loop.
           if (i >= objectList.Count)
            {
                inventoryBase.ClearQueuedSlotItemData(i);

                inventoryBase.queuedSlots[i].gameObject.SetActive(false);
            }
        }

        // Clear the list of current InventoryItems that the base class exposes.
        inventoryBase.inventorySlots.Clear();
        
        // Loop through object list passed to this method, targeting each element of the given class Type T.
        for(int i = 0; i < objectList.Count; i++)
        {
            // Indices below queuedSlots.Count reuse an existing slot, and higher ones get a new
            // slot. With 2 queued slots and 4 objects, i = 0 and 1 are reused and i = 2 and 3 are
            // created. inventorySlots was emptied just above, so the check after this loop only
            // sees slots that these base calls add back.
            if(inventoryBase.queuedSlots.Count > i)
            {
                var inventoryItem = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
            else
            {
                var inventoryItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
        }
        // The panel decision reads inventorySlots, not objectList, so it depends on the base
        // having registered each slot.
        if (inventoryBase.inventorySlots.Count <= 0)
        {
            noExplorationSubsPanel.SetActive(true);
        }
        else
        {
            noExplorationSubsPanel.SetActive(false);
        }

        // The caller receives the base's listOfInventoryItems, not the inventorySlots list used
        // for the panel check.
        return inventoryBase.listOfInventoryItems;
    }

    /// <summary>
    /// <br /> Interface method that adheres the classes functionality to the SharedFunctionality Interface.
    /// <br /> Used by the inventory base class to create and send data to the list item UI commponents to populate the list item.
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object controllableUnit, int inventoryIndex)
    {
        // Both casts give null for any other type. An object that is neither type leaves the slot
        // with whatever data and visuals it had before. DestroyedSubmarine is tested first.
        var subDestryoedInventoryItem = controllableUnit as DestroyedSubmarine;
        var subControllableInventoryItem = controllableUnit as ControllableUnit;

        if (subDestryoedInventoryItem != null)
        {
            // The other reference is nulled because a reused slot may have held the other kind of
            // submarine before.
            inventoryItem.destroyedSubmarine = subDestryoedInventoryItem;
            inventoryItem.controllableUnit = null;

            SetupDestroyedSubListItem(inventoryItem);
        }
        else if (subControllableInventoryItem != null)
        {
            // SetupExplorationSubListItem reads controllableUnit.explorationSubmarineModule, so
            // this assignment must come first.
            inventoryItem.controllableUnit = subControllableInventoryItem;
            inventoryItem.destroyedSubmarine = null;

            SetupExplorationSubListItem(inventoryItem);
        }
    }

    /// <summary>
    /// Needs at least 2 textItems and 4 imagesItems, and each groupedUIItems entry needs at least 2
    /// groupedImages. It shows the name and destroyed text, tints the main image red, and hides the
    /// three expedition images and every crew role icon.
    /// </summary>
    private void SetupDestroyedSubListItem(InventoryItem inventoryItem)
    {
        // The sub name is passed as an argument to the localized name string.
        inventoryItem.textItems[0].text = LocalizationManager.Localize("_ExpeditionSubNameText", inventoryItem.destroyedSubmarine.subName);
        inventoryItem.textItems[1].text = LocalizationManager.Localize("_ExpeditionSubDestroyedText");

        inventoryItem.textItems[1].color = assignedWhiteColor;

        inventoryItem.imagesItems[0].color = deadRedColor;
        inventoryItem.imagesItems[1].enabled = false;
        inventoryItem.imagesItems[2].enabled = false;
        inventoryItem.imagesItems[3].enabled = false;

        for (int i = 0; i < inventoryItem.groupedUIItems.Count; i++)
        {
            inventoryItem.groupedUIItems[i].groupedImages[0].enabled = false;
            inventoryItem.groupedUIItems[i].groupedImages[1].enabled = false;
        }
    }

    /// <summary>
    /// <br /> Passes the relevent data to the list element UI elements that should change depending on the controllable units current state.
    /// </summary>
    private void SetupExplorationSubListItem(InventoryItem inventoryItem)
    {
        // There are three states: assigned (reference set, active, not completed), returning
        // (active and completed), and idle for everything else. An active, uncompleted expedition
        // with a null reference therefore shows as idle.
        inventoryItem.textItems[0].text = LocalizationManager.Localize("_ExpeditionSubNameText", inventoryItem.controllableUnit.explorationSubmarineModule.subName);

        if(inventoryItem.controllableUnit.explorationSubmarineModule.expeditionObjectReferance != null && inventoryItem.controllableUnit.explorationSubmarineModule.expeditionActive && !inventoryItem.controllableUnit.explorationSubmarineModule.expeditionCompleted)
        {
            inventoryItem.textItems[1].text = LocalizationManager.Localize("_ExpeditionSubAssignedText");
            inventoryItem.textItems[1].color = Color.black;

            inventoryItem.imagesItems[0].color = assignedWhiteColor;
            inventoryItem.imagesItems[1].enabled = true;
            inventoryItem.imagesItems[2].enabled = true;
            inventoryItem.imagesItems[3].enabled = true;
            inventoryItem.textItems[2].text = LocalizationManager.Localize(inventoryItem.controllableUnit.explorationSubmarineModule.expeditionObjectReferance.ExpeditionNameKey);
            inventoryItem.imagesItems[3].color = assignedWhiteColor;

            // The destination type picks a category colour for image 1 and a status tag sprite for
            // image 2. Large and small deposits are handled the same way, split only by Minerals
            // versus any other category. A type not listed here leaves images 1 and 2 as the
            // reused slot last had them.
            switch (inventoryItem.controllableUnit.explorationSubmarineModule.expeditionObjectReferance.expeditionDestinationObjectType)
            {
                case ExpeditionDestinationObjectType.Biome:
                    inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[3];
                    inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[17];
                    break;
                case ExpeditionDestinationObjectType.Habitat:
                    inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[4];
                    inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[18];
                    break;
                case ExpeditionDestinationObjectType.LargeResouceDeposit:
                    if (inventoryItem.controllableUnit.explorationSubmarineModule.expeditionObjectReferance.destinationResource.resourceCategory == ResourceCategory.Minerals)
                    {
                        inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[1];
                        inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[6];
                    }
                    else
                    {
                        inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[2];
                        inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[7];
                    }
                    break;
                case ExpeditionDestinationObjectType.SmallResourceDeposit:
                    if (inventoryItem.controllableUnit.explorationSubmarineModule.expeditionObjectReferance.destinationResource.resourceCategory == ResourceCategory.Minerals)
                    {
                        inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[1];
                        inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[6];
                    }
                    else
                    {
                        inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[2];
                        inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[7];
                    }
                    break;
                case ExpeditionDestinationObjectType.PointOfInterest:
                    inventoryItem.imagesItems[1].color = SceneReferenceController.SR.resourceController.categoryColours[0];
                    inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[22];
                    break;
            }
        }
        else if(inventoryItem.controllableUnit.explorationSubmarineModule.expeditionActive && inventoryItem.controllableUnit.explorationSubmarineModule.expeditionCompleted)
        {
            inventoryItem.textItems[1].text = LocalizationManager.Localize("_ExpeditionSubReturningText");
            inventoryItem.textItems[1].color = Color.black;

            inventoryItem.imagesItems[0].color = assignedWhiteColor;
            inventoryItem.imagesItems[1].enabled = true;
            inventoryItem.imagesItems[2].enabled = true;
            inventoryItem.imagesItems[3].enabled = true;
        }
        else
        {
            // Idle covers no active expedition, and also an active, uncompleted one with no
            // expedition reference.
            inventoryItem.textItems[1].text = LocalizationManager.Localize("_ExpeditionSubIdleText");
            inventoryItem.textItems[1].color = assignedWhiteColor;

            inventoryItem.imagesItems[0].color = idleGrayColor;
            inventoryItem.imagesItems[1].enabled = false;
            inventoryItem.imagesItems[2].enabled = false;
            inventoryItem.imagesItems[3].enabled = false;

            // Role icons hidden here are turned back on by the loop below for any role that has
            // crew, so idle subs still show their crew.
            for (int i = 0; i < inventoryItem.groupedUIItems.Count; i++)
            {
                inventoryItem.groupedUIItems[i].groupedImages[0].enabled = false;
                inventoryItem.groupedUIItems[i].groupedImages[1].enabled = false;
            }
        }

        // UI group i mirrors submarine role i. The group is shown only when that role exists and
        // has a crew member. Roles beyond the number of groups are never displayed. Example: 3
        // groups and 2 roles, with crew only in role 0, gives group 0 shown and groups 1 and 2
        // hidden.
        for (int i = 0; i < inventoryItem.groupedUIItems.Count; i++)
        {
            if (inventoryItem.controllableUnit.explorationSubmarineModule.submarineRoles.Count > i && inventoryItem.controllableUnit.explorationSubmarineModule.submarineRoles[i].crewMemberInRole != null)
            {
                inventoryItem.groupedUIItems[i].groupedImages[0].enabled = true;
                inventoryItem.groupedUIItems[i].groupedImages[1].enabled = true;
                // The colour and sprite both come from UIStyle by specialist type, not from this
                // class's serialized colours or icons.
                inventoryItem.groupedUIItems[i].groupedImages[0].color = UIStyle.Instance.GetCrewSpecialistColour(inventoryItem.controllableUnit.explorationSubmarineModule.submarineRoles[i].crewMemberInRole.crewSpecialistType);
                inventoryItem.groupedUIItems[i].groupedImages[1].sprite = UIStyle.Instance.GetSpecialistSprite(inventoryItem.controllableUnit.explorationSubmarineModule.submarineRoles[i].crewMemberInRole.crewSpecialistType);
            }
            else
            {
                inventoryItem.groupedUIItems[i].groupedImages[0].enabled = false;
                inventoryItem.groupedUIItems[i].groupedImages[1].enabled = false;
            }
        }
    }
}
