/*
 * Fills inventory slots with animal listings for choosing trap bait. Existing queued slots are
 * reused by index and new ones are created for the rest. Each slot gets grey styling, its genome
 * display and a click handler that sends the chosen animal to the trap bait selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FaunaTrapInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    public struct InventoryInfo
    {
        public int animalID;
        public AnimalDefinition def;
        public AnimalRarity rarity;
        public CrewSpecialistType genomeType;
        public int availableAnimals;
    }

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        {
            for (int i = 0; i < objectList.Count; i++)
            {
                // With 5 listings and 3 queued slots, indices 0 to 2 are refreshed in place and
                // indices 3 to 4 get new slots.
                if (inventoryBase.queuedSlots.Count > i)
                {
                    InventoryItem _invItem = inventoryBase.GetInventoryItem(i);
                    PopulateInventoryUIElements(_invItem, objectList[i], i);
                }
                else
                {
                    InventoryItem _invItem = inventoryBase.CreateInventorySlot(objectList[i]);
                    PopulateInventoryUIElements(_invItem, objectList[i], i);
                }
            }
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // Items must be AnimalTypeListing; any other type throws an InvalidCastException here.
        AnimalTypeListing faunaInfo = (AnimalTypeListing)item;

        inventoryItem.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.Grey);

        inventoryItem.GetComponent<FaunaInventoryItem>().SetGenome(faunaInfo);

        // Clearing the listeners first stops a reused slot from stacking one handler per refresh.
        inventoryItem.inventoryItemSelectionButtonBehavior.OnPointerLeftClickEvent.RemoveAllListeners();
        inventoryItem.inventoryItemSelectionButtonBehavior.OnPointerLeftClickEvent.AddListener(() =>
        {
            // The listing is fetched again by animal ID at click time, so if it no longer exists
            // the click does nothing.
            AnimalTypeListing animalTypeListing = SceneReferenceController.SR.wildlifeAcquisitionManager.GetAnimalListing(faunaInfo.animalID);
            if (animalTypeListing == null) return;

            AnimalInstance animalInstance = animalTypeListing.GetAnimal(false);

            SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateTrapBaitSelection(animalInstance);
        });
    }
}
