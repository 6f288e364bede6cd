/*
 * Holds the UI references of the radial selection wheel and does its panel-level work for
 * WheelSelectionController. ToggleSelectionPanel opens or closes the wheel and restores the last
 * saved angle and slot. ConsoleUpdateBuildingSelectionWheel adds a newly unlocked building to a
 * wheel category and refreshes the slots. SetUpConsoleBuildingCostUI and SetUpResourceCosting fill
 * the cost rows of the selected building. Shared state is reached through
 * SceneReferenceController.SR.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using UnityEngine.Events;
using UnityEngine;

public class MenuControllerWheelSelection : MonoBehaviour
{
  [Header("GeneralReferences")]
  public MenuController menuController;
  public List<Text> allTexts = new List<Text>();
  [Header("GameObjects")]
  public GameObject selectionWheelPanelGameObject;

  public GameObject selectionWheelPointerGameObject;

  [SerializeField]
  private GameObject selectionWheelCategoryObject;

  [Header("Texts")]
  public Text selectionWheelCategory;

  [Header("Dividers")]
  public List<Image> allDividers = new List<Image>();

  /// <summary>
  /// Indexed like allWheelCategories; SetCurrentWheelCategory shows only the current category's
  /// entry.
  /// </summary>
  public List<GameObject> buildingSelectionCategoryHighlights = new List<GameObject>();

  [Header("Selected Building Information")]
  public GameObject consoleSelectedBuildingPanel;
  /// <summary>
  /// Slot i shows building i of the current wheel category. Slot 0's angle range wraps past 360.
  /// </summary>
  public List<ConsoleBuildingSelectionItem> buildingConsoleSelectionItems = new List<ConsoleBuildingSelectionItem>();
  public Text selectedBuildingNameText;
  public Text selectedBuildingDescriptionText;
  public List<ResourceCosting> selectedBuildingResources = new List<ResourceCosting>();

  /// <summary>
  /// The HUD canvas takes the panel's state before the flip, so the HUD is hidden while the wheel
  /// is open and shown when it closes. The category strip is hidden in full-screen mode, and the
  /// angle and slot saved by the last SelectWheelItem are restored.
  /// </summary>
  public void ToggleSelectionPanel()
  {
    SceneReferenceController.SR.menuController.HUDCanvas.SetActive(selectionWheelPanelGameObject.gameObject.activeSelf);
    selectionWheelPanelGameObject.gameObject.SetActive(!selectionWheelPanelGameObject.gameObject.activeSelf);
    if (SceneReferenceController.SR.wheelSelectionController.isFullScreenSelectionScreen)
    {
      selectionWheelCategoryObject.SetActive(false);
    }
    else
    {
      selectionWheelCategoryObject.SetActive(true);
    }


    SceneReferenceController.SR.wheelSelectionController.currentSelectionAngle = SceneReferenceController.SR.wheelSelectionController.previousSelectedAngle;
    SceneReferenceController.SR.wheelSelectionController.selectedItemIndex = SceneReferenceController.SR.wheelSelectionController.previouslySelectedItemIndex;

  }

  /// <summary>
  /// Infrastructure, Genetics and Population go to wheel categories 1, 4 and 0. Any other category
  /// adds nothing, but the wheel is still refreshed. The type and its key are appended together so
  /// both lists stay index-aligned.
  /// </summary>
  public void ConsoleUpdateBuildingSelectionWheel(TechTreeUnlockItem item)
  {

    if(item.buildingCategoryType == BuildingCategoryEnum.Infrastructure)
    {
      SceneReferenceController.SR.wheelSelectionController.allWheelCategories[1].allBuildings.Add(item.buildingType);
      SceneReferenceController.SR.wheelSelectionController.allWheelCategories[1].currentWheelSelectionCategoryLocalisationKeys.Add(item.buildingLocalisationKey);

    }
    else if (item.buildingCategoryType == BuildingCategoryEnum.Genetics)
    {
      SceneReferenceController.SR.wheelSelectionController.allWheelCategories[4].allBuildings.Add(item.buildingType);
      SceneReferenceController.SR.wheelSelectionController.allWheelCategories[4].currentWheelSelectionCategoryLocalisationKeys.Add(item.buildingLocalisationKey);

    }
    else if (item.buildingCategoryType == BuildingCategoryEnum.Population)
    {
      SceneReferenceController.SR.wheelSelectionController.allWheelCategories[0].allBuildings.Add(item.buildingType);
      SceneReferenceController.SR.wheelSelectionController.allWheelCategories[0].currentWheelSelectionCategoryLocalisationKeys.Add(item.buildingLocalisationKey);
    }


    SceneReferenceController.SR.wheelSelectionController.UpdateBuildingSelectionWheel();
  }

  /// <summary>
  /// Clears and unlocks both highlights on every slot in the given list.
  /// </summary>
  public void ResetHighlights(List<ConsoleBuildingSelectionItem> listOfHighlights)
  {
    for (int i = 0; i < listOfHighlights.Count; i++)
    {
      listOfHighlights[i].selectionItemSharedButtonBehaviour.DeactivateAndUnlockHighlight();
      listOfHighlights[i].selectionItemLineDividerButtonBehaviour.DeactivateAndUnlockHighlight();
    }
  }

  public void SetUpConsoleBuildingCostUI(int index)
  {

    // Every cost row is hidden first, so no row from the previous building remains.
    for (int i = 0; i < selectedBuildingResources.Count; i++)
    {
      selectedBuildingResources[i].gameObject.SetActive(false);
      selectedBuildingResources[i].gameObject.SetActive(false);
      selectedBuildingResources[i].gameObject.SetActive(false);
    }

    List<int> buildingCost = new List<int>();
    // Position i of the returned list is the amount of (ResourceType)i.
    buildingCost = SceneReferenceController.SR.buildingManager.GetBuildingCostList((int)SceneReferenceController.SR.wheelSelectionController.currentWheelCategory.allBuildings[index]);

    for (int i = 0; i < buildingCost.Count; i++)
    {
      // Zero costs get no row. For example, costs [0, 50, 20] fill two rows, for types 1 and 2.
      if (buildingCost[i] > 0)
      {
        ResourceType resrouceType = (ResourceType)i;
        SetUpResourceCosting(resrouceType, buildingCost[i]);

      }
    }
  }

  /// <summary>
  /// Fills the first hidden row and stops. If every row is already shown, the cost is not
  /// displayed, so the row count caps how many resources can be listed.
  /// </summary>
  public void SetUpResourceCosting(ResourceType resourceType, int buildingCost)
  {
    for (int i = 0; i < selectedBuildingResources.Count; i++)
    {
      if (!selectedBuildingResources[i].gameObject.activeSelf)
      {
        selectedBuildingResources[i].gameObject.SetActive(true);
        selectedBuildingResources[i].UpdateCostUI(resourceType, buildingCost.ToString());
        return;
      }
    }
  }




}
