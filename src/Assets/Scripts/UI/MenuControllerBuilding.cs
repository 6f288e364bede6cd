/*
 * Runs the building selection menu: category tabs, per-category unlocked counts, lock overlays,
 * and a hover panel that shows a building's or submarine's cost, power, oxygen, crew and
 * functions. Opening the menu calls CompareToActivateLock, which checks the selection buttons
 * against resources, trench-extractor presence and tech-tree unlocks.
 * CountUnlockedBuildingsInCategories then stores per-category totals that ChangeText shows. A
 * category is an integer index shared by buildingCategoryButtons, selectedCategoryDetail,
 * buildingParentRects, localisationHoverCategoryKeys and the ChangeText switch, so these must stay
 * in the same order. shownCosts holds the hovered item's cost list; UpdateBuildingCost redraws it
 * and HideBuildingCost clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using System.Linq;
using UnityEngine.EventSystems;
using TMPro;

public class MenuControllerBuilding : MonoBehaviour,IInitialise
{
    public MenuController menuController;
    public ResourceController resourceController;
    public ObjectPlacement objectPlacement;

    public Text buildingCountText;

    [Header("Build Building Panel")]
    public GameObject mainBuildingPanel;
    public GameObject hoverPanel;
    
    /// <summary>
    /// Flipped by OpenCloseBuildingSelectionMenu and cleared by CloseBuildingMenu.
    /// </summary>
    public bool buildingSelectionMenuOpen;
    bool isConverted;

    public bool buildingInfoToggle;

    //Main Building Categories 
    public GameObject[] buildingCategoryButtons;
    public List<GameObject> buildingCategoryHighlight;
    public GameObject[] selectedCategoryDetail;
    public GameObject[] adviserCategoryHighlight;

    public BuildingCategoryEnum initialBuildingCategory;

    /// <summary>
    /// Totals of unlocked buildings per category. CountUnlockedBuildingsInCategories fills them and
    /// ChangeText reads them.
    /// </summary>
    [SerializeField]
    [Header("Building Unlocked Count")]
    private int lifeSupportCount;
    [SerializeField]
    private int geneticsCount;
    [SerializeField]
    private int powerCount;
    [SerializeField]
    private int infrastructureCount;
    [SerializeField]
    private int explorationCount;
    [SerializeField]
    private int resourcesCount;
    [SerializeField]
    private int researchCount;
    [SerializeField]
    private int populationCount;

    [Header("Current Selected Category")]
    public Text selectedBuildingCategoryText;
    /// <summary>
    /// Index of the selected category. It starts at 0 and changes only in
    /// SwapBuildingPanelCategory.
    /// </summary>
    int currentCategory;


    //Individual Buildings
    List<Button> individualBuildingSpawnAssetButtonInstances;

    public List<EventTrigger> individualBuildingSpawnAssetButtonEventTriggers;

    public List<ResourceListingBehaviour> buildingCostBehaviours;

    [Header("Building ID's")]
    public List<BuildingTypesEnum> buildingTypes = new List<BuildingTypesEnum>(0);
    public TextMeshProUGUI buildingPowerRequirementText, buildingOxygenRequirementText;

    /// <summary>
    /// One slot per crew role. The info panel fills one slot per role and deactivates the rest.
    /// </summary>
    [SerializeField]
    [Header("Building Crew Requirements")]
    private InternalCrewAssignment[] crewSlots;

    [Header("Hover Panel Related Objects")]
    public GameObject buildingFunctionPanel;
    [SerializeField]
    private GameObject buildingRequirementsPanel;
    public List<BuildingFunctionUIItem> buildingFunctionUIItems;
    public GameObject buildingCostPanel;
    [SerializeField]
    private Image buildingIconBG;
    [SerializeField]
    private Image buildingIcon;
    public Text buildingHeaderText;
    public Text buildingDescriptionText;
    [SerializeField]
    private Color defaultColour;
    [SerializeField]
    private Color resourcesRequiredColour;
    [SerializeField]
    private Color defaultTextColour;

    //Localisation 
    public string[] localisationHoverCategoryKeys;
    //drone 
    [Header("Drone Specific")]
    public List<string> droneLocalisationKeys = new List<string>(0);


    [SerializeField]
    private ScrollRect buildingSelectionScrollView;
    /// <summary>
    /// Per-category content rects; SwapBuildingPanelCategory sets the scroll view's content to the
    /// rect at the chosen index.
    /// </summary>
    [SerializeField]
    private List<RectTransform> buildingParentRects;

    /// <summary>
    /// Because currentCategory starts at 0, an initial category of 0 is a no-op in
    /// SwapBuildingPanelCategory, and the buttons stay as set in the scene.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        SwapBuildingPanelCategory((int)initialBuildingCategory);
    }

    #region Individual 
    public void UpdateIndividualBuildingMenu()
    {
    }

    public void ShowIndividualBuildingMenu(BuildingTypesEnum buildingType)
    {
    }
    void DetermineWhichIndividualBuildingPanelToShow(BuildingTypesEnum buildingType)
    {
    }

    public void ToggleIndividualBuildingPanel(bool on)
    {
    }

    #endregion
    /// <summary>
    /// Closing also hides the hover panel. Opening first refreshes lock overlays and counts, so the
    /// panel never shows stale affordability. It then closes clickable-object panels, cancels any
    /// pending placement and deselects the clicked object.
    /// </summary>
    public void OpenCloseBuildingSelectionMenu()
    {
        if (buildingSelectionMenuOpen == true)
        {
            mainBuildingPanel.SetActive(false);
            buildingSelectionMenuOpen = false;
            hoverPanel.gameObject.SetActive(false);
        }
        else
        {  
            // check the cost of all buildings and activate lock if lacking resources
            CompareToActivateLock();

            // check current highlights selected
            ActivateButtonHighlightOnSelect(currentCategory);
            
            mainBuildingPanel.SetActive(true);
            buildingSelectionMenuOpen = true;

            SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseAllPanels();
            SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
            if (SceneReferenceController.SR.clickController.clickedObject != null)
            {
                SceneReferenceController.SR.clickController.clickedObject.Deselect();
            }
        }
    }

    /// <summary>
    /// True when the resource controller holds at least the building manager's cost list for this
    /// type.
    /// </summary>
    bool CheckBuildingCost(BuildingTypesEnum buildingType)
    {

        List<ResourceCapacity> resourcesRequired = SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingType);
        return SceneReferenceController.SR.resourceController.HasRequiredResources(resourcesRequired);
    }
    /// <summary>
    /// Returns true when any building module held by the building manager is a TrenchExtractor,
    /// whatever type is passed.
    /// </summary>
    public bool CheckTrenchExtractorPlaced(BuildingTypesEnum buildingType)
    {
        if (SceneReferenceController.SR.buildingManager.buildingModules.FirstOrDefault(x => x.buildingType == BuildingTypesEnum.TrenchExtractor) != null)
        {
            return true;
        }
        return false;
    }

    void ActivateButtonHighlightOnSelect(int category)
    {
        DeactivateOtherButtonHighlights(category);
        selectedCategoryDetail[category].SetActive(true);
    }


    /// <summary>
    /// Turns every detail highlight off, then turns on only the given index; category must be a
    /// valid index into selectedCategoryDetail.
    /// </summary>
    public void DeactivateOtherButtonHighlights(int category)
    {
        for (int i = 0; i < selectedCategoryDetail.Length; i++)
        {
            selectedCategoryDetail[i].SetActive(false);
        }

        selectedCategoryDetail[category].SetActive(true);
    }

    public void CompareToActivateLock()
    {
        List<int> unlockedPrefabsID = new List<int>(0);


        // Works on a copy of the generator's list, so clearing and replacing it below leaves the
        // generator's list untouched.
        List<BuildingSelectionBehaviour> generatedBuildingsSelectionBehaviours = new List<BuildingSelectionBehaviour>(SceneReferenceController.SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList);
        int prefabIDLocal = 0;

        List<BuildingSelectionBehaviour> removeExtraBuilings = new List<BuildingSelectionBehaviour>(0);


        // Keeps only the buttons whose type is listed in buildingTypes; every other generated
        // button keeps its current lock state.
        for (int i = 0; i < buildingTypes.Count; i++)
        {
            for (int j = 0; j < generatedBuildingsSelectionBehaviours.Count; j++)
            {
                if (generatedBuildingsSelectionBehaviours[j].buildingType == buildingTypes[i])
                {
                    removeExtraBuilings.Add(generatedBuildingsSelectionBehaviours[j]);
                }
            }
        }

        generatedBuildingsSelectionBehaviours.Clear();

        generatedBuildingsSelectionBehaviours = new List<BuildingSelectionBehaviour>(removeExtraBuilings);

        for (int i = 0; i < generatedBuildingsSelectionBehaviours.Count; i++)
        {
            var building = generatedBuildingsSelectionBehaviours[i];

            BuildingTypesEnum typeFound = building.buildingType;

            //construction costs

            if (!CheckBuildingCost(typeFound))
            {
                generatedBuildingsSelectionBehaviours[i].ActivateLockedOverlay();
            }
            else
            {
                generatedBuildingsSelectionBehaviours[i].DeactivateLockedOverlay();
            }

            //trench check
            if(typeFound == BuildingTypesEnum.TrenchExtractor)
            {
                if (CheckTrenchExtractorPlaced(typeFound))
                {
                    generatedBuildingsSelectionBehaviours[i].TrenchPlaced(true);
                }
                else
                {
                    generatedBuildingsSelectionBehaviours[i].TrenchPlaced(false);
                }
            }

            //construction unlocked

            prefabIDLocal = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(typeFound);

            GameObject prefabPrevious = SceneReferenceController.SR.prefabManager.GetBuildingGameObject(prefabIDLocal);


            if (SceneReferenceController.SR.techTreeController.isBuildingUnlocked(prefabPrevious) && !SceneReferenceController.SR.prefabManager.IsPrefabExcluded(prefabIDLocal))
            {
                unlockedPrefabsID.Add(prefabIDLocal);
            }   
        }



        CountUnlockedBuildingsInCategories(unlockedPrefabsID);


        // hoveredCategory starts at -1, so before any hover the count text is not refreshed here;
        // after a hover it is refreshed only while the hovered category is the selected one.
        if (hoveredCategory == currentCategory)
        {
            ChangeText(currentCategory);
        }
    }

    /// <summary>
    /// Resets all eight counters before each count, so totals reflect only the given list. IDs with
    /// no building module, and categories outside the eight listed, add nothing.
    /// </summary>
    public void CountUnlockedBuildingsInCategories(List<int> unlockedPrefabsID)
    {
        lifeSupportCount = 0;
        geneticsCount = 0;
        powerCount = 0;
        infrastructureCount = 0;
        explorationCount = 0;
        resourcesCount = 0;
        researchCount = 0;
        populationCount = 0;
        


        for (int j = 0; j < unlockedPrefabsID.Count; j++)
        {
            BuildingModule currentBuilding = SceneReferenceController.SR.prefabManager.GetBuildingModuleFromID(unlockedPrefabsID[j]);

            if (currentBuilding != null)
            {
                switch (currentBuilding.buildingCategory)
                {
                    case BuildingCategoryEnum.LifeSupport:
                        lifeSupportCount++;
                        break;

                    case BuildingCategoryEnum.Genetics:
                        geneticsCount++;
                        break;

                    case BuildingCategoryEnum.Power:
                        powerCount++;
                        break;

                    case BuildingCategoryEnum.Infrastructure:
                        infrastructureCount++;
                        break;

                    case BuildingCategoryEnum.Exploration:
                        explorationCount++;
                        break;

                    case BuildingCategoryEnum.Resources:
                        resourcesCount++;
                        break;

                    case BuildingCategoryEnum.Research:
                        researchCount++;
                        break;

                    case BuildingCategoryEnum.Population:
                        populationCount++;
                        break;
                }
            }            
        }
    }

    public void CloseBuildingMenu()
    {
        mainBuildingPanel.SetActive(false);
        buildingSelectionMenuOpen = false;
        hoverPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Selecting the current category does nothing. The old tab is switched off using
    /// currentCategory before it is overwritten, and only then is the new index stored.
    /// </summary>
    public void SwapBuildingPanelCategory(int category)
    {
        if (category != currentCategory)
        {
            buildingCategoryButtons[currentCategory].SetActive(false);
            buildingCategoryButtons[category].SetActive(true);

            buildingSelectionScrollView.content = buildingParentRects[category];

            currentCategory = category;

            ActivateButtonHighlightOnSelect(category);
            

            ChangeText(category);
        }
    }

    public void HighlightCategory(int category)
    {
        //buildings
        selectedCategoryDetail[category].SetActive(true);
    }

    /// <summary>
    /// Turns off the hovered highlight, then re-enables the selected one, so the selected category
    /// stays lit even when it was the one hovered.
    /// </summary>
    public void HideHighlight(int category)
    {
        //buildings
        selectedCategoryDetail[category].SetActive(false);

        if (currentCategory != -1)
        {
            selectedCategoryDetail[currentCategory].SetActive(true);
        }
    }

    /// <summary>
    /// -1 shows the placeholder text. Indexes 0 to 7 map, in order, to life support, genetics,
    /// power, infrastructure, exploration, resources, research and population. Any other index
    /// updates only the category name and leaves the count text unchanged.
    /// </summary>
    public void ChangeText(int category)
    {
        if (category != -1 )
        {
            selectedBuildingCategoryText.text = LocalizationManager.Localize(localisationHoverCategoryKeys[category]);
            switch (category)
            {
                case 0:
                    buildingCountText.text = lifeSupportCount.ToString();
                    break;
                case 1:
                    buildingCountText.text = geneticsCount.ToString();
                    break;
                case 2:
                    buildingCountText.text = powerCount.ToString();
                    break;
                case 3:
                    buildingCountText.text = infrastructureCount.ToString();
                    break;
                case 4:
                    buildingCountText.text = explorationCount.ToString();
                    break;
                case 5:
                    buildingCountText.text = resourcesCount.ToString();
                    break;
                case 6:
                    buildingCountText.text = researchCount.ToString();
                    break;
                case 7:
                    buildingCountText.text = populationCount.ToString();
                    break;
                default:
                    break;
            }
        }
        else
        {
            selectedBuildingCategoryText.text = LocalizationManager.Localize("_BuildingCategoryFillText"); 
        }
    }

    public void HighlightCategoryForAdvisor(int category,bool active)
    {
        
        if (active)
        {
            adviserCategoryHighlight[category].SetActive(true);
        }
        else
        {
            adviserCategoryHighlight[category].SetActive(false);
        }
    }

    




    /// <summary>
    /// All cost rows are hidden first; UpdateBuildingCost re-enables only those it fills. The
    /// building module and its function list come from the first prefab entry whose module has this
    /// building type.
    /// </summary>
    public void ShowBuildingInformationPanel(BuildingTypesEnum buildingType,string buildingName)
    {
        for (int i = 0; i < buildingCostBehaviours.Count; i++)
        {
            buildingCostBehaviours[i].gameObject.SetActive(false);
        }

        // Stored so later UpdateBuildingCost calls keep refreshing this building's cost until
        // HideBuildingCost clears it.
        shownCosts = SceneReferenceController.SR.buildingManager.GetBuildingCostList((int)buildingType);

        hoverPanel.SetActive(true);
     
        BuildingModule bM = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.Where(x => x.buildingModule.buildingType == buildingType).FirstOrDefault().buildingModule;
        



        buildingHeaderText.text = LocalizationManager.Localize(buildingName);
        buildingDescriptionText.text = LocalizationManager.Localize(bM.objectDescription);

        //Power and Oxygen requirements, m_1

        buildingRequirementsPanel.SetActive(true);
        // Attachment modules show the extra power and oxygen their attachment adds, instead of the
        // module's own requirement.
        if (bM.attachmentModuleBuilding != null)
        {

            buildingPowerRequirementText.text = bM.attachmentModuleBuilding.powerRequirementIncrease.ToString() ?? "";
            buildingOxygenRequirementText.text = bM.attachmentModuleBuilding.oxygenRequirementIncrease.ToString() ?? "";
        } 
        else
        {
            buildingPowerRequirementText.text = bM.RequiredPower.ToString() ?? "";
            buildingOxygenRequirementText.text = bM.RequiredOxygen.ToString() ?? "";
        }

        

        buildingIcon.sprite = SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(bM.buildingType));
        buildingIconBG.color = UIStyle.Instance.GetRelatedBuildingColour(bM);

        // Fills one crew slot per role and deactivates the remaining slots. For example, 2 roles
        // and 4 slots fill slots 0 and 1 and deactivate slots 2 and 3.
        for (int i = 0; i < bM.buildingRoles.Count; i++)
        {
            crewSlots[i].DisplayCrewOnPanels(ref bM.buildingRoles, i);
        }

        for (int remaining = bM.buildingRoles.Count; remaining < crewSlots.Length; remaining++)
        {
            crewSlots[remaining].DeactivateCrewSlots();
        }

        UpdateBuildingCost();



        //function
        for (int i = 0; i < buildingFunctionUIItems.Count; i++)
        {
            buildingFunctionUIItems[i].gameObject.SetActive(false);
        }

        List<BuildingFunctionItem> buildingFunctions = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.Where(x => x.buildingModule.buildingType == buildingType).FirstOrDefault().buildingFunctionItems;

        if (buildingFunctions.Count > 0)
        {
            buildingFunctionPanel.SetActive(true);
            for (int i = 0; i < buildingFunctions.Count; i++)
            {
                buildingFunctionUIItems[i].gameObject.SetActive(true);
                buildingFunctionUIItems[i].SetUpBuildingFunctionUIITem(buildingFunctions[i],bM);
            }
        }
        else
        {
            buildingFunctionPanel.SetActive(false);
        }

        // Forces the layouts to rebuild in this frame, so panel sizes match the content that was
        // just changed.
        RebuildUI();
    }

    public void ShowBuildingCost(GameObject building, string buildingName)
    {
        // Finds the prefab entry whose game object equals the given one and shows its building
        // type's panel.
        BuildingPrefab bM = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.Where(x => object.Equals(x.gameObject, building)).FirstOrDefault();

        ShowBuildingInformationPanel(bM.buildingModule.buildingType, buildingName);
        
    }

    /// <summary>
    /// Submarines have no function or requirement panels and no crew, so these are hidden and power
    /// and oxygen read 0. The description key wraps the drone key: an entry X gives
    /// "_ControllableUnitXDescriptionText".
    /// </summary>
    public void ShowSubmarineCost(int submarineIndex,string buildingName)
    {
        for (int i = 0; i < buildingCostBehaviours.Count; i++)
        {
            buildingCostBehaviours[i].gameObject.SetActive(false);
        }

        buildingFunctionPanel.SetActive(false);
        buildingRequirementsPanel.SetActive(false);

        shownCosts = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCostList(submarineIndex);

        hoverPanel.SetActive(true);

        for (int remaining = 0; remaining < crewSlots.Length; remaining++)
        {
            crewSlots[remaining].DeactivateCrewSlots();
        }
        buildingPowerRequirementText.text = buildingOxygenRequirementText.text = "0";
        buildingHeaderText.text = LocalizationManager.Localize(buildingName);
        buildingDescriptionText.text = LocalizationManager.Localize($"_ControllableUnit{droneLocalisationKeys[submarineIndex]}DescriptionText"); 

        UpdateBuildingCost();
    }

    /// <summary>
    /// Cost per resource, indexed by ResourceType value; null while nothing is hovered.
    /// </summary>
    List<int> shownCosts;
    /// <summary>
    /// A null list leaves the panel untouched. If every cost is zero or below, the cost panel is
    /// hidden. Otherwise each positive cost fills the next row in order. For example, costs {0, 5,
    /// 0, 3} fill row 0 with resource type 1 and row 1 with resource type 3.
    /// </summary>
    public void UpdateBuildingCost()
    {
        if (shownCosts == null)
        {
            return;
        }

        if (shownCosts.All(x => x <= 0))
        {
            buildingCostPanel.SetActive(false);
            return;
        }
        else
        {
            buildingCostPanel.SetActive(true);
            int index = 0;
            for (int i = 0; i < shownCosts.Count; i++)
            {
                if (shownCosts[i] > 0)
                {
                    var resourceType = (ResourceType)i;

                    // Stops once the rows run out; further positive costs are not shown.
                    if (index >= buildingCostBehaviours.Count)
                    {
                        break;
                    }

                    int indexValue = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceType, false);

                    // A resource whose prefab index is out of range gets no row, and the row
                    // counter does not advance.
                    if (indexValue < SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs.Count)
                    {
                        buildingCostBehaviours[index].resourceIcon.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[indexValue].resourceSprite;
                        buildingCostBehaviours[index].resourceAmountText.text = (shownCosts[i]).ToString();

                        buildingCostBehaviours[index].gameObject.SetActive(true);
                        buildingCostBehaviours[index].resourceIcon.color = defaultColour;
                        buildingCostBehaviours[index].resourceAmountText.color = defaultTextColour;


                        // A row is tinted with the required-resources colour when the stored
                        // amount of that resource is below its cost; otherwise it keeps the
                        // default colours set just above.
                        if (SceneReferenceController.SR.resourceController.allResources[i] < shownCosts[i])
                        {
                            buildingCostBehaviours[index].resourceIcon.color = resourcesRequiredColour;
                            buildingCostBehaviours[index].resourceAmountText.color = resourcesRequiredColour;
                        }

                        index++;
                    }

                }
            }
        }

    }

    public void HideBuildingCost()
    {
        hoverPanel.SetActive(false);
        // Clearing the list makes later UpdateBuildingCost calls do nothing.
        shownCosts = null;
    }
    public void HideAllBuildingSelectionButtonHoverStates()
    {
        for (int i = 0; i < menuController.menuGenerator.generatedBuildingSelectionBehaviourList.Count; i++)
        {
            menuController.menuGenerator.generatedBuildingSelectionBehaviourList[i].HoverFunctionality(false);
        }
    }

    /// <summary>
    /// -1 until a hover handler runs; CompareToActivateLock compares it with currentCategory.
    /// </summary>
    int hoveredCategory = -1;
    public void RevertCategoryTextOnHover()
    {
        selectedBuildingCategoryText.text = LocalizationManager.Localize(localisationHoverCategoryKeys[currentCategory]);
        hoveredCategory = currentCategory;
    }
    public void UpdateCategoryTextOnHover(int category)
    {
        selectedBuildingCategoryText.text = LocalizationManager.Localize(localisationHoverCategoryKeys[category]);
        hoveredCategory = category;
    }

    [SerializeField]
    private RectTransform[] rebuildTransforms;

    /// <summary>
    /// Each listed transform's layout is rebuilt immediately through Unity's LayoutRebuilder.
    /// </summary>
    private void RebuildUI()
    {
        for (int i = 0; i < rebuildTransforms.Length; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildTransforms[i]);
        }
    }
}
