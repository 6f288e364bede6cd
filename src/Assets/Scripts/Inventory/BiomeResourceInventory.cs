/*
 * Shows the resources of the selected biome as inventory rows. CreateInventory reuses queued slots
 * by index and creates the rest, passing each one to PopulateInventoryUIElements. Depending on
 * selectedBiomeReferance, that method either marks every row locked or colours each row by
 * resource category. It then fills in the scarcity label, the localized name, the sprite and a
 * full slider.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class BiomeResourceInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    /// <summary>
    /// Inspector colours: the first pair fills the backgrounds for the Resource and Fuel
    /// categories, and the text pair tints their label and icon.
    /// </summary>
    public Color resourceColour, fuelColour, resourceTextColour, fuelTextColour;

    /// <summary>
    /// Must be assigned before CreateInventory runs, because both the lock check and the scarcity
    /// count read it.
    /// </summary>
    [HideInInspector]
    public Biome selectedBiomeReferance;

    /// <summary>
    /// Slots queued in inventoryBase are reused for the first indices, and slots are only created
    /// once the queue runs out.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {       
        for (int i = 0; i < objectList.Count; i++)
        {
            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem reusedSlot = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(reusedSlot, objectList[i], i);
            }

            else 
            {
                InventoryItem newSlot = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(newSlot, objectList[i], i);
            }
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {      
        // The lock depends on the biome, not on the resource. While biomeUnlockAmount is zero or
        // below, every row is drawn locked.
        if (selectedBiomeReferance.biomeUnlockAmount <= 0)
        {
            inventoryItem.isLocked = true;
            PopulateLockedResource(inventoryItem);
            return;
        }

        inventoryItem.isLocked = false;
        // The item must be a ResourceCapacity, or the cast throws.
        PopulateUnlockedResource(inventoryItem, (ResourceCapacity)item);
    }      

    private void PopulateLockedResource(InventoryItem inventoryItem)
    {
        inventoryItem.textItems[1].text = LocalizationManager.Localize("_LockedText");
        inventoryItem.textItems[0].text = "";
        inventoryItem.imagesItems[0].color = Color.grey;
        inventoryItem.imagesItems[1].color = Color.black;
        inventoryItem.imagesItems[2].color = Color.grey;
        // Clearing the sprite removes any icon left from an earlier unlocked use of a reused slot.
        inventoryItem.imagesItems[2].sprite = null;
    }

    private void PopulateUnlockedResource(InventoryItem inventoryItem, ResourceCapacity resourceCapacity)
    {
        // Categories other than Resource and Fuel change no colours, so they keep whatever colours
        // the slot already had.
        switch (resourceCapacity.resourceCategory)
        {
            case ResourceCategory.Resource:
                inventoryItem.textItems[1].color = resourceTextColour;
                inventoryItem.imagesItems[2].color = resourceTextColour;
                inventoryItem.imagesItems[0].color = resourceColour;
                inventoryItem.imagesItems[1].color = resourceColour;
                break;
            case ResourceCategory.Fuel:
                inventoryItem.textItems[1].color = fuelTextColour;
                inventoryItem.imagesItems[2].color = fuelTextColour;
                inventoryItem.imagesItems[0].color = fuelColour;
                inventoryItem.imagesItems[1].color = fuelColour;
                break;

            default:
                break;
        }

        // The resource type is turned into an index into resourcePrefabs, which supplies both the
        // localization key and the sprite.
        int index = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceCapacity.resourceType);
        string localizationKey = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[index].localizationKey;

        inventoryItem.textItems[0].text = DetermineResourceScarcity(resourceCapacity.resourceType);
        inventoryItem.textItems[1].text = string.Format("{0}", LocalizationManager.Localize(localizationKey));
        inventoryItem.imagesItems[2].sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[index].resourceSprite;
        // Max and value are both set to the amount, so the slider always reads full.
        inventoryItem.gameObjects[0].GetComponent<Slider>().maxValue = resourceCapacity.amount;
        inventoryItem.gameObjects[0].GetComponent<Slider>().value = resourceCapacity.amount;
    }

    private string DetermineResourceScarcity(ResourceType resourceType)
    {
        // Counts the entries in the biome's resource list whose type matches, not their amounts.
        var resourceInBiome = selectedBiomeReferance.resources.Where(x => x.resourceType == resourceType).ToList().Count;
        var keys = new[] { "_None", "_ResourceRarityAbundantText", "_ResourceRarityCommonText", "_ResourceRarityRareText" };

        // Counts above 11 read as abundant, 5 to 11 as common, 1 to 4 as rare, and 0 as none. For
        // example, a count of 7 fails the first test, passes the second and returns the common
        // text.
        if (resourceInBiome > 11)
        {
            return LocalizationManager.Localize(keys[1]);
        }
        else if (resourceInBiome > 4)
        {
            return LocalizationManager.Localize(keys[2]);
        }
        else if (resourceInBiome > 0)
        {
            return LocalizationManager.Localize(keys[3]);
        }
        else
        {
            return LocalizationManager.Localize(keys[0]);
        }
    }
}
