/*
 * Drives the selected-object UI: one large set of inspector references to panels, texts, sliders
 * and images for buildings, crew, drones, resources and many specific building types, and the
 * logic that shows one panel at a time. Selecting a main panel or a building panel turns on the
 * shared selected-object panel and hides every sibling in the same list. While currentPanelUpdate
 * is set, Update refreshes the open panel every frameBuffer frames rather than every frame. The
 * selected building is held through CurrentBuildingModule, whose setter keeps a destroy-event
 * subscription in step, so the panels close when that building is destroyed. Initialise closes all
 * panels and wires the crew priority control to the selected building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise
{
    [SerializeField][Header("General References")]
    private MenuController menuController;
    public SimpleObjectPooler mccoObjectPooler;
    [SerializeField][Header("External Crew Assignment")]
    public CrewAssignmentExternal crewAssignmentExternal;
    [SerializeField]
    SelectedObjectUI selectedObjectUI;
    [SerializeField] Text crewTypeCount;

    /// <summary>
    /// Acts as the on/off switch for the periodic refresh in Update: while this is null,
    /// frameCounter stops advancing but keeps its value, so a refresh can come sooner than
    /// frameBuffer frames after a new update is set.
    /// </summary>
    public UpdatePanel currentPanelUpdate;

    // Frame Update Buffer 
    int frameCounter;

    [SerializeField][Header("Selection Panels")]
    GameObject selectedObjectPanel;
    public List<GameObject> mainSelectionPanels;

    public GameObject parentPanelForFunctionality;

    [SerializeField]
    GameObject buildingInfoPanel;

    [Header("Power Grid Info")]
    public GameObject buildingPowerGridInfoPanel;
    public Text powerGridNameText;
    public Text powerGridOutputText;
    public Text powerGridDemandText;
    
    [Header("Building Icon Images")]
    public Image buildingIconBG;
    public Image buildingIcon;
    
    [SerializeField][Header("Building Crew Effect Elements")]
    GameObject buildingRequiredSkillTextGameObject;
    [SerializeField]
    Text buildingRequiredSkillText;
    [SerializeField]
    Image buildingRequiredSkillTextBackground;
    [SerializeField]
    Image buildingRequiredSkillImage;
    [SerializeField]
    GameObject buildingEfficiencyGameObject;
    [SerializeField]
    Text buildingProductivityText;
    [SerializeField]
    Slider buildingProductivitySlider;
    [SerializeField]
    Image buildingProductivitySliderImage;
    [SerializeField]
    Image buildingProductivitySliderBackgroundImage;

    [SerializeField]
    Image efficiencyCrossHatchBackground;

    [Header("Building Operability")]
    [SerializeField]
    Image buildingOperableImage;
    [SerializeField]
    Text buildingOperableText;
    [SerializeField]
    Color[] operableImageColours;
    [SerializeField]
    Color[] operableTextColours;

    [Header("Building Text Elements")]
    public Image buildingImage;

    [SerializeField]
    TextMeshProUGUI generalNameText;
    [SerializeField]
    Text generalDescriptionText;

    // General building output text
    [SerializeField]
    TextMeshProUGUI buildingCycleCounter;
    [SerializeField]
    TextMeshProUGUI buildingPowerAmount;
    [SerializeField]
    TextMeshProUGUI buildingPowerGrid;
    [SerializeField]
    TextMeshProUGUI buildingOxygenAmount;
    [SerializeField]
    TextMeshProUGUI buildingOxygenGrid;
    [SerializeField]
    TextMeshProUGUI buildingAirQuality;

    [SerializeField]
    TextMeshProUGUI buildingEmployed;
    [SerializeField]
    TextMeshProUGUI buildingEmployedPercentage;

    [SerializeField]
    Image airQualityBG;
    [SerializeField]
    Image airQualityIcon;

    // Building integrity elements
    [SerializeField]
    Text buildingIntegrityText;
    [SerializeField]
    Text buildingStatusText;

    [Header("Building GameObjects")]
    [SerializeField]
    GameObject buildingIntegrityObject;

    [SerializeField]
    Button destroyBuildingButton;
    [SerializeField]
    Button repairBuildingButton;

    [SerializeField]
    GameObject repairQueuedHighlight;
    [SerializeField]
    Animator repairBuildingButtonAnimator;

    [SerializeField]
    Image destroyBuildingImage;
    [SerializeField]
    Image repairBuildingImage;

    [SerializeField]
    Slider buildingIntegritySlider;

    [SerializeField]
    Canvas buildingCyclePanel;

    [SerializeField][Header("Tabs")]
    private GameObject tabParentPanel;
    [SerializeField]
    GameObject crewTabButton;
    [SerializeField]
    GameObject buildingSpecificTabButton;
    [SerializeField]
    GameObject biomePanel;
    [SerializeField]
    Text buildingSpecificTabText;
    [SerializeField]
    Text crewTabText;

    [SerializeField]
    List<SharedButtonBehaviour> buildingTabButtons;

    [SerializeField]
    GameObject powerOnButton;
    [SerializeField]
    GameObject powerOffButton;
    [SerializeField]
    Image powerNoToggleImage;

    [SerializeField][Header("Building Function Panels")]
    [EnumListLookup(typeof(SelectedObjBuildingPanels))]
    public List<GameObject> buildingPanels;

    [SerializeField][Header("Power")]
    [Header("Power / Oxygen Generator Specific")]
    [Space(10)]
    TextMeshProUGUI powerOutput;
    [SerializeField]
    TextMeshProUGUI powerResourceName;
    [SerializeField]
    TextMeshProUGUI burnTime;
    [SerializeField]
    TextMeshProUGUI resourceConsumed;
    [SerializeField]
    Image powerResourceImage;

    [SerializeField][Header("Oxygen")]
    [Space(10)]
    TextMeshProUGUI oxygenOutput;

    [SerializeField][Header("Power Grid Specific")]
    TextMeshProUGUI powerGrid;
    [SerializeField]
    TextMeshProUGUI powerGridOutput;
    [SerializeField]
    TextMeshProUGUI powerGridDemand;

    [SerializeField][Header("Oxygen Grid Specific")]
    TextMeshProUGUI oxygenGrid;
    [SerializeField]
    TextMeshProUGUI oxygenGridSupply;
    [SerializeField]
    TextMeshProUGUI oxygenGridDemand;

    [SerializeField]
    TextMeshProUGUI airQualityPercent;
    [SerializeField]
    Slider airQualitySlider;

    [SerializeField][Header("Power Generator Scroll View Elements Generators")]
    public bool powerGeneratorHasRetrievedAllocatedPowers;
    [HideInInspector]
    public bool oxygenGeneratorHasRetrievedActiveOxygenBuildings;
 
    [Header("Vehicle Manufacturing Specific")]
    [SerializeField]
    GameObject buildingNumberOfConstructedItemsTextObj;
    [SerializeField]
    Text buildingNumberOfConstructedItemsText;


    [SerializeField][Header("Crew Assignment")]
    public GameObject allAvailableCrewGameObject;
    public GameObject crewHoverPanel;
    public Dropdown crewFilter;
    [SerializeField]
    string[] crewFilterLocalisation;
    [SerializeField]
    GameObject allCrewScrollViewParent;
    [SerializeField]
    GameObject buildingCrewScrollViewParent;
    [SerializeField]
    GameObject crewScrollViewItem;
    [SerializeField]
    Text employedCrewAmountText;
    [SerializeField]
    Image noCrewWarningImage;
    [SerializeField]
    InternalCrewListingInventory internalCrewListingInventory;
    [SerializeField]
    ExternalCrewListingInventory externalCrewListingInventory;
    [HideInInspector]
    public BuildingRole buildingRoleToFill;

    [SerializeField]
    BuildingPriorityUI crewPriority;

    [SerializeField][Header("Crew Vitals")]
    public GameObject crewPersonalStatsPanel;
    public GameObject crewVitalParentGameObject;
    public CrewDefaultVital defaultCrewVitalPrefab;
    public Sprite vitalIconHealth;
    public Sprite vitalIconHunger;
    public Sprite vitalIconOxygen;
    public Sprite vitalIconSanity;
    public Sprite vitalIconGeneric;
    [SerializeField]
    Image maxHealthImage;
    [SerializeField]
    Image maxSanityImage;
    [SerializeField]
    Image crewImage;
    [SerializeField]
    Text crewStatusText;
    [SerializeField]
    Text crewJobText;

    [SerializeField][Header("Crew Skill Stats Text Elements")]
    public GameObject crewSkillStatsPanel;
    [SerializeField]
    Text dexterityText;
    [SerializeField]
    Text intelligenceText;
    [SerializeField]
    Text mentalFortitudeText;
    [SerializeField]
    Text physicalityText;
    [SerializeField]
    Text socialSkillText;

    [SerializeField][Header("Crew Traits Text Elements")]
    Text crewTraitText;

    [SerializeField][Header("Current Crew Module")]
    Crew currentCrewModule;

    [Header("Animal Elements")]
    [SerializeField]
    Image fishIconImage;
    [SerializeField]
    Text rarityType;
    [SerializeField]
    Text genomeGroupText;

    [Header("Drone Elements")]
    [SerializeField]
    Text droneStatus;
    [SerializeField]
    Text droneRiskText;
    [SerializeField]
    GameObject resourcesHeldPanel;
    [SerializeField]
    GameObject droneSearchFeatures;
    [SerializeField]
    GameObject subSearchCategoriesPanel;
    [SerializeField]
    Text droneSearchCategoryText;
    [SerializeField]
    Text droneDescriptionText;
    [SerializeField]
    GameObject droneSearchCategoriesPanel;
    [SerializeField]
    GameObject searchAreaButtonImage;
    [SerializeField]
    TextMeshProUGUI subCycleCounter;
    [SerializeField]
    Canvas subCyclePanel;

    public SubSearchInventory subSearchInventory;
    public List<ResourceType> litResourceTypes;
    public List<ResourceType> allResources;

    [SerializeField][Header("Resource Elements")]
    Text resourceCategoryText;
    [SerializeField]
    Text rarityText;
    [SerializeField]
    Text resourceAmountText;

    [Header("Building Function Buttons")]
    [SerializeField]
    List<GameObject> buildingFunctionButtons;
    [SerializeField]
    List<GameObject> fullScreenButtons;

    [Header("Current Building Module")]
    BuildingModule currentBuildingModule;

    /// <summary>
    /// Handlers receive a list of CrewListingInfo entries together with the BuildingRole they
    /// relate to.
    /// </summary>
    public event Action<List<CrewListingInfo>, BuildingRole> CrewListCreated;

    /// <summary>
    /// The field behind this property is assigned only in this setter, so at most one building's
    /// OnThisBuildingDestroyed event carries this object's handler at any time.
    /// </summary>
    [HideInInspector]
    public BuildingModule CurrentBuildingModule { get =>
            currentBuildingModule;
        set {
            // Unsubscribing before the swap stops the old building's destruction from closing
            // panels that now show a different building; setting the same building again removes
            // and re-adds the handler, leaving one subscription.
            if (currentBuildingModule != null)
                currentBuildingModule.OnThisBuildingDestroyed -= OnCurrentBuildingDestroyed;
            currentBuildingModule = value;
            // A null value leaves no subscription, which is how OnCurrentBuildingDestroyed
            // detaches itself.
            if (currentBuildingModule != null)
                currentBuildingModule.OnThisBuildingDestroyed += OnCurrentBuildingDestroyed;
        } }

    /// <summary>
    /// Runs when the selected building is destroyed; the bool argument is ignored and the same
    /// reset happens either way.
    /// </summary>
    void OnCurrentBuildingDestroyed(object o, bool destroyed)
    {
        // Clears the click controller's selection too, so it does not keep pointing at a destroyed
        // building.
        SceneReferenceController.SR.clickController.ClickedBuildingModule = null;
        // Going through the property rather than the field also removes this handler from the
        // destroyed building's event.
        CurrentBuildingModule = null;
        // Closes the selection panels, passing true.
        CloseSelectedUIPanels(true);
    }

    [HideInInspector]
    public BuildingRole currentBuildingRole;
    BuildingModule selectedBuildingModuleForRepair;

    public BuildingModule currentVehicleManufacturingBuilding;

    [SerializeField][Header("Full Screen references")]
    Button closeFullScreenButton;

    [SerializeField][Header ("Reassign Drone references")]
    GameObject droneReassingmentCanvas;
    [SerializeField]
    GameObject droneReassignmentSlot;
    [SerializeField]
    Transform droneReassignmentPanel;
    [SerializeField]
    Text subDropDownHeader;

    [SerializeField]
    [Header("Drone Manufacturing references")]
    public GameObject vehicleInProductionPanel;
    [SerializeField]
    public GameObject vehicleLayoutGroupPanel;
    [SerializeField]
    public Slider percentageCompleteSlider;
    [SerializeField]
    public Text percentageCompleteText;
    [SerializeField]
    public Text vehicleConstructionProgressText;

    [SerializeField][Header("Embryonics references")]
    GameObject buildingMenuEmbryonicsLoadingpanel;
    [SerializeField]
    Slider buildingMenuEmbryonicsLoadingPanelSlider;
    [SerializeField]
    Text buildingMenuEmbryonicsLoadingPanelSliderText;

    [Header("Sonar Tower")]
    public SonarTowerItemsInventory sonarTowerItemsInventory;
    [SerializeField]
    Text sonarCoolDownTimeText;
    [SerializeField]
    Slider sonarCoolDownTimeSlider;
    [SerializeField]
    GameObject sonarTowerCoolDownPanel;
    [SerializeField]
    GameObject sonarTowerBeaconSelectionPanel;
    [SerializeField]
    Slider sonarThreatAggressionTracker;
    [SerializeField]
    Slider sonarTowerCoolDownTimeSlider;

    [Header("Sonar Detection")]
    public Image detectionCircle;
    [SerializeField]
    Text sonarBeaconTypeText;
    [SerializeField]
    Image sonarBeaconTypeIcon;
    [SerializeField]
    Image sonarBeaconDetectionCircleTypeIcon;
    [SerializeField]
    Image sonarBeaconTypeIconBG;
    [SerializeField]
    Image sonarBeaconDetectionCircle;
    [SerializeField]
    Image sonarBeaconDetectionCircleGradientFrame;
    [SerializeField]
    Image sonarBeaconDetectionCircleTypeIconBackground;

    [Header("Defensive Tower")]
    [SerializeField]
    DefensiveTowerUIPanel defensiveTowerPanel;

    [Header("Building Awaiting Construction")]
    public WaitingConstructionInventory waitingConstructionInventory;
    [SerializeField]
    GameObject underConstructionPanel;
    [SerializeField]
    Text buildingConstructionStatusText;
    [SerializeField]
    TextMeshProUGUI constructionProgressPercentage;
    [SerializeField]
    Slider constructionProgressSlider;
    [SerializeField]
    GameObject awaitingConstructionPanel;
    [SerializeField]
    TextMeshProUGUI awaitingConstructionText;

    public bool menuShortcut;

    public bool fullScreenPanelOpen;
    public GameObject cloningFullScreenPanel;

    [Header("Tunnel Cost Panel")]
    public GameObject tunnelLineCostPanel;
    [SerializeField]
    TextMeshProUGUI costResourceName;
    [SerializeField]
    TextMeshProUGUI costResourceAmount;
    [SerializeField]
    TextMeshProUGUI messageText;
    [SerializeField]
    Image costResourceImage;

    [SerializeField][Header ("Central Hub")]
    TextMeshProUGUI centralHubPowerOutput;
    [SerializeField] 
    TextMeshProUGUI centralHubPowerGrid;
    [SerializeField] 
    TextMeshProUGUI centralHubPowerSupply;
    [SerializeField] 
    TextMeshProUGUI centralHubPowerDemand;
    [SerializeField] 
    TextMeshProUGUI centralHubOxygenOutput;
    [SerializeField] 
    TextMeshProUGUI centralHubOxygenGrid;
    [SerializeField] 
    TextMeshProUGUI centralHubOxygenSupply;
    [SerializeField] 
    TextMeshProUGUI centralHubOxygenDemand;

    [Header("Research Panel")]
    public Text scienceProductionText;
    public ResearchModuleInfoDisplay researchModuleInfoDisplay;

    [Header("Mining Relay Panel")] 
    public Dropdown inRangeResourcesDropdown;
    [SerializeField]
    Text assignedAvailableMiningSubs;
    public Text miningRateText;
    [SerializeField]
    Text subsAssignedAny;
    [SerializeField]
    Text relayTotalResourcesText;
    [SerializeField]
    GameObject anyResourceHighlight;
    [SerializeField]
    GameObject anyResourceIncrease;
    [SerializeField]
    GameObject anyResourceDecrease;

    [Header("Brig Panel")]
    [SerializeField]
    PrisonerUI[] PrisonerUISlots;
    [SerializeField]
    Color32[] brigIndicatorColours;
    [SerializeField]
    GameObject brigFunctionalPanel;
    [SerializeField] 
    GameObject brigUnPoweredPanel;

    [SerializeField]
    [Header("Repair Lab Panel")]
    DestroyedLabCanvas destroyedLabCanvas;

    int onSelectedResourceIndex;

    /// <summary>
    /// Plain pass-through to onSelectedResourceIndex with no range check, so any int, including
    /// negatives, is stored as given.
    /// </summary>
    public int OnSelectedResourceIndex
    {
        get => onSelectedResourceIndex;
        set => onSelectedResourceIndex = value;
    }

    [Header("Trap Building Panel")]
    public TMP_Dropdown baitListDropdown;
    public FaunaTrapInventory faunaTrapInventory;
    [SerializeField]
    TMP_Text baitSelectionHeaderText;
    [SerializeField]
    Image baitHeaderIconBG;
    [SerializeField]
    Image baitHeaderIcon;
    [SerializeField]
    SelectedBaitUI selectedBaitUI;
    public GameObject noBaitButton;
    
    [SerializeField]
    CapturingFishUI capturingFishUI;

    [SerializeField]
    TMP_Text baitAmountTMP;
    public SelectedBaitUI basicBaitGameObject;
    public GameObject baitSelectionPanel;
    public List<UnityEngine.UI.Image> baitButtonBG;
    public List<UnityEngine.UI.Image> baitButtonFullColor;
    public List<TMP_Text> baitText;

    [SerializeField]
    [Header("Marine Stabiliser Panel")]
    StabiliserSpeciesInventory stabiliserSpeciesInventory;
    [SerializeField]
    StabiliserUI stabiliserUI;

    [SerializeField]
    [Header("Marine Restorator Panel")]
    RestoratorInventory marineRestoratorInventory;

    [Header("Observation Tower Panel")]
    public Transform observationGroupParent;

    [Header("Oil Drill Panel")]

    [SerializeField] Text drillInstructionText;
    [SerializeField] Text gatherRateText;
    [SerializeField] Image gatherRateColorImage;

    [Header("Oil Well Panel")]
    [SerializeField] Text oilWellMaxGatherRate;
    [SerializeField] Text oilWellCurrentGatherRate;

    [Header("Localisation")]
    public List<string> resourceRarityTypeKeys;
    public List<string> resourceCategoryTypeKeys;
    [SerializeField]
    List<string> buildingRequiredSkillLocalisationKeys;
    [SerializeField]
    List<string> crewStateStringLocalisationKeys;
    [SerializeField]
    List<string> animalRarityTypeKeys;
    public List<string> animalGenomeGroupKeys;
    [SerializeField]
    List<string> controllableUnitStateKeys;

    [SerializeField]
    List<BuildingEfficiencyItem> buildingEfficiencyItems;
    public Color[] skillColours;
    public Color[] skillBackgroundColours;
    [SerializeField] BuildingEfficiencyItem buildingEfficiencyItem;

    public GameObject sciencePointsUIObject;

    public BuildingModule currentHoveredBuildingAttachmentModule;

    public MiningRelayResourceListing miningRelayResourceListing;
    public HospitalPatientInventory hospitalPatientInventory;


    [Header("Hospital Panel")] 
    [SerializeField]
    Text assignedAvailableHospitalBeds;

    [SerializeField]
    [Header("Biomass Gen Related UI")]
    BiomassGeneratorUI biomassGeneratorUI;
    
    public bool forceThrow;

    const int sentenceIncrement = 5;

    /// <summary>
    /// Must run before the priority control is used, since the priority handler is attached only
    /// here; calling it twice attaches the handler twice, so each priority change would then be
    /// applied twice. isLoaded is not read.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        // Starts from a state with every panel hidden, whether the game is new or loaded.
        CloseAllPanels();
        powerGeneratorHasRetrievedAllocatedPowers = false;
        // The lambda reads CurrentBuildingModule at call time, so the priority always goes to
        // whichever building is selected when the control changes, not the one selected at
        // Initialise.
        crewPriority.OnPriorityChanged += (int priority) =>
        {
            // With nothing selected the change is dropped and the control is not updated.
            if (CurrentBuildingModule == null)
                return;

            // The assignment manager is notified before userPriority is written, so anything it
            // reads from the building during this call still sees the old priority.
            SceneReferenceController.SR.crewManager.crewAssignmentManager.BuildingPriorityChanged();
            currentBuildingModule.userPriority = priority;
            // Pushes the accepted value back into the priority UI so it shows the value just
            // stored on the building.
            crewPriority.SetPriority(priority);
        };
    }

    /// <summary>
    /// Calls the Lua "VitalStart" function if the Lua state defines it, then builds one
    /// CrewDefaultVital UI element per entry in the crew manager's vitalDefinitions, in the same
    /// index order. The list is not cleared first, so each call appends another full set of
    /// elements.
    /// </summary>
    public void InitCrewVitals()
    {
        var getVitalsCreation = LuaController.lua.state.getFunction("VitalStart");
        // A null lookup means the function is not defined, and the Lua step is skipped without
        // error.
        if (getVitalsCreation != null) getVitalsCreation.call();
        for (var i = 0; i < SceneReferenceController.SR.crewManager.vitalDefinitions.Count; i++)
        {
            // Each vital element is parented under crewVitalParentGameObject, so the layout there
            // decides its on-screen position.
            GameObject aa = Instantiate(defaultCrewVitalPrefab.gameObject, crewVitalParentGameObject.transform);
            // Element i here lines up with vitalDefinitions[i] only as long as
            // allCrewVitalUIElements was empty before the loop.
            allCrewVitalUIElements.Add(aa.GetComponent<CrewDefaultVital>());
        }
    }

    /// <summary>
    /// Spreads the cost of panel refreshes over frames: UpdateCurrentPanel runs once every
    /// frameBuffer frames instead of every frame.
    /// </summary>
    private void Update()
    {
        if (currentPanelUpdate != null)
        {
            frameCounter++;
            // With frameBuffer set to 10, the counter climbs from 0 to 10 over ten frames, the
            // tenth frame refreshes and the counter resets, giving one refresh per ten frames; a
            // value of 1 or less refreshes every frame.
            if (frameCounter >= frameBuffer)
            {
                UpdateCurrentPanel();
                // Reset after the refresh, so the interval is measured from the last refresh.
                frameCounter = 0;
            }
        }        
    }

    /// <summary>
    /// Shows only the entry of mainSelectionPanels that is currentPanel and hides the rest. If
    /// currentPanel is not in the list, every main panel is hidden, the building menu stays open
    /// and parentPanelForFunctionality keeps its state.
    /// </summary>
    public void SelectMainPanel(GameObject currentPanel)
    {
        // The outer selected-object panel is activated first so the chosen child panel is actually
        // visible.
        selectedObjectPanel.SetActive(true);
   
        for (int i = 0; i < mainSelectionPanels.Count; i++)
        {
            if (currentPanel == mainSelectionPanels[i])
            {
                mainSelectionPanels[i].SetActive(true);
                // The building menu is closed only on a match, so picking a main panel and the
                // building menu are never left open together.
                SceneReferenceController.SR.menuController.menuControllerBuilding.CloseBuildingMenu();

                // Only the first main panel uses the functionality area; any other match hides it.
                // For example, if currentPanel is mainSelectionPanels[2],
                // parentPanelForFunctionality is turned off.
                if (currentPanel != mainSelectionPanels[0])
                {
                    parentPanelForFunctionality.SetActive(false);
                }
                else
                {
                    parentPanelForFunctionality.SetActive(true);
                }
            } else
            {
                // Every non-matching entry is hidden, so if the same panel is listed twice both
                // copies are shown.
                mainSelectionPanels[i].SetActive(false);
            }
        }  
    }

    /// <summary>
    /// Like SelectMainPanel but for building function panels: the info panel and the extra UI
    /// elements are always turned on, then only the entry equal to currentPanel stays active.
    /// Passing a panel not in buildingPanels hides all of them while still showing the info panel.
    /// </summary>
    public void SelectPanel (GameObject currentPanel)
    {
        selectedObjectPanel.SetActive(true);
        buildingInfoPanel.SetActive(true);
        // Turned on before the loop, so the additional elements appear even when no building panel
        // matches.
        ToggleAdditionalUIElements(true);
  
        // Compares by reference, so the argument must be the same GameObject stored in the list,
        // not a copy of it.
        for (int i = 0; i < buildingPanels.Count; i++)
        {
            if (currentPanel == buildingPanels[i])
            {
                buildingPanels[i].SetActive(true);
            }
            else
            {
                buildingPanels[i].SetActive(false);
            }
        }
    }
}
