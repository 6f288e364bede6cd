/*
 * Turns inventory slots into a pie chart whose slot images act as radial fills. CreateInventory
 * reuses queued slots by position or creates new ones, and tints each slot by its specialist type.
 * It then zeroes every fill and applies the chart values held by menuControllerCloning, so each
 * slot shows one wedge.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.Research;
using UnityEngine;
using UnityEngine.UI;

public class PieChartInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public MenuControllerCloning menuControllerCloning;
    /// <summary>
    /// Indexed by the integer value of crewSpecialistType, so it needs an entry for every
    /// specialist type that can appear.
    /// </summary>
    public List<Color> colours;

    public RectTransform parentRect;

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

        ResetPieChart();
        SetValues(menuControllerCloning.valuesForChart);

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem,System.Object item, int inventoryIndex)
    {
        SpecialistEffect specialistEffectInfo = (SpecialistEffect)item;
        inventoryItem.imagesItems[0].color = colours[(int)specialistEffectInfo.crewSpecialistType];
    }

    /// <summary>
    /// Expects percentages and no more values than slots. Fills are cumulative: 50, 30 and 20 give
    /// 0.5, 0.8 and 1.0. Each slot is moved to first sibling in turn, so slot 0 draws on top and
    /// slot 1 shows only the band from 0.5 to 0.8.
    /// </summary>
    public void SetValues(float[] valuesToSet)
    {
        ResetPieChart();
        float startingValue = 0f;
        for (int i = 0; i < valuesToSet.Length; i++)
        {
            startingValue += (valuesToSet[i] / 100f);
            inventoryBase.inventorySlots[i].imagesItems[0].fillAmount = startingValue;
            inventoryBase.inventorySlots[i].transform.SetAsFirstSibling();
        }
    }

    private void ResetPieChart()
    {
        for (int i = 0; i < inventoryBase.inventorySlots.Count; i++)
        {
            inventoryBase.inventorySlots[i].imagesItems[0].fillAmount = 0;
        }
    }
}
