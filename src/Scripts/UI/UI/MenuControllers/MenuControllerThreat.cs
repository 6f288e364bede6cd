/*
 * Drives the threat warning UI: it records the attacking object and an attacking flag, shows or
 * hides the warning canvas, and sets the aggression slider and countdown text. SetUVMode toggles
 * UV mode through the threat manager and recolours the listed fuel images. It also locks the
 * second UV button for a short time after each toggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MenuControllerThreat : MonoBehaviour
{
    public RectTransform threatCanvasRect;
    private bool isThreatAttacking;
    /// <summary>
    /// ActivateAttackUI sets this and DeactivateAttackUI clears it, each together with
    /// targetGameObject, so while it is true targetGameObject holds the object that was passed in.
    /// </summary>
    public bool IsThreatAttacking
    {
        get { return isThreatAttacking; }
        set { isThreatAttacking = value; }
    }

    public GameObject targetGameObject;

    public Text threatCountdownText;

    public GameObject threatCanvasGameObject;

    public Slider aggressionSlider;

    public RectTransform rectTransformBounds;

    public Button[] ultraVioletButtons;

    public GameObject ultraVioletHighlight;

    public bool isUVActive;

    #region Unity Editor Exposed Variables

    [Header("UV Mode Fuel Consumption")]
    [SerializeField] List<Image> affectedFuelBackgroundColours;
    [SerializeField] List<Image> affectedFuelIcons;

    #endregion



    public void ActivateAttackUI(GameObject gameObject)
    {
        targetGameObject = gameObject;
        IsThreatAttacking = true;
    }

    public void DeactivateAttackUI()
    {
        IsThreatAttacking = false;
        targetGameObject = null;
    }

    public void SetSliderValue(float f)
    {
        aggressionSlider.value = f;
    }

    public void SetWarningUI(bool isOn)
    {
        // SetActive is called only when the state really changes, so repeated calls with the same
        // value do nothing.
        if (threatCanvasGameObject.activeSelf != isOn)
        {
            threatCanvasGameObject.SetActive(isOn);
        }
    }

    public void SetThreatCountdownText(string message)
    {
        threatCountdownText.text = message;
    }

    public void SetUVMode()
    {
        // Flips the local flag, writes it to the threat manager, then reads it back, so the fuel
        // colours, highlight and sound below follow the value the manager ends up storing.
        isUVActive = !isUVActive;
        StartCoroutine(DisableToggleTemp());
        SceneReferenceController.SR.threatManager.UVMode = isUVActive;
        isUVActive = SceneReferenceController.SR.threatManager.UVMode;
        ToggleFuelStatUI(isUVActive);
        if (isUVActive)
        {
            ultraVioletHighlight.SetActive(true);
            SceneReferenceController.SR.gameAudioController.activateUVMode.Play();
        }
        else
        {
            ultraVioletHighlight.SetActive(false);
        }
    }

    IEnumerator DisableToggleTemp()
    {
        // Index 1 is used, so ultraVioletButtons needs at least two entries; WaitForSeconds counts
        // scaled game time.
        ultraVioletButtons[1].interactable = false;
        yield return new WaitForSeconds(2);
        ultraVioletButtons[1].interactable = true;
    }

    void ToggleFuelStatUI(bool enabled)
    {
        // Icons are read with the same index, so affectedFuelIcons must hold at least as many
        // entries as the background list; true gives purple tones, false the orange fuel tones.
        for (int i = 0; i < affectedFuelBackgroundColours.Count; i++)
        {
            affectedFuelBackgroundColours[i].color = enabled ? UIStyle.Instance.GetColour(UIColours.DarkPurple) : UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
            affectedFuelIcons[i].color = enabled ? UIStyle.Instance.GetColour(UIColours.Purple) : UIStyle.Instance.GetColour(UIColours.FuelOrange);
        }
    }
}
