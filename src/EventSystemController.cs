/*
 * Moves controller focus to the right starting button when a building's panel opens, and on
 * console builds marks the focused UI element by swapping its Image material. SetSelectedButton
 * maps a building type to a serialized starting button and routes it through SetSelectedUIElement,
 * which notifies the input controller when MainScene is active before changing the event system's
 * selection. Update tracks the selection each frame, keeping the last highlighted object so its
 * material can be cleared when focus moves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventSystemController : MonoBehaviour
{
    [SerializeField] private EventSystem eventSystem;
    [SerializeField]public InputSystemUIInputModule inputSystemUIInputModule;
    [SerializeField] private Material defaultUIMaterial;
    [SerializeField] private Material uiHighLight;
    [SerializeField] private GameObject previouslySelectedGameObject;

    [Header("Building Specific")]
    [SerializeField] private GameObject buildingSpecificTabStartingButton;
    
    [Header("Crew")]
    [SerializeField] private GameObject crewTabStartingButton;

    [Header("Main Menu Start Selections")]
    public GameObject mainMenuStartSelection;
    public GameObject languageSelection;

    [Header("PowerGenerator")]
    [SerializeField] private GameObject powerGenStartingButton;

    [Header("Stockpile")]
    [SerializeField] private GameObject stockpileStartingButton;

    [Header("Add Crew")]
    [SerializeField] public GameObject addCrewSlider;

    [Header("Light Tower")]
    [SerializeField] private GameObject lightTowerStartingButton;

    [Header("Sonar Tower")]
    [SerializeField] private GameObject sonarTowerStartingButton;

    [Header("Genetics")]
    [SerializeField] private GameObject geneticsStartingButton;

    [Header("Embryonics")]
    [SerializeField] private GameObject embryonicsStartingButton;

    public void SetSelectedUIElement(GameObject currentGameObject)
    {
        // The input controller is notified only when MainScene is active; in other scenes only the
        // selection changes.
        if(SceneManager.GetActiveScene().name == "MainScene")
        {
            SceneReferenceController.SR.inputController.BuildingSelected();
        }
        eventSystem.SetSelectedGameObject(currentGameObject);
    }

    public void SetSelectedButton(BuildingTypesEnum buildingTypesEnum)
    {
        if (buildingTypesEnum == BuildingTypesEnum.TidalGenerator)
        {
            SetSelectedUIElement(powerGenStartingButton);
            return;
        }
        else if (buildingTypesEnum == BuildingTypesEnum.FoodStockpile
            || buildingTypesEnum == BuildingTypesEnum.FuelStockpile
            || buildingTypesEnum == BuildingTypesEnum.BuildingMaterialStockpile)
        {
            SetSelectedUIElement(stockpileStartingButton);
            return;
        }
        else if (buildingTypesEnum == BuildingTypesEnum.IncandescentLight
            || buildingTypesEnum == BuildingTypesEnum.HalogenLight)
        {
            SetSelectedUIElement(lightTowerStartingButton);
            return;
        }
        else if (buildingTypesEnum == BuildingTypesEnum.SonarTower)
        {
            SetSelectedUIElement(sonarTowerStartingButton);
            return;
        }
        // Any building type not matched above falls back to the crew tab button.
        SetSelectedUIElement(crewTabStartingButton);
    }
    private void Update()
    {
        // Runs only on console builds and only while something is selected; with nothing selected
        // the last highlight stays as it is.
        if (VersionController.VC.isConsoleVersion && eventSystem.currentSelectedGameObject != null)
        {
            // Handle in-game outline
            if (previouslySelectedGameObject != null && eventSystem.currentInputModule != previouslySelectedGameObject)
            {
                Image previousImage = previouslySelectedGameObject.GetComponent<Image>();
                if (previousImage != null)
                {
                    // A null material makes the Image use its default UI material again.
                    previousImage.material = null;
                }
            }

            Image currentImage = eventSystem.currentSelectedGameObject.GetComponent<Image>();
            // The material check keeps an already highlighted object from being re-recorded, so
            // previouslySelectedGameObject names the last newly highlighted element.
            if (currentImage != null && currentImage.material != uiHighLight)
            {
                previouslySelectedGameObject = eventSystem.currentSelectedGameObject;

                currentImage.material = uiHighLight;
            }
           
        }
    }
    private void Start()
    {
    }
}
