using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System.Linq;
using PrimeTween;
using Assets.SimpleLocalization;

/// <summary>
/// Contains all Objective menu functions for the UI aspect (HUD and Menu).
/// </summary>
public class MenuControllerObjective : MonoBehaviour
{
    [Header("Parent")]
    public GameObject ObjectiveTextParentGameObject;

    [SerializeField] private RectTransform layoutGroup;

    [Header("UI Objective Items")]
    public UIObjective mainObjectiveUI;

    public List<UIObjective> sideObjectivesUI;
    [Header("UI Texts")]
    public Text objectiveHeaderText;

    public Text objectiveDescriptionText;
    [Header("UI GameObjects")]
    public GameObject objectiveCanvas;

    public GameObject winScreenBackgroundPanel;
    public GameObject loseScreenbackgroundPanel;
    public GameObject endGameButtons;
    public GameObject continueButton;
    public Image[] fullColourImages;
    public Image[] mutedColourImages;
    public Color[] winColours;
    public Color[] loseColours;
    [Header("Localisation")]
    public bool isUpdatedLanguage = true;


    /// <summary>
    /// Used to enable the winlose canvas which allows the players to view outcome of enabled scenario
    /// </summary>
    public void ToggleWinLoseCanvas()
    {
        objectiveCanvas.SetActive(true);
    }

    /// <summary>
    /// Activates the win screen after completing all objectives / enabled scenario.
    /// </summary>
    public void ActivateWinScreen()
    {
        // Both the win and the lose screen open the same full screen panel index.
        SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenFullScreenPanels(6);
        loseScreenbackgroundPanel.SetActive(false);
        winScreenBackgroundPanel.SetActive(true);
        winScreenBackgroundPanel.SetActive(true);
        endGameButtons.SetActive(true);
        objectiveHeaderText.text = LocalizationManager.Localize("_ObjectiveWinTitleText");
        objectiveDescriptionText.text = LocalizationManager.Localize("_ObjectiveWinDescriptionText");

        // winColours and loseColours each need at least two entries: index 0 tints the full colour
        // images and index 1 tints the muted ones.
        for (int i = 0; i < fullColourImages.Length; i++)
        {
            fullColourImages[i].color = winColours[0];
        }
        for (int i = 0; i < mutedColourImages.Length; i++)
        {
            mutedColourImages[i].color = winColours[1];
        }
    }

    /// <summary>    
    /// Activates the lose screen after completing completing a lose game event.
    /// </summary>
    public void ActivateLoseScreen()
    {
        SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenFullScreenPanels(6);
        winScreenBackgroundPanel.SetActive(false);
        loseScreenbackgroundPanel.SetActive(true);
        endGameButtons.SetActive(true);
        // Only the lose screen turns the continue button on; the win screen leaves it in whatever
        // state it already had.
        continueButton.SetActive(true);
        objectiveHeaderText.text = LocalizationManager.Localize("_ObjectiveLoseTitleText");
        objectiveDescriptionText.text = LocalizationManager.Localize("_ObjectiveLoseDescriptionText");

        for (int i = 0; i < fullColourImages.Length; i++)
        {
            fullColourImages[i].color = loseColours[0];
        }
        for (int i = 0; i < mutedColourImages.Length; i++)
        {
            mutedColourImages[i].color = loseColours[1];
        }

        // Only a loss sets this flag. OnClickContinue reads it to choose between going to the load
        // screen and resuming play.
        Game.current.gameOver = true;
    }

    /// <summary>
    /// Will continue the players game into the respective game state.
    /// </summary>
    public void OnClickContinue()
    {

        if (Game.current.gameOver)
        {
            // After a loss the player can't resume, so Continue leads to the save list through the
            // pause menu.
            SceneReferenceController.SR.menuControllerGameStart.ToggleSharedPauseMenu(true);
            objectiveCanvas.SetActive(false);
            SceneReferenceController.SR.menuControllerGameStart.gamePaused = true;
            OnClickLoadGame();
        }
        else
        {
            SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.CloseFullScreenPanels();
            objectiveCanvas.SetActive(false);
            SceneReferenceController.SR.objectiveController.isEndScreen = false;
            // Resumes play at time speed 1, whatever speed was set before the end screen.
            SceneReferenceController.SR.timeController.SetTime(1);
        }
    }

    /// <summary>
    /// Will open the game starting menu if the player has clicked on New Game.
    /// </summary>
    public void OnClickNewGame()
    {
        SceneReferenceController.SR.persistantController.NewGame();        
    }

    /// <summary>
    /// Will send the player back to the Main menu if the player has clicked on Return to Main.
    /// </summary>
    public void OnClickReturnToMainMenu()
    {
        SceneReferenceController.SR.persistantController.ReturnToMainMenu();
    }

    /// <summary>
    /// Will open the save load screen for the player to choose which scenario to load - if the player clicks on Load.
    /// </summary>
    public void OnClickLoadGame()
    {
        SceneReferenceController.SR.persistantController.menuControllerGameStart.ToggleSharedPauseMenu(true);
        objectiveCanvas.SetActive(false);
        loseScreenbackgroundPanel.SetActive(false);
        SceneReferenceController.SR.persistantController.saveGameController.OnClickDisplayPreviousSaves(true);
        SceneReferenceController.SR.persistantController.menuControllerGameStart.OpenSecondaryMenu(1);      
    }

    /// <summary>
    /// Checks to see if there is a space to pin a new objective event into the UI
    /// </summary>
    /// <returns>Returns true of false if browsbale UI space for more objectives is availble</returns>
    public bool CheckSpaceForNewPinnedObjective()
    {
        // A slot counts as free while its GameObject is inactive. An empty list always returns
        // false.
        for (int i = 0; i < sideObjectivesUI.Count; i++)
        {
            if (sideObjectivesUI[i].gameObject.activeSelf == false)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Used to activate an objective event that has been pinned by the player.
    /// This will add it to the heads up display object list for that scenarios event.
    /// </summary>
    /// <param name="objectiveEventBase">Event that is being added to display</param>
    public void ActivateSideObjectiveText(EventBase objectiveEventBase)
    {
        // The parent is shown even when every slot is taken. In that case no slot is assigned and
        // associatedUIObjective is left unchanged.
        ObjectiveTextParentGameObject.SetActive(true);
        for (int i = 0; i < sideObjectivesUI.Count; i++)
        {
            // Takes the first inactive slot only; the break below stops after one assignment.
            if (sideObjectivesUI[i].gameObject.activeSelf == false)
            {
                sideObjectivesUI[i].Reset();
                sideObjectivesUI[i].eventUID = objectiveEventBase.uniqueID;
                sideObjectivesUI[i].eventAssociatedID = objectiveEventBase.eventID;
                sideObjectivesUI[i].gameObject.SetActive(true);
                // Audio events get no timer, cancel or pin button. Timed events get a timer and a
                // cancel button. All others get only the pin button.
                if (objectiveEventBase.isAudioEvent)
                {
                    sideObjectivesUI[i].DeactivateTimeRemainingText();
                    sideObjectivesUI[i].CancelObjectiveButton.SetActive(false);
                    sideObjectivesUI[i].PinObjectiveButton.SetActive(false);
                    sideObjectivesUI[i].AudioIcon.SetActive(true);
                }
                else if (objectiveEventBase.hasTimeLimitToComplete)
                {
                    sideObjectivesUI[i].ActivateTimeRemainingText();
                    sideObjectivesUI[i].CancelObjectiveButton.SetActive(true);
                    sideObjectivesUI[i].PinObjectiveButton.SetActive(false);
                    sideObjectivesUI[i].AudioIcon.SetActive(false);
                }
                else
                {
                    sideObjectivesUI[i].DeactivateTimeRemainingText();
                    sideObjectivesUI[i].CancelObjectiveButton.SetActive(false);
                    sideObjectivesUI[i].PinObjectiveButton.SetActive(true);
                    sideObjectivesUI[i].AudioIcon.SetActive(false);
                }
                sideObjectivesUI[i].objectiveHeaderText.text = LocalizationManager.Localize(objectiveEventBase.eventActivateMessage.messageHeaderTextKey);
                // Task rows are matched to tasks by index, so a slot needs at least as many
                // UIObjectiveTasks as the event has tasks. An audio task leaves its row untouched,
                // which can leave a gap.
                for (int j = 0; j < objectiveEventBase.allObjectiveTasks.Count; j++)
                {
                    // The cast yields null for any task that is not an AudioEventTask, and the
                    // negation of that is true, so only non-audio tasks get a row.
                    if (!(objectiveEventBase.allObjectiveTasks[j] as AudioEventTask))
                    {
                        sideObjectivesUI[i].UIObjectiveTasks[j].gameObject.SetActive(true);
                        sideObjectivesUI[i].UIObjectiveTasks[j].stepText.text = LocalizationManager.Localize(objectiveEventBase.allObjectiveTasks[j].shortDescriptionKey);
                    }
                }
                // Gives the event a reference back to the slot that now displays it.
                objectiveEventBase.associatedUIObjective = sideObjectivesUI[i];
                break;
            }
        }
        // Rebuilds now so the newly activated rows are sized and placed in this frame rather than
        // the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup);
        UpdateObjectiveTrackedInfo(objectiveEventBase);
    }

    /// <summary>
    /// Updates an objctive event that has been pinned when a player completes a task - updates the UI and tracked variables.
    /// </summary>
    /// <param name="objectiveEventBase">Event that has been updated</param>
    public void UpdateObjectiveTrackedInfo(EventBase objectiveEventBase)
    {
        // Slots are found by uniqueID and the first match wins. An event that is not pinned has no
        // slot, so the method does nothing.
        UIObjective objective = sideObjectivesUI.FirstOrDefault(x => x.eventUID == objectiveEventBase.uniqueID);

        if (objective == null)
        {
            return;
        }

        for (int i = 0; i < objectiveEventBase.allObjectiveTasks.Count; i++)
        {
            if (!(objectiveEventBase.allObjectiveTasks[i] as AudioEventTask))
            {
                objective.UIObjectiveTasks[i].gameObject.SetActive(true);
                objective.UIObjectiveTasks[i].stepText.text = LocalizationManager.Localize(objectiveEventBase.allObjectiveTasks[i].shortDescriptionKey);
            }
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup);
        // Flushes pending canvas changes so the rebuilt layout shows immediately.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Updates the time remaining text of a pinned timed objective event - updates the UI.
    /// </summary>
    /// <param name="timedEvent">Event that has been updated</param>
    public void UpdateTimeRemainingText(EventBase timedEvent)
    {
        // The difference is read as hours. For example, 53.5 gives "02 days 05 hrs Remaining": the
        // 30 minutes are dropped, not rounded. The custom format prints no sign, so a negative
        // remainder reads like a positive one.
        TimeSpan t = TimeSpan.FromHours(timedEvent.eventTimeRemainingToCompleteTasks - timedEvent.eventTime);
        string answer = t.ToString("dd") + " days " + t.ToString("hh") + " hrs Remaining";

        UIObjective objective = sideObjectivesUI.FirstOrDefault(x => x.eventUID == timedEvent.uniqueID);
        if (objective != null)
        {
            objective.SetTimeRemainingText(answer);
        }
    }

    /// <summary>
    /// Updates an objective event when a task has been completed - updates the UI.
    /// </summary>
    /// <param name="objectiveEventBase">Event that had been updated</param>
    public void UpdateEventTaskUI(EventBase objectiveEventBase)
    {
        UIObjective objective = sideObjectivesUI.FirstOrDefault(x => x.eventUID == objectiveEventBase.uniqueID);
        if (objective == null) { return; }
        for (int i = 0; i < objectiveEventBase.allObjectiveTasks.Count; i++)
        {
            // Rows are only ever marked complete here and never reverted.
            if (objectiveEventBase.allObjectiveTasks[i].IsTaskComplete == true)
            {
                objective.UIObjectiveTasks[i].CompleteTask();
            }
        }
    }

    /// <summary>
    /// Deactivates an objective event if it has been completed by the player - removes it from the UI.
    /// </summary>
    /// <param name="eventUID">Event that has been completed.</param>
    public void DeactivateObjectiveText(string eventUID)
    {
        for (int i = 0; i < sideObjectivesUI.Count; i++)
        {
            // There is no break, so every slot carrying this UID is completed and reset.
            if (sideObjectivesUI[i].eventUID == eventUID)
            {
                sideObjectivesUI[i].CompleteObjective();
                sideObjectivesUI[i].Reset();
            }
        }
        // The main objective slot is checked separately because it is not part of
        // sideObjectivesUI.
        if (mainObjectiveUI.eventUID == eventUID)
        {
            mainObjectiveUI.Reset();
        }

        // The event manager is told to unpin even when no slot matched the UID.
        SceneReferenceController.SR.eventManager.RemovePinnedEvent(eventUID);
    }
}
