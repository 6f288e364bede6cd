using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// <br /> This class provides the waiting list inventory menu functionality called by the InventoryBase class.
/// <br /> It adheres to IInventorySharedFunctionality interface methods that are used by the InventoryBase class to create the UI list elements and populate them.
/// </summary>
/// <see cref="InventoryBase"/>
/// <seealso cref="InventoryBase"/>
/// <seealso cref="IInventorySharedFunctionality"/>
public class WaitingConstructionInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        int objectListCounter = 0;

        // An empty list creates and updates no slots and returns the current item list.
        if (objectList.Count > 0)
        {
            for (int i = 0; i < objectList.Count; i++)
            {
                if (inventoryBase.queuedSlots.Count > i)
                {
                    var inventoryItem = inventoryBase.GetInventoryItem(i);
                    PopulateInventoryUIElements(inventoryItem, objectList[i], i);
                }
                else
                {
                    var inventoryItem = inventoryBase.CreateInventorySlot(objectList[i]);
                    PopulateInventoryUIElements(inventoryItem, objectList[i], i);
                }

                objectListCounter++;
            }
        }

        return inventoryBase.listOfInventoryItems;
    }

    /// <summary>
    /// <br /> Interface method that adheres the classes functionality to the SharedFunctionality Interface.
    /// </br> Used by the inventory base class to create and send data to the list item UI commponents to populate the list item.
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // This is a direct cast, so an item that is not a ResourceCapacity throws
        // InvalidCastException. The resource name shown is the enum's ToString, not a localized
        // string.
        var inventoryResource = (ResourceCapacity)item;

        inventoryItem.imagesItems[0].sprite = UIStyle.Instance.GetResourceSprite(inventoryResource.resourceType);
        ((TMP_Text)inventoryItem.textItemsTMP[0]).text = inventoryResource.resourceType.ToString();
        ((TMP_Text)inventoryItem.textItemsTMP[1]).text = inventoryResource.amount.ToString();
    }
}
