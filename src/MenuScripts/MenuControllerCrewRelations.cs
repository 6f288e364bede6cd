/*
 * Drives the crew-relations meter and the modal prompt canvas that shows event messages and their
 * decision buttons. SetCrewRelationsUI fills the slider and percentage and picks a warning or
 * default animation by comparing the real value to the crew-relations manager's low threshold.
 * ActivatePromptTextCanvas fills the prompt text, shows one button per choice or a single
 * acknowledge button, and pauses time, switches input to the UI action map and locks movement;
 * DeactivatePromptTextCanvas undoes each of these. OnClickDecision passes the choice to the
 * messaging system and can reopen the canvas once with the decision's success or failure message.
 * The hover handlers fill a panel with a decision's effects, and Initialise must run before the
 * static animation hash keys are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using TMPro;
using System.Linq;
using UnityEngine.InputSystem;

/// <summary>
/// Initialise only computes the warning animator hash keys; the prompt methods rely on state held
/// by the messaging system and SceneReferenceController, not on Initialise.
/// </summary>
public class MenuControllerCrewRelations : MonoBehaviour, IInitialise
{
    public MenuController menuController;

    public UIPromptStyle UIPromptStyle;

    public Slider crewRelationsSlider;
    [SerializeField] TextMeshProUGUI crewRelationsPercentage;
    public Text crewRelationHeaderText;

    public Animator warningAnimator;
    [Header("Hash Keys")]
    //Hash for keys for animators
    public static int playWarningAnimHashKey;
    public static int playDefaultAnimHashKey;


    [Header("Promp Text Canvas")]
    public GameObject promptTextCanvas;
    public Image promptTextCanvasEventImage;
    public Text promptHeaderText, promptDescriptionText, promptSenderText;
    public TextMeshProUGUI promptDescriptionTMP;
    /// <summary>
    /// uIPromptSelections, eventSelectionPrompts and eventSelectionPromptColors are parallel lists
    /// indexed by choice position, so the second and third need at least as many entries as
    /// uIPromptSelections or the reset loop throws.
    /// </summary>
    public List<UIPromptSelection> uIPromptSelections = new List<UIPromptSelection>();
    public List<InventoryItem> UIPromptInventoryItems = new List<InventoryItem>(0);
    public List<GameObject> eventSelectionPrompts = new List<GameObject>(0);
    public List<EventDecisionUI> eventSelectionPromptColors = new List<EventDecisionUI>(0);
    public Text crewNameText, crewTypeText, crewJobRoleText;
    public List<Sprite> emergentEventTagImages;
    public Animator promptTextBackgroundAnimator;
    public GameObject decisionHoverPanel;
    /// <summary>
    /// decisionEffectStrings, decisionEffectGameobjects and decisionEffectImages are parallel rows
    /// indexed by outcome position in the hover panel; a hovered decision with more effects than
    /// rows throws.
    /// </summary>
    public List<Text> decisionEffectStrings;
    public Text availabilityTextForDecisions;
    public List<GameObject> decisionEffectGameobjects;
    public List<Image> decisionEffectImages;
    public Color decisionEffectNeturalColor, decisionEffectPositiveColor, decisionEffectNegativeColor;
    public Text decisionHeaderText;
    public RectTransform hoverPanelHudBackground;
    public RectTransform rewardsPanelHudUpdate;
    public RectTransform selectionDecisionUpdate;
    public VerticalLayoutGroup refreshLayoutGroup;

    [HideInInspector]
    public EventBase currentSelectedEvent;

    [Header("Key Word ref")]
    public SpecialWordsManager specialWordsManager;

    //Animator Hash's for checking if animators are active
    int activeHash = Animator.StringToHash("Active");

    public void Initialise(bool isLoaded)
    {
        playWarningAnimHashKey = Animator.StringToHash("PlayWarning");
        playDefaultAnimHashKey = Animator.StringToHash("PlayDefault");
    }

    /// <summary>
    /// The slider shows the display value while the warning check uses the real value, so an
    /// animated meter can lag behind the warning state.
    /// </summary>
    public void SetCrewRelationsUI(float crewRelationsDisplayValue, float crewRelationsValue)
    {
        crewRelationsSlider.value = crewRelationsDisplayValue;
        // The text reads the slider back rather than the argument, so any clamping by the slider's
        // min and max shows in the percentage.
        crewRelationsPercentage.text = crewRelationsSlider.value + "%";

        // Uses <=, so a value exactly at the threshold already plays the warning.
        if (crewRelationsValue <= SceneReferenceController.SR.crewRelationsManager.lowThresold)
        {
            warningAnimator.SetTrigger(playWarningAnimHashKey);
        }
        else
        {
            warningAnimator.SetTrigger(playDefaultAnimHashKey);
        }

        // Re-localised on every update so a language change is picked up the next time the meter
        // changes.
        UpdateLocalisedText();
    }

    public void UpdateLocalisedText()
    {
        crewRelationHeaderText.text = LocalizationManager.Localize("_CrewRelationsText");
    }

    // Must be called when changing from ActionMap
    public void ActivatePromptTextCanvasSharedFunctionality()
    {
        // Pauses only when the canvas is not yet open, so reopening it for an outcome message does
        // not pause a second time.
        if (!promptTextCanvas.activeSelf)
        {
            SceneReferenceController.SR.timeController.PauseTimeFromMenuOrPrompt();
        }
        promptTextCanvas.SetActive(true);
        SceneReferenceController.SR.persistantController.menuControllerGameStart.SetScanlines(8);
        // Input moves to the UIEvents map here and back to PlayerControls in
        // DeactivatePromptTextCanvas.
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.UIEvents);
        promptTextBackgroundAnimator.SetBoolParam(activeHash, true);
    }

    public void ActivatePromptTextCanvas(MessageObject message, object _currentEvent = null)
    {
        try
        {
            // The as cast yields null for anything that is not an EventBase, including the default
            // null argument.
            EventBase eventBase = _currentEvent as EventBase;
            currentSelectedEvent = eventBase;

            if (eventBase == null)
            {
                // Fallback lookup by the message's eventUID is used only for the image and the
                // decision-count check below; it does not set currentSelectedEvent, so the skip
                // logic never applies to it.
                eventBase = SceneReferenceController.SR.eventManager.currentActiveEvents.FirstOrDefault(x => x.uniqueID == message.eventUID);
            }

            //Skip message logic if toggled on
            if (currentSelectedEvent != null)
            {
                // A skipped message auto-picks option 0 and removes the event tag without opening
                // the canvas, so time, input and audio are left untouched.
                if (currentSelectedEvent.skipMessage == true)
                {
                    currentSelectedEvent.SelectOption(0);
                    currentSelectedEvent.DeactivateEventTag();
                    return;
                }
            }

            // Runs before any text is filled, so if a later step throws, the catch block's
            // DeactivatePromptTextCanvas has an open canvas and paused state to undo.
            ActivatePromptTextCanvasSharedFunctionality();

            promptHeaderText.text = LocalizationManager.Localize(message.messageHeaderTextKey, message.messageHeaderTextValuesForInjection);
            promptDescriptionText.text = LocalizationManager.Localize(message.messageBodyTextKey, message.messageBodyTextValuesForInjection);
            promptSenderText.text = LocalizationManager.Localize("_EmergentEventSenderBaseText") + " " + LocalizationManager.Localize(message.messageSenderTextKey);
            // The TMP body gets the same localised text and is then restyled by the special-words
            // manager; the plain Text description keeps the unstyled copy.
            promptDescriptionTMP.text = LocalizationManager.Localize(message.messageBodyTextKey, message.messageBodyTextValuesForInjection);
            promptDescriptionTMP.text = specialWordsManager.SetCustomStyle(promptDescriptionTMP.text);

            if (eventBase != null)
            {
                // When the event has no sprite, the image from the previous prompt stays on
                // screen.
                if (eventBase.eventSprite != null)
                {
                    promptTextCanvasEventImage.sprite = eventBase.eventSprite;
                }
            }

            // Only logs the mismatch; the method carries on and any out-of-range index later lands
            // in the catch block.
            if (eventBase != null && eventBase.decisions.Count > uIPromptSelections.Count)
            {
                Debug.LogError(eventBase.eventBaseName + " has " + eventBase.decisions.Count + " decisions. " + uIPromptSelections.Count + " UI buttons available.");
            }

            // Every button is hidden, marked available and given normal colours first, so no state
            // from a previous prompt leaks into this one.
            for (int i = 0; i < uIPromptSelections.Count; i++)
            {
                uIPromptSelections[i].gameObject.SetActive(false);
                eventSelectionPrompts[i].gameObject.SetActive(false);
                uIPromptSelections[i].IsSelectionAvailable = true;
                eventSelectionPromptColors[i].SetToNormalColors();
            }

            // For example, three choice keys show buttons 0 to 2 with upper-cased localised text;
            // an empty list shows only button 0 with the acknowledge text.
            if (message.choiceTextList.Count > 0)
            {
                for (int i = 0; i < message.choiceTextList.Count; i++)
                {
                    uIPromptSelections[i].gameObject.SetActive(true);

                    uIPromptSelections[i].selectionText.text = LocalizationManager.Localize(message.choiceTextList[i]).ToUpperInvariant();
                    uIPromptSelections[i].highlightSelectionText.text = LocalizationManager.Localize(message.choiceTextList[i]).ToUpperInvariant();

                    eventSelectionPrompts[i].gameObject.SetActive(true);
                }

                // Runs after the reset loop, so whatever it sets on the buttons is not undone by
                // it.
                SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.SetAvailableOptions();
            }
            else
            {
                //just display an ackowldge option
                uIPromptSelections[0].gameObject.SetActive(true);
                uIPromptSelections[0].selectionText.text = LocalizationManager.Localize("_AcknowledgeMessageText");
                uIPromptSelections[0].highlightSelectionText.text = LocalizationManager.Localize("_AcknowledgeMessageText");
                eventSelectionPrompts[0].gameObject.SetActive(true);
            }

            // Music is dropped, the main HUD hidden, the pause button disabled and movement
            // locked; DeactivatePromptTextCanvas reverses each step.
            SceneReferenceController.SR.gameAudioController.DropMusicAudio();
            menuController.HUDCanvas.SetActive(false);
            menuController.HUDStatCanvas.SetActive(true);

            menuController.pauseGameButton.interactable = false;

            SceneReferenceController.SR.inputController.movementLocked = true;
        }
        catch
        {
            // Any exception above lands here: the related event is looked up again only for the
            // log message, and the canvas is closed so time and input are restored.
            EventBase _Base = SceneReferenceController.SR.eventManager.currentActiveEvents.FirstOrDefault(x => x.uniqueID == message.eventUID);
            if (_Base != null)
            {
                Debug.LogError("Failure activating prompt text canvas for objective: " + _Base.eventBaseName);
            }
            else
            {
                // With no matching event, the message's eventID is logged instead of an event
                // name.
                Debug.LogError("Failure activating prompt text, no associated event found: " + message.eventID);
            }

            Debug.LogError("uIPromptSelections count: " + uIPromptSelections.Count);
            Debug.LogError("eventSelectionPrompts count: " + eventSelectionPrompts.Count);
            Debug.LogError(" message.choiceTextList count: " + message.choiceTextList.Count);
            DeactivatePromptTextCanvas();
        }
    }

    /// <summary>
    /// Restores HUD, scanlines, player input, time, movement and music, and clears both this
    /// controller's and the messaging system's selected event.
    /// </summary>
    public void DeactivatePromptTextCanvas()
    {
        currentSelectedEvent = null;
        menuController.HUDCanvas.SetActive(true);
        menuController.HUDStatCanvas.SetActive(true);
        menuController.pauseGameButton.interactable = true;
        SceneReferenceController.SR.persistantController.menuControllerGameStart.SetScanlines(0);

        promptTextCanvas.SetActive(false);
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
        SceneReferenceController.SR.timeController.ResumeTimeFromMenuOrPrompt();
        SceneReferenceController.SR.inputController.movementLocked = false;

        //Deactivate little prompt icon over events when all decisions are made
        if (SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedObjectTag != null)
        {
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent.DeactivateEventTag();
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedObjectTag = null;
        }
        decisionHoverPanel.SetActive(false);

        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent = null;

        SceneReferenceController.SR.gameAudioController.RestoreMusicAudio();
    }

    /// <summary>
    /// True if any decision has a success or failure message; an empty list gives false.
    /// </summary>
    private bool DecisionHasOutcomeMessages(List<Decision> decisions)
    {
        return decisions.Any(d => d.successMessage != null || d.failureMessage != null);
    }

    public void OnClickDecision(int value)
    {
        // Captured before SelectOption runs, so the rest of the method works on the event that was
        // current at the click.
        EventBase selectedEvent = SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent;
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.SelectOption(value);

        if (selectedEvent == null)
        {
            DeactivatePromptTextCanvas();
            return;
        }

        // outcomeMessageDisplayed makes the outcome prompt show once: the first click sets it and
        // reopens the canvas with the outcome message, and the acknowledge click on that prompt
        // finds it set and closes the canvas.
        if (DecisionHasOutcomeMessages(selectedEvent.decisions) && !selectedEvent.outcomeMessageDisplayed)
        {
            try
            {
                selectedEvent.outcomeMessageDisplayed = true;
                // hasFailedByChance picks the failure message; only the success branch raises the
                // mission reward alert with the decision's outcomes.
                if (!selectedEvent.decisions[value].hasFailedByChance)
                {
                    ActivatePromptTextCanvas(selectedEvent.decisions[value].successMessage, selectedEvent);
                    SceneReferenceController.SR.menuController.menuControllerMissionRewards.MissionRewardAlert(selectedEvent, SceneReferenceController.SR.menuController.menuControllerMissionRewards.objectivePopupCanvasRewardContentParent.transform, 6, true, selectedEvent.decisions[value].outcomes);
                }
                else
                {
                    ActivatePromptTextCanvas(selectedEvent.decisions[value].failureMessage, selectedEvent);
                }
            }
            catch
            {
                // Reached when, for example, value has no matching decision or the chosen message
                // cannot be shown; the canvas is closed either way.
                Debug.LogError("Chosen decision did not have an outcome message");
                DeactivatePromptTextCanvas();
            }
        }
        else
        {
            DeactivatePromptTextCanvas();
        }
        // Runs on every path that has a selected event, after any reward alert may have changed
        // the notification content.
        LayoutRebuilder.ForceRebuildLayoutImmediate(SceneReferenceController.SR.menuController.menuControllerMissionRewards.notificationContentParentRect);
    }

    //sets the hover cost info when moused over a decision
    public void OnHoverEnterDecision(int value)
    {
        // Only emergent events have a hover panel; a null selected event also fails the is check
        // and returns here.
        if (!(SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent is EmergentEvent))
        {
            return;
        }

        EmergentEvent eventSelected = (EmergentEvent)SceneReferenceController.SR.menuController.menuControllerMessagingSystem.selectedEvent;
        if (eventSelected == null)
        {
            return;
        }

        List<EventDecisionEffect> eventDecisionEffects = new List<EventDecisionEffect>();
        // An out-of-range value collects no effects, so the method returns below without touching
        // the panel.
        if (value >= 0 && value < eventSelected.decisions.Count)
        {
            for (int i = 0; i < eventSelected.decisions[value].outcomes.Count; i++)
            {
                eventDecisionEffects.Add(eventSelected.decisions[value].outcomes[i].eventDecisionEffect);
            }
        }

        if (eventDecisionEffects.Count <= 0)
        {
            return;
        }

        // Once the outcome message has been shown, hovering hides the panel instead of describing
        // choices already made.
        if (DecisionHasOutcomeMessages(eventSelected.decisions) && eventSelected.outcomeMessageDisplayed)
        {
            decisionHoverPanel.gameObject.SetActive(false);
        }
        else
        {
            // The header reuses the event's activation-message choice text at the same index as
            // the hovered decision.
            decisionHeaderText.text = LocalizationManager.Localize(eventSelected.eventActivateMessage.choiceTextList[value]);

            for (int i = 0; i < decisionEffectStrings.Count; i++)
            {
                decisionEffectStrings[i].gameObject.SetActive(false);
                // The game-object rows are hidden only when both lists are the same size, so
                // mismatched lists leave old rows visible.
                if (decisionEffectStrings.Count == decisionEffectGameobjects.Count)
                {
                    decisionEffectGameobjects[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < eventDecisionEffects.Count; i++)
            {
                // Effects with ResourceAffected.None keep their row hidden, leaving a gap at that
                // index rather than shifting later rows up.
                if (eventDecisionEffects[i].resourceAffected != EventDecisionEffect.ResourceAffected.None)
                {
                    decisionEffectStrings[i].gameObject.SetActive(true);
                    decisionEffectGameobjects[i].gameObject.SetActive(true);
                    // The localisation key is built from the enum name, so a resource named X
                    // reads "_DecisionXAmountEffect" with the effect's injected value.
                    decisionEffectStrings[i].text = LocalizationManager.Localize("_Decision" + eventDecisionEffects[i].resourceAffected.ToString() + "AmountEffect", eventDecisionEffects[i].decisionEffectsInjectedValue);

                    decisionEffectStrings[i].color = decisionEffectNeturalColor;
                    decisionEffectImages[i].color = decisionEffectNeturalColor;
                }
            }

            // Cases 0, 1 and 2 behave the same: the first outcome with failed requirements sets
            // the text, otherwise the last outcome's text stays. For outcomes [ok A, failed B, ok
            // C] the text is B's; for [ok A, ok C] it is C's. Higher indices show the generic
            // selectable text.
            switch (value)
            {
                case 0:
                    if (eventSelected.decisions[value].outcomes.Count <= 0)
                    {
                        availabilityTextForDecisions.text = LocalizationManager.Localize("_IsSelectableOutcomes");
                    }
                    else
                    {
                        for (int i = 0; i < eventSelected.decisions[value].outcomes.Count; i++)
                        {
                            if (eventSelected.decisions[value].outcomes[i].hasFailedRequirements)
                            {
                                availabilityTextForDecisions.text = eventSelected.decisions[value].outcomes[i].optionAvailabilityText;
                                break;
                            }
                            else
                            {
                                availabilityTextForDecisions.text = eventSelected.decisions[value].outcomes[i].optionAvailabilityText;
                            }
                        }
                    }
                    break;
                case 1:
                    if (eventSelected.decisions[value].outcomes.Count <= 0)
                    {
                        availabilityTextForDecisions.text = LocalizationManager.Localize("_IsSelectableOutcomes");
                    }
                    else
                    {
                        for (int i = 0; i < eventSelected.decisions[value].outcomes.Count; i++)
                        {
                            if (eventSelected.decisions[value].outcomes[i].hasFailedRequirements)
                            {

                                availabilityTextForDecisions.text = eventSelected.decisions[value].outcomes[i].optionAvailabilityText;
                                break;
                            }
                            else
                            {
                                availabilityTextForDecisions.text = eventSelected.decisions[value].outcomes[i].optionAvailabilityText;
                            }
                        }
                    }
                    break;
                case 2:
                    if (eventSelected.decisions[value].outcomes.Count <= 0)
                    {
                        availabilityTextForDecisions.text = LocalizationManager.Localize("_IsSelectableOutcomes");
                    }
                    else
                    {

                        for (int i = 0; i < eventSelected.decisions[value].outcomes.Count; i++)
                        {
                            if (eventSelected.decisions[value].outcomes[i].hasFailedRequirements)
                            {
                                availabilityTextForDecisions.text = eventSelected.decisions[value].outcomes[i].optionAvailabilityText;
                                break;
                            }
                            else
                            {
                                availabilityTextForDecisions.text = eventSelected.decisions[value].outcomes[i].optionAvailabilityText;
                            }
                        }
                    }

                    break;
                default:
                    availabilityTextForDecisions.text = LocalizationManager.Localize("_IsSelectableOutcomes");
                    break;
            }

            // Layouts are rebuilt straight after showing the panel so its size matches the new
            // text in this frame instead of on the next layout pass.
            decisionHoverPanel.gameObject.SetActive(true);
            LayoutRebuilder.ForceRebuildLayoutImmediate(selectionDecisionUpdate);
            LayoutRebuilder.ForceRebuildLayoutImmediate(rewardsPanelHudUpdate);
            LayoutRebuilder.ForceRebuildLayoutImmediate(hoverPanelHudBackground);
        }
    }

    public void OnHoverExitDecision()
    {
        // The background is rebuilt before the panel is hidden.
        LayoutRebuilder.ForceRebuildLayoutImmediate(hoverPanelHudBackground);

        decisionHoverPanel.gameObject.SetActive(false);
    }

    public IEnumerator Delay()
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the delay still finishes if the pause
        // stops scaled time.
        yield return new WaitForSecondsRealtime(1.0f);

        DeactivatePromptTextCanvas();
    }
}
