/*
 * Shows one reusable modal dialog whose texts, visible buttons and click actions depend on the
 * dialog kind passed to Activate. Each Activate call clears the previous setup with ResetButtons,
 * then InitButtons makes every button close the panel. The chosen case then adds its own action,
 * using the save, settings and scenario managers reached through persistantController. Strings
 * come from LocalizationManager keys, and any file path or extra object given to Activate is
 * captured by the click handlers. While the panel is active, pressing Return fires the primary
 * button as if it were clicked.
 */
using Assets.SimpleLocalization;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GlobalConfirmationPanel : MonoBehaviour
{
    /// <summary>
    /// Gives the click handlers access to the save game, settings and scenario managers and to the
    /// exit and main-menu calls.
    /// </summary>
    [SerializeField] public PersistantController persistantController;
    /// <summary>
    /// Only the NewSaveFile kind shows this field. ResetButtons hides it and refills it with a
    /// localized prompt on every Activate.
    /// </summary>
    [SerializeField] public InputField primaryInputField;
    [SerializeField] public Text placeholderText;
    [SerializeField] public Text headerText;
    [SerializeField] public Text mainText;
    [SerializeField] public Button primaryConfirmationButton;
    /// <summary>
    /// Caption set per dialog kind, such as Continue or Confirm.
    /// </summary>
    [SerializeField] public Text primaryConfirmationButtonText;
    [SerializeField] public Button secondaryConfirmationButton;
    [SerializeField] public Text secondaryConfirmationButtonText;
    /// <summary>
    /// No dialog kind in Activate shows this button, but InitButtons still gives it the closing
    /// listener.
    /// </summary>
    [SerializeField] public Button tertiaryConfirmationButton;
    [SerializeField] public Text tertiaryConfirmationButtonText;

    /// <summary>
    /// filepath is used by the load, delete-save and scenario cases, and obj by the overwrite-save
    /// and scenario cases; other kinds ignore both.
    /// </summary>
    public void Activate(GlobalConfirmationPanelEnum globalConfirmationPanelEnum, string filepath = "", object obj = null)
    {
        // Enabled first; Update only polls for Return while the panel is active.
        this.gameObject.SetActive(true);
        // Order matters. ResetButtons removes all listeners added from code and hides every
        // control, then InitButtons registers ClosePanel on each button. Per-case listeners below
        // are therefore registered after the close handler, and actions from earlier Activate
        // calls are dropped.
        this.ResetButtons();
        this.InitButtons();

        switch (globalConfirmationPanelEnum)
        {
            // The only listener on this Continue button is the close handler from InitButtons.
            case GlobalConfirmationPanelEnum.SaveFileError:
                headerText.text = LocalizationManager.Localize("_SLSaveFileErrorTextKey");
                mainText.text = LocalizationManager.Localize("_SLCannotCreateSaveTextKey");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLContinueTextKey");
                break;
            // Like the save error: one Continue button that only closes the panel.
            case GlobalConfirmationPanelEnum.LoadFileError:
                headerText.text = LocalizationManager.Localize("_SLLoadFileText");
                mainText.text = LocalizationManager.Localize("_SLSaveFileCouldNotLoadText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLContinueTextKey");
                break;
            // Both buttons close the panel and report the choice to the settings manager: true on
            // confirm, false on cancel.
            case GlobalConfirmationPanelEnum.ResolutionChange:
                headerText.text = LocalizationManager.Localize("_SLConfirmResolutionChangeText");
                mainText.text = LocalizationManager.Localize("_SLConfirmResolutionBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.settingsManager.ConfirmResolution(true);
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                secondaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.settingsManager.ConfirmResolution(false);
                });
                break;
            // Cancel has no listener of its own here, so it only closes the panel. Confirm closes
            // it and deletes all saves.
            case GlobalConfirmationPanelEnum.DeleteAllSaves:
                headerText.text = LocalizationManager.Localize("_SLDeleteAllSaveFilesText");
                mainText.text = LocalizationManager.Localize("_SLDeleteAllSaveFilesBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.saveGameController.DeleteAllSaves();
                });
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // filepath is captured when the dialog opens, so confirm loads the file chosen at that
            // moment.
            case GlobalConfirmationPanelEnum.LoadFileConfirmation:
                headerText.text = LocalizationManager.Localize("_SLLoadSaveFileText");
                mainText.text = LocalizationManager.Localize("_SLLoadSaveUnsavedProgressText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.saveGameController.LoadGame(filepath);
                });
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            case GlobalConfirmationPanelEnum.DeleteFileConfirmation:
                headerText.text = LocalizationManager.Localize("_SLDeleteSaveFileText");
                mainText.text = LocalizationManager.Localize("_SLDeleteSaveConfirmationText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.saveGameController.DeleteSave(filepath);
                });
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // Cancel only closes the panel. Confirm hands the typed name to the save game
            // controller.
            case GlobalConfirmationPanelEnum.NewSaveFile:
                headerText.text = LocalizationManager.Localize("_SLCreateNewSaveHeaderText");
                mainText.text = LocalizationManager.Localize("_SLCreateNewSaveNameText");
                primaryInputField.gameObject.SetActive(true);
                DateTime dateTimeNow = DateTime.Now;
                // Date and time parts are not zero-padded; for example, a time of 9:07:02 becomes
                // "T-9-7-2".
                string dateyString = "D-" + dateTimeNow.Day + "-" + dateTimeNow.Month + "-" + dateTimeNow.Year;
                string timeyString = "T-" + dateTimeNow.Hour + "-" + dateTimeNow.Minute + "-" + dateTimeNow.Second;
                primaryInputField.text = dateyString + "-" + timeyString;
                // Selecting and activating the field lets typing edit the generated name at once.
                primaryInputField.Select();
                primaryInputField.ActivateInputField();
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButton.onClick.RemoveListener(() =>
                {
                    this.ClosePanel();
                });
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    // The field's text is read at click time, so the user's edits are what gets
                    // passed on.
                    persistantController.saveGameController.OnClickConfirmNewSaveFile(primaryInputField.text);
                });
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SaveLoadSaveButtonText");
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            case GlobalConfirmationPanelEnum.OverwriteSaveFile:
                // obj must be a FileInfo here. Any other type makes the cast throw, and null fails
                // at fileInfo.Name below.
                FileInfo fileInfo = (FileInfo)obj;
                headerText.text = LocalizationManager.Localize("_SLOverwriteSaveFileText");
                // The file's name is passed to Localize as an argument for the body text.
                mainText.text = LocalizationManager.Localize("_SLConfirmOverrideSaveFileText", fileInfo.Name);
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButton.onClick.RemoveListener(() =>
                {
                    this.ClosePanel();
                });
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    // Passes the full path and the name without extension; a full path ending in
                    // "slot1.sav" gives "slot1".
                    persistantController.saveGameController.OnClickConfirmOverwriteSaveFile(fileInfo.FullName, Path.GetFileNameWithoutExtension(fileInfo.FullName));
                });
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmOverwriteSaveText");
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // Notice only: Continue closes the panel and nothing else.
            case GlobalConfirmationPanelEnum.OutdatedSaveVersion:
                headerText.text = LocalizationManager.Localize("_SLOutdatedSaveFileText");
                mainText.text = LocalizationManager.Localize("_SLOutdatedSaveFileBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLContinueTextKey");
                break;
            // Confirm closes the panel and calls ExitGame; cancel only closes.
            case GlobalConfirmationPanelEnum.ConfirmExitGame:
                headerText.text = LocalizationManager.Localize("_ConfirmExitHeaderText");
                mainText.text = LocalizationManager.Localize("_ConfirmExitBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.ExitGame();
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // Confirm and cancel both close the panel and then call the settings manager's
            // matching confirm or cancel method.
            case GlobalConfirmationPanelEnum.ChangedSettingsConfirmation:
                headerText.text = LocalizationManager.Localize("_ConfirmSettingsHeaderText");
                mainText.text = LocalizationManager.Localize("_ConfirmSettingsBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.settingsManager.OnClickConfirmSettingsChanged();
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                secondaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.settingsManager.OnClickCancelSettingsChanged();
                });
                break;
            // Notice only, with a single closing Continue button.
            case GlobalConfirmationPanelEnum.InvalidSaveFileName:
                headerText.text = LocalizationManager.Localize("_SLInvalidFileNameHeaderText");
                mainText.text = LocalizationManager.Localize("_SLInvalidFileNameBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLContinueTextKey");
                break;
            // Reuses the exit dialog's texts; only the confirm action differs, calling
            // ReturnToMainMenu.
            case GlobalConfirmationPanelEnum.ReturnToMainMenuConfirmation:
                headerText.text = LocalizationManager.Localize("_ConfirmExitHeaderText");
                mainText.text = LocalizationManager.Localize("_ConfirmExitBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.ReturnToMainMenu();
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // Same texts as the settings dialog, but the handlers call the key rebinding confirm
            // and cancel methods.
            case GlobalConfirmationPanelEnum.KeyBindingsConfirmation:
                headerText.text = LocalizationManager.Localize("_ConfirmSettingsHeaderText");
                mainText.text = LocalizationManager.Localize("_ConfirmSettingsBodyText");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.settingsManager.OnClickConfirmRebindingsChanged();
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                secondaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.settingsManager.OnClickCancelRebindingsChanged();
                });
                break;
            // On confirm, both filepath and obj are forwarded unchanged to the scenario manager.
            case GlobalConfirmationPanelEnum.OverwriteScenarioFile:
                headerText.text = LocalizationManager.Localize("_OverwriteScenarioGlobalConfirmationHeader");
                mainText.text = LocalizationManager.Localize("_OverwriteScenarioGlobalConfirmationBody");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.scenarioManager.OnClickConfirmOverwriteScenarioFile(filepath, obj);
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // Confirm deletes the custom scenario at filepath; cancel only closes.
            case GlobalConfirmationPanelEnum.DeleteScenarioFile:
                headerText.text = LocalizationManager.Localize("_DeleteScenarioGlobalConfirmationHeader");
                mainText.text = LocalizationManager.Localize("_DeleteScenarioGlobalConfirmationBody");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.scenarioManager.DeleteCustomScenario(filepath);
                }
                    );
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
            // Notice only, with a single closing Continue button.
            case GlobalConfirmationPanelEnum.InvalidScenarioFileName:
                headerText.text = LocalizationManager.Localize("_InvalidScenarioGlobalConfirmationHeader");
                mainText.text = LocalizationManager.Localize("_InvalidScenarioGlobalConfirmationBody");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLContinueTextKey");
                break;
            // Confirm passes obj to OnClickChangeSettings, and cancel calls
            // OnCancelUnsavedScenarioChanges; both also close the panel.
            case GlobalConfirmationPanelEnum.UnsavedScenarioChanges:
                headerText.text = LocalizationManager.Localize("_UnsavedScenarioGlobalConfirmationHeader");
                mainText.text = LocalizationManager.Localize("_UnsavedScenarioGlobalConfirmationBody");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.scenarioManager.OnClickChangeSettings(obj);
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                secondaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.scenarioManager.OnCancelUnsavedScenarioChanges();
                });
                break;
            // Confirm calls OnClickStartWithUnsavedSettings; cancel only closes the panel.
            case GlobalConfirmationPanelEnum.StartingWithUnsavedSettings:
                headerText.text = LocalizationManager.Localize("_StartingGameUnsavedSettingsHeader");
                mainText.text = LocalizationManager.Localize("_StartingGameUnsavedSettingsBody");
                primaryConfirmationButton.gameObject.SetActive(true);
                primaryConfirmationButtonText.text = LocalizationManager.Localize("_SLConfirmTextKey");
                primaryConfirmationButton.onClick.AddListener(() =>
                {
                    persistantController.scenarioManager.OnClickStartWithUnsavedSettings();
                });
                secondaryConfirmationButton.gameObject.SetActive(true);
                secondaryConfirmationButtonText.text = LocalizationManager.Localize("_SLCancelTextKey");
                break;
        }

        // An enum value with no case leaves every button hidden, so this focus step is skipped.
        if (primaryConfirmationButton.gameObject.activeSelf)
            primaryConfirmationButton.Select();
    }

    /// <summary>
    /// Runs each frame while the panel is active. Return runs the primary button's listeners,
    /// closing the panel and doing its action just as a click would.
    /// </summary>
    public void Update()
    {
        if(Input.GetKeyDown(KeyCode.Return) && primaryConfirmationButton.gameObject.activeSelf)
        {
            primaryConfirmationButton.onClick.Invoke();
        }
    }

    /// <summary>
    /// Called right after ResetButtons, so each button ends up with exactly one close handler from
    /// here.
    /// </summary>
    public void InitButtons()
    {
        primaryConfirmationButton.onClick.AddListener(() =>
        {
            this.ClosePanel();
        });
        secondaryConfirmationButton.onClick.AddListener(() =>
        {
            this.ClosePanel();
        });
        tertiaryConfirmationButton.onClick.AddListener(() =>
        {
            this.ClosePanel();
        });
    }

    public void ResetButtons()
    {
        primaryInputField.gameObject.SetActive(false);
        // This prompt text is overwritten with a generated name only by the NewSaveFile case.
        primaryInputField.text = LocalizationManager.Localize("_SLEnterSaveFileNameText");
        primaryConfirmationButton.gameObject.SetActive(false);
        secondaryConfirmationButton.gameObject.SetActive(false);
        tertiaryConfirmationButton.gameObject.SetActive(false);
        // These calls drop listeners added from code, which covers every listener this class adds.
        primaryConfirmationButton.onClick.RemoveAllListeners();
        secondaryConfirmationButton.onClick.RemoveAllListeners();
        tertiaryConfirmationButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Only hides the GameObject; listeners and texts stay until the next Activate resets them.
    /// </summary>
    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
    }
}
