using Assets.SimpleLocalization;
using Drawing;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Contains all menu/HUD methods associated with general menu navigation and in game menu during play session.
/// </summary>
public class MenuControllerPause : MonoBehaviour, IInitialise
{
    public MenuController menuController;
    #region Time Controls
    [Header("HUD Time Controls")]
    [SerializeField] private Text currentNumberOfDaysText;
    [SerializeField] private Text currentTimeText;
    [SerializeField] private List<GameObject> buttonSelectedList;

    [Header("Exploration Menu Time Controls")]
    [SerializeField] private Text currentNumberOfDaysExplorationText;
    [SerializeField] private Text currentTimeExplorationText;
    [SerializeField] private List<GameObject> buttonExplorationSelectedList;

    /// <summary>
    /// Remembers the last highlighted button so Update can restore the highlight after a language
    /// change.
    /// </summary>
    private int currentTimeScaleNumber = 0;
    #endregion

    public bool localizationUpdated = false;

    /// <inheritdoc/>
    public void Initialise(bool isLoaded)
    {
        // Button 1 is highlighted both for new and for loaded games; isLoaded is not used.
        ShowHightlight(1);
    }

    // Update is called once per frame
    /// <summary>
    /// Updates the time every frame, and the localized text for the time speed buttons if updated.
    /// </summary>
    public void Update()
    {
        // The flag is set from outside and cleared after one re-highlight.
        if (localizationUpdated)
        {
            ShowHightlight(currentTimeScaleNumber);
            localizationUpdated = false;
        }
        SetDayTimeUIText();
    }
    #region Pause Controls

    public void ResetCanvasAfterPause()
    {
     
    }

    /// <summary>
    /// Pauses the game and allows the player to change states depending on what state is prioritized.
    /// </summary>
    public void PauseMenu()
    {
        SceneReferenceController.SR.inputController.PauseGame();
    }
    #endregion

    #region Time speed controls
    /// <summary>
    /// Checks to see the highlighted text for the time speed buttons.
    /// </summary>
    public void CheckTimeHighlight()
    {
        Invoke("ShowHightlight", 0.1f);
    }

    /// <summary>
    /// Shows the highlighted time speed text based on the buttons input int.
    /// </summary>
    /// <param name="buttonNum">The index of the time speed button to be highlighted.</param>
    public void ShowHightlight(int buttonNum)
    {
        // buttonNum must be a valid index in both lists, otherwise this throws. Exactly one
        // highlight stays active in each list.
        currentTimeScaleNumber = buttonNum;
        for (int i = 0; i < buttonExplorationSelectedList.Count; i++)
        {
            buttonExplorationSelectedList[i].SetActive(false);
        }
        buttonExplorationSelectedList[buttonNum].SetActive(true);

        for (int i = 0; i < buttonSelectedList.Count; i++)
        {
            buttonSelectedList[i].SetActive(false);
        }
        buttonSelectedList[buttonNum].SetActive(true);
    }

    /// <summary>
    /// Sets the speed of the game based on the button input.
    /// </summary>
    /// <param name="speed">The speed to be set.</param>
    public void SetSpeed(int speed)
    {
        SceneReferenceController.SR.timeController.SetTime(speed);
    }
    #endregion

    #region Time text controls
    /// <summary>
    /// Sets the text of the in game days elapsed since the start of the scenario, and the time of in game day.
    /// </summary>
    public void SetDayTimeUIText() 
    {
        // Any exception, such as a reference that is not yet set, is swallowed. The texts keep
        // their last value and Update carries on next frame.
        try
        {
            // Only the pair of texts for the visible canvas is refreshed; the hidden pair goes
            // stale until it is shown.
            if (menuController.menuControllerExploration.subCommandCanvas.activeSelf)
            {
                currentNumberOfDaysExplorationText.text = LocalizationManager.Localize("_Day") + ": " + SceneReferenceController.SR.dayCycleController.CurrentNumberedDay.ToString();
                currentTimeExplorationText.text = SceneReferenceController.SR.dayCycleController.currentTimeString;
            }
            else
            {
                currentNumberOfDaysText.text = LocalizationManager.Localize("_Day") + ": " + SceneReferenceController.SR.dayCycleController.CurrentNumberedDay.ToString();
                currentTimeText.text = SceneReferenceController.SR.dayCycleController.currentTimeString;
            }
        }
        catch (System.Exception)
        {

        }
    }
    #endregion
}
