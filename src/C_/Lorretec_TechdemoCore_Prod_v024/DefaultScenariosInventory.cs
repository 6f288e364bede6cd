using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleLocalization;
using ExtendedActivators;

/// <summary>
/// Fills the default scenario list. It mirrors CustomScenarioInventory but has no delete button and
/// adds difficulty visuals.
/// </summary>
public class DefaultScenariosInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase defaultInventoryBase;
    public InventoryBase customInventoryBase;

    public UIStyle style;

    /// <summary>
    /// This method creates Default Inventory
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // As in the custom list, queued slots are reused first and new slots are created once they
        // run out.
        for (int a = 0; a < objectList.Count; a++)
        {
            if (defaultInventoryBase.queuedSlots.Count > a)
            {
                InventoryItem inventoryItem = defaultInventoryBase.GetInventoryItem(a);
                PopulateInventoryUIElements(inventoryItem, objectList[a], a);
            }
            else
            {
                InventoryItem inventoryItem = defaultInventoryBase.CreateInventorySlot(objectList[a]);
                PopulateInventoryUIElements(inventoryItem, objectList[a], a);
            }
        }

        return defaultInventoryBase.listOfInventoryItems;
    }

    /// <summary>
    /// This method handles all button logic in default inventory items
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // Every item must be a ScenarioButton; any other type throws InvalidCastException.
        ScenarioButton scenarioButton = (ScenarioButton)item;

        // Clearing first matters because reused slots would otherwise stack listeners. The three
        // listeners run in the order added: select the scenario, highlight this slot, clear the
        // custom list's highlights.
        inventoryItem.inventoryItemSelectionButton.onClick.RemoveAllListeners();
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(() => scenarioButton.scenarioManager.SetSelectedScenario(scenarioButton.customScenarioSettings));
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(() => defaultInventoryBase.SelectInventoryItem(inventoryIndex));
        // This mirrors the custom list, which clears the default highlights, so only one list
        // shows a selection.
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(() => customInventoryBase.ResetAllHighlights());

        /* [0] Default Scenario Name title in Options > Continue Studies Tab */
        inventoryItem.textItemsTMP[0].text =
            /* [2] Default scenario slot list label name */
            inventoryItem.textItemsTMP[2].text =
            scenarioButton.customScenarioSettings.scenarioName;

        /* [1] Custom scenario slot list label name */
        inventoryItem.textItemsTMP[1].text =
            scenarioButton.customScenarioSettings.scenarioName;

        /* [1] Difficulty text inside default slot */
        inventoryItem.textItemsTMP[1].text = scenarioButton.customScenarioSettings.scenarioDifficulty.ToString();

        // change imagesItems and textItemsTMP colours according to difficulty level
        inventoryItem.imagesItems[2].color = style.GetDifficultyColor(scenarioButton.customScenarioSettings.scenarioDifficulty, true);
        // The image uses the difficulty colour variant passed true, and the text uses the variant
        // passed false.
        inventoryItem.textItemsTMP[1].color = style.GetDifficultyColor(scenarioButton.customScenarioSettings.scenarioDifficulty, false);
    }
}
