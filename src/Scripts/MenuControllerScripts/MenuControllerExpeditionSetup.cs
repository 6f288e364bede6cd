/*
 * Drives the expedition setup panel. OpenPanel binds an expedition to a submarine, either the one
 * already assigned to it or a free exploration sub from the unit manager, then wires the send
 * button, starts a two-second refresh and fills the display. UpdateExpeditionSetupUIValues
 * recomputes FoodCost and CoalCost, redraws the panel and re-evaluates CheckExpeditionStartable,
 * and the crew edit methods call it after every change so the costs stay current. OpenAllCrewPanel
 * remembers which role to fill and lists eligible crew, while AssignCrewToSubmarine and
 * RemoveCrewFromSubmarine edit the submarine's roles. BeginExpedition, reached directly or through
 * the confirmation dialogue, rechecks startability, spends the costs, suspends the crew and hands
 * the sub to the exploration manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuControllerExpeditionSetup : MonoBehaviour
{
    /// <summary>
    /// Display slots that run parallel to the selected submarine's role list: slot i shows role i.
    /// There must be at least as many slots as roles, because UpdateBuildingCrewInternalScrollView
    /// indexes them by role position.
    /// </summary>
    [SerializeField] private List<InternalCrewAssignment> internalCrewSlots = new List<InternalCrewAssignment>(0);

    // Expedition Info Window
    [Header("Expedition Info Window")]
    [SerializeField] private Canvas biomeInfoCanvas;
    [SerializeField] private Canvas expeditionSetupCanvas;
    [SerializeField] private AquaticLifeResourceInventory biomeAquaticLifeInventory;
    [SerializeField] private BiomeResourceInventory biomeResourceInventory;
    [SerializeField] private GameObject NoSubPanel;

    // Expedition Description Window UI Elements
    [Header("Expedition Description Window UI Elements")]
    [SerializeField] private Text expenditionNameText;
    [SerializeField] private Text expeditionDescriptionText;
    [SerializeField] private Text expeditionDifficultyText;
    [SerializeField] private Text expeditionClassText;
    [SerializeField] private Image expeditionImage;

    // Required Resources for Expedition
    [Header("Expedition Required Resources UI Elements")]
    [SerializeField] private Text requiredFuelNameText;
    /// <summary>
    /// Show the FoodCost and CoalCost last computed by UpdateExpeditionSetupUIValues.
    /// </summary>
    [SerializeField] private Text assignedFoodAmmountText;
    [SerializeField] private Text assignedFuelAmmountText;

    // Expedition Chance
    [Header("Expedition Chance UI Elements")]
    [SerializeField] private Text chanceOfSuccessText;
    [SerializeField] private Text timeToCompleteText;
    [SerializeField] private Image successRateSliderImage;
    [SerializeField] private Image completionTimeSliderImage;

    // Button and Clicking
    [Header("Expedition Send Sub Button")]
    [SerializeField] private Text startExpeditionButtonButtonText;
    [SerializeField] private Image startExpeditionButtonButtonBackgroundImage;
    [SerializeField] private Button startExpeditionButton;
    /// <summary>
    /// Hover and select events of the send button. OpenPanel rebinds them each time it runs.
    /// </summary>
    [SerializeField] private SharedButtonBehaviour startExpeditionButtonBehaviour;

    // Expedition Assignment Panel
    [Header("Expedition Crew Assignment")]
    [SerializeField] private GameObject expeditionCrewAssignment;
    [SerializeField] private ExternalCrewListingInventory externalCrewListingInventory;
    [SerializeField] private Dropdown crewFilter;
    [SerializeField] private Text crewCountText;

    //Expedition Images
    [Header("Expedition Type Images")]
    [SerializeField] private Sprite habitatImage;
    [SerializeField] private Sprite volcanicBiomeImage;
    [SerializeField] private Sprite seaGrassDunesBiomeImage;
    [SerializeField] private Sprite kelpForestBiomeImage;
    [SerializeField] private Sprite darkGlowsBiomeImage;
    [SerializeField] private Sprite coralReefBiomeImage;
    [SerializeField] private Sprite bassaltColumnsBiomeImage;
    [SerializeField] private Sprite anomalousBiomeImage;

    [Header("Colors")] 
    [SerializeField] private Color lockedRed;
    [SerializeField] private Color unlockedGray;

    //Expedition Chance of Success Weights
    [Header("Expedition Chance Of Success Weights")]
    [SerializeField] [Range(0, 1)] private float crewSuccessWeight = 0.2f;
    [SerializeField] [Range(0,1)] private float foodSuccessWeight = 0.1f;
    [SerializeField] [Range(0,1)] private float fuelSuccessWeight = 0.1f;
    [SerializeField] [Range(0,1)] private float distanceSuccessWeight = 0.6f;

    /// <summary>
    /// Recomputed by UpdateExpeditionSetupUIValues. CheckExpeditionStartable and BeginExpedition
    /// read whatever value that call left, so the costs are only current after a refresh.
    /// </summary>
    public int FoodCost { get; private set; }
    public int CoalCost { get; private set; }

    //Max resource values
    [Header("Max Resources")]
    [SerializeField] private int maxDistance = 2048;
    [SerializeField] private int maxCrew = 2;
    [SerializeField] private int maxFood = 10;
    [SerializeField] private int maxFuel = 10;

    [HeaderAttribute("UV Research Requirement")]
    [SerializeField] private GameObject uvResearchPanel;
    [SerializeField] private UIImageToggle uvResearchComplete;

    [HeaderAttribute("Anomaly Research Requirement")]
    [SerializeField] private GameObject anomalyResearchPanel;
    [SerializeField] private UIImageToggle anomalyResearchComplete;

    [HeaderAttribute("Confirmation Dialogue")]
    [SerializeField] private GameObject confirmationDialogue;

    /// <summary>
    /// The expedition currently shown. It is null while the panel is closed.
    /// </summary>
    [HideInInspector] public ExpeditionObject selectedExpeditionObject;
    /// <summary>
    /// Submarine being crewed for the shown expedition. It is null when no exploration sub is free,
    /// and every crew method below expects it to be set.
    /// </summary>
    [HideInInspector] public ControllableUnit selectedSubmarine;
    /// <summary>
    /// Role chosen in OpenAllCrewPanel. It decides which crew BuildAvailableCrewInventory lists and
    /// which role AssignCrewToSubmarine fills.
    /// </summary>
    private BuildingRole submarineRoleToFill;
    

    /// <summary>
    /// Raised at the end of BeginExpedition, only after the costs are spent and the sub has been
    /// sent.
    /// </summary>
    public event EventHandler onExpeditionStarted;

    /// <summary>
    /// Order matters here: the submarine must be chosen and its roles set up before
    /// UpdateExpeditionSetupUIValues, because that call derives FoodCost from the filled roles and
    /// redraws the crew slots.
    /// </summary>
    public void OpenPanel(ExpeditionObject expeditionObject)
    {
        selectedExpeditionObject = expeditionObject;

        // if the selected submarine isn't on mission clear it's refernaces.
        if (selectedSubmarine != null && !selectedSubmarine.explorationSubmarineModule.expeditionActive)
        {
            selectedSubmarine.explorationSubmarineModule.ClearCrewReferances();
            selectedSubmarine = null;
        }


        // An expedition that already has a sub keeps it and does not need a new one, so the "no
        // sub" panel is hidden.
        if (selectedExpeditionObject.SubAssigned)
        {
            selectedSubmarine = selectedExpeditionObject.AssignedSub;
            
            NoSubPanel.SetActive(false);
        }
        else
        {
            // Otherwise take any available exploration sub. Link it to this expedition and build
            // its roles so crew can be assigned to it.
            selectedSubmarine = SceneReferenceController.SR.controllableUnitManager.GetAvailableSubmarine(SubmarineType.Exploration);

            if (selectedSubmarine != null)
            {
                selectedSubmarine.explorationSubmarineModule.expeditionObjectReferance = expeditionObject;
                
                selectedSubmarine.explorationSubmarineModule.SetUpSubmarineRoles();
                
                NoSubPanel.SetActive(false);
            }
            else
            {
                NoSubPanel.SetActive(true);
            }
        }

        // Refresh the time bar now and then every 2 seconds until ClosePanel cancels it.
        InvokeRepeating(nameof(UpdatingUI), 0f, 2f);

        // Clear the listeners before adding new ones, so reopening the panel does not add a second
        // handler to the same event.
        startExpeditionButtonBehaviour.OnPointerEnterEvent.RemoveAllListeners();
        startExpeditionButtonBehaviour.OnPointerEnterEvent.AddListener(SendSubButtonHovered);

        startExpeditionButtonBehaviour.OnSelectEvent.RemoveAllListeners();

        // Expeditions flagged for confirmation go through a dialogue that pauses time. All others
        // start directly when the button is selected.
        if (expeditionObject.showConfirmationDialogue)
        {
            startExpeditionButtonBehaviour.OnSelectEvent.AddListener(ShowConfirmationDialogue);
        }
        else
        {
            startExpeditionButtonBehaviour.OnSelectEvent.AddListener(BeginExpedition);
        }

        // The biome info canvas appears only when the destination is a biome.
        biomeInfoCanvas.enabled = selectedExpeditionObject.destinationBiomeScriptableObject != null;
        expeditionSetupCanvas.enabled = true;

        UpdateExpeditionSetupUIValues();
    }
    /// <summary>
    /// Stops the repeating refresh and unbinds the button. A submarine that has not departed gets
    /// its crew references and expedition link cleared, so it becomes free for other expeditions.
    /// Both selections are nulled last.
    /// </summary>
    public void ClosePanel()
    {
        CancelInvoke(nameof(UpdatingUI));
        startExpeditionButtonBehaviour.OnPointerEnterEvent.RemoveListener(SendSubButtonHovered);
        startExpeditionButtonBehaviour.OnSelectEvent.RemoveListener(BeginExpedition);

        if (selectedSubmarine != null && !selectedSubmarine.explorationSubmarineModule.expeditionActive)
        {
            selectedSubmarine.explorationSubmarineModule.ClearCrewReferances();
            selectedSubmarine.explorationSubmarineModule.expeditionObjectReferance = null;
        }

        SceneReferenceController.SR.menuController.menuControllerExploration.DeselectAllExpeditionItems();
        biomeInfoCanvas.enabled = false;
        expeditionSetupCanvas.enabled = false;
        expeditionCrewAssignment.SetActive(false);
        selectedExpeditionObject = null;
        selectedSubmarine = null;
    }

    /// <summary>
    /// Runs on hover and after every refresh. It re-evaluates the expedition, sets whether the
    /// button can be clicked, and shows the localized reason or the ready text on the button.
    /// </summary>
    private void SendSubButtonHovered()
    {
        CheckExpeditionStartable(out var isStartable, out var message);

        startExpeditionButton.interactable = isStartable;
        startExpeditionButtonButtonText.text = LocalizationManager.Localize(message);

        if (isStartable)
        {
            startExpeditionButtonButtonBackgroundImage.color = unlockedGray;
        }
        else
        {
            startExpeditionButtonButtonBackgroundImage.color = lockedRed;
        }
    }

    /// <summary>
    /// Redraws the whole panel from selectedExpeditionObject and selectedSubmarine, which must not
    /// be null. It also recomputes the costs and, at the end, refreshes the time bar and the button
    /// state.
    /// </summary>
    public void UpdateExpeditionSetupUIValues()
    {
        // Biome Info only for Biomes
        if (selectedExpeditionObject.destinationBiomeScriptableObject != null)
        {
            UpdateBiomeInformationPanelUIValues();
        }

        expenditionNameText.text = LocalizationManager.Localize(selectedExpeditionObject.ExpeditionNameKey);
        expeditionDescriptionText.text = LocalizationManager.Localize(selectedExpeditionObject.ExpeditionDescriptionKey);

        chanceOfSuccessText.text = selectedExpeditionObject.ChanceOfSuccess + "%";
        successRateSliderImage.fillAmount = selectedExpeditionObject.ChanceOfSuccess / 100f;

        // Each filled role costs 5 food. With two crew assigned, FoodCost is 10. Without a
        // submarine the cost is 0.
        FoodCost = selectedSubmarine != null ? selectedSubmarine.explorationSubmarineModule.submarineRoles.Where(x => x.crewMemberInRole != null).ToList().Count * 5 : 0;
        // Coal scales with the share of maxDistance covered, times 10. The cast drops the
        // fraction, and the clamp keeps the result between 1 and 10, so every trip costs at least
        // one coal and none costs more than ten.
        CoalCost = Mathf.Clamp((int)(selectedExpeditionObject.DistanceToCover / maxDistance * 10f), 1, 10);

        assignedFoodAmmountText.text = FoodCost.ToString();
        assignedFuelAmmountText.text = CoalCost.ToString();
        // Name of the fuel, taken from the coal resource prefab's localization key.
        requiredFuelNameText.text =
            LocalizationManager.Localize(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(ResourceType.Coal, false)].localizationKey);

        var expeditionDifficultyNumber = selectedExpeditionObject.ExpeditionDifficulty;
        // Difficulty 1 to 5 is shown as that many stars out of five. Any other value leaves the
        // previous text in place.
        switch (expeditionDifficultyNumber)
        {
            case 1:
                expeditionDifficultyText.text =
                    $"{LocalizationManager.Localize("_ExpeditionDifficultyText")}: {"* - - - -"}";
                break;
            case 2:
                expeditionDifficultyText.text =
                    $"{LocalizationManager.Localize("_ExpeditionDifficultyText")}: {"* * - - -"}";
                break;
            case 3:
                expeditionDifficultyText.text =
                    $"{LocalizationManager.Localize("_ExpeditionDifficultyText")}: {"* * * - -"}";
                break;
            case 4:
                expeditionDifficultyText.text =
                    $"{LocalizationManager.Localize("_ExpeditionDifficultyText")}: {"* * * * -"}";
                break;
            case 5:
                expeditionDifficultyText.text =
                    $"{LocalizationManager.Localize("_ExpeditionDifficultyText")}: {"* * * * *"}";
                break;
        }

        // Only biome destinations have a class. Every other destination type clears the class
        // text.
        if (selectedExpeditionObject.expeditionDestinationObjectType == ExpeditionDestinationObjectType.Biome)
        {
            switch (selectedExpeditionObject.expeditionClass)
            {
                case ExpeditionClass.Ancient:
                    expeditionClassText.text =
                        $"{LocalizationManager.Localize("_ExpeditionClassText")}: {LocalizationManager.Localize("_ExpeditionClassAncient")}";
                    break;
                case ExpeditionClass.Bio:
                    expeditionClassText.text =
                        $"{LocalizationManager.Localize("_ExpeditionClassText")}: {LocalizationManager.Localize("_ExpeditionClassBio")}";
                    break;
                case ExpeditionClass.Tech:
                    expeditionClassText.text =
                        $"{LocalizationManager.Localize("_ExpeditionClassText")}: {LocalizationManager.Localize("_ExpeditionClassTech")}";
                    break;
            }
        }
        else
        {
            expeditionClassText.text = "";
        }

        // Picks the header image. Biomes use the sprite matching their type. Deposits and points
        // of interest take the sprite from their prefab entry, and when that sprite is null the
        // previous image stays.
        switch (selectedExpeditionObject.expeditionDestinationObjectType)
        {
            case ExpeditionDestinationObjectType.Biome:
                // Biome types without a case here keep the previous sprite.
                switch (selectedExpeditionObject.destinationBiomeScriptableObject.biomeType)
                {
                    case BiomeTypes.Anomalous:
                        expeditionImage.sprite = anomalousBiomeImage;
                        break;
                    case BiomeTypes.CoralReef:
                        expeditionImage.sprite = coralReefBiomeImage;
                        break;
                    case BiomeTypes.DarkGlows:
                        expeditionImage.sprite = darkGlowsBiomeImage;
                        break;
                    case BiomeTypes.KelpForest:
                        expeditionImage.sprite = kelpForestBiomeImage;
                        break;
                    case BiomeTypes.SeaGrassDunes:
                        expeditionImage.sprite = seaGrassDunesBiomeImage;
                        break;
                    case BiomeTypes.Volcanic:
                        expeditionImage.sprite = volcanicBiomeImage;
                        break;
                }

                break;

            case ExpeditionDestinationObjectType.Habitat:
                expeditionImage.sprite = habitatImage;
                break;

            case ExpeditionDestinationObjectType.LargeResouceDeposit:
                var largeResourceImage = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                    .resourcePrefabs[
                        SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                            .GetResourceListIndex(selectedExpeditionObject.destinationResource.resourceType)]
                    .resourceClickedSprite;
                if (largeResourceImage != null)
                {
                    expeditionImage.sprite = largeResourceImage;
                }

                break;

            case ExpeditionDestinationObjectType.SmallResourceDeposit:
                var smallResourceImage = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                    .resourcePrefabs[
                        SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                            .GetResourceListIndex(selectedExpeditionObject.destinationResource.resourceType)]
                    .resourceClickedSprite;
                if (smallResourceImage != null)
                {
                    expeditionImage.sprite = smallResourceImage;
                }

                break;

            case ExpeditionDestinationObjectType.PointOfInterest:
                var poiImage = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                    .pointOfInterestPrefabs[
                        SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetPOIListIndex(
                            selectedExpeditionObject.destinationPointOfInterest.pointOfInterestType)]
                    .pointOfInterestSprite;

                if (poiImage != null)
                {
                    expeditionImage.sprite = poiImage;
                }

                break;
        }
        

        // With a submarine, the slots mirror its roles. Without one, every slot is emptied and
        // marked unassigned.
        if (selectedSubmarine != null)
        {
            UpdateBuildingCrewInternalScrollView();
        }
        else
        {
            for (int i = 0; i < internalCrewSlots.Count; i++)
            {
                internalCrewSlots[i].DeactivateCrewSlots();
                internalCrewSlots[i].isAssigned = false;
            }
        }

        // Each research panel is shown only when the expedition requires that research. Its toggle
        // reflects whether the research is already done.
        uvResearchPanel.SetActive(selectedExpeditionObject != null && selectedExpeditionObject.RequireUVMode);
        uvResearchComplete.SetValue(SceneReferenceController.SR.upgradeController.isUVModeUnlocked);

        anomalyResearchPanel.SetActive(selectedExpeditionObject != null && selectedExpeditionObject.requireAnomalyResearchComplete);
        anomalyResearchComplete.SetValue(SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.ResearchComplete);

        // Update the time bar and the button at once, without waiting for the next two-second
        // tick.
        UpdatingUI();
        SendSubButtonHovered();

    }

    /// <summary>
    /// Clear both inventories before rebuilding them, so entries from a previously viewed biome are
    /// not added to. The resource inventory is given the biome before CreateInventory is called.
    /// </summary>
    private void UpdateBiomeInformationPanelUIValues()
    {
        biomeAquaticLifeInventory.inventoryBase.ClearInventory();
        biomeResourceInventory.inventoryBase.ClearInventory();

        biomeAquaticLifeInventory.CreateInventory(selectedExpeditionObject.destinationBiomeScriptableObject.UnlockedSpeciesInfos);
        biomeResourceInventory.selectedBiomeReferance = selectedExpeditionObject.destinationBiomeScriptableObject;
        biomeResourceInventory.CreateInventory(selectedExpeditionObject.destinationBiomeScriptableObject.totalResourceAmount);
    }

    /// <summary>
    /// Pauses game time while the dialogue is open. DialogueOnConfirm and DialogueOnCancel both
    /// resume it.
    /// </summary>
    private void ShowConfirmationDialogue()
    {
        SceneReferenceController.SR.gameAudioController.endGameConfirmationAudioSource.Play();
        SceneReferenceController.SR.gameAudioController.audioEventSource.PlayOneOff(SceneReferenceController.SR.gameAudioController.confirmationAudioVO);
        SceneReferenceController.SR.timeController.PauseTimeFromMenuOrPrompt();

        confirmationDialogue.SetActive(true);
    }

    /// <summary>
    /// Resumes time, autosaves and sets the endgame flag before starting. BeginExpedition still
    /// runs its own startability check afterwards.
    /// </summary>
    public void DialogueOnConfirm()
    {
        SceneReferenceController.SR.timeController.ResumeTimeFromMenuOrPrompt();
        SceneReferenceController.SR.persistantController.saveGameController.AutoSaveGame();
        SceneReferenceController.SR.gameEnding.EndgameMissionStarted = true;
        confirmationDialogue.SetActive(false);
        BeginExpedition();
    }

    public void DialogueOnCancel()
    {
        SceneReferenceController.SR.timeController.ResumeTimeFromMenuOrPrompt();
        confirmationDialogue.SetActive(false);
    }

    /// <summary>
    /// Checks first and, when the expedition cannot start, shows the reason and plays an error
    /// sound without changing anything. Otherwise it spends the cached FoodCost and CoalCost,
    /// suspends every assigned crew member and sends the sub.
    /// </summary>
    private void BeginExpedition()
    {
        CheckExpeditionStartable(out var isStartable, out var message);
        if (!isStartable)
        {
            startExpeditionButtonButtonText.text = LocalizationManager.Localize(message);
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
            return;
        }

        SceneReferenceController.SR.gameAudioController.beginExpeditionAudio.Play();

        expeditionCrewAssignment.SetActive(false);

        SceneReferenceController.SR.resourceController.DeductFood(FoodCost);
        // Coal is taken away by adding a negative amount.
        SceneReferenceController.SR.resourceController.AddResource((int)ResourceType.Coal, -CoalCost);

        for (int i = 0; i < selectedSubmarine.explorationSubmarineModule.submarineRoles.Count; i++)
        {
            if (selectedSubmarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole != null)
            {
                SceneReferenceController.SR.crewManager.SuspendCrew(selectedSubmarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole);
            }
        }

        SceneReferenceController.SR.explorationManager.SendSubOnExpedition(selectedSubmarine, selectedExpeditionObject);

        onExpeditionStarted?.Invoke(this, EventArgs.Empty);
        
    }

    /// <summary>
    /// Called by InvokeRepeating every 2 seconds. It fills the time bar from the selected sub's
    /// journey progress and shows the expedition's length in days.
    /// </summary>
    private void UpdatingUI()
    {
        //Time Bar
        completionTimeSliderImage.fillAmount = SceneReferenceController.SR.explorationManager.CalculateExplorationSubJourneyPercentage(selectedSubmarine);
        timeToCompleteText.text = LocalizationManager.Localize("_POITimeToCompleteText",
            selectedExpeditionObject.TimeToCompleteDays + " Days");
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure sets info to a localization key and
    /// returns, so the button shows only one reason. startable is set to true only by the dev
    /// shortcut and by passing every check.
    /// </summary>
    private void CheckExpeditionStartable(out bool startable, out string info)
    {
        startable = false;

        // The dev quick-explore flag skips every check, even when no expedition or sub is
        // selected.
        if (SceneReferenceController.SR.explorationManager.isDevQuickExplore)
        {
            startable = true;
            info = "DevQuickExplore";
            return;
        }

        if (selectedExpeditionObject == null)
        {
            info = "";
            return;
        }

        // A small deposit cannot be targeted once it is lit or tagged by sonar. A large deposit is
        // blocked only when it is lit.
        if (selectedExpeditionObject.destinationResource != null && !selectedExpeditionObject.destinationResource.isLargeResourceDeposit)
        {
            if (selectedExpeditionObject.destinationResource.Lit || selectedExpeditionObject.destinationResource.IsTaggedBySonar)
            {
                info = "NO EXPEDITION AVAILABLE";
                return;
            }
        }

        if (selectedExpeditionObject.destinationResource != null && selectedExpeditionObject.destinationResource.isLargeResourceDeposit)
        {
            if (selectedExpeditionObject.destinationResource.Lit)
            {
                info = "NO EXPEDITION AVAILABLE";
                return;
            }
        }
            
        if (selectedSubmarine == null)
        {
            info = "_NoExplorationSubsText";
            return;
        }
        if (selectedSubmarine.explorationSubmarineModule.expeditionActive)
        {
            info = "_ExpeditionActive";
            return;
        }

        // A biome counts as fully explored once its unlock amount reaches 3.
        if (selectedExpeditionObject.destinationBiomeScriptableObject != null && selectedExpeditionObject.destinationBiomeScriptableObject.biomeUnlockAmount >= 3)
        {
            info = "_BiomeFullyExploredText";
            return;
        }

        if (selectedExpeditionObject.RequireUVMode && !SceneReferenceController.SR.upgradeController.isUVModeUnlocked)
        {
            info = "_UVModeNotUnlocked";
            return;
        }

        if (selectedExpeditionObject.requireAnomalyResearchComplete &&
            !SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.ResearchComplete)
        {
            info = "_AnomalyResearchNotComplete";
            return;
        }

        // Reads the point of interest's lit state, so expeditions flagged requireLit are expected
        // to have a destinationPointOfInterest.
        if (selectedExpeditionObject.requireLit && !selectedExpeditionObject.destinationPointOfInterest.Lit)
        {
            info = "_ExpeditionNotLit";
            return;
        }

        // Compares stock against the cached costs, so UpdateExpeditionSetupUIValues must have run
        // for the current crew.
        if (SceneReferenceController.SR.resourceController.TotalFoodCount() < FoodCost || SceneReferenceController.SR.resourceController.allResources[(int)ResourceType.Coal] < CoalCost)
        {
            info = "_NotEnoughResources";
            return;
        }

        int crewCount = selectedSubmarine.explorationSubmarineModule.submarineRoles.Where(x => x.crewMemberInRole != null).ToList().Count;

        // The number of crew must match requiredCrewTotalAmmount exactly. Both too few and too
        // many crew block the start.
        if (crewCount != selectedExpeditionObject.requiredCrewTotalAmmount)
        {
            info = "_NoCrewAssignedText";
            return;
        }

        startable = true;
        info = "_ExplorationSearchAllText";
    }

    /// <summary>
    /// Frees the crew member from any workplace building first, then puts them into the role chosen
    /// in OpenAllCrewPanel and refreshes the panel. The picker then moves on to the first empty
    /// role. For roles [filled, empty], it reopens for index 1. When no role is empty, the picker
    /// closes.
    /// </summary>
    public void AssignCrewToSubmarine(Crew crew)
    {
        if (crew.crewWorkplaceRole != null)
        {
            SceneReferenceController.SR.crewManager.crewAssignmentManager.RemoveCrewFromBuilding(crew,
                crew.crewWorkplaceRole.buildingModule, false, false, false, false);
        }

        // The role is pointed at the current submarine before it is filled.
        submarineRoleToFill.submarineModule = selectedSubmarine;
        submarineRoleToFill.AssignCrewToRole(crew, false);

        UpdateExpeditionSetupUIValues();

        int delegateIndex = -1;

        for (int i = 0; i < selectedSubmarine.explorationSubmarineModule.submarineRoles.Count; i++)
        {
            if (selectedSubmarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole == null)
            {
                delegateIndex = i;
                break;
            }
        }

        if (delegateIndex == -1)
        {
            expeditionCrewAssignment.SetActive(false);
            return;
        }

        OpenAllCrewPanel(selectedSubmarine.explorationSubmarineModule.submarineRoles[delegateIndex]);
    }
    /// <summary>
    /// Ignored while the sub is on an expedition. After the role is emptied, an open picker
    /// switches to that freed role, so the next pick fills it.
    /// </summary>
    public void RemoveCrewFromSubmarine(int delegateCrewIndex)
    {
        if (selectedSubmarine.explorationSubmarineModule.expeditionActive)
        {
            return;
        }

        selectedSubmarine.explorationSubmarineModule.submarineRoles[delegateCrewIndex].RemoveCrewFromRole(false, true);

        UpdateExpeditionSetupUIValues();
        if (expeditionCrewAssignment.activeSelf)
        {
            OpenAllCrewPanel(selectedSubmarine.explorationSubmarineModule.submarineRoles[delegateCrewIndex]);
        }
    }

    /// <summary>
    /// Does nothing during an active expedition. Otherwise it records the role to fill, because
    /// BuildAvailableCrewInventory and AssignCrewToSubmarine both read it.
    /// </summary>
    public void OpenAllCrewPanel(BuildingRole selectedSubRole)
    {
        if (selectedSubmarine.explorationSubmarineModule.expeditionActive)
        {
            return;
        }

        submarineRoleToFill = selectedSubRole;

        expeditionCrewAssignment.SetActive(true);
        BuildAvailableCrewInventory();
    }

    /// <summary>
    /// Lists crew who are not already on this sub, are not incapacitated, have no submarine role,
    /// and are eligible for submarineRoleToFill. Working and idle crew are sorted separately by the
    /// dropdown choice, then joined and shown.
    /// </summary>
    private void BuildAvailableCrewInventory()
    {
        List<Crew> crew = new List<Crew>();
        List<Crew> currentlyAssignedCrew = new List<Crew>();

        externalCrewListingInventory.inventoryBase.ClearInventory();

        for (int i = 0; i < selectedSubmarine.explorationSubmarineModule.submarineRoles.Count; i++)
        {
            if(selectedSubmarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole != null)
            {
                currentlyAssignedCrew.Add(selectedSubmarine.explorationSubmarineModule.submarineRoles[i].crewMemberInRole);
            }
        }

        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            if (!currentlyAssignedCrew.Contains(SceneReferenceController.SR.crewManager.allCrew[i]) && !SceneReferenceController.SR.crewManager.allCrew[i].IsCrewMemberIncapacitated &&
                SceneReferenceController.SR.crewManager.allCrew[i].crewSubmarineRole == null &&
                submarineRoleToFill.CrewEliegableForRole(SceneReferenceController.SR.crewManager.allCrew[i].crewSpecialistType, false, false))
            {
                crew.Add(SceneReferenceController.SR.crewManager.allCrew[i]);
            }
        }

        // Splits the list by whether the crew member has a workplace role. Filter 2 sorts by
        // workplace building, which only working crew have.
        var crewWorking = crew.Where(x => x.crewWorkplaceRole != null).ToList();
        var crewIdle = crew.Where(x => x.crewWorkplaceRole == null).ToList();

        int chosenFilterIndex = crewFilter.value;
        // 0 puts crew with a lifespan first, shortest first. 1 reverses that. 2 sorts working crew
        // by building type and number. 3 and 4 sort by the second vital value, high or low first.
        // 5 sorts by last name. Any other index keeps the original order.
        switch (chosenFilterIndex)
        {
            case 0:
                crewWorking = crewWorking.OrderByDescending(x => x.hasLifespan).ThenBy(x => x.crewLifespan).ToList();
                crewIdle = crewIdle.OrderByDescending(x => x.hasLifespan).ThenBy(x => x.crewLifespan).ToList();
                break;
            case 1:
                crewWorking = crewWorking.OrderBy(x => x.hasLifespan).ThenByDescending(x => x.crewLifespan).ToList();
                crewIdle = crewIdle.OrderBy(x => x.hasLifespan).ThenByDescending(x => x.crewLifespan).ToList();
                break;
            case 2:
                crewWorking = crewWorking.OrderBy(x => x.crewWorkplaceRole.buildingModule.buildingType).ThenBy(x => SceneReferenceController.SR.buildingManager.GetBuildingNumber(x.crewWorkplaceRole.buildingModule)).ToList();
                break;
            case 3:
                crewWorking = crewWorking.OrderByDescending(x => x.vitalValues[1].currentValue).ToList();
                crewIdle = crewIdle.OrderByDescending(x => x.vitalValues[1].currentValue).ToList();
                break;
            case 4:
                crewWorking = crewWorking.OrderBy(x => x.vitalValues[1].currentValue).ToList();
                crewIdle = crewIdle.OrderBy(x => x.vitalValues[1].currentValue).ToList();
                break;
            case 5:
                crewWorking = crewWorking.OrderBy(x => x.crewLastName).ToList();
                crewIdle = crewIdle.OrderBy(x => x.crewLastName).ToList();
                break;
        }

        crew.Clear();
        crew.AddRange(crewWorking);
        crew.AddRange(crewIdle);

        // The count is taken before the final reorder, which does not change how many crew are
        // listed.
        crewCountText.text = crew.Count.ToString();

        // LINQ's OrderByDescending is stable, so this moves idle crew ahead of working crew while
        // keeping each group's filter order. crewSubmarineRole is already null for everyone listed
        // here.
        crew = crew.OrderByDescending(x => x.crewWorkplaceRole == null && x.crewSubmarineRole == null).ToList();

        externalCrewListingInventory.CreateInventory(CrewListingInfo.ConvertCrewList(crew));
    }

    /// <summary>
    /// Rebuilds the list when the sort dropdown changes, using the role already stored in
    /// submarineRoleToFill.
    /// </summary>
    public void ApplyDropdownFilter()
    {
        BuildAvailableCrewInventory();
    }

    /// <summary>
    /// Slot i shows role i of the selected sub. Slots beyond the role count are emptied and marked
    /// unassigned, so none keeps crew from a submarine with more roles.
    /// </summary>
    private void UpdateBuildingCrewInternalScrollView() //assigned cres
    {
        List<BuildingRole> availableRoles = selectedSubmarine.explorationSubmarineModule.submarineRoles;

        for (int i = 0; i < availableRoles.Count; i++)
        {
            internalCrewSlots[i].ChangeCrewSlots(ref availableRoles, i);
        }

        for (int i = availableRoles.Count; i < internalCrewSlots.Count; i++)
        {
            internalCrewSlots[i].DeactivateCrewSlots();
            internalCrewSlots[i].isAssigned = false;
        }
    }
}
