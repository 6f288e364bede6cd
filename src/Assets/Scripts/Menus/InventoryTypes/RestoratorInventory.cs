/*
 * Fills the restorator's inventory slots, one per building passed in. Slots already queued are
 * reused by index and new ones are created only past their count. Each slot then shows the
 * building's localised name and its productivity.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;

/// <summary>The marine restorator's list: the buildings standing on the habitats its stabiliser covers, with their efficiency.</summary>
public class RestoratorInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    /// <summary>
    /// Items must be BuildingModules, since PopulateInventoryUIElements casts each one.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            InventoryItem item = inventoryBase.queuedSlots.Count > i ? inventoryBase.GetInventoryItem(i) : inventoryBase.CreateInventorySlot(objectList[i]);
            PopulateInventoryUIElements(item, objectList[i], i);
        }
        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        var building = (BuildingModule)item;
        // A slot with fewer text fields simply skips the missing lines.
        if (inventoryItem.textItemsTMP.Count > 0) inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(building.objectName);
        if (inventoryItem.textItemsTMP.Count > 1) inventoryItem.textItemsTMP[1].text = building.CalculateProductivity(building.buildingEfficiencyScore);
    }
}
