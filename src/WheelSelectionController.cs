/*
 * Drives the radial selection wheel from stick input. While the wheel panel is open, Update turns
 * the input angle into a slot index and highlights that slot. For building categories it also
 * shows the building's name and costs. SelectWheelItem then spawns the chosen building or, in
 * full-screen mode, opens one of four other menus. NextCategory and PreviousCategory cycle
 * allWheelCategories and refill the slots through SetCurrentWheelCategory and
 * UpdateBuildingSelectionWheel. Slots, highlights and panels live on MenuControllerWheelSelection,
 * reached through SceneReferenceController.SR.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using UnityEngine.InputSystem;

public class WheelSelectionController : MonoBehaviour, IInitialise
{
  [Header("General References")]
  [SerializeField]
  private InputController InputController;

  [Header("Wheel Settings")]
  public BuildingCategoryEnum currentWheelBuildingCategory;

  /// <summary>
  /// Indexed by currentWheelCategoryIndex. Category changes cast that index to
  /// BuildingCategoryEnum, and SetCurrentWheelCategory then replaces the result with the entry's
  /// categoryType.
  /// </summary>
  public List<WheelCategory> allWheelCategories = new List<WheelCategory>();

  private float adjustedSelectionAngle;

  private int currentWheelCategoryIndex;
  /// <summary>
  /// Read from the input each frame while the panel is open. Slot ranges are compared against it,
  /// with 0/360 as the wrap point.
  /// </summary>
  public float currentSelectionAngle;
  [SerializeField]
  private float degreesBoundary;
  /// <summary>
  /// -1 means no slot is under the pointer.
  /// </summary>
  public int selectedItemIndex;
  public WheelCategory currentWheelCategory;

  [SerializeField]
  private FullScreenSelectionWheel fullScreenSelectionWheel;
  /// <summary>
  /// When true, the wheel opens menu canvases instead of offering buildings.
  /// </summary>
  public bool isFullScreenSelectionScreen;
  /// <summary>
  /// Starts at 0, so the first highlight of slot 0 plays no sound.
  /// </summary>
  private int previousSelectedIndex;

  [Header("Saving selected angle and index")]
  public float previousSelectedAngle;
  public int previouslySelectedItemIndex;

  public void Initialise(bool isLoaded)
  {
    currentWheelCategoryIndex = 0;
    if (!isFullScreenSelectionScreen)
    {
      SetCurrentWheelCategory();
    }
    else
    {
      SetFullScreenCategory();
    }

  }

  /// <summary>
  /// Returns until SR and its menu controller exist, since Update can run before scene references
  /// are set. Selection and axis input are handled only while the wheel panel is visible.
  /// </summary>
  void Update()
  {
    if (SceneReferenceController.SR == null)
    {
      return;
    }
    if (SceneReferenceController.SR.menuController == null)
    {
      return;
    }
    if (SceneReferenceController.SR.menuController.menuControllerWheelSelection.selectionWheelPanelGameObject.activeSelf)
    {
      WheelItemSelection();
      this.InputController.SelectionWheelAxis();

    }
  }

  public void CalculateSelectionBoundaries()
  {
    // Gives each building an equal share of the circle; for example, 4 buildings give 90 degrees
    // each. With no buildings, the float division yields infinity rather than throwing.
    degreesBoundary = 360f / currentWheelCategory.allBuildings.Count;
  }

  public void WheelItemSelection()
  {

    // Slots are then scanned in order, and the first whose range holds this angle is taken.
    currentSelectionAngle = this.InputController.tempFindDegree;


    for (int i = 0; i < SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems.Count; i++)
    {
      if (i == 0)
      {

        //Checks the top triangle's angle.
        if (currentSelectionAngle > SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingItemLowerBoundary && currentSelectionAngle <= 360 || currentSelectionAngle <= SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingItemHigherBoundary && currentSelectionAngle > 0 && SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].isActive)
        {
          // Slot 0 straddles 0 degrees. With lower 315 and higher 45, angles 350 and 30 both
          // match, while 0 itself does not.
          SetUpHighlights(i);
          selectedItemIndex = i;
          // Full-screen mode has no building information, so it only breaks; otherwise the panel
          // is filled and the method returns.
          if (isFullScreenSelectionScreen)
          {
            break;
          }
          else
          {
            SetUpBuildingInformationPanel(i);

          }
          return;
        }


      }
      else
      {
        // Other slots match above the lower bound up to and including the higher bound, and only
        // while active.
        if (currentSelectionAngle > SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingItemLowerBoundary && currentSelectionAngle <= SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingItemHigherBoundary && SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].isActive)
        {
          SetUpHighlights(i);
          selectedItemIndex = i;
          if (isFullScreenSelectionScreen)
          {
            break;
          }
          else
          {
            SetUpBuildingInformationPanel(i);

          }
          return;
        }

        else
        {
          // A miss resets the index and all highlights. A later matching slot sets them again, so
          // the loop ending without a match leaves -1 whenever more than one slot was checked.
          selectedItemIndex = -1;
          SceneReferenceController.SR.menuController.menuControllerWheelSelection.ResetHighlights(SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems);
        }

      }

    }
  }

  /// <summary>
  /// Only a slot whose GameObject is active gets highlighted, and all others are cleared first so
  /// one slot stays lit. The sound plays only when the index changes, so holding the stick on one
  /// slot plays it once.
  /// </summary>
  public void SetUpHighlights(int index)
  {
    if (SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[index].gameObject.activeSelf)
    {
      SceneReferenceController.SR.menuController.menuControllerWheelSelection.ResetHighlights(SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems);
      SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[index].selectionItemSharedButtonBehaviour.ActivateAndLockHighlight();
      SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[index].selectionItemLineDividerButtonBehaviour.ActivateAndLockHighlight();
    }

    if (index != previousSelectedIndex)
    {
      previousSelectedIndex = index;
      SceneReferenceController.SR.persistentAudioController.PlayUIHighlightSoundEffect();
    }
  }

  public void SetUpBuildingInformationPanel(int index)
  {

    SceneReferenceController.SR.menuController.menuControllerWheelSelection.consoleSelectedBuildingPanel.SetActive(true);
    // The slot index is used directly as an index into the current category's keys and buildings.
    SceneReferenceController.SR.menuController.menuControllerWheelSelection.selectedBuildingNameText.text = LocalizationManager.Localize(currentWheelCategory.currentWheelSelectionCategoryLocalisationKeys[index]);
    SceneReferenceController.SR.menuController.menuControllerWheelSelection.SetUpConsoleBuildingCostUI(index);
    //Calls function that updates the UI to show the building's costings.
  }

  //Called when the 'A' button is pressed on console.  This answers the question "If the menu is closed, should I open it - otherwise we close it from here." 
  public void SelectWheelItem()
  {
    // Saved before any toggle so the wheel reopens at this slot. The rest acts only while the
    // panel is open.
    previousSelectedAngle = currentSelectionAngle;
    previouslySelectedItemIndex = selectedItemIndex;

    // Choosing building by selecting the "AButton".
    if (SceneReferenceController.SR.menuController.menuControllerWheelSelection.selectionWheelPanelGameObject.activeSelf)
    {
      if (selectedItemIndex != -1)
      {
        if (!isFullScreenSelectionScreen)
        {
          BuildingTypesEnum currentBuildingType = currentWheelCategory.allBuildings[selectedItemIndex];
          // Spawns by the building type's integer value, then closes the wheel.
          this.InputController.objectPlacement.SpawnGameObject((int)currentBuildingType);
          SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
        }
        else
        {
          // The wheel closes first; indices 0 to 3 then open cloning, tech tree, exploration or
          // messaging, and any other index only closes it.
          SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
          //Activate different canvas.//
          if (selectedItemIndex == 0)
          {
            SceneReferenceController.SR.menuController.menuControllerCloning.ToggleClonePanel();
          }
          else if (selectedItemIndex == 1)
          {  
            SceneReferenceController.SR.menuController.menuControllerTechTree.ToggleTechTreeCanvas();
          }
          else if (selectedItemIndex == 2)
          {
            SceneReferenceController.SR.menuController.menuControllerExploration.OpenExplorationCanvas();
          }
          else if (selectedItemIndex == 3)
          {
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.ToggleMessagingCanvas();
          }
        }
      }
      else
      {
        // With nothing selected, the button closes the wheel and returns input to the
        // PlayerControls action map.
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.ToggleSelectionPanel();
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
      }
    }

  }

  //This determines the next building selection category.
  public void NextCategory()
  {
    if (!isFullScreenSelectionScreen)
    {
      // Wraps forward; with five categories, index 4 goes to 0. Ignored in full-screen mode.
      currentWheelCategoryIndex++;
      if (currentWheelCategoryIndex > allWheelCategories.Count - 1)
      {
        currentWheelCategoryIndex = 0;
      }
      currentWheelBuildingCategory = (BuildingCategoryEnum)currentWheelCategoryIndex;
      SetCurrentWheelCategory();
    }

  }

  //This determines the previous category.
  public void PreviousCategory()
  {
    if (!isFullScreenSelectionScreen)
    {
      // Wraps backward; index 0 goes to Count - 1.
      currentWheelCategoryIndex--;
      if (currentWheelCategoryIndex < 0)
      {
        currentWheelCategoryIndex = allWheelCategories.Count - 1;
      }
      currentWheelBuildingCategory = (BuildingCategoryEnum)currentWheelCategoryIndex;
      SetCurrentWheelCategory();
    }

  }


  //This needs to be called every time the categories change.
  public void UpdateBuildingSelectionWheel()
  {
    // Slots below this count are shown, named from the parallel key list and marked active. The
    // rest are hidden and inactive, so WheelItemSelection skips them. allDividers and the key list
    // must cover every slot used.
    int currentCategoryBuildingsCount = currentWheelCategory.allBuildings.Count;

    for (int i = 0; i < SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems.Count; i++)
    {

      if (i < currentCategoryBuildingsCount)
      {
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingImage.gameObject.SetActive(true);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingNameText.text = LocalizationManager.Localize(currentWheelCategory.currentWheelSelectionCategoryLocalisationKeys[i]);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.allDividers[i].gameObject.SetActive(true);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].isActive = true;
      }


      else
      {
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingImage.gameObject.SetActive(false);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.allDividers[i].gameObject.SetActive(false);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].isActive = false;
      }
    }

  }

  //Converts degree to vector2(x,y)
  public Vector2 DegreeToVector2(float degree)
  {

    // For example, 90 degrees gives about (0, 1), with x near zero from floating-point rounding.
    return RadianToVector2(degree * Mathf.Deg2Rad);

  }

  public static Vector2 RadianToVector2(float radian)
  {
    // Unit vector: 0 radians points along +x, and angles turn toward +y.
    return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
  }

  public void SetCurrentWheelCategory()
  {
    if (!isFullScreenSelectionScreen)
    {

      // buildingSelectionCategoryHighlights needs an entry for each category index, and only the
      // current one stays on. Boundaries are computed before the slots are refilled.
      currentWheelCategory = allWheelCategories[currentWheelCategoryIndex];
      currentWheelBuildingCategory = currentWheelCategory.categoryType;
      for (int i = 0; i < SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingSelectionCategoryHighlights.Count; i++)
      {
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingSelectionCategoryHighlights[i].SetActive(false);
      }
      SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingSelectionCategoryHighlights[currentWheelCategoryIndex].SetActive(true);
      CalculateSelectionBoundaries();
      UpdateBuildingSelectionWheel();

    }
  }

  //Full Screen Selection Wheel.
  public void SetFullScreenCategory()
  {
    CalculateSelectionBoundaries();
    SetFullScreenSelectionWheel();
  }

  public void SetFullScreenSelectionWheel()
  {
    // The building information panel is hidden, and the first numberOfFullScreenPanels slots are
    // named from the full-screen wheel's own keys.
    SceneReferenceController.SR.menuController.menuControllerWheelSelection.consoleSelectedBuildingPanel.SetActive(false);

    for (int i = 0; i < SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems.Count; i++)
    {

      if (i < fullScreenSelectionWheel.numberOfFullScreenPanels)
      {
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingImage.gameObject.SetActive(true);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingNameText.text = LocalizationManager.Localize(fullScreenSelectionWheel.fullScreenPanelLocalisationKeys[i]);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.allDividers[i].gameObject.SetActive(true);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].isActive = true;

      }


      else
      {
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].buildingImage.gameObject.SetActive(false);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.allDividers[i].gameObject.SetActive(false);
        SceneReferenceController.SR.menuController.menuControllerWheelSelection.buildingConsoleSelectionItems[i].isActive = false;
      }
    }

  }





}
