/*
 * A UI tag over a scene object that sets its look from a TagInformation and, when clicked, either
 * moves the camera to the tagged object, opens the expedition map on a cached expedition object,
 * or activates the queued event linked by its first stored event ID. OnCreation branches on
 * tagStatus to choose which panels show and which sprites and colours apply. It also stores
 * targetObject, cachedExpeditionObject, associatedMessageType and snapToObjectOnClick, which
 * ActivateCrewTag reads later. Clicks come through OnPointerClick, then OnClickCrewTag or
 * AutoFireCrewTag write this tag and an event into the messaging system's shared selection before
 * ActivateCrewTag acts on it. OnHover and OnExit scale objectTransform and toggle the hover
 * graphics, and OnDestroy unregisters the tag from the status-tag lists.
 */
using ProTrek;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// <para> Running the show for UI tags that appear over objects. </para>
/// </summary>
public class ObjectTag : UITag, IPointerClickHandler
{
    /// <summary>
    /// Status icon for the non-crew tag types; Crew, Objective, PointOfInterestEvent and
    /// AnomalyTumor tags hide it and show crewImage instead.
    /// </summary>
    public Image objectTagImage;

    public Sprite repairSprite;
    public Material repairSpriteMaterial;
    /// <summary>
    /// Toggled only through SetRepairPanel; OnCreation hides it for damaged, attacked and destroyed
    /// tags.
    /// </summary>
    public GameObject repairingPanel;
    /// <summary>
    /// Shows the building's integrity on Integrity tags and is hidden when that value reaches 99 or
    /// more.
    /// </summary>
    public Text repairPercentageText;
    public RectTransform repairPercentageRectTransform;

    /// <summary>
    /// OnHover sets this to (1.1, 1.1, 1) and OnExit to (1, 1, 1), so any other scale set elsewhere
    /// is overwritten.
    /// </summary>
    public Transform objectTransform; // what object are we scaling when we focus over the tag

    // Crew Tag
    [Header("Crew Panel")]
    public GameObject crewTagPanel;

    /// <summary>
    /// Icon for crew-style tags; its sprite comes either from emergentEventTagImages in
    /// SetUpObjectTag or from objectStatusTagSprites indexed by the tag type.
    /// </summary>
    public Image crewImage;
    public Image crewBackgroundImage;

    // Colours for mesages, background fills and then the panels that are used to showing the object to clicked over
    public Color crewFillBackgroundImageNeturalColor;
    /// <summary>
    /// The urgent pair is used by both the Request and ImportantInformation branches of
    /// SetUpObjectTag.
    /// </summary>
    public Color crewFillBackgroundImageUrgentColor;
    public Color crewFillImageNeturalColor;
    public Color crewFillImageUrgentColor;
    public Color crewFillImagePositiveColor;
    public Color crewFillImageObjectiveColor;
    /// <summary>
    /// Used by the Objective branch, while crewRequestColour below is used by the Environmental
    /// branch rather than Request.
    /// </summary>
    public Color crewObjectiveColour;
    public Color crewRequestColour;

    /// <summary>
    /// Applied to the fill, icon and both hover images of AnomalyTumor tags instead of going
    /// through SetUpObjectTag.
    /// </summary>
    public Color anomalousTumorColour;

    /// <summary>
    /// OnCreation appends one ID per crew-style tag, but OnClickCrewTag only ever looks up the
    /// entry at index 0.
    /// </summary>
    public List<string> associatedEventUID = new List<string>();

    [Header("Hover images")]
    [SerializeField] private GameObject hoverObject;
    /// <summary>
    /// Shown and hidden together with hoverObject in OnHover and OnExit.
    /// </summary>
    [SerializeField] private GameObject arrowHoverObject;

    /// <summary>
    /// Both hover images are recoloured to match the fill colour chosen for the tag type.
    /// </summary>
    [SerializeField] private Image hoverArrow;
    [SerializeField] private Image hoverCircle;

    [Header("Timed Image Panel")]
    public GameObject timedImagePanel;

    public Image timerImage;
    /// <summary>
    /// Fill and background colours are set per message type in SetUpObjectTag or directly in
    /// OnCreation.
    /// </summary>
    public Image fillBackgroundImage;
    public Image fillImage;

    /// <summary>
    /// Set only by the TimedTag branch; ActivateCrewTag returns early on the snap path when it is
    /// still null.
    /// </summary>
    private GameObject targetObject;
    /// <summary>
    /// Set only by the AnomalyTumor branch; ActivateCrewTag stops before opening the expedition
    /// panel if the lookup found nothing.
    /// </summary>
    private ExpeditionObject cachedExpeditionObject;

    //Message type int stored on object level here
    public int associatedMessageType = 0;
    /// <summary>
    /// True only after the TimedTag branch; it sends a click to the camera path instead of the
    /// event path.
    /// </summary>
    private bool snapToObjectOnClick;

    /// <summary>
    /// List.Remove returns false when the tag is not in a list, so a tag registered in only one
    /// list is still removed without error.
    /// </summary>
    public void OnDestroy()
    {
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allTags.Remove(this);
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allObjectTags.Remove(this);
    }

    /// <summary>
    /// Sets up all of the differnet types of object tag
    /// </summary>
    /// <param name="tagInformation"></param>
    public override void OnCreation(TagInformation tagInformation)
    {
        // Reset first so that only the TimedTag branch can leave it true.
        snapToObjectOnClick = false;

        // Default icon colour; the UnderAttack timed branch overwrites it with red.
        objectTagImage.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);

        if (tagInformation.tagStatus == SubTagTypes.Integrity)
        {
            repairPercentageText.gameObject.SetActive(true);
            objectTagImage.gameObject.SetActive(true);

            // The sprite array is indexed by the enum's integer value, so its order has to follow
            // SubTagTypes.
            objectTagImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.tagStatus];
            var buildingModule = tagInformation.objectToTag.GetComponent<BuildingModule>();
            // With no BuildingModule the null-conditional gives null, and "" + null is an empty
            // string, so the text shows nothing.
            repairPercentageText.text = "" + buildingModule?.BuildingIntegrity;

            // A null integrity compares as false here, so the empty text stays active; an
            // integrity of 98 shows "98" and 99 hides it.
            if (buildingModule?.BuildingIntegrity >= 99)
            {
                repairPercentageText.gameObject.SetActive(false);
            }
        }

        //Use the message sent and process it to the correct tag needed
        else if (tagInformation.tagStatus == SubTagTypes.TimedTag)
        {
            objectTagImage.gameObject.SetActive(true);
            // Unlike the other branches the sprite is chosen by the icon field, not by tagStatus.
            objectTagImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.icon];

            targetObject = tagInformation.objectToTag;
            // The tag is registered with the temporary buildings manager against the tagged
            // object's BuildingModule.
            SceneReferenceController.SR.temporaryBuildingsManager.SetStatusTag(targetObject.GetComponent<BuildingModule>(), this);

            //activate them all since theye all are needed in all but repair situation

            crewTagPanel.SetActive(true);

            // An UnderAttack icon gets red colours through the Danger setup; otherwise the colours
            // are set directly below.
            if (tagInformation.icon == SubTagTypes.UnderAttack)
            {
                crewTagPanel.SetActive(true);
                objectTagImage.color = UIStyle.Instance.GetColour(UIColours.Red);

                this.associatedMessageType = 5; // "Danger" red

                SetUpObjectTag(associatedMessageType);
                // Runs after SetUpObjectTag so the tag-type sprite replaces the
                // emergentEventTagImages sprite that the Danger branch assigns.
                crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.icon];
                snapToObjectOnClick = true;
            }
            else
            {
                // This path keeps associatedMessageType unchanged and skips SetUpObjectTag,
                // colouring everything with the default UI colour.
                crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.icon];

                //snapToObjectOnClick system is used to determine whether we want to connect the position of the cinemachine panel ot the environment on click - it knows it exists there

                fillImage.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                fillBackgroundImage.color = Color.black;
                crewImage.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);

                hoverArrow.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                hoverCircle.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                snapToObjectOnClick = true;
            }

            timedImagePanel.SetActive(true);
        }
        else if (tagInformation.tagStatus == SubTagTypes.BuildingDamaged || tagInformation.tagStatus == SubTagTypes.UnderAttack || tagInformation.tagStatus == SubTagTypes.BuildingDestoryed)
        {
            // Damaged, attacked and destroyed tags show only the status icon, with the repair
            // panel and percentage hidden.
            objectTagImage.gameObject.SetActive(true);
            SetRepairPanel(false);
            objectTagImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.tagStatus];
            repairPercentageText.gameObject.SetActive(false);

            // This checks the icon, not tagStatus, so a BuildingDamaged status with an UnderAttack
            // icon still gets Danger colours; snapToObjectOnClick stays false, so a click takes
            // the event path.
            if (tagInformation.icon == SubTagTypes.UnderAttack)
            {
                this.associatedMessageType = 5; // "Danger" red

                SetUpObjectTag(associatedMessageType);
            }
        }
        else if (tagInformation.tagStatus == SubTagTypes.Crew)
        {
            objectTagImage.gameObject.SetActive(false);
            crewTagPanel.SetActive(true);
            timedImagePanel.SetActive(true);

            // Crew, Objective and PointOfInterestEvent tags all store the event reference, take
            // their message type from the tag information and register in eventObjectTags; only
            // their statement order differs.
            associatedEventUID.Add(tagInformation.eventRef);

            this.associatedMessageType = tagInformation.messsageObjectRef;
            SetUpObjectTag(associatedMessageType);

            // Registering here lets ActivateCrewTag remove this tag from eventObjectTags once its
            // event is activated.
            SceneReferenceController.SR.eventManager.eventObjectTags.Add(this);
        }
        else if (tagInformation.tagStatus == SubTagTypes.Objective)
        {
            objectTagImage.gameObject.SetActive(false);
            crewTagPanel.SetActive(true);
            timedImagePanel.SetActive(true);

            this.associatedMessageType = tagInformation.messsageObjectRef;
            associatedEventUID.Add(tagInformation.eventRef);

            SetUpObjectTag(associatedMessageType);
            SceneReferenceController.SR.eventManager.eventObjectTags.Add(this);
        }
        else if (tagInformation.tagStatus == SubTagTypes.PointOfInterestEvent)
        {
            objectTagImage.gameObject.SetActive(false);
            crewTagPanel.SetActive(true);
            timedImagePanel.SetActive(true);
            associatedEventUID.Add(tagInformation.eventRef);

            this.associatedMessageType = tagInformation.messsageObjectRef;

            SetUpObjectTag(associatedMessageType);

            // Finally we need to ensure that when this tag is clicked on it causes the rest of the associated tags to have all of features reset appropraitly
            SceneReferenceController.SR.eventManager.eventObjectTags.Add(this);
        }
        else if (tagInformation.tagStatus == SubTagTypes.AnomalyTumor)
        {
            // AnomalyTumor tags store the event reference but do not register in eventObjectTags.
            objectTagImage.gameObject.SetActive(false);
            crewTagPanel.SetActive(true);
            timedImagePanel.SetActive(true);

            associatedEventUID.Add(tagInformation.eventRef);

            // The expedition object found for the tagged object is kept for the expedition path in
            // ActivateCrewTag.
            cachedExpeditionObject = SceneReferenceController.SR.explorationManager.FindExpeditionObjectReferance(tagInformation.objectToTag, true);

            this.associatedMessageType = 6; //"Expedition" - see UIColours which has a color for this.
            // The sprite is indexed by tagStatus, which here is AnomalyTumor.
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.tagStatus];
            fillImage.color = anomalousTumorColour;
            fillBackgroundImage.color = Color.black;
            crewImage.color = anomalousTumorColour;
            hoverArrow.color = anomalousTumorColour;
            hoverCircle.color = anomalousTumorColour;
        }
        else
        {
            // Any other status shows only the status icon, with both crew panels hidden.
            objectTagImage.gameObject.SetActive(true);
            crewTagPanel.SetActive(false);
            timedImagePanel.SetActive(false);
            objectTagImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[(int)tagInformation.tagStatus];
        }
    }

    // Repair image update
    public void SetRepairPanel(bool set)
    {
        repairingPanel.SetActive(set);
    }

    /// <summary>
    /// Selects the queued event with the given unique ID and activates this tag
    /// </summary>
    /// <param name="eventUniqueID"></param>
    public void AutoFireCrewTag(string eventUniqueID = "")
    {
        // If no queued event has the given ID, FirstOrDefault yields null, and ActivateCrewTag
        // then logs an error and stops on the event path.
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedObjectTag = this;

        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent = SceneReferenceController.SR.eventManager.currentQueuedEvents.FirstOrDefault(x => x.uniqueID == eventUniqueID);

        ActivateCrewTag();
    }

    /// <summary>
    /// When activating crew tag - and if that tag is attacked to an event this is where it works out what event that is
    /// and passes the correct messageData to trigger events
    /// </summary>
    public void OnClickCrewTag()
    {
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedObjectTag = this;

        try
        {
            // An empty associatedEventUID makes the index inside the lambda throw, caught below;
            // when currentQueuedEvents is empty the lambda never runs and the result is null
            // anyway.
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent = SceneReferenceController.SR.eventManager.currentQueuedEvents.FirstOrDefault(x => x.uniqueID == associatedEventUID[0]);
        }
        catch (Exception)
        {
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent = null;
        }

        ActivateCrewTag();
    }

    /// <summary>
    /// Chooses one of three paths: the camera snap, the expedition panel for message type 6, or
    /// activating the selected event.
    /// </summary>
    private void ActivateCrewTag()
    {
        if (snapToObjectOnClick)
        {
            if (targetObject == null)
            {
                return;
            }
            // OnExit runs first so the hover graphics and the 1.1 scale are cleared before the
            // camera moves.
            OnExit();
            SceneReferenceController.SR.cameraController.SendCameraToPosition(targetObject.transform);
        }
        else
        {
            if (associatedMessageType == 6)
            {
                // OnExit runs before the null check, so the hover state is cleared even when no
                // expedition object was cached.
                OnExit();
                
                if (cachedExpeditionObject == null)
                {
                    return;
                }

                var expeditionController = SceneReferenceController.SR.menuController.menuControllerExploration;
                
                SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenFullScreenPanels(MessageBoxType.Expeditions);
                // The cached object's world position is converted to a map position before the
                // zoom image focuses on it.
                expeditionController.uIZoomImage.FocusOnImagePosition(6, expeditionController.GetMapPositionFromWorldPosition(cachedExpeditionObject.transform.position));
                expeditionController.expeditionSetup.OpenPanel(cachedExpeditionObject);

                return;
            }

            if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent == null)
            {
                Debug.LogError("Selected Event == null, Looking for ");
                return;
            }

            // The event is marked active before ProcessQueue receives it.
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.isEventActive = true;
            SceneReferenceController.SR.eventManager.ProcessQueue(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent);

            // The message is taken before the type checks; a POIEvent swaps it below for the value
            // read through the POIEvent type.
            MessageObject msg = SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.eventActivateMessage;

            if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent != null)
            {
                // Only events with at least one objective task are pinned.
                if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.allObjectiveTasks.Count > 0)
                {
                    SceneReferenceController.SR.eventManager.AddPinnedEvent(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent);
                }

                if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent is ObjectiveEventBase)
                {
                    // Objective events also pass their activation message to the messaging system,
                    // on top of the prompt canvas below.
                    SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(msg);
                }

                if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent is POIEvent)
                {
                    msg = (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent as POIEvent).eventActivateMessage;
                }

                // After resetting the event's timed fill, this tag leaves eventObjectTags, so
                // later event-wide updates no longer reach it.
                SceneReferenceController.SR.menuController.menuControllerMessagingSystem.ResetTimedFillImage(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent);

                SceneReferenceController.SR.eventManager.eventObjectTags.Remove(this);
            }

            // The prompt canvas gets the chosen message together with the selected event.
            SceneReferenceController.SR.menuController.menuControllerCrewRelations.ActivatePromptTextCanvas(msg, SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent);
        }
    }

    /// <summary>
    /// Gives each tag type its own image and colurs
    /// </summary>
    /// <param name="messageTypeInt"></param>
    public void SetUpObjectTag(int messageTypeInt)
    {
        // Values that match no branch leave every colour and sprite unchanged, and the branches
        // need emergentEventTagImages to hold at least six entries because index 5 is used.
        Messagetype messageBotType = (Messagetype)messageTypeInt;

        if (messageBotType == Messagetype.Request)
        {
            // Request uses image 4 with the urgent colours; Environmental reuses image 4 with the
            // request and neutral colours.
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerCrewRelations.emergentEventTagImages[4];

            fillImage.color = crewFillImageUrgentColor;
            fillBackgroundImage.color = crewFillBackgroundImageUrgentColor;

            crewImage.color = crewFillImageUrgentColor;

            hoverArrow.color = crewFillImageUrgentColor;
            hoverCircle.color = crewFillImageUrgentColor;
        }
        else if (messageBotType == Messagetype.Environmental)
        {
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerCrewRelations.emergentEventTagImages[4];

            fillImage.color = crewRequestColour;
            fillBackgroundImage.color = crewFillBackgroundImageNeturalColor;

            crewImage.color = crewRequestColour;

            hoverArrow.color = crewRequestColour;
            hoverCircle.color = crewRequestColour;
        }
        else if (messageBotType == Messagetype.ImportantInformation)
        {
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerCrewRelations.emergentEventTagImages[2];

            fillImage.color = crewFillImageUrgentColor;
            fillBackgroundImage.color = crewFillBackgroundImageUrgentColor;

            crewImage.color = crewFillImageUrgentColor;

            hoverArrow.color = crewFillImageUrgentColor;
            hoverCircle.color = crewFillImageUrgentColor;
        }
        else if (messageBotType == Messagetype.Objective)
        {
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerCrewRelations.emergentEventTagImages[5];

            fillImage.color = crewObjectiveColour;
            fillBackgroundImage.color = crewFillBackgroundImageNeturalColor;

            crewImage.color = crewObjectiveColour;

            hoverArrow.color = crewObjectiveColour;
            hoverCircle.color = crewObjectiveColour;
        }
        else if (messageBotType == Messagetype.DecisionMaking)
        {
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerCrewRelations.emergentEventTagImages[1];

            // The fill uses the neutral image colour, while the icon and hover images use the
            // neutral background colour.
            fillImage.color = crewFillImageNeturalColor;
            fillBackgroundImage.color = crewFillBackgroundImageNeturalColor;

            crewImage.color = crewFillBackgroundImageNeturalColor;

            hoverArrow.color = crewFillBackgroundImageNeturalColor;
            hoverCircle.color = crewFillBackgroundImageNeturalColor;
        }
        else if (messageBotType == Messagetype.Danger)
        {
            crewImage.sprite = SceneReferenceController.SR.menuController.menuControllerCrewRelations.emergentEventTagImages[1];

            // Danger uses the shared red with a black background, ignoring the serialized colours.
            fillImage.color = UIStyle.Instance.GetColour(UIColours.Red);
            fillBackgroundImage.color = Color.black;

            crewImage.color = UIStyle.Instance.GetColour(UIColours.Red);

            hoverArrow.color = UIStyle.Instance.GetColour(UIColours.Red);
            hoverCircle.color = UIStyle.Instance.GetColour(UIColours.Red);
        }
    }

    public override void OnHover()
    {
        // The base hover runs first, then the hover graphics, the scale-up and the highlight
        // sound.
        base.OnHover();

        hoverObject.SetActive(true);
        arrowHoverObject.SetActive(true);

        // Vector3 is a struct and localScale returns a copy, so the edited copy has to be assigned
        // back; Set replaces all three components.
        Vector3 scale = objectTransform.localScale;
        scale.Set(1.1f, 1.1f, 1);

        objectTransform.localScale = scale;

        SceneReferenceController.SR.persistentAudioController.PlayUIHighlightSoundEffect();
    }

    public override void OnExit()
    {
        base.OnExit();

        hoverObject.SetActive(false);
        arrowHoverObject.SetActive(false);

        Vector3 scale = objectTransform.localScale;
        scale.Set(1, 1, 1);

        objectTransform.localScale = scale;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while object placement is in any state other than Empty.
        if (SceneReferenceController.SR.objectPlacement.ObjectToPlaceState != ObjectPlacement.BuildModeState.Empty)
        {
            return;
        }

        OnClickCrewTag();
    }
}
