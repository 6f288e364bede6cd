/*
 * Lists power grids as selectable slots showing the grid's last name character, its output and its
 * demand. CreateInventory reuses queued slots by position before creating new ones, and fills each
 * one through PopulateInventoryUIElements. UpdateGridInformation refreshes one slot in place,
 * relying on the slot order matching the power grid manager's allPowerGrids list. It then asks the
 * lenses menu to refresh its power texts.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PowerGridInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    public List<System.Object> CreateInventory<T>(List<T> objectList)
    {
        int count = 0;
        if (objectList.Count > 0)
        {
            for (int i = 0; i < objectList.Count; i++)
            {
                if (inventoryBase.queuedSlots.Count > i)
                {
                    InventoryItem queuedItem = inventoryBase.GetInventoryItem(i);
                    PopulateInventoryUIElements(queuedItem, objectList[i], i);
                    count++;
                    continue;
                }
                InventoryItem newItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(newItem, objectList[i], i);
                count++;
            }
        }
        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, System.Object item, int inventoryIndex)
    {
        PowerGrid grid = (PowerGrid)item;
        // Each delegate captures this call's grid and index. A click first opens that grid in the
        // lenses view by its UID, then marks this slot selected.
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerLenses.OnClickPowerGridButton(grid.powerGridUID); });

        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { inventoryBase.SelectInventoryItem(inventoryIndex); } );

        // Only the final character of the name is shown, so a grid named "Grid 3" displays "3".
        inventoryItem.textItemsTMP[0].text = grid.powerGridName.Substring(grid.powerGridName.Length - 1);
        inventoryItem.textItemsTMP[1].text = grid.totalGridPowerOutput.ToString();
        inventoryItem.textItemsTMP[2].text = grid.totalGridPowerDemand.ToString();
    }

    public void UpdateGridInformation(PowerGrid powerGrid)
    {
        // With no slots built there is nothing to update, and the lens texts are not refreshed
        // either.
        if (inventoryBase.inventorySlots.Count <= 0)
            return;

        int index = SceneReferenceController.SR.powerGridManager.allPowerGrids.IndexOf(powerGrid);

        // The catch handles any failure here, such as an index beyond the slot list, by logging
        // it. The lens texts below are therefore still refreshed.
        try
        {
            if (index != -1)
            {
                inventoryBase.inventorySlots[index].textItemsTMP[0].text = powerGrid.powerGridName.Substring(powerGrid.powerGridName.Length - 1);
                inventoryBase.inventorySlots[index].textItemsTMP[1].text = powerGrid.totalGridPowerOutput.ToString();
                inventoryBase.inventorySlots[index].textItemsTMP[2].text = powerGrid.totalGridPowerDemand.ToString();
            }
            else
            {
                Debug.LogError("Failed to get index of power grid to display grids in lenses. powerGrid: " + powerGrid.powerGridName + " does not exist in list of all power grids. Index: -1");
            }
        }
        catch
        {
            Debug.LogError("Failed to get index of power grid to display grids in lenses. powerGrid: " + powerGrid.powerGridName + " does not exist in list of all power grids. Index: " + index);
        }

        SceneReferenceController.SR.menuController.menuControllerLenses.SetPowerLensTexts();
    }

    void SwitchButtonHandler(int idx_)
    {

    }
}
