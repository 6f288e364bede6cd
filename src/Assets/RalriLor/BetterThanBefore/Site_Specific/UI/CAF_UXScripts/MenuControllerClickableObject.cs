/*
 * Builds and sorts the crew lists and manages the building, drone and placement-cost panels in the
 * clicked-object menu. PopulateSpecialistInventory filters and orders crew for a building role and
 * fills the external crew inventory. The click handlers assign, remove and lock crew through the
 * scene's crew assignment manager, then refresh the internal and external scroll views.
 * CurrentBuildingModule and the all-crew panel's active state decide which handlers act, so the
 * building panel must be open first. Other methods show drag-placement costs, toggle drone search
 * or mining, and produce localized crew text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using UnityEngine.SceneManagement;
using System.Linq;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise
{
    /// <summary>
    /// Fills SpecialistCrewList and the external inventory with crew who could fill roleToFill. A
    /// role with no building module leaves the list cleared and the inventory untouched.
    /// </summary>
    public void PopulateSpecialistInventory(int group, BuildingRole roleToFill)
    {
        List<Crew> crewReferenceList = new List<Crew>(0);
        SpecialistCrewList.Clear();

        if (roleToFill.buildingModule == null)
        {
            return;
        }
        
        // This count is never read below.
        int specialistTypeEnumCount = Enum.GetValues(typeof(CrewSpecialistType)).Length;
        // A group of 0 or more keeps crew of that exact type plus every type whose CrewTypeRanking
        // is higher. Example: with group 2, a type ranked above type 2 passes and a lower-ranked
        // type is dropped. A negative group keeps all crew.
        if (group > -1)
        {
            crewReferenceList = SceneReferenceController.SR.crewManager.allCrew.Where(x => CrewManager.CrewTypeRanking(x.crewSpecialistType) > CrewManager.CrewTypeRanking((CrewSpecialistType)group) || x.crewSpecialistType == (CrewSpecialistType)group).ToList();
        }
        else
        {
            crewReferenceList = SceneReferenceController.SR.crewManager.allCrew.ToList();
        }
        
        List<CrewListingInfo> relevantCrew = CrewListingInfo.ConvertCrewList(crewReferenceList);

        // The crewFilter dropdown index picks the first ordering. Any value outside 0 to 5 matches
        // no case, so the list stays empty from the Clear above.
        switch (crewFilter.value)
        {
            case 0:
                //health high to low
                SpecialistCrewList = relevantCrew.OrderByDescending(x => x.crew.vitalValues[(int)VitalTypes.Health].currentValue).ToList();
                break;
            case 1:
                //health low to high
                SpecialistCrewList = relevantCrew.OrderBy(x => x.crew.vitalValues[(int)VitalTypes.Health].currentValue).ToList();
                break;
            case 2:
                //crew last name
                SpecialistCrewList = relevantCrew.OrderBy(x => x.crew.crewLastName).ToList();
                break;
            case 3:
                //crew employment

                var prisonStaff = relevantCrew.Where(x => x.crew.crewPrisonRole != null).ToList();
                // Each crew falls into exactly one of three groups: prison staff, workplace staff
                // without a prison role, and crew with neither role.
                var staffWorkers = relevantCrew.Where(x => x.crew.crewWorkplaceRole != null && x.crew.crewPrisonRole == null).ToList();
                var unemployed = relevantCrew.Where(x => x.crew.crewWorkplaceRole == null && x.crew.crewPrisonRole == null).ToList();
                SpecialistCrewList.AddRange(unemployed);
                // Workplace staff are grouped by building type, then by building number within
                // that type.
                SpecialistCrewList.AddRange(staffWorkers.OrderBy(x => x.crew.crewWorkplaceRole.buildingModule.buildingType).ThenBy(x => SceneReferenceController.SR.buildingManager.GetBuildingNumber(x.crew.crewWorkplaceRole.buildingModule)).ToList());
                SpecialistCrewList.AddRange(prisonStaff);

                // LINQ ordering is stable, so crew who are not incapacitated come first. The
                // unemployed, workplace and prison grouping is kept inside each half.
                SpecialistCrewList = SpecialistCrewList.OrderBy(x => x.crew.IsCrewMemberIncapacitated).ToList();

                break;

            case 4:
                //crew age youngest to oldest
                SpecialistCrewList = relevantCrew.OrderBy(x => x.crew.crewLifespan).ToList();
                break;
            case 5:
                //crew age oldest to youngest
                SpecialistCrewList = relevantCrew.OrderByDescending(x => x.crew.crewLifespan).ToList();
                break;
        }

        externalCrewListingInventory.inventoryBase.ClearInventory();
        // This fixed ordering overrides the dropdown choice, which survives only as a stable
        // tie-break. Crew without a prison role come first. Basic crew and crew on a submarine
        // come before other specialists. Types follow in enum order, and crew free of both
        // workplace and submarine roles lead within each type.
        SpecialistCrewList = SpecialistCrewList.OrderByDescending(x => x.crew.crewPrisonRole == null).ThenBy(x => x.crew.crewSpecialistType != CrewSpecialistType.Basic && x.crew.crewSubmarineRole == null).ThenBy(x => x.crew.crewSpecialistType).ThenByDescending(x => x.crew.crewWorkplaceRole == null && x.crew.crewSubmarineRole == null).ToList();

        // Specialist roles float crew who can path to the building to the top. Prisoner roles
        // float aggressive crew to the top. Other role types keep the order above.
        if (roleToFill.roleType == RoleType.Specialist)
        {
            for (int i = 0; i < SpecialistCrewList.Count(); i++)
            {
                // Every listed crew gets a path check to the target module, so cost grows with
                // list size.
                SpecialistCrewList[i].isAccessable = SceneReferenceController.SR.crewManager.crewAssignmentManager.CheckCrewPathToDestintation(SpecialistCrewList[i].crew, roleToFill.buildingModule, false);
            }
            SpecialistCrewList = SpecialistCrewList.OrderByDescending(x => x.isAccessable).ToList();
        }
        else if (roleToFill.roleType == RoleType.Prisoner)
        {
            SpecialistCrewList = SpecialistCrewList.OrderByDescending(x => x.crew.trait == ECATrait.Aggressive).ToList();
        }

        // Subscribers receive the final ordered list before the inventory UI is built from it. The
        // null-conditional call skips the event when nobody subscribes.
        CrewListCreated?.Invoke(SpecialistCrewList, roleToFill);

        externalCrewListingInventory.CreateInventory(SpecialistCrewList);
        // The counter shows the number of listed crew, not the total crew in the scene.
        crewTypeCount.text = SpecialistCrewList.Count.ToString();


    }
    /// <summary>
    /// Assigns the first available crew whose specialist type matches the role and who has no
    /// workplace yet. Habitation modules take a different path that rehouses crew instead.
    /// </summary>
    public void OnClickAddCrewToBuilding(BuildingRole buildingRole)
    {
        //find a crew who can operate this building is not already operating a building
        Crew available = allAvailableCrew.Where(x => x.crewSpecialistType == buildingRole.specialistTypeRequired && x.crewWorkplaceRole == null).FirstOrDefault();


        // Workplace buildings need a matching crew and a free, non-duplicate slot. If no match
        // exists, an alert is shown.
        if (buildingRole.buildingModule.habitationModule == null)
        {
            if (available != null)
            {
                //check the building has space for another crew
                if (CheckBuildingAvailability(available, buildingRole.buildingModule))
                {
                    //assign the lead crew to building
                    SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(available, buildingRole);
                }
            }
            else
            {
                //alert the crew that there are none available
                menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_NoAvailableCrew"), OutcomePanels.Invalid);
            }
        }
        else
        {
            // Living quarters gather every crew without a residential role and hand them to
            // CheckCrewLivingQuarters for this module. The matching crew found above is not used
            // on this path.
            List<Crew> unemployedCrew = new List<Crew>(0);
            SceneReferenceController.SR.crewManager.allCrew.Where(ref unemployedCrew, x => x.crewResidentialRole == null);
            SceneReferenceController.SR.crewManager.crewAssignmentManager.CheckCrewLivingQuarters(buildingRole.buildingModule, unemployedCrew);
        }
    }

    /// <summary>
    /// Coroutine that waits three seconds, then shows floating numbers on the HUD power and oxygen
    /// stats. A power generator takes precedence over an oxygen generator when choosing the
    /// positive output number.
    /// </summary>
    public IEnumerator ActivatePowerOxygenFloatingNumber(BuildingModule module)
    {
        yield return new WaitForSeconds(3f);
        
        if (module.powerGeneratorModule)
        {
            SceneReferenceController.SR.menuController.menuControllerHUD.powerStatUIItem.RequestFloatingNumber(module.powerGeneratorModule.PowerOutput);

        }
        else if (module.oxygenGeneratorModule)
        {
            SceneReferenceController.SR.menuController.menuControllerHUD.oxygenStatUIItem.ActivateFloatingNumber(module.oxygenGeneratorModule.currentOxygenOutput);
        }

        // The negative consumption numbers are checked independently of the generator branch.
        // Oxygen shows only when the requirement is exactly met and fewer than two workplace crew
        // are present. Power shows whenever current power equals the requirement.
        if (module.CurrentOxygen == module.RequiredOxygen && module.allWorkplaceCrew.Count < 2)
        {
            SceneReferenceController.SR.menuController.menuControllerHUD.oxygenStatUIItem.RequestFloatingNumber(-module.CurrentOxygen);
        }

        if (module.CurrentPower == module.RequiredPower)
        {
            SceneReferenceController.SR.menuController.menuControllerHUD.powerStatUIItem.RequestFloatingNumber(-module.CurrentPower);
        }
    }

    public void SetNextSelectedCrew()
    {
        SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.addCrewSlider);
    }
    /// <summary>
    /// Capacity equals the number of building roles. Example: with 3 roles and 2 crew, a new crew
    /// returns true. A crew already present returns false with no alert. With 3 crew, an alert
    /// showing 3 of 3 is raised and false is returned.
    /// </summary>
    public bool CheckBuildingAvailability(Crew crewToBeAdded, BuildingModule currentBuildingModule)
    {
        if (currentBuildingModule.allWorkplaceCrew.Count < currentBuildingModule.buildingRoles.Count)
        {
            if (!currentBuildingModule.allWorkplaceCrew.Contains(crewToBeAdded))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_AlertMaxCrewReachedText", currentBuildingModule.allWorkplaceCrew.Count, currentBuildingModule.buildingRoles.Count), OutcomePanels.Invalid);
            return false;
        }
    }
    /// <summary>
    /// Refreshes both scroll views through the scene's menu controller reference before
    /// recalculating the building's skill score.
    /// </summary>
    public void UpdateCrewedBuilding(Crew crewToBeAdded, BuildingModule endDestinationBuildingModule)
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingCrewInternalScrollView();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateAllExternalCrewScrollView(endDestinationBuildingModule);
        endDestinationBuildingModule.CalculateBuildingSkillScore();
    }
    /// <summary>
    /// Removes the crew in the given role slot from the open building. Living quarters are ignored.
    /// </summary>
    public void OnClickRemoveCrewFromBuilding(int delegateCrewIndex)
    {
        if (CurrentBuildingModule.habitationModule != null)
        {
            return;
        }

        internalCrewListingInventory.inventoryBase.GetInventoryItem(delegateCrewIndex);
        // Locks the slot's auto assignment and marks the building as one the crew must not enter.
        // This is done before the removal request, and the crew is read from the role before
        // removal as well.
        CurrentBuildingModule.buildingRoles[delegateCrewIndex].autoAssignmentLocked = true;

        Crew currentCrew = CurrentBuildingModule.buildingRoles[delegateCrewIndex].crewMemberInRole;
        currentCrew.SetDoNotEnterBuildingModule(CurrentBuildingModule);


        SceneReferenceController.SR.crewManager.crewAssignmentManager.RemoveCrewFromBuilding(currentCrew, CurrentBuildingModule);

        UpdateBuildingCrewInternalScrollView();
        UpdateAllExternalCrewScrollView(CurrentBuildingModule);
    }
    /// <summary>
    /// Toggles a slot's auto-assignment lock, but only while the all-crew panel is hidden. With the
    /// panel open, a locked or unlocked slot is left alone. Living quarters are ignored.
    /// </summary>
    public void OnClickLockCrewSlot(int delegateCrewIndex)
    {
        if (CurrentBuildingModule.habitationModule != null)
        {
            return;
        }
        
        if (CurrentBuildingModule.buildingRoles[delegateCrewIndex].autoAssignmentLocked == true && allAvailableCrewGameObject.activeSelf == false)
        {
            //change the local list
            CurrentBuildingModule.buildingRoles[delegateCrewIndex].autoAssignmentLocked = false;
            // The slot UI is redrawn from the building's roles after the flag changes. The roles
            // are passed by ref.
            internalCrewSlots[delegateCrewIndex].ChangeCrewSlots(ref CurrentBuildingModule.buildingRoles, delegateCrewIndex);
        }
        else
        {
            if (allAvailableCrewGameObject.activeSelf == false)
            {
                CurrentBuildingModule.buildingRoles[delegateCrewIndex].autoAssignmentLocked = true;
                internalCrewSlots[delegateCrewIndex].ChangeCrewSlots(ref CurrentBuildingModule.buildingRoles, delegateCrewIndex);
            }

        }
    }

    /// <summary>
    /// Every ordering here is descending, so names run Z to A and specialist types run from the
    /// last enum value down. Any other category returns an empty list, sized to the input's
    /// capacity.
    /// </summary>
    public List<Crew> SortCrewList(List<Crew> currentCrewList, CrewSortingCategories crewSorting)
    {
        List<Crew> finalList = new List<Crew>(currentCrewList.Count);

        if (crewSorting == CrewSortingCategories.FirstName)
        {
            finalList = currentCrewList.OrderByDescending(x => x.crewFirstName).ToList();
        }
        else if (crewSorting == CrewSortingCategories.LastName)
        {
            finalList = currentCrewList.OrderByDescending(x => x.crewLastName).ToList();
        }
        else if (crewSorting == CrewSortingCategories.Specialist)
        {
            finalList = currentCrewList.OrderByDescending(x => x.crewSpecialistType).ToList();
        }
        return finalList;
    }
    /// <summary>
    /// Puts crew without a workplace before employed crew. The stable OrderBy then moves
    /// incapacitated crew to the end while keeping that split within each half.
    /// </summary>
    public List<Crew> SortByEmployment(List<Crew> currentCrewList)
    {
        List<Crew> finalList = new List<Crew>();
        List<Crew> listOne = new List<Crew>();
        List<Crew> listtwo = new List<Crew>();

        listOne = currentCrewList.Where(x => x.crewWorkplaceRole != null).ToList();
        listtwo = currentCrewList.Where(x => x.crewWorkplaceRole == null).ToList();

        finalList.AddRange(listtwo);
        finalList.AddRange(listOne);

        finalList = finalList.OrderBy(x => x.IsCrewMemberIncapacitated).ToList();
        return finalList;
    }
    /// <summary>
    /// States are compared by reference to the state manager's idle and moving-to-building
    /// instances. Idle describes the current building, and moving describes the destination. Any
    /// other state leaves crewDescription unchanged.
    /// </summary>
    public void UpdateCrewDescription(Crew currentCrew)
    {
        if (currentCrew.iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewIdleState)
        {
            currentCrew.crewDescription = currentCrew.crewFirstName + " " + LocalizationManager.Localize("_CrewIsWorkingOnDescriptionText") + " " + LocalizationManager.Localize(currentCrew.currentBuildingModule.objectName);
        }
        else if (currentCrew.iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewMovingToBuilding)
        {
            currentCrew.crewDescription = currentCrew.crewFirstName + " " + LocalizationManager.Localize("_CrewIsOnThereWayText") + " " + LocalizationManager.Localize(currentCrew.destinationBuildingModule.objectName);
        }
    }
    /// <summary>
    /// Crew with no current building keep their existing crewRole. The central hub and habitation
    /// buildings count as unemployed, and any other building's localized name becomes the role.
    /// </summary>
    public void UpdateCrewStatusRole(Crew currentCrew)
    {
        if (currentCrew.currentBuildingModule != null)
        {
            //If the crewmember is not assigned to a building or is assigned to a community building then they have no role.
            if (currentCrew.currentBuildingModule.buildingType == BuildingTypesEnum.CentralHub || currentCrew.currentBuildingModule.habitationModule != null)
            {
                currentCrew.crewRole = LocalizationManager.Localize("_CrewRoleUnemployedText");
            }
            else if (currentCrew.currentBuildingModule != null)
            {
                currentCrew.crewRole = LocalizationManager.Localize(currentCrew.currentBuildingModule.objectName);
            }
            else
            {
                currentCrew.crewRole = LocalizationManager.Localize("_CrewRoleUnemployedText");
            }
            return;
        }
    }
    /// <summary>
    /// The moving state uses key 1. Idle and every other state fall back to key 0, so
    /// crewStateStringLocalisationKeys needs at least two entries.
    /// </summary>
    public string SetCrewStatus(Crew currentCrew)
    {
        if (currentCrew.iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewIdleState)
        {
            return LocalizationManager.Localize(crewStateStringLocalisationKeys[0]);
        }
        else if (currentCrew.iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewMovingToBuilding)
        {
            return LocalizationManager.Localize(crewStateStringLocalisationKeys[1]);
        }
        return LocalizationManager.Localize(crewStateStringLocalisationKeys[0]);
    }
    /// <summary>
    /// Hides every building panel, then reopens the specific panel for the building the click
    /// controller currently holds.
    /// </summary>
    public void SetActivePanel(int num)
    {
        for (int i = 0; i < buildingPanels.Count; i++)
        {
            buildingPanels[i].SetActive(false);
        }

        OpenBuildingSpecificPanel(SceneReferenceController.SR.clickController.ClickedBuildingModule);
    }
    /// <summary>
    /// Clears the highlight on all tab buttons, then locks it on one. The category must be a valid
    /// index into buildingTabButtons.
    /// </summary>
    public void SetActivePanelButton(int category)
    {
        for (int i = 0; i < buildingTabButtons.Count; i++)
        {
            buildingTabButtons[i].DeactivateAndUnlockHighlight();
        }
        buildingTabButtons[category].ActivateAndLockHighlight();
    }
    /// <summary>
    /// A building counts as non-functional when manually powered down or at or below the damaged
    /// integrity threshold. Integrity equal to the threshold already triggers the alert.
    /// </summary>
    public void OpenAllCrewPanel(BuildingRole selectedBuildingRole)
    {
        if (CurrentBuildingModule == null)
        {
            return;
        }

        if (CurrentBuildingModule.buildingManuallyPoweredDown || CurrentBuildingModule.buildingIntegrity <= SceneReferenceController.SR.buildingManager.buildingIntegrityDamagedThreshold)
        {
            menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_CannotAssignToNonFunctionBuilding"), OutcomePanels.Invalid);
        }
        else
        {
            if (CurrentBuildingModule.habitationModule == null)
            {
                // For workplace buildings the button acts as a toggle. A second press closes the
                // panel without changing buildingRoleToFill. Opening it records the role and
                // rebuilds the external crew list for that building.
                if (allAvailableCrewGameObject.activeSelf == true)
                {
                    allAvailableCrewGameObject.SetActive(false);
                    return;
                }
                else
                {
                    allAvailableCrewGameObject.SetActive(true);
                    buildingRoleToFill = selectedBuildingRole;

                    UpdateAllExternalCrewScrollView(CurrentBuildingModule);
                }
            }
            else
            {
                menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_CannotManuallyAssignCrewToLivingQuarters"), OutcomePanels.Invalid);
            }
        }

    }
    public void ToggleCrewHoverPanel(bool activeStatus)
    {
        crewHoverPanel.SetActive(activeStatus);
    }
    /// <summary>
    /// Records the building for repair, asks the building manager to repair it, swaps the repair
    /// button for the repair image and hides the tooltip.
    /// </summary>
    public void OnClickRepairBuilding()
    {
        if (CurrentBuildingModule != null)
        {
            selectedBuildingModuleForRepair = CurrentBuildingModule;
            SceneReferenceController.SR.buildingManager.SetBuildingForRepair(selectedBuildingModuleForRepair);
            repairBuildingButton.gameObject.SetActive(false);
            repairBuildingImage.gameObject.SetActive(true);
            SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();

        }
    }
    public void OnClickDestroyBuilding()
    {
        //Activates the building demolition drone functionality.
        if (SceneReferenceController.SR.buildingManager.DestroyBuilding(CurrentBuildingModule, true))
        {
            // Panels close only when DestroyBuilding reports success. On failure the panel stays
            // open.
            CloseAllPanels();
        }
    }
    /// <summary>
    /// Closes the panels only when the given module is the one currently shown, so events for other
    /// buildings are ignored.
    /// </summary>
    public void CloseOpenBuildingPanel(BuildingModule bm)
    {
        if (CurrentBuildingModule != null && CurrentBuildingModule == bm)
        {
            CloseAllPanels();
        }
    }
    /// <summary>
    /// A non-null message replaces the cost widgets with text. Widget visibility is only switched
    /// when the message text was hidden, so repeated messages just update the text.
    /// </summary>
    public void ToggleDraggableObjectCostingUI(BuildingTypesEnum buildingTypesEnum, bool currentlyDragging, string message = null)
    {
        if (currentlyDragging)
        {
            tunnelLineCostPanel.SetActive(true);
            if (message != null)
            {
                messageText.text = message;
                if (!messageText.gameObject.activeSelf)
                {
                    costResourceImage.gameObject.SetActive(false);
                    costResourceName.gameObject.SetActive(false);
                    costResourceAmount.gameObject.SetActive(false);
                    messageText.gameObject.SetActive(true);
                }
            }
            else
            {

                // Only power lines fill in the cost widgets here. Other building types just hide
                // the message and leave the cost widgets as they were. The power line path reads
                // resourceList[0], so its cost list must not be empty.
                List<ResourceCapacity> resourceList = SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingTypesEnum);

                if (buildingTypesEnum == BuildingTypesEnum.PowerLine)
                {
                    costResourceImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceList[0].resourceType, false)].resourceSprite;
                    costResourceName.text = LocalizationManager.Localize("_SteelResource") + ": ";
                    costResourceAmount.text = SceneReferenceController.SR.objectPlacement.powerlineBuilder.GetPowerLineCost().ToString();

                    costResourceImage.gameObject.SetActive(true);
                    costResourceName.gameObject.SetActive(true);
                    costResourceAmount.gameObject.SetActive(true);
                    messageText.gameObject.SetActive(false);
                }
                messageText.gameObject.SetActive(false);

            }
        }
        else
        {
            tunnelLineCostPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Recomputes the cost text each frame of a drag and positions the panel over the dragged
    /// point.
    /// </summary>
    public void UpdateDraggableCostingUI(BuildingTypesEnum buildingTypesEnum, Vector3 worldPosition)
    {
        List<ResourceCapacity> resourceList = SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingTypesEnum);
        Vector3 screenPos;
        Vector2 localPos;

        // The text does not depend on i, so every pass writes the same value. Only the cost list's
        // emptiness matters, and the empty case is handled after the loop.
        for (int i = 0; i < resourceList.Count; i++)
        {
            if (buildingTypesEnum == BuildingTypesEnum.PowerLine)
            {
                costResourceAmount.text = SceneReferenceController.SR.objectPlacement.powerlineBuilder.GetPowerLineCost().ToString();
            }
            else if (buildingTypesEnum == BuildingTypesEnum.ConnectingTunnel)
            {
                // Tunnel cost is the first resource amount times the number of tunnel connection
                // pieces. Example: 5 per piece with 4 pieces gives 20.
                costResourceAmount.text = (resourceList[0].amount * SceneReferenceController.SR.pathController.objectPlacement.tunnelBuilder.tunnelConnectionPrefabs.Count).ToString();
            }
            else
            {
                // Other types show the height rounded by RoundUpToNearest to a multiple of 16,
                // divided by 16. Example: a rounded value of 48 gives 3.
                float count = BTBUtilities.RoundUpToNearest(worldPosition.y, 16f) / 16f;
                costResourceAmount.text = count.ToString();
            }
        }
        if (resourceList.Count == 0)
        {
            float count = BTBUtilities.RoundUpToNearest(worldPosition.y, 16f) / 16f;
            costResourceAmount.text = count.ToString();
        }

        screenPos = SceneReferenceController.SR.mainCamera.WorldToScreenPoint(worldPosition);

        // A negative z means the point is behind the camera. The whole vector is negated before
        // conversion.
        if (screenPos.z < 0f)
        {
            screenPos *= -1;
        }
        RectTransformUtility.ScreenPointToLocalPointInRectangle(menuController.menuControllerThreat.threatCanvasRect, screenPos, SceneReferenceController.SR.mainCamera, out localPos);
        // Places the panel 100 local units above the point, in the threat canvas's space.
        localPos = new Vector2(localPos.x, localPos.y + 100f);
        tunnelLineCostPanel.transform.localPosition = localPos;

    }

    /// <summary>
    /// Acts on the clicked controllable unit, checking hunting, then exploration, then mining
    /// modules, in that order. The search button is hidden when activity starts and shown when it
    /// stops.
    /// </summary>
    public void OnClickSearchArea()
    {
        if (SceneReferenceController.SR.clickController.clickedControllableUnit.huntingSubmarineModule != null)
        {
            if (!SceneReferenceController.SR.clickController.clickedControllableUnit.huntingSubmarineModule.hunting)
            {
                ToggleSearchAreaButton(false);
                SceneReferenceController.SR.clickController.clickedControllableUnit.huntingSubmarineModule.hunting = true;
            }
            else
            {
                // Stopping a hunt releases any captured animal before hunting is cleared.
                if (SceneReferenceController.SR.clickController.clickedControllableUnit.huntingSubmarineModule.fishCaptured == true)
                {
                    SceneReferenceController.SR.clickController.clickedControllableUnit.huntingSubmarineModule.ReleaseAnimal();
                }

                ToggleSearchAreaButton(true);
                SceneReferenceController.SR.clickController.clickedControllableUnit.huntingSubmarineModule.hunting = false;
            }
        }
        else if (SceneReferenceController.SR.clickController.clickedControllableUnit.explorationSubmarineModule != null)
        {
            // Exploration units are handed to their unit manager to update state. No toggling back
            // happens on this path.
            SceneReferenceController.SR.clickController.clickedControllableUnit.controllableUnitManager.UpdateState(SceneReferenceController.SR.clickController.clickedControllableUnit);
            ToggleSearchAreaButton(false);
        }
        else if (SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule != null)
        {
            if (!SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.isActive)
            {
                ToggleSearchAreaButton(false);
                SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.isActive = true;
            }
            else
            {
                ToggleSearchAreaButton(true);
                SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.isActive = false;
            }
        }
    }
    /// <summary>
    /// Only mining drones receive the chosen category. The resources-held panel is shown and the
    /// category panel hidden for every unit type.
    /// </summary>
    public void SetDroneTargetCategory(int categoryIndex)
    {
        //The drone chosen is a mining drone.
        if (SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule != null)
        {
            SetMiningSubCategory(categoryIndex);
        }

        resourcesHeldPanel.SetActive(true);
        droneSearchCategoriesPanel.SetActive(false);
    }
    public void SetMiningSubCategory(int categoryIndex)
    {
        // The resource type is requested before the bounds check, for every index.
        SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.GetResourceTypeToFind(categoryIndex);

        // Indices up to and including allResources.Count turn on targeted search and activate
        // mining. Larger indices turn both off. Example: with 4 resources, index 4 activates and
        // index 5 deactivates.
        if (categoryIndex <= allResources.Count)
        {
            SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.searchingForSpecificResource = true;
            SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.isActive = true;
        }
        else
        {
            SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.searchingForSpecificResource = false;
            SceneReferenceController.SR.clickController.clickedControllableUnit.miningSubmarineModule.isActive = false;
        }
    }
}
