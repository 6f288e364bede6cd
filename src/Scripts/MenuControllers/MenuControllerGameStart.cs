/*
 * Drives the menu shared by the main menu and the in-game pause screen. SetGameUI picks the
 * buttons, patch notes, popup and audio that belong to a scene index. ToggleSharedPauseMenu shows
 * or hides the menu, locks movement and sets a scanline post-process effect. The secondary-menu
 * methods swap the top-level buttons for one second-level panel and back, and RebuildUI forces the
 * listed layouts to update after visibility changes.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using PrimeTween;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class MenuControllerGameStart : MonoBehaviour
{
    [HideInInspector]
    public MenuController menuController;
    public PersistantController persistantController;
    public PersistentAudioController audioController;

    [Header("Game Menu to be used between scenes")]
    public GameObject sharedMenu;

    [Header("Button Text to change between scenes")]
    public Text ChangeSceneButtonText;

    [Header("Buttons")]
    public GameObject menuBackground;
    public GameObject returnToGameButton;
    public GameObject continueButton;
    public GameObject newGameButton;
    public GameObject userReportButton;
    public GameObject openSaveMenuButton;
    public GameObject exitToMenuButton;
    public GameObject openModSceneButton;
    public GameObject selectTutorialStartingButton;
    public GameObject selectCustomiseScenarioButton;
    public GameObject[] menuButtons;

    [Header("Patch Notes")]
    public GameObject patchNotesParent;
    public GameObject patchNotesContent;
    public GameObject expandButton;
    public GameObject collapseButton;
    public GameObject newTag;
    private bool hasPatchNotesBeenViewed;

    [Header("Tertiary Buttons")]
    public GameObject tertiaryParent;
    public GameObject[] tertiaryMenuButtons;

    [Header("Button Text for Save/Load")]
    [SerializeField]
    public GameObject saveGameButton;

    public bool gamePaused; //Whether the game is paused from entering the pause menu  

    [HideInInspector]
    public GameController gameController;

    [SerializeField]
    private GameObject topLevelMenuObject; //enables you to deactivate the parent of menu buttons to open second level menus like Load, Save, Options

    [SerializeField]
    public GameObject secondLevelMenuSharedObject;
    [SerializeField]
    public List<GameObject> secondLevelMenuObjects;

    public GameObject customScenarioPanel;

    public GameObject eaPopupPanel;
    public Text scenarioStartingCrewText;

    public TextMeshProUGUI playTimeText;
    public bool isInGame = false;

    [SerializeField]
    private RectTransform[] UIElementsToRebuild;

    /// <summary>
    /// Cached volume that holds the scanline override.
    /// </summary>
    private Volume v;
    private Volume Volume
    {
        // Resolved lazily: when a scene reference controller exists it supplies the global volume,
        // otherwise the first Volume found in the scene is used. Unity's null check also
        // re-resolves once the cached volume has been destroyed.
        get
        {
            if (v == null)
            {
                if (SceneReferenceController.SR == null)
                {
                    v = (Volume)FindObjectOfType(typeof(Volume));
                }
                else
                {
                    v = SceneReferenceController.SR.globalVolume;
                }
            }

            return v;
        }
        set => v = value;
    }

    IE.RichFX.Scanlines scanlines;

    /// <summary>
    /// Fetches the scanline override once at startup; SetScanlines fetches it again on each call.
    /// </summary>
    void Awake()
    {
        Volume.profile.TryGet(out scanlines);
    }

    /// <summary>
    /// sceneToLoad 0 is the main menu, 1 and 4 hide the menu, and 2 is in-game; any other value
    /// changes nothing. The menuButtons indices follow the inline comments, and index 4 is only
    /// ever hidden.
    /// </summary>
    public void SetGameUI(int sceneToLoad)
    {

        switch (sceneToLoad)
        {
            case 0:
                isInGame = false;
                ToggleSharedPauseMenu(true);
                menuButtons[0].SetActive(false); // Return to game
                menuButtons[3].SetActive(false); //Continue
                menuButtons[2].SetActive(true); //new game
                menuButtons[5].SetActive(false); //user report
                menuButtons[1].SetActive(true); //exit to menu
                menuBackground.SetActive(false);
                continueButton.SetActive(true);
                audioController.PlayMainMenuAudio();
                TogglePatchNotesVisibility(true);
                // The early-access popup shows only while gameStarted is false, and the tertiary
                // buttons show only when the popup is hidden.
                eaPopupPanel.gameObject.SetActive(!persistantController.gameStarted);
                tertiaryParent.SetActive(!eaPopupPanel.activeSelf);
                RebuildUI();
                break;
            case 1:
                ToggleSharedPauseMenu(false);
                break;
            case 2:
                ToggleSharedPauseMenu(false);
                isInGame = true;
                menuButtons[4].SetActive(false);
                menuButtons[1].SetActive(false);//exit to menu
                menuButtons[2].SetActive(true); // New game         
                menuButtons[5].SetActive(true); // user report
                menuButtons[0].SetActive(true); //Return to game
                menuButtons[3].SetActive(true);//Continue Game
                eaPopupPanel.gameObject.SetActive(false);
                // In game the patch notes are hidden and collapsed; TogglePatchNotesVisibility
                // would hide them anyway because isInGame was set just above.
                TogglePatchNotesVisibility(false);
                CollapseExpandPatchNotes(false);
                menuBackground.SetActive(true);
                continueButton.SetActive(false);
                RebuildUI();
                // Starts fades on both main-menu audio tracks through coroutines hosted by this
                // component.
                StartCoroutine(persistantController.audioController.StartFade(audioController.mainMenuAudio, 4f, 0f, 3f));
                StartCoroutine(persistantController.audioController.StartFade(audioController.mainMenuIntroAudio, 4f, 0f, 3f));
                break;
            case 4:
                ToggleSharedPauseMenu(false);
                menuButtons[0].SetActive(false); // Return to game
                menuButtons[4].SetActive(false);
                menuButtons[1].SetActive(false);//exit to menu
                menuButtons[2].SetActive(false); // New game         
                menuButtons[3].SetActive(true);//Continue Game
                break;
          
        }
    }

    /// <summary>
    /// When the game is over, the game-over buttons are applied and a request to hide the menu is
    /// ignored, so the menu stays up.
    /// </summary>
    public void ToggleSharedPauseMenu(bool active)
    {
        if (Game.current != null && Game.current.gameOver)
        {
            SetGameOverUI();

            if (!active)
            {
                return;
            }
        }

        sharedMenu.SetActive(active);
        // The play-time text is shown only in developer mode.
        playTimeText.gameObject.SetActive(DeveloperMode.DM.isDevMode);
        // Skipped when there is no scene reference controller.
        if (SceneReferenceController.SR)
        {
            SceneReferenceController.SR.inputController.movementLocked = active;
        }

        // Scanline intensity is 8 while the menu is shown and 0 when it is hidden.
        if (sharedMenu.activeSelf)//pause
        {
            SetScanlines(8);
        }
        else//unpause
        {
            SetScanlines(0);
        }


        if (active) RebuildUI();
    }
    /// <summary>
    /// Hides the user report and return-to-game buttons and marks the game paused with movement
    /// locked.
    /// </summary>
    public void SetGameOverUI()
    {
        SceneReferenceController.SR.inputController.movementLocked = true;
        SceneReferenceController.SR.menuControllerGameStart.gamePaused = true;

        menuButtons[5].SetActive(false);
        menuButtons[0].SetActive(false);
    }

    /// <summary>
    /// Looks up the override again on every call, so it follows whatever profile the Volume
    /// property currently returns.
    /// </summary>
    public void SetScanlines(int value)
    {
        Volume.profile.TryGet(out scanlines);
        scanlines.intensity.value = value;

    }

    /// <summary>
    /// Returns from any second-level menu to the top-level buttons and shows the patch notes again
    /// collapsed (they stay hidden in game).
    /// </summary>
    public void CloseSecondaryMenus()
    {
        TogglePatchNotesVisibility(true);
        CollapseExpandPatchNotes(false);
        secondLevelMenuSharedObject.SetActive(false);

        topLevelMenuObject.SetActive(true);
        tertiaryParent.SetActive(true);

        for (int i = 0; i < secondLevelMenuObjects.Count; i++)
        {
            secondLevelMenuObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// menuIndex must be a valid index into secondLevelMenuObjects. All panels are hidden first so
    /// that only one is active, and index 2 also opens video settings tab 0.
    /// </summary>
    public void OpenSecondaryMenu(int menuIndex)
    {
        TogglePatchNotesVisibility(false);
        secondLevelMenuSharedObject.SetActive(true);
        topLevelMenuObject.SetActive(false);
        tertiaryParent.SetActive(false);

        for (int i = 0; i < secondLevelMenuObjects.Count; i++)
        {
            secondLevelMenuObjects[i].SetActive(false);
        }

        secondLevelMenuObjects[menuIndex].SetActive(true);

        if (menuIndex == 2)
        {
            persistantController.settingsManager.OnClickVideoSettingsTab(0);
        }
    }

    /// <summary>
    /// Sets the localization language and stores it on the persistent controller, then hides
    /// second-level panel 2, the same index that OpenSecondaryMenu treats as settings.
    /// </summary>
    public void LanguageSelected(string language)
    {
        LocalizationManager.Language = language;
        persistantController.selectedLanguage = language;
        secondLevelMenuObjects[2].SetActive(false);
        sharedMenu.SetActive(true);

    }

    public void SetStartingCrewText(int amount)
    {
        scenarioStartingCrewText.text = amount.ToString();
    }

    /// <summary>
    /// In game the patch notes stay hidden whatever active is.
    /// </summary>
    public void TogglePatchNotesVisibility(bool active)
    {
        if (isInGame)
        {
            patchNotesParent.SetActive(false);
            return;
        }
        patchNotesParent.SetActive(active);
    }
    /// <summary>
    /// Both branches set the expand button to the opposite of active and the collapse button to
    /// active. Expanding once marks the notes as viewed, and from then on every call keeps the new
    /// tag hidden.
    /// </summary>
    public void CollapseExpandPatchNotes(bool active)
    {
        patchNotesContent.SetActive(active);
        if (!active)
        {
            expandButton.SetActive(!active);
            collapseButton.SetActive(active);
        }
        else
        {
            expandButton.SetActive(!active);
            collapseButton.SetActive(active);
            hasPatchNotesBeenViewed = true;
        }

        if (hasPatchNotesBeenViewed)
        {
            newTag.SetActive(false);
        }
    }

    /// <summary>
    /// Forces an immediate layout pass on each listed RectTransform, so sizes are correct in the
    /// same frame the buttons were toggled.
    /// </summary>
    public void RebuildUI()
    {
        foreach (var panel in UIElementsToRebuild)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(panel);
        }
    }
}
