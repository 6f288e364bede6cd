/*
 * Message asset holding localisation keys, injected format values, choice state and a link to an
 * event by ID and UID. PinMessage and UnpinMessage pass that event UID to the event manager and
 * the objective UI. SaveData copies the persistent fields into a SaveEntityData struct and
 * LoadData writes them back, so the two methods must cover the same fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageObject : ScriptableObject, ISaveable
{
    [Header("Message UID")]
    public int uniqueID;
    [Header("Message Contents")]
    public string messageSenderTextKey;
    public string messageHeaderTextKey;
    public string messageBodyTextKey;
    public Messagetype messagetype;
    [HideInInspector]
    public bool messageUnread;

    [Header("Decision Making messages, button texts and bool to turn on buttons")]
    public bool messageHasChoices = false;
    List<bool> choiceTextListAvailable;
    public List<string> choiceTextList;
    public bool choiceMade;

    [HideInInspector]
    public int selectedChoiceIndex;

    /// <summary>
    /// eventID and eventUID default to -1 and "-1". PinMessage and UnpinMessage pass eventUID
    /// straight on, so it has to hold the target event's UID before either is used.
    /// </summary>
    [Header("Related Event")]
    public int eventID = -1;
    public string eventUID = "-1";

    /// <summary>
    /// These arrays start out empty rather than null. Events such as BasicMessageEvent and
    /// ThreatHintMessageEvent replace a whole array rather than editing it.
    /// </summary>
    [Header("Localisation string formatting")] public string[] messageSenderTextValuesForInjection = { };
    public string[] messageHeaderTextValuesForInjection = { };
    public string[] messageBodyTextValuesForInjection = { };

    public void PinMessage()
    {
        SceneReferenceController.SR.eventManager.PinEvent(eventUID);
    }

    public void UnpinMessage()
    {
        // Clears the objective text for this event before dropping it from the pinned list.
        SceneReferenceController.SR.menuController.menuControllerObjective.DeactivateObjectiveText(eventUID);
        SceneReferenceController.SR.eventManager.RemovePinnedEvent(eventUID);
    }

    //Saving and Loading
    [Serializable]
    public struct SaveEntityData
    {
        public string messageSenderTextKey;
        public string messageHeaderTextKey;
        public string messageBodyTextKey;
        public string messageReceivedTimeStamp;
        public Messagetype messagetype;
        public Urgency messageUrgency;
        public bool messageUnread;
        public bool messageHasChoices;
        /// <summary>
        /// Lists and arrays are reference types, so SaveData's struct shares them with the
        /// MessageObject rather than holding copies.
        /// </summary>
        public List<string> choiceTextList;
        public bool choiceMade;
        public int selectedChoiceIndex;
        public int eventID;
        public string eventUID;
        public string[] messageSenderTextValuesForInjection;
        public string[] messageHeaderTextValuesForInjection;
        public string[] messageBodyTextValuesForInjection;
}

        /// <summary>
        /// uniqueID is not part of the saved data, so a loaded object keeps whatever uniqueID it
        /// already has.
        /// </summary>
        public object SaveData()
    {
        SaveEntityData data = new SaveEntityData()
        {
            messageSenderTextKey = this.messageSenderTextKey,
            messageHeaderTextKey = this.messageHeaderTextKey,
            messageBodyTextKey = this.messageBodyTextKey,
            messagetype = this.messagetype,
            messageUnread = this.messageUnread,
            messageHasChoices = this.messageHasChoices,
            choiceTextList = this.choiceTextList, 
            choiceMade = this.choiceMade,
            selectedChoiceIndex = this.selectedChoiceIndex,
            eventID = this.eventID,
            eventUID = this.eventUID, 
            messageSenderTextValuesForInjection = this.messageSenderTextValuesForInjection,
            messageHeaderTextValuesForInjection = this.messageHeaderTextValuesForInjection,
            messageBodyTextValuesForInjection = this.messageBodyTextValuesForInjection
        };
        // The struct is boxed into object here, and LoadData has to receive this same struct type
        // back.
        return data;
    }

    public void LoadData(System.Object loadData)
    {
        // This is an unboxing cast, so any argument that is not a SaveEntityData, including null,
        // throws.
        SaveEntityData data = (SaveEntityData)loadData;
        messageSenderTextKey = data.messageSenderTextKey;
        messageHeaderTextKey = data.messageHeaderTextKey;
        messageBodyTextKey = data.messageBodyTextKey;
        messagetype = data.messagetype;
        messageUnread = data.messageUnread;
        messageHasChoices = data.messageHasChoices;
        // The saved list reference is taken over directly, so the message and the save data share
        // one list afterwards.
        choiceTextList = data.choiceTextList;
        choiceMade = data.choiceMade;
        selectedChoiceIndex = data.selectedChoiceIndex;
        eventID = data.eventID;
        eventUID = data.eventUID;
        messageSenderTextValuesForInjection = data.messageSenderTextValuesForInjection;
        messageHeaderTextValuesForInjection = data.messageHeaderTextValuesForInjection;
        messageBodyTextValuesForInjection = data.messageBodyTextValuesForInjection;
    }
}
