using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;

public class TutorialSelectionItem : MonoBehaviour
{
    /// <summary>
    /// Passed to the tutorial prompt controller on click to choose which tutorial to show.
    /// </summary>
    public int tutorialID;
    public SharedButtonBehaviour selectionButton;

    [SerializeField] private LocalizedText _labelText;
    [SerializeField] private LocalizedText _selectedLabelText;
    [SerializeField] private GameObject selectedStateObject;

    /// <summary>
    /// Hands the selection to the tutorial prompt controller; showing or hiding the selected state
    /// is left to ActivateSelectedState and DeactivateSelectedState.
    /// </summary>
    public void OnClickChangeTutorial()
    {
        SceneReferenceController.SR.menuController.menuControllerTutorialPrompt.OnClickTutorialSelection(tutorialID);
    }

    public void ActivateSelectedState()
    {
        selectedStateObject.SetActive(true);
    }

    public void DeactivateSelectedState()
    {
        selectedStateObject.SetActive(false);
    }

    /// <summary>
    /// Write-only. It sets the same key on both labels so the normal and selected states show the
    /// same text.
    /// </summary>
    public string labelText
    {
        set 
        { 
            _labelText.LocalizationKey = value;
            _selectedLabelText.LocalizationKey = value;
        }
    }
}
