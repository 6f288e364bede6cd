/*
 * Lists habitats as rows showing the resident species' localized name, its rarity, its population
 * status and how full its population is. Rarity sets the row's colours and icon through UIStyle,
 * and the population status sets the status image and text colour. Slots are reused by position
 * from the queue or created anew.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Panels.AnimalIntelligence;


public class StabiliserSpeciesInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    [HideInInspector]public StabiliserModule stabiliser;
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
        // Every populated row is marked unlocked, including a reused slot.
        inventoryItem.isLocked = false;
        var habitat = (Habitat)item;
        SetColoursAndSprites(inventoryItem, habitat.habitant);

        inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(habitat.habitant.AnimalDefinition.GetNameLocalisationKey());
        inventoryItem.textItemsTMP[1].text = RaritySwitch(habitat.habitant.AnimalDefinition.animalRarity);
        // A null status shows as empty text.
        inventoryItem.textItemsTMP[2].text = habitat.GetPopulationStatus() ?? "";

        // The casts make the division floating-point. The ratio is clamped to 0–1 before scaling,
        // so 30 of 40 gives 75, and a population above its maximum still shows 100%.
        float percentage = Mathf.Clamp01((float)((float)habitat.habitant.Population / (float)habitat.habitant.maxPopulation)) * 100;
        // Rounding to the nearest whole number means a population of 2 out of 3 reads "67%".
        inventoryItem.textItemsTMP[3].text = string.Format("{0}%", Mathf.Round(percentage));
    }
    private string RaritySwitch(AnimalRarity rarity)
    {
        string loc;
        switch (rarity)
        {
            case AnimalRarity.Abundant:
                loc = "_ResourceRarityAbundantText"; break;
            case AnimalRarity.Common:
                loc = "_ResourceRarityCommonText"; break;
            case AnimalRarity.Uncommon:
                loc = "_ResourceRarityUncommonText"; break;
            case AnimalRarity.Rare:
                loc = "_ResourceRarityRareText"; break;

            // Any rarity outside the four listed falls back to the abundant text.
            default:
                loc = "_ResourceRarityAbundantText"; break;
        }
        return LocalizationManager.Localize(loc);
    }
    /// <summary>
    /// Images 0 and 2 take the full rarity colour, images 1 and 3 the muted one, and image 4 the
    /// rarity sprite. Image 5 and text 2 take the muted habitat status colour.
    /// </summary>
    private void SetColoursAndSprites(InventoryItem inventoryItem, Habitat.Habitant habitant)
    {
        AnimalRarity rarity = habitant.AnimalDefinition.animalRarity;
        Color mutedColour = UIStyle.Instance.GetRarityColour(rarity, false);
        Color fullColour = UIStyle.Instance.GetRarityColour(rarity, true);
        Sprite sprite = UIStyle.Instance.GetRaritySprite(rarity);

        inventoryItem.imagesItems[0].color = fullColour;
        inventoryItem.imagesItems[1].color = mutedColour;
        inventoryItem.imagesItems[2].color = fullColour;
        inventoryItem.imagesItems[3].color = UIStyle.Instance.GetRarityColour(rarity, false);
        inventoryItem.imagesItems[4].sprite = sprite;
        inventoryItem.imagesItems[5].color = UIStyle.Instance.GetHabitatStatusColour(habitant.CurrentPopulationStatus, false);
        inventoryItem.textItemsTMP[2].color = UIStyle.Instance.GetHabitatStatusColour(habitant.CurrentPopulationStatus, false);
    }
}
