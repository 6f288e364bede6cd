/*
 * Fills the custom-scenario list with one slot per ScenarioButton, reusing slots already queued in
 * customInventoryBase by index and creating new ones for the rest. Each slot's delete button opens
 * the global confirmation panel for that scenario's file. Its selection button picks the scenario,
 * marks this slot selected and clears highlights in the default list, so only one list shows a
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using ExtendedActivators;
using System.Linq;

public class CustomScenarioInventory : MonoBehaviour
{
    public InventoryBase customInventoryBase;
    public InventoryBase defaultInventoryBase;
    public PersistantController persistentController;

    public UIStyle style;

    /// <summary>
    /// This method creates Custom Inventory
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        for (int a = 0; a < objectList.Count; a++)
        {
            // Index a reuses the queued slot at the same position. With 2 queued slots and 4
            // scenarios, indexes 0 and 1 are refilled and indexes 2 and 3 get new slots.
            if (customInventoryBase.queuedSlots.Count > a)
            {
                InventoryItem inventoryItem = customInventoryBase.GetInventoryItem(a);
                PopulateInventoryUIElements(inventoryItem, objectList[a], a);
            }
            else
            {
                InventoryItem inventoryItem = customInventoryBase.CreateInventorySlot(objectList[a]);
                PopulateInventoryUIElements(inventoryItem, objectList[a], a);
            }
        }

        return customInventoryBase.listOfInventoryItems;
    }

    /// <summary>
    /// This method handles all button logic in custom inventory items
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // The object list must hold ScenarioButton values; anything else makes this cast throw.
        ScenarioButton scenarioButton = (ScenarioButton)item;

        // clear previous listeners from the delete-file button and the selection button
        inventoryItem.buttons[0].onClick.RemoveAllListeners();
        // Both buttons are cleared first, because a reused slot would otherwise keep the handlers
        // of the scenario it showed before and fire both.
        inventoryItem.inventoryItemSelectionButton.onClick.RemoveAllListeners();

        inventoryItem.buttons[0].onClick.AddListener(() =>
        {
            persistentController.globalConfirmationPanel.Activate(
                GlobalConfirmationPanelEnum.DeleteScenarioFile, scenarioButton.path, null);
        });

        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(() =>
        {
            scenarioButton.scenarioManager.SetSelectedScenario(scenarioButton.customScenarioSettings);
            customInventoryBase.SelectInventoryItem(inventoryIndex);
            defaultInventoryBase.ResetAllHighlights();
        });

        // change localizations/or visuals
        inventoryItem.textItemsTMP[0].text = inventoryItem.textItemsTMP[1].text = scenarioButton.customScenarioSettings.scenarioName;
    }
}
