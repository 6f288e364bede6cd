/*
 * Opens and closes the full-screen menus (cloning, tech tree, exploration, messaging, tutorial
 * log, crew management and the objective screen), chosen by a category index, and swaps the HUD,
 * lenses and input map around them. OpenFullScreenPanels first closes whatever panel is up through
 * CloseFullScreenPanels, then opens the chosen panel and may pause time. The private paused flag
 * records that pause so the next close resumes it. The open, close and hover methods share
 * fullScreenPanelOpen, currentSelectedCategory and the header text, and the hover handlers restore
 * the header from currentSelectedCategory.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuControllerFullscreenMenus : MonoBehaviour
{
    [SerializeField]
    private MenuController menuController;

    /// <summary>
    /// True from the end of OpenFullScreenPanels until the next CloseFullScreenPanels;
    /// OpenFullScreenPanels reads it to decide whether to reset paused.
    /// </summary>
    public bool fullScreenPanelOpen;
    public bool isCloningFunctional;

    public GameObject cloningButtonOff;

    public GameObject topBarObject;
    public Text headerText;
    /// <summary>
    /// Indexed by the same category number as fullscreenButtonHighlights, so every category passed
    /// to the hover handlers or shown in a header needs an entry here.
    /// </summary>
    public List<string> localisationKeys;
    /// <summary>
    /// Category last opened; OnHoverExitCategory restores the header from it.
    /// </summary>
    public int currentSelectedCategory; 
    [SerializeField]
    private List<GameObject> fullscreenButtonHighlights;

    private MissionRewardUiItem _missionRewardUiItem;

    /// <summary>
    /// Set by PauseGame and cleared by ResumeGame; CloseFullScreenPanels reads it to decide whether
    /// time needs resuming.
    /// </summary>
    private bool paused;

    /// <summary>
    /// count is the category index from 0 to 6. Any other value matches no branch but still runs
    /// the shared HUD, lens and input steps below and marks a panel open.
    /// </summary>
    public void OpenFullScreenPanels(int count)
    {
        // Each time a full-screen menu opens, the mission reward notification is scheduled for
        // destruction after one second.
        _missionRewardUiItem = SceneReferenceController.SR.menuController.menuControllerMissionRewards.missionRewardUiItem;
        Invoker.InvokeDelayed(_missionRewardUiItem.DestroyNotification, 1f);
        // When switching from one full-screen panel to another, paused is kept so that the
        // CloseFullScreenPanels call in the branch below resumes time paused by the previous
        // panel. Otherwise any leftover flag is cleared first.
        if (!fullScreenPanelOpen)
            paused = false;

        SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
        SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
        SceneReferenceController.SR.clickController.DeselectClickedObject();
        currentSelectedCategory = count;
        
        // Passes the field by reference, so isCloningFunctional and the disabled cloning button
        // are refreshed on every open.
        CheckCloningFunctionality(ref isCloningFunctional);

        var shouldTopBarBeActive = true;
        // All highlights go dark first and each branch lights only its own; categories 4 and 6
        // light none.
        for (int i = 0; i <fullscreenButtonHighlights.Count; i++)
        {
            fullscreenButtonHighlights[i].SetActive(false);
        }

        // Cloning opens only when the cloning manager allows it. Otherwise the method returns
        // after the highlights were cleared and currentSelectedCategory was set to 0, leaving the
        // HUD, input and fullScreenPanelOpen untouched.
        if (count ==0)
        {
            if (SceneReferenceController.SR.cloningManager.CanUseCloning())
            {
                CloseFullScreenPanels();
                menuController.menuControllerCloning.ToggleClonePanel();
                fullscreenButtonHighlights[count].SetActive(true);
            }
            else
            {
                return;
            }
            // Only the cloning header is upper-cased here; the other branches use the localized
            // text as is.
            headerText.text = LocalizationManager.Localize(localisationKeys[count]).ToUpper();
        }
        else if(count ==1)
        {
            CloseFullScreenPanels();
            menuController.menuControllerTechTree.ToggleTechTreeCanvas();
            // Tech tree, messaging, tutorial log, crew management and the objective screen pause
            // time; exploration and cloning leave it running.
            PauseGame();
            fullscreenButtonHighlights[count].SetActive(true);
            headerText.text = LocalizationManager.Localize(localisationKeys[count]);
        }
        else if (count == 2)
        {
            CloseFullScreenPanels();
            menuController.menuControllerExploration.OpenExplorationCanvas();
            fullscreenButtonHighlights[count].SetActive(true);
            headerText.text = LocalizationManager.Localize(localisationKeys[count]);
        }
        else if (count == 3)
        {
            CloseFullScreenPanels();
            menuController.menuControllerMessagingSystem.ToggleMessagingCanvas();
            PauseGame();
            fullscreenButtonHighlights[count].SetActive(true);
            headerText.text = LocalizationManager.Localize(localisationKeys[count]);
        }
        else if (count == 4)
        {
            // The tutorial log and the objective screen hide the top bar and set no header or
            // highlight.
            shouldTopBarBeActive = false;
            CloseFullScreenPanels();
            menuController.menuControllerTutorialPrompt.OpenTutorialLogScreen();
            PauseGame();
        }
        else if (count == 5)
        {
            CloseFullScreenPanels();
            menuController.menuControllerCrewManagement.ToggleCrewManagementPanel();
            PauseGame();
            fullscreenButtonHighlights[count].SetActive(true);
            headerText.text = LocalizationManager.Localize(localisationKeys[count]);
        }

        else if (count == 6)
        {
            // Once the game is over, the objective screen is not opened from here and nothing else
            // in this method runs.
            if (Game.current.gameOver)
            {
                return;
            }

            shouldTopBarBeActive = false;
            CloseFullScreenPanels();
            menuController.menuControllerObjective.ToggleWinLoseCanvas();
            PauseGame();
        }

        // Shared steps for every branch that did not return: clear the highlight, switch off the
        // O2, power, resource and crew lenses, close object panels and route input to the UI
        // action map.
        SceneReferenceController.SR.visualEffectsController.SetHighlight(false);
        menuController.menuControllerLenses.ToggleO2Lens(false);
        menuController.menuControllerLenses.TogglePowerLens(false);
        menuController.menuControllerLenses.ToggleResourceLens(false);
        menuController.menuControllerLenses.ToggleCrewLens(false);
        menuController.menuControllerClickableObject.CloseAllPanels();
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController
            .inputManager.UIEvents);
        // The building selection menu is closed through its own toggle, so the toggle is called
        // only when the flag says the menu is open.
        if (SceneReferenceController.SR.menuController.menuControllerBuilding.buildingSelectionMenuOpen)
        {
            SceneReferenceController.SR.menuController.menuControllerBuilding.OpenCloseBuildingSelectionMenu();
        }
        menuController.HUDCanvas.SetActive(false);
        menuController.HUDStatCanvas.SetActive(false);
        if (shouldTopBarBeActive)
        {
            topBarObject.SetActive(true);
        }
       
        fullScreenPanelOpen = true;
        SceneReferenceController.SR.inputController.movementLocked = true;

    }

    /// <summary>
    /// Category 2 is exploration, and the exploration controller's isOpen flag decides between
    /// closing and opening.
    /// </summary>
    public void ToggleExplorationCanvas()
    {
        if (SceneReferenceController.SR.menuController.menuControllerExploration.isOpen)
        {
            CloseFullScreenPanels();
        }
        else
        {
            OpenFullScreenPanels(2);
        }
    }

    /// <summary>
    /// Opens the messaging canvas through its pinned-objective entry point. Unlike
    /// OpenFullScreenPanels, it leaves the lenses, action map and movementLocked alone, and
    /// fullScreenPanelOpen ends false because the close call clears it.
    /// </summary>
    public void OpenMessageLogFromPinnedObjective(int count)
    {
        CloseFullScreenPanels();
        currentSelectedCategory = count;
        CheckCloningFunctionality(ref isCloningFunctional);
        menuController.menuControllerMessagingSystem.ToggleMessageCanvasFromPinnedObjective();
        PauseGame();
        fullscreenButtonHighlights[count].SetActive(true);
        headerText.text = LocalizationManager.Localize(localisationKeys[count]);
        topBarObject.SetActive(true);
        menuController.HUDCanvas.SetActive(false);
        menuController.HUDStatCanvas.SetActive(false);


    }

    /// <summary>
    /// The parameter shadows the field of the same name, and callers pass the field, so the result
    /// is stored there. The disabled-looking cloning button is shown exactly when the lab cannot be
    /// accessed.
    /// </summary>
    public void CheckCloningFunctionality(ref bool isCloningFunctional)
    {
        isCloningFunctional = SceneReferenceController.SR.cloningManager.CanAccessCloningLab();

        if (isCloningFunctional)
        {
            cloningButtonOff.gameObject.SetActive(false);
        }
        else
        {
            cloningButtonOff.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Closes only the first active canvas in the chain, checked in the order cloning, tech tree,
    /// messaging, exploration, tutorial, crew, objective. The HUD, input and flag resets after it
    /// run every time, even when no panel was open.
    /// </summary>
    public void CloseFullScreenPanels()
    {
        _missionRewardUiItem = SceneReferenceController.SR.menuController.menuControllerMissionRewards.missionRewardUiItem;
        Invoker.InvokeDelayed(_missionRewardUiItem.DestroyNotification, 1f);
        SceneReferenceController.SR.visualEffectsController.SetHighlight(true);
        topBarObject.SetActive(false);
        
        if (menuController.menuControllerCloning.cloningLabPanel.activeSelf)
        {
            menuController.menuControllerCloning.CloseAllPanels();
            // Closing cloning or exploration lets emergent events pop up again.
            SceneReferenceController.SR.eventManager.emergentEventIsAllowedToPopUp = true;
        }
        else if (menuController.menuControllerTechTree.techTreeCanvas.activeSelf)
        {
            menuController.menuControllerTechTree.techTreeCanvas.SetActive(false);
            menuController.menuControllerTechTree.CloseUnlockTierPanel();
        }
        else if(menuController.menuControllerMessagingSystem.messagingSystemCanvasGameObject.activeSelf)
        {
            menuController.menuControllerMessagingSystem.messagingSystemCanvasGameObject.SetActive(false);
            menuController.menuControllerMessagingSystem.CloseMessagingCanvas();
        }
        else if (menuController.menuControllerExploration.subCommandCanvas.activeSelf)
        {
            menuController.menuControllerExploration.CloseExplorationCanvas();
            menuController.menuControllerExploration.subCommandCanvas.SetActive(false);
            SceneReferenceController.SR.eventManager.emergentEventIsAllowedToPopUp = true;
        }
        else if (menuController.menuControllerTutorialPrompt.tutorialPromptCanvas.gameObject.activeSelf)
        {
            menuController.menuControllerTutorialPrompt.tutorialPromptCanvas.gameObject.SetActive(false);
        }
        else if (menuController.menuControllerCrewManagement.crewManagementCanvasGO.activeSelf)
        {
            menuController.menuControllerCrewManagement.crewManagementCanvasGO.SetActive(false);
        }
        else if (menuController.menuControllerObjective.objectiveCanvas.activeSelf)
        {
            menuController.menuControllerObjective.objectiveCanvas.SetActive(false);
        }

        // Time resumes only if this controller paused it.
        if (paused)
        {
            ResumeGame();
        }
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
        SceneReferenceController.SR.inputController.EnableInputManager();
        // Returns this controller's own GameObject to the notification pool under the
        // MissionReward key; the null-conditional skips the call when there is no pool.
        SceneReferenceController.SR.menuController.menuControllerAlerts.notificationPool?.ReturnObjectToPool("MissionReward", gameObject);
        menuController.HUDCanvas.SetActive(true);
        menuController.HUDStatCanvas.SetActive(true);
        menuController.pauseGameButton.interactable = true;
        fullScreenPanelOpen = false;
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel();
    }

    public void OnHoverEnterCategory(int category)
    {
        // Hovering category 0 while the lab is locked adds the localized locked notice after the
        // category title, both upper-cased.
        if (!SceneReferenceController.SR.cloningManager.CanAccessCloningLab() && category == 0)
        {
            headerText.text = LocalizationManager.Localize(localisationKeys[category]).ToUpper() + LocalizationManager.Localize("_CloningLabNotUnlockedFullScreen").ToUpper();
        }
        else
        {
            headerText.text = LocalizationManager.Localize(localisationKeys[category]).ToUpper();
        }
    }

    public void OnHoverExitCategory()
    {
        // Restores the header of the last opened category, upper-cased, when the pointer leaves a
        // category.
        headerText.text = $"{LocalizationManager.Localize(localisationKeys[currentSelectedCategory]).ToUpper()}";
    }

    private void PauseGame()
    {
        paused = true;
        SceneReferenceController.SR.timeController.PauseTimeFromMenuOrPrompt();
    }

    private void ResumeGame()
    {
        // When the game is over, time stays paused and paused stays true.
        if (Game.current != null && Game.current.gameOver)
        {
            return;
        }
        paused = false;
        SceneReferenceController.SR.timeController.ResumeTimeFromMenuOrPrompt();
    }
}
