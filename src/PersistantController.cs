/*
 * Acts as the one controller kept across scene loads and holds references to audio, scenes, saves,
 * settings, menus and input for other scripts. Awake destroys this object when another
 * MainController-tagged object already exists. It also shows the Continue button only when a
 * manual or auto save is found. The menu handlers load scenes by build index (0 main menu, 2 new
 * game, 4 mod editor), load the newest save, open confirmation panels or quit the application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using Scripts.Developer.DeveloperConsole;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class PersistantController : MonoBehaviour
{
    [Header("Class references")]
    [HideInInspector] public GameController gameController;
    public PersistentAudioController audioController;
    public SceneController sceneController;
    public EventSystem eventSystem;
    public EventSystemPersistentController persistentEventSystem;
    public MenuControllerGameStart menuControllerGameStart;
    public TimeController timeController;
    public DeveloperConsoleBehaviour developerConsoleBehaviour;
    public ModLoader modLoader;
    public SaveGameController saveGameController;
    public SettingsManager settingsManager;
    public ScenarioManager scenarioManager;
    public GlobalConfirmationPanel globalConfirmationPanel;
    public UIStyle uIStyle;
    public UserReportingScript userReportingScript;
    public PersistentInputSystem persistentInputSystem;
    public RebindController rebindController;
    public ToolTipManager toolTipManager;

    [HideInInspector]
    public bool isLoadedGame;    
    [HideInInspector]
    public string selectedLanguage;
    public bool advisorLanguageUpdated;
    public bool geneticsLanguageUpdated;

    [SerializeField]
    private Toggle tutorialSelection;

    /// <summary>
    /// Set once the main menu splash sequence has finished, so later menu visits skip it.
    /// </summary>
    public bool gameStarted;

    void Awake()
    {
        //Save copy of the UI Style settings, which are saved after overwriting them
        SYLALIAUtilities.CreateCopyScriptableObject(uIStyle);

        // The tag search counts this object too, so more than one means another controller is
        // already alive.
        if (GameObject.FindGameObjectsWithTag("MainController").Length > 1)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);

        //Set up Continue button 
        if (saveGameController.saveFileInfo != null)
        {
            // The button is hidden only when there are no manual saves and the auto save list is
            // missing or empty. If saveFileInfo is null, the button is left unchanged.
            if (saveGameController.saveFileInfo.Length == 0 && (saveGameController.autoSaveFileInfo == null || saveGameController.autoSaveFileInfo.Length == 0))
            {
                menuControllerGameStart.continueButton.SetActive(false);
            }
            else
            {
                menuControllerGameStart.continueButton.SetActive(true);
            }
        }
    }
    public void LoadScene(int sceneToLoad)
    {
        sceneController.LoadScene(sceneToLoad);
        // The default is applied only for an empty string, not for null, and only after the load
        // has been requested.
        if (selectedLanguage == "")
        {
            selectedLanguage = "English";
        }
    }
    public void ToggleTutorial(bool active)
    {
        // Selects the custom settings of the default introduction scenario, taken from a copied
        // asset, and then starts a new game through NewGame.
        scenarioManager.SetSelectedScenario(SYLALIAUtilities.CreateCopyScriptableObject(scenarioManager.defaultIntroductionObjectivesScenarioSettings).customScenarioSettings);
        NewGame();
    }
    public void ToggleCustomScenarioPanel()
    {
        menuControllerGameStart.customScenarioPanel.SetActive(!menuControllerGameStart.customScenarioPanel.activeSelf);
    }
    public void Continue()
    {
        //List to contain the auto save files and the manual save filess
        List<FileInfo> fileInfos = new List<FileInfo>();

        //Loop and add them to the file info list
        if (saveGameController.autoSaveFileInfo != null)
        for (int i = 0; i < saveGameController.autoSaveFileInfo.Length; i++)
        {
            fileInfos.Add(saveGameController.autoSaveFileInfo[i]);
        }

        for (int i = 0; i < saveGameController.saveFileInfo.Length; i++)
        {
            fileInfos.Add(saveGameController.saveFileInfo[i]);
        }

        // Sorting newest first by creation time lets Continue load the most recent save, whether
        // it is a manual save or an auto save.
        fileInfos = fileInfos.OrderByDescending(x => x.CreationTime).ToList();

        // When there are no saves, the method returns before closing the menus, so the menu stays
        // as it is.
        if (fileInfos.Count <= 0)
        {
            return;
        }

        menuControllerGameStart.CloseSecondaryMenus();
        saveGameController.LoadGame(fileInfos[0].FullName);
    }
    public void NewGame()
    {
        menuControllerGameStart.CloseSecondaryMenus();
        //New game will start fresh, start by setting current save game to null
        Game.current = null;
        LoadScene(2);
    }
    public int GetLatestSaveVersion()
    {
        return saveGameController.latestSaveVersion;
    }
    public void OpenModEditorScene()
    {
        LoadScene(4);
    }
    public void OpenNewGameSettings()
    {
        menuControllerGameStart.OpenSecondaryMenu(4);
        // Gives keyboard and controller navigation a starting element in the new game menu.
        persistentEventSystem.SetSelectedUIElement(menuControllerGameStart.selectTutorialStartingButton);
    }
    public void ReturnToMainMenu()
    {
        // Cleared so the next game scene is not treated as a loaded save.
        isLoadedGame = false;
        LoadScene(0);
    }
    public void ReturnToGame()
    {
        SceneReferenceController.SR.inputController.ResumeGame();
    }
    public void OnClickReturnToMainMenu()
    {
        // Only opens the confirmation panel; nothing changes until the player confirms there.
        globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.ReturnToMainMenuConfirmation, "", null);
    }
    public void OnClickExitGame()
    {
        globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.ConfirmExitGame, "", null);
    }
    public void ExitGame()
    {
        Application.Quit();             
    }
    public void OnClickOpenCustomiseScenarioPanel()
    {
        menuControllerGameStart.OpenSecondaryMenu(4);
    }
    public void OnClickCloseCustomiseScenarioPanel()
    {

    }
    #region External links
    public void OnClickDiscord()
    {
        // Opens the external invite page in the system browser.
        Application.OpenURL("https://discord.gg/example-invite"); //Invite link
    }
    public void OnClickFeedbackSite()
    {
        Application.OpenURL("https://discord.com/");
    }
    public void OnClickWiki()
    {
        Application.OpenURL("https://discord.com/");
    }
    public void OnClickCredits()
    {
        Application.OpenURL("https://discord.com/");
    }
    #endregion
}
