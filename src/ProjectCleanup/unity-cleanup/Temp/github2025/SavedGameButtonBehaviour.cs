/*
 * Represents one row in the save/load list. SaveGameController sets saveFileInfo, the controller
 * reference and the label when it spawns the row. Clicking the row clears the other highlights,
 * stages this file for preview and locks this row's highlight. The load, delete and overwrite
 * actions only open the global confirmation panel, passing the file's full path.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Preview values that StageLoadGame copies into the detail panel.
/// </summary>
[System.Serializable]
public class SaveFileDisplayInformation
{
    public string name;
    public float playtime;
    public int? saveVersion;
    public string scenarioSelected;
}


public class SavedGameButtonBehaviour : MonoBehaviour
{
    public Button button;
    public SharedButtonBehaviour sharedButtonBehaviour;
    public FileInfo saveFileInfo;
    public SaveFileDisplayInformation saveFileDisplayInformation = new SaveFileDisplayInformation();
    public Text savedGameNameText;

    public Text saveVersionText;
    public GameObject saveGameButton;
    public GameObject deleteButton;
    [HideInInspector]
    public SaveGameController saveGameController;

    /// <summary>
    /// A null game means the file could not be read, so placeholder values are used, including
    /// version -1. A scenario with a null name is shown as "Default Settings".
    /// </summary>
    public void SetSaveFileDisplayInfo(Game game){
        if(game != null){
            saveFileDisplayInformation.name = saveFileInfo.Name;
            saveFileDisplayInformation.playtime = game.unscaledPlayTime;
            saveFileDisplayInformation.saveVersion = game.SaveVersion;
            saveFileDisplayInformation.scenarioSelected = game.scenarioSettings.scenarioName != null ? game.scenarioSettings.scenarioName : "Default Settings";
        }else{
            saveFileDisplayInformation.name = "Error Save File";
            saveFileDisplayInformation.playtime = 0;
            saveFileDisplayInformation.saveVersion = -1;
            saveFileDisplayInformation.scenarioSelected = "Error: No Scenario";
        }
    }

    public void LoadGame(){
        saveGameController.persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.LoadFileConfirmation, saveFileInfo.FullName);
    }

    public void DeleteSaveFile(){
        saveGameController.persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.DeleteFileConfirmation, saveFileInfo.FullName);
    }

    public void OnClickOverwriteSave(){
        saveGameController.persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.OverwriteSaveFile, saveFileInfo.FullName, saveFileInfo);
    }

    /// <summary>
    /// The order matters: all highlights are cleared before this row's highlight is locked, so only
    /// this row stays highlighted.
    /// </summary>
    public void OnClickSaveGameButton()
    {
        saveGameController.ResetAllButtonHighlights();
        saveGameController.StageLoadGame(this);
        sharedButtonBehaviour.ActivateAndLockHighlight();
    }
}
