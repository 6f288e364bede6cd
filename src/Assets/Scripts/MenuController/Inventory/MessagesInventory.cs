/*
 * Fills the message list of the objective menu with one row per event in a strand, reusing
 * existing rows by index and creating new ones when needed. For each row,
 * PopulateInventoryUIElements sets the header text, the completion mark and the click listeners.
 * The row matching the strand's current step is selected, and its message, tasks and description
 * are shown straight away. The selected strand is read from the messaging system at the start of
 * each pass, so it must be set before CreateInventory is called.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class MessagesInventory : MonoBehaviour, IInventorySharedFunctionality
{   
    public InventoryBase inventoryBase;
    public ObjectiveTasksInventory objectiveTasksInventory;
    public MenuControllerMessagingSystem menuControllerMessaging;

    [SerializeField] private ObjectiveEventStrand parentEventBase;

    public List<Sprite> messageIcons;

    [SerializeField]
    private List<Color> textColors;

    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // Captured once per pass; PopulateInventoryUIElements compares each row index against this
        // strand's current step.
        parentEventBase = SceneReferenceController.SR.menuController.menuControllerMessagingSystem.currentlySelectedObjectiveEventStrand;

        for (int i = 0; i < objectList.Count; i++)
        {
            // Rows already made in earlier passes are reused by position. Only rows past the end
            // of queuedSlots are created.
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
        }

        // This is the shared list on InventoryBase. It gains entries only when a new slot is
        // created, not when a row is reused.
        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object objective, int inventoryIndex)
    {
        EventBase eventStrand = objective as EventBase;

        // The current step is 1-based and the index is 0-based. With currentStepInObjectiveStrand
        // = 3, rows 0–2 hide gameObjects[1] and rows 3 and above show it.
        if (inventoryIndex > parentEventBase.currentStepInObjectiveStrand - 1)
        {
            inventoryItem.gameObjects[1].SetActive(true);
        }
        else
        {
            inventoryItem.gameObjects[1].SetActive(false);
        }

        // Only the row for the current step (index 2 when the step is 3) is auto-selected and has
        // its message and tasks loaded.
        if (inventoryIndex == parentEventBase.currentStepInObjectiveStrand - 1)
        {
            inventoryBase.SelectInventoryItem(inventoryIndex);

            menuControllerMessaging.GetAllObjectiveTasksInEvent(menuControllerMessaging.GetMostRecentVersionOfEvent(eventStrand));
            menuControllerMessaging.DisplayMessage(eventStrand.eventActivateMessage, eventStrand);

            // An event with no parent strand takes its description from the currently selected
            // strand instead.
            if (eventStrand.parentObjectiveEventStrand == null)
            {
                menuControllerMessaging.objectiveStrandDescriptionTMP.text = LocalizationManager.Localize(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.currentlySelectedObjectiveEventStrand.eventStrandDescriptionKey);
            }
            else
            {
                menuControllerMessaging.objectiveStrandDescriptionTMP.text = LocalizationManager.Localize(eventStrand.parentObjectiveEventStrand.eventStrandDescriptionKey);
            }
        }

       inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(eventStrand.eventActivateMessage.messageHeaderTextKey, eventStrand.eventActivateMessage.messageHeaderTextValuesForInjection);
        // The second text element mirrors the localized header, so both always match.
        inventoryItem.textItemsTMP[1].text = inventoryItem.textItemsTMP[0].text;

        // Listeners run in the order added: show the message, highlight the row, then load the
        // tasks of the newest version of the event.
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { menuControllerMessaging.DisplayMessage(eventStrand.eventActivateMessage, eventStrand); });
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { inventoryBase.SelectInventoryItem(inventoryIndex); });
        inventoryItem.inventoryItemSelectionButton.onClick.AddListener(delegate { menuControllerMessaging.GetAllObjectiveTasksInEvent(menuControllerMessaging.GetMostRecentVersionOfEvent(eventStrand)); });

        if (eventStrand.isCompleted)
        {
            inventoryItem.gameObjects[0].SetActive(true);
        }
        else
        {
            inventoryItem.gameObjects[0].SetActive(false);
        }
        inventoryItem.message = eventStrand.eventActivateMessage;
        // Each call overwrites this field, so after a full pass it holds the event of the last row
        // populated.
        menuControllerMessaging.objectiveEventBase = eventStrand;
    }

}
