/*
 * Fills the manufacturing panel for the building selected in the click controller, reading its
 * ProductionModule and the global resource stores through SceneReferenceController.SR.
 * UpdateManufacturingUI is the entry point: it switches between the single-input and two-input
 * layouts, applies the colour scheme, then routes to one of three views. Farms and biomass
 * generators go to the embedded FaunaHarvestersUI, extractors and producers go to
 * UpdateProductionUI, and converters go to UpdateConversionUI. Every refresh rewrites the same
 * serialized UI references in place, so later steps override earlier ones, and a full stockpile
 * replaces rates and timers with a halted state.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// Holds only scene references set in the inspector and keeps no game state of its own; everything
/// shown is recomputed from the clicked building on each refresh.
/// </summary>
public class MenuControllerManufacturing : MonoBehaviour
{
    [Header("Manufacturing Process references")]
    public GameObject ManufacturingPanelGameObject;

    [Header("GameObjects")]
    public GameObject productionGroup;
    public GameObject conversionGroup;
    public GameObject conversionGroup2;
    /// <summary>
    /// The single-input and multi-input layouts are mutually exclusive; UpdateManufacturingUI turns
    /// on exactly one, depending on whether the module has a second input resource.
    /// </summary>
    public GameObject conversionInputSingle;
    public GameObject conversionInputMulti;

    #region Conversion -------

    [Header("Conversion Source")]
    public Image conversionSourceResourceImage;
    public TextMeshProUGUI conversionSourceResourceTMP;
    /// <summary>
    /// Shows the current stockpile of the first input, read straight from
    /// resourceController.allResources.
    /// </summary>
    public TextMeshProUGUI conversionSourceResourceRemainingTMP;
    
    public TextMeshProUGUI conversionSourceResource2TMP;
    public TextMeshProUGUI conversionSourceResourceRemaining2TMP;

    [Header("Conversion Output")]
    public Image conversionOutputResourceImage;
    public TextMeshProUGUI conversionOutputResourceTMP;
    public TextMeshProUGUI conversionOutputResourceAmountTMP;
    /// <summary>
    /// Both consumption labels get the same per-day figure, computed from the module's one
    /// inputCost.
    /// </summary>
    public TextMeshProUGUI conversionOutputResourceAmount2TMP;

    public Image convertedResourceImage;
    public TextMeshProUGUI convertedResourceTMP;
    public TextMeshProUGUI convertedResourceAmountTMP;
    #endregion

    #region Production -------
    [Header("Production")]
    public Image sourceTypeImage;
    public TextMeshProUGUI sourceTypeTMP;
    public TextMeshProUGUI sourceAmountTMP;
    public Image infiniteSourceImage;

    public Image productionOutputTypeImage;
    public TextMeshProUGUI outputTypeTMP;
    public TextMeshProUGUI outputAmountTMP;
    public TextMeshProUGUI extractionProductionTMP;
    public TextMeshProUGUI productionExtractionTimeTMP;

    #endregion

    #region Manufacturing Progress -------
    [Header("Manufacturing Progress")]
    public TextMeshProUGUI conversionTimeTMP;
    public Slider conversionSlider;
    /// <summary>
    /// Set to the module's progress fraction, or to 0 when production is halted, not running, or
    /// not possible.
    /// </summary>
    public Slider productionRemainingTimeSlider;
    #endregion

    #region Manufacturing Images ------
    [Header("Manufacturing Images")]
    public Image sourceBGImage;
    public Image crissCrossImage;
    public Image additionalCrissCrossImage;
    public Image outputBGImage;
    public Image outputResourceImage;
    #endregion

    #region Manufacturing Rects
    [Header("Manufacturing Rects")]
    [SerializeField] private RectTransform sourceRect;
    [SerializeField] private RectTransform crissCrossRect;
    [SerializeField] private RectTransform outputRect;

    [SerializeField] private GameObject additionalCrissCrossGameObject;
    [SerializeField] private RectTransform additionalCrissCrossRect;
    #endregion

    #region Manufacturing Food Rects
    [Header("Manufacturing Food Rects")]
    [SerializeField] private List<RectTransform> foodRects = new List<RectTransform>();
    #endregion

    #region Manufacturing Non-Food Rects ---
    [Header("Manufacturing Non-Food Rects")]
    [SerializeField] private List<RectTransform> nonFoodRects = new List<RectTransform>();
    #endregion

    #region Conversion Stockpile Full -------
    [Header("Conversion Stockpile Full")]
    [SerializeField] private GameObject conversionStockpileFullGameObject;
    #endregion

    #region Manufacturing Stockpile Full -------
    [Header("Manufacturing Stockpile Full")]
    [SerializeField] private GameObject stockpileFullGameObject;
    [SerializeField] private TextMeshProUGUI extractionProductionStockpileFullTMP;
    #endregion

    #region Production Habitat
    /// <summary>
    /// A plain serializable class rather than a component, so its references are set inside this
    /// controller's inspector entry.
    /// </summary>
    [SerializeField, Header("Production Habitat")] public FaunaHarvestersUI faunaHarvesters;
    #endregion

    /// <summary>
    /// Starts the first entry in allAvailableProductionIDs, so a building must be selected and its
    /// list must be non-empty; unlike the stop handler, it does not refresh the panel itself.
    /// </summary>
    public void OnClickStartProduction() {
        SceneReferenceController.SR.clickController.ClickedBuildingModule.productionModule.StartProduction(SceneReferenceController.SR.clickController.ClickedBuildingModule.productionModule.allAvailableProductionIDs[0]);
    }

    /// <summary>
    /// Refreshes immediately afterwards so the panel shows the stopped state without waiting for
    /// another update call.
    /// </summary>
    public void OnClickStopProduction() {
        SceneReferenceController.SR.clickController.ClickedBuildingModule.productionModule.StopProduction();
        UpdateManufacturingUI();
    }

    public void OpenManufacturingPanel() {
        UpdateManufacturingUI();
    }

    public void UpdateManufacturingUI() {
        // With no selection or no production module, the panel keeps whatever it showed last,
        // because nothing is cleared before returning.
        if (SceneReferenceController.SR.clickController.ClickedBuildingModule == null) {
            return;
        }

        if (SceneReferenceController.SR.clickController.ClickedBuildingModule.productionModule == null) {
            return;
        }

        ProductionModule productionModule = SceneReferenceController.SR.clickController.ClickedBuildingModule.productionModule;

        // A second input other than None selects the two-input layout; otherwise the single-input
        // layout is used.
        if (productionModule.inputProductionResource2 != ResourceType.None) {
            conversionGroup2.SetActive(true);
            conversionInputSingle.SetActive(false);
            conversionInputMulti.SetActive(true);
        }
        else {
            conversionGroup2.SetActive(false);
            conversionInputSingle.SetActive(true);
            conversionInputMulti.SetActive(false);
        }

        // Colours are applied before the branch views so that SetUIForDepletedExtractionPoint can
        // later override them with red.
        SetUIColours(productionModule);
        BuildingModule buildingModule = SceneReferenceController.SR.clickController.ClickedBuildingModule;

        // Habitat-based buildings are handed to FaunaHarvestersUI, and this branch leaves
        // productionGroup and conversionGroup in whatever state they were in.
        if (buildingModule.buildingType == BuildingTypesEnum.BasicHighQualityFarm || buildingModule.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm || buildingModule.buildingType == BuildingTypesEnum.BiomassGenerator) {
            faunaHarvesters.CheckBuildingStatus(buildingModule);
        }
        else if (productionModule.inputProductionResource == ResourceType.None || productionModule.requiresTrench) {
            productionGroup.SetActive(true);
            conversionGroup.SetActive(false);

            // Manufacturing Facility
            UpdateProductionUI(productionModule);
        }
        else {
            productionGroup.SetActive(false);
            conversionGroup.SetActive(true);

            // Converter
            UpdateConversionUI(productionModule);
        }
    }

    /// <summary>
    /// Builds the converter view: input sprites, names and stock, the per-day consumption and
    /// output rates, and either the stockpile-full state or the remaining time and progress.
    /// </summary>
    private void UpdateConversionUI(ProductionModule currentProductionModule) {
        float daylength = SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;

        // Duration of one production cycle
        float percentagePerCycle = currentProductionModule.BaseProductionTime;

        // Conversion Output Images
        Sprite resourceSprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentProductionModule.inputProductionResource)].resourceSprite;
        // The source and the consumption rows show the same sprite, both taken from the first
        // input resource.
        conversionSourceResourceImage.sprite = conversionOutputResourceImage.sprite = resourceSprite;

        // Conversion Output Names + Remaining
        conversionSourceResourceTMP.text = conversionOutputResourceTMP.text = Localise(currentProductionModule.inputProductionResource).ToUpper(); 
        // The enum value is used as the index into allResources, so resource arrays must be
        // ordered to match ResourceType.
        conversionSourceResourceRemainingTMP.text = string.Format("{0}", SceneReferenceController.SR.resourceController.allResources[(int)currentProductionModule.inputProductionResource]);

        // If there is a second input
        if (currentProductionModule.inputProductionResource2 != ResourceType.None) {
            conversionSourceResource2TMP.text = conversionOutputResourceTMP.text = Localise(currentProductionModule.inputProductionResource2).ToUpper();
            conversionSourceResourceRemaining2TMP.text = string.Format("{0}", SceneReferenceController.SR.resourceController.allResources[(int)currentProductionModule.inputProductionResource2]);
        }

        // Conversion Output Amount (Negative)
        float amountPerDay = (daylength/percentagePerCycle) * currentProductionModule.inputCost;
        conversionOutputResourceAmountTMP.text = string.Format("-{0} per day", amountPerDay);
        conversionOutputResourceAmount2TMP.text = string.Format("-{0} per day", amountPerDay);
        
        // Converted Output Image
        Sprite convertedSprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentProductionModule.resource)].resourceSprite;
        convertedResourceImage.sprite = convertedSprite;

        // Conversion Output Amounts
        convertedResourceTMP.text = Localise(currentProductionModule.resource).ToUpper();
        // Uses the same cycles-per-day figure times productionRate; for example, 12 cycles at a
        // rate of 3 shows "+36 per day".
        convertedResourceAmountTMP.text = string.Format("+{0} per day", currentProductionModule.productionRate * (daylength / percentagePerCycle));

        // Conversion Time
        conversionSlider.SetValueWithoutNotify(5f);
        // The time text is cleared first so that the stockpile-full branch leaves it blank.
        conversionTimeTMP.text = "";

        // When the output resource is at or above its storage cap, the full overlay is shown and
        // the progress bar is zeroed instead of showing a timer.
        if (SceneReferenceController.SR.resourceController.allResources[(int)currentProductionModule.resource] >= SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)currentProductionModule.resource]) {
            conversionStockpileFullGameObject.SetActive(true);
            conversionSlider.SetValueWithoutNotify(0f);
        }
        else {
            conversionStockpileFullGameObject.SetActive(false);

            if (currentProductionModule.estimatedTime.calculatedTimeRemaining > 0) {
                // Remaining time divided by 5 is displayed as hours, rounded down, plus one. For
                // example, a remaining time of 12 gives 2.4, which becomes 2, then 3, so the
                // plural key is used; a remaining time of 3 gives 0 + 1 = 1, so the singular key
                // is used.
                int tempInt = (int)(currentProductionModule.estimatedTime.calculatedTimeRemaining / 5) + 1;
                // Because tempInt is an integer, these two tests cover every value, choosing
                // either the plural or the singular localisation key.
                if (tempInt > 1) {
                    conversionTimeTMP.text = LocalizationManager.Localize("_HoursAbbrevText", tempInt);
                }
                else if (tempInt <= 1) {
                    conversionTimeTMP.text = LocalizationManager.Localize("_1HourAbbrevText", tempInt);
                }
                conversionSlider.SetValueWithoutNotify(currentProductionModule.estimatedTime.percentageProgress);
            }
            else {
                // When no cycle is running, the full base time divided by 5 is shown instead, with
                // no plus-one, and the bar is empty.
                conversionTimeTMP.text = LocalizationManager.Localize("_HoursAbbrevText", (int)(currentProductionModule.BaseProductionTime / 5));
                conversionSlider.SetValueWithoutNotify(0f);
            }
        }
    }

    /// <summary>
    /// The output image is re-enabled first because the trench view hides it and these objects are
    /// shared between views.
    /// </summary>
    private void UpdateProductionUI(ProductionModule currentProductionModule) {
        productionOutputTypeImage.gameObject.SetActive(true);

        SetProductionUI(currentProductionModule);

        // This runs after SetProductionUI so that the placeholder values overwrite the real ones;
        // in the other order, the real values would replace the placeholders.
        if (currentProductionModule.buildingModule.FullyFunctional == false) {
            SetProductionUINotFullyFunctional();
            return;
        }
    }

    /// <summary>
    /// Fills every production field with fixed placeholder text, a generic resource sprite and an
    /// empty bar, for a building that is not fully functional.
    /// </summary>
    private void SetProductionUINotFullyFunctional() {
        sourceTypeImage.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
        sourceTypeTMP.text = "None";
        infiniteSourceImage.gameObject.SetActive(true);
        sourceAmountTMP.gameObject.SetActive(false);

        productionOutputTypeImage.sprite = UIStyle.Instance.GetSprite(UISprites.Resource);
        outputTypeTMP.text = "None";
        outputAmountTMP.text = "00";
        extractionProductionTMP.text = "Production";

        productionRemainingTimeSlider.SetValueWithoutNotify(0f);
    }

    /// <summary>
    /// Food output hides the source section and shows the extra criss-cross, placing the remaining
    /// sections on the food anchors. Every other output shows the source section and uses the
    /// non-food anchors.
    /// </summary>
    private void SetUIPositions(ProductionModule currentProductionModule) {
        if (currentProductionModule.resource == ResourceType.LowQualityFood || currentProductionModule.resource == ResourceType.HighQualityFood) {
            sourceRect.gameObject.SetActive(false);
            additionalCrissCrossGameObject.SetActive(true);

            crissCrossRect.transform.position = foodRects[0].transform.position;
            outputRect.transform.position = foodRects[1].transform.position;
            additionalCrissCrossRect.transform.position = foodRects[2].transform.position;
        }
        else {
            additionalCrissCrossGameObject.SetActive(false);
            sourceRect.gameObject.SetActive(true);

            sourceRect.transform.position = nonFoodRects[0].transform.position;
            crissCrossRect.transform.position = nonFoodRects[1].transform.position;
            outputRect.transform.position = nonFoodRects[2].transform.position;
        }
    }

    /// <summary>
    /// Builds the extraction or production view, ending either in an early return (trench
    /// extractors, or disconnected extractors) or in the stockpile-full or rate-and-timer state.
    /// </summary>
    private void SetProductionUI(ProductionModule currentProductionModule) {
        // If resource vent is closed and building module is oil refinery -> getComponent<Resource> is none
        if (currentProductionModule.buildingModule.buildingType == BuildingTypesEnum.OilRefinery && currentProductionModule.resourceExtracting == null) {
            try {
                currentProductionModule.resourceExtracting = currentProductionModule.buildingModule.attachmentModuleBuilding.connectedToBuildingModule.oilWellModule.targetOilField.GetComponent<Resource>();
            }
            catch (Exception e) {
                Debug.LogError("Oil Well that the Oil Refinery is connected to has no Oil Field component attached to it." + e.StackTrace);
                throw;
            }
        }

        // Set Source/Output Sections' UI Positions
        SetUIPositions(currentProductionModule);

        // Trench extractors use their own fixed layout and return before the stockpile check and
        // the output sprite are set.
        if (currentProductionModule.buildingModule.buildingType == BuildingTypesEnum.TrenchExtractor) {
            SetTrenchExtractorUI(currentProductionModule);
            return;
        }
        else if (currentProductionModule.resource == ResourceType.LowQualityFood || currentProductionModule.resource == ResourceType.HighQualityFood) {
            extractionProductionTMP.text = "Production";
        }
        else {
            extractionProductionTMP.text = "Extraction";

            // A null extraction resource is shown below as an exhausted source with a warning
            // sprite.
            if (currentProductionModule.resourceExtracting != null) {
                if (currentProductionModule.resourceDepleted == true) {
                    // If extraction from resource vent is upgraded then set the UI accordingly

                    if (SceneReferenceController.SR.upgradeController.GetBuildingModuleUpgrade(currentProductionModule.buildingModule.buildingType).resourceProductionUpgrades.ResourceDepletedProductionMult > 2) {
                        sourceTypeTMP.text = LocalizationManager.Localize("_ExtractingReseouceDepleted");
                    }
                    else {
                        sourceTypeTMP.text = LocalizationManager.Localize("_ExtractingReseouceDepletedUpgraded");
                    }

                    sourceTypeImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentProductionModule.resourceExtracting.resourceType)].resourceSprite;

                    // Applied after the sprite so that the red tint from this call covers both the
                    // source text and the source image.
                    SetUIForDepletedExtractionPoint(currentProductionModule);
                }
                else {
                    // The resource name here is the raw enum name formatted into the string, not a
                    // localised name.
                    sourceTypeTMP.text = string.Format("{0} Extraction Point", currentProductionModule.resourceExtracting.resourceType);
                    sourceTypeImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentProductionModule.resourceExtracting.resourceType)].resourceSprite;

                    // Oil and coal sources show the infinite icon instead of an amount; other
                    // sources show "current/max", for example "40/200".
                    if (currentProductionModule.resourceExtracting.resourceType == ResourceType.Oil || currentProductionModule.resourceExtracting.resourceType == ResourceType.Coal) {
                        infiniteSourceImage.gameObject.SetActive(true);
                        sourceAmountTMP.gameObject.SetActive(false);
                    }
                    else {
                        sourceAmountTMP.text = string.Format("{0}/{1}", currentProductionModule.resourceExtracting.resourceAmount, currentProductionModule.resourceExtracting.resourceMaxAmount);
                        sourceAmountTMP.gameObject.SetActive(true);
                        infiniteSourceImage.gameObject.SetActive(false);
                    }
                }
            }
            else {
                sourceTypeTMP.text = "Extraction Point Exhausted";
                sourceTypeImage.sprite = UIStyle.Instance.GetSprite(UISprites.Warning);
                infiniteSourceImage.gameObject.SetActive(false);
                sourceAmountTMP.gameObject.SetActive(false);
            }
        }

        // Hidden by default so that a stockpile that was full on the last refresh does not stay
        // shown once there is space again.
        stockpileFullGameObject.SetActive(false);
        productionOutputTypeImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(currentProductionModule.resource)].resourceSprite;
        outputTypeTMP.text = Localise(currentProductionModule.resource);

        // Controls behaviour for Resource extractors
        if (currentProductionModule.buildingModule.buildingType == BuildingTypesEnum.DrillExtractor || currentProductionModule.buildingModule.buildingType == BuildingTypesEnum.BlastExtractor || currentProductionModule.buildingModule.buildingType == BuildingTypesEnum.ImpactExtractor) {
            // An extractor without a resource shows "00", no time and an empty bar, and returns
            // before the stockpile check.
            if (currentProductionModule.resourceExtracting == null) { // If the extraction module is not connected to a resource output 
                outputAmountTMP.text = "00";
                productionExtractionTimeTMP.text = "";
                productionRemainingTimeSlider.SetValueWithoutNotify(0f);
                return;
            }
        }

        // At or above the cap, output and time read "NA" and the halted label says Production for
        // food or Extraction for everything else.
        if (SceneReferenceController.SR.resourceController.allResources[(int)currentProductionModule.resource] >= SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)currentProductionModule.resource]) {
            if (currentProductionModule.resource == ResourceType.LowQualityFood || currentProductionModule.resource == ResourceType.HighQualityFood) {
                extractionProductionStockpileFullTMP.text = "Production Halted";
                outputAmountTMP.text = "NA";
                productionExtractionTimeTMP.text = "NA";
            }
            else {
                extractionProductionStockpileFullTMP.text = "Extraction Halted";
                outputAmountTMP.text = "NA";
                productionExtractionTimeTMP.text = "NA";
            }
            stockpileFullGameObject.SetActive(true);
            productionRemainingTimeSlider.SetValueWithoutNotify(0f);
        }
        else {
            (int dailyOutput, int hrsTick, float progress) = currentProductionModule.GetDailyResourceProduction();
            string str = string.Empty;
            // Any value of 1 or less, including 0 or a negative value, uses the singular key; only
            // values above 1 use the plural key.
            if (hrsTick > 1) {
                str = "_HoursAbbrevText";
            }
            else if (hrsTick <= 1) {
                str = "_1HourAbbrevText";
            }

            outputAmountTMP.text = string.Format("+{0} PER DAY", dailyOutput);
            productionExtractionTimeTMP.text = LocalizationManager.Localize(str, hrsTick);
            productionRemainingTimeSlider.SetValueWithoutNotify(progress);
        }
    }

    #region Set Production UI For Depleted Extraction Point
    /// <summary>
    /// Recolours the source section in red and swaps the amount for the infinite icon. These
    /// colours stay until the next SetUIColours call resets them.
    /// </summary>
    public void SetUIForDepletedExtractionPoint(ProductionModule productionModule) {
        sourceBGImage.color = UIStyle.Instance.GetColour(UIColours.DarkRed);

        sourceTypeTMP.color = sourceTypeImage.color = UIStyle.Instance.GetColour(UIColours.Red);

        infiniteSourceImage.gameObject.SetActive(true);
        sourceAmountTMP.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Shows a fixed trench layout: excavation source, no output sprite, a single unit of output,
    /// and a timer that can span days.
    /// </summary>
    private void SetTrenchExtractorUI(ProductionModule productionModule) {
        extractionProductionTMP.text = "Extraction";
        sourceTypeTMP.text = "Excavating Trench";
        sourceTypeImage.sprite = UIStyle.Instance.GetSprite(UISprites.LightBulb);

        infiniteSourceImage.gameObject.SetActive(true);
        sourceAmountTMP.gameObject.SetActive(false);

        productionOutputTypeImage.gameObject.SetActive(false);
        outputTypeTMP.text = "Anomalous Genetic Material";
        outputAmountTMP.text = "1";
        // This placeholder remains only if neither timer branch below replaces it, and both
        // branches always do.
        productionExtractionTimeTMP.text = "????";

        if (productionModule.estimatedTime.calculatedTimeRemaining > 0) {
            // Remaining time divided by 5 gives whole hours, rounded down, with no plus-one here.
            // For example, 650 gives 130 hours, which splits into 5 days and 10 hours and reads as
            // "5 days " followed by the hours text with 10.
            int tempInt = (int)(productionModule.estimatedTime.calculatedTimeRemaining / 5);

            if (tempInt > 24) {
                int days = tempInt / 24;

                // Removes the whole days so that only the leftover hours, 0 to 23, go into the
                // hours text.
                tempInt -= days * 24;

                productionExtractionTimeTMP.text = (days).ToString() + " days " + LocalizationManager.Localize("_HoursAbbrevText", tempInt);
            }
            else if (tempInt > 1) {
                productionExtractionTimeTMP.text = LocalizationManager.Localize("_HoursAbbrevText", tempInt);
            }
            else if (tempInt == 1) {
                productionExtractionTimeTMP.text = LocalizationManager.Localize("_1HourAbbrevText", tempInt);
            }
            else {
                // Less than 5 units of remaining time rounds down to 0 hours and is shown as "<1"
                // with the singular key.
                productionExtractionTimeTMP.text = LocalizationManager.Localize("_1HourAbbrevText", "<1");
            }

            productionRemainingTimeSlider.SetValueWithoutNotify(productionModule.estimatedTime.percentageProgress);
        }
        else {
            // When no cycle is running, the base time is shown with a literal " hrs" suffix rather
            // than a localised key.
            productionExtractionTimeTMP.text = ((int)(productionModule.BaseProductionTime / 5)).ToString() + " hrs";
            productionRemainingTimeSlider.SetValueWithoutNotify(0f);
        }
    }

    /// <summary>
    /// Picks a colour family from the output resource: green for food, fuel orange for oil, coal
    /// and uranium, and resource orange for everything else. The food case does not set
    /// sourceBGImage, because the food layout hides the source section, and it is the only case
    /// that colours the extra criss-cross.
    /// </summary>
    private void SetUIColours(ProductionModule productionModule) {
        switch (productionModule.resource) {
            case ResourceType.LowQualityFood:
            case ResourceType.HighQualityFood:
                crissCrossImage.color = additionalCrissCrossImage.color = outputBGImage.color = UIStyle.Instance.GetColour(UIColours.DarkGreen);
                outputResourceImage.color = sourceTypeImage.color = sourceTypeTMP.color = UIStyle.Instance.GetColour(UIColours.Green);
                break;
            case ResourceType.Oil:
            case ResourceType.Coal:
            case ResourceType.Uranium:
                sourceBGImage.color = crissCrossImage.color = outputBGImage.color = UIStyle.Instance.GetColour(UIColours.DarkFuelOrange);
                outputResourceImage.color = sourceTypeImage.color = sourceTypeTMP.color = UIStyle.Instance.GetColour(UIColours.FuelOrange);
                break;
            default:
                sourceBGImage.color = crissCrossImage.color = outputBGImage.color = UIStyle.Instance.GetColour(UIColours.DarkResourceOrange);
                outputResourceImage.color = sourceTypeImage.color = sourceTypeTMP.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                break;
        }
    }

    /// <summary>
    /// Maps each resource type to its localisation key. Types not listed return an empty string,
    /// which the callers then display as blank text.
    /// </summary>
    private string Localise(ResourceType type) {
        switch (type) {
            case ResourceType.Aluminium:
                return LocalizationManager.Localize("_AluminiumResource");
            case ResourceType.Unused2:
                return LocalizationManager.Localize("_AluminiumOreResource");
            case ResourceType.Coal:
                return LocalizationManager.Localize("_CoalResource");
            case ResourceType.Concrete:
                return LocalizationManager.Localize("_ConcreteResource");
            case ResourceType.Copper:
                return LocalizationManager.Localize("_CopperResource");
            case ResourceType.Unused1:
                return LocalizationManager.Localize("_CopperOreResource");
            case ResourceType.Unused5:
                return LocalizationManager.Localize("_GlassResource");
            case ResourceType.HighQualityFood:
                return LocalizationManager.Localize("_HighQualityFoodResource");
            case ResourceType.Unused6:
                return LocalizationManager.Localize("_HydrothermalVentResource");
            case ResourceType.Iron:
                return LocalizationManager.Localize("_IronResource");
            case ResourceType.Lead:
                return LocalizationManager.Localize("_LeadResource");
            case ResourceType.Unused4:
                return LocalizationManager.Localize("_LeadOreResource");
            case ResourceType.LowQualityFood:
                return LocalizationManager.Localize("_LowQualityFoodResource");
            case ResourceType.None:
                return LocalizationManager.Localize("_NoneResource");
            case ResourceType.Oil:
                return LocalizationManager.Localize("_OilResource");
            case ResourceType.QuartzGlass:
                return LocalizationManager.Localize("_QuartzGlassResource");
            case ResourceType.Steel:
                return LocalizationManager.Localize("_SteelResource");
            case ResourceType.Uranium:
                return LocalizationManager.Localize("_UraniumResource");
            default:
                return string.Empty;
        }
    }
}

/// <summary>
/// Drives the habitat section used for farms and biomass generators: fauna identity and population
/// from the snapped habitat, plus the building's manufacturing rate and timer.
/// </summary>
[System.Serializable]
public class FaunaHarvestersUI {
    [SerializeField, Header("Habitat")] 
    private TMP_Text faunaName;
    [SerializeField] 
    private Image rarityBG;
    [SerializeField] 
    private Image rarityIcon;
    [SerializeField] 
    private Image statusFrame;
    [SerializeField] 
    private TMP_Text statusText;
    [SerializeField] 
    private TMP_Text populationText;
    [SerializeField] 
    private Slider populationSlider;
    [SerializeField] 
    private Image sliderFill;
    [SerializeField] 
    private Image sliderBG;

    [SerializeField, Header("Manufacturing")] 
    private TMP_Text manufacturingTime;
    [SerializeField] 
    private TMP_Text manufacturingOutput;
    [SerializeField] 
    private Slider manufacturingSlider;

    [SerializeField, Header("High Quality Farm Related")] 
    private GameObject hqFarmPanel;

    /// <summary>
    /// Shows or hides the extra high-quality farm panel.
    /// </summary>
    public void ActivateTertiaryPanel(bool active) {
        hqFarmPanel.SetActive(active);
    }
    
    /// <summary>
    /// The habitat part is refreshed in both cases; only the manufacturing part switches between
    /// live figures and the "???" placeholders.
    /// </summary>
    public void CheckBuildingStatus(BuildingModule buildingModule) {
        if (buildingModule.FullyFunctional) {
            UpdateProductionHabitatUI(buildingModule.snappedHabitat);
            UpdateManufacturingUI(buildingModule.productionModule);

        } else {
            UpdateProductionHabitatUI(buildingModule.snappedHabitat);
            SetUINonFunctioning();
        }
    }

    private void SetUINonFunctioning() {
        UIStyle uiStyle = UIStyle.Instance;

        manufacturingTime.text = "??? hrs";
        manufacturingSlider.value = 100f;
        manufacturingOutput.text = "???";
    }

    /// <summary>
    /// Expects a snapped habitat with a habitant and an animal definition; a missing one throws a
    /// NullReferenceException when it is dereferenced.
    /// </summary>
    private void UpdateProductionHabitatUI(Habitat habitat) {
        UIStyle uiStyle = UIStyle.Instance;

        faunaName.text = LocalizationManager.Localize(habitat.habitant.AnimalDefinition.GetNameLocalisationKey());
        rarityBG.color = uiStyle.GetRarityColour(habitat.habitant.AnimalDefinition.animalRarity, false);
        rarityIcon.sprite = uiStyle.GetRaritySprite(habitat.habitant.AnimalDefinition.animalRarity);

        // Set the statusFrame color
        statusFrame.color = uiStyle.GetHabitatStatusColour(habitat.habitant.CurrentPopulationStatus, false);

        // Set the sliderBG color
        sliderBG.color = uiStyle.GetHabitatStatusColour(habitat.habitant.CurrentPopulationStatus, true);
        sliderFill.color = uiStyle.GetHabitatStatusColour(habitat.habitant.CurrentPopulationStatus, false);

        populationSlider.direction = Slider.Direction.LeftToRight;
        // The null fallbacks keep the text fields from being set to null when the habitat has no
        // status string.
        statusText.text = habitat.GetPopulationStatus() ?? "";
        populationText.text = habitat.habitant.PopulationPercentString ?? "";
        // The range is set before the value, so PopulationPercent is treated as a fraction; for
        // example, 0.45 fills 45% of the bar.
        populationSlider.minValue = 0f;
        populationSlider.maxValue = 1f;
        populationSlider.value = habitat.habitant.PopulationPercent;
    }

    /// <summary>
    /// The label key is chosen as in the production view, but the bar reads
    /// estimatedTime.percentageProgress directly rather than the progress value from the tuple.
    /// </summary>
    public void UpdateManufacturingUI(ProductionModule productionModule) {
        (int dailyOutput, int hrsTick, float progress) = productionModule.GetDailyResourceProduction();

        string str = string.Empty;
        if (hrsTick > 1) {
            str = "_HoursAbbrevText";
        }
        else if (hrsTick <= 1) {
            str = "_1HourAbbrevText";
        }

        manufacturingTime.text = LocalizationManager.Localize(str, hrsTick);
        manufacturingSlider.value = productionModule.estimatedTime.percentageProgress;
        manufacturingOutput.text = string.Format("+{0} PER DAY", dailyOutput);
    }
}
