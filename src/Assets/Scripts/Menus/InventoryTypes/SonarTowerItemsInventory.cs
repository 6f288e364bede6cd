/*
 * Shows resources found by the sonar tower, revealing more detail as the tower's unlockLevel
 * rises. At level 0 a slot shows the resource category's sprite and name, and rarity and amount
 * read "Unknown". Above 0 it shows the specific resource's sprite, localized name and amount, and
 * above 1 it also shows the rarity. GetSprite chooses the sprite by the same rule and always tints
 * it with the category colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class SonarTowerItemsInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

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

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem,System.Object item, int inventoryIndex)
    {
        // The resource is stored on the slot itself. The texts start as "Unknown" so any field the
        // current level does not reveal keeps that placeholder, including on a reused slot.
        inventoryItem.resource = (Resource)item;

        inventoryItem.textItems[0].text = "Unknown";
        inventoryItem.textItems[1].text = "Unknown";
        inventoryItem.textItems[2].text = "Unknown";

        GetSprite(inventoryItem.imagesItems[0], inventoryItem.resource);
        inventoryItem.textItems[0].text = LocalizationManager.Localize(SceneReferenceController.SR.menuController.menuControllerClickableObject.resourceCategoryTypeKeys[(int)inventoryItem.resource.resourceCategory]);
        
        if (SceneReferenceController.SR.sonarTowerManager.unlockLevel > 0)
        {
            inventoryItem.textItems[0].text = LocalizationManager.Localize(SceneReferenceController.SR.menuController.menuControllerClickableObject.resourceCategoryTypeKeys[(int)inventoryItem.resource.resourceCategory]);
        }

        if (SceneReferenceController.SR.sonarTowerManager.unlockLevel > 0)
        {
            GetSprite(inventoryItem.imagesItems[0], inventoryItem.resource);
            // The resource's prefab entry is found from its resourceType through GetIndex, and
            // that entry's localizationKey replaces the category name set above.
            inventoryItem.textItems[0].text = LocalizationManager.Localize(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(inventoryItem.resource.resourceType, false)].localizationKey);
            inventoryItem.textItems[2].text = inventoryItem.resource.ResourceAmount.ToString();
        }
        if (SceneReferenceController.SR.sonarTowerManager.unlockLevel > 1)
        {
            inventoryItem.textItems[1].text = LocalizationManager.Localize(SceneReferenceController.SR.menuController.menuControllerClickableObject.resourceRarityTypeKeys[(int)inventoryItem.resource.rarity]);
        }
    }

    public void GetSprite(Image image, Resource resource)
    {
        if (SceneReferenceController.SR.sonarTowerManager.unlockLevel > 0)
        {
            // Above unlock level 0 the sprite comes from the resource's own prefab; otherwise it
            // falls back to the category sprite indexed by resourceCategory.
            image.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resource.resourceType, false)].resourceSprite;
        }
        else
        {
            image.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.allResourceTypeSprites[(int)resource.resourceCategory];
        }
        // The category colour is applied at every level, so even a resource-specific sprite is
        // tinted by its category.
        image.color = SceneReferenceController.SR.resourceController.categoryColours[(int)resource.resourceCategory];
    }
}
