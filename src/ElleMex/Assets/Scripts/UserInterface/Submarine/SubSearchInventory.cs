using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <br /> This class provides the subsearch list inventory menu functionality called by the InventoryBase class.
/// <br /> It adheres to IInventorySharedFunctionality interface methods that are used by the InventoryBase class to create the UI list elements and populate them.
/// </summary>
/// <see cref="InventoryBase"/>
/// <seealso cref="InventoryBase"/>
/// <seealso cref="IInventorySharedFunctionality"/>
public class SubSearchInventory : MonoBehaviour, IInventorySharedFunctionality
{
    [SerializeField]
    private InventoryBase inventoryBase;
    [SerializeField]
    private MenuControllerClickableObject menuControllerClickableObject;

    public bool isGenomeList;
    public bool isResourceList;

    /// <summary>
    /// Slots are reused by index, and new ones are created past the queued count. Both list flags
    /// are reset after every build, so callers must set isGenomeList or isResourceList again before
    /// each call.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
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
        }
        isGenomeList = false;
        isResourceList = false;

        return inventoryBase.listOfInventoryItems;
    }

    /// <summary>
    /// <br /> Interface method that adheres the classes functionality to the SharedFunctionality Interface.
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
    }
}
