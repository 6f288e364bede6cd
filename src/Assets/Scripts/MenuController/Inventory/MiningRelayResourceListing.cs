/*
 * Builds the per-resource rows in a mining relay's panel. Each row shows amount against capacity,
 * how many mining submarines are assigned, and four buttons that change that assignment. Each row
 * is tied to its list index, and the click-object menu controller acts on that index. The other
 * public methods update a single row in place by the same index later on. A resource type that is
 * not in the unit manager's mineable set gets buttons that only raise an alert.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class MiningRelayResourceListing : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    public Color resourceColour;
    public Color fuelColour;

    public Color resourceTextColour;
    public Color fuelTextColour;

    /// <summary>
    /// Reuses rows by index and creates new slots only for entries beyond the existing queue.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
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
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        //Updates listeners to pass back the correct inventoryIndex to perform the correct action in the script
        inventoryItem.buttons[0].onClick.RemoveAllListeners();
        inventoryItem.buttons[1].onClick.RemoveAllListeners();
        inventoryItem.buttons[2].onClick.RemoveAllListeners();
        inventoryItem.buttons[3].onClick.RemoveAllListeners();

        // Both indicators are forced on here, then set to their real state below once the assigned
        // count is known.
        inventoryItem.gameObjects[1].SetActive(true);
        inventoryItem.gameObjects[2].SetActive(true);

        // The cast throws if the list holds anything other than MiningRelayListing.
        MiningRelayListing miningRelayListing = (MiningRelayListing)item;

        inventoryItem.textItems[0].text = miningRelayListing.resource.resourceType.ToString();
        // Shows current amount over capacity, for example "40/100".
        inventoryItem.textItems[1].text = miningRelayListing.resource.ResourceAmount.ToString() + "/" + miningRelayListing.resource.resourceMaxAmount.ToString();

        int subsAssigned = 0;

        // With no building module selected, the count stays 0, so the row looks as if no
        // submarines are assigned.
        if(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule != null)
        {
            subsAssigned = SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.miningRelayModule.GetSubsAssignedToResource(miningRelayListing.resource);
        }

        inventoryItem.textItems[2].text = subsAssigned.ToString();

        // gameObjects[0] is visible only while at least one submarine works this resource.
        if(subsAssigned > 0)
        {
            inventoryItem.gameObjects[0].SetActive(true);
        }
        else
        {
            inventoryItem.gameObjects[0].SetActive(false);
        }

        // Counts every controllable unit that has a mining submarine module, whether or not it is
        // already assigned elsewhere.
        int mineableSubmarines = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList().Count;

        // gameObjects[1] matches the canNotDecrease flag of ButtonsHighlight. It is shown when
        // nothing is assigned, because there is nothing to remove.
        if (subsAssigned > 0)
        {
            inventoryItem.gameObjects[1].SetActive(false);
        }
        else
        {
            inventoryItem.gameObjects[1].SetActive(true);
        }

        // gameObjects[2] matches canNotIncrease. For example, with 3 mining submarines and 3
        // assigned, 3 < 3 is false, so it is shown.
        if (subsAssigned < mineableSubmarines)
        {
            inventoryItem.gameObjects[2].SetActive(false);
        }
        else
        {
            inventoryItem.gameObjects[2].SetActive(true);
        }

        // The sprite comes from the prefab table entry whose index GetIndex returns for this
        // resource type.
        inventoryItem.imagesItems[1].sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(miningRelayListing.resource.resourceType, false)].resourceSprite;

        // Listeners capture inventoryIndex, so the controller must resolve the same index against
        // its own list in the same order.
        if(SceneReferenceController.SR.controllableUnitManager.mineableResources.Contains(miningRelayListing.resource.resourceType))
        {
            inventoryItem.buttons[0].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.DecreaseRelayMiningSubmarines(inventoryIndex); });
            inventoryItem.buttons[1].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.IncreaseRelayMiningSubmarines(inventoryIndex); });
            inventoryItem.buttons[2].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.UnassignAllSubsFromResource(inventoryIndex); });
            inventoryItem.buttons[3].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.AssignAllAvailableSubsToResource(inventoryIndex); });
        }
        else
        {
            // Every button on a non-mineable resource only shows the drill-bit alert and changes
            // no assignment.
            inventoryItem.buttons[0].onClick.AddListener(delegate { CannotAssignSub(); });
            inventoryItem.buttons[1].onClick.AddListener(delegate { CannotAssignSub(); });
            inventoryItem.buttons[2].onClick.AddListener(delegate { CannotAssignSub(); });
            inventoryItem.buttons[3].onClick.AddListener(delegate { CannotAssignSub(); });
        }

        // Coal and Oil are the only types drawn in fuel colours. All others use the resource
        // colours.
        if (miningRelayListing.resource.resourceType == ResourceType.Coal || miningRelayListing.resource.resourceType == ResourceType.Oil)
        {
            inventoryItem.imagesItems[0].color = fuelColour;
            inventoryItem.imagesItems[1].color = fuelTextColour;
            inventoryItem.textItems[0].color = fuelTextColour;
        }
        else
        {
            inventoryItem.imagesItems[0].color = resourceColour;
            inventoryItem.imagesItems[1].color = resourceTextColour;
            inventoryItem.textItems[0].color = resourceTextColour;
        }


    }

    /// <summary>
    /// Indexes inventorySlots, so it only reaches rows added in the current pass.
    /// </summary>
    public void SetAssignedSubsCount(int index, int count)
    {
        inventoryBase.inventorySlots[index].textItems[2].text = count.ToString();
    }

    public void CannotAssignSub()
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_RequiresUpgradedDrillBitAlertText", OutcomePanels.Invalid);
    }

    /// <summary>
    /// Both flags default to false, so calling it with only an index hides both limit indicators.
    /// </summary>
    public void ButtonsHighlight(int index, bool canNotIncrease = false, bool canNotDecrease = false)
    {
        inventoryBase.inventorySlots[index].gameObjects[1].SetActive(canNotDecrease);
        inventoryBase.inventorySlots[index].gameObjects[2].SetActive(canNotIncrease);
    }

    /// <summary>
    /// "F0" rounds to a whole number, so a rate of 12.6 is shown as "13 PD".
    /// </summary>
    public void SetResourceGatheringRate(int index, Resource resource)
    {
        inventoryBase.inventorySlots[index].textItems[3].text = SceneReferenceController.SR.resourceController.CalculateGatheringRate(resource.resourceType).ToString("F0") + " PD";
    }
}
