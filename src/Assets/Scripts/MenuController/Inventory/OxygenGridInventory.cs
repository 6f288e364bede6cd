/*
 * Shows one row per oxygen grid with its short name, output, demand and air quality. Clicking a
 * row selects it and opens that grid in the lenses menu. UpdateGridInformation later refreshes a
 * single row in place. It finds the row from the grid's position in the manager's list of all
 * grids, so rows must have been built from that list in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class OxygenGridInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // An empty list leaves the rows untouched and just returns the shared item list.
        int newGridCount = 0;

        if (objectList.Count > 0)
        {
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

                newGridCount++;
            }
        }     


        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        OxygenGrid grid = (OxygenGrid)item;

        // Listeners are cleared first, so a reused row keeps only the two added here.
        inventoryItem.inventoryItemSelectionButton.onClick.RemoveAllListeners();

        // The grid's UID is captured rather than its index, so the lens action does not depend on
        // row order.
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerLenses.OnClickOxygenGridButton(grid.OxygenGridUID); });
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { inventoryBase.SelectInventoryItem(inventoryIndex); });

        // Only the last character of the name is shown. For example, "Grid 3" gives "3". An empty
        // name throws ArgumentOutOfRangeException here.
        inventoryItem.textItemsTMP[0].text = grid.OxygenGridName.Substring(grid.OxygenGridName.Length - 1);
        inventoryItem.textItemsTMP[1].text = grid.totalOxygenOutput.ToString();
        inventoryItem.textItemsTMP[2].text = grid.totalOxygenDemand.ToString();
        inventoryItem.textItemsTMP[3].text = grid.AirQualityDisplayValue.ToString() + "%";
    }

    public void UpdateGridInformation(OxygenGrid oxygenGrid)
    {
        // Returns early when no rows are on screen, so nothing is updated.
        if (inventoryBase.inventorySlots.Count <= 0)
        {
            return;
        }

        //Identify grid in inventory slots and update the data
        int gridIndex = SceneReferenceController.SR.oxygenGridManager.allOxygenGrids.IndexOf(oxygenGrid);

        // The catch handles a grid index past the end of inventorySlots, for example when there
        // are more grids than displayed rows, and logs that index.
        try
        {
            if (gridIndex != -1)
            {             
                inventoryBase.inventorySlots[gridIndex].textItemsTMP[0].text = oxygenGrid.OxygenGridName.Substring(oxygenGrid.OxygenGridName.Length - 1);
                inventoryBase.inventorySlots[gridIndex].textItemsTMP[1].text = oxygenGrid.totalOxygenOutput.ToString();
                inventoryBase.inventorySlots[gridIndex].textItemsTMP[2].text = oxygenGrid.totalOxygenDemand.ToString();
                inventoryBase.inventorySlots[gridIndex].textItemsTMP[3].text = oxygenGrid.AirQualityDisplayValue.ToString() + "%";
            }
            else
            {
                Debug.LogError("Failed to get index of oxygen grid to display grids in lenses. oxygenGrid: " + oxygenGrid.OxygenGridName + " does not exist in list of all oxygen grids. Index: " + -1);
            }
            
        }
        catch
        {
            Debug.LogError("Failed to get index of oxygen grid to display grids in lenses. oxygenGrid: " + oxygenGrid.OxygenGridName + " does not exist in list of all oxygen grids. Index: " + gridIndex);           
        }

        // Runs even when the row update failed, so the lens summary texts are still refreshed.
        SceneReferenceController.SR.menuController.menuControllerLenses.SetOxygenLensTexts();
    }
}
