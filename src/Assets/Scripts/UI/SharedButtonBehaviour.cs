/*
 * Relays UI selection and pointer events to inspector-assigned UnityEvents, drives a hover
 * highlight object with lock flags, shows a separate press highlight while the left button is
 * held, and plays UI sounds through whichever audio controller reference is set. Every method
 * except Awake returns at once while interactable is false, including OnDisable. The lock flags
 * decide which highlight calls may change the hover object. The pointer handlers and the press
 * highlight methods work as a pair across a press and a release.
 */
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using BitBenderGames;

public class SharedButtonBehaviour : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    // --------------------
    // PUBLIC VARIABLES
    // --------------------

    //References

    [Header("GeneralReferences")]
    public SceneReferenceController sceneReferenceController;
    /// <summary>
    /// Fallback audio source: the sound calls use it only when sceneReferenceController is null.
    /// </summary>
    public PersistantController persistantController;

    [Header("Button")]
    public Button button;
    public Image buttonIcon;
    public Text buttonText;

    /// <summary>
    /// Hover highlight. The lock and unlock methods skip it when it is unassigned, but both
    /// ToggleLockHighlight overloads require it to be assigned.
    /// </summary>
    public GameObject highlightObj;
    /// <summary>
    /// Shown on a left press and hidden on release, through OnPointerDown and OnPointerUp.
    /// </summary>
    public GameObject onButtonPressHighlightObj;
    /// <summary>
    /// lockedOff stops ActivateHighlight from showing the highlight, and lockedOn stops
    /// DisableHighlight from hiding it. The explicit lock and unlock methods ignore lockedOff.
    /// </summary>
    public bool lockedOff;
    public bool lockedOn;

    [Tooltip("Keep the highlight object active when button GameObject is disabled.")]
    [SerializeField] private bool keepHighlightOnDisable = false;

    /// <summary>
    /// Inspector callbacks, each fired from the matching handler only while interactable is true.
    /// </summary>
    public UnityEvent OnPointerLeftClickEvent;
    public UnityEvent OnPointerRightClickEvent;
    public UnityEvent OnSelectEvent;
    public UnityEvent OnDeselectEvent;
    public UnityEvent OnPointerEnterEvent;
    public UnityEvent OnPointerExitEvent;
    public UnityEvent OnPointerDownEvent;
    public UnityEvent OnPointerUpEvent;

    //Variables
    [System.NonSerialized]
    public bool interactable = true;

    // --------------------
    // CLASS FUNCTIONS
    // --------------------
    public void Awake()
    {
        // Replaces any inspector value with the static SR reference; if SR is null at this point,
        // sound calls fall back to persistantController.
        sceneReferenceController = SceneReferenceController.SR;
    }

    /// <summary>
    /// Hides the highlight and clears lockedOn when the object is disabled, so a locked highlight
    /// is not still on when it is enabled again, unless keepHighlightOnDisable is set.
    /// </summary>
    private void OnDisable()
    {
        if (!interactable)
            return;
        if (highlightObj && !keepHighlightOnDisable)
        {
            highlightObj.SetActive(false);
            lockedOn = false;
        }
    }

    /// <summary>
    /// Shows the highlight unless lockedOff is set, then plays the highlight sound whether or not
    /// anything was shown.
    /// </summary>
    public void ActivateHighlight()
    {
        if (!interactable)
            return;
        if (highlightObj && !lockedOff)
        {
            highlightObj.SetActive(true);
        }
        PlayerHighlightSoundEffect();
    }

    /// <summary>
    /// Hides the highlight unless lockedOn holds it on.
    /// </summary>
    public void DisableHighlight()
    {
        if (!interactable)
            return;
        if (highlightObj && !lockedOn)
        {
            highlightObj.SetActive(false);
        }
    }

    /// <summary>
    /// Shows and locks the highlight, overriding lockedOff, so a later DisableHighlight leaves it
    /// visible.
    /// </summary>
    public void ActivateAndLockHighlight()
    {
        if (!interactable)
            return;
        if (highlightObj)
        {
            highlightObj.SetActive(true);
            lockedOn = true;
        }
    }

    /// <summary>
    /// Hides the highlight and clears lockedOn; lockedOff is left unchanged.
    /// </summary>
    public void DeactivateAndUnlockHighlight()
    {
        if (!interactable)
            return;
        if (highlightObj)
        {
            highlightObj.SetActive(false);
            lockedOn = false;
        }
    }

    /// <summary>
    /// Turns the highlight off only when it is both active and locked. An active but unlocked
    /// highlight gets locked on instead of hidden.
    /// </summary>
    public void ToggleLockHighlight()
    {
        if (!interactable)
            return;
        if (highlightObj.activeSelf && lockedOn)
        {
            highlightObj.SetActive(false);
            lockedOn = false;
        }
        else
        {
            highlightObj.SetActive(true);
            lockedOn = true;
        }
    }

    /// <summary>
    /// Sets visibility and lock together: true shows and locks, false hides and unlocks.
    /// </summary>
    public void ToggleLockHighlight(bool value)
    {
        if (!interactable)
            return;
        highlightObj.SetActive(value);
        lockedOn = value;
    }

    /// <summary>
    /// Hides the press highlight if it is active in the hierarchy; OnPointerUp calls this on
    /// release.
    /// </summary>
    public void PressedButtonDown()
    {
        if (!interactable)
            return;
        if (onButtonPressHighlightObj == null)
        {
            return;
        }
        if (!onButtonPressHighlightObj.activeInHierarchy)
        {
            return;
        }
        onButtonPressHighlightObj.SetActive(false);
    }

    /// <summary>
    /// Activates the press highlight if it is not already active in the hierarchy; OnPointerDown
    /// calls this on press.
    /// </summary>
    public void PressedButtonUp()
    {
        if (!interactable)
            return;
        if (onButtonPressHighlightObj == null)
        {
            return;
        }
        if (onButtonPressHighlightObj.activeInHierarchy)
        {
            return;
        }
        onButtonPressHighlightObj.SetActive(true);
    }

    /// <summary>
    /// Prefers the scene audio controller and falls back to the persistent one; with neither set,
    /// no sound plays.
    /// </summary>
    public void PlayerHighlightSoundEffect()
    {
        if (!interactable)
            return;
        if (sceneReferenceController)
        {
            sceneReferenceController.persistentAudioController.PlayUIHighlightSoundEffect();
        }
        else if (persistantController)
        {
            persistantController.audioController.PlayUIHighlightSoundEffect();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (!interactable)
            return;
        OnSelectEvent?.Invoke();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (!interactable)
            return;
        OnDeselectEvent?.Invoke();
    }

    /// <summary>
    /// Routes left and right clicks to their events. A middle or other click fires no event, but
    /// every click still reaches the select sound below.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!interactable)
            return;
        switch (eventData.button)
        {
            case PointerEventData.InputButton.Left:
                OnPointerLeftClickEvent?.Invoke();
                break;
            case PointerEventData.InputButton.Right:
                OnPointerRightClickEvent.Invoke();
                break;
            case PointerEventData.InputButton.Middle:
                break;
        }

        // Play Audio
        if (sceneReferenceController)
        {
            sceneReferenceController.persistentAudioController.PlaySelectSoundEffect();
        }
        else if (persistantController)
        {
            persistantController.audioController.PlaySelectSoundEffect();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!interactable)
            return;
        OnPointerEnterEvent?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!interactable)
            return;
        OnPointerExitEvent?.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!interactable)
            return;
        // Only the left button drives OnPointerDownEvent and the press visuals.
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        OnPointerDownEvent?.Invoke();
        // The press highlight is shown only when one of the two controller references is set; both
        // branches call PressedButtonUp, which activates it.
        if (sceneReferenceController)
        {
            PressedButtonUp();
        }
        else if (persistantController)
        {
            PressedButtonUp();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!interactable)
            return;
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }
        OnPointerUpEvent?.Invoke();
        // Mirrors OnPointerDown: with a controller reference set, PressedButtonDown hides the
        // press highlight again.
        if (sceneReferenceController)
        {
            PressedButtonDown();
        }
        else if (persistantController)
        {
            PressedButtonDown();
        }
    }
}
