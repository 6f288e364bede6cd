/*
 * Lists mining submarines, each with a row of toggles for the resource categories it searches.
 * Clicking a toggle flips that category on the submarine's own module and shows or hides its icon.
 * Category 0 acts as a master switch that sets every category at once. A private array of nine
 * flags records the menu-wide choice that SetResourceToSearchForAll applies to every listed
 * submarine.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiningSubInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    /// <summary>
    /// The nine flags start true and are indexed by the same category index as each module's
    /// searchCategories.
    /// </summary>
    private bool[] miningCategories = new bool[]{ true, true, true, true, true, true, true, true, true };

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // Queued rows beyond the new list length are hidden, and their unit is cleared so
        // SetResourceToSearchForAll skips them.
        for (int i = 0; i < inventoryBase.queuedSlots.Count; i++)
        {
            if(i >= objectList.Count)
            {
                inventoryBase.queuedSlots[i].controllableUnit = null;
                inventoryBase.queuedSlots[i].inventoryItemHighlight.SetActive(false);
                inventoryBase.queuedSlots[i].gameObject.SetActive(false);
            }
        }

        // Cleared so that GetInventoryItem re-adds the visible rows in list order.
        inventoryBase.inventorySlots.Clear();

        for (int i = 0; i < objectList.Count; i++)
        {
            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem item = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(item, objectList[i], i);
            }
            else
            {
                InventoryItem newItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(newItem, objectList[i], i);
            }
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object controllableUnit, int inventoryIndex)
    {
        inventoryItem.controllableUnit = (ControllableUnit)controllableUnit;

        // One image and one button per category, so each row needs at least as many of both as the
        // module has categories.
        for (int i = 0; i < inventoryItem.controllableUnit.miningSubmarineModule.searchCategories.Count; i++)
        {
            // The loop variable is copied so that each listener keeps its own category index
            // instead of sharing the loop's variable.
            int index = i;

            inventoryItem.imagesItems[i].gameObject.SetActive(inventoryItem.controllableUnit.miningSubmarineModule.searchCategories[i]);

            inventoryItem.buttons[i].onClick.RemoveAllListeners();

            inventoryItem.buttons[i].onClick.AddListener(delegate
            {
                // The new state is read when the button is clicked, not when the row is built, so
                // repeated clicks alternate.
                bool toggle = !inventoryItem.controllableUnit.miningSubmarineModule.searchCategories[index];
                SetHighlight(inventoryItem, index, toggle);
            });
        }
    }

    private void SetHighlight(InventoryItem item, int index, bool toggle)
    {
        // Index 0 sets every category, including itself, to the toggle value and copies that value
        // into the shared flags.
        if(index == 0)
        {           
            for (int i = 0; i < item.controllableUnit.miningSubmarineModule.searchCategories.Count; i++)
            {
                item.controllableUnit.miningSubmarineModule.searchCategories[i] = toggle;
                item.imagesItems[i].gameObject.SetActive(toggle);
                miningCategories[i] = toggle;
            }
            
            return;
        }

        // Choosing a single category switches off the master flag at position 0 on the module.
        item.controllableUnit.miningSubmarineModule.searchCategories[0] = false;
        item.controllableUnit.miningSubmarineModule.searchCategories[index] = toggle;
        item.imagesItems[index].gameObject.SetActive(toggle);
    }

    public void SetResourceToSearchForAll(int index)
    {       
        // Flips the shared flag first, then pushes that one value to every listed submarine, so
        // all of them end up with the same state.
        miningCategories[index] = !miningCategories[index];

        for (int i = 0; i < inventoryBase.queuedSlots.Count; i++)
        {
            if (inventoryBase.queuedSlots[i].controllableUnit == null)
                continue;

            SetHighlight(inventoryBase.queuedSlots[i], index, miningCategories[index]);
        }
    }
}
