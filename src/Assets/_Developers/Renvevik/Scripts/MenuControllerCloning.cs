/*
 * Drives the cloning lab screen for whichever lab the cloning manager has selected. It lists
 * captured animals as genome candidates, sorts and filters them, and moves them in and out of that
 * lab's batch. It also mirrors the lab's progress, last clone, lifespan and start conditions in
 * the UI. Most state lives on the selected lab module and the cloning manager, reached through
 * SceneReferenceController; this class reads and writes that state and then calls a chain of
 * refresh methods. Opening or switching labs goes through ToggleClonePanel, adding or removing
 * genomes through AddRemoveGenomeSharedFunctions, and finishing or cancelling through
 * ResetCloningScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Sets the current cloning lab, displays the UI for the cloning lab, and nanager the genome fish inventory
/// </summary>

public class MenuControllerCloning : MonoBehaviour, IInitialise
{
    [Header("General References")] public MenuController menuController;
    public CloningManager cloningManager;
    public WildlifeAcquisitionManager wildlifeAcquisitionManager;
    /// <summary>
    /// Active genome filter; Any shows every captured animal, and any other value keeps only
    /// animals whose genome specialist type matches it.
    /// </summary>
    public CrewSpecialistType currentSpecialistType = CrewSpecialistType.Any;
    public int currentCrewGroup = 5;

    [Header("UI Panel References")] public GameObject cloningLabPanel;
    public GeneticSequenceCanvas geneticSequenceCanvas;

    [Header("Cloning Panel References")] public GameObject cloningPanel;

    [Header("Inventory References")] public FishInventory selectedFishForBatchInventory;
    public SkillListInventory skillListInventory;
    public PieChartInventory specialistPieChartInventory;
    public CloneBatchInventory cloneBatchInventory;
    /// <summary>
    /// Filled by ShowPieChart with one specialist chance per effect, in the same order as the
    /// effects passed in.
    /// </summary>
    [HideInInspector] public float[] valuesForChart = new float[0];

    public SortedAnimalListInventory sortedAnimalListInventory;
    public Text selectedFishGroupText;
    public Text genomeCount;

    [EnumListLookup(typeof(CrewSpecialistType))]
    public List<GameObject> selectedFishCategoryButtonObjects;

    [SerializeField] private GameObject cloningBatchCompleteUI;
    
    public bool geneticSequenceCreated;
    public bool creatingClones;

    /// <summary>
    /// Scratch list that PopulateFishInventory clears and refills on every call before it is
    /// sorted.
    /// </summary>
    private List<AnimalInstance> groupedCapturedFishList = new List<AnimalInstance>();

    [SerializeField] private Slider chanceOfSuccessSlider;

    [Header("Clone Batch In Progress")] 
    [SerializeField] private Text cloneBatchingInProgressText;
    [SerializeField] private Text cloneBatchingPercentageText;
    [SerializeField] private Text cancelReturnToCloningText;
    [SerializeField] private List<Color> batchingTextColours;
    /// <summary>
    /// Rebuilt by CycleCloningLabs on each call from the labs that are fully functional.
    /// </summary>
    private List<BuildingModule> buildingsToCycle = new List<BuildingModule>();
    /// <summary>
    /// Holds the list from the most recent GetCategoryCount call; only its count is used.
    /// </summary>
    private List<AnimalInstance> animalCountList = new List<AnimalInstance>();
    public bool batching;

    [SerializeField] private Slider cloningStatusImage;
    [SerializeField] private InventoryItem lastCloneItem;

    [SerializeField] List<Sprite> iconImages;

    /// <summary>
    /// Exactly one entry is shown at a time; CheckIsCloning picks index 0 when the lab is idle and
    /// index 1 while it is cloning.
    /// </summary>
    [SerializeField] List<GameObject> cloningButtons;

    public Sprite clonesIcon;

    public Image fillImage;

    [SerializeField] object[] localizationObjectArray = new object[1];

    [SerializeField] private Text chanceOfSuccessText;
    [SerializeField] private Text slotsUsedText;
    [SerializeField] private Text lifespanMutationText;
    [SerializeField] private Text aggressionImpactText;
    public Sprite[] specialistImages;
    public Color[] fullGenomeColours;
    public Color[] mutedGenomeColours;

    [SerializeField] private Image LifespanPieImage;
    [SerializeField] private Image AggressionPieImage;

    public Color[] positiveColours;
    public Color[] neutralColours;
    public Color[] negativeColours;
    [Header("Clone Panel Covers")] 
    public GameObject leftPanelCover;
    public GameObject middlePanelCover;

    [Header("Event Handlers for Genome Types")]
    public int[] specialistCounts;

    public int inUseGenomeCount;
    public int availableGenomeCount;
    public int allGenomeCount;
    /// <summary>
    /// Raised with this object as sender by GetNumberOfGenomesPerCategory, after InUseGenomeCount.
    /// </summary>
    public EventHandler<int> AvailableGenomeCount;
    public EventHandler<int> InUseGenomeCount;

    public GameObject cannotStartCloningObject;
    public Text cannotStartCloningText;

    [Header("Dropdown and Filter")] [SerializeField]
    private Dropdown genomeDropdown;

    /// <summary>
    /// Parallel to the genome dropdown options: entry i is the localization key for option i, so it
    /// needs at least as many entries as there are options.
    /// </summary>
    public List<string> genomeLocalisationStrings;
    [SerializeField] private Text lifespanText;
    
    [Header("Cloning Building Panel UI")] 
    [SerializeField] private GameObject batchStatusGameObject;
    [SerializeField] private Slider batchStatusSlider;
    [SerializeField] private TextMeshProUGUI uses;
    [SerializeField] private TextMeshProUGUI percentage;
    
    public TMP_Text cloningLabName;
    public TMP_Text batchingActiveText;

    /// <summary>
    /// Raised at the end of every AddGenomeToList call that is not stopped by the slot limit.
    /// </summary>
    public Action GenomeAddedToSequence;
    public Action SequenceStarted;
    //-------------------------------------------------------------

    public void Initialise(bool isLoaded)
    {
        //Gets the references
        cloningManager = SceneReferenceController.SR.cloningManager;
        // The subscription below keeps the genome counts current whenever the set of available
        // animals changes; OnDestroy removes it.
        wildlifeAcquisitionManager = SceneReferenceController.SR.wildlifeAcquisitionManager;

        wildlifeAcquisitionManager.OnAvailableAnimalsChanged +=
            WildlifeAcquisitionManagerOnOnAvailableAnimalsChanged;
    }

    /// <summary>
    /// Data is pulled from the wildlife acquistion manager
    /// </summary>
    public void Start()
    {
        // Relies on wildlifeAcquisitionManager already being set, either in the Inspector or by
        // Initialise.
        GetNumberOfGenomesPerCategory();
    }

    public void OnDestroy()
    {
        //Remove updates methods
        if (wildlifeAcquisitionManager != null)
        {
            // Guarded because the manager reference may never have been assigned if Initialise did
            // not run.
            wildlifeAcquisitionManager.OnAvailableAnimalsChanged -=
                WildlifeAcquisitionManagerOnOnAvailableAnimalsChanged;
        }
    }

    private void WildlifeAcquisitionManagerOnOnAvailableAnimalsChanged()
    {
        GetNumberOfGenomesPerCategory();
    }

    /// <summary>
    /// Pop up Cloning Panel with all UI and functionality set up
    /// Populate fish inventory and create animal data
    /// </summary>
    public void ToggleClonePanel()
    {
        {
            // Activates the panel and refreshes every part of it for the lab in
            // cloningManager.selectedCloningLabModule, so that lab must be set before this is
            // called.
            cloningPanel.SetActive(true);
            // Builds a header from the localized building name and its building number, then
            // uppercases it; a lab named "Lab" with number 2 would read "LAB 2".
            cloningLabName.text =
                $"{LocalizationManager.Localize(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.objectName)} {SceneReferenceController.SR.buildingManager.GetBuildingNumber(SceneReferenceController.SR.cloningManager.selectedCloningLabModule)}".ToUpper();
            // Re-applies the lab's stored repeat flag so the repeat toggle matches the newly shown
            // lab.
            SetCloneBatching(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
                .repeatCloning);
            PopulateFishInventory();
            if (VersionController.VC.isConsoleVersion)
            {
                // On console builds, controller focus is placed on the first specimen button so
                // navigation starts inside the panel.
                SceneReferenceController.SR.persistantController.persistentEventSystem
                    .SetSelectedUIElement(
                        SceneReferenceController.SR.menuController.menuControllerConsole
                            .geneticsSelectSpecimenStartingButton);
            }

            //Update Shared Functions
            AddRemoveGenomeSharedFunctions();
            // Stops emergent events from popping up over the cloning screen while it is open.
            SceneReferenceController.SR.eventManager.emergentEventIsAllowedToPopUp = false;
            EvaluateCloningPanelState();
            CheckIsCloning();
            UpdateCloneBatch(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule);
            ShowBatchingStatus();
            geneticSequenceCanvas.UpdateCloningUI();
        }
    }

    public void UpdateOpenGroup(CrewSpecialistType group)
    {
        // Rebuilds only when the changed group is the one on screen, or when every group is shown,
        // so changes to hidden groups cost nothing.
        if (group == currentSpecialistType || currentSpecialistType == CrewSpecialistType.Any)
        {
            PopulateFishInventory();
        }
    }

    public void ApplyDropdownFilter()
    {
        PopulateFishInventory();
    }

    public void SetFilterGroup(CrewSpecialistType group)
    {
        // Early return avoids rebuilding the list when the same filter button is pressed twice.
        if (group == currentSpecialistType) return;
        currentSpecialistType = group;
        PopulateFishInventory();
    }

    public void PopulateFishInventory()
    {
        // Re-localizes the dropdown labels on every call so they follow the current language.
        for (int i = 0; i < genomeDropdown.options.Count; i++)
        {
            genomeDropdown.options[i].text = LocalizationManager.Localize(genomeLocalisationStrings[i]);
        }

        // The list is rebuilt only while the lab panel is visible; the start-button check and
        // canvas refresh below run either way.
        if (cloningLabPanel.activeSelf)
        {
            // Sets the group header and genome count for the active filter, as if the pointer were
            // over that filter button.
            OnHoverEnter(currentSpecialistType);
            //First add all fish of the group to a temporary list
            if (currentSpecialistType != CrewSpecialistType.Any)
            {
                groupedCapturedFishList.Clear();

                foreach (AnimalInstance animal in wildlifeAcquisitionManager.capturedAnimalList)
                {
                    if (animal.animalDefinition.genomeData.genomeSpecialistType == currentSpecialistType)
                    {
                        groupedCapturedFishList.Add(animal);
                    }
                }
            }
            else
            {
                groupedCapturedFishList.Clear();

                foreach (var VARIABLE in wildlifeAcquisitionManager.capturedAnimalList)
                {
                    groupedCapturedFishList.Add(VARIABLE);
                }
            }

            genomeCount.text = GetCategoryCount(currentSpecialistType).ToString();

            //Then populate the fish inventory
            sortedAnimalListInventory.inventoryBase.ClearInventory();
            sortedAnimalListInventory.inventoryBase.ResetAllHighlights();
            // The displayed order comes from FilterFishList, which sorts by the dropdown choice.
            sortedAnimalListInventory.inventoryBase.CreateInventory(FilterFishList(groupedCapturedFishList));

            //Update UI Panel
            SetFishInventoryGroup(currentSpecialistType);
        }

        CheckCanStartCloningButton();
        geneticSequenceCanvas.UpdateCloningUI();
    }

    /// <summary>
    /// Returns the given animals ordered by the dropdown's sort mode. Every mode first puts animals
    /// that are free or already assigned to this lab ahead of those assigned elsewhere. Sorting on
    /// a bool in descending order puts true before false. LINQ ordering is stable, so ties keep
    /// their captured order.
    /// </summary>
    public List<AnimalInstance> FilterFishList(List<AnimalInstance> list)
    {
        List<AnimalInstance> newList = new List<AnimalInstance>(0);
        // Null when the selected lab has no cloning module, so only unassigned animals rank first
        // in that case.
        BuildingModule currentCloningLab =
            cloningManager.selectedCloningLabModule.cloningLabModule != null
                ? cloningManager.selectedCloningLabModule.cloningLabModule.buildingModule
                : null;

        switch (genomeDropdown.value)
        {
            // Mode 0 sorts by genome type with Genius first, then by potency from high to low.
            case 0:
                newList = list
                    .OrderByDescending(x => !x.isAssigned || x.assignedTo == currentCloningLab)
                    .ThenByDescending(x => GetGenomeTypeOrder(x.animalDefinition.genomeData.genomeSpecialistType))
                    .ThenByDescending(x => x.animalDefinition.genomeData.GenomePotency)
                    .ToList();
                break;
            case 1:
                newList = list
                    .OrderByDescending(x => !x.isAssigned || x.assignedTo == currentCloningLab)
                    .ThenByDescending(x => x.animalDefinition.genomeData.GenomePotency)
                    .ToList();
                break;
            case 2:
                newList = list
                    .OrderByDescending(x => !x.isAssigned || x.assignedTo == currentCloningLab)
                    .ThenByDescending(x => x.animalDefinition.genomeData.Lifespan)
                    .ToList();
                break;
            case 3:
                newList = list
                    .OrderByDescending(x => !x.isAssigned || x.assignedTo == currentCloningLab)
                    .ThenByDescending(x => x.animalDefinition.genomeData.MutationChance)
                    .ToList();
                break;
            case 4:
                newList = list
                    .OrderByDescending(x => !x.isAssigned || x.assignedTo == currentCloningLab)
                    .ThenByDescending(x => x.animalDefinition.animalRarity)
                    .ThenByDescending(x => GetGenomeTypeOrder(x.animalDefinition.genomeData.genomeSpecialistType))
                    .ToList();
                break;
            case 5:
                newList = list
                    .OrderByDescending(x => !x.isAssigned || x.assignedTo == currentCloningLab)
                    .ThenByDescending(x => GetBiomeOrder(x.animalDefinition.preferredBiome))
                    .ThenByDescending(x => GetGenomeTypeOrder(x.animalDefinition.genomeData.genomeSpecialistType))
                    .ToList();
                break;
            // Unknown dropdown values return the input list itself, unsorted and not copied.
            default:
                newList = list;
                break;
        }

        return newList;
    }

    /// <summary>
    /// Ranks specialist types for descending sorts: Genius (6) comes first and Basic (1) last among
    /// known types; Any and any other value get 0 and come after all of them.
    /// </summary>
    private int GetGenomeTypeOrder(CrewSpecialistType type)
    {
        switch (type)
        {
            case CrewSpecialistType.Basic:
                return 1;
            case CrewSpecialistType.Generalist:
                return 2;
            case CrewSpecialistType.Scientist:
                return 3;
            case CrewSpecialistType.Engineer:
                return 4;
            case CrewSpecialistType.Explorer:
                return 5;
            case CrewSpecialistType.Genius:
                return 6;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Ranks biomes for the biome sort: Volcanic (6) comes first, SeaGrassDunes (1) last, and
    /// unlisted biomes (0) after those.
    /// </summary>
    private int GetBiomeOrder(BiomeTypes type)
    {
        switch (type)
        {
            case BiomeTypes.SeaGrassDunes:
                return 1;
            case BiomeTypes.CoralReef:
                return 2;
            case BiomeTypes.KelpForest:
                return 3;
            case BiomeTypes.DarkGlows:
                return 4;
            case BiomeTypes.Anomalous:
                return 5;
            case BiomeTypes.Volcanic:
                return 6;
            default:
                return 0;
        }
    }

    public void SetFishInventoryGroup(CrewSpecialistType group)
    {
        // Also writes the filter field, so calling this changes which group later rebuilds use.
        currentSpecialistType = group;

        for (int i = 0; i < selectedFishCategoryButtonObjects.Count; i++)
        {
            selectedFishCategoryButtonObjects[i].SetActive(false);
        }

        // Only the button for the active group stays visible; for example Any maps to the list
        // entry at index (int)CrewSpecialistType.Any.
        selectedFishCategoryButtonObjects[(int)currentSpecialistType].SetActive(true);
    }

    /// <summary>
    /// Used for tutorial to reset the cloning machines screen to basic base form.
    /// </summary>
    public void ResetCloningScreen()
    {
        // Brings the progress displays back to zero, then rebuilds every list and state from the
        // lab's current data; CompleteBatching and CancelCloning both end here.
        CheckCanStartCloningButton();
        
        batchStatusGameObject.SetActive(false);
        batchStatusSlider.value = 0;
        percentage.text = "0%";
        uses.text = "0/0";
        
        fillImage.fillAmount = 0;
        cloningStatusImage.value = 0;
        cloneBatchingPercentageText.text = "0%";

        PopulateBatchInventory(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule);
        PopulateFishInventory();
        UpdateSlotsUsed();
        ShowLifespan();
        EvaluateCloningPanelState();
        CheckIsCloning();
        geneticSequenceCanvas.UpdateCloningUI();
    }

    public void CloseAllPanels()
    {
        if (cloningManager.selectedCloningLabModule != null)
        {
            // Leaving the screen clears an idle lab's batch, going by the method name;
            // CycleCloningLabs does the same before switching labs.
            cloningManager.selectedCloningLabModule.cloningLabModule.EmptyBatchIfNotCloning();
        }

        menuController.menuControllerToolTip.DeactivateToolTip();
        cloningLabPanel.SetActive(false);
    }
    
    public void AddGenomeToList(AnimalInstance animal)
    {
        // While the lab is cloning, the genome is not added, but the panel state is still
        // re-evaluated and GenomeAddedToSequence still fires.
        if (!cloningManager.selectedCloningLabModule.cloningLabModule.creatingClone)
        {
            // Rejects a new genome once the batch is full; with 4 unlocked slots and 4 animals
            // already in the batch, a fifth is refused with an alert.
            if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.animalsInBatch.Count >=
                SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.CurrentUnlockedSlots)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(
                    LocalizationManager.Localize("_GenomesExceedLimit"), OutcomePanels.Invalid);

                EvaluateCloningPanelState();
                // Returning here skips the GenomeAddedToSequence event for refused genomes.
                return;
            }

            SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
                .AssignAnimalToCurrentGenomeSequence(animal);

            // Refreshes the batch, slot count, lifespan, list and start button after the
            // assignment has changed.
            AddRemoveGenomeSharedFunctions();
            SceneReferenceController.SR.gameAudioController.addGenomeToSequenceAudio.Play();
        }

        EvaluateCloningPanelState();

        Debug.Log("GenomeAddedToSequence");
        GenomeAddedToSequence?.Invoke();
    }

    /// <summary>
    /// Calculate the different numbers to display in the display panel
    /// </summary>
    public void GetNumberOfGenomesPerCategory()
    {
        // For example, 10 captured animals with 3 assigned gives 10 in total, 3 in use and 7
        // available.
        allGenomeCount = wildlifeAcquisitionManager.capturedAnimalList.Count;
        inUseGenomeCount = wildlifeAcquisitionManager.capturedAnimalList.Count(x => x.isAssigned);
        availableGenomeCount = allGenomeCount - inUseGenomeCount;

        InUseGenomeCount?.Invoke(this, inUseGenomeCount);
        AvailableGenomeCount?.Invoke(this, availableGenomeCount);
    }

    public void RemoveAnimal(AnimalInstance animalToReturn)
    {
        // Removal is blocked while the cloning manager reports a batch in progress; only the panel
        // covers are re-evaluated then.
        if (!cloningManager.creatingBatch)
        {
            SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
                .RemoveAnimalFromCurrentGenomeSequence(animalToReturn);

            AddRemoveGenomeSharedFunctions();
            EvaluateCloningPanelState();
        }
        else
        {
            EvaluateCloningPanelState();
        }
    }

    /// <summary>
    /// Shared refresh after any batch change. The batch inventory and slot text come first, then
    /// lifespan, then the genome list, so assignment changes show up in the list before the
    /// start-button check runs.
    /// </summary>
    public void AddRemoveGenomeSharedFunctions()
    {
        PopulateBatchInventory(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule);
        UpdateSlotsUsed();

        ShowLifespan();
        UpdateOpenGroup(currentSpecialistType);
        CheckCanStartCloningButton();
        geneticSequenceCanvas.UpdateCloningUI();
    }

    public void SetActiveCloningButton(int num)
    {
        for (int i = 0; i < cloningButtons.Count; i++)
        {
            cloningButtons[i].SetActive(false);
        }

        // Hides all buttons first so only the one at index num stays visible; num must be a valid
        // index into cloningButtons.
        cloningButtons[num].SetActive(true);
    }

    /// <summary>
    /// Start a batch of cloning
    /// </summary>
    public void OnClickStartCloning()
    {
        // Hands the selected lab to the cloning manager, then covers the panels according to the
        // lab's new cloning state.
        cloningManager.StartCloning(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule,
            true);
        EvaluateCloningPanelState();
        
        SequenceStarted?.Invoke();
    }

    public void CheckRestartCloning()
    {
        // Restarting is only requested while the manager has a batch running.
        if (cloningManager.creatingBatch)
        {
            cloningManager.RestartCloning();
        }
    }

    public void SetCloningStartedUI()
    {
        // Returns early when no lab is selected, because every step below reads the selected lab.
        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule == null)
        {
            return;
        }

        cancelReturnToCloningText.text = LocalizationManager.Localize("_CancelCloningText");

        UpdateCloneBatch(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule);
        CheckIsCloning();
    }

    public void ShowBatchingStatus()
    {

        if (cloningManager.selectedCloningLabModule.cloningLabModule.creatingClone)
        {
            //Show text
            localizationObjectArray[0] = cloningManager.selectedCloningLabModule.cloningLabModule.currentCloneTime;

            // Estimated remaining time in steps of 5 time units, plus one; for example 120 total
            // and 30 elapsed gives 90 / 5 + 1 = 19. The cast truncates the result.
            int completionTime = (int)((cloningManager.selectedCloningLabModule.cloningLabModule.tempTimeToClone
                                        - cloningManager.selectedCloningLabModule.cloningLabModule.currentCloneTime) /
                                       5f) + 1;

            if (completionTime > 1)
            {
                cloneBatchingInProgressText.text = LocalizationManager.Localize("_CloneBatchingInProgressText");
            }
            else if (completionTime <= 1)
            {
                cloneBatchingInProgressText.text = LocalizationManager.Localize("_CloneBatchingInProgressText");
            }

            batchStatusGameObject.SetActive(true);
            localizationObjectArray[0] = null;

            // Progress as a whole percent, truncated; 30 of 120 gives 25.
            int percentageComplete = (int)(cloningManager.selectedCloningLabModule.cloningLabModule.currentCloneTime /
                                           cloningManager.selectedCloningLabModule.cloningLabModule.tempTimeToClone *
                                           100);
            
            // The fill image and cloning status slider take a 0 to 1 value, while the batch status
            // slider takes 0 to 100; 25 percent becomes 0.25 and 25.
            fillImage.fillAmount = percentageComplete / 100f;
            batchStatusSlider.value = percentageComplete;
            cloningStatusImage.value = percentageComplete / 100f;
            cloneBatchingPercentageText.text = percentageComplete.ToString() + "%";
            
            //Update the cloning panel
            UpdateCloningBuildingUI(cloningManager.selectedCloningLabModule.cloningLabModule.currentCloneTime, cloningManager.selectedCloningLabModule.cloningLabModule.tempTimeToClone);
        }
        else
        {
            // An idle lab shows zero progress everywhere and hides the batch status panel.
            fillImage.fillAmount = 0;
            batchStatusSlider.value = 0;
            cloningStatusImage.value = 0;
            cloneBatchingPercentageText.text = 0.ToString() + "%";

            batchStatusGameObject.SetActive(false);
        }

        // Runs in both cases so the last clone slot always shows the selected lab's previous
        // clone.
        cloneBatchInventory.PopulateInventoryUIElements(lastCloneItem,
            cloningManager.selectedCloningLabModule.cloningLabModule.previousClone, 0);
    }

    private void UpdateCloningBuildingUI(int cloneTime, float tempTime)
    {
        // tempTime is a float, so the division is not integer division; 30 over 120 gives 25.
        int percentageComplete = (int)(cloneTime / tempTime * 100);
        batchStatusSlider.value = percentageComplete;
        percentage.text = batchStatusSlider.value.ToString() + "%";
    }

    /// <summary>
    /// Display PopUp to notify player that the cloning is done
    /// </summary>
    public void CompleteBatching(CloningLabModule cloningLabModule)
    {
        // Only reacts when the finished lab is the one on screen; batches completing in other labs
        // change nothing here.
        if (cloningLabModule.buildingModule == SceneReferenceController.SR.cloningManager.selectedCloningLabModule)
        {
            ResetCloningScreen();
            // Shows the completion notice for 4.7 seconds and then hides it.
            StartCoroutine(EnableDisableCloningBatchCompleteUI(4.7f));
        }
    }

    public void CancelCloning()
    {
        // Cancels and resets the lab's cloning through the manager before the screen is reset, so
        // the UI rebuild reads the cleared state.
        SceneReferenceController.SR.cloningManager.CancelBatch(SceneReferenceController.SR.cloningManager
            .selectedCloningLabModule.cloningLabModule);
        SceneReferenceController.SR.cloningManager.ResetCloning(SceneReferenceController.SR.cloningManager
            .selectedCloningLabModule.cloningLabModule);
        ResetCloningScreen();
        UpdateCloneBatch(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule);
        EvaluateCloningPanelState();
    }

    /// <summary>
    /// Populate and update the batch of fish
    /// </summary>
    public void PopulateBatchInventory(CloningLabModule cloningLabModule)
    {
        // Builds one entry per slot: the batched animals first, then null placeholders up to
        // maxNumOfSlots, so 2 animals and 5 slots give 2 animals and 3 empty slots. When the batch
        // already holds maxNumOfSlots or more, no placeholders are added.
        List<object> batchedAnimalsWithPlaceholders = new List<object>();

        for (int i = 0; i < cloningLabModule.animalsInBatch.Count; i++)
        {
            batchedAnimalsWithPlaceholders.Add(cloningLabModule.animalsInBatch[i]);
        }

        for (int j = cloningLabModule.animalsInBatch.Count; j < cloningLabModule.maxNumOfSlots; j++)
        {
            batchedAnimalsWithPlaceholders.Add(null);
        }

        selectedFishForBatchInventory.inventoryBase.ClearInventory();
        selectedFishForBatchInventory.inventoryBase.ResetAllHighlights();
        selectedFishForBatchInventory.CreateInventory(batchedAnimalsWithPlaceholders);
    }

    public void ShowPieChart(List<SpecialistEffect> specialistEffects)
    {
        // A new array is built on each call, so an empty effects list leaves an empty array.
        valuesForChart = new float[specialistEffects.Count];

        for (int i = 0; i < specialistEffects.Count; i++)
        {
            valuesForChart[i] = specialistEffects[i].specialistChance;
        }

        specialistPieChartInventory.inventoryBase.ClearInventory();
        specialistPieChartInventory.CreateInventory(specialistEffects);
    }

    private void UpdateSlotsUsed()
    {
        // Shows the batch count against unlocked slots, for example "3 / 5".
        slotsUsedText.text = SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
            .animalsInBatch.Count.ToString() + " / " +
                             SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
                                 .CurrentUnlockedSlots.ToString();
    }

    public void UpdateCloneBatch(CloningLabModule cloningLabModule)
    {
        // The last-clone list is rebuilt only for the lab on screen, and only holds an entry when
        // that lab has a previous clone.
        if (cloningLabModule.buildingModule == SceneReferenceController.SR.cloningManager.selectedCloningLabModule)
        {
            cloneBatchInventory.inventoryBase.ClearInventory();
            
            if (cloningLabModule.previousClone != null)
            {
                cloneBatchInventory
                    .CreateInventory(new List<CloneInfo> { cloningLabModule.previousClone });
            }
        }
        // Runs whatever lab is passed, always using the selected lab's previous clone.
        cloneBatchInventory.PopulateInventoryUIElements(lastCloneItem,
            cloningManager.selectedCloningLabModule.cloningLabModule.previousClone, 0);
    }

    private void ShowLifespan()
    {
        float lifespan = SceneReferenceController.SR.cloningManager.CalculateCrewLifeSpan(SceneReferenceController.SR
            .cloningManager.selectedCloningLabModule.cloningLabModule);

        // Any value above -1 is shown as a number of days; -1 or lower shows the ageless text.
        if (lifespan > -1)
        {
            lifespanText.text = LocalizationManager.Localize("_LifespanDays", lifespan);
        }
        else
        {
            lifespanText.text = LocalizationManager.Localize("_AgelessCrew");
        }
    }

    private IEnumerator EnableDisableCloningBatchCompleteUI(float timeShown)
    {
        cloningBatchCompleteUI.SetActive(true);

        yield return new WaitForSeconds(timeShown);

        cloningBatchCompleteUI.SetActive(false);
    }

    public void OnHoverEnter(CrewSpecialistType group)
    {
        if (group != CrewSpecialistType.Any)
        {
            // Builds the group key as an underscore plus the enum name, so Scientist looks up
            // "_Scientist".
            selectedFishGroupText.text = LocalizationManager.Localize("_XGenomesText",
                LocalizationManager.Localize($"{"_"}{group}"));
        }
        else
        {
            selectedFishGroupText.text = LocalizationManager.Localize("_XGenomesText",
                LocalizationManager.Localize("_All"));
        }

        genomeCount.text = GetCategoryCount(group).ToString();
    }

    /// <summary>
    /// Restores the header and count to the active filter after a hover preview from OnHoverEnter.
    /// </summary>
    public void OnHoverExit()
    {
        if (currentSpecialistType != CrewSpecialistType.Any)
        {
            selectedFishGroupText.text = LocalizationManager.Localize("_XGenomesText",
                LocalizationManager.Localize($"{"_"}{currentSpecialistType}"));
        }
        else
        {
            selectedFishGroupText.text = LocalizationManager.Localize("_XGenomesText",
                LocalizationManager.Localize("_All"));
        }

        genomeCount.text = GetCategoryCount(currentSpecialistType).ToString();
    }

    public void CheckCanStartCloningButton()
    {
        // Does nothing when no lab is selected, leaving the blocker in its last state.
        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule != null)
        {
            // The blocker stays visible unless the batch has animals, a success chance above zero
            // and no more genomes than unlocked slots. Its message shows the first failing reason
            // in that order.
            if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.animalsInBatch
                    .Count() > 0) //There Are Items In The Batch
            {
                cannotStartCloningObject.SetActive(true);

                if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
                        .chanceOfSuccess <= 0)
                {
                    cannotStartCloningText.text = LocalizationManager.Localize("_ClonePotencyRequired");
                }
                else if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
                    .genomesInBatch.Count > SceneReferenceController.SR.cloningManager.selectedCloningLabModule
                        .cloningLabModule.CurrentUnlockedSlots)
                {
                    cannotStartCloningText.text = LocalizationManager.Localize("_GenomeSlotLimit");
                }
                else
                {
                    cannotStartCloningObject.SetActive(false);
                }
            }
            else //No Items In The Batch
            {
                cannotStartCloningObject.SetActive(true);
                cannotStartCloningText.text = LocalizationManager.Localize("_CloneGenomesRequired");
            }
        }
    }

    public void EvaluateCloningPanelState()
    {
        // While cloning, the left panel is always covered; the middle panel is covered only once
        // the cloning tutorial is finished.
        if (cloningManager.selectedCloningLabModule.cloningLabModule.creatingClone)
        {
            leftPanelCover.SetActive(true);
            middlePanelCover.SetActive(cloningManager.CloningTutorialFinished);
        }
        else
        {
            // When the lab is not cloning, both covers are hidden whether or not the batch holds
            // genomes.
            if (cloningManager.selectedCloningLabModule.cloningLabModule.genomesInBatch.Count > 0)
            {
                leftPanelCover.SetActive(false);
                middlePanelCover.SetActive(false);
            }
            else if (cloningManager.selectedCloningLabModule.cloningLabModule.genomesInBatch.Count <= 0)
            {
                leftPanelCover.SetActive(false);
                middlePanelCover.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the number of captured animals in the given group
    /// </summary>
    public int GetCategoryCount(CrewSpecialistType group)
    {
        // Counts captured animals whose genome type matches the group, or all captured animals for
        // Any.
        animalCountList.Clear();

        if (group != CrewSpecialistType.Any)
        {
            animalCountList = wildlifeAcquisitionManager.capturedAnimalList.Where(x =>
                    x.animalDefinition.genomeData.genomeSpecialistType == group)
                .ToList();
        }
        else
        {
            animalCountList = wildlifeAcquisitionManager.capturedAnimalList.ToList();
        }

        return animalCountList.Count;
    }

    public void CheckIsCloning()
    {
        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.creatingClone)
        {
            SetActiveCloningButton(1);
        }
        else
        {
            SetActiveCloningButton(0);
        }
    }

    //---Cycle Between Cloning Labs---
    public void CycleCloningLabs(bool forward)
    {
        // Only fully functional labs take part in cycling.
        buildingsToCycle = SceneReferenceController.SR.cloningManager.cloningLabModules
            .Where(x => x.FullyFunctional).ToList();

        // IndexOf gives -1 if the selected lab is not in the list; forward then lands on 0, and
        // backward wraps to the last lab.
        int indexTocycleTo = buildingsToCycle.IndexOf(
            SceneReferenceController.SR.cloningManager.selectedCloningLabModule);

        if (forward)
        {
            indexTocycleTo++;

            // Wraps past the end; with 3 labs and index 2 selected, forward gives 3, which resets
            // to 0.
            if (indexTocycleTo > buildingsToCycle.Count - 1 || indexTocycleTo < 1)
            {
                indexTocycleTo = 0;
            }
        }
        else
        {
            indexTocycleTo--;

            // Wraps before the start; with 3 labs and index 0 selected, backward gives -1, which
            // becomes 2.
            if (indexTocycleTo < 0 || indexTocycleTo > buildingsToCycle.Count - 1)
            {
                indexTocycleTo = buildingsToCycle.Count - 1;
            }
        }

        if (cloningManager.selectedCloningLabModule != null)
        {
            // The lab being left has its batch emptied, going by the method name, before the
            // selection changes.
            cloningManager.selectedCloningLabModule.cloningLabModule.EmptyBatchIfNotCloning();
        }

        SceneReferenceController.SR.cloningManager.selectedCloningLabModule = buildingsToCycle[indexTocycleTo];
        // Redraws the whole panel for the newly selected lab.
        ToggleClonePanel();
    }

    //---Cloning Batch---
    public void ToggleCloneBatching()
    {
        // Flips the selected lab's repeat flag through SetCloneBatching so the canvas is updated
        // as well.
        SetCloneBatching(!SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule
            .repeatCloning);
    }

    public void SetCloneBatching(bool batchingEnabled)
    {
        // The flag is stored on the lab module, so each lab keeps its own repeat setting;
        // ToggleClonePanel reapplies it when that lab is shown again.
        SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.repeatCloning =
            batchingEnabled;
        geneticSequenceCanvas.SetRepeat(SceneReferenceController.SR.cloningManager.selectedCloningLabModule
            .cloningLabModule.repeatCloning);
        geneticSequenceCanvas.UpdateCloningUI();
    }
}
