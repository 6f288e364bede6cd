/*
 * Shows a list of resource amounts with an icon, a localized name and a count. Each amount is
 * drawn in fuel or resource colours, dimmed when empty. CreateInventory reuses pooled rows by
 * position and creates more when the list is longer. PopulateInventoryUIElements styles each row
 * from the resource's category and amount using the shared UIStyle palette.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class MiningRelayInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public List<ResourceCapacity> resources = new List<ResourceCapacity>(0);

    public InventoryBase inventoryBase;

    public Color resourceColour;
    public Color fuelColour;

    public Color resourceBackgroundColour;
    public Color fuelBackgroundColour;

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        int newRelayCount = 0;

        // An empty list skips the loop and returns the shared item list unchanged.
        if (objectList.Count > 0)
        {
            for (int i = 0; i < objectList.Count; i++)
            {
                // Rows from earlier passes are reused by index. Only the overflow beyond
                // queuedSlots.Count gets new slots.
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

                newRelayCount++;
            }
        }


        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // A direct cast, so any list element that is not a ResourceCapacity throws
        // InvalidCastException.
        ResourceCapacity resource = (ResourceCapacity)item;

        {
            // imagesItems[4] is the resource icon. Its colour is set further down together with
            // the label.
            inventoryItem.imagesItems[4].sprite = UIStyle.Instance.GetResourceSprite(resource.resourceType);
            // The localization key is built from the enum name. For example, a Coal resource looks
            // up "_CoalResource".
            inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize($"_{resource.resourceType}Resource");
            // The raw amount is shown without formatting or a maximum.
            inventoryItem.textItemsTMP[1].text = $"{resource.amount}";

            // Zero or negative amounts are dimmed: the background goes black and the border, icon
            // and label take the dark shade of their category.
            if (resource.amount <= 0)
            {
                if(resource.resourceCategory == ResourceCategory.Fuel)
                {
                    inventoryItem.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.Black);
                    inventoryItem.imagesItems[1].color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                    inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                    inventoryItem.textItemsTMP[0].color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                }
                else
                {
                    inventoryItem.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.Black);
                    inventoryItem.imagesItems[1].color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                    inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                    inventoryItem.textItemsTMP[0].color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                }
                
            }
            else
            {
                // A non-empty amount uses the dark shade for the background and border and the
                // bright shade for the icon and label, so the text stands out.
                if (resource.resourceCategory == ResourceCategory.Fuel)
                {
                    inventoryItem.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                    inventoryItem.imagesItems[1].color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                    inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
                    inventoryItem.textItemsTMP[0].color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
                }
                else
                {
                    inventoryItem.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                    inventoryItem.imagesItems[1].color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                    inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                    inventoryItem.textItemsTMP[0].color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                }

            }
        }
    }
}
