/*
 * Holds the rows of one inventory panel, drawn from an object pool, together with the selection
 * state. Population is passed to the IInventorySharedFunctionality component on the same object,
 * which calls GetInventoryItem to reuse a queued row or CreateInventorySlot to make one.
 * queuedSlots keeps every row ever made for reuse, while inventorySlots lists only the rows filled
 * in the current pass, in order. Selection, highlighting and the per-index updates in the specific
 * inventories all index inventorySlots. ClearInventory is meant to run before repopulating so that
 * inventorySlots starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryBase : MonoBehaviour
{
    /// <summary>
    /// Rebuilt each pass. Position i is the row for data index i only if rows were added in index
    /// order after a clear.
    /// </summary>
    public List<InventoryItem> inventorySlots;
    /// <summary>
    /// Grows only. Rows are hidden and reused by index, never removed here.
    /// </summary>
    public List<InventoryItem> queuedSlots;
    public List<GameObject> inventoryGameObjects;
    public IInventorySharedFunctionality currentInventory;
    public GameObject specificInventoryObject;
    public GameObject inventoryParent;

    /// <summary>
    /// Receives the data object only when a new slot is created. Reused rows add nothing.
    /// </summary>
    public List<object> listOfInventoryItems = new List<object>();

    /// <summary>
    /// -1 means no row has been selected yet.
    /// </summary>
    public int indexOfHighlightedInventory = -1;

    public int previousHighlightedInventory = -1;

    private SimpleObjectPooler pooler;

    public void Awake()
    {
        // Takes the first IInventorySharedFunctionality component on this GameObject. Without one,
        // CreateInventory does nothing.
        currentInventory = GetComponent<IInventorySharedFunctionality>();

        // The pool may already exist if CreateInventorySlot ran before Awake.
        if (pooler == null)
        {
            InitialiseUIObjectPool();
        }
    }

    private void InitialiseUIObjectPool()
    {
        pooler = gameObject.AddComponent<SimpleObjectPooler>();

        // Starts with 10 copies of the row prefab and can grow. The prefab's name is the tag that
        // GetPooledObject is called with.
        pooler.itemsToPool = new List<SimpleObjectPooler.Pool>()
        {
             new SimpleObjectPooler.Pool
             { amountToPool = 10, objectToPool = specificInventoryObject, shouldExpand = true, tag = specificInventoryObject.name }            
        };

        pooler.SetupPools(inventoryParent.transform);
    }

    public void CreateInventory<T>(List<T> objectList)
    {
        if (currentInventory != null)
        {
            currentInventory.CreateInventory(objectList);
        }
    }

    public InventoryItem GetInventoryItem(int index)
    {
        // The index must be below queuedSlots.Count. Each call appends, so a row fetched twice in
        // one pass appears twice in inventorySlots.
        InventoryItem inventoryItem = queuedSlots[index];

        inventoryItem.gameObject.SetActive(true);

        inventorySlots.Add(inventoryItem);

        return inventoryItem;
    }

    public InventoryItem CreateInventorySlot(object objectItem)
    {
        if(pooler == null)
        {
            InitialiseUIObjectPool();
        }

        // The row is placed at the parent's position and rotation. The null argument is passed
        // straight to the pooler.
        InventoryItem createdInventoryItem = pooler.GetPooledObject(specificInventoryObject.name, inventoryParent.transform.position, inventoryParent.transform.rotation, null).GetComponent<InventoryItem>();
        inventorySlots.Add(createdInventoryItem);
        listOfInventoryItems.Add(objectItem);

        // Queued so that later passes reuse this row through GetInventoryItem.
        queuedSlots.Add(createdInventoryItem);

        createdInventoryItem.gameObject.SetActive(true);

        return createdInventoryItem;
    }

    public void SelectInventoryItem(int index)
    {
        // For example, selecting 2 and then 5 leaves previous = 2. SelectPreviousInventoryItem
        // then selects 2 and makes previous 5.
        previousHighlightedInventory = indexOfHighlightedInventory;
        indexOfHighlightedInventory = index;
        ResetAllHighlights();  
        HighlightSelectedInventoryItem(index);
    }

    public void SelectPreviousInventoryItem()
    {
        // Passes -1 when there is no earlier selection, and the List indexer in
        // HighlightSelectedInventoryItem throws on that.
        SelectInventoryItem(previousHighlightedInventory);
    }

    public void HighlightSelectedInventoryItem(int index)
    {
        inventorySlots[index].inventoryItemHighlight.gameObject.SetActive(true);

        // Only rows flagged for it swap their text to selectedColor. DisableHighlightAtIndex
        // restores defaultColour.
        if(inventorySlots[index].requiresTextColourChange)
        {
            inventorySlots[index].inventoryItemTextToChangeColour.color = inventorySlots[index].selectedColor;
        }

    }

    public void ResetAllHighlights()
    {
        for (int i = 0; i < inventorySlots.Count; i++)
        {
            DisableHighlightAtIndex(i);
        }
    }

    public void DisableHighlightAtIndex(int index)
    {
       // Rows without a highlight object are skipped, including their text colour reset.
       if(inventorySlots[index].inventoryItemHighlight != null)
        {
            inventorySlots[index].inventoryItemHighlight.gameObject.SetActive(false);
            if(inventorySlots[index].requiresTextColourChange)
            {
                inventorySlots[index].inventoryItemTextToChangeColour.color = inventorySlots[index].defaultColour;
            }
        }
    }

    public void ClearInventory()
    {
        // Runs while inventorySlots still holds the rows, because the reset iterates that list.
        ResetAllHighlights();

        for (int i = 0; i < queuedSlots.Count; i++)
        {
            // Every queued row is hidden and its selection listeners are removed, but the rows
            // stay queued for reuse.
            queuedSlots[i].gameObject.SetActive(false);

            if (queuedSlots[i].inventoryItemSelectionButton != null)
            {
                queuedSlots[i].inventoryItemSelectionButton.onClick.RemoveAllListeners();
            }
        }

        inventorySlots.Clear();
    }

    public void ClearQueuedSlotItemData(int queuedSlotIndex)
    {      
        // Out-of-range indices only log a warning and change nothing.
        if (queuedSlotIndex < 0 || queuedSlots.Count <= queuedSlotIndex)
        {           
            Debug.LogWarning("No inventory item at space " + queuedSlotIndex);
            return;
        }

        // Drops every data reference the row holds so that a reused row keeps none from its last
        // use.
        queuedSlots[queuedSlotIndex].animal = null;
        queuedSlots[queuedSlotIndex].crew = null;
        queuedSlots[queuedSlotIndex].controllableUnit = null;
        queuedSlots[queuedSlotIndex].destroyedSubmarine = null;
        queuedSlots[queuedSlotIndex].pointOfInterest = null;
        queuedSlots[queuedSlotIndex].resource = null;
        queuedSlots[queuedSlotIndex].message = null;
    }
}
