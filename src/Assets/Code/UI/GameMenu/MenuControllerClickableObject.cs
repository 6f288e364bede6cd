/*
 * Fills the clicked-object information panel for whatever the player selects: a crew member, a
 * controllable unit, an animal, a resource deposit, a building or a multi-selection. Each public
 * Set/Update method hides the controls that do not apply to its kind of object, writes localized
 * text and values, picks one of the main selection panels through SelectMainPanel, and usually
 * finishes with ResetBuildingButtons. Grid panels read totals from the building's power and oxygen
 * grid references. Crew assignment lists are rebuilt from the crew manager's full crew list each
 * time they refresh, and the role being filled decides the specialist filter and the highlighted
 * filter button.
 */
using Assets.Code.CrewManagement;
using Assets.Code.Environment.Structures;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.SimpleLocalization;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.Rendering;
using System;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise
{
    /// <summary>
    /// Picks one status message for a building. The checks run in a fixed priority, so when several
    /// problems apply only the first is shown: oxygen, then power, then crew, then non-functional,
    /// then integrity degradation, then active. A switched-off building shows the inactive text
    /// regardless of its other state.
    /// </summary>
    private void CheckBuildingStatus(BuildingModule buildingModule)
    {
        if (buildingModule.BuildingActivityToggle)
        {
            // Missing oxygen is reported only when the building has no oxygen generator module of
            // its own.
            if (buildingModule.CurrentOxygen == 0 && buildingModule.requiresOxygen && buildingModule.oxygenGeneratorModule == null)
            {
                buildingStatusText.text = LocalizationManager.Localize("_BuildingRequiresOxygen");
            }
            else if (buildingModule.CurrentPower == 0 && buildingModule.requiresPower)
            {
                buildingStatusText.text = LocalizationManager.Localize("_BuildingRequiresPower");
            }
            else if (buildingModule.allWorkplaceCrew.Count <= 0 && buildingModule.RequiresCrew && !buildingModule.habitationModule)
            {
                buildingStatusText.text = LocalizationManager.Localize("_BuildingRequiresCrew");
            }
            else if (!buildingModule.FullyFunctional)
            {
                buildingStatusText.text = LocalizationManager.Localize("_BuildingInactive");
            }
            else if (buildingModule.alwaysDegradeIntegrity)
            {
                buildingStatusText.text = "IM BURNING";
            }
            else
            {
                buildingStatusText.text = LocalizationManager.Localize("_BuildingActive");
            }
        }
        else
        {
            buildingStatusText.text = LocalizationManager.Localize("_BuildingInactive");
        }
    }

    /// <summary>
    /// Shows the panel for one crew member. The crew is stored in currentCrewModule before the
    /// vitals loop, because that loop reads vital values from the field rather than from the
    /// parameter.
    /// </summary>
    public void UpdateClickedObjectPanel(Crew currentCrew)
    {
        buildingIntegrityObject.SetActive(false);
        powerOnButton.SetActive(false);
        powerOffButton.SetActive(false);
        ToggleAdditionalUIElements(false);

        tabParentPanel.SetActive(false);
        currentCrewModule = currentCrew;
        SelectMainPanel(mainSelectionPanels[1]);
        destroyBuildingButton.gameObject.SetActive(false);
        repairBuildingButton.gameObject.SetActive(false);

        UpdateCrewDescription(currentCrew);
        UpdateCrewStatusRole(currentCrew);

        buildingEfficiencyGameObject.SetActive(false);
        crewImage.sprite = SceneReferenceController.SR.crewManager.allCrewSprites[currentCrew.crewSpriteIndex];
        generalNameText.text = currentCrew.crewFirstName + " " + currentCrew.crewLastName;
        generalDescriptionText.gameObject.SetActive(true);
        generalDescriptionText.text = currentCrew.crewDescription;
        crewStatusText.text = SetCrewStatus(currentCrew);
        // The job line prefers the building the crew is in, then the one they are heading to, and
        // falls back to the searching text when neither is set.
        if (currentCrew.currentBuildingModule != null)
        {
            crewJobText.text = LocalizationManager.Localize(currentCrew.currentBuildingModule.objectName);
        }
        else if (currentCrew.destinationBuildingModule != null)
        {
            crewJobText.text = LocalizationManager.Localize(currentCrew.destinationBuildingModule.objectName);
        }
        else
        {
            crewJobText.text = LocalizationManager.Localize("_CrewSearchingText");
        }
        // Each vital UI element i takes its icon and name from vitalDefinitions[i], but its value
        // from vitalValues[i + 1], so element 0 reads vitalValues[1]. Both lists need at least as
        // many entries as there are UI elements (plus one for values).
        for (int i = 0; i < allCrewVitalUIElements.Count; i++)
        {
            allCrewVitalUIElements[i].vitalImage.overrideSprite = ImageForVital(SceneReferenceController.SR.crewManager.vitalDefinitions[i].id);
            allCrewVitalUIElements[i].name = LocalizationHelper.TryToLocalize(SceneReferenceController.SR.crewManager.vitalDefinitions[i].name);
            allCrewVitalUIElements[i].vitalNameText.text = LocalizationHelper.TryToLocalize(SceneReferenceController.SR.crewManager.vitalDefinitions[i].name);
            // The slider value is rounded to a whole number first, so the amount text below shows
            // an integer, e.g. 72.6 becomes 73.
            allCrewVitalUIElements[i].vitalSlider.value = Mathf.RoundToInt(currentCrewModule.vitalValues[i + 1].currentValue);
            allCrewVitalUIElements[i].vitalCurrentAmountText.text = allCrewVitalUIElements[i].vitalSlider.value.ToString();
        }

        // Only the first genome effect is shown, as its resource effect, a space, its multiplier
        // and a percent sign; with no effects the trait text is cleared.
        if (currentCrew.genomeEffects.Count > 0)
        {
            crewTraitText.text = currentCrew.genomeEffects[0].resourceEffect.ToString() + " " + currentCrew.genomeEffects[0].effectMultiplier.ToString() + "%";
        }
        else
        {
            crewTraitText.text = "";
        }

        ResetBuildingButtons();
    }

    /// <summary>
    /// Maps a vital definition id to its icon: ids 1 to 4 have dedicated sprites, and any other id
    /// falls back to the generic icon.
    /// </summary>
    private Sprite ImageForVital(int id)
    {
        switch (id)
        {
            case 1:
                return vitalIconHealth;
            case 2:
                return vitalIconHunger;
            case 3:
                return vitalIconOxygen;
            case 4:
                return vitalIconSanity;
            default:
                return vitalIconGeneric;
        }
    }

    /// <summary>
    /// Shows the panel for a controllable unit. The search features and crew list start hidden and
    /// are switched back on only by the branch for the unit's type.
    /// </summary>
    public void SetControllableUnitText(ControllableUnit controllableUnit)
    {
        allAvailableCrewGameObject.SetActive(false);
        droneSearchFeatures.SetActive(false);
        // Lit units are shown as low risk and unlit ones as high risk.
        if (controllableUnit.IsLit)
        {
            droneRiskText.text = LocalizationManager.Localize("_ControllableUnitLowRiskText");
        }
        else
        {
            droneRiskText.text = LocalizationManager.Localize("_ControllableUnitHighRiskText");
        }

        buildingEfficiencyGameObject.SetActive(false);
        tabParentPanel.SetActive(false);
        ResetBuildingButtons();
        generalNameText.text = LocalizationManager.Localize(controllableUnit.objectName);
        destroyBuildingButton.gameObject.SetActive(false);
        repairBuildingButton.gameObject.SetActive(false);
        buildingIntegrityObject.SetActive(true);
        buildingIntegrityText.text = controllableUnit.Integrity.ToString() + "%";
        buildingIntegritySlider.value = controllableUnit.Integrity;
        generalDescriptionText.text = LocalizationManager.Localize(controllableUnit.objectDescription);
        generalDescriptionText.gameObject.SetActive(false);
        SelectMainPanel(mainSelectionPanels[2]);

        // The unit's current state produces the description text, which is stored back on the unit
        // before being displayed.
        controllableUnit.StateDescription = controllableUnit.CurrentState.SetControllableUnitText(controllableUnit);
        droneStatus.text = controllableUnit.StateDescription;
        droneDescriptionText.text = "";

        // A NULL submarine type is treated as the hunting drone: it gets the genome search header
        // and the search area button, whose state is the inverse of whether the hunting module is
        // already hunting.
        if (controllableUnit.submarineType == SubmarineType.NULL)
        {
            subDropDownHeader.text = LocalizationManager.Localize("_ControllableUnitSearchByGenomeHeaderText");
            droneDescriptionText.text = LocalizationManager.Localize("_ControllableUnitHuntingDroneDescriptionText");
            droneSearchFeatures.SetActive(true);
            subSearchCategoriesPanel.SetActive(true);
            ToggleSearchAreaButton(!controllableUnit.huntingSubmarineModule.hunting);
        }
        else if (controllableUnit.submarineType == SubmarineType.Exploration)
        {
            droneDescriptionText.text = LocalizationManager.Localize("_ControllableUnitSubmarineDescriptionText");
            droneSearchFeatures.SetActive(false);
            subSearchCategoriesPanel.SetActive(false);
        }
        else if (controllableUnit.submarineType == SubmarineType.Mining)
        {
            subDropDownHeader.text = LocalizationManager.Localize("_ControllableUnitSearchByResourceHeaderText");
            droneDescriptionText.text = LocalizationManager.Localize("_ControllableUnitMiningDroneDescriptionText");
            // The resource lens is switched on for mining drones only when it is not already
            // active, since ToggleResourceLens flips the lens and would otherwise turn it off.
            if (!SceneReferenceController.SR.lensController.resourceLensActive)
            {
                SceneReferenceController.SR.menuController.menuControllerLenses.ToggleResourceLens();
            }
        }
        // The held-resources panel is switched on here only for types other than NULL and
        // Exploration; this method never switches it off.
        if (controllableUnit.submarineType != SubmarineType.NULL && controllableUnit.submarineType != SubmarineType.Exploration)
        {
            resourcesHeldPanel.SetActive(true);
        }
        // All resource listings are hidden first, then at most the first listing is reused, so
        // only the first held resource is ever shown.
        for (int i = 0; i < allResourceListingBehaviours.Count; i++)
        {
            allResourceListingBehaviours[i].gameObject.SetActive(false);
        }
        if (controllableUnit.allHoldingResources.Count > 0)
        {
            allResourceListingBehaviours[0].gameObject.SetActive(true);
            allResourceListingBehaviours[0].resourceNameText.text = LocalizationManager.Localize(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(controllableUnit.allHoldingResources[0].resourceType)].localizationKey);
            allResourceListingBehaviours[0].resourceAmountText.text = controllableUnit.allHoldingResources[0].amount.ToString();
        }
        // A captured fish overwrites listing 0, replacing any held resource with the animal's name
        // and a blank amount.
        if (controllableUnit.huntingSubmarineModule != null && controllableUnit.huntingSubmarineModule.fishCaptured)
        {
            allResourceListingBehaviours[0].gameObject.SetActive(true);
            allResourceListingBehaviours[0].resourceNameText.text = LocalizationManager.Localize(controllableUnit.huntingSubmarineModule.targetAnimal.animalDefinition.GetNameLocalisationKey());
            allResourceListingBehaviours[0].resourceAmountText.text = "";
        }
    }

    /// <summary>
    /// Shows the panel for an animal. Name, description, icon and rarity are all read from the
    /// definition of the animal instance.
    /// </summary>
    public void SetClickedAnimalText(AnimalDefinition animalClickableObject, AnimalInstance animal)
    {
        allAvailableCrewGameObject.SetActive(false);
        tabParentPanel.SetActive(false);
        buildingEfficiencyGameObject.SetActive(false);
        ResetBuildingButtons();

        generalNameText.text = LocalizationManager.Localize(animal.animalDefinition.GetNameLocalisationKey());
        generalDescriptionText.text = LocalizationManager.Localize(animal.animalDefinition.GetDescriptionKey());
        destroyBuildingButton.gameObject.SetActive(false);
        repairBuildingButton.gameObject.SetActive(false);
        buildingIntegrityObject.SetActive(false);

        fishIconImage.sprite = animal.animalDefinition.GetAnimalImage();
        rarityType.text = LocalizationManager.Localize(animal.animalDefinition.GetAnimalRarityString());
        SelectMainPanel(mainSelectionPanels[2]);
    }

    /// <summary>
    /// Destroys every spawned drone slot and then empties the list, so it keeps no references to
    /// destroyed objects. Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    private void ClearDroneReassignmentUI()
    {
        for (int i = 0; i < activeDroneSlots.Count; i++)
        {
            Destroy(activeDroneSlots[i]);
        }
        activeDroneSlots.Clear();
    }

    /// <summary>
    /// Resets every sub build entry to not-selected, then updates only the entry at the module's
    /// vehicleTypeToSpawn index, which must be a valid index into buildSubs.
    /// </summary>
    public void SetDroneUI(VehicleManufacturingModule vehicleManufacturingModule)
    {
        for (int i = 0; i < buildSubs.Count; i++)
        {
            buildSubs[i].NotSelectedForConstruction();
        }
        // A module already producing shows its construction progress; an idle one gets the
        // start-construction state.
        if (vehicleManufacturingModule.isProducing)
        {
            buildSubs[vehicleManufacturingModule.vehicleTypeToSpawn].ShowConstruction();
        }
        else
        {
            buildSubs[vehicleManufacturingModule.vehicleTypeToSpawn].StartConstruction();
        }
    }

    /// <summary>
    /// Progress updates are drawn only while the producing module's building is the one currently
    /// clicked; for any other building every build entry is marked complete instead.
    /// </summary>
    public void DroneProductionUI(VehicleManufacturingModule vehicleManufacturingModule, float productionTime, float currentTime)
    {
        if (vehicleManufacturingModule.buildingModule == SceneReferenceController.SR.clickController.ClickedBuildingModule)
        {
            SetDroneUI(vehicleManufacturingModule);
            // The ratio is scaled to a percentage and divided back, so the slider receives a
            // fraction: 30 of 120 seconds gives 25, then 0.25. A productionTime of zero gives a
            // non-finite float rather than an exception.
            float percentage = currentTime / productionTime * 100;
            buildSubs[vehicleManufacturingModule.vehicleTypeToSpawn].UpdateConstructionSlider(percentage / 100);
        }
        else
        {
            CompleteDroneProduction();
        }
    }

    public void CompleteDroneProduction()
    {
        for (int i = 0; i < buildSubs.Count; i++)
        {
            buildSubs[i].ConstructionComplete();
        }
    }

    public void DisplayHabitatPanel(Habitat habitat)
    {
        selectedObjectUI.UpdateObjectUI(habitat);
    }

    /// <summary>
    /// Shows the panel for a resource deposit. Large and small deposits use different title keys,
    /// each formatted with the resource's localized name looked up through the prefab manager.
    /// </summary>
    public void SetResourceText(Resource currentResource)
    {
        allAvailableCrewGameObject.SetActive(false);
        tabParentPanel.SetActive(false);
        if (currentResource.isLargeResourceDeposit)
        {
            generalNameText.text = LocalizationManager.Localize("_ResourceExtractionText", LocalizationManager.Localize(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentResource.resourceType)].localizationKey));
        }
        else
        {
            generalNameText.text = LocalizationManager.Localize("_SmallDepositText", LocalizationManager.Localize(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentResource.resourceType)].localizationKey));
        }
        destroyBuildingButton.gameObject.SetActive(false);
        repairBuildingButton.gameObject.SetActive(false);

        buildingEfficiencyGameObject.SetActive(false);
        buildingIntegrityObject.SetActive(false);
        // The amount text is visible only while the deposit holds more than zero, which also hides
        // the infinite label on an empty deposit.
        if (currentResource.ResourceAmount > 0)
        {
            resourceAmountText.gameObject.SetActive(true);
        }
        else
        {
            resourceAmountText.gameObject.SetActive(false);
        }

        // Only Fuel and Ore set the category text; other categories leave whatever text was there
        // before.
        if (currentResource.resourceCategory == ResourceCategory.Fuel)
        {
            resourceCategoryText.text = LocalizationManager.Localize("_ResourceCategoryFuelText");
        }
        else if (currentResource.resourceCategory == ResourceCategory.Ore)
        {
            resourceCategoryText.text = LocalizationManager.Localize("_ResourceCategoryOreText");
        }
        generalDescriptionText.text = LocalizationManager.Localize(currentResource.objectDescription);
        // The rarity enum value is used directly as an index into resourceRarityTypeKeys, so the
        // key array must follow the enum's order.
        rarityText.text = LocalizationManager.Localize(resourceRarityTypeKeys[(int)currentResource.rarity]);
        if (currentResource.isInfiniteDeposit)
        {
            resourceAmountText.text = "INFINITE";
        }
        else
        {
            resourceAmountText.text = currentResource.ResourceAmount.ToString();
        }
        SelectMainPanel(mainSelectionPanels[2]);
        ResetBuildingButtons();
    }

    /// <summary>
    /// Only resets the building buttons; the building argument is not read.
    /// </summary>
    public void SetPowerGeneratorText(BuildingModule currentBuildingModule)
    {
        ResetBuildingButtons();
    }

    /// <summary>
    /// Only resets the building buttons; the building argument is not read.
    /// </summary>
    public void SetOxygenGeneratorText(BuildingModule currentBuildingModule)
    {
        ResetBuildingButtons();
    }

    /// <summary>
    /// Hides each item rather than destroying it, so the objects can be reused by a later refill.
    /// </summary>
    public void ClearScrollViewItems(List<GameObject> gameObjects)
    {
        for (int i = 0; i < gameObjects.Count; i++)
        {
            gameObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Fills the central hub with its power and oxygen grid totals. Each grid is labelled by the
    /// last character of its name, so a name ending in "2" shows "2"; an empty name throws, because
    /// [^1] needs at least one character.
    /// </summary>
    public void UpdateCentralHubPanel(BuildingModule buildingModule)
    {
        var fullPowerGridName = buildingModule.powerGridRef.powerGridName;
        centralHubPowerGrid.text = fullPowerGridName[^1].ToString();
        centralHubPowerSupply.text = buildingModule.powerGridRef.totalGridPowerOutput.ToString();
        centralHubPowerDemand.text = buildingModule.powerGridRef.totalGridPowerDemand.ToString();

        // The same local is reused to hold the oxygen grid name.
        fullPowerGridName = buildingModule.oxygenGridRef.OxygenGridName;
        centralHubOxygenGrid.text = fullPowerGridName[^1].ToString();
        centralHubOxygenSupply.text = buildingModule.oxygenGridRef.totalOxygenOutput.ToString();
        centralHubOxygenDemand.text = buildingModule.oxygenGridRef.totalOxygenDemand.ToString();
    }

    /// <summary>
    /// Fills the power generator panel. A fully functional generator shows its fuel details;
    /// otherwise the fuel fields show NA and the output figure is written instead.
    /// </summary>
    private void UpdatePowerGeneratorPanel(object sender, BuildingModule currentBuilding)
    {
        if (currentBuilding.FullyFunctional)
        {
            powerResourceName.text = LocalizationManager.Localize("_" + currentBuilding.powerGeneratorModule.resourceType.ToString() + "Resource");
            var (consumptionRate, burnDuration) = currentBuilding.powerGeneratorModule.GetFuelConsumptionInfo();
            // int.MinValue is the value that means no consumption figure, shown as NA; any other
            // rate is shown negated, e.g. 5 becomes "-5 Daily".
            string resConsumedText = consumptionRate == int.MinValue ? "NA" : $"-{consumptionRate} Daily";
            resourceConsumed.text = resConsumedText;
            // A burn duration above 1 uses the plural hours key; 1 or less, including 0, uses the
            // single-hour key.
            string timeAbbreviation = (burnDuration > 1) ? "_HoursAbbrevText" : "_1HourAbbrevText";
            burnTime.text = LocalizationManager.Localize(timeAbbreviation, burnDuration);
            powerResourceImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentBuilding.powerGeneratorModule.resourceType)].resourceSprite;
        }
        else
        {
            powerOutput.text = currentBuilding.powerGeneratorModule.PowerOutput.ToString();
            powerResourceName.text = "NA";
            resourceConsumed.text = "NA";
            burnTime.text = LocalizationManager.Localize("_HoursAbbrevText", "NA");
            powerResourceImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentBuilding.powerGeneratorModule.resourceType)].resourceSprite;

        }

        // Grid details come from the building's grid reference and are labelled by the grid name's
        // last character, as in the central hub panel.
        var fullPowerGridName = currentBuilding.powerGridRef.powerGridName;
        powerGrid.text = fullPowerGridName[^1].ToString();
        powerGridOutput.text = currentBuilding.powerGridRef.totalGridPowerOutput.ToString();
        powerGridDemand.text = currentBuilding.powerGridRef.totalGridPowerDemand.ToString();

        SetPowerGeneratorText(currentBuilding);
    }

    /// <summary>
    /// Reads current power and demand from the building's own grid module, not the grid reference
    /// totals used by the generator panel.
    /// </summary>
    private void UpdatePowerGridPanel(BuildingModule currentBuilding)
    {
        powerGridOutput.text = currentBuilding.powerGridModule.gridCurrentPower.ToString();
        powerGridDemand.text = currentBuilding.powerGridModule.gridCurrentDemand.ToString();
    }

    /// <summary>
    /// Switches between the biomass generator panel and the fauna harvester panel. The harvester
    /// panel is hidden first, so only the branch that applies switches one panel back on.
    /// </summary>
    private void UpdateFaunaHarvesterUI(BuildingModule bm)
    {
        SceneReferenceController.SR.menuController.menuControllerManufacturing.faunaHarvesters.ActivateTertiaryPanel(false);
        if (bm.buildingType == BuildingTypesEnum.BiomassGenerator)
        {
            biomassGeneratorUI.ToggleBiomassPanel(true);
            SceneReferenceController.SR.menuController.menuControllerManufacturing.faunaHarvesters.ActivateTertiaryPanel(false);
            biomassGeneratorUI.UpdateBiomassUI(bm);
        }
        else
        {
            biomassGeneratorUI.ToggleBiomassPanel(false);
            SceneReferenceController.SR.menuController.menuControllerManufacturing.faunaHarvesters.ActivateTertiaryPanel(true);
            // For buildings other than the biomass generator, the harvester UI computes its own
            // building status text.
            menuController.menuControllerManufacturing.faunaHarvesters.CheckBuildingStatus(bm);
        }
    }


    /// <summary>
    /// Shows one name button per selected unit. The selection can be no longer than
    /// multiselectNameButtons, and a null entry still shows its button but keeps that button's
    /// previous text.
    /// </summary>
    public void SetMultiselectText(List<ControllableUnit> selectedCrew)
    {
        ResetBuildingButtons();
        for (int i = 0; i < multiselectNameButtons.Count; i++)
        {
            multiselectNameButtons[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < selectedCrew.Count; i++)
        {
            multiselectNameButtons[i].gameObject.SetActive(true);
            if (selectedCrew[i] != null)
            {
                 multiselectNameTexts[i].text = selectedCrew[i].objectName;
            }
        }
    }
    public void MarkAnimalForCapture()
    {
    }

    /// <summary>
    /// Returns true only when curr is strictly greater than prev; equal values give false.
    /// </summary>
    public bool CheckIfHigher(float prev, float curr)
    {
        if (curr > prev) return true;
        return false;
    }

    /// <summary>
    /// Rebuilds the building's crew listing. Prisoner roles are left out of the role list. Ordinary
    /// buildings fill one slot per remaining role and disable the rest, so there must be no more
    /// roles than slots.
    /// </summary>
    public void UpdateBuildingCrewInternalScrollView()
    {
        internalCrewListingInventory.inventoryBase.ClearInventory();
        if (CurrentBuildingModule != null)
        {
            List<BuildingRole> buildingSpecificRoles = CurrentBuildingModule.buildingRoles.Where(x => x.roleType != RoleType.Prisoner).ToList();

            if (CurrentBuildingModule.buildingType != BuildingTypesEnum.CentralHub)
            {
                for (int i = 0; i < buildingSpecificRoles.Count; i++)
                {
                    internalCrewSlots[i].ChangeCrewSlots(ref buildingSpecificRoles, i);
                }
                for (int i = buildingSpecificRoles.Count; i < internalCrewSlots.Count; i++)
                {
                    internalCrewSlots[i].DeactivateCrewSlots();
                    internalCrewSlots[i].isAssigned = false;
                }
                internalCrewListingInventory.CreateInventory(buildingSpecificRoles);
            }
            else
            {
                buildingSpecificRoles = CurrentBuildingModule.buildingRoles.Where(x => x.crewMemberInRole != null).ToList();
                internalCrewListingInventory.CreateInventory(buildingSpecificRoles);
                for (int i = 0; i < internalCrewSlots.Count; i++)
                {
                    internalCrewSlots[i].DeactivateCrewSlots();
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the external crew list, then clears the highlight on every sorting button and
    /// locks it on the chosen one; sortingType must be a valid index into allCrewSortingTypes.
    /// </summary>
    public void OnClickCycleSort(int sortingType)
    {
        UpdateAllExternalCrewScrollView(CurrentBuildingModule);
        for (int i = 0; i < allCrewSortingTypes.Count; i++)
        {
            allCrewSortingTypes[i].DeactivateAndUnlockHighlight();
        }
        allCrewSortingTypes[sortingType].ActivateAndLockHighlight();
    }

    /// <summary>
    /// Rebuilds the list of crew who can be assigned: everyone in the crew manager's list who is
    /// not already in this building's workplace crew. The header shows employed crew over total
    /// crew, e.g. "7/12".
    /// </summary>
    public void UpdateAllExternalCrewScrollView(BuildingModule currentBuildingModule)
    {
        externalCrewListingInventory.inventoryBase.ClearInventory();

        var employedCrewAmount = SceneReferenceController.SR.crewManager.GetEmployedCrewAmount();
        employedCrewAmountText.text = employedCrewAmount.ToString() + "/" + SceneReferenceController.SR.crewManager.allCrew.Count.ToString();

        allAvailableCrew.Clear();
        allAvailableCrewScrollViewItems.Clear();

        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            if (!currentBuildingModule.allWorkplaceCrew.Contains(SceneReferenceController.SR.crewManager.allCrew[i]))
            {
                allAvailableCrew.Add(SceneReferenceController.SR.crewManager.allCrew[i]);
            }
        }

        // Dropdown labels are relocalized on every refresh, so crewFilterLocalisation needs an
        // entry for each option and for the selected value.
        for (int i = 0; i < crewFilter.options.Count; i++)
        {
            crewFilter.options[i].text = LocalizationManager.Localize(crewFilterLocalisation[i]);
        }
        crewFilter.captionText.text = LocalizationManager.Localize(crewFilterLocalisation[crewFilter.value]);
        // With no role to fill, the available crew list is built but no specialist list is
        // populated.
        if (buildingRoleToFill != null)
        {
            // The required specialist type picks a specialist index and a filter button index. The
            // button index is one higher than the specialist index except for Any (-1 and 0) and
            // Basic (4 and 5); e.g. Scientist uses 1 and 2. Unknown types fall back to the
            // Generalist pair.
            switch (buildingRoleToFill.specialistTypeRequired)
            {
                case CrewSpecialistType.Any:
                    PopulateSpecialistInventory(-1, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(0);
                    break;

                case CrewSpecialistType.Basic:
                    PopulateSpecialistInventory(4, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(5);
                    break;

                case CrewSpecialistType.Generalist:
                    PopulateSpecialistInventory(0, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(1);
                    break;

                case CrewSpecialistType.Scientist:
                    PopulateSpecialistInventory(1, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(2);
                    break;

                case CrewSpecialistType.Engineer:
                    PopulateSpecialistInventory(2, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(3);
                    break;

                case CrewSpecialistType.Explorer:
                    PopulateSpecialistInventory(3, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(4);
                    break;

                default:
                    PopulateSpecialistInventory(0, buildingRoleToFill);
                    crewAssignmentExternal.ActivateButtonHighlightOnSelect(1);
                    break;
            }
        }
    }

    /// <summary>
    /// Refreshes the crew list with the current dropdown filter, but only while a building is
    /// selected.
    /// </summary>
    public void ApplyDropdownFilter()
    {
        if (CurrentBuildingModule != null)
        {
            UpdateAllExternalCrewScrollView(CurrentBuildingModule);
        }
    }

    /// <summary>
    /// Marks or unmarks the specialist crew entry at index as key crew; an index at or past the end
    /// of the list is ignored.
    /// </summary>
    public void HighlightCrewInExternalList(int index, bool highlight = true)
    {
        if (SpecialistCrewList.Count > index)
        {
            SpecialistCrewList[index].isKeyCrew = highlight;
        }
    }
}
