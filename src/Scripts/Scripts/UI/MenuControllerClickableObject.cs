/*
 * Fills in the building-specific parts of the clicked-object menu: brig prisoner slots, the
 * destroyed lab, the restorator list, the fauna trap's bait selection, observation tower habitat
 * toggles, sonar beacon launches, oil drill and oil well gathering readouts, power grid text and
 * submarine destruction. Most methods read CurrentBuildingModule and copy that module's data into
 * serialized UI fields. The fauna trap path starts at SetUpTrapUI, which picks a genome-only or
 * hunting branch, tints the bait buttons for the required bait rarity, then refreshes the bait
 * widgets and the sorted bait inventory. The event handlers UpdateBaitPool and UpdateTrapUI redraw
 * only when the event's building is the one currently shown, and PopulateFishInventory keeps
 * currentBaitList as a cache so it can skip rebuilding the inventory when nothing changed.
 */
using Assets.SimpleLocalization;
using PrimeTween;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise
{
    /// Changes the displayed UI for the brig between the restricted menu and initial placement menu
    private void SetBrigScreen(int screen)
    {
        // Screen 0 shows the functional panel and screen 1 the unpowered panel. Any other value
        // hides both, but it is still stored in currentBrigScreen.
        brigFunctionalPanel.SetActive(screen == 0);
        brigUnPoweredPanel.SetActive(screen == 1);
        currentBrigScreen = screen;
    }

    /// Changes the displayed UI for a single prisoner slot (0 = add prisoner, 1 = remove prisoner, 2 = prisoner working)
    private void SetBrigSlotScreen(int index, int screen)
    {
        // The closed overlay is shown only for an empty slot (screen 0) that is not the selected
        // slot. Selecting an empty slot drops the overlay so the assignment panel on the next line
        // can show instead.
        PrisonerUISlots[index].CrewSlotClosedOverlay.gameObject.SetActive(screen == 0 && currentlySelectedBrigSlot != index);

        // The assignment panel is visible for the selected slot, or for any occupied slot (screen
        // 1 or 2).
        PrisonerUISlots[index].PrisonerAssignment.SetActive(currentlySelectedBrigSlot == index || screen != 0);

        // The background and the add button belong only to the empty-slot layout.
        PrisonerUISlots[index].Background.SetActive(screen == 0);

        PrisonerUISlots[index].AddPrisonerButton.SetActive(screen == 0);
        // Screen 1 is an assigned prisoner who has not started yet, so the remove button and the
        // sentence controls appear together.
        PrisonerUISlots[index].RemovePrisonerButton.SetActive(screen == 1);
        PrisonerUISlots[index].SentanceCrewPanel.SetActive(screen == 1);

        // Screen 2 swaps everything above for the progress panel. An unknown screen value hides
        // the add, remove, sentence and progress elements.
        PrisonerUISlots[index].PrisonerProgressPanel.SetActive(screen == 2);
        // The chosen layout is stored on the slot so other code can tell which state it is
        // drawing.
        PrisonerUISlots[index].CurrentSlotState = screen;
    }

    /// Updates the prisoner sentence slider with the current amount of days the prisoner has been serving
    private void UpdateSentenceSlider(int index)
    {
        // Days completed divided by days to serve, scaled to 0–100 for the slider. For example, 3
        // of 12 days gives 0.25 × 100 = 25. The float casts keep integer division from truncating
        // every partial sentence to 0.
        PrisonerUISlots[index].SentenceCompletionSlider.value = ((float)CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysCompleted / (float)CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysToServe) * 100f;
    }

    //Destroyed Lab

    /// Updates the destroyed lab UI for the current building
    private void UpdateDestroyedLabUI()
    {
        // Passes the lowercase currentBuildingModule field, not the CurrentBuildingModule property
        // used elsewhere in this class.
        destroyedLabCanvas.UpdateDestroyedLabUI(currentBuildingModule);
    }

    # region Restorator UI

    /// <summary>
    /// Lists the building modules snapped onto the habitats inside the area of effect of the
    /// stabiliser that this attachment is connected to.
    /// </summary>
    public void UpdateRestoratorUI()
    {
        List<BuildingModule> list = new(0);
        // The stabiliser is reached through the attachment's connectedToBuildingModule, so the
        // current building must be an attachment with a connection.
        BuildingModule connectingModule = CurrentBuildingModule.attachmentModuleBuilding.connectedToBuildingModule;
        
        // Clears the inventory first so that each call shows a fresh list instead of adding to the
        // previous one.
        marineRestoratorInventory.inventoryBase.ClearInventory();

        for (int i = 0; i < connectingModule.stabiliserModule.aoeHabitats.Count; i++)
        {
            // Habitats with no snapped building are skipped. If none have one, the inventory is
            // left empty.
            if (connectingModule.stabiliserModule.aoeHabitats[i].snappedBuildingModule != null)
            {
                list.Add(connectingModule.stabiliserModule.aoeHabitats[i].snappedBuildingModule);
            }
        }

        marineRestoratorInventory.CreateInventory<BuildingModule>(list);
    }
    
    #endregion

    // Grow Trap
    #region Fauna Trap

    /// Sets up Grow Trap
    public void SetUpTrapUI()
    {
        // Does nothing when no building is selected.
        if(CurrentBuildingModule == null) { return; }

        // A genome production module takes precedence. It uses its own simpler setup and returns
        // before any hunting-specific work such as subscribing to events or filling the bait
        // inventory.
        if (CurrentBuildingModule.genomeProductionModule != null)
        {
            SetUpGenomeOnlyTrap();
            return;
        }

        // A building with neither module leaves the trap UI untouched.
        if (CurrentBuildingModule.genomeHuntingModule == null) { return; }

        GenomeHuntingModule genomeHuntingModule = CurrentBuildingModule.genomeHuntingModule;

        // Read before the later calls so that the object status tag at the end is removed only if
        // bait was set when this setup began.
        bool hasBait = genomeHuntingModule.bait != null;

        AnimalDefinition fish = genomeHuntingModule.targetHabitat.habitant.AnimalDefinition;

        // Shows how many bait listings exist one tier below the target fish's rarity.
        baitAmountTMP.text = GetAmountOfBait(fish.animalRarity);

        // Colours come from the rarity of bait the fish requires. The second call, with true,
        // returns the background variant of that colour.
        AnimalRarity baitRarity = fish.GetRequiredBaitRarity();
        Color fullColor = UIStyle.Instance.GetRarityColour(baitRarity);
        Color bgColor = UIStyle.Instance.GetRarityColour(baitRarity, true);

        // The localized button label has the bait rarity's name inserted into its template.
        string button_text = LocalizationManager.Localize("_SelectSpecificBaitText", GetAnimalRarityString(baitRarity));

        foreach (Image image in baitButtonBG)
        {
            image.color = bgColor;
        }

        foreach (Image image in baitButtonFullColor)
        {
            image.color = fullColor;
        }

        foreach (TMP_Text text in baitText)
        {
            text.text = button_text;
            text.color = fullColor;
        }

        // Decides whether the basic bait widget or the selected/no-bait widgets are shown.
        UpdateBaitSelection(genomeHuntingModule);

        // Add listener to retrieve amount of bait in inventory
        if (genomeHuntingModule.trapableHabitant?.Population > 0)
        {
            // Subscribes only when the trapable habitant exists and has population above zero. The
            // null-conditional makes a missing habitant compare as false, so no subscription is
            // made.
            genomeHuntingModule.OnCounterValueChanged += UpdateTrapUI;
        }

        // Generate creature list
        PopulateFishInventory();

        // Unsubscribe event listeners
        genomeHuntingModule.UnsubscribeEventListeners();

        // Remove gathering object tag
        if (hasBait)
        {
            // The tag is removed by the string name of the enum value.
            genomeHuntingModule.buildingModule.RemoveObjectStatusTag(ObjectStatusTags.AutomaticFaunaHarvesterActive.ToString());
        }

        // Both the selected bait display and the capture progress are redrawn from the module's
        // current state.
        selectedBaitUI.UpdateBaitUI(genomeHuntingModule.bait);
        capturingFishUI.UpdateUI(CurrentBuildingModule);

        // The header is based on the fish's own rarity, which UpdateBaitPanelHeaderUI shifts down
        // one tier.
        UpdateBaitPanelHeaderUI(fish);
    }

    /// <summary>
    /// Mirrors the colouring in SetUpTrapUI but takes the animal from genomeProductionModule.
    /// Passing null to UpdateBaitSelection leaves only the basic bait shown, and no inventory is
    /// built and no event listener is added.
    /// </summary>
    private void SetUpGenomeOnlyTrap()
    {
        if(CurrentBuildingModule.genomeProductionModule == null) { return; }

        AnimalDefinition fish = CurrentBuildingModule.genomeProductionModule.animalDefinition;

        baitAmountTMP.text = GetAmountOfBait(fish.animalRarity);

        AnimalRarity baitRarity = fish.GetRequiredBaitRarity();
        Color fullColor = UIStyle.Instance.GetRarityColour(baitRarity);
        Color bgColor = UIStyle.Instance.GetRarityColour(baitRarity, true);

        string button_text = LocalizationManager.Localize("_SelectSpecificBaitText", GetAnimalRarityString(baitRarity));

        foreach (Image image in baitButtonBG)
        {
            image.color = bgColor;
        }

        foreach (Image image in baitButtonFullColor)
        {
            image.color = fullColor;
        }

        foreach (TMP_Text text in baitText)
        {
            text.text = button_text;
            text.color = fullColor;
        }

        UpdateBaitSelection(null);
        capturingFishUI.UpdateUI(CurrentBuildingModule);
    }

    /// <summary>
    /// Maps a rarity to the localization key one tier higher. Abundant maps to "_Common", Common to
    /// "_Uncommon", Uncommon to "_Rare" and Rare to "_VeryRare". Any other value, including Bait,
    /// falls back to "_BaitRarity".
    /// </summary>
    string GetAnimalRarityString(AnimalRarity rarity)
    {
        switch (rarity)
        {
            case AnimalRarity.Abundant:
                return LocalizationManager.Localize("_Common");
            case AnimalRarity.Common:
                return LocalizationManager.Localize("_Uncommon");
            case AnimalRarity.Uncommon:
                return LocalizationManager.Localize("_Rare");
            case AnimalRarity.Rare:
                return LocalizationManager.Localize("_VeryRare");
            default:
                return LocalizationManager.Localize("_BaitRarity");
        }
    }

    /// Remove bait and replace with basic bait
    public void RemoveBait()
    {
        // Removes the current bait, then rebuilds the whole trap UI so the widgets reflect the
        // empty bait slot.
        GenomeHuntingModule hunting = CurrentBuildingModule.genomeHuntingModule;
        hunting.RemoveBait(hunting.bait);
        SetUpTrapUI();
    }

    /// Different button press to set the filter but populate is only called when it needs to
    public void ApplyBaitDropdownFilter()
    {
        // Sorting is applied inside PopulateFishInventory, which reads the dropdown value each
        // time it runs.
        PopulateFishInventory();
    }

    /// <summary>
    /// Builds the bait inventory from the hunting module's available bait, sorted by the dropdown.
    /// It rebuilds only when the sorted list differs from currentBaitList.
    /// </summary>
    public void PopulateFishInventory()
    {
        //just return, don't fill it until the button is pressed.
        if(!baitSelectionPanel.activeSelf) { return; }

        // Requires a genome hunting module on the current building.
        List<AnimalTypeListing> fishList = FilterFishList(CurrentBuildingModule.genomeHuntingModule.GetAvailableBait()); //Sets up list of available fish

        // Don't rebuild the inventory if the list hasn't changed
        if (currentBaitList.Count == fishList.Count)
        {
            // Compares entry by entry, checking both the species and the number of animals. For
            // example, the same two species in swapped order after a sort change count as changed,
            // so a re-sort always rebuilds. A difference in length skips this check and rebuilds
            // directly.
            bool listChanged = false;

            for (int i = 0; i < currentBaitList.Count; i++)
            {
                if (currentBaitList[i].animalDefinition != fishList[i].animalDefinition)
                {
                    listChanged = true;
                    break;
                }

                if (currentBaitList[i].animals.Count != fishList[i].animals.Count)
                {
                    listChanged = true;
                    break;
                }
            }

            if (!listChanged) { return; }
        }

        // The cache is refilled in place, so later calls compare against this sorted order.
        currentBaitList.Clear();
        currentBaitList.AddRange(fishList);

        for (int i = 0; i < baitListDropdown.options.Count; i++)
        {
            // Option labels are relocalized by index from the cloning controller's genome key
            // list. That list needs at least as many entries as the dropdown has options.
            baitListDropdown.options[i].text = LocalizationManager.Localize(menuController.menuControllerCloning.genomeLocalisationStrings[i]);
        }

        // Clears the old entries and highlights before recreating, so no selection carries over
        // onto the rebuilt entries.
        faunaTrapInventory.inventoryBase.ClearInventory();
        faunaTrapInventory.inventoryBase.ResetAllHighlights();

        faunaTrapInventory.inventoryBase.CreateInventory<AnimalTypeListing>(currentBaitList);
    }

    /// <summary>
    /// Sorts by genome potency for dropdown values 0 and 1 and by lifespan for values 4 and 5. Any
    /// other value returns the input list unchanged and in its original order. The sorted cases
    /// return a new list, and the unsorted case returns the same list object.
    /// </summary>
    public List<AnimalTypeListing> FilterFishList(List<AnimalTypeListing> filteredFishList)
    {
        switch (baitListDropdown.value)
        {
            case 0: // Genome low to high
                filteredFishList = filteredFishList.OrderBy(x => x.animalDefinition.genomeData.GenomePotency).ToList();
                break;

            case 1: // Genome high to low
                filteredFishList = filteredFishList.OrderByDescending(x => x.animalDefinition.genomeData.GenomePotency).ToList();
                break;

            case 4: // Lifespan Short > Long
                filteredFishList = filteredFishList.OrderBy(x => x.animalDefinition.genomeData.Lifespan).ToList();
                break;

            case 5: // Lifespan Long > Short
                filteredFishList = filteredFishList.OrderByDescending(x => x.animalDefinition.genomeData.Lifespan).ToList();
                break;
        }

        return filteredFishList;
    }

    /// Open/Close bait panel
    public void OnClickToggleBaitPanel()
    {
        // Only flips visibility. Opening the panel does not fill it, so the contents depend on an
        // earlier or later PopulateFishInventory call.
        bool status = !baitSelectionPanel.activeSelf;
        baitSelectionPanel.SetActive(status);
    }

    private void UpdateBaitPanelHeaderUI(AnimalDefinition ad)
    {
        UIStyle style = UIStyle.Instance;
        // Shifts the fish's rarity down one tier to get the bait tier. For example, a Common fish
        // gives Abundant bait, while Abundant and Bait both give Bait. Rarities beyond the listed
        // ones default to Abundant.
        AnimalRarity rarity = ad.animalRarity switch
        {
            AnimalRarity.Bait => AnimalRarity.Bait,
            AnimalRarity.Abundant => AnimalRarity.Bait,
            AnimalRarity.Common => AnimalRarity.Abundant,
            AnimalRarity.Uncommon => AnimalRarity.Common,
            AnimalRarity.Rare => AnimalRarity.Uncommon,
            _ => AnimalRarity.Abundant
        };

        // Uses the animal definition's own rarity-string method, not the local
        // GetAnimalRarityString.
        string rarityString = ad.GetAnimalRarityString(rarity);
        baitSelectionHeaderText.text = LocalizationManager.Localize("_SelectSpecificBaitText", rarityString);
        baitHeaderIcon.sprite = style.GetRaritySprite(rarity);
        baitHeaderIconBG.color = style.GetRarityColour(rarity);
    }

    /// <summary>
    /// With no hunting module (the genome-only trap), only the basic bait widget is shown.
    /// </summary>
    public void UpdateBaitSelection(GenomeHuntingModule ghm)
    {
        if(ghm == null)
        {
            SetBasicBaitGameObject(true);
            SetBaitGameObject(false, false);

            return;
        }

        AnimalDefinition ad = ghm.targetHabitat.habitant.AnimalDefinition;
        bool hasBait = ghm.bait != null;

        //If animal is under the common tier only the basic bait is used
        if (ad.animalRarity <= AnimalRarity.Abundant)
        {
            SetBasicBaitGameObject(true);
            SetBaitGameObject(false, false);
        }
        else
        {
            // Fish above Abundant need chosen bait. The selected-bait panel shows when bait is
            // set, and otherwise the no-bait button shows.
            SetBasicBaitGameObject(false);
            SetBaitGameObject(true, hasBait);
        }
    }

    void SetBasicBaitGameObject(bool active)
    {
        // SetToBasicBait runs whether or not the panel is being shown.
        basicBaitGameObject.PanelStatus = active;
        basicBaitGameObject.SetToBasicBait();
    }

    void SetBaitGameObject(bool active, bool hasBait)
    {
        // When active, exactly one of the selected-bait panel and the no-bait button is visible.
        // When inactive, both are hidden.
        selectedBaitUI.PanelStatus = active && hasBait;
        noBaitButton.SetActive((active && !hasBait));
    }

    private string GetAmountOfBait(AnimalRarity targetAnimalRarity)
    {
        // Counts listings, not individual animals, whose rarity's integer value is exactly one
        // less than the target's. This relies on adjacent tiers having consecutive enum values. A
        // target with no lower tier gives 0.
        int amount = SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings.animalListings
            .Where(x => (int)x.animalDefinition.animalRarity == (int)targetAnimalRarity - 1).ToList().Count;

        // Converts the count to text for the bait amount label.
        return string.Format("{0}", amount);
    }

    /// <summary>
    /// Called when an animal is picked as bait. The null-conditional skips SetBait on buildings
    /// without a hunting module, but the panel toggle and the refresh still run.
    /// </summary>
    public void UpdateTrapBaitSelection(AnimalInstance newAnimal)
    {
        // Set new bait in grow trap
        CurrentBuildingModule.genomeHuntingModule?.SetBait(newAnimal);

        // Close selection panel ;)
        OnClickToggleBaitPanel();

        // Update trap UI
        SetUpTrapUI();
    }

    public void SelectSample(AnimalInstance newAnimal)
    {
        // Sample picking for the destroyed lab is handled by its canvas.
        destroyedLabCanvas.SelectSample(newAnimal);
    }
    #endregion

    // Bait Pool
    public void UpdateBaitPool(object sender, BuildingModule bM)
    {
        // Event handler. Events for buildings other than the one on display are ignored.
        if (bM != CurrentBuildingModule) { return; }

        // Update Bait and capturing fish bars
        SetUpTrapUI();
    }

    /// Update trap UI, call by 'capture'
    private void UpdateTrapUI(object sender, BuildingModule building)
    {
        // A lighter refresh than SetUpTrapUI. It redraws only the bait display and the capture
        // progress when the module's counter changes.
        if (building != CurrentBuildingModule) { return; }

        
        AnimalInstance newAnimal = building.genomeHuntingModule.bait;
        selectedBaitUI.UpdateBaitUI(newAnimal);

        // Update capturing fish UI on cycle
        capturingFishUI.UpdateUI(CurrentBuildingModule);
    }
    
    // Observation Tower
    /// Set up controller for the observation tower
    public void SetUpObservationTowerUI()
    {
        // Rebuilds one pooled toggle per observed habitat under observationGroupParent.
        if(CurrentBuildingModule == null) { return; }

        // Deactivates every pooled toggle first, so toggles from a previous tower do not stay on
        // screen.
        mccoObjectPooler.SetActiveObjectsInPool("ToggleButton", false);

        ObservationModule observationModule = CurrentBuildingModule?.GetComponent<ObservationModule>();
        List<Habitat> observedHabitats = observationModule?.observedHabitats;

        // Registers this method as the module's callback so a change in observation rebuilds the
        // list.
        observationModule.observationAction = SetUpObservationTowerUI;

        for (int i = 0; i < observedHabitats.Count; i++)
        {
            // Discovering a habitat also rebuilds the list, which replaces its "???" label with
            // the animal name.
            observedHabitats[i].habitatDiscoveredAction = SetUpObservationTowerUI;

            GameObject newButton = mccoObjectPooler.GetPooledObject("ToggleButton", Vector3.zero, observationGroupParent.transform.rotation, observationGroupParent);

            // The button stays inactive while its transform and listeners are reset, and it is
            // turned on only at the end of the loop.
            newButton.SetActive(false);
            newButton.transform.localPosition = Vector3.zero;
            // Local position and scale are reset because a pooled object may keep its transform
            // from an earlier parent.
            newButton.transform.localScale = observationGroupParent.transform.localScale;

            var toggleButton = newButton.GetComponent<Toggle>();
            var sharedButtonBehaviour = newButton.GetComponent<SharedButtonBehaviour>();

            // Pooled toggles keep their old listeners, so these are cleared before the new
            // habitat's TrackHabitat is attached.
            toggleButton.onValueChanged.RemoveAllListeners();
            toggleButton.onValueChanged.AddListener(observedHabitats[i].TrackHabitat);

            // Only discovered habitats reveal their animal's localized name.
            if(observedHabitats[i].Discovered)
            {
                sharedButtonBehaviour.buttonText.text = LocalizationManager.Localize(observedHabitats[i].habitant.AnimalDefinition.GetNameLocalisationKey());
            }
            else
            {
                sharedButtonBehaviour.buttonText.text = "???";
            }

            newButton.SetActive(true);
        }
    }

    // Other Buildings
    /// Set up / trigger moving for a building
    public void OnClickMoveBuilding()
    {
        // Marks this building as the object placement target, then notifies each move-handling
        // component on it.
        SceneReferenceController.SR.objectPlacement.buildingToMove = CurrentBuildingModule;

        IMoveBuildingFunctionality[] moveBuilding = CurrentBuildingModule.GetComponents<IMoveBuildingFunctionality>();
        for (int i = 0; i < moveBuilding.Length; i++)
        {
            moveBuilding[i].OnMoveBuildingStart();
        }

        // Refreshes the mining relay panel once the move has started.
        UpdateMiningRelayUI();
    }

    #region Sonar Tower

    /// <summary>
    /// The int matches SonarScanType values. CurrentBiome and Ambush trigger their own actions and
    /// return before the label and colour updates below.
    /// </summary>
    public void OnClickLaunchSonarBeacon(int sonarBeaconScanType)
    {
        if (sonarBeaconScanType == (int)SonarScanType.CurrentBiome)
        {
            // Passes the child of the selection panel at the CurrentBiome index to the biome scan.
            SceneReferenceController.SR.clickController.clickedScanningModule.scanModule.BiomeScannerPing(sonarTowerBeaconSelectionPanel.transform.GetChild((int)SonarScanType.CurrentBiome));

            return;
        }

        if (sonarBeaconScanType == (int)SonarScanType.Ambush)
        {
            SceneReferenceController.SR.clickController.clickedScanningModule.scanModule.LaunchFlashBangs();
            return;
        }

        // All other types launch a beacon. The label key is looked up by the same int, so
        // sonarBeaconDensityKeys must cover every value that reaches this point.
        SceneReferenceController.SR.clickController.clickedScanningModule.scanModule.LaunchSonarBeacon((SonarScanType)sonarBeaconScanType);

        sonarBeaconTypeText.text = LocalizationManager.Localize(sonarBeaconDensityKeys[sonarBeaconScanType]);

        // Each branch sets the same seven visuals. StandardResource, RareResource and any unlisted
        // type share the resource orange style, and HuntMonster uses the Delete sprite with
        // turquoise.
        if (sonarBeaconScanType == (int)SonarScanType.StandardResource)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
        }
        else if (sonarBeaconScanType == (int)SonarScanType.LiquidFuel)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Fuel);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Fuel);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.FuelOrange);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
        }
        else if (sonarBeaconScanType == (int)SonarScanType.RareResource)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
        }
        else if (sonarBeaconScanType == (int)SonarScanType.PoI)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.PoI);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.Turquoise);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.PoI);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.Turquoise);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
        }
        else if (sonarBeaconScanType == (int)SonarScanType.HabitatBeacon)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Habitat);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.Pink);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Habitat);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.Pink);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.Pink);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.Pink);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkPink);
        }
        else if (sonarBeaconScanType == (int)SonarScanType.Creature)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Warning);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.Red);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Warning);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.Red);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.Red);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.Red);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkRed);
        }
        else if (sonarBeaconScanType == (int)SonarScanType.HuntMonster)
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Delete);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.Turquoise);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Delete);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.Turquoise);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
        }
        else
        {
            sonarBeaconTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
            sonarBeaconTypeIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);

            sonarBeaconDetectionCircleTypeIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
            sonarBeaconDetectionCircleTypeIcon.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircle.color = UIStyle.Instance.FadeColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircleGradientFrame.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
            sonarBeaconDetectionCircleTypeIconBackground.color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
        }
    }
    #endregion

    #region Oil Well

    /// <summary>
    /// Set's up the UI for a building an oil drill. This is displayed before oil wells are built
    /// </summary>
    private void SetUpOilDrillUI()
    {
        // Drill stage: shows the oil amount at the location and the placement instructions, and
        // hides both gather rate lines.
        gatherRateText.text = LocalizationManager.Localize(CurrentBuildingModule.oilThumperModule.oilAmountAtLocationKey);

        drillInstructionText.text = LocalizationManager.Localize("_GatherRateDrillInstructionsText");
        drillInstructionText.enabled = true;
        oilWellCurrentGatherRate.enabled = false;
        oilWellMaxGatherRate.enabled = false;

        switch (CurrentBuildingModule.oilThumperModule.currentGatherRateZone)
        {
            case OilField.GatheringRateZone.high:
                // In the high zone the instruction text is replaced with the maximum-rate message.
                drillInstructionText.text = LocalizationManager.Localize("_MaxGatherRateDrillInstructionsText");
                gatherRateColorImage.color = Color.green;
                break;
            case OilField.GatheringRateZone.low:
                // The low zone uses a custom dark blue-grey, because there is no named Unity
                // colour for it.
                gatherRateColorImage.color = new Color(0.2f, 0.3f, 0.4f);
                break;
            case OilField.GatheringRateZone.medium:
                gatherRateColorImage.color = Color.yellow;
                break;
            case OilField.GatheringRateZone.none:
                gatherRateColorImage.color = Color.red;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets up all of the UI required for interacting with the built oil well
    /// </summary>
    private void SetUpOilWellUI()
    {
        // Returns when no oil well module is present, so a drill-stage building leaves the drill
        // UI as it is.
        if(CurrentBuildingModule == null || CurrentBuildingModule.oilWellModule == null) { return; }

        oilWellMaxGatherRate.text = LocalizationManager.Localize("_TotalPossibleGatheringRate", CurrentBuildingModule.oilWellModule.maxGatheringRate.ToString());

        int currentGatheringRate = 0;

        // With no refineries the current rate stays 0.
        if(CurrentBuildingModule.oilWellModule.oilRefineryBuildingModules.Count > 0)
        {
            // Refinery count times the first refinery's production rate, capped at the well's
            // maximum. For example, 3 refineries at 20 with a maximum of 50 gives min(60, 50) =
            // 50. Every refinery is assumed to produce at the first one's rate.
            currentGatheringRate = System.Math.Min(CurrentBuildingModule.oilWellModule.oilRefineryBuildingModules.Count * CurrentBuildingModule.oilWellModule.oilRefineryBuildingModules[0].productionModule.productionRate, CurrentBuildingModule.oilWellModule.maxGatheringRate);
        }
        
        oilWellCurrentGatherRate.text = LocalizationManager.Localize("_CurrentDailyGatherRate", currentGatheringRate.ToString());

        gatherRateText.text = LocalizationManager.Localize(CurrentBuildingModule.oilWellModule.oilAmountAtLocationKey);

        // The reverse of the drill setup: the instructions are hidden and both rate lines are
        // shown.
        drillInstructionText.enabled = false;
        oilWellCurrentGatherRate.enabled = true;
        oilWellMaxGatherRate.enabled = true;

        switch (CurrentBuildingModule.oilWellModule.currentGatherRateZone)
        {
            case OilField.GatheringRateZone.high:
                gatherRateColorImage.color = Color.green;
                break;
            case OilField.GatheringRateZone.low:
                gatherRateColorImage.color = new Color(0.2f, 0.3f, 0.4f);
                break;
            case OilField.GatheringRateZone.medium:
                gatherRateColorImage.color = Color.yellow;
                break;
            case OilField.GatheringRateZone.none:
                gatherRateColorImage.color = Color.red;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles changing building construction priority while the building is being built
    /// </summary>
    /// <param name="selection"></param>
    public void OnClickConstructionPrioirty(int selection)
    {
        // The int from the UI is cast straight to the priority enum with no range check.
        CurrentBuildingModule.constructionPrioirty = (BuildingModule.BuildingConstructionPrioirty)selection;
    }

    #endregion

    #region Power Grids

    public void ToggleAdditionalUIElements(bool status)
    {
        // Toggles the object two levels above powerNoToggleImage, which holds the power toggle.
        powerNoToggleImage.transform.parent.transform.parent.gameObject.SetActive(status);
        repairBuildingImage.gameObject.SetActive(status);
        destroyBuildingImage.gameObject.SetActive(status);
    }

    public void UpdatePowerGridUI(BuildingModule buildingModule)
    {
        // With no grid, shows fixed placeholder text and returns before any grid field is read.
        if (buildingModule.powerGridRef == null)
        {
            powerGridNameText.text = "NO GRID CONNECTED";
            powerGridOutputText.text = "N/A";
            powerGridDemandText.text = "N/A";
            return;
        }

        powerGridNameText.text = buildingModule.powerGridRef.powerGridName;
        // These labels are plain English strings and are not run through LocalizationManager.
        powerGridOutputText.text = "POWER OUTPUT: " + buildingModule.powerGridRef.totalGridPowerOutput.ToString();
        powerGridDemandText.text = "POWER DEMAND: " + buildingModule.powerGridRef.totalGridPowerDemand.ToString();
    }

    #endregion

    #region Submarine UI Button Actions
    /// <summary>
    /// Let's us destroy the selected submarine, much like destroying a building
    /// </summary>
    public void OnClickDestroySubmarine()
    {
        // Returns when no controllable unit is selected. Otherwise it destroys the selected unit
        // with the three flags as given and closes every panel.
        if(SceneReferenceController.SR.clickController.clickedControllableUnit == null) { return; }
        SceneReferenceController.SR.controllableUnitManager.DestroyControllableUnit(SceneReferenceController.SR.clickController.clickedControllableUnit, false, true, false);
        CloseAllPanels();
    }
    #endregion
}
