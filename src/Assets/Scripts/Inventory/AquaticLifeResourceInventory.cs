/*
 * Builds and refreshes the biome's species list. CreateInventory walks the given list, reuses a
 * slot from inventoryBase when one is queued at that index and creates one otherwise, then hands
 * each slot to PopulateInventoryUIElements. That method casts the item to SpeciesInfo and shows
 * the localized name. It then either blanks the row for an undiscovered species, or colours it by
 * specialist type and fills the potency text and the population slider. SetAnimalAmountInBiome
 * later moves only the slider of an existing unlocked slot, chosen by index.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class AquaticLifeResourceInventory : MonoBehaviour, IInventorySharedFunctionality
{
    private MenuControllerBiome menuControllerLocationDisplayPanel;

    public InventoryBase inventoryBase;

    /// <summary>
    /// Queued slots are reused by position before new ones are made. With 3 queued slots and 5
    /// species, indices 0 to 2 are repopulated and 3 and 4 are created. Queued slots beyond the
    /// list's length are not touched here.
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
        // The item must be a MenuControllerBiome.SpeciesInfo; an object of any other type makes
        // this cast throw.
        MenuControllerBiome.SpeciesInfo speciesInfo = (MenuControllerBiome.SpeciesInfo)item;

        // The name is written before the discovery check, so locked rows still show the species
        // name, which the locked path then greys.
        inventoryItem.textItems[0].text = LocalizationManager.Localize(speciesInfo.animalDefinition.GetNameLocalisationKey());
        
        if (!speciesInfo.animalDefinition.DatabaseEntry.isDiscovered)
        {
            // isLocked is stored on the slot so that SetAnimalAmountInBiome can skip rows of
            // undiscovered species.
            inventoryItem.isLocked = true;

            PopulateLockedAnimalInfo(inventoryItem);
            return;
        }

        inventoryItem.isLocked = false;

        // The specialist type picks the colour scheme. For engineers the name and potency texts
        // and image [4] take the light shade, images [2] and [3] take the dark shade, and
        // textItems[2] shows a letter.
        if (speciesInfo.animalDefinition.genomeData.genomeSpecialistType == CrewSpecialistType.Engineer)
        {
            inventoryItem.textItems[2].text = "E";
            inventoryItem.textItems[0].color = UIStyle.Instance.GetColour(UIColours.Blue);
            inventoryItem.textItems[3].color = UIStyle.Instance.GetColour(UIColours.Blue);
            inventoryItem.imagesItems[2].color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
            inventoryItem.imagesItems[3].color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
            inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.Blue);
        }

        else if (speciesInfo.animalDefinition.genomeData.genomeSpecialistType == CrewSpecialistType.Scientist)
        {
            inventoryItem.textItems[2].text = "S";
            inventoryItem.textItems[0].color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            inventoryItem.textItems[3].color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            inventoryItem.imagesItems[2].color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
            inventoryItem.imagesItems[3].color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
            inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.Turquoise);
        }

        else if (speciesInfo.animalDefinition.genomeData.genomeSpecialistType == CrewSpecialistType.Explorer)
        {
            // In this branch the potency text takes the dark shade rather than the light one.
            inventoryItem.textItems[2].text = "E";
            inventoryItem.textItems[0].color = UIStyle.Instance.GetColour(UIColours.Purple);
            inventoryItem.textItems[3].color = UIStyle.Instance.GetColour(UIColours.DarkPurple);
            inventoryItem.imagesItems[2].color = UIStyle.Instance.GetColour(UIColours.DarkPurple);
            inventoryItem.imagesItems[3].color = UIStyle.Instance.GetColour(UIColours.DarkPurple);
            inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.Purple);
        }

        else
        {
            // Any other specialist type falls through to a grey scheme with the letter G.
            inventoryItem.textItems[2].text = "G";
            inventoryItem.textItems[0].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
            inventoryItem.textItems[3].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
            inventoryItem.imagesItems[2].color = UIStyle.Instance.GetColour(UIColours.Grey);
            inventoryItem.imagesItems[3].color = UIStyle.Instance.GetColour(UIColours.Grey);
            inventoryItem.imagesItems[4].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
        }

        // The potency is shown with a percent sign appended, so a potency of 75 reads "75%".
        inventoryItem.textItems[3].text = speciesInfo.animalDefinition.genomeData.GenomePotency.ToString() + "%";
        inventoryItem.textItems[1].gameObject.SetActive(false);
        // Max is set before value because a Unity Slider clamps its value to its range. If the
        // value were set first against a smaller max left over from earlier use, it would be
        // clipped.
        inventoryItem.gameObjects[0].GetComponent<Slider>().maxValue = speciesInfo.maxAmount;
        inventoryItem.gameObjects[0].GetComponent<Slider>().value = speciesInfo.currentAmount;
    }

    /// <summary>
    /// Sets the amount in the biome.
    /// </summary>
    /// <param name="index">The index of the creature.</param>
    /// <param name="value">The current value of the creature in the biome.</param>
    public void SetAnimalAmountInBiome(int index, int value, int maxPopulation)
    {
        // This looks in inventorySlots, not the queuedSlots used during creation. A missing list
        // or an index past its end returns without doing anything.
        if (inventoryBase.inventorySlots == null || index >= inventoryBase.inventorySlots.Count) return;
        // Locked rows keep the zeroed slider given to them by PopulateLockedAnimalInfo.
        if (inventoryBase.inventorySlots[index].isLocked) return;
        inventoryBase.inventorySlots[index].gameObjects[0].GetComponent<Slider>().value = value;
    }

    /// <summary>
    /// Clears the detail texts, greys the name and text fields, turns the three accent images black
    /// and empties the slider, so only the greyed name remains readable.
    /// </summary>
    private void PopulateLockedAnimalInfo(InventoryItem inventoryItem)
    {
        inventoryItem.textItems[1].text = "";
        inventoryItem.textItems[2].text = "";
        inventoryItem.textItems[3].text = "";

        inventoryItem.textItems[0].color = Color.grey;
        inventoryItem.textItems[2].color = Color.grey;
        inventoryItem.textItems[3].color = Color.grey;

        inventoryItem.imagesItems[2].color = Color.black;
        inventoryItem.imagesItems[3].color = Color.black;
        inventoryItem.imagesItems[4].color = Color.black;

        // A max of 0 with a value of 0 leaves the slider empty.
        inventoryItem.gameObjects[0].GetComponent<Slider>().maxValue = 0;
        inventoryItem.gameObjects[0].GetComponent<Slider>().value = 0;
    }
}
