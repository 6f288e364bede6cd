/*
 * Lists objective event strands as selectable rows with the strand name and its progress. Clicking
 * a row displays that strand through the messaging menu controller and selects the row. The strand
 * already marked as current is selected while the list is populated, so the highlight survives a
 * rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Assets.SimpleLocalization;

public class StrandsInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public MenuControllerMessagingSystem menuControllerMessaging;
    [SerializeField] List<Color> textColors;

    public List<System.Object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem queuedItem = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(queuedItem, objectList[i], i);
                continue;
            }
            InventoryItem newItem = inventoryBase.CreateInventorySlot(objectList[i]);
            PopulateInventoryUIElements(newItem, objectList[i], i);
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, System.Object strand, int inventoryIndex)
    {
        ObjectiveEventStrand eventStrand = (ObjectiveEventStrand)strand;
        inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(eventStrand.eventStrandNameKey);
        inventoryItem.textItemsTMP[1].text = inventoryItem.textItemsTMP[0].text;
        inventoryItem.textItemsTMP[2].text = inventoryItem.textItemsTMP[0].text;

        // Both delegates capture this call's strand and index; the strand is displayed before the
        // row is selected.
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { menuControllerMessaging.DisplaySelectedEventStrand(eventStrand); });

        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { inventoryBase.SelectInventoryItem(inventoryIndex); });

        if (eventStrand == menuControllerMessaging.currentlySelectedObjectiveEventStrand)
        {
            inventoryBase.SelectInventoryItem(inventoryIndex);
        }

        // Progress reads the current step over the number of objective events, so step 2 of 5
        // events shows "2/5".
        inventoryItem.textItemsTMP[3].text = string.Format("{0}/{1}", eventStrand.currentStepInObjectiveStrand, eventStrand.objectiveEvents.Count);
    }
}
