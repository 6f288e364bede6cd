/*
 * Builds the building-selection menu from the buildings in the prefab manager asset and keeps it
 * in step with the tech tree. ResetBuildingSelectionOrder fills buildingSelectionOrdering with one
 * entry per building category. GenerateBuildingSelectionList then spawns one button per eligible
 * building under its category's parent and positions it by that ordering. Initialise later marks
 * each generated button locked or unlocked. GenerateHUDStats separately adds one HUD stat item to
 * the scene's MenuControllerHUD.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.SimpleLocalization;

public class MenuGenerator : MonoBehaviour, IInitialise
{

  [SerializeField]
  private PrefabManagerScriptableObject prefabManagerScriptableObject;

  [Header("Menu Controller for Resources")]
  private MenuControllerResources menuControllerResources;

  [Header("Object to be parent of Resources List")]
  public GameObject resourceMenuStartPosition;
  [Header("Resource Listing Prefab")]
  public GameObject resourceListingPrefab;

  [Header("Resource Category Parent Transforms")]
  public List<Transform> resourceCategoryParents;
  [Tooltip("Exposed to help find objects in scene")]
  public List<GameObject> resourceMenuList;
  public List<ResourceListingBehaviour> generatedResoureMenuListingBehaviourList;

  [Header("Menu Controller for Buildings")]
  [Header("BUILDING SELECTION BUTTONS")]
  public MenuControllerBuilding menuControllerBuilding;
  [Header("Object to be parent of Building Selection List")]
  public List<GameObject> buildingSelectionMenuStartTransform;
  [Header("Building Selection Prefab")]
  public GameObject buildingSelectionPrefab;
  [Tooltip("Exposed to help find objects in scene")]
  public List<GameObject> buildingSelectionMenuList;
  /// <summary>
  /// Filled by GenerateBuildingSelectionList in the order buttons are created, and read by
  /// Initialise.
  /// </summary>
  public List<BuildingSelectionBehaviour> generatedBuildingSelectionBehaviourList;

  [Header("Building Menu Ordering")]
  [SerializeField]
  public List<BuildingCategoryOrder> buildingSelectionOrdering = new List<BuildingCategoryOrder>();

  [Header("HUD Stats UI Variables")]

  [SerializeField]
  private GameObject hudItemPrefab;

  [SerializeField]
  private Transform hudParentTransform;


  /// <summary>
  /// Needs generatedBuildingSelectionBehaviourList to be filled first. Each button gets its
  /// unlocked or locked state from the tech tree. Unlocked types are appended to the menu
  /// controller's buildingTypes only when absent, so repeated calls add no duplicates.
  /// </summary>
  public void Initialise(bool isLoaded)
  {
    for (int i = 0; i < generatedBuildingSelectionBehaviourList.Count; i++)
    {
      if (SceneReferenceController.SR.techTreeController.isBuildingUnlocked(generatedBuildingSelectionBehaviourList[i].buildingType))
      {
        generatedBuildingSelectionBehaviourList[i].ActivateUnLocked();
        if (!SceneReferenceController.SR.menuController.menuControllerBuilding.buildingTypes.Contains(generatedBuildingSelectionBehaviourList[i].buildingType))
        {
          SceneReferenceController.SR.menuController.menuControllerBuilding.buildingTypes.Add(generatedBuildingSelectionBehaviourList[i].buildingType);
        }
      }
      else
      {
        generatedBuildingSelectionBehaviourList[i].ActivateLocked();
      }
    }
  }

  /// <summary>
  /// Each call adds one more HUD item. It is spawned at the parent's world position and then
  /// parented, and assigning transform.parent keeps that world position.
  /// </summary>
  public void GenerateHUDStats()
  {
    // find our menu controller hud 
    MenuControllerHUD menuControllerHUD = GameObject.FindObjectOfType<MenuControllerHUD>();
    // Instantiate an HUD UI Item
    GameObject currentHUD = Instantiate(hudItemPrefab, hudParentTransform.position, Quaternion.identity);
    // Pull the behaviour out 
    HUDStatUIItem hudItem = currentHUD.GetComponent<HUDStatUIItem>();
    // Access the menu controller's HUD list, and add this HUD to it
    menuControllerHUD.allStatUIItem.Add(hudItem);
    // Place our HUD in the scene
    currentHUD.transform.parent = hudParentTransform;

  }



  /// <summary>
  /// Run from the component's context menu in the Inspector. It discards the current ordering and
  /// rebuilds it in prefab list order.
  /// </summary>
  [ContextMenu("Reset Building SelectionOrder")]
  public void ResetBuildingSelectionOrder()
  {

    buildingSelectionOrdering.Clear();
    // Entry i holds category (BuildingCategoryEnum)i, so the loop below can index the list by
    // casting a category to int.
    for (int i = 0; i < System.Enum.GetNames(typeof(BuildingCategoryEnum)).Length; i++)
    {
      BuildingCategoryOrder temp = new BuildingCategoryOrder();
      temp.buildingCategoryEnum = (BuildingCategoryEnum)i;
      temp.buildingTypesOrder = new List<BuildingTypesEnum>();
      buildingSelectionOrdering.Add(temp);

    }

    for (int i = 0; i < prefabManagerScriptableObject.buildings.Count; i++)
    {
      // Appends each building's type to its category's entry in prefab list order. For example, a
      // building whose category casts to 2 lands in buildingSelectionOrdering[2], after any
      // earlier category-2 buildings.
      buildingSelectionOrdering[(int)prefabManagerScriptableObject.buildings[i].buildingModule.buildingCategory].buildingTypesOrder.Add(prefabManagerScriptableObject.buildings[i].buildingModule.buildingType);
    }


  }



  /// <summary>
  /// Destroys previously generated buttons, then creates one button per building prefab that is not
  /// excluded and has a BuildingModule.
  /// </summary>
  public void GenerateBuildingSelectionList()
  {
    // Removing Existing UI Elements
    if (buildingSelectionMenuList != null)
    {
      for (int i = 0; i < buildingSelectionMenuList.Count; i++)
      {
        // DestroyImmediate removes the objects at once, and unlike Destroy it also works in edit
        // mode.
        DestroyImmediate(buildingSelectionMenuList[i]);
      }
      buildingSelectionMenuList.Clear();
    }

    // Looking at every possible building
    generatedBuildingSelectionBehaviourList = new List<BuildingSelectionBehaviour>();
    List<BuildingPrefab> currentBuildingList = prefabManagerScriptableObject.buildings;

    // Counts only the buttons actually created, so it stays aligned with
    // generatedBuildingSelectionBehaviourList when prefabs are skipped; i would not.
    int listIndex = 0;

    for (int i = 0; i < currentBuildingList.Count; i++)
    {
      if (currentBuildingList[i].excludeFromBuildingList)
      {
        continue;
      }

      BuildingPrefab tempPrefab = currentBuildingList[i];
      // Prefabs without this component get no button.
      BuildingModule tempBuildingModule = tempPrefab.gameObject.GetComponent<BuildingModule>();

      

      // Setting the list to zero because nothing will be selected and something has to be chosen
      int indexOfListForButton = 0;

      // If the building has a building module
      if (tempBuildingModule != null)
      {
        // If it's agriculture, its list will be zero

        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Agriculture)
        {
          indexOfListForButton = 0;
        }

        // If it's genetics, list 1
        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Genetics)
        {
          indexOfListForButton = 1;
        }

        // If it's power, list 2
        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Power)
        {
          indexOfListForButton = 2;
        }

        // if it's infrastructure, list 3
        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Infrastructure)
        {
          indexOfListForButton = 3;
        }

        // if it's exploration, list 4
        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Exploration)
        {
          indexOfListForButton = 4;
        }

        // if it's mining, list 5
        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Resources)
        {
          indexOfListForButton = 5;
        }
        // if it's a research building, list 6
        if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Research)
        {
          // Only these last three tests are chained with else. The categories are exclusive, so
          // the result is the same as with separate ifs, and a category matched by no test keeps
          // index 0.
          indexOfListForButton = 6;
        }
        else if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Population)
        {
          indexOfListForButton = 7;
        }
        else if (tempBuildingModule.buildingCategory == BuildingCategoryEnum.Unused)
        {
          indexOfListForButton = 8;
        }
      }
      else
      {
        // This could be some weird debris since we don't have the building module.
        indexOfListForButton = 8;
        // If it's not a building, we don't have a building menu for new things yet
        continue;
      }

      //Create buttons with proper parents
      GameObject currentBuildingMenuButtonPrefab = Instantiate(buildingSelectionPrefab, buildingSelectionMenuStartTransform[indexOfListForButton].transform.position, Quaternion.identity);
      // The chosen index selects both the parent transform and the ordering entry, so
      // buildingSelectionMenuStartTransform needs an element for every index used.
      currentBuildingMenuButtonPrefab.name = "Construct Building Button: " + tempBuildingModule.buildingType;
      buildingSelectionMenuList.Add(currentBuildingMenuButtonPrefab);
      generatedBuildingSelectionBehaviourList.Add(currentBuildingMenuButtonPrefab.GetComponent<BuildingSelectionBehaviour>());
      currentBuildingMenuButtonPrefab.transform.parent = buildingSelectionMenuStartTransform[indexOfListForButton].transform;
      // The sibling position is the building's position in its category's ordering list; for
      // example, the third type listed gets sibling index 2.
      currentBuildingMenuButtonPrefab.transform.SetSiblingIndex(buildingSelectionOrdering[indexOfListForButton].buildingTypesOrder.IndexOf(tempBuildingModule.buildingType));
      // Assigning transform.parent keeps the world scale, so the local scale is reset to 1
      // afterwards.
      currentBuildingMenuButtonPrefab.transform.localScale = new Vector3(1, 1, 1);


      // Assigning behaviours to buttons and trigger actions.
      generatedBuildingSelectionBehaviourList[listIndex].buildingType = tempBuildingModule.buildingType;
      Debug.Log(tempBuildingModule.name);
      // objectName serves both as the localisation key and as the stored selection name.
      generatedBuildingSelectionBehaviourList[listIndex].localizedText.LocalizationKey = tempBuildingModule.objectName;
      generatedBuildingSelectionBehaviourList[listIndex].buildingSelectionName = tempBuildingModule.objectName;

      generatedBuildingSelectionBehaviourList[listIndex].menuControllerBuilding = menuControllerBuilding;
      // The sprite comes from the BuildingPrefab entry, not from the BuildingModule.
      generatedBuildingSelectionBehaviourList[listIndex].buildingImage.sprite = tempPrefab.buildingSelectionSprite;
      listIndex++;
    }

  }



}
