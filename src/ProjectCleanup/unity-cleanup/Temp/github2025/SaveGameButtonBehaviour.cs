/*
 * Opens the global confirmation panel in its new-save-file mode, with an empty string as its
 * argument, when the player asks to save.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveGameButtonBehaviour : MonoBehaviour
{
    public SaveGameController saveGameController;
    private string gameName;
    [SerializeField]
    private InputField inputField;

    public void SaveGame(){
        saveGameController.persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.NewSaveFile, "");
    }
}
