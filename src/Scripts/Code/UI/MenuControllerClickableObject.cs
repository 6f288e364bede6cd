/*
 * Drives the action side of the clicked-object panel: the submarine search list of lit resource
 * types, building power toggling and status text, hospital and stabiliser inventory refreshes,
 * mining relay submarine assignment, and the brig's prisoner slots. Most methods act on the
 * selected building through CurrentBuildingModule and reach other systems through
 * SceneReferenceController.SR. Mining relay handlers share one pattern: pick a submarine, change
 * its assignment on a relay module, call CheckAssignedSubmarines, then refresh labels and buttons.
 * Brig handlers share currentlySelectedBrigSlot and currentHoveredBrigSlot, where -1 means none.
 * They index PrisonerUISlots, brigmodule.CrewInBrig and the Prisoner-role entries of buildingRoles
 * with the same slot number, so those three must line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine.UIElements.Experimental;
using Unity.AI.Navigation;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise {
    /// <summary>
    /// Does nothing unless the clicked controllable unit has a mining submarine module. Otherwise
    /// it collects the resource type of every lit resource, drops Oil and builds subSearchInventory
    /// from what remains.
    /// </summary>
    public void PopulateSubSearchList() {
        if (SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule != null) {
            SceneReferenceController.SR.resourceManager.GetLitResources();
            for (int i = 0; i < SceneReferenceController.SR.resourceManager.litResources.Count; i++) {
                litResourceTypes.Add(SceneReferenceController.SR.resourceManager.litResources[i].resourceType);
            }
            // Distinct collapses duplicate types. The list is not cleared in this method, so
            // entries left from earlier calls are merged here too. Example: lit resources Iron,
            // Iron, Oil give [Iron, Oil], and the Oil step below leaves [Iron].
            litResourceTypes = litResourceTypes.Distinct().ToList();
            if (litResourceTypes.Contains(ResourceType.Oil)) {
                // After Distinct there is at most one Oil entry, so a single Remove takes it out
                // completely.
                litResourceTypes.Remove(ResourceType.Oil);
            }
            // The resource-list flag is set before CreateInventory builds the entries from the
            // type list.
            subSearchInventory.isResourceList = true;
            subSearchInventory.CreateInventory(litResourceTypes);
        }
    }

    public void ToggleSearchAreaButton(bool toggle) {
        searchAreaButtonImage.SetActive(toggle);
    }

    /// <summary>
    /// Both panels flip together, so they stay opposite only if they started opposite;
    /// ResetResourceHeldList restores that pairing. The search list is rebuilt each time the
    /// categories panel becomes visible, not when it hides.
    /// </summary>
    public void ToggleResourcesHeldList() {
        resourcesHeldPanel.SetActive(!resourcesHeldPanel.activeSelf);
        droneSearchCategoriesPanel.SetActive(!droneSearchCategoriesPanel.activeSelf);

        if (droneSearchCategoriesPanel.activeSelf) {
            PopulateSubSearchList();
        }
    }

    /// <summary>
    /// Forces the default pairing of held list shown and categories hidden, so the next
    /// ToggleResourcesHeldList call shows the categories and populates the search list.
    /// </summary>
    public void ResetResourceHeldList() {
        resourcesHeldPanel.SetActive(true);
        droneSearchCategoriesPanel.SetActive(false);
    }

    public void OnClickPowerToggle(bool active) {
        // Falls back to the building selected for repair when no building is current, so the power
        // buttons still act on a building opened through the repair path.
        if (CurrentBuildingModule == null) {
            CurrentBuildingModule = selectedBuildingModuleForRepair;
        }

        // The manual power-down flag is the inverse of the requested state: switching on clears
        // it, switching off sets it.
        CurrentBuildingModule.buildingManuallyPoweredDown = !active;
        BuildingTogglePower(currentBuildingModule, active);
    }

    /// <summary>
    /// A destroyed building only raises the damaged alert and nothing else changes. Any other
    /// building has its activity toggled and its on/off buttons swapped, and on power-down its
    /// function components are told, its crew is removed and a negative floating number is shown.
    /// </summary>
    public void BuildingTogglePower(BuildingModule currentBuildingModule, bool active) {
        if (currentBuildingModule.currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.Destroyed) {
            currentBuildingModule.ToggleActivity(active, true);
            TogglePowerButtons(active);
            if (!active) {
                // Function components are notified only on power-down, and each receives false.
                for (int i = 0; i < currentBuildingModule.FunctionComponents.Length; i++) {
                    currentBuildingModule.FunctionComponents[i].OnManualPowerToggle(active);
                }

                SceneReferenceController.SR.crewManager.crewAssignmentManager.RemoveAllCrewFromBuilding(currentBuildingModule, false);

                // The power generator is checked first, so a building with both generator modules
                // shows only the power loss. Example: remainingPowerOutput of 12 shows -12 on the
                // power stat.
                if (currentBuildingModule.powerGeneratorModule) {
                    SceneReferenceController.SR.menuController.menuControllerHUD.powerStatUIItem.RequestFloatingNumber(-currentBuildingModule.powerGeneratorModule.remainingPowerOutput);
                }
                else if (currentBuildingModule.oxygenGeneratorModule) {
                    SceneReferenceController.SR.menuController.menuControllerHUD.oxygenStatUIItem.RequestFloatingNumber(-currentBuildingModule.oxygenGeneratorModule.oxygenRemaining);
                }
            }

            // The crew scroll view is refreshed after any crew removal above, so it reflects the
            // new assignment.
            UpdateBuildingCrewInternalScrollView();
            return;
        }

        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_AlertBuildingDamagedText"), OutcomePanels.Invalid);
    }

    /// <summary>
    /// Four combinations of the two flags map to four status texts. Only operable without hull
    /// damage uses colour index 0; every other case uses index 1, so both colour arrays need at
    /// least two entries. With the default arguments the not-fully-functional text is shown.
    /// </summary>
    public void ToggleBuildingOperability(bool isOperable = false, bool isHullDamageOn = false) {
        buildingOperableImage.gameObject.SetActive(true);
        if (isOperable && !isHullDamageOn) {
            buildingOperableText.text = LocalizationManager.Localize("_BuildingFullyFunctional");
            buildingOperableText.color = operableTextColours[0];
            buildingOperableImage.color = operableImageColours[0];
        }
        else if (isOperable && isHullDamageOn) {
            buildingOperableText.text = LocalizationManager.Localize("_BuildingActiveOverheating");
            buildingOperableText.color = operableTextColours[1];
            buildingOperableImage.color = operableImageColours[1];
        }
        else if (!isOperable && isHullDamageOn) {
            buildingOperableText.text = LocalizationManager.Localize("_BuildingNotActiveOverheating");
            buildingOperableText.color = operableTextColours[1];
            buildingOperableImage.color = operableImageColours[1];
        }
        else {
            buildingOperableText.text = LocalizationManager.Localize("_BuildingNotFullyFunctional");
            buildingOperableText.color = operableTextColours[1];
            buildingOperableImage.color = operableImageColours[1];
        }
    }

    /// <summary>
    /// Shows or hides both power buttons at once, unlike TogglePowerButtons, which keeps exactly
    /// one of them visible.
    /// </summary>
    private void EnableDisablePowerButton(bool toggle) {
        powerOffButton.SetActive(toggle);
        powerOnButton.SetActive(toggle);
    }

    private void TogglePowerButtons(bool toggle) {
        powerOnButton.SetActive(toggle);
        powerOffButton.SetActive(!toggle);
    }

    /// <summary>
    /// Panels close only when the given point of interest is the one currently clicked; changes to
    /// any other point of interest leave the UI open.
    /// </summary>
    public void CheckActivePOIUI(PointOfInterest pointOfInterest) {
        if (pointOfInterest == SceneReferenceController.SR.clickController.clickedPointOfInterest) {
            CloseAllPanels();
        }
    }

    public void UpdateHospitalUI() {
        // Shown as patients over beds, with the bed count taken from the number of secondary
        // building roles. Example: 2 patients and 4 secondary roles show "2/4".
        assignedAvailableHospitalBeds.text = CurrentBuildingModule.medicalBayModule.patientsInHospital.Count.ToString() + "/" + CurrentBuildingModule.secondaryBuildingRoles.Count.ToString();
        // The patient inventory is cleared and rebuilt from the current patient list on every
        // call.
        hospitalPatientInventory.inventoryBase.ClearInventory();
        hospitalPatientInventory.CreateInventory(CurrentBuildingModule.medicalBayModule.patientsInHospital);
    }

    public void UpdateStabiliserUI() {
        // The stabiliser reference is assigned before the habitat entries are created from its
        // area-of-effect habitats.
        stabiliserSpeciesInventory.stabiliser = CurrentBuildingModule.stabiliserModule;
        stabiliserSpeciesInventory.inventoryBase.ClearInventory();
        List<Habitat> habitats = CurrentBuildingModule.stabiliserModule.aoeHabitats;
        stabiliserSpeciesInventory.CreateInventory<Habitat>(habitats);

        if (CurrentBuildingModule.attachmentModules.Count > 0) {
            RestoratorModule restoratorModule = CurrentBuildingModule.attachmentModules[0].gameObject.GetComponent<RestoratorModule>();
            if (restoratorModule != null) {
                float timeRemainingRate = restoratorModule.timeRemaining;
            }
        }

        // The slider is refreshed last, from the same stabiliser module the habitats came from.
        stabiliserUI.UpdateSliderUI(CurrentBuildingModule.stabiliserModule);
    }

    /// <summary>
    /// Every submarine that has a mining module and no target resource is assigned to the resource
    /// of listing index. Submarines already mining something are left alone.
    /// CheckAssignedSubmarines runs after each single assignment. index must be valid for
    /// miningRelayListings.
    /// </summary>
    public void AssignAllAvailableSubsToResource(int index) {
        List<ControllableUnit> subs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList();
        if (subs.Count <= 0) { return; }

        for (int i = 0; i < subs.Count; i++) {
            if (subs[i].miningSubmarineModule.targetResourceToMine == null) {
                CurrentBuildingModule.miningRelayModule.AssignMiningSubmarineToResource(subs[i], CurrentBuildingModule.miningRelayModule.miningRelayListings[index].resource);
                CurrentBuildingModule.miningRelayModule.CheckAssignedSubmarines();
            }
        }
    }

    public void UnassignAllSubsFromResource(int index) {
        List<ControllableUnit> subs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList();
        if (subs.Count <= 0) return;

        // Walks the submarines from the end and unassigns only those whose target is the listing's
        // resource: first from the relay, then from the resource.
        for (int i = subs.Count - 1; i >= 0; i--) {
            if (subs[i].miningSubmarineModule.targetResourceToMine != null) {
                if (subs[i].miningSubmarineModule.targetResourceToMine == CurrentBuildingModule.miningRelayModule.miningRelayListings[index].resource) {
                    // The submarine's relay is read before UnassignFromMiningRelay runs, so the
                    // flag passed on reflects whether it had a relay before this step.
                    MiningRelayModule relayModule = subs[i].miningSubmarineModule.targetMiningRelayModule;
                    CurrentBuildingModule.miningRelayModule.UnassignFromMiningRelay(subs[i]);
                    CurrentBuildingModule.miningRelayModule.UnassignMiningSubmarineFromResource(subs[i], relayModule != null);
                    CurrentBuildingModule.miningRelayModule.CheckAssignedSubmarines();
                }
            }
        }
    }

    /// <summary>
    /// First looks for an idle submarine with neither a relay nor a target resource. Failing that,
    /// it takes the first mining submarine whose target resource has reached its stockpile limit
    /// and frees it. If both searches fail it plays the invalid sound and alerts. The chosen
    /// submarine is then put on "any resource" for this relay, and the Any count and buttons are
    /// refreshed.
    /// </summary>
    public void IncreaseRelayMiningSubmarinesAny() {
        ControllableUnit availableSub = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList().FirstOrDefault(x => x.miningSubmarineModule.targetMiningRelayModule == null && x.miningSubmarineModule.targetResourceToMine == null);
        if (availableSub == null) {
            List<ControllableUnit> miningSubs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule && x.miningSubmarineModule.targetResourceToMine).ToList();

            for (int i = 0; i < miningSubs.Count; i++) {
                // The resource type is cast to int for the stockpile check. Example: a submarine
                // mining a type whose stockpile is full is taken over, while one mining a type
                // below its limit is skipped.
                if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int) miningSubs[i].miningSubmarineModule.targetResourceToMine.resourceType)) {
                    availableSub = miningSubs[i];
                    // A submarine with no relay of its own is unassigned through the current
                    // building's relay instead.
                    MiningRelayModule oldRelayModule = availableSub.miningSubmarineModule.targetMiningRelayModule != null ? availableSub.miningSubmarineModule.targetMiningRelayModule : CurrentBuildingModule.miningRelayModule;
                    oldRelayModule.UnassignFromMiningRelay(availableSub);
                    oldRelayModule.UnassignMiningSubmarineFromResource(availableSub, false);
                    // The relay UI is refreshed as soon as a submarine is freed, before the new
                    // assignment below.
                    UpdateMiningRelayUI();
                    break;
                }
            }
        }

        if (availableSub == null) {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_MiningRelaySubCannotBeAssigned", OutcomePanels.Invalid);
            return;
        }

        CurrentBuildingModule.miningRelayModule.AssignMiningSubmarineToAnyResource(availableSub);
        CurrentBuildingModule.miningRelayModule.CheckAssignedSubmarines();
        subsAssignedAny.text = CurrentBuildingModule.miningRelayModule.subAssignedToMiningRelayAny.ToString();
        CheckAnyButtonHighlight();
    }

    /// <summary>
    /// Chooses a submarine exactly as IncreaseRelayMiningSubmarinesAny does, but assigns it to the
    /// resource of listing index and does not touch the Any label or buttons.
    /// </summary>
    public void IncreaseRelayMiningSubmarines(int index) {
        ControllableUnit availableSub = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList().FirstOrDefault(x => x.miningSubmarineModule.targetMiningRelayModule == null && x.miningSubmarineModule.targetResourceToMine == null);

        if (availableSub == null) {
            List<ControllableUnit> miningSubs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule && x.miningSubmarineModule.targetResourceToMine).ToList();

            for (int i = 0; i < miningSubs.Count; i++) {
                if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int) miningSubs[i].miningSubmarineModule.targetResourceToMine.resourceType)) {
                    availableSub = miningSubs[i];
                    MiningRelayModule oldRelayModule = availableSub.miningSubmarineModule.targetMiningRelayModule != null ? availableSub.miningSubmarineModule.targetMiningRelayModule : CurrentBuildingModule.miningRelayModule;
                    oldRelayModule.UnassignFromMiningRelay(availableSub);
                    oldRelayModule.UnassignMiningSubmarineFromResource(availableSub, false);
                    UpdateMiningRelayUI();
                    break;
                }
            }
        }

        if (availableSub == null) {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_MiningRelaySubCannotBeAssigned", OutcomePanels.Invalid);
            return;
        }


        CurrentBuildingModule.miningRelayModule.AssignMiningSubmarineToResource(availableSub, CurrentBuildingModule.miningRelayModule.miningRelayListings[index].resource);
        CurrentBuildingModule.miningRelayModule.CheckAssignedSubmarines();
    }

    /// <summary>
    /// The increase button is hidden while fewer submarines are assigned to this relay than exist
    /// in total, and shown once the counts are equal. Example: 3 submarines with 2 assigned hides
    /// it; with 3 assigned it is shown. The decrease button is shown only when no submarine is
    /// assigned.
    /// </summary>
    public void CheckAnyButtonHighlight() {
        int totalSubs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList().Count;
        if (CurrentBuildingModule.miningRelayModule.assignedMiningSubmarines.Count < totalSubs) {
            anyResourceIncrease.SetActive(false);
        }
        else {
            anyResourceIncrease.SetActive(true);
        }

        if (CurrentBuildingModule.miningRelayModule.assignedMiningSubmarines.Count > 0) {
            anyResourceDecrease.gameObject.SetActive(false);
        }
        else {
            anyResourceDecrease.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Removes the first assigned submarine flagged as mining the lowest resource. If none carries
    /// that flag, it plays the invalid sound and raises the unassign alert instead.
    /// </summary>
    public void DecreaseRelayMiningSubmarinesAny() {
        ControllableUnit submarineToDecrease = CurrentBuildingModule.miningRelayModule.assignedMiningSubmarines.FirstOrDefault(x => x.miningSubmarineModule.isMiningLowestResource);
        if (submarineToDecrease == null) {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_MiningRelaySubCannotBeUnassigned", OutcomePanels.Invalid);
            return;
        }

        // The relay is captured before unassigning, so the second call gets the submarine's
        // earlier relay state.
        MiningRelayModule relayModule = submarineToDecrease.miningSubmarineModule.targetMiningRelayModule;

        CurrentBuildingModule.miningRelayModule.UnassignFromMiningRelay(submarineToDecrease);
        CurrentBuildingModule.miningRelayModule.UnassignMiningSubmarineFromResource(submarineToDecrease, relayModule != null);

        CurrentBuildingModule.miningRelayModule.CheckAssignedSubmarines();
        subsAssignedAny.text = CurrentBuildingModule.miningRelayModule.subAssignedToMiningRelayAny.ToString();
        CheckAnyButtonHighlight();
    }

    /// <summary>
    /// Two guards give the same alert: the relay has no assigned submarines at all, or none are
    /// assigned to the listing's resource. Otherwise only the first matching submarine is removed.
    /// </summary>
    public void DecreaseRelayMiningSubmarines(int index) {
        if (CurrentBuildingModule.miningRelayModule.assignedMiningSubmarines.Count <= 0) {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_MiningRelaySubCannotBeUnassigned", OutcomePanels.Invalid);
            return;
        }

        List<ControllableUnit> miningSubs = CurrentBuildingModule.miningRelayModule.GetMiningSubsAssignedToResource(CurrentBuildingModule.miningRelayModule.miningRelayListings[index].resource);
        if (miningSubs.Count <= 0) {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_MiningRelaySubCannotBeUnassigned", OutcomePanels.Invalid);
            return;
        }

        MiningRelayModule relayModule = miningSubs.First().miningSubmarineModule.targetMiningRelayModule;

        CurrentBuildingModule.miningRelayModule.UnassignFromMiningRelay(miningSubs.First());
        CurrentBuildingModule.miningRelayModule.UnassignMiningSubmarineFromResource(miningSubs.First(), relayModule != null);

        CurrentBuildingModule.miningRelayModule.CheckAssignedSubmarines();
    }

    public void UpdateMiningRelayUI() {
        // The rate is 2.1 per assigned submarine; for example, two assigned submarines show 4.2.
        miningRateText.text = string.Format("Mining Rate: {0}", (CurrentBuildingModule.miningRelayModule.assignedMiningSubmarines.Count * 2.1f).ToString());
        List<ControllableUnit> subs = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList();
        // The second number counts submarines with no target relay, not all submarines. Example: 2
        // assigned, and 5 submarines of which 3 have no relay, shows "2/3".
        assignedAvailableMiningSubs.text = CurrentBuildingModule.miningRelayModule.assignedMiningSubmarines.Count.ToString() + "/" + subs.Where(x => x.miningSubmarineModule.targetMiningRelayModule == null).ToList().Count.ToString();
        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.UpdateMiningRelayPlacedInformationUI();

        miningRelayResourceListing.inventoryBase.ClearInventory();
        // Listings are rebuilt with one Resource-type entry for each in-range resource the relay
        // returns.
        List<Resource> inRangeResourceTypes = CurrentBuildingModule.miningRelayModule.GetInRangeResourceTypes();
        List<MiningRelayListing> miningRelayListings = new List<MiningRelayListing>();
        for (int i = 0; i < inRangeResourceTypes.Count; i++) {
            MiningRelayListing listing = new MiningRelayListing {
                miningRelaySelectionType = MiningRelaySelectionType.Resource,
                resource = inRangeResourceTypes[i]
            };

            miningRelayListings.Add(listing);
        }

        miningRelayResourceListing.CreateInventory(miningRelayListings);
        subsAssignedAny.text = CurrentBuildingModule.miningRelayModule.subAssignedToMiningRelayAny.ToString();
        CheckAnyButtonHighlight();
        // The Any highlight is on whenever at least one submarine is set to mine any resource.
        if (CurrentBuildingModule.miningRelayModule.subAssignedToMiningRelayAny > 0) {
            anyResourceHighlight.gameObject.SetActive(true);
        }
        else {
            anyResourceHighlight.gameObject.SetActive(false);
        }

        // Shows the relay's current in-range resource total over its initial total.
        relayTotalResourcesText.text = string.Format("{0}/{1}", CurrentBuildingModule.miningRelayModule.GetInRangeResourcesTotal(), CurrentBuildingModule.miningRelayModule.initialTotalResourcesPerRelay);
    }

    /// <summary>
    /// Returns early when there is no current building or it has no relay module. The dropdown
    /// options are cleared but not refilled here; only the listing inventory is rebuilt.
    /// </summary>
    public void SetUpMiningRelayUI() {
         if (CurrentBuildingModule == null) {
            return;
        }

        if (CurrentBuildingModule.miningRelayModule == null) {
            return;
        }

        inRangeResourcesDropdown.ClearOptions();
        List<Resource> inRangeResourceTypes = CurrentBuildingModule.miningRelayModule.GetInRangeResourceTypes();
        List<MiningRelayListing> miningRelayListings = new List<MiningRelayListing>();
        for (int i = 0; i < inRangeResourceTypes.Count; i++) {
            MiningRelayListing listing = new MiningRelayListing {
                miningRelaySelectionType = MiningRelaySelectionType.Resource,
                resource = inRangeResourceTypes[i]
            };

            miningRelayListings.Add(listing);
        }

        miningRelayResourceListing.inventoryBase.ClearInventory();
        miningRelayResourceListing.CreateInventory(miningRelayListings);
        CheckAnyButtonHighlight();
    }

    /// <summary>
    /// Refreshes the restorator panel only when the current building has an attachment building.
    /// </summary>
    public void SetUpRestoratorUI() {
        if (CurrentBuildingModule == null) {
            return;
        }

        if (CurrentBuildingModule.attachmentModuleBuilding == null) {
            return;
        }

        UpdateRestoratorUI();
    }
    
    public void OnPointerEnterPrisoner(int index) {
        // Takes the index-th Prisoner role, so index must be below the number of Prisoner roles,
        // or ElementAt throws.
        Crew crewInSlot = CurrentBuildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index).crewMemberInRole;

        //Cover Updating UI
        if (crewInSlot == null && currentlySelectedBrigSlot == index) {
            crewInSlot = CurrentBuildingModule.brigmodule.CurrentSelectedCrew;
        }

        if (crewInSlot != null) {
            // The hovered slot is remembered so that only an exit from this same slot closes the
            // panel.
            currentHoveredBrigSlot = index;
            InternalCrewAssignment.ShowCrewInfo(crewInSlot);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.ActivateHoverPanel();
        }
    }

    public void OnPointerExitPrisoner(int index) {
        // Exits from other slots are ignored, so a late exit event cannot close a hover panel
        // opened for a different slot.
        if (index == currentHoveredBrigSlot) {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel();
            currentHoveredBrigSlot = -1;
        }
        
    }

    public void OnClickRemoveSentanceLength(int index) {
        // Sentences change in steps of five days.
        changeSentanceLength(index, -5);
    }

    public void OnClickAddSentanceLength(int index) {
        changeSentanceLength(index, 5);
    }

    private void changeSentanceLength(int index, int change) {
        //Duplicated Protection
        if (CurrentBuildingModule.brigmodule.CrewInBrig[index].IsActive) {
            return;
        }

        // Clamped to 5 to 100 days. Example: 98 + 5 gives 100, and 5 - 5 stays 5.
        CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysToServe = Mathf.Clamp(CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysToServe + change, 5, 100);
        UpdateSentanceLengthText(index);
        UpdateSentanceOutcomeText(index);
    }

    private void UpdateSentanceLengthText(int index) {
        // Both labels show the full sentence length while it is being set; UpdateBrigUI later
        // replaces the days-left text with the remaining days.
        PrisonerUISlots[index].SentanceLengthText.text = CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysToServe.ToString() + " Days";
        PrisonerUISlots[index].DaysLeftText.text = CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysToServe.ToString() + " Days";
        UpdateSentanceOutcomeText(index);
    }

    private void UpdateSentanceOutcomeText(int index) {
        // Prefers the crew in the Prisoner role and falls back to the pending selected crew. With
        // neither, it logs an error and leaves the colours unchanged.
        Crew crewInSlot = CurrentBuildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index).crewMemberInRole;
        //Cover Updating UI
        if (crewInSlot == null) {
            crewInSlot = CurrentBuildingModule.brigmodule.CurrentSelectedCrew;
        }

        if (crewInSlot == null) {
            Debug.LogError("Tried to check sentance length without crew to check");
            return;
        }

        float survivalChance = CurrentBuildingModule.brigmodule.CalculateSuccessChance(crewInSlot, CurrentBuildingModule.brigmodule.CrewInBrig[index].DaysToServe);

        // Colour index follows the survival chance: below 0.45 uses 1, below 0.9 uses 2, otherwise
        // 3. Index 0 is used when slots are reset. Example: 0.5 gives colour 2.
        if (survivalChance < 0.45) {
            SetBrigInidcatorsColour(index, 1);
        }
        else if (survivalChance < 0.9) {
            SetBrigInidcatorsColour(index, 2);
        }
        else {
            SetBrigInidcatorsColour(index, 3);
        }
    }

    private void SetBrigInidcatorsColour(int index, int colour) {
        // brigIndicatorColours needs at least four entries, since indices 0 to 3 are used.
        PrisonerUISlots[index].LeftIndicator.color = brigIndicatorColours[colour];
        PrisonerUISlots[index].RightIndicator.color = brigIndicatorColours[colour];
    }

    public void OnClickAssignPrisoner(int index) {
        // Inactive slots are reset in the module first. Then every slot without an active prisoner
        // returns to screen 0 with neutral colours, so at most the newly chosen slot is
        // mid-selection. PrisonerUISlots must not be longer than CrewInBrig.
        CurrentBuildingModule.brigmodule.ResetInActiveSlots();

        //clean up other assigned buttons 
        for (int i = 0; i < PrisonerUISlots.Length; i++) {
            //Reset Slots without valid crew
            if (!CurrentBuildingModule.brigmodule.CrewInBrig[i].IsActive) {
                SetBrigSlotScreen(i, 0);
                SetBrigInidcatorsColour(i, 0);
            }
        }

        currentlySelectedBrigSlot = index;
        // Opens the crew list for the index-th Prisoner role, with the same bound on index as the
        // hover handler.
        OpenAllCrewPanel(CurrentBuildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index));
    }

    public void AssignCrewToBrig(Crew crew) {
        // Ignored when no slot is selected. Otherwise the crew is stored only as the pending
        // choice; SentenceCrew later commits it to the slot.
        if (currentlySelectedBrigSlot == -1) {
            return;
        }

        CurrentBuildingModule.brigmodule.CurrentSelectedCrew = crew;
        allAvailableCrewGameObject.SetActive(false);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel();
        UpdateSentanceLengthText(currentlySelectedBrigSlot);
        UpdateSentanceOutcomeText(currentlySelectedBrigSlot);
        // Screen 1 is the sentence setup view, shown after the length and outcome texts are
        // filled.
        SetBrigSlotScreen(currentlySelectedBrigSlot, 1);
    }

    public void OnClickRemovePrisoner(int index) {
        // Clears the pending crew and the slot's data, then closes the hover panel if it belongs
        // to this slot.
        CurrentBuildingModule.brigmodule.CurrentSelectedCrew = null;
        CurrentBuildingModule.brigmodule.CrewInBrig[index].SetToDefault();
        SetBrigSlotScreen(index, 0);
        SetBrigInidcatorsColour(index, 0);
        OnPointerExitPrisoner(index);
    }

    public void OnClickAbortButton(int index) {
        CurrentBuildingModule.brigmodule.AbortCrew(index);
        // When no slot is selected, the aborted slot becomes the selected one, since it is now
        // free.
        if (currentlySelectedBrigSlot < 0) {
            currentlySelectedBrigSlot = index;
        }
        SetBrigSlotScreen(index, 0);
        SetBrigInidcatorsColour(index, 0);
        OnPointerExitPrisoner(index);
    }

    public void OnClickSentanceButton(int index) {
        // Acts only when a crew is pending. The slot switches to screen 2, the serving view. The
        // next open slot becomes selected and goes to screen 0; a negative result means no slot is
        // free.
        if (CurrentBuildingModule.brigmodule.CurrentSelectedCrew != null) {
            currentBuildingModule.brigmodule.SentenceCrew(index, -1, null);
            currentlySelectedBrigSlot = currentBuildingModule.brigmodule.GetOpenSlot();
            UpdateSentenceSlider(index);
            SetBrigSlotScreen(index, 2);
            if (currentlySelectedBrigSlot >= 0) {
                SetBrigSlotScreen(currentlySelectedBrigSlot, 0);
            }
        }
    }

    public void UpdateBrigUI() {
        // An underpowered brig shows screen 1 and skips every slot update. The screen is switched
        // only when it differs from the current one.
        if (CurrentBuildingModule.CurrentPower < CurrentBuildingModule.RequiredPower) {
            if (currentBrigScreen != 1) {
                SetBrigScreen(1);
            }
            return;
        }
        else {
            if (currentBrigScreen != 0) {
                SetBrigScreen(0);
            }
        }

        for (int i = 0; i < PrisonerUISlots.Length; i++) {
            //If there is a criminal in the slot - update ui
            if (CurrentBuildingModule.brigmodule.CrewInBrig[i].IsActive) {
                // Shows the remaining days: for example, DaysToServe 30 and DaysCompleted 12 show
                // "18 Days".
                PrisonerUISlots[i].DaysLeftText.text = (CurrentBuildingModule.brigmodule.CrewInBrig[i].DaysToServe - CurrentBuildingModule.brigmodule.CrewInBrig[i].DaysCompleted).ToString() + " Days";
                UpdateSentenceSlider(i);
            }  
            else {
                //Control for ghosting screens
                if (PrisonerUISlots[i].CurrentSlotState == 2) {
                    if (currentHoveredBrigSlot == i) {
                        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel();
                        currentHoveredBrigSlot = -1;
                    }

                    if (currentlySelectedBrigSlot < 0) {
                        currentlySelectedBrigSlot = i;
                    }

                    SetBrigSlotScreen(i, 0);
                    SetBrigInidcatorsColour(i, 0);
                }
            }
        }
    }

    /// <summary>
    /// Clears the pending crew, resets inactive slots and selects the first open slot before
    /// drawing. Inactive slots then show screen 0; active ones get their texts refreshed and show
    /// screen 2.
    /// </summary>
    private void SetUpBrigUI() {
        currentBuildingModule.brigmodule.CurrentSelectedCrew = null;
        currentBuildingModule.brigmodule.ResetInActiveSlots();
        currentlySelectedBrigSlot = currentBuildingModule.brigmodule.GetOpenSlot();

        for (int i = 0; i < PrisonerUISlots.Length; i++) {
            //Reset Slots without valid crew
            if (!CurrentBuildingModule.brigmodule.CrewInBrig[i].IsActive) {
                SetBrigSlotScreen(i, 0);
                SetBrigInidcatorsColour(i, 0);
            }
            else {
                UpdateSentanceLengthText(i);
                UpdateSentanceOutcomeText(i);
                SetBrigSlotScreen(i, 2);
            }
        }
    }
}
