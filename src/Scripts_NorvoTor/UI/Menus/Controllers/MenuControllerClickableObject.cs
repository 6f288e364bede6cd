using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Rider;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class MenuControllerClickableObject : MonoBehaviour, IInitialise
{
#if false // these members are declared again (fuller) in Assets/Scripts/UI/ClickableObject/MenuControllerClickableObject.cs and Assets/Scripts/MenuControllers/MenuControllerClickableObject.cs
    public BuildingModule CurrentBuildingModule { get; set; }

    [Header("General References")]
    [SerializeField] MenuController menuController;

    [Header("External Crew Assignment")]
    public CrewAssignmentExternal crewAssignmentExternal;

    [SerializeField] SelectedObjectUI selectedObjectUI;
    public UpdatePanel currentPanelUpdate;

    [Header("Selection Panels")]
    [SerializeField] GameObject selectedObjectPanel;
    public List<GameObject> mainSelectionPanels;

    [Header("Power Grid Info")]
    public GameObject buildingPowerGridInfoPanel;

    [Header("Building Icon Images")]
    public Image buildingIconBG;

    public Image buildingIcon;

    [Header("Building Operability")]
    [SerializeField] Image buildingOperableImage;
    [SerializeField] TextMeshProUGUI generalNameText;
    [SerializeField] TextMeshProUGUI buildingCycleCounter;

    [Header("Building GameObjects")]
    [SerializeField] GameObject buildingIntegrityObject;

    [SerializeField] Canvas buildingCyclePanel;

    [Header("Tabs")]
    [SerializeField] GameObject tabParentPanel;

    [SerializeField] GameObject buildingSpecificTabButton;
    [SerializeField] GameObject powerOnButton;
    [SerializeField] GameObject powerOffButton;

    [Header("Building Function Panels")]
    [EnumListLookup(typeof(SelectedObjBuildingPanels))]
    public List<GameObject> buildingPanels;

    [Header("Crew Assignment")]
    public GameObject allAvailableCrewGameObject;

    [SerializeField] private TextMeshProUGUI subCycleCounter;
    [SerializeField] Canvas subCyclePanel;

    [Header("Building Function Buttons")]
    [SerializeField] List<GameObject> buildingFunctionButtons;

    [SerializeField] GameObject sonarTowerBeaconSelectionPanel;

    [Header("Research Panel")]
    public Text scienceProductionText;

    public ResearchModuleInfoDisplay researchModuleInfoDisplay;

    [Header("Repair Lab Panel")]
    [SerializeField] DestroyedLabCanvas destroyedLabCanvas;

    public GameObject baitSelectionPanel;

    public List<SubFactoryConstruction> buildSubs;
#endif

    public void CycleBuildingsOfType(bool forward)
    {
        BuildingModule tempBuilding = SceneReferenceController.SR.clickController.ClickedBuildingModule;

        List<BuildingModule> buildingsOfType = SceneReferenceController.SR.buildingManager.buildingModules
            .Where(x => x.buildingType == tempBuilding.buildingType)
            .ToList();

        int currentBuildingIndex = SceneReferenceController.SR.buildingManager.GetBuildingNumber(tempBuilding);

        #region HUB EXCEPTION

        if (tempBuilding.buildingType == BuildingTypesEnum.CentralHub)
        {
            buildingsOfType.AddRange(
                SceneReferenceController.SR.buildingManager.buildingModules
                    .Where(x => x.buildingType == BuildingTypesEnum.MiniHub)
                    .ToList()
            );
        }
        else if (tempBuilding.buildingType == BuildingTypesEnum.MiniHub)
        {
            buildingsOfType.AddRange(
                SceneReferenceController.SR.buildingManager.buildingModules
                    .Where(x => x.buildingType == BuildingTypesEnum.CentralHub)
                    .ToList()
            );
        }

        #endregion

        if (forward)
        {
            currentBuildingIndex += 1;
            if (currentBuildingIndex > buildingsOfType.Count || currentBuildingIndex < 1)
            {
                currentBuildingIndex = 1;
            }
        }
        else if (!forward)
        {
            currentBuildingIndex -= 1;
            if (currentBuildingIndex < 1 || currentBuildingIndex > buildingsOfType.Count)
            {
                currentBuildingIndex = buildingsOfType.Count;
            }
        }

        SceneReferenceController.SR.cameraController.SendCameraToPosition(buildingsOfType[currentBuildingIndex - 1].transform);

        SceneReferenceController.SR.clickController.raycastHitBuildingModule = buildingsOfType[currentBuildingIndex - 1];
        SceneReferenceController.SR.clickController.raycastHitControllableUnit = null;
        SceneReferenceController.SR.clickController.LeftClickClickableObject(buildingsOfType[currentBuildingIndex - 1]);
    }

    public void CycleSubsOfType(bool forward)
    {
        ControllableUnit tempSub = SceneReferenceController.SR.clickController.clickedControllableUnit;

        List<ControllableUnit> subsOfType = SceneReferenceController.SR.controllableUnitManager.controllableUnits
            .Where(x => x.submarineType == tempSub.submarineType)
            .ToList();

        int currentSubIndex = SceneReferenceController.SR.controllableUnitManager.GetSubmarineNumber(tempSub);

        if (forward)
        {
            currentSubIndex += 1;
            if (currentSubIndex > subsOfType.Count || currentSubIndex < 1)
            {
                currentSubIndex = 1;
            }
        }
        else if (!forward)
        {
            currentSubIndex -= 1;
            if (currentSubIndex < 1 || currentSubIndex > subsOfType.Count)
            {
                currentSubIndex = subsOfType.Count;
            }
        }

        SceneReferenceController.SR.cameraController.SendCameraToPosition(subsOfType[currentSubIndex - 1].transform);

        SceneReferenceController.SR.clickController.raycastHitBuildingModule = null;
        SceneReferenceController.SR.clickController.raycastHitControllableUnit = subsOfType[currentSubIndex - 1];
        SceneReferenceController.SR.clickController.LeftClickClickableObject(subsOfType[currentSubIndex - 1]);
    }

    public void ShowHideSubCyclePanel()
    {
        ControllableUnit tempSub = SceneReferenceController.SR.clickController.clickedControllableUnit;

        int subTypeCount =
            SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x =>
                    x.submarineType == SceneReferenceController.SR.clickController.clickedControllableUnit.submarineType)
                .ToList().Count();

        if (subTypeCount < 2)
        {
            ToggleSubCyclePanel(false);
        }
        else
        {
            ToggleSubCyclePanel(true);
            subCycleCounter.text = SceneReferenceController.SR.controllableUnitManager.GetSubmarineNumber(tempSub).ToString();
        }
    }

    public void ToggleSubCyclePanel(bool toggle)
    {
        subCyclePanel.enabled = toggle;
    }

    public void ShowHideBuildingCyclePanel()
    {
        BuildingModule tempBuilding = SceneReferenceController.SR.clickController.ClickedBuildingModule;

        int buildingTypeCount =
            SceneReferenceController.SR.buildingManager.buildingModules
                .Where(x => x.buildingType == SceneReferenceController.SR.clickController.ClickedBuildingModule.buildingType)
                .ToList().Count();

        #region HUB EXCEPTIONS

        if (tempBuilding.buildingType == BuildingTypesEnum.CentralHub)
        {
            buildingTypeCount += SceneReferenceController.SR.buildingManager.buildingModules
                .Where(x => x.buildingType == BuildingTypesEnum.MiniHub)
                .ToList().Count();
        }
        else if (tempBuilding.buildingType == BuildingTypesEnum.MiniHub)
        {
            buildingTypeCount += SceneReferenceController.SR.buildingManager.buildingModules
                .Where(x => x.buildingType == BuildingTypesEnum.CentralHub)
                .ToList().Count();
        }

        #endregion

        if (tempBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel || tempBuilding.buildingType == BuildingTypesEnum.PowerLine)
        {
            buildingCyclePanel.enabled = false;
        }
        else if (buildingTypeCount < 2)
        {
            buildingCyclePanel.enabled = false;
        }
        else
        {
            buildingCyclePanel.enabled = true;
            buildingCycleCounter.text = SceneReferenceController.SR.buildingManager.GetBuildingNumber(tempBuilding).ToString();
        }
    }

    void CloseSelectedUIPanels(bool shutTheWholeWindow = false)
    {
        selectedObjectUI.ClosePanel();
        selectedObjectUI.selectedHabitat.PanelStatus = false;

        if (shutTheWholeWindow)
        {
            selectedObjectPanel.SetActive(false);
            currentPanelUpdate = null;
        }
    }

    public void CloseAllPanels()
    {
        menuController.menuControllerToolTip.DeactivateToolTip();

        //closing the selected info
        selectedObjectPanel.SetActive(false);

        //close the power grid info
        buildingPowerGridInfoPanel.SetActive(false);

        //close the specific object panels
        CloseSelectedUIPanels();

        powerOnButton.SetActive(false);
        powerOffButton.SetActive(false);

        allAvailableCrewGameObject.SetActive(false);

        baitSelectionPanel.SetActive(false);

        #region CLOSE ALL PANELS

        for (int i = 0; i < buildingPanels.Count; i++)
        {
            buildingPanels[i].SetActive(false);
        }

        #endregion

        currentPanelUpdate = null;

        crewAssignmentExternal.DeactivateHoverPanel();
        SceneReferenceController.SR.menuController.menuControllerBuilding.HideBuildingCost();
    }

    public void ClearAllSubscriptions(BuildingModule building)
    {
        if (building.researchModule)
        {
            building.researchModule.OnRDOutputChange -= UpdateResearchBuildingUI;
        }

        if (building.oxygenGeneratorModule)
        {
            building.oxygenGeneratorModule.OnO2OutputChange -= UpdateOxygenGeneratorUI;
        }

        if (building.powerGeneratorModule)
        {
            building.powerGeneratorModule.OnPowerOutputChange -= UpdatePowerGeneratorPanel;
        }

        if (building.genomeHuntingModule)
        {
            building.genomeHuntingModule.OnFishProductionUpdated -= UpdateBaitPool;
            building.genomeHuntingModule.OnCounterValueChanged -= UpdateTrapUI;
        }

        if (building.genomeProductionModule)
        {
            building.genomeProductionModule.OnFishProductionUpdated -= UpdateBaitPool;
        }

        if (building.sonarTowerModule)
        {
            building.sonarTowerModule.OnCooldownChange -= UpdateSonarTowerUI;
        }

        if (building.sonarModule)
        {
            SceneReferenceController.SR.sonarTowerManager.OnScanCooldownChange -= UpdateSonarBeaconUI;
        }
    }

    public void ClearAllSubscriptions(ControllableUnit unit)
    {
        unit.OnSubStatusChange -= UpdateControllableUnitUI;
    }

    public void UpdateCurrentPanel()
    {
        currentPanelUpdate();
    }

    #region OBJECT SELECTION PANEL CONTROL

    public void SetUpClickedBuildingUI(BuildingTypesEnum currentBuildingType)
    {
        SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedButton(currentBuildingType);
        OpenBuildingSpecificPanel(SceneReferenceController.SR.clickController.ClickedBuildingModule);
    }

    public void UpdateClickedBuildingUI()
    {
        CloseSelectedUIPanels();
        UpdateClickedObjectPanel(SceneReferenceController.SR.clickController.ClickedBuildingModule);
    }

    public void UpdateClickedCrewUI()
    {
        UpdateClickedObjectPanel(SceneReferenceController.SR.clickController.clickedCrew);
    }

    public void UpdateControllableUnitUI()
    {
        selectedObjectUI.UpdateObjectUI(SceneReferenceController.SR.clickController.clickedControllableUnit);
    }

    public void UpdateControllableUnitUI(object sender, ControllableUnit unit)
    {
        if (unit == SceneReferenceController.SR.clickController.clickedControllableUnit)
        {
            selectedObjectUI.UpdateObjectUI(unit);
        }
    }

    public void UpdateAnimalUI()
    {
        selectedObjectUI.UpdateObjectUI(SceneReferenceController.SR.clickController.clickedAnimal);
    }

    public void UpdateResourceUI()
    {
        selectedObjectUI.UpdateObjectUI(SceneReferenceController.SR.clickController.clickedResource);
    }

    public void UpdatePointOfInterestUI()
    {
        selectedObjectUI.UpdateObjectUI(SceneReferenceController.SR.clickController.clickedPointOfInterest);
    }

    public void UpdateTumorUI()
    {
        selectedObjectUI.UpdateObjectUI(SceneReferenceController.SR.clickController.clickedTumor);
    }

    private void ResetBuildingButtons()
    {
        for (int i = 0; i < buildingFunctionButtons.Count; i++)
        {
            buildingFunctionButtons[i].SetActive(false);
        }
    }

    public void OpenBuildingSpecificPanel(BuildingModule currentBuilding)
    {
        tabParentPanel.SetActive(true);
        ToggleBiomePanel(false);

        if (CurrentBuildingModule == SceneReferenceController.SR.clickController.ClickedBuildingModule && allAvailableCrewGameObject.activeSelf)
        {
            allAvailableCrewGameObject.SetActive(true);
        }
        else
        {
            allAvailableCrewGameObject.SetActive(false);

            CurrentBuildingModule = currentBuilding;

            if (currentBuilding.buildingType != BuildingTypesEnum.CentralHub && !currentBuilding.stockpileModule)
            {
                if (currentBuilding.BuildingActivityToggle)
                {
                    ToggleAdditionalUIElements(currentBuilding.BuildingActivityToggle);
                }
            }
            else if (currentBuilding.buildingType == BuildingTypesEnum.CentralHub)
            {
                currentBuilding.showBuildingActivityToggle = false;
            }

            SelectMainPanel(mainSelectionPanels[0]); //the building actions tab panel
            bool activityTogglePossible =
                currentBuilding.showBuildingActivityToggle && !currentBuilding.underAttackFromThreat;
            EnableDisablePowerButton(activityTogglePossible);

            if (activityTogglePossible)
            {
                TogglePowerButtons(currentBuilding.BuildingActivityToggle);
            }

            buildingIcon.sprite =
                SceneReferenceController.SR.prefabManager.GetBuildingSprite(
                    SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(currentBuilding.buildingType));

            #region DETERMINE BUILDING FUNCTION

            //if the building is fully built
            if (!currentBuilding.buildingRequiresConstruction ||
                currentBuilding.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                switch (currentBuilding.buildingType)
                {
                    case BuildingTypesEnum.CentralHub:
                    case BuildingTypesEnum.MiniHub:
                        SelectPanel(buildingPanels[19]); //Hub
                        buildingIntegrityObject.SetActive(false);
                        buildingOperableImage.gameObject.SetActive(false);
                        buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
                        break;
                    default:
                        if (currentBuilding.habitationModule != null)
                        {
                            buildingSpecificTabButton.SetActive(false);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Green);
                        }
                        else if (currentBuilding.powerGeneratorModule)
                        {
                            if (currentBuilding.buildingType == BuildingTypesEnum.BiomassGenerator)
                            {
                                SelectPanel(buildingPanels[21]); //renewable resource
                                UpdateFaunaHarvesterUI(currentBuilding);
                            }
                            else
                            {
                                SelectPanel(buildingPanels[1]); //power gen
                            }

                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.PowerYellow);
                        }
                        else if (currentBuilding.oxygenGeneratorModule)
                        {
                            SelectPanel(buildingPanels[2]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Blue);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.CloningLab)
                        {
                            SelectPanel(buildingPanels[6]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.DestroyedCentralHub)
                        {
                            SelectPanel(buildingPanels[24]);
                            destroyedLabCanvas.CloseSamplePanel();
                            UpdateDestroyedLabUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
                        }
                        else if (currentBuilding.researchModule)
                        {
                            currentBuilding.researchModule.OnRDOutputChange += UpdateResearchBuildingUI;
                            SelectPanel(buildingPanels[5]);
                            scienceProductionText.text =
                                "+" + LocalizationManager.Localize("_UnlockCostText", currentBuilding.researchModule.CurrentScienceOutput);
                            researchModuleInfoDisplay.ShowReseachModuleInfo(currentBuilding.researchModule);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Turquoise);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.VehicleManufacturing)
                        {
                            SelectPanel(buildingPanels[3]);

                            if (!currentBuilding.vehicleManufacturingModule.isProducing)
                            {
                                foreach (SubFactoryConstruction sub in buildSubs)
                                {
                                    sub.canDisplayCost = true;
                                }

                                CompleteDroneProduction();
                            }
                            else
                            {
                                SetDroneUI(currentBuilding.vehicleManufacturingModule);
                            }

                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                        }
                        else if (currentBuilding.sonarModule || currentBuilding.demolitionModule)
                        {
                            ToggleCrewTab(false);
                            SelectPanel(buildingPanels[17]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                        }
                        else if (currentBuilding.sonarTowerModule)
                        {
                            ToggleCrewTab(false);
                            currentBuilding.sonarTowerModule.OnCooldownChange += UpdateSonarTowerUI;
                            SelectPanel(buildingPanels[4]);
                            SetBiomeScanButton(sonarTowerBeaconSelectionPanel.transform.GetChild(5));
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                        }
                        else if (currentBuilding.stockpileModule != null) //if it is a stockpile building
                        {
                            ToggleCrewTab(false);
                            SelectPanel(buildingPanels[0]);
                            if (currentBuilding.stockpileModule.stockpileType == StockpileTypeEnum.Food)
                            {
                                buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Green);
                            }
                            else if (currentBuilding.stockpileModule.stockpileType == StockpileTypeEnum.BuildingMaterial)
                            {
                                buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                            }
                            else if (currentBuilding.stockpileModule.stockpileType == StockpileTypeEnum.Fuel)
                            {
                                buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                            }
                        }
                        else if (currentBuilding.productionModule != null) //if it is a production building
                        {
                            if (currentBuilding.buildingType == BuildingTypesEnum.BasicHighQualityFarm ||
                                currentBuilding.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm)
                            {
                                SelectPanel(buildingPanels[21]);
                                if (currentBuilding.snappedHabitat != null)
                                {
                                    UpdateFaunaHarvesterUI(currentBuilding);
                                }
                            }
                            else
                            {
                                SelectPanel(buildingPanels[7]); //standard production panel
                                menuController.menuControllerManufacturing.UpdateManufacturingUI();
                            }

                            switch (currentBuilding.productionModule.resource)
                            {
                                case ResourceType.Coal:
                                case ResourceType.Oil:
                                    buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
                                    break;
                                case ResourceType.Concrete:
                                case ResourceType.Steel:
                                case ResourceType.Iron:
                                case ResourceType.QuartzGlass:
                                case ResourceType.Aluminium:
                                case ResourceType.Copper:
                                case ResourceType.Lead:
                                    buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                                    break;
                                case ResourceType.LowQualityFood:
                                case ResourceType.HighQualityFood:
                                    buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Green);
                                    break;
                                default:
                                    if (currentBuilding.genomeProductionModule != null &&
                                        currentBuilding.genomeProductionModule.requiresTrench)
                                    {
                                        buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                                    }
                                    break;
                            }
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel ||
                                 currentBuilding.buildingType == BuildingTypesEnum.Elevator ||
                                 currentBuilding.buildingType == BuildingTypesEnum.Junction ||
                                 currentBuilding.buildingType == BuildingTypesEnum.PowerLine)
                        {
                            SelectPanel(buildingPanels[9]);
                            generalNameText.text = LocalizationManager.Localize("_BuildingConnectingTunnelText");
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Blue);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.SubmarineCommand )
                        {
                            SelectPanel(buildingPanels[11]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.DefensiveTower)
                        {
                            SelectPanel(buildingPanels[11]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.MiningRelay)
                        {
                            SelectPanel(buildingPanels[12]);
                            SetUpMiningRelayUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.GenomeHunter ||
                                 currentBuilding.buildingType == BuildingTypesEnum.AdvancedFaunaTrap)
                        {
                            currentBuilding.genomeHuntingModule.OnFishProductionUpdated += UpdateBaitPool;
                            SelectPanel(buildingPanels[13]);
                            SetUpTrapUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Pink);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.TrenchExtractor)
                        {
                            currentBuilding.genomeProductionModule.OnFishProductionUpdated += UpdateBaitPool;
                            SelectPanel(buildingPanels[13]);
                            SetUpTrapUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Purple);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.ObservationTower)
                        {
                            SelectPanel(buildingPanels[16]);
                            SetUpObservationTowerUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Green);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.OilDrill)
                        {
                            SelectPanel(buildingPanels[14]);
                            SetUpOilDrillUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.OilWell)
                        {
                            SelectPanel(buildingPanels[14]);
                            SetUpOilWellUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                        }
                        else if (currentBuilding.powerGridModule != null)
                        {
                            buildingSpecificTabButton.SetActive(false);
                            SelectPanel(buildingPanels[15]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.PowerYellow);
                        }
                        else if (currentBuilding.medicalBayModule != null)
                        {
                            SelectPanel(buildingPanels[18]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Green);
                        }
                        else if (currentBuilding.stabiliserModule != null)
                        {
                            SelectPanel(buildingPanels[20]);
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Pink);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.MarineRestorator)
                        {
                            SelectPanel(buildingPanels[22]);
                            SetUpRestoratorUI();
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.Brig)
                        {
                            SelectPanel(buildingPanels[23]);
                            SetUpBrigUI();
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.Grey);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.HydroTurbine)
                        {
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.PowerYellow);
                        }
                        else if (currentBuilding.buildingType == BuildingTypesEnum.OxygenCollector)
                        {
                            buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
                        }
                        
                        break;
                }

                currentBuilding.OnBuildingConstructionPercentageChange -= UpdateBuildingConstructionPanel;
            }
            //if the building is not constructed
            else
            {
                currentBuilding.OnBuildingConstructionPercentageChange += UpdateBuildingConstructionPanel;
                UpdateBuildingConstructionPanel(currentBuilding, currentBuilding);

                SelectPanel(buildingPanels[10]);
                buildingIconBG.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                buildingIcon.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
                RebuildConstructionUI();
            }

            #endregion

            #region OTHER SPECIFIC ELEMENTS

            if (currentBuilding.powerGeneratorModule != null || currentBuilding.powerLineModule != null)
            {
                buildingPowerGridInfoPanel.SetActive(true);
            }
            else
            {
                buildingPowerGridInfoPanel.SetActive(false);
            }

            UpdatePowerGridUI(currentBuilding);

            #endregion
        }
    }

    private void SetBiomeScanButton(Transform transform)
    {
        bool longRangeScanUnlocked = SceneReferenceController.SR.upgradeController.isLongRangeScanUnlocked;

        Button button = transform.GetComponent<Button>();
        SharedButtonBehaviour buttonBehaviour = transform.GetComponent<SharedButtonBehaviour>();
        Image buttonBgImage = buttonBehaviour.buttonText.transform.GetComponentInParent<Image>();

        if (longRangeScanUnlocked)
        {
            button.interactable = true;
            buttonBehaviour.buttonIcon.color = new Color32(200, 120, 255, 255);
            buttonBgImage.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
        }
        else
        {
            button.interactable = false;
            buttonBehaviour.buttonIcon.color = UIStyle.Instance.GetColour(UIColours.Grey);
            buttonBgImage.color = UIStyle.Instance.GetColour(UIColours.Grey);
        }
    }

    #endregion
}
