using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Drives the inbox: objective strands, their messages, the tasks of the current event, pinning and
/// option choices.
/// </summary>
public class MenuControllerMessagingSystem : MonoBehaviour, IInitialise
{
    #region HELPER VARIABLES
    [SerializeField] Image messagingSystemIcon;
    [SerializeField] Material highlightMaterial;
    [SerializeField] Material defaultUIMaterial;
    [Header("Mission Description")]
    [SerializeField] public TextMeshProUGUI objectiveStrandDescriptionTMP;
    [SerializeField] Image messagingSystemCurrentEventImage;
    [SerializeField] public TextMeshProUGUI objectTaskCountTMP;
    [SerializeField] public TextMeshProUGUI nextObjectiveTMP;
    [Header("Related Objectives Text")]
    [SerializeField] TextMeshProUGUI objectiveCompleteCountTMP;
    [SerializeField] TextMeshProUGUI objectiveStrandNameTMP;
    [SerializeField] TextMeshProUGUI objectiveNameTMP;
    [Header("External References")]
    [SerializeField] MenuController menuController;
    [SerializeField] MessagesInventory messagesInventory;
    [SerializeField] StrandsInventory strandInventory;
    [SerializeField] public ObjectiveTasksInventory objectiveTasksInventory;
    public ObjectiveEventStrand currentlySelectedObjectiveEventStrand;
    public EventBase currentlySelectedObjectiveEventBase;
    public EventBase objectiveEventBase;
    [Header("Main Components")]
    public GameObject messagingSystemCanvasGameObject;
    [SerializeField] TextMeshProUGUI mainMessageText;
    [SerializeField] Text recievedTimeText;
    [SerializeField] Text senderNameText;
    [SerializeField] Text messageSubject;
    [SerializeField]
    [Header("Message Alert")]
    GameObject messageAlertPanel;
    [SerializeField] Text messageAlertText;
    [SerializeField] Image messageTimeFillImage;
    int unreadMessageCount;
    [Header("Option Buttons")]
    public int hoveredOptionButtonIndex;
    [Header("Camera Feed")]
    [SerializeField] GameObject cameraRenderPanel;
    [SerializeField] GameObject cameraFeedRenderTextureObject;
    [SerializeField] GameObject cameraFeedSignalLostObject;
    ControllableUnit currentControllableUnit;
    [HideInInspector] public MessageObject currentMessage;
    [HideInInspector] public EventBase selectedEvent;
    [HideInInspector] public ObjectTag selectedObjectTag;
    MessageObject mostRecentObjectiveMessage;
    MessageObject mostRecentEmergentEventMessage;
    [SerializeField]
    [Header("Layout Rebuild")]
    RectTransform[] rebuildRects;
    [SerializeField]
    [Header("No Messages Section")]
    GameObject[] noObjectGameObjects;
    [Header("Message Pin Buttons")]
    [SerializeField] GameObject pinButton;
    [SerializeField] GameObject unpinButton;
    [Header("Clicked Pinned Objective")]
    public ObjectiveEventStrand pinnedObjectiveEventStrand;
    public EventBase pinnedObjectiveEventBase;
    #endregion
    #region INIT AND CANVAS FUNCTIONS
    public void Initialise(bool isLoaded)
    {
        // The inbox is populated before the placeholder objects are toggled. Passing true shows
        // the first three entries and hides the rest.
        PopulateInbox();
        FirstMessageReceived(true);
    }
    /// <summary>
    /// Activates or deactivates chronologically relevant game objects
    /// </summary>
    /// <param name="activeStatus"></param>
    public void FirstMessageReceived(bool activeStatus = false)
    {
        // The array order matters. Indices 0 to 2 follow activeStatus and every index from 3 up
        // gets the opposite.
        for (int i = 0; i < noObjectGameObjects.Length; i++)
        {
            // We want decision buttons to change when the inbox is active but we want messages to stay active.
            if(i >= 3)
            {
                noObjectGameObjects[i].SetActive(!activeStatus);
            }
            else
            {
                noObjectGameObjects[i].SetActive(activeStatus);
            }
        }
    }
    public void ToggleMessagingCanvas()
    {
        menuController.menuControllerMessagingSystem.messagingSystemCanvasGameObject.SetActive(true);
        PopulateInbox();
    }
    public void ToggleMessageCanvasFromPinnedObjective()
    {
        menuController.menuControllerMessagingSystem.messagingSystemCanvasGameObject.SetActive(true);
        PopulateInbox(true);
    }
    public void CloseMessagingCanvas()
    {
        CloseMessageAlert();

        RebuildLayouts();
    }
    #endregion
    #region MESSAGE FUNCTIONS
    /// <summary>
    /// First instance of a new MessageObject that we copy to make sure our original reference is kept and not changed.
    /// </summary>
    /// <param name="recievedMessage"></param>
    public void RecieveMessage(MessageObject recievedMessage, EventBase _objectiveEventBase = null)
    {
        // The copy is stored, marked and shown, so the scriptable object that was passed in is
        // never edited here.
        MessageObject receivedMessage = (MessageObject)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(recievedMessage);
        // Injection values are only assigned onto the copy when the source has them. A null set
        // leaves the copy's own field as it is.
        if (recievedMessage.messageSenderTextValuesForInjection != null)
        {
            receivedMessage.messageSenderTextValuesForInjection = recievedMessage.messageSenderTextValuesForInjection;
        }
        if (recievedMessage.messageHeaderTextValuesForInjection != null)
        {
            receivedMessage.messageHeaderTextValuesForInjection = recievedMessage.messageHeaderTextValuesForInjection;
        }

        if (recievedMessage.messageBodyTextValuesForInjection != null)
        {
            receivedMessage.messageBodyTextValuesForInjection = recievedMessage.messageBodyTextValuesForInjection;
        }
        // Inject string values from set values on the ScriptableObject.
        if (receivedMessage.messageHeaderTextValuesForInjection == null)
        {
            messageAlertText.text = LocalizationManager.Localize(receivedMessage.messageHeaderTextKey);
        }
        else
        {
            messageAlertText.text = LocalizationManager.Localize(receivedMessage.messageHeaderTextKey, receivedMessage.messageHeaderTextValuesForInjection);
        }
        messageAlertPanel.SetActive(true);
        receivedMessage.messageUnread = true;
        messagingSystemIcon.material = highlightMaterial; // Set to new material to notify player to open inbox.
        SceneReferenceController.SR.messageManager.AddMessage(receivedMessage);
        SceneReferenceController.SR.eventManager.hasFirstMessageBeenReceived = true;
        // If its an objectiveEvent we want to track it.
        if(_objectiveEventBase != null)
        {
            objectiveEventBase = _objectiveEventBase;
            mostRecentObjectiveMessage = receivedMessage;
        }
        FirstMessageReceived(false);
        PopulateInbox();
    }
    /// <summary>
    /// Gets active and inactive objective strands to populate in to the inbox.
    /// </summary>
    public void PopulateInbox(bool isToggledFromPinnedObjective = false)
    {
        // The strand list is always cleared first. With no pinned event and no active strands it
        // stays empty, and the previous selection is kept.
        strandInventory.inventoryBase.ClearInventory();

        // The pinned path selects the pinned event's parent strand instead of the first active
        // one, then returns.
        if(isToggledFromPinnedObjective && pinnedObjectiveEventBase != null)
        {
            pinnedObjectiveEventStrand = pinnedObjectiveEventBase.parentObjectiveEventStrand;
            currentlySelectedObjectiveEventStrand = pinnedObjectiveEventStrand;
            SetEventTextElements(currentlySelectedObjectiveEventStrand);

            GetAllMessagesInEventStrand();
            strandInventory.CreateInventory<ObjectiveEventStrand>(SceneReferenceController.SR.eventTriggerManager.currentActiveObjectiveEventStrands);
            return;
        }

        if (SceneReferenceController.SR.eventTriggerManager.currentActiveObjectiveEventStrands.Count > 0)
        {
            currentlySelectedObjectiveEventStrand = SceneReferenceController.SR.eventTriggerManager.currentActiveObjectiveEventStrands[0];
            SetEventTextElements(currentlySelectedObjectiveEventStrand);

            GetAllMessagesInEventStrand();
            strandInventory.CreateInventory<ObjectiveEventStrand>(SceneReferenceController.SR.eventTriggerManager.currentActiveObjectiveEventStrands);
        }
    }
    /// <summary>
    /// Get all messages associated with objective strand.
    /// </summary>
    void GetAllMessagesInEventStrand()
    {
        messagesInventory.inventoryBase.ClearInventory();
        List<EventBase> allMessagesInStrand = new List<EventBase>();
        EventBase eventBase = null;

        #region TRY GET ACTIVE EVENT
        for (int i = 0; i < currentlySelectedObjectiveEventStrand.objectiveEvents.Count; i++)
        {
            if(eventBase == null)
            {
                eventBase = SceneReferenceController.SR.eventManager.completedEvents.Where(x => x.eventID == currentlySelectedObjectiveEventStrand.objectiveEvents[i].eventID).FirstOrDefault();
            }
            if(eventBase == null)
            {
                eventBase = SceneReferenceController.SR.eventManager.currentActiveEvents.Where(x => x.eventID == currentlySelectedObjectiveEventStrand.objectiveEvents[i].eventID).FirstOrDefault();
            }
        }
        #endregion
        
        // Each slot takes the completed copy of an event if there is one, and otherwise the
        // strand's own template, so not-yet-started steps are still listed.
        for (int i = 0; i < currentlySelectedObjectiveEventStrand.objectiveEvents.Count; i++)
        {
            EventBase currentEvent = SceneReferenceController.SR.eventManager.completedEvents.Where(x => x.eventID == currentlySelectedObjectiveEventStrand.objectiveEvents[i].eventID).FirstOrDefault();

            if(currentEvent == null)
            {
                currentEvent = currentlySelectedObjectiveEventStrand.objectiveEvents[i];
            }
            allMessagesInStrand.Add(currentEvent);
        }

        // If no strand event has started, the panels are cleared and the messages inventory stays
        // empty.
        if (eventBase == null)
        {
            ResetUIElements();
            return;
        }

        objectiveStrandDescriptionTMP.text = LocalizationManager.Localize(eventBase.parentObjectiveEventStrand.eventStrandDescriptionKey); // Sets the objective strand description element of the UI.
        objectiveNameTMP.text = LocalizationManager.Localize(eventBase.eventActivateMessage.messageHeaderTextKey);
        GetAllObjectiveTasksInEvent(eventBase);
        messagesInventory.CreateInventory<EventBase>(allMessagesInStrand);
    }
    /// <summary>
    /// Gets any objective tasks associated with the most recent event in the strand.
    /// </summary>
    /// <param name="_selectedEvent"></param>
    public void GetAllObjectiveTasksInEvent(EventBase _selectedEvent)
    {
        // Cleared up front, so an event with no tasks shows an empty list instead of the previous
        // event's tasks.
        objectiveTasksInventory.inventoryBase.ClearInventory();

        List<EventTaskBase> allObjectiveTasksInEvent = _selectedEvent.allObjectiveTasks;
        if (allObjectiveTasksInEvent.Count > 0)
        {
            objectiveTasksInventory.CreateInventory<EventTaskBase>(allObjectiveTasksInEvent);
        }
    }
    /// <summary>
    /// Gets a reference to the most recent instance of an event. This will come with any data persistance, such as the tasks having been completed or not.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public EventBase GetMostRecentVersionOfEvent(EventBase e)
    {
        EventBase versionOfEvent = e;
        for (int i = 0; i < SceneReferenceController.SR.eventManager.completedEvents.Count; i++)
        {
            if(versionOfEvent.eventID == SceneReferenceController.SR.eventManager.completedEvents[i].eventID)
            {
                versionOfEvent = SceneReferenceController.SR.eventManager.completedEvents[i];
            }
        }
        for (int i = 0; i < SceneReferenceController.SR.eventManager.currentActiveEvents.Count; i++)
        {
            if (versionOfEvent.eventID == SceneReferenceController.SR.eventManager.currentActiveEvents[i].eventID)
            {
                versionOfEvent = SceneReferenceController.SR.eventManager.currentActiveEvents[i];
            }
        }
        return versionOfEvent;
    }
    #endregion
    #region MESSAGE PINNING FUNCTIONS
    public void PinMessage() //Executed by UI pin button
    {
        currentMessage.PinMessage();

        SetPinButtonState(false);
    }
    public void UnpinMessage() //Executed by UI unpin button
    {
        currentMessage.UnpinMessage();

        SetPinButtonState(true);
    }
    private void SetPinButtonState(bool newState)
    {
        pinButton.SetActive(newState);
        unpinButton.SetActive(!newState);
    }
    private void HidePinButton()
    {
        pinButton.SetActive(false);
        unpinButton.SetActive(false);
    }
    #endregion
    #region INVENTORY FUNCTIONS
    /// <summary>
    /// Shows the selected message along with the details of its related event.
    /// </summary>
    /// <param name="messageToShow"></param>
    /// <param name="eventBase"></param>
    public void DisplayMessage(MessageObject messageToShow, EventBase eventBase = null) // Invoked from buttons in the Messages Inventory
    {
        // Event lookup goes by uniqueID: active first, then completed, then the eventBase
        // argument.
        currentMessage = messageToShow;
        messageAlertPanel.SetActive(true);

        // Get current or completed event that relates to messages associated event UID.
        EventBase activeEvent = SceneReferenceController.SR.eventManager.currentActiveEvents.Where(x => x.uniqueID == messageToShow.eventUID).FirstOrDefault();
        if(activeEvent == null)
        {
            activeEvent = SceneReferenceController.SR.eventManager.completedEvents.Where(x => x.uniqueID == messageToShow.eventUID).FirstOrDefault();
            if(activeEvent == null)
            {
                if(eventBase != null)
                {
                    activeEvent = eventBase;
                }
            }
        }
        if(activeEvent != null)
        {
            // The strand description is only refreshed when the event has a sprite and a non-empty
            // description key. Otherwise the old text stays.
            if(activeEvent.eventSprite != null)
            {

                messagingSystemCurrentEventImage.sprite = activeEvent.eventSprite;
                if(activeEvent.parentObjectiveEventStrand.eventStrandDescriptionKey == "")
                {
                    Debug.LogWarning($"Missing String in Parent Objective Strand: {activeEvent.parentObjectiveEventStrand}");
                }
                else
                {
                    objectiveStrandDescriptionTMP.text = LocalizationManager.Localize(activeEvent.parentObjectiveEventStrand.eventStrandDescriptionKey);
                }
            }
        }
        else
        {
            Debug.LogError($"Cannot find event from message eventUID: {messageToShow.eventUID}");
        }
        // The body is shown even when no event was found.
        mainMessageText.text = LocalizationManager.Localize(messageToShow.messageBodyTextKey, messageToShow.messageBodyTextValuesForInjection); // Applies Localized text to the UI Message Body element.
        if (activeEvent != null)
        {
            objectiveNameTMP.text = LocalizationManager.Localize(activeEvent.eventActivateMessage.messageHeaderTextKey);
            SetNextObjectiveText(activeEvent);
        }
        messageToShow.messageUnread = false;

        // Pin controls appear only for active events. Completed or fallback events hide both
        // buttons.
        EventBase e = SceneReferenceController.SR.eventManager.currentActiveEvents.Where(x => x.uniqueID == currentMessage.eventUID).FirstOrDefault();
        if (e != null)
        {
            // If the current pinned events list does not contain our currently selected event, display Pin.
            SetPinButtonState(!SceneReferenceController.SR.eventManager.currentPinnedUIEvents.Contains(e));
        }
        else
        {
            HidePinButton();
        }
    }
    /// <summary>
    /// Get the next objective in our currently selected objective strand and set it to the nextObjectiveTMP.
    /// </summary>
    /// <param name="e"></param>
    void SetNextObjectiveText(EventBase e)
    {
        ObjectiveEventStrand eventStrand = e.parentObjectiveEventStrand;
        int setIndex = 0;
        for (int i = 0; i < eventStrand.objectiveEvents.Count; i++)
        {
            if (e.eventID == eventStrand.objectiveEvents[i].eventID)
            {
                setIndex = i;
            }
        }
        // We cant look forward so we return path complete +/-
        if (setIndex + 1 >= eventStrand.objectiveEvents.Count)
        {
            nextObjectiveTMP.text = LocalizationManager.Localize("_NoFurtherObjectivesMIssionLog"); 
            return;
        }
        nextObjectiveTMP.text = LocalizationManager.Localize(eventStrand.objectiveEvents[setIndex+1].eventActivateMessage.messageHeaderTextKey);
    }
    /// <param name="eventStrandToShow"></param>
    void SetEventTextElements(ObjectiveEventStrand eventStrandToShow)
    {
        objectiveStrandNameTMP.text = LocalizationManager.Localize(eventStrandToShow.eventStrandNameKey);
        objectiveCompleteCountTMP.text = $"{eventStrandToShow.currentStepInObjectiveStrand}/{eventStrandToShow.objectiveEvents.Count}";
    }
    /// <summary>
    /// Invoked from buttons in the strand intentory.
    /// </summary>
    /// <param name="eventStrandToShow"></param>
    public void DisplaySelectedEventStrand(ObjectiveEventStrand eventStrandToShow)// Invoked from buttons in the Strand Inventory, sets objective text elements and gets all the messages associated with that objective strand and passes them into the Messages Inventory.
    {
        currentlySelectedObjectiveEventStrand = eventStrandToShow;
        SetEventTextElements(eventStrandToShow);

        GetAllMessagesInEventStrand();
    }
    #endregion
    #region UI ELEMENT FUNCTIONS
    /// <summary>
    /// Clears message UI Elements.
    /// </summary>
    public void ShowNoMessages()
    {
        mainMessageText.text = LocalizationManager.Localize("_NoMessageSenderText");
        senderNameText.text = LocalizationManager.Localize("_NoMessageSenderHeaderText");
        messageSubject.text = LocalizationManager.Localize("_NoMessageBodyText");
        recievedTimeText.text = "";
    }
    #endregion
    #region MESSAGING SELECTED CHOICE
    /// <summary>
    /// Returns a selected option based our index.
    /// </summary>
    /// <param name="i"></param>
    public void SelectOption(int i)
    {
        // Does nothing if no event is selected.
        if (selectedEvent != null)
        {
            SelectedOption(selectedEvent.uniqueID, i);
        }
    }
    /// <summary>
    /// Returns a selected option but based on the event
    /// </summary>
    /// <param name="eventUID"></param>
    /// <param name="i"></param>
    public void SelectOption(string eventUID, int i)
    {
        SelectedOption(eventUID, i);
    }
    /// <summary>
    /// Lets the selected choice do what its meants to do.
    /// </summary>
    /// <param name="eventUID"></param>
    /// <param name="selectedIndex"></param>
    public void SelectedOption(string eventUID, int selectedIndex)
    {
        // Looks in active events first, then completed, by uniqueID.
        EventBase e = SceneReferenceController.SR.eventManager.currentActiveEvents.Where(x => x.uniqueID == eventUID).FirstOrDefault();
        if (e == null)
        {
            e = SceneReferenceController.SR.eventManager.completedEvents.Where(x => x.uniqueID == eventUID).FirstOrDefault();
        }

        if (e != null)
        {
            e.SelectOption(selectedIndex);
        }
        else
        {
            Debug.LogError($"Couldn't find event in CurrentEvents List: eventUID: {eventUID}");
        }
        // Focus and alert layout are reset even when the event was not found.
        SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.messagingSystemStartingButton);
        SceneReferenceController.SR.menuController.menuControllerAlerts.RebuildUI();
    }
    public void CloseMessageAlert()
    {
        messageAlertPanel.SetActive(false);
        messagingSystemIcon.material = defaultUIMaterial;
    }
    #endregion
    #region EXTRA ELEMENT FUNCTIONS
    /// <summary>
    /// Toggles on/off our camera render panel which feeds us camera view from our selected building.
    /// </summary>
    /// <param name="gameObjectActive"></param>
    /// <param name="feedLost"></param>
    public void ToggleCameraFeed(bool gameObjectActive, bool feedLost)
    {
        cameraRenderPanel.SetActive(gameObjectActive);
        // Exactly one of the signal-lost object and the render texture object is active
        // afterwards.
        if (feedLost)
        {
            cameraFeedSignalLostObject.SetActive(true);
            cameraFeedRenderTextureObject.SetActive(false);
        }
        else
        {
            cameraFeedSignalLostObject.SetActive(false);
            cameraFeedRenderTextureObject.SetActive(true);
        }
    }
    /// <summary>
    /// Updates the Emergent Event Tag and if relevant, the Event Panel messaging sytem timer.
    /// </summary>
    public void UpdateTimedFillImage()
    {
        // When you start a task event the first time it will populate the tag, so wont be able to update its variables
        for (int i = 0; i < SceneReferenceController.SR.eventManager.currentQueuedEvents.Count; i++)
        {
            if (SceneReferenceController.SR.eventManager.eventObjectTags.Count > i)
            {
                EventBase e = SceneReferenceController.SR.eventManager.currentQueuedEvents.Where(x => SceneReferenceController.SR.eventManager.eventObjectTags[i].associatedEventUID.Contains(x.uniqueID)).FirstOrDefault();
                if (e != null)
                {
                    if(SceneReferenceController.SR.eventManager.eventObjectTags.Count == 0)
                    {
                        Debug.LogWarning("Trying to update tag which doesn't exist");
                    }
                    else
                    {
                        // The fill shrinks as eventTime grows relative to
                        // eventTimeRemainingUntilAutoOpen. A ratio of 0.25 leaves the tag
                        // three-quarters full.
                        SceneReferenceController.SR.eventManager.eventObjectTags[i].timerImage.fillAmount = 1 - (e.eventTime / e.eventTimeRemainingUntilAutoOpen);
                    }
                }
                else
                {
                    Debug.LogWarning("Trying to update tag with a null event");
                }
            }
        }
    }
    public void ResetTimedFillImage(EventBase eventBase)
    {
        if (eventBase == null)
        {
            Debug.LogWarning("Trying to update a tag with a null event");
            return;
        }
        if(SceneReferenceController.SR.eventManager.eventObjectTags.Count == 0)
        {
            Debug.LogWarning("Trying to update a tag that doesn't exist");
            return;
        }
        messageTimeFillImage.fillAmount = 0f;
        try
        {
            // If no tag's associatedEventUID contains the ID, FirstOrDefault returns null and the
            // member access throws into the catch below.
            SceneReferenceController.SR.eventManager.eventObjectTags.Where(x => x.associatedEventUID.Contains(eventBase.uniqueID)).FirstOrDefault().timerImage.fillAmount = 1f;
        }
        catch
        {
            Debug.LogWarning("No ID");
            // Remove any tags that don't have a uid.
            for (int i = 0; i < SceneReferenceController.SR.eventManager.eventObjectTags.Count; i++)
            {
                if(SceneReferenceController.SR.eventManager.eventObjectTags[i].associatedEventUID == null)
                {
                    SceneReferenceController.SR.eventManager.eventObjectTags.RemoveAt(i);
                    i--;
                }
            }
        }
    }
    /// <summary>
    /// Sets the int value of our hoveredOptionButtonIndex.
    /// </summary>
    /// <param name="i"></param>
    public void SetHoveredButtonVariable(int i)
    {
        hoveredOptionButtonIndex = i;
    }
    /// <summary>
    /// Forces a rebuild of our content size fitter UI components where its required.
    /// </summary>
    public void RebuildLayouts()
    {
        // Forced rebuilds make content size fitters pick up the new text in the same frame.
        for (int i = 0; i < rebuildRects.Length; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildRects[i]);
        }
    }
    /// <summary>
    /// Clears the objective panels when the selected strand has no started events. The task count
    /// is shown as "0/0".
    /// </summary>
    private void ResetUIElements()
    {
        objectiveStrandDescriptionTMP.text = "";
        objectiveNameTMP.text = "";
        mainMessageText.text = "";
        objectiveTasksInventory.inventoryBase.ClearInventory();
        objectTaskCountTMP.text = "0/0";
        nextObjectiveTMP.text = LocalizationManager.Localize("_NoFurtherObjectivesMIssionLog");
    }
    #endregion
}
