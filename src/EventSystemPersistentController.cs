/*
 * Gives the same focus-and-highlight behaviour as EventSystemController, but the starting buttons
 * are looked up on the menu's console controller through SceneReferenceController at each call, so
 * they need not be assigned on this component. It also selects the new-game button when the main
 * menu is active. Update does nothing until VersionController.VC exists; then, on console builds,
 * it clears the previous highlight material and applies uiHighLight to the newly focused Image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EventSystemPersistentController : MonoBehaviour
{
    public MenuController menuController;
    public EventSystem eventSystem;
    public InputSystemUIInputModule inputModule;
    public GameObject previouslySelectedGameObject;
    public Material uiHighLight;

    private void OnEnable()
    {
    }

    public void SetFirstSelectedButton()
    {
        if (SceneManager.GetActiveScene().name == "MainMenuScene")
        {
            // Selects through the persistent event system reached via SceneReferenceController,
            // not through this component's eventSystem field.
            SceneReferenceController.SR.persistantController.persistentEventSystem.eventSystem.SetSelectedGameObject(SceneReferenceController.SR.menuControllerGameStart.newGameButton);
        }
    }
    private void Update()
    {
        // Without this guard the console check below would dereference a null version controller.
        if (VersionController.VC == null) return;

        if (VersionController.VC.isConsoleVersion && eventSystem.currentSelectedGameObject != null)
        {
            // Handle in-game outline
            if (previouslySelectedGameObject != null && previouslySelectedGameObject.GetComponent<Image>() != null && eventSystem.currentInputModule != previouslySelectedGameObject)
            { 
                  // Setting the material to null returns the Image to its default UI material.
                  previouslySelectedGameObject.GetComponent<Image>().material = null;
            }

            // Records the focused object and applies the highlight whenever its Image lacks
            // uiHighLight, including after the clearing step above has reset it.
            if (eventSystem.currentSelectedGameObject.GetComponent<Image>() != null &&  eventSystem.currentSelectedGameObject.GetComponent<Image>().material != uiHighLight)
            {
                previouslySelectedGameObject = eventSystem.currentSelectedGameObject;

                eventSystem.currentSelectedGameObject.GetComponent<Image>().material = uiHighLight;
            }

        }
    }

    public void SetSelectedUIElement(GameObject currentGameObject)
    {
        if (SceneManager.GetActiveScene().name == "MainScene")
        {
            SceneReferenceController.SR.inputController.BuildingSelected();
        }
        eventSystem.SetSelectedGameObject(currentGameObject);
    }

    public void SetSelectedButton(BuildingTypesEnum buildingTypesEnum)
    {
        if (buildingTypesEnum == BuildingTypesEnum.TidalGenerator)
        {
            SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.powerGenStartingButton);
            return;
        }
        else if (buildingTypesEnum == BuildingTypesEnum.FoodStockpile 
            || buildingTypesEnum == BuildingTypesEnum.FuelStockpile
            || buildingTypesEnum == BuildingTypesEnum.BuildingMaterialStockpile)
        {
            SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.stockpileStartingButton);
            return;
        }
        else if (buildingTypesEnum == BuildingTypesEnum.IncandescentLight
            || buildingTypesEnum == BuildingTypesEnum.HalogenLight)
        {
            SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.lightTowerStartingButton);
            return;
        }
        else if (buildingTypesEnum == BuildingTypesEnum.SonarTower)
        {
            SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.sonarTowerStartingButton);
            return;
        }
        // Unmatched building types fall back to the crew tab starting button.
        SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.crewTabStartingButton);
    }
}
