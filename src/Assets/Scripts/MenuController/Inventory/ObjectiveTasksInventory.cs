/*
 * Lists the tasks of an objective event, skipping list entries that are not event tasks and all
 * audio tasks. It also writes a completed-over-total counter for the tasks' parent objective. Rows
 * are filled from the start of the queue by their own counter, so skipped entries leave no gaps.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class ObjectiveTasksInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    public MenuControllerMessagingSystem menuControllerMessaging;
    public MenuControllerObjective menuControllerObjective;

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // Counted apart from i because skipped entries take no row. For [audio task, task A, task
        // B], A goes to slot 0 and B to slot 1.
        int slotIndex = 0;

        for (int i = 0; i < objectList.Count; i++)
        {
            EventTaskBase eventTask = objectList[i] as EventTaskBase;

            if(eventTask == null)
            {
                continue;
            }

            // Audio tasks are never listed, even though they are valid EventTaskBase entries.
            if (eventTask as AudioEventTask != null)
            {
                continue;
            }

            if (inventoryBase.queuedSlots.Count > slotIndex)
            {
                InventoryItem item = inventoryBase.GetInventoryItem(slotIndex);
                PopulateInventoryUIElements(item, objectList[i], slotIndex);
            }
            else
            {
                InventoryItem newItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(newItem, objectList[i], slotIndex);
            }

            slotIndex++;
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object eventTaskBase, int inventoryIndex)
    {
        EventTaskBase eventTask = (EventTaskBase)eventTaskBase;

        inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(eventTask.shortDescriptionKey);

        if (eventTask.IsTaskComplete)
        {
            inventoryItem.gameObjects[0].SetActive(true);
        }
        else
        {
            inventoryItem.gameObjects[0].SetActive(false);
        }

        // The count covers the whole parent objective, including audio tasks, and is recomputed on
        // every row. The last row written sets the text, for example "2/5".
        int tmpCount = 0;

        for (int i = 0; i < eventTask.parentObjective.allObjectiveTasks.Count; i++)
        {
            if (eventTask.parentObjective.allObjectiveTasks[i].IsTaskComplete)
            {
                tmpCount++;
            }
        }

        menuControllerMessaging.objectTaskCountTMP.text = tmpCount + "/" + eventTask.parentObjective.allObjectiveTasks.Count;
    }
}
