/*
 * Fills the hospital patient queue list in input order, reusing or creating one slot per Crew,
 * with name, health, queue position and days until discharge.
 */
using Assets.SimpleLocalization;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HospitalPatientInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem inventoryitem = (InventoryItem)inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(inventoryitem, objectList[i], i);
            }
            else
            {
                InventoryItem inventoryItem = (InventoryItem)inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // Expects a Crew whose vitalValues has key 1 and whose hospital building module has a
        // medical bay module, both read directly below.
        Crew crew = (Crew)item;
        inventoryItem.textItems[(int)InventoryTextData.CrewNameText].text = string.Format("{0} {1}", crew.crewFirstName, crew.crewLastName);
        inventoryItem.textItems[(int)InventoryTextData.HealthText].text = string.Format("{0}%", crew.vitalValues[1].currentValue.ToString());
        // Queue position is one-based, so index 0 shows 1.
        inventoryItem.textItems[(int)InventoryTextData.PlaceInQueue].text = (inventoryIndex +1).ToString();
        // The word days is a fixed string, not passed through LocalizationManager.
        inventoryItem.textItems[(int)InventoryTextData.TimeSpentInTheHospital].text = string.Format("{0} days", crew.hospitalBuildingModule.medicalBayModule.TimeRemainingUntilDischarge(crew));
    }
}
