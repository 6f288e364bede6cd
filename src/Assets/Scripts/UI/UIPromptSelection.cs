/*
 * Wraps a prompt's selection button and texts; setting IsSelectionAvailable stores the flag and
 * copies it to the button's interactable state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPromptSelection : MonoBehaviour
{
    private bool isSelectionAvailable;
    public bool IsSelectionAvailable
    {
        // The getter returns the stored flag, not the button's current interactable value.
        get { return isSelectionAvailable; }
        set {
            isSelectionAvailable = value;
            if(isSelectionAvailable)
                selectionButton.interactable = true;
            else
                selectionButton.interactable = false;
        }
    }
    public Button selectionButton;
    public Text selectionText;
    public Text highlightSelectionText;
}
