/*
 * Fills the lab's sample list from AnimalTypeListing entries, reusing queued slots by index and
 * creating slots for the rest. Each entry's button is wired to hand the first animal of its
 * listing to the lab canvas. The canvas is the serialized one or, if that is unset, the nearest
 * DestroyedLabCanvas up the hierarchy, looked up when the button is clicked.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;

/// <summary>The restored lab's sample list: one entry per species that can be used; choosing one assigns a sample of it to the lab.</summary>
public class RestoredLabSampleInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    [SerializeField] private DestroyedLabCanvas destroyedLabCanvas;

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            // Slot i is reused while queued slots remain: with 2 queued slots and 3 listings,
            // slots 0 and 1 are reused and one more is created. Queued slots beyond the list's
            // count are left untouched.
            InventoryItem item = inventoryBase.queuedSlots.Count > i ? inventoryBase.GetInventoryItem(i) : inventoryBase.CreateInventorySlot(objectList[i]);
            PopulateInventoryUIElements(item, objectList[i], i);
        }
        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        var listing = (AnimalTypeListing)item;
        inventoryItem.animalTypeListing = listing;
        // Text 0 is the species name and text 1 the number of animals in the listing. A slot with
        // fewer texts skips the missing ones.
        if (inventoryItem.textItemsTMP.Count > 0) inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(listing.animalDefinition.GetNameLocalisationKey());
        if (inventoryItem.textItemsTMP.Count > 1) inventoryItem.textItemsTMP[1].text = listing.animals.Count.ToString();
        if (inventoryItem.inventoryItemSelectionButton == null) return;
        // Clears listeners from an earlier fill, so a reused slot's button selects only this
        // listing.
        inventoryItem.inventoryItemSelectionButton.onClick.RemoveAllListeners();
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(() =>
        {
            DestroyedLabCanvas canvas = destroyedLabCanvas != null ? destroyedLabCanvas : GetComponentInParent<DestroyedLabCanvas>();
            // An empty listing passes FirstOrDefault's default value to SelectSample.
            if (canvas != null) canvas.SelectSample(listing.animals.FirstOrDefault());
        });
    }
}
