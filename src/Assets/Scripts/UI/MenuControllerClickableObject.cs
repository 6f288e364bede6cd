/*
 * Fills the panel shown for a clicked building from one BuildingModule. UpdateClickedObjectPanel
 * stores the building as CurrentBuildingModule and then writes its name, integrity, repair and
 * destroy controls, staffing, power, oxygen and productivity. It then calls a per-module updater
 * for each buildingPanels entry that is active or each module reference the building holds.
 * Handlers with an (object sender, BuildingModule) signature can be attached to events, and the
 * construction and research handlers ignore buildings other than CurrentBuildingModule. When the
 * power or oxygen generator panel is active, UpdateClickedObjectPanel subscribes that generator's
 * output-change event to its matching updater. Any exception while filling the panel is caught and
 * logged with the building's object name, and a null building also closes the selected panels.
 */
using System.Collections.Generic;
using System.Linq;
using ProgressBar;
using Drawing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.SimpleLocalization;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise // Controls the UI panel for when a building is clicked with all the information about that building
{
    #region BUILDING_CONSTRUCTION
    /// <summary>
    /// Picks between the under-construction view and the awaiting-construction view by checking
    /// whether any units are in constructionUnits. The early return stops events raised for other
    /// buildings from overwriting the panel the player is looking at.
    /// </summary>
    public void UpdateBuildingConstructionPanel(object sender, BuildingModule constructingBuilding)
    {
        if (constructingBuilding != CurrentBuildingModule)
        {
            return;
        }
        var costList = SceneReferenceController.SR.buildingManager.GetBuildingCostList(constructingBuilding.buildingType);
        if (constructingBuilding.constructionUnits.Count > 0)
        {
            buildingConstructionStatusText.text = LocalizationManager.Localize("_BuildingUnderConstructionText");
            awaitingConstructionPanel.SetActive(false);
            underConstructionPanel.SetActive(true);
            // Turns remaining time into a completed percentage. With floating-point times, a
            // timeToConstruct of 20 and a RemainingTimeToConstruct of 5 give 100 - 25 = 75.
            var timeTaken = 100f - (constructingBuilding.RemainingTimeToConstruct / constructingBuilding.timeToConstruct * 100);
            constructionProgressSlider.value = timeTaken;
            // The label reads back the slider's value instead of timeTaken, so it shows the number
            // after the slider has clamped it to its min and max range.
            constructionProgressPercentage.text = $"{constructionProgressSlider.value}%";
        }
        else
        {
            awaitingConstructionPanel.SetActive(true);
            underConstructionPanel.SetActive(false);
            // Clears the old slots, then lists the full cost of the building before the resource
            // check decides which list stays on screen.
            waitingConstructionInventory.inventoryBase.ClearInventory();
            awaitingConstructionText.text = LocalizationManager.Localize("_AwaitingConstructionText");
            waitingConstructionInventory.CreateInventory(costList);
            // If the player holds every required resource, the full cost list is rebuilt and
            // tinted orange. Otherwise only the shortfall returned by GetMissingResources is
            // listed, and it is tinted red.
            if (SceneReferenceController.SR.controllableUnitManager.resourceController.HasRequiredResources(costList))
            {
                awaitingConstructionText.text = LocalizationManager.Localize("_AwaitingConstructionText");
                waitingConstructionInventory.inventoryBase.ClearInventory();
                waitingConstructionInventory.CreateInventory(costList);
                // Each slot must have at least one image and two TMP text items, because indexes 0
                // and 1 are used without a check.
                for (int i = 0; i < waitingConstructionInventory.inventoryBase.inventorySlots.Count; ++i)
                {
                    waitingConstructionInventory.inventoryBase.inventorySlots[i].imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                    waitingConstructionInventory.inventoryBase.inventorySlots[i].textItemsTMP[0].color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                    waitingConstructionInventory.inventoryBase.inventorySlots[i].textItemsTMP[1].color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                }
            }
            else
            {
                awaitingConstructionText.text = LocalizationManager.Localize("_RequiresResourceForConstruction");
                // Only the resources still missing are listed here, so the slots show what the
                // player lacks rather than the whole price.
                List<ResourceCapacity> missingCosts = SceneReferenceController.SR.controllableUnitManager.resourceController.GetMissingResources(costList);
                waitingConstructionInventory.inventoryBase.ClearInventory();
                waitingConstructionInventory.CreateInventory(missingCosts);

                // Same tinting as the affordable case, but in red, so a missing resource is told
                // apart from one that is ready.
                for (int i = 0; i < waitingConstructionInventory.inventoryBase.inventorySlots.Count; ++i)
                {
                    waitingConstructionInventory.inventoryBase.inventorySlots[i].imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.Red);
                    waitingConstructionInventory.inventoryBase.inventorySlots[i].textItemsTMP[0].color = UIStyle.Instance.GetColour(UIColours.Red);
                    waitingConstructionInventory.inventoryBase.inventorySlots[i].textItemsTMP[1].color = UIStyle.Instance.GetColour(UIColours.Red);
                }
            }
        }
    }

    /// <summary>
    /// Forces each RectTransform in constructionUI to recompute its layout now. Layout groups then
    /// show resized content in this frame instead of waiting for the next layout pass.
    /// </summary>
    void RebuildConstructionUI()
    {
        for (int i = 0; i < constructionUI.Count; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(constructionUI[i]);
        }
    }

    
    #endregion

    /// <summary>
    /// Re-opens the building panel only when CurrentBuildingModule is still the click controller's
    /// selected building, is not null, and no sonar beacon is being placed. The comparison uses the
    /// stored selection, not the argument.
    /// </summary>
    public void UpdateBuildingMenuAfterConstruction(BuildingModule buildingModule)
    {
        if (CurrentBuildingModule == SceneReferenceController.SR.clickController.ClickedBuildingModule && CurrentBuildingModule != null && !SceneReferenceController.SR.objectPlacement.placingSonarBeacon)
            OpenBuildingSpecificPanel(SceneReferenceController.SR.clickController.ClickedBuildingModule);
    }

    public void ToggleBiomePanel(bool toggle)
    {
        biomePanel.SetActive(toggle);
    }

    public void ToggleCrewTab(bool toggle)
    {
        crewTabButton.SetActive(toggle);
    }

    public void UpdateClickedObjectPanel(BuildingModule currentBuilding) // Updates the panel UI that is displayed when a building is clicked
    {
        // The whole refresh sits inside a try block, so a failure in any section is logged by the
        // catch below and does not reach the caller.
        try
        {
            double numberAllocated = 0;
            // The power toggle is offered only when the building allows toggling and is not under
            // attack. TogglePowerButtons runs only when the toggle is visible.
            var showPowerButton = currentBuilding.showBuildingActivityToggle && !currentBuilding.underAttackFromThreat;

            EnableDisablePowerButton(showPowerButton);

            if (showPowerButton)
                TogglePowerButtons(currentBuilding.BuildingActivityToggle);

            if (droneReassingmentCanvas.activeInHierarchy)
            {
                droneReassingmentCanvas.SetActive(false);
            }

            // CurrentBuildingModule is assigned here. UpdateBuildingConstructionPanel and
            // UpdateResearchBuildingUI compare incoming buildings against this value.
            CurrentBuildingModule = currentBuilding;
            // The selection sprite comes from the prefab manager's buildings list, at the index
            // GetBuildingListIndex returns for this building type.
            buildingImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                .buildings[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject
                    .GetBuildingListIndex(currentBuilding.buildingType)]
                .buildingSelectionSprite;
            // Joins the localized name and the building's number, then upper-cases the result. A
            // localized name "Pump" with number 3 becomes "PUMP 3".
            generalNameText.text =  $"{LocalizationManager.Localize(currentBuilding.objectName)} {SceneReferenceController.SR.buildingManager.GetBuildingNumber(currentBuilding)}".ToUpper();
            generalDescriptionText.gameObject.SetActive(true);
            generalDescriptionText.text = LocalizationManager.Localize(currentBuilding.objectDescription);
            buildingEfficiencyGameObject.SetActive(true);
            
            bool hasAddTabDescription = currentBuilding.objectTabDescription != "";
            
            buildingIntegrityObject.SetActive(true);
            buildingIntegrityText.text = currentBuilding.BuildingIntegrity + "%";
            // The label shows the integrity value in full, while the slider gets the value cut to
            // a whole number. An integrity of 87.6 reads "87.6%" with the slider at 87.
            buildingIntegritySlider.value = ((int)currentBuilding.BuildingIntegrity);

            if (!currentBuilding.playerCanDestroyInMenu)
            {
                destroyBuildingButton.gameObject.SetActive(false);
                destroyBuildingImage.gameObject.SetActive(true);
            }
            else
            {
                destroyBuildingButton.gameObject.SetActive(true);
                destroyBuildingImage.gameObject.SetActive(false);
            }
            
            // The repair button is offered only when integrity is below 100, no repair units are
            // assigned, and the state is neither MarkedForRepair nor Repairing. A MarkedForRepair
            // building only turns on the queued highlight and leaves the button objects as they
            // were. All other cases hide the button and disable its animator.
            if ((currentBuilding.BuildingIntegrity < 100) && currentBuilding.repairUnits.Count == 0 &&
                (currentBuilding.currentBuildingIntegrityState !=
                 BuildingModule.BuildingIntegrityState.MarkedForRepair) &&
                (currentBuilding.currentBuildingIntegrityState !=
                 BuildingModule.BuildingIntegrityState.Repairing))
            {
                repairBuildingButton.gameObject.SetActive(true);
                repairBuildingImage.gameObject.SetActive(false);
                repairQueuedHighlight.SetActive(false);
                if(!repairBuildingButtonAnimator.enabled)
                    repairBuildingButtonAnimator.enabled = true;
            
            }else if (currentBuilding.currentBuildingIntegrityState ==
                      BuildingModule.BuildingIntegrityState.MarkedForRepair)
            {
                repairQueuedHighlight.SetActive(true);
            }
            else
            {
                repairQueuedHighlight.SetActive(false);
                repairBuildingButton.gameObject.SetActive(false);
                repairBuildingImage.gameObject.SetActive(true);
                repairBuildingButtonAnimator.enabled = false;
            }

            // The crew panel buildingPanels[0] is switched on only for a crewed building with no
            // habitation module whose construction is complete. A crewed building still being
            // built leaves that panel unchanged.
            if (currentBuilding.RequiresCrew && currentBuilding.habitationModule == false)
            {
                if (currentBuilding.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
                    buildingPanels[0].SetActive(true);
            }
            else if (currentBuilding.habitationModule != null &&
                     currentBuilding.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                buildingPanels[0].SetActive(false);
                buildingPanels[11].SetActive(false);
            }else if (currentBuilding.lightModule && currentBuilding.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                //SET UI FOR SPOT LAMPS
                buildingPanels[0].SetActive(false);
                buildingPanels[11].SetActive(false);
                buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                buildingIcon.sprite = UIStyle.Instance.GetSprite(UISprites.LightBulb);
            }
            else
            {
                buildingPanels[0].SetActive(false);
            }
            // The crew display uses the same crewed, non-habitation test as above but ignores
            // construction stage. The priority shown is the building's own userPriority.
            crewPriority.SetCrewDisplay(currentBuilding.requiresCrew && currentBuilding.habitationModule == false);
            crewPriority.SetPriority(currentBuilding.userPriority);

            SetBuildingPowerUI(currentBuilding);
            
            SetBuildingOxygenUI(currentBuilding);

            var buildingRolesCount = 0;
            // buildingRolesCount counts only Workplace roles. It feeds the non-habitation staffing
            // ratio and the efficiency test further down.
            if (currentBuilding.buildingRoles.Count > 0)
            {
                buildingRolesCount = currentBuilding.buildingRoles.Where(x => x.roleType == RoleType.Workplace).Count();


                // Habitation buildings other than the hub compare residents against all roles. For
                // example, 3 residents and 4 roles give "3/4" and "75%". With no residents, the
                // count still shows but the percentage reads "N/A".
                if (currentBuilding.habitationModule != null && currentBuilding.buildingType != BuildingTypesEnum.CentralHub)
                {
                    if (currentBuilding.buildingRoles.Count > 0 && currentBuilding.allResidentialCrew.Count > 0)
                    {
                        numberAllocated = ((double)currentBuilding.allResidentialCrew.Count / 
                                           (double)currentBuilding.buildingRoles.Count);
                        numberAllocated *= 100;
                        // Math.Round with no mode argument rounds halves to the even number. So
                        // 62.5 becomes 62, and 63.5 becomes 64.
                        numberAllocated = Math.Round(numberAllocated, 0);
                        buildingEmployed.text = $"{currentBuilding.allResidentialCrew.Count}/{currentBuilding.buildingRoles.Count}";
                        buildingEmployedPercentage.text = $"{numberAllocated}%";
                    }
                    else
                    {
                        buildingEmployed.text = $"{currentBuilding.allResidentialCrew.Count}/{currentBuilding.buildingRoles.Count}";
                        buildingEmployedPercentage.text = "N/A";
                    }
                }
                else if (currentBuilding.buildingType == BuildingTypesEnum.CentralHub)
                {
                    // The hub shows residents against a fixed 99 and never shows a percentage.
                    buildingEmployed.text = $"{currentBuilding.allResidentialCrew.Count}/99";
                    buildingEmployedPercentage.text = "N/A";
                }
                else
                {
                    // Staffing adds assigned workplace crew to automated workplace roles. For
                    // example, 2 crew and 1 automated role out of 4 workplace roles give "3/4" and
                    // "75%". The percentage appears only when at least one crew member is
                    // assigned, otherwise it is "N/A".
                    var totalEmployed = currentBuilding.allWorkplaceCrew.Count + currentBuilding.buildingRoles.Where(x => x.roleType == RoleType.Workplace && x.IsAutomated).ToArray().Length;
                    if (currentBuilding.buildingRoles.Count > 0 && currentBuilding.allWorkplaceCrew.Count > 0)
                    {
                        numberAllocated = ((double)totalEmployed /
                                           (double)buildingRolesCount);
                        numberAllocated *= 100;
                        numberAllocated = Math.Round(numberAllocated, 0);
                        buildingEmployed.text = $"{totalEmployed}/{buildingRolesCount}";
                        buildingEmployedPercentage.text = $"{numberAllocated}%";
                    }
                    else
                    {
                        buildingEmployed.text = $"{totalEmployed}/{buildingRolesCount}";
                        buildingEmployedPercentage.text = "N/A";
                    }
                }
            }
            else
            {
                buildingEmployed.text = $"0/0";
                buildingEmployedPercentage.text = "N/A";
            }

            // The efficiency details appear when the building has workplace roles, or when it
            // ignores efficiency and is fully functional. Other fully functional buildings show
            // 100% and the rest show 0%.
            if (buildingRolesCount > 0 || (currentBuilding.ignoreEfficiency && currentBuilding.FullyFunctional) )
            {
                buildingEfficiencyGameObject.SetActive(true);
                buildingRequiredSkillText.text =
                    LocalizationManager.Localize(
                        $"_{currentBuilding.buildingRequiredSpecialistType.ToString()}");
                // The skill label colour, icon and icon colour are looked up by the specialist
                // enum's integer value. These arrays must follow the enum's order and cover every
                // value.
                buildingRequiredSkillTextBackground.color = skillBackgroundColours[(int)currentBuilding
                    .buildingRequiredSpecialistType];
                buildingRequiredSkillImage.sprite =
                    allCrewSkillImages[(int)currentBuilding.buildingRequiredSpecialistType];
                buildingRequiredSkillImage.color =
                    skillColours[(int)currentBuilding.buildingRequiredSpecialistType];
                buildingProductivityText.text =
                    currentBuilding.CalculateProductivity(currentBuilding.buildingEfficiencyScore);
                var efficiencyDescriptor = currentBuilding.CalculateProductivity(currentBuilding.buildingEfficiencyScore);
                buildingProductivitySlider.value = currentBuilding.buildingEfficiencyScore;
                buildingEfficiencyItem.ShowEffectInfo((int)buildingProductivitySlider.value, buildingProductivityText.text);
            }
            else if (currentBuilding.FullyFunctional)
            {
                buildingProductivitySlider.value = 100;
                buildingProductivityText.text = $"{buildingProductivitySlider.value}%";
                
            }else
            {
                buildingProductivitySlider.value = 0;
                buildingProductivityText.text = $"{buildingProductivitySlider.value}%";
            }

            // A building with a habitation module gets the _CrewTabText label. Every other
            // building gets _HabitationModuleTabText.
            if (currentBuilding.habitationModule != null)
            {
                crewTabText.text = LocalizationManager.Localize("_CrewTabText");
            }
            else
            {
                crewTabText.text = LocalizationManager.Localize("_HabitationModuleTabText");
            }

            //Power Generators
            if (buildingPanels[1].activeSelf)
            {
                // The skill score is recalculated first. The generator panel is then drawn and
                // subscribed so that later power-output changes call UpdatePowerGeneratorPanel.
                currentBuilding.CalculateBuildingSkillScore();
                UpdatePowerGeneratorPanel(this,currentBuilding);
                currentBuilding.powerGeneratorModule.OnPowerOutputChange +=
                    UpdatePowerGeneratorPanel;
            }

            // This chain handles only the first active panel, checked in order: central hub, then
            // power grid, then oxygen generator. If the hub panel is active, the others are
            // skipped.
            if (buildingPanels[19].activeSelf)
            {
                UpdateCentralHubPanel(currentBuilding);
            }
            else if (buildingPanels[15].activeSelf)
            {
                UpdatePowerGridPanel(currentBuilding);
            }
            //Oxygen Generators
            else if (buildingPanels[2].activeSelf)
            {
                // Same order as the power generator: recalculate the skill score, draw the panel,
                // subscribe to output changes, then set the generator text.
                currentBuilding.CalculateBuildingSkillScore();
                UpdateOxygenGeneratorUI(this, currentBuilding);
                currentBuilding.oxygenGeneratorModule.OnO2OutputChange +=
                    UpdateOxygenGeneratorUI;
                SetOxygenGeneratorText(currentBuilding);
            }

            // Mining Relay
            if (currentBuilding.miningRelayModule)
            {
                // From here on the checks are separate ifs, not an else chain. A building holding
                // several of these modules gets every matching updater.
                UpdateMiningRelayUI();
            }

            // Hospital
            if (currentBuilding.medicalBayModule)
            {
                UpdateHospitalUI();
            }

            if (currentBuilding.brigmodule)
            {
                UpdateBrigUI();
            }

            if (currentBuilding.stabiliserModule)
            {
                UpdateStabiliserUI();
            }
            
            if (currentBuilding.sonarTowerModule)
            {
                UpdateSonarTowerUI(this,currentBuilding);
            }

            if (currentBuilding.defensiveTowerModule)
            {
                defensiveTowerPanel.UpdateUI(currentBuilding.defensiveTowerModule);
            }

            if (currentBuilding.destroyedLab)
                UpdateDestroyedLabUI();
            
            // A building whose sonar module has a parent tower shows that tower's beacon status,
            // read through the parent module's buildingModule.
            if(currentBuilding.sonarModule != null && currentBuilding.sonarModule.parentSonarTowerModule)
            {
                ScanModule parentSonarModule = currentBuilding.sonarModule.parentSonarTowerModule;
                UpdateSonarTowerUI(this,parentSonarModule.buildingModule);
            }

            if (currentBuilding.cloningLabModule != null)
            {
                // The clicked lab is stored in the cloning manager before the cloning menu is
                // asked to show the batching status.
                SceneReferenceController.SR.cloningManager.selectedCloningLabModule = currentBuilding;
                SceneReferenceController.SR.menuController.menuControllerCloning.ShowBatchingStatus();
            }

            if (buildingPanels[21].activeSelf)
            {
                UpdateFaunaHarvesterUI(currentBuilding);
            }

            if (buildingPanels[22].activeSelf)
            {
                UpdateRestoratorUI();
            }

            // Operability is set from this building first. For an attachment connected to another
            // building, the second call then sets it again from the connected building, so that
            // building's state is what remains.
            ToggleBuildingOperability(currentBuilding.FullyFunctional,
                currentBuilding.alwaysDegradeIntegrity); // Turn on and off ui depending on whether the buildings is operational
            
            if (currentBuilding.attachmentModuleBuilding != null && currentBuilding.attachmentModuleBuilding.connectedToBuildingModule != null)
                ToggleBuildingOperability(currentBuilding.attachmentModuleBuilding.connectedToBuildingModule.FullyFunctional,
                    currentBuilding.attachmentModuleBuilding.connectedToBuildingModule.alwaysDegradeIntegrity); // Turn on and off ui depending on whether the buildings is operational

            ResetBuildingButtons();
            
            // When forceThrow is set, a NullReferenceException is raised here and handled by the
            // catch below like any other failure.
            if (forceThrow)
                throw new NullReferenceException();
        }
        catch(Exception exception)
        {
            // The log names the building's game object. A null building is logged as "Null
            // building", and the selected panels are closed instead.
            string name;
            if (currentBuilding != null)
            {
                name = currentBuilding.gameObject.name;
            }
            else
            {
                name = "Null building";
                CloseSelectedUIPanels(true);
                currentBuilding = null;
            }
            Debug.LogError("Error showing clicked object info for: " + name + "\n\t" + exception);
        }
    }

    /// <summary>
    /// Reads power from the generator module if the building has one, otherwise from CurrentPower.
    /// Generators show a positive value with "+", and consumers show a positive value with "-". For
    /// example, a generator output of 12 shows "+12" and a consumer drawing 5 shows "-5". Zero
    /// shows "0", and negative values are printed as they are.
    /// </summary>
    void SetBuildingPowerUI(BuildingModule currentBuilding)
    {
        bool hasPowerModule = currentBuilding.powerGeneratorModule != null;
        float powerOutput = hasPowerModule ? currentBuilding.powerGeneratorModule.PowerOutput : currentBuilding.CurrentPower;

        string powerAmountString = powerOutput == 0 ? "0" : hasPowerModule ? powerOutput > 0 ? $"+{powerOutput}" : $"{powerOutput}" : powerOutput > 0 ? $"-{powerOutput}" : $"{powerOutput}";

        // For power consumers, the grid label is the last character of the grid's name, so "Grid
        // 2" shows "2". The name must not be empty, or Substring is given -1 and throws. A
        // negative output matches no branch and leaves the previous text.
        if (currentBuilding.requiresPower)
        {
            PowerGrid _powergrid = currentBuilding.powerGridRef;
            if (_powergrid == null)
            {
                buildingPowerGrid.text = "?";
                buildingPowerAmount.text = powerAmountString;
                buildingPowerAmount.color = Color.grey;
                return; // Null Power grid
            }

            if (powerOutput > 0)
            {
                // ON
                buildingPowerGrid.text = _powergrid.powerGridName.Substring(_powergrid.powerGridName.Length - 1);
                buildingPowerAmount.text = powerAmountString;
                buildingPowerAmount.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
            }
            else if (powerOutput == 0 && currentBuilding.BuildingActivityToggle)
            {
                //OFF - POWERED
                buildingPowerGrid.text =_powergrid.powerGridName.Substring(_powergrid.powerGridName.Length - 1);
                // A switched-on consumer receiving no power shows its full RequiredPower as a red
                // deficit rather than the 0 it currently gets.
                buildingPowerAmount.text = $"-{currentBuilding.RequiredPower}";
                buildingPowerAmount.color = UIStyle.Instance.GetColour(UIColours.Red);
            }
            else if (powerOutput == 0 && currentBuilding.BuildingActivityToggle == false)
            {
                //OFF - UNPOWERED
                buildingPowerGrid.text = _powergrid.powerGridName.Substring(_powergrid.powerGridName.Length - 1);
                buildingPowerAmount.text = $"{currentBuilding.CurrentPower}";
                buildingPowerAmount.color = UIStyle.Instance.GetColour(UIColours.Grey);
            }
        }
        else
        {
            // Buildings that don't need power show a grid only if they are the hub or have a
            // generator module. Such a building shows grey when its output is zero and it is
            // switched off, and highlighted otherwise.
            if (currentBuilding.buildingType == BuildingTypesEnum.CentralHub ||
                currentBuilding.powerGeneratorModule != null)
            {
                PowerGrid _powergrid = currentBuilding.powerGridRef;
                if (_powergrid == null)
                {
                    buildingPowerGrid.text = "NA";
                    buildingPowerAmount.text = powerAmountString;
                    buildingPowerAmount.color = UIStyle.Instance.GetColour(UIColours.Grey);
                    return;
                }

                if (powerOutput == 0 && currentBuilding.BuildingActivityToggle == false)
                {
                    //OFF - UNPOWERED.
                    buildingPowerGrid.text = _powergrid.powerGridName.Substring(_powergrid.powerGridName.Length - 1);
                    buildingPowerAmount.text = powerAmountString;
                    buildingPowerAmount.color = UIStyle.Instance.GetColour(UIColours.Grey);
                }
                else
                {
                    // ON
                    buildingPowerGrid.text = _powergrid.powerGridName.Substring(_powergrid.powerGridName.Length - 1);
                    buildingPowerAmount.text = powerAmountString;
                    buildingPowerAmount.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                }
            }
            else
            {
                // None 
                buildingPowerGrid.text = "NA";
                buildingPowerAmount.text = "NA";
                buildingPowerAmount.color = Color.grey;
            }
        }
     }

    /// <summary>
    /// Air quality is blue when the modifier is above zero and red otherwise, so a modifier of 0
    /// shows as a red "0%". The hub uses the same colouring but shows its generator's output
    /// instead of consumption.
    /// </summary>
    void SetBuildingOxygenUI(BuildingModule currentBuilding)
    {
        if (currentBuilding.requiresOxygen && currentBuilding.buildingType != BuildingTypesEnum.CentralHub)
        {
            airQualityBG.color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
            airQualityIcon.color = UIStyle.Instance.GetColour(UIColours.Blue);
            if (currentBuilding.airQualityModifier > 0)
            {
                buildingAirQuality.text = $"+{currentBuilding.airQualityModifier}%";
            }
            else
            {
                airQualityBG.color = UIStyle.Instance.GetColour(UIColours.DarkRed);
                airQualityIcon.color = UIStyle.Instance.GetColour(UIColours.Red);
                buildingAirQuality.text = $"{currentBuilding.airQualityModifier}%";
            }

            OxygenGrid _oxygenGrid = currentBuilding.oxygenGridRef;
            if (_oxygenGrid == null)
            {
                buildingOxygenGrid.text = $"NA";
                buildingOxygenAmount.text = "NA";
                return; // Null oxygen grid
            }

            if (currentBuilding.BuildingActivityToggle == true) // Power ON
            {
                var currentBuildingOxygenAmount = currentBuilding.CurrentOxygen;
                var amountString = currentBuildingOxygenAmount == 0 ? $"0" : $"-{currentBuildingOxygenAmount}";
                buildingOxygenGrid.text = _oxygenGrid.OxygenGridName.Substring(_oxygenGrid.OxygenGridName.Length - 1);
                // A switched-on consumer shows its current draw when positive, otherwise its
                // required amount. The colour is highlighted only when current equals required.
                // With a requirement of 4, a draw of 2 shows "-2" in red and a draw of 0 shows
                // "-4" in red.
                buildingOxygenAmount.text = currentBuildingOxygenAmount > 0 ? amountString : $"-{currentBuilding.RequiredOxygen}";
                buildingOxygenAmount.color = currentBuilding.CurrentOxygen == currentBuilding.RequiredOxygen
                    ? UIStyle.Instance.GetColour(UIColours.DAFFEA)
                    : UIStyle.Instance.GetColour(UIColours.Red);
            }
            else if (currentBuilding.BuildingActivityToggle == false) //Power OFF
            {
                var currentBuildingOxygenAmount = currentBuilding.CurrentOxygen;
                buildingOxygenGrid.text = _oxygenGrid.OxygenGridName.Substring(_oxygenGrid.OxygenGridName.Length - 1);
                buildingOxygenAmount.text = $"0";
                buildingOxygenAmount.color = UIStyle.Instance.GetColour(UIColours.Grey);
            }
        }
        else if (currentBuilding.buildingType == BuildingTypesEnum.CentralHub)
        {
            airQualityBG.color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
            airQualityIcon.color = UIStyle.Instance.GetColour(UIColours.Blue);
            
            if (currentBuilding.airQualityModifier > 0)
            {
                buildingAirQuality.text = $"+{currentBuilding.airQualityModifier}%";
            }
            else
            {
                airQualityBG.color = UIStyle.Instance.GetColour(UIColours.DarkRed);
                airQualityIcon.color = UIStyle.Instance.GetColour(UIColours.Red);
                buildingAirQuality.text = $"{currentBuilding.airQualityModifier}%";
                buildingOxygenAmount.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
            }

            OxygenGrid _oxygenGrid = currentBuilding.oxygenGridRef;
            if (_oxygenGrid == null)
            {
                buildingOxygenGrid.text = $"NA";
                buildingOxygenAmount.text = "NA";
                buildingAirQuality.text = "NA";
                return; // Null oxygen grid
            }

            buildingOxygenGrid.text = _oxygenGrid.OxygenGridName.Substring(_oxygenGrid.OxygenGridName.Length - 1);
            // The hub path reads oxygenGeneratorModule directly, so a hub with a grid must also
            // have a generator module. Here the highlight colour goes on the grid label, not on
            // the amount.
            buildingOxygenAmount.text =$"+{currentBuilding.oxygenGeneratorModule.currentOxygenOutput}"; // OUTPUTTED AMOUNT
            buildingOxygenGrid.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
        }
        else
        {
            // Buildings that neither need oxygen nor are the hub get placeholder text and grey.
            buildingOxygenGrid.text = "?";
            buildingOxygenAmount.text = "-";
            buildingAirQuality.text = "0%";
            buildingOxygenAmount.color = Color.grey;
        }
    }

    /// <summary>
    /// Recomputes currentOxygenOutput from the efficiency score and writes it back to the generator
    /// module before displaying it. oxygenGridRef must be set, because its name, totals and air
    /// quality are read without a null check.
    /// </summary>
    public void UpdateOxygenGeneratorUI(object sender, BuildingModule currentBuilding)
    {
        var meters = LocalizationManager.Localize("_MetresCubedText");
        currentBuilding.oxygenGeneratorModule.currentOxygenOutput = currentBuilding.oxygenGeneratorModule.CalculateOxygenOutputFromScore(currentBuilding.buildingEfficiencyScore);
        buildingOxygenAmount.text = $"+{currentBuilding.oxygenGeneratorModule.currentOxygenOutput}";
        
        string name = currentBuilding.oxygenGridRef.OxygenGridName;
        oxygenGrid.text = name.Substring(name.Length - 1);
        oxygenGridSupply.text = $"{currentBuilding.oxygenGridRef.totalOxygenOutput}";
        oxygenGridDemand.text = $"{currentBuilding.oxygenGridRef.totalOxygenDemand}";
        // Air quality is clamped to 0–100 for both the label and the slider. A grid reading of 130
        // shows 100%, and -5 shows 0%.
        airQualityPercent.text = $"{Math.Clamp(currentBuilding.oxygenGridRef.AirQuality,0,100)}%";
        airQualitySlider.value = Math.Clamp(currentBuilding.oxygenGridRef.AirQuality,0,100);
    }

    public void UpdateResearchBuildingUI(object sender, BuildingModule currentBuilding)
    {
        // Research events for buildings other than the one on screen are ignored.
        if (currentBuilding != CurrentBuildingModule)

            return;


        researchModuleInfoDisplay.ShowReseachModuleInfo(currentBuilding.researchModule);
        
    }

    public void UpdateSonarBeaconUI(object sender, EventArgs args)
    {
        // Scan cooldown becomes a whole percentage, cut down rather than rounded. With float
        // times, 15 of a 60-second interval gives 25, and 14.9 gives 24.
        var value = (int)((SceneReferenceController.SR.sonarTowerManager.CurrentScanCooldownTime / SceneReferenceController.SR.sonarTowerManager.scanIntervalInSeconds) * 100);
        sonarCoolDownTimeSlider.value = value;
    }

    public void UpdateSonarTowerUI(object sender, BuildingModule currentBuilding)
    {
        // The cooldown view appears only when the tower has launched its maximum number of
        // beacons. For example, 3 of a 10 cooldown gives 30. Otherwise, including a building with
        // no sonar tower module, the beacon selection view is shown.
        if (currentBuilding.sonarTowerModule != null &&
            currentBuilding.sonarTowerModule.currentNumberOfSonarBeacons ==
            currentBuilding.sonarTowerModule.maxNumberOfSonarBeacons)
        {
            sonarTowerCoolDownPanel.SetActive(true);
            sonarTowerBeaconSelectionPanel.SetActive(false);
            var timeDividied = (float)((float)currentBuilding.sonarTowerModule.CurrentBeaconCooldown /
                                      (float)currentBuilding.sonarTowerModule.launchBeaconCooldown);
            var value = (int)(timeDividied * 100);
            sonarTowerCoolDownTimeSlider.value = value;
        }
        else
        {
            sonarTowerCoolDownPanel.SetActive(false);
            sonarTowerBeaconSelectionPanel.SetActive(true);
        }
    }
}
