/*
 * Fills slots with animals for the selected cloning lab module, attaching each animal to its slot.
 * Where the slot has a FaunaInventoryItem, the animal's genome is shown on it too. Two overlay
 * objects reflect the module's batch: gameObjects[2] is active only for animals already in the
 * batch, and gameObjects[1] follows the rule below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.SimpleLocalization;

public class SortedAnimalListInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public MenuControllerCloning controllerFullScreenResearchPanel;

    public List<object> CreateInventory<T>(List<T> objectList)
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
      AnimalInstance animal = (AnimalInstance)item;
      inventoryItem.animalInstance = animal;
      FaunaInventoryItem fauna = inventoryItem.GetComponent<FaunaInventoryItem>();
      if (fauna != null)
      {
        fauna.SetGenome(animal);
      }
      bool animalInBatch = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.animalsInBatch.Contains(animal);
      // Once the batch holds as many animals as CurrentUnlockedSlots (for example 3 of 3), every
      // row gets the overlay. Below that, only animals already in the batch or already assigned
      // get it.
      if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.animalsInBatch.Count >= SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.CurrentUnlockedSlots)
      {
        inventoryItem.gameObjects[1].SetActive(true);
      }
      else
      {
        inventoryItem.gameObjects[1].SetActive(animalInBatch || animal.isAssigned);
      }
      inventoryItem.gameObjects[2].SetActive(animalInBatch);
    }
}
