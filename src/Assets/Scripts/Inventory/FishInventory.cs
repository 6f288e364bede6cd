/*
 * Fills the cloning-lab genome slot list from a list of animals, capped at
 * CloningManager.MaxCloneSlots, and gives each slot one of three looks: an active animal, an empty
 * but usable slot, or a locked slot showing its gene cost. CreateInventory reuses slots queued in
 * inventoryBase by index and creates the rest. PopulateInventoryUIElements decides each look from
 * the slot index and the cloning lab module currently selected on cloningManager. The
 * isSelectedAnimalPanel flag switches active slots between a remove button and a submit button
 * with a possible caution mark.
 */
using Assets.SimpleLocalization;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FishInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    [SerializeField] bool isSelectedAnimalPanel;
    public MenuControllerCloning controllerFullScreenResearchPanel;
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            //if there are more objects in the list than there is spaces, break out at the first instance

            if (i >= CloningManager.MaxCloneSlots)
            {
                // Items past the cap are dropped; with a cap of 4 and 6 animals only indices 0 to
                // 3 get slots.
                break;
            }


            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem inventoryitem = (InventoryItem)inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(inventoryitem, objectList[i], i);
            }
            else
            {
                InventoryItem inventoryItem = (InventoryItem)inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
        }

        return inventoryBase.listOfInventoryItems;
    }


    /// <summary>
    /// Expects animal to be an AnimalInstance or null. Null marks an empty slot, and any other type
    /// makes the cast throw.
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object animal, int inventoryIndex)
    {
        inventoryItem.animal = null;
        inventoryItem.animal = (AnimalInstance)animal;

        //Get the associated genome script so that we can set the icons and colours for any genetic traits
        FaunaInventoryItem faunaInventoryItem = inventoryItem.GetComponent<FaunaInventoryItem>();
        // The genome component is optional; slots without a FaunaInventoryItem skip the genome
        // icons.
        if(faunaInventoryItem != null)
        {
            faunaInventoryItem.SetGenome(inventoryItem.animal);
        }



        // A slot is usable if its index falls within either the unlocked slot count or the current
        // batch size, in effect the larger of the two. With 2 unlocked slots and 3 genomes in the
        // batch, indices 0 to 2 are usable and index 3 shows the gene cost panel.
        if (inventoryIndex <= (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.CurrentUnlockedSlots - 1) || inventoryIndex <= (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.genomesInBatch.Count - 1)) //we have access to the index, so we need to be able to add
        {
            if (inventoryItem.animal != null) //active species
            {
                inventoryItem.gameObjects[(int)InventoryGameObjectData.ActiveSlotIndicator].SetActive(true);
                inventoryItem.gameObjects[(int)InventoryGameObjectData.NoSlotIndicator].SetActive(false);
                inventoryItem.gameObjects[(int)InventoryGameObjectData.GeneCostPanel].SetActive(false);

                inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(false);
                inventoryItem.buttons[(int)InventoryButtonData.RemoveFromSelection].gameObject.SetActive(false);

                if (isSelectedAnimalPanel == true)
                {
                    inventoryItem.buttons[(int)InventoryButtonData.RemoveFromSelection].gameObject.SetActive(true);
                }
                else
                {
                    // Caution shows when the genome potency plus the lab's success chance exceeds
                    // 100, or the genome lifespan plus the lab's lifespan percentage does. Potency
                    // 80 with chance 25 gives 105 and shows it, while a sum of exactly 100 does
                    // not.
                    if (inventoryItem.animal.animalDefinition.genomeData.GenomePotency + (float)SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.chanceOfSuccess > 100 ||
                        inventoryItem.animal.animalDefinition.genomeData.Lifespan + SceneReferenceController.SR.cloningManager.CalculateLifeSpanPercentage(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule) > 100)
                    {
                        inventoryItem.imagesItems[(int)InventoryImageData.CautionImage].gameObject.SetActive(true);                       
                    }

                    inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(true);
                }
            }
            else //empty species
            {
                inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(false);
                inventoryItem.buttons[(int)InventoryButtonData.RemoveFromSelection].gameObject.SetActive(false);
                inventoryItem.gameObjects[(int)InventoryGameObjectData.ActiveSlotIndicator].SetActive(false);
                inventoryItem.gameObjects[(int)InventoryGameObjectData.NoSlotIndicator].SetActive(true);
                inventoryItem.gameObjects[(int)InventoryGameObjectData.GeneCostPanel].SetActive(false);
            }
        }
        else //no access to the index of the space, so we need to unlock more
        {

            // Locked slot: only the gene cost panel is visible, and both buttons are hidden so
            // nothing can be added here.
            inventoryItem.gameObjects[(int)InventoryGameObjectData.ActiveSlotIndicator].SetActive(false);
            inventoryItem.gameObjects[(int)InventoryGameObjectData.NoSlotIndicator].SetActive(false);
            inventoryItem.gameObjects[(int)InventoryGameObjectData.GeneCostPanel].SetActive(true);
            inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(false);
            inventoryItem.buttons[(int)InventoryButtonData.RemoveFromSelection].gameObject.SetActive(false);

        }

    }
}
