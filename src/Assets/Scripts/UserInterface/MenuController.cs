/*
 * Holds scene references to the gameplay canvases and to each menu sub-controller, so other code
 * reaches them through one object, for instance SceneReferenceController.SR.menuController. On
 * Awake it hands itself to the first GameController found and sets a default language when none is
 * selected. It also keeps a scroll-view pointer flag and switches the main camera's canvases
 * between camera and overlay rendering.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuController : MonoBehaviour
{

    //Cavases
    public GameObject mainGameplayCanvas;
    public GameObject HUDCanvas;
    public GameObject HUDStatCanvas;
    public GameObject fullScreenMenuCanvas;

    public MenuGenerator menuGenerator;


    //Instance references for the script that controls the clicking on the menu stuff

    public MenuControllerNotification menuControllerGeneral;
    public MenuControllerBuilding menuControllerBuilding;
    public MenuControllerResources menuControllerResources;
    public MenuControllerPause menuControllerPause;
    public MenuControllerToolTip menuControllerToolTip;
    public MenuControllerClickableObject menuControllerClickableObject;
    public MenuControllerManufacturing menuControllerManufacturing;
    public MenuControllerHUD menuControllerHUD;
    /// <summary>
    /// Same type as menuControllerGeneral but a separate reference; fauna alert panels are raised
    /// through this field.
    /// </summary>
    public MenuControllerNotification menuControllerAlerts;
    public MenuControllerCloning menuControllerCloning;
    public MenuControllerStatusTags menuControllerStatusTags;
    public MenuControllerAdvisor menuControllerAdvisor;
    public MenuControllerWheelSelection menuControllerWheelSelection;
    public MenuControllerGameIntro menuControllerGameIntro;
    public MenuControllerPathBuilder menuControllerPathBuilder;
    public MenuControllerConsole menuControllerConsole;
    public MenuControllerTechTree menuControllerTechTree;
    public MenuControllerObjective menuControllerObjective;
    public MenuControllerCriticalCrew menuControllerCriticalCrew;
    public MenuControllerMessagingSystem menuControllerMessagingSystem;
    public MenuControllerExploration menuControllerExploration;
    public MenuControllerCrewRelations menuControllerCrewRelations;
    public MenuControllerLenses menuControllerLenses;
    public MenuControllerBiome menuControllerLocationDisplayPanel;
    public MenuControllerBuildingPlacement menuControllerBuildingPlacement;
    public MenuControllerPhotoMode menuControllerPhotoMode;
    public MenuControllerMandates menuControllerMandates;
    public MenuControllerThreat menuControllerThreat;
    
    public MenuControllerTutorialPrompt menuControllerTutorialPrompt;
    public MenuControllerIcons menuControllerIcons;
    public MenuControllerCrewManagement menuControllerCrewManagement;
    public MenuControllerFullscreenMenus menuControllerFullscreenMenus;
    public MenuControllerMissionRewards menuControllerMissionRewards;
    public MenuControllerGraphicsRaycaster menuControllerGraphicsRaycaster;

    public MenuControllerTutorial menuControllerTutorial;
    public MenuControllerAudioMessage MenuControllerAudioMessage;
    public GameEnding menuControllerGameEnding;

    /// <summary>
    /// Flipped by TogglePointOnScrollView instead of being set from the pointer position.
    /// </summary>
    public bool PointerOnScrollView { get; set; }

    public void Awake()
    {
        // FindObjectOfType returns the first active GameController, which receives this controller
        // during Awake.
        FindObjectOfType<GameController>().StartAfterAdditiveSceneLoad(this);
        // A null or empty selection falls back to English.
        if (string.IsNullOrEmpty(SceneReferenceController.SR.persistantController.selectedLanguage))
            SceneReferenceController.SR.persistantController.selectedLanguage = "English";
    }


    public Canvas[] UICanvasesMainCamera; // Assign all canvasses with UI's on the gameplay camera stack
    public Canvas[] UICanvasesIntroCamera;//The canvases on the intro camera (note: does not include canvasses on interiors camera and overlays which dont use PP)
    /// <summary>
    /// True stands for ScreenSpaceCamera in ToggleUIPostProcessing, so the first call flips it to
    /// false and puts the canvases in overlay mode.
    /// </summary>
    private bool UIPP = true;

    public void TogglePointOnScrollView()
    {
        PointerOnScrollView = !PointerOnScrollView;
    }

    public void ToggleUIPostProcessing()
    {
        UIPP = !UIPP;
        // Only UICanvasesMainCamera is changed; UICanvasesIntroCamera keeps its render mode.
        for (int index = 0; index < UICanvasesMainCamera.Length; index++)
        {
            UICanvasesMainCamera[index].renderMode = UIPP ? RenderMode.ScreenSpaceCamera : RenderMode.ScreenSpaceOverlay;
        }
    }


    //Smoothing pause menu popup

    public Button pauseGameButton;
}
