/*
 * Fills cloning lab inventory slots from a list of building modules and shows each lab's localized
 * name and batch fill count. CreateInventory reuses existing slots by index, creates slots for the
 * rest, and hands each entry to PopulateInventoryUIElements.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;

public class CloningLabsInventory : MonoBehaviour, IInventorySharedFunctionality
{

    public InventoryBase inventoryBase;
    public MenuControllerCloning controllerFullScreenResearchPanel;

    #region Create Cloning Lab Inventory
    /// <summary>
    /// Only indexes below objectList.Count are written, so existing slots past the end of a shorter
    /// list keep their old text.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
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

        return inventoryBase.listOfInventoryItems;
    }

    #endregion

    #region Populate Cloning Lab Inventory
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // Each item must be a BuildingModule, or this cast throws.
        BuildingModule cloningLab = (BuildingModule)item;

        inventoryItem.textItems[0].text = LocalizationManager.Localize(cloningLab.objectName);
        // Shows animals in the current batch over unlocked slots, for example 3 animals with 5
        // unlocked slots gives "3/5"; textItems needs at least two entries.
        inventoryItem.textItems[1].text = string.Format("{0}/{1}", cloningLab.cloningLabModule.animalsInBatch.Count, cloningLab.cloningLabModule.CurrentUnlockedSlots);
    }

    #endregion
}
