/*
 * Adjusts the menu UI for the console build. During initialisation it shows the dot-sight HUD
 * canvas only when VersionController reports a console version, and on console it also hides every
 * object listed in allPCSpecificUI. Two public methods show or hide a disconnected-controller
 * panel, and showing is gated by a serialized flag. The starting-button fields hold objects meant
 * as first selections for individual menus, and no code in this class reads them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuControllerConsole : MonoBehaviour, IInitialise
{
    [Header("General References")]
    public MenuController menuController;

    [Header("HUD")]
    [SerializeField] GameObject dotSightCanvas;

    [Header("Controller")]
    [SerializeField] bool canDisplayDisconnectedControllerPanel = false;
    [SerializeField] GameObject DisconnectedContorllerPanel;

    [Header("Selected Button GameObjects")]
    public GameObject buildingSpecificTabStartingButton;
    public GameObject crewTabStartingButton;
    public GameObject powerGenStartingButton;
    public GameObject stockpileStartingButton;
    public GameObject addCrewSlider;
    public GameObject lightTowerStartingButton;
    public GameObject sonarTowerStartingButton;
    public GameObject geneticsStartingButton;
    public GameObject embryonicsStartingButton;
    public GameObject techTreeStartingButton;
    public GameObject manufacturingStartingButton;
    public GameObject buildingSelectionStartingButton;
    public GameObject huntingDroneStartingButton;
    public GameObject geneticsCrewSelectionStartingButton;
    public GameObject geneticsSelectSpecimenStartingButton;
    public GameObject geneticBatchingButton;
    public GameObject startResearchButton;
    public GameObject messagingSystemStartingButton;
    public GameObject explorationStartingButton;

    /// <summary>
    /// Only hidden here, on console builds; nothing in this class re-enables these objects.
    /// </summary>
    public List<GameObject> allPCSpecificUI;

    public void Initialise(bool isLoaded)
    {
        if (VersionController.VC.isConsoleVersion)
        {
            dotSightCanvas.SetActive(true);
        }
        else
        {
            dotSightCanvas.SetActive(false);
        }

        if (VersionController.VC.isConsoleVersion)
        {
            DisableAllPCSpecficUI();
        }
    }

    void Update()
    {

    }

    public void EnableDisconnectedContorllerPanel()
    {
        if (canDisplayDisconnectedControllerPanel)
        {
            DisconnectedContorllerPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the panel whatever canDisplayDisconnectedControllerPanel says, so hiding still works
    /// when showing is disabled.
    /// </summary>
    public void DisableDisconnectedContorllerPanel()
    {
        DisconnectedContorllerPanel.SetActive(false);
    }

    public void DisableAllPCSpecficUI()
    {
        for (int i = 0; i < allPCSpecificUI.Count; i++)
        {
            allPCSpecificUI[i].SetActive(false);
        }
    }
}
