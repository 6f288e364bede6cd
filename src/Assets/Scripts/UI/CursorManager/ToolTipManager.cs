/*
 * Builds a fixed catalogue of tooltips keyed by ToolTipID and renders whichever one a hovered
 * ToolTipModule asks for into a single shared panel. Each ToolTip holds a header, a description,
 * an icon, a header amount and an ordered list of ToolTipInfo rows; rows are wired to game events,
 * or to ResourceModel attributes, so their amounts stay current. To show a tooltip, a caller
 * assigns currentToolTipModule and calls ActivateToolTip, which looks up the tooltip, fills the
 * pooled toolTipInfoItems widgets by row index, colours them per ID and moves the panel to the
 * module's position. Event callbacks only redraw when their tooltip is the current one, and
 * DeactivateToolTip clears that state and parks the panel off screen. Initialise must run first,
 * because it builds the catalogue and the event subscriptions.
 */
using Assets.Scripts.Genetics;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Rendering.HighDefinition.ProbeSettings;
using SimpleLocalization = Assets.SimpleLocalization;

/// <summary>
/// Scene component that owns the tooltip catalogue and the shared tooltip panel. Other code drives
/// it through the IInitialise entry point, through currentToolTipModule with ActivateToolTip and
/// DeactivateToolTip, and through the public rebuild helpers for the crew relations, repair,
/// destroy and cloning tooltips.
/// </summary>
public class ToolTipManager : MonoBehaviour, IInitialise
{
    /// <summary>
    /// Identifies each catalogue entry and the module that requests it. SetupResourceModel matches
    /// these names as text against ResourceType names, so an ID meant for a resource must be
    /// spelled exactly like its ResourceType member, for example Coal and ResourceType.Coal.
    /// </summary>
    public enum ToolTipID
    {
        Power,
        Oxygen,
        Population,
        Food,
        Coal,
        Oil,
        Uranium,
        PoI,
        CrewRelations,
        EventDecisions,
        SciencePoints,
        BuildingDestroy,
        BuildingRepair,
        Cloning,
        CrewEfficiency,
        Genetic,
        QuartzGlass,
        Concrete,
        Steel,
        Copper,
        Aluminium,
        Lead,
        Iron,
        None,
        SubmarineInfo,
        CriticalCrew,
        RemoveCrew,
        AddCrew,
        NoOfAssignedSubs,
        CloningMutation,
        Uses,
        Lifespan,
        CloningLockedSlots,
        SubmarineDestroy,
        GenomeTypes,
        ChanceOfSuccess,
        attachmentModuleToDestroy,
        MarkedForRepair,
        PowerBuildingSelection,
        OxygenBuildingSelection,
        CrewBuildingSelection,
        FaunaTrap,
        Shortcut,
        Ammo
    }

    /// <summary>
    /// Holds every tooltip that GetToolTip can find. InitialiseToolTips clears and refills it.
    /// Because lookup takes the first entry with a matching id, only the first tooltip added for a
    /// given ID can ever be returned.
    /// </summary>
    public List<ToolTip> allTooltips = new List<ToolTip>();
    /// <summary>
    /// Pool of row widgets that is shared by all tooltips; row i of the current tooltip is always
    /// drawn into item i. The longest tooltip, Population, has nine rows, so the pool needs at
    /// least nine items to show it in full. SetToolTipInfoTextProperties logs and skips any index
    /// past the pool, but the styling methods index the pool directly.
    /// </summary>
    public List<ToolTipInfoUIItem> toolTipInfoItems = new List<ToolTipInfoUIItem>();

    [Header("UV ToolTip")] 
    public UVToolTip UVToolTip;

    [Header("Tooltip Elements")]
    public RectTransform toolTipAnchor;
    public RectTransform toolTipOffScreenPosition;
    public TMP_Text toolTipHeaderTMP;
    public TMP_Text toolTipDescriptionTMP;
    /// <summary>
    /// Shows "amount/max" for resource and food headers and a plain count for Population.
    /// ActivateToolTip only enables it for resource, fuel, food and population IDs.
    /// </summary>
    public TMP_Text toolTipHeaderAmountTMP;
    public RectTransform toolTipContent;
    public RectTransform toolTipContainer;
    public Image toolTipIcon;
    public RectTransform toolTipParent;

    [Header("Tooltip GameObjects")]
    public GameObject toolTipInfoParent;
    public GameObject toolTipDescriptionGameObject;

    
    [Header("Tooltip Module")]
    public ToolTipModule currentToolTipModule;

    [Header("Tooltip")]
    public ToolTip currentToolTip;
    public bool isLoaded;

    [Header("Frames and BG")] 
    public Image[] uiFramesItems;
    [SerializeField, Header("Text")] 
    private TMP_Text[] uiTextItems;

    #region ToolTip

    [Header("Power")]
    private ToolTipInfo powerOutputToolTipInfo;
    private ToolTipInfo powerDemandToolTipInfo;


    [Header("Oxygen")]
    
    private ToolTipInfo oxygenOutputToolTipInfo;
    private ToolTipInfo oxygenDemandToolTipInfo;
    private ToolTipInfo oxygenGridsWithUnsafeAirQualityToolTipInfo;
    private ToolTipInfo oxygenGridsWithDangerousAirQualityToolTipInfo;

    [Header("Population")]
    private ToolTipInfo unemployedCrewToolTipInfo;
    private ToolTipInfo employedCrewToolTipInfo;
    private ToolTipInfo injuredCrewToolTipInfo;
    private ToolTipInfo sickCrewToolTipInfo;
    private ToolTipInfo basicCrewToolTipInfo;
    private ToolTipInfo generalistCrewToolTipInfo;
    private ToolTipInfo scientistCrewToolTipInfo;
    private ToolTipInfo engineerCrewToolTipInfo;
    private ToolTipInfo explorerCrewToolTipInfo;
    

    [Header("Food")]
    private ToolTipInfo highQualityFoodInfo;
    private ToolTipInfo lowQualityFoodInfo;
    private ToolTipInfo highQualityFoodProducedPerDayToolTipInfo;
    private ToolTipInfo lowQualityFoodProducedPerDayToolTipInfo;
    private ToolTipInfo foodAtePerDayToolTipInfo;
    private ToolTipInfo foodDaysRemainingTipInfo;

    [Header("Science Points")]
    private ToolTipInfo scienceGeneratedPerDayInfo;

    [Header("Coal")]
    private ToolTipInfo coalRateOfConsumptionToolTipInfo;
    public ToolTipInfo coalDaysRemainingToolTipInfo;

    [Header("Oil")]
    private ToolTipInfo oilRateOfConsumptionToolTipInfo;
    public ToolTipInfo oilDaysRemainingToolTipInfo;

    [Header("Uranium")]
    private ToolTipInfo uraniumRateOfConsumptionToolTipInfo;
    public ToolTipInfo uraniumDaysRemainingToolTipInfo;

    [Header("Fuel Default")]
    private ToolTipInfo dailyGatheringRateFuel;
    private ToolTipInfo extractorReservesFuel;
    private ToolTipInfo lowStockPileWarning;

    [Header("Resources")]
    private ToolTipInfo dailyGatheringRate;

    [Header("Iron Specific")]
    private ToolTipInfo ironFunction;
    private ToolTipInfo useAlloyFurnace;

    int gatheringRate;

    [Header("Genome Types")]
    private ToolTipInfo availableGenomesToolTipInfo;
    private ToolTipInfo inUseGenomesTipInfo;


    /// <summary>
    /// Direct references to catalogue entries. Later methods use them to rebuild rows or restyle an
    /// entry without looking it up in allTooltips.
    /// </summary>
    private ToolTip tooltipPower;
    private ToolTip tooltipOxygen;
    private ToolTip tooltipPopulation;
    private ToolTip tooltipFood;
    private ToolTip tooltipSciencePoints;
    private ToolTip toolTipCoal;
    private ToolTip toolTipOil;
    private ToolTip toolTipUranium;
    private ToolTip toolTipPointOfInterest;
    private ToolTip toolTipCrewRelations;
    private ToolTip toolTipEventDecisions;
    private ToolTip toolTipBuildingRepair;
    private ToolTip toolTipBuildingDestroy;
    private ToolTip toolTipSubmarineDestroy;
    
    private ToolTip toolTipGeneticInstability;
    private ToolTip toolTipCloningCapacity;
    private ToolTip toolTipCrewEfficiency;

    private ToolTip toolTipQuartzGlass;
    private ToolTip toolTipConcrete;
    private ToolTip toolTipSteel;
    private ToolTip toolTipCopper;
    private ToolTip toolTipAluminium;
    private ToolTip toolTipLead;
    private ToolTip toolTipIron;
    private ToolTip toolTipSubmarineInfo;

    private ToolTip toolTipGenomeTypes;
    /// <summary>
    /// Tooltips whose rows UpdateToolTipInfo reads from ResourceModel attributes instead of from
    /// stored ToolTipInfo amounts. Uranium and Ammo are not listed, so they take the stored-amount
    /// path even though they have resource models or resource headers.
    /// </summary>
    List<ToolTipManager.ToolTipID> resourceIDs = new List<ToolTipManager.ToolTipID>() { ToolTipManager.ToolTipID.Coal, ToolTipManager.ToolTipID.Oil, ToolTipManager.ToolTipID.Iron, ToolTipManager.ToolTipID.Steel, ToolTipManager.ToolTipID.QuartzGlass, ToolTipManager.ToolTipID.Aluminium, ToolTipManager.ToolTipID.Lead, ToolTipManager.ToolTipID.Copper, ToolTipManager.ToolTipID.Concrete };

    private ToolTip tooltipAttachmentToDestroy;
    private ToolTip tooltipAmmo;
    /// <summary>
    /// The Animator parameter hash is computed once here and reused by UVModeTooltips on every UV
    /// mode change, so the string is not hashed on each call.
    /// </summary>
    int isFlashingHash = Animator.StringToHash("isFlashing");


    #endregion

    #region Initialise

    /// <summary>
    /// Builds the catalogue first, then applies the current UV mode. The order matters because
    /// LoadTooltips writes to consumption rows that only exist after InitialiseToolTips has created
    /// them.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        InitialiseToolTips();
        LoadTooltips();
    }

    #endregion

    #region Setup
    public void InitialiseToolTips()
    {
        // Emptying the list first means a second call rebuilds the catalogue without leaving
        // duplicate IDs in allTooltips.
        allTooltips.Clear();

        // Power
        tooltipPower = new ToolTip(ToolTipManager.ToolTipID.Power, "_PowertoolTipHeaderTMP", "_PowerTooltipDescriptionText", UIStyle.Instance.GetSprite(UISprites.Power));
        powerOutputToolTipInfo = new ToolTipInfo(tooltipPower, "_PowerOutputInfoText", UpdateToolTipInfo);
        powerDemandToolTipInfo = new ToolTipInfo(tooltipPower, "_PowerDemandInfoText", UpdateToolTipInfo);
        SceneReferenceController.SR.powerGridManager.NewSelectedPowerGridEventHandler += OnNewPowerGridSelected;
        tooltipPower.toolTipinfos.Add(powerOutputToolTipInfo);
        tooltipPower.toolTipinfos.Add(powerDemandToolTipInfo);
        allTooltips.Add(tooltipPower);

        // Oxygen
        tooltipOxygen = new ToolTip(ToolTipManager.ToolTipID.Oxygen, "_OxygentoolTipHeaderTMP", "_OxygenTooltipDescriptionText", UIStyle.Instance.GetSprite(UISprites.Oxygen));
        oxygenOutputToolTipInfo = new ToolTipInfo(tooltipOxygen, "_OxygenOutputInfoText", UpdateToolTipInfo);
        oxygenDemandToolTipInfo = new ToolTipInfo(tooltipOxygen, "_OxygenDemandInfoText", UpdateToolTipInfo);
        oxygenGridsWithUnsafeAirQualityToolTipInfo = new ToolTipInfo(tooltipOxygen, "_OxygenGridsWIthUnsafeAQ", UpdateToolTipInfo);
        oxygenGridsWithDangerousAirQualityToolTipInfo = new ToolTipInfo(tooltipOxygen, "_OxygenGridsWIthDangerousAQ", UpdateToolTipInfo);
        SceneReferenceController.SR.oxygenGridManager.NewSelectedOxygenGridEventHandler += OnNewOxygenGridSelected;
        // Both air quality rows subscribe their own UpdateAmount directly, so the oxygen manager's
        // counts reach the rows without passing through this class.
        SceneReferenceController.SR.oxygenManager.OxygenGridUnsafeAirQualityEventHandler += oxygenGridsWithUnsafeAirQualityToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.oxygenManager.OxygenGridDangerousAirQualityEventHandler += oxygenGridsWithDangerousAirQualityToolTipInfo.UpdateAmount;
        tooltipOxygen.toolTipinfos.Add(oxygenOutputToolTipInfo);
        tooltipOxygen.toolTipinfos.Add(oxygenDemandToolTipInfo);
        tooltipOxygen.toolTipinfos.Add(oxygenGridsWithUnsafeAirQualityToolTipInfo);
        tooltipOxygen.toolTipinfos.Add(oxygenGridsWithDangerousAirQualityToolTipInfo);
        allTooltips.Add(tooltipOxygen);

        // Population
        tooltipPopulation = new ToolTip(ToolTipManager.ToolTipID.Population, "_PopulationtoolTipHeaderTMP", "_PopulationTooltipDescriptionText", "0000", UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Population));
        employedCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationEmployedCrewInfoText", UpdateToolTipInfo);
        unemployedCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationUnemployedCrewInfoText", UpdateToolTipInfo);
        basicCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationBasicCrewInfoText", UpdateToolTipInfo);
        generalistCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationGeneralistCrewInfoText", UpdateToolTipInfo);
        scientistCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationScientistCrewInfoText", UpdateToolTipInfo);
        engineerCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationEngineerCrewInfoText", UpdateToolTipInfo);
        explorerCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationExplorerCrewInfoText", UpdateToolTipInfo);
        injuredCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationInjuredCrewInfoText", UpdateToolTipInfo);
        sickCrewToolTipInfo = new ToolTipInfo(tooltipPopulation, "_PopulationSickCrewInfoText", UpdateToolTipInfo);

        SceneReferenceController.SR.crewManager.EmployedCrewEventHandler += employedCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.UnemployedCrewEventHandler += unemployedCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.BasicCrewEventHandler += basicCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.GeneralistCrewEventHandler += generalistCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.ScientistCrewEventHandler += scientistCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.EngineerCrewEventHandler += engineerCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.ExplorerCrewEventHandler += explorerCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.InjuredCrewEventHandler += injuredCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.SickCrewEventHandler += sickCrewToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.crewManager.TotalCrewEventHandler += tooltipPopulation.UpdateHeaderAmountText;

        tooltipPopulation.toolTipinfos.Add(employedCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(unemployedCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(basicCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(generalistCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(scientistCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(engineerCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(explorerCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(injuredCrewToolTipInfo);
        tooltipPopulation.toolTipinfos.Add(sickCrewToolTipInfo);
        allTooltips.Add(tooltipPopulation);

        // Food
        tooltipFood = new ToolTip(ToolTipManager.ToolTipID.Food, "_FoodtoolTipHeaderTMP", "_FoodTooltipDescriptionText", null, UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Food));
        highQualityFoodInfo = new ToolTipInfo(tooltipFood, "_HighQualityFoodToolTipText", UpdateFoodTooltip);
        lowQualityFoodInfo = new ToolTipInfo(tooltipFood, "_LowQualityFoodToolTipText", UpdateFoodTooltip);
        highQualityFoodProducedPerDayToolTipInfo = new ToolTipInfo(tooltipFood, "_HighQualityFoodProducedToolTipText", UpdateToolTipInfo);
        lowQualityFoodProducedPerDayToolTipInfo = new ToolTipInfo(tooltipFood, "_LowQualityFoodProducedToolTipText", UpdateToolTipInfo);
        foodAtePerDayToolTipInfo = new ToolTipInfo(tooltipFood, "_FoodConsumedInfoText", UpdateToolTipInfo);
        foodDaysRemainingTipInfo = new ToolTipInfo(tooltipFood, "_FoodDaysRemainingInfoText", UpdateToolTipInfo);

        SceneReferenceController.SR.resourceController.highQualityFoodEventHandler += highQualityFoodInfo.UpdateAmount;
        SceneReferenceController.SR.resourceController.lowQualityFoodEventHandler += lowQualityFoodInfo.UpdateAmount;
        SceneReferenceController.SR.productionManager.highQualityFoodProducedPerDayEventHandler += highQualityFoodProducedPerDayToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.productionManager.lowQualityFoodProducedPerDayEventHandler += lowQualityFoodProducedPerDayToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.productionManager.foodConsumedPerDayEventHandler += foodAtePerDayToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.productionManager.foodDaysRemainingEventHandler += foodDaysRemainingTipInfo.UpdateAmount;
        SceneReferenceController.SR.resourceController.TotalFoodEventHandler += tooltipFood.UpdateHeaderAmountText;

        tooltipFood.toolTipinfos.Add(highQualityFoodInfo);
        tooltipFood.toolTipinfos.Add(lowQualityFoodInfo);
        tooltipFood.toolTipinfos.Add(highQualityFoodProducedPerDayToolTipInfo);
        tooltipFood.toolTipinfos.Add(lowQualityFoodProducedPerDayToolTipInfo);
        tooltipFood.toolTipinfos.Add(foodAtePerDayToolTipInfo);
        tooltipFood.toolTipinfos.Add(foodDaysRemainingTipInfo);
        allTooltips.Add(tooltipFood);
        
        // Coal
        toolTipCoal = new ToolTip(ToolTipManager.ToolTipID.Coal, "_CoaltoolTipHeaderTMP", "_CoalTooltipDescriptionText", InitaliseHeaderText(ResourceType.Coal), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Coal));
        dailyGatheringRateFuel = new ToolTipInfo(toolTipCoal, "_FuelAcquisitionRateText", ResourceAttributeType.GatherRate);
        coalRateOfConsumptionToolTipInfo = new ToolTipInfo(toolTipCoal, "_FuelDailyConsumptionInfoText", ResourceAttributeType.ConsumptionRate);
        coalDaysRemainingToolTipInfo = new ToolTipInfo(toolTipCoal, "_FuelDaysRemainingInfoText", ResourceAttributeType.DaysRemaining);
        lowStockPileWarning = new ToolTipInfo(toolTipCoal, "Coal Reserves Depleting", null);
        ToolTipInfo powerPlantOutputTitle = new ToolTipInfo(toolTipCoal, "Discover Coal Deposits With Sonar", null);
        ToolTipInfo powerPlantOutputData = new ToolTipInfo(toolTipCoal, "Discovered Coal", ResourceAttributeType.LensTotal);
        // The header amount follows the coal stock through this event. InitaliseHeaderText only
        // supplies the value at build time.
        SceneReferenceController.SR.resourceController.CoalEventHandler += toolTipCoal.UpdateHeaderAmountText;
        SetupResourceModel(toolTipCoal);
        toolTipCoal.toolTipinfos.Add(dailyGatheringRateFuel);
        toolTipCoal.toolTipinfos.Add(coalRateOfConsumptionToolTipInfo);
        toolTipCoal.toolTipinfos.Add(coalDaysRemainingToolTipInfo);
        toolTipCoal.toolTipinfos.Add(lowStockPileWarning);
        toolTipCoal.toolTipinfos.Add(powerPlantOutputTitle);
        toolTipCoal.toolTipinfos.Add(powerPlantOutputData);
        allTooltips.Add(toolTipCoal);

        // Oil
        toolTipOil = new ToolTip(ToolTipManager.ToolTipID.Oil, "_OiltoolTipHeaderTMP", "_OilTooltipDescriptionText", InitaliseHeaderText(ResourceType.Oil), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Oil));
        dailyGatheringRateFuel = new ToolTipInfo(toolTipOil, "_FuelAcquisitionRateText", ResourceAttributeType.GatherRate);
        oilRateOfConsumptionToolTipInfo = new ToolTipInfo(toolTipOil, "_FuelDailyConsumptionInfoText", ResourceAttributeType.ConsumptionRate);
        oilDaysRemainingToolTipInfo = new ToolTipInfo(toolTipOil, "_FuelDaysRemainingInfoText", ResourceAttributeType.DaysRemaining);
        lowStockPileWarning = new ToolTipInfo(toolTipOil, "Oil Reserves Depleting", null);
        powerPlantOutputTitle = new ToolTipInfo(toolTipCoal, "Discover Oil Wells With Sonar", null);
        powerPlantOutputData = new ToolTipInfo(toolTipCoal, "Discovered Oil", ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.OilEventHandler += toolTipOil.UpdateHeaderAmountText;
        SetupResourceModel(toolTipOil);
        toolTipOil.toolTipinfos.Add(dailyGatheringRateFuel);
        toolTipOil.toolTipinfos.Add(oilRateOfConsumptionToolTipInfo);
        toolTipOil.toolTipinfos.Add(oilDaysRemainingToolTipInfo);
        toolTipOil.toolTipinfos.Add(lowStockPileWarning);
        toolTipOil.toolTipinfos.Add(powerPlantOutputTitle);
        toolTipOil.toolTipinfos.Add(powerPlantOutputData);
        allTooltips.Add(toolTipOil);

        // Uranium
        toolTipUranium = new ToolTip(ToolTipManager.ToolTipID.Uranium, "_UraniumtoolTipHeaderTMP", "_UraniumTooltipDescriptionText", InitaliseHeaderText(ResourceType.Uranium), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Uranium));
        dailyGatheringRateFuel = new ToolTipInfo(toolTipUranium, "_FuelAcquisitionRateText", UpdateToolTipInfo);
        uraniumRateOfConsumptionToolTipInfo = new ToolTipInfo(toolTipUranium, "_FuelDailyConsumptionInfoText", UpdateToolTipInfo);
        uraniumDaysRemainingToolTipInfo = new ToolTipInfo(toolTipUranium, "_FuelDaysRemainingInfoText", UpdateToolTipInfo);
        extractorReservesFuel = new ToolTipInfo(toolTipUranium, "_ExtractorReservesInfoText", UpdateToolTipInfo);
        SceneReferenceController.SR.resourceController.UraniumEventHandler += toolTipUranium.UpdateHeaderAmountText;
        SceneReferenceController.SR.powerManager.OnUraniumConsumptionChange += uraniumRateOfConsumptionToolTipInfo.UpdateAmount;
        SceneReferenceController.SR.powerPriorityManager.OnUraniumDaysRemaining += uraniumDaysRemainingToolTipInfo.UpdateAmount;
        toolTipUranium.toolTipinfos.Add(dailyGatheringRateFuel);
        toolTipUranium.toolTipinfos.Add(uraniumRateOfConsumptionToolTipInfo);
        toolTipUranium.toolTipinfos.Add(uraniumDaysRemainingToolTipInfo);
        toolTipUranium.toolTipinfos.Add(extractorReservesFuel);
        allTooltips.Add(toolTipUranium);

        // 7 Point of interest
        toolTipPointOfInterest = new ToolTip(ToolTipManager.ToolTipID.PoI, "_PointOfInteresttoolTipHeaderTMP", "_PointOfInterestToolTipDescriptionText", UIStyle.Instance.GetSprite(UISprites.PoI));

        //8. Crew relations
        toolTipCrewRelations = new ToolTip(ToolTipManager.ToolTipID.CrewRelations, "_CrewRelationsAffectorsHeaderText", "_CrewRelationsAffectorsDescriptionText", null);
        allTooltips.Add(toolTipCrewRelations);

        // 9. Event decisions
        toolTipEventDecisions = new ToolTip(ToolTipManager.ToolTipID.EventDecisions, "_EventDecisiontoolTipHeaderTMP", "_EventDecisionToolTipDescriptionText", null);
        allTooltips.Add(toolTipEventDecisions);

        // 10. Science Points
        tooltipSciencePoints = new ToolTip(ToolTipManager.ToolTipID.SciencePoints, "_SciencePointsHeaderText", "_SciencePointsDescriptionText", UIStyle.Instance.GetSprite(UISprites.Research));
        scienceGeneratedPerDayInfo = new ToolTipInfo(tooltipSciencePoints, "_SciencePointsDailyProducedText", UpdateToolTipInfo);
        SceneReferenceController.SR.techTreeController.CalculateSciencePerDay += scienceGeneratedPerDayInfo.UpdateAmount;
        tooltipSciencePoints.toolTipinfos.Add(scienceGeneratedPerDayInfo);
        allTooltips.Add(tooltipSciencePoints);

        // 12. Building Repair Costs
        toolTipBuildingRepair = new ToolTip(ToolTipManager.ToolTipID.BuildingRepair, "_BuildingRepairCostHeaderText", "_BuildingRepairCostDescriptionText", null);
        allTooltips.Add(toolTipBuildingRepair);

        // 13. Building Destroy refund
        toolTipBuildingDestroy = new ToolTip(ToolTipManager.ToolTipID.BuildingDestroy, "_BuildingDestoryReturnResourcesHeaderText", "_BuildingDestroyReturnResourcesDescriptionText", null);
        allTooltips.Add(toolTipBuildingDestroy);

        //15. Genetic Instability
        toolTipGeneticInstability = new ToolTip(ToolTipManager.ToolTipID.Genetic, "_CurrentInstability", "_CurrentGenomeInstability", UIStyle.Instance.GetSprite(UISprites.Warning));
        allTooltips.Add(toolTipGeneticInstability);

        //16. Cloning Capacity
        toolTipCloningCapacity = new ToolTip(ToolTipManager.ToolTipID.Cloning, "_CloningVatsToolTip", "_IncreaseCloningVatsToolTip", null);
        allTooltips.Add(toolTipCloningCapacity);

        //17. Crew Efficiency
        toolTipCrewEfficiency = new ToolTip(ToolTipManager.ToolTipID.CrewEfficiency, "_BuildingEfficiency", "_BuildingSkillToolTipText", null);
        allTooltips.Add(toolTipCrewEfficiency);


        #region Resources
        // 18. tooltipQuartzGlass
        toolTipQuartzGlass = new ToolTip(ToolTipManager.ToolTipID.QuartzGlass, "_QuartzGlassResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.QuartzGlass), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Glass));
        dailyGatheringRate = new ToolTipInfo(toolTipQuartzGlass, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo quartzGlassDisc = new ToolTipInfo(toolTipQuartzGlass, "Discovered " + GetToolTipName(toolTipQuartzGlass), ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.QuartsGlassEventHandler += toolTipQuartzGlass.UpdateHeaderAmountText;
        toolTipQuartzGlass.toolTipinfos.Add(dailyGatheringRate);
        toolTipQuartzGlass.toolTipinfos.Add(quartzGlassDisc);
        allTooltips.Add(toolTipQuartzGlass);
        SetupResourceModel(toolTipQuartzGlass);

        // 18. toolTipConcrete
        toolTipConcrete = new ToolTip(ToolTipManager.ToolTipID.Concrete, "_ConcreteResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Concrete), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Concrete));
        dailyGatheringRate = new ToolTipInfo(toolTipConcrete, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo concreteDisc = new ToolTipInfo(toolTipConcrete, "Discovered " + GetToolTipName(toolTipConcrete), ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.ConcreteEventHandler += toolTipConcrete.UpdateHeaderAmountText;
        toolTipConcrete.toolTipinfos.Add(dailyGatheringRate);
        toolTipConcrete.toolTipinfos.Add(concreteDisc);
        allTooltips.Add(toolTipConcrete);
        SetupResourceModel(toolTipConcrete);

        // 18. toolTipSteel
        toolTipSteel = new ToolTip(ToolTipManager.ToolTipID.Steel, "_ScrapSteelResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Steel), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Steel));
        dailyGatheringRate = new ToolTipInfo(toolTipSteel, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo steeltDisc = new ToolTipInfo(toolTipSteel, "Discovered " + GetToolTipName(toolTipSteel), ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.SteelEventHandler += toolTipSteel.UpdateHeaderAmountText;
        toolTipSteel.toolTipinfos.Add(dailyGatheringRate);
        toolTipSteel.toolTipinfos.Add(steeltDisc);
        allTooltips.Add(toolTipSteel);
        SetupResourceModel(toolTipSteel);

        // 18. toolTipCopper
        toolTipCopper = new ToolTip(ToolTipManager.ToolTipID.Copper, "_CopperResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Copper), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Copper));
        dailyGatheringRate = new ToolTipInfo(toolTipCopper, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo copperDisc = new ToolTipInfo(toolTipCopper, "Discovered " + GetToolTipName(toolTipCopper), ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.CopperEventHandler += toolTipCopper.UpdateHeaderAmountText;
        toolTipCopper.toolTipinfos.Add(dailyGatheringRate);
        toolTipCopper.toolTipinfos.Add(copperDisc);
        allTooltips.Add(toolTipCopper);
        SetupResourceModel(toolTipCopper);

        // 18. toolTipAluminium
        toolTipAluminium = new ToolTip(ToolTipManager.ToolTipID.Aluminium, "_AluminiumResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Aluminium), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Aluminum));
        dailyGatheringRate = new ToolTipInfo(toolTipAluminium, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo aluminiumDisc = new ToolTipInfo(toolTipAluminium, "Discovered " + GetToolTipName(toolTipAluminium), ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.AluminiumEventHandler += toolTipAluminium.UpdateHeaderAmountText;
        toolTipAluminium.toolTipinfos.Add(dailyGatheringRate);
        toolTipAluminium.toolTipinfos.Add(aluminiumDisc);
        allTooltips.Add(toolTipAluminium);
        SetupResourceModel(toolTipAluminium);

        // 18. toolTipLead
        toolTipLead = new ToolTip(ToolTipManager.ToolTipID.Lead, "_LeadResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Lead), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Lead));
        dailyGatheringRate = new ToolTipInfo(toolTipLead, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo leadDisc = new ToolTipInfo(toolTipLead, "Discovered " + GetToolTipName(toolTipLead), ResourceAttributeType.LensTotal);
        SceneReferenceController.SR.resourceController.LeadEventHandler += toolTipLead.UpdateHeaderAmountText;
        toolTipLead.toolTipinfos.Add(dailyGatheringRate);
        toolTipLead.toolTipinfos.Add(leadDisc);
        allTooltips.Add(toolTipLead);
        SetupResourceModel(toolTipLead);

        // 18. toolTipIron
        toolTipIron = new ToolTip(ToolTipManager.ToolTipID.Iron, "_IronResource", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Iron), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Iron));
        dailyGatheringRate = new ToolTipInfo(toolTipIron, "Daily Gathering Rate", ResourceAttributeType.GatherRate);
        ToolTipInfo ironDisc = new ToolTipInfo(toolTipIron, "Discovered " + GetToolTipName(toolTipIron), ResourceAttributeType.LensTotal);
        // Iron adds two fixed text lines. IsToolTipActive exempts the Iron tooltip from the
        // days-remaining check, which keeps these lines visible whatever its model's days
        // remaining is.
        ironFunction = new ToolTipInfo(toolTipIron, "Iron can be converted to Steel", null);
        useAlloyFurnace = new ToolTipInfo(toolTipIron, "Use an Alloy Furnace", null);
        SceneReferenceController.SR.resourceController.IronEventHandler += toolTipIron.UpdateHeaderAmountText;
        toolTipIron.toolTipinfos.Add(dailyGatheringRate);
        toolTipIron.toolTipinfos.Add(ironDisc);
        toolTipIron.toolTipinfos.Add(ironFunction);
        toolTipIron.toolTipinfos.Add(useAlloyFurnace);
        allTooltips.Add(toolTipIron);
        SetupResourceModel(toolTipIron);
        #endregion

        #region Raw Materials

        // 18. toolTipAmmo
        tooltipAmmo = new ToolTip(ToolTipManager.ToolTipID.Ammo, "_AmmoTooltipHeaderText", "_AmmoTooltipDescriptionText", InitaliseHeaderText(ResourceType.Ammo), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Ammo));
        ToolTipInfo UseMunitionsFactoryTipInfo = new ToolTipInfo(tooltipAmmo, SimpleLocalization.LocalizationManager.Localize("_UseMunitionsFactoryText"), null);
        SceneReferenceController.SR.resourceController.AmmoEventHandler += tooltipAmmo.UpdateHeaderAmountText;
        tooltipAmmo.toolTipinfos.Add(UseMunitionsFactoryTipInfo);
        allTooltips.Add(tooltipAmmo);
        SetupResourceModel(tooltipAmmo);

        #endregion

        // 20. toolTipSubmarineInfo
        toolTipSubmarineInfo = new ToolTip(ToolTipManager.ToolTipID.SubmarineInfo, "_SubInfoHeader", "_DefaultToolTipDescription", InitaliseHeaderText(ResourceType.Iron), null, UIStyle.Instance.GetSprite(UISprites.SubPropeller));
        SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged += UpdateSubmarineToolTipInfo;
        // The initial total is the sum of the four submarine type counts. Later refreshes in
        // UpdateSubmarineToolTipInfo use controllableUnits.Count instead.
        ToolTipInfo subTotalInfo = new ToolTipInfo(toolTipSubmarineInfo, "_TotalSubsToolTip", this.UpdateToolTipInfo) { amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.MiningDrone) + SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.ConstructionDrone) + SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Exploration) + SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) };
        ToolTipInfo subTotalLimitInfo = new ToolTipInfo(toolTipSubmarineInfo, "_MaxNumberOfSubsToolTip", this.UpdateToolTipInfo) { amount = SceneReferenceController.SR.controllableUnitManager.CurrentMaxSubmarineAmount }; ;
        ToolTipInfo warningInfo = new ToolTipInfo(toolTipSubmarineInfo, "", this.UpdateToolTipInfo);
        ToolTipInfo constructionSubTipInfo = new ToolTipInfo(toolTipSubmarineInfo, "_ConstructionSubToolTip", this.UpdateToolTipInfo) { amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.ConstructionDrone) };
        ToolTipInfo miningSubTipInfo = new ToolTipInfo(toolTipSubmarineInfo, "_MiningSubToolTip", this.UpdateToolTipInfo) { amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.MiningDrone) };
        ToolTipInfo transportationSubTipInfo = new ToolTipInfo(toolTipSubmarineInfo, "_TransportationSubToolTip", this.UpdateToolTipInfo) { amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) };
        ToolTipInfo explorationSubTipInfo = new ToolTipInfo(toolTipSubmarineInfo, "_ExplorationSubToolTip", this.UpdateToolTipInfo) { amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Exploration) };

        toolTipSubmarineInfo.toolTipinfos.Add(subTotalLimitInfo);
        toolTipSubmarineInfo.toolTipinfos.Add(subTotalInfo);
        toolTipSubmarineInfo.toolTipinfos.Add(warningInfo);
        toolTipSubmarineInfo.toolTipinfos.Add(constructionSubTipInfo);
        toolTipSubmarineInfo.toolTipinfos.Add(miningSubTipInfo);
        toolTipSubmarineInfo.toolTipinfos.Add(transportationSubTipInfo);
        toolTipSubmarineInfo.toolTipinfos.Add(explorationSubTipInfo);

        allTooltips.Add(toolTipSubmarineInfo);

        // 20. toolTipSubmarineDestroy
        toolTipSubmarineDestroy = new ToolTip(ToolTipManager.ToolTipID.SubmarineDestroy, "_BuildingDestoryReturnResourcesHeaderText", "_BuildingDestroyReturnResourcesDescriptionText", null);
        allTooltips.Add(toolTipSubmarineDestroy);

        //Genome Types
        toolTipGenomeTypes = new ToolTip(ToolTipManager.ToolTipID.GenomeTypes, "_GenomeTypesToolTipHeader", "_DefaultToolTipDescription", InitaliseHeaderTextGenomes(), UpdateHeader, UIStyle.Instance.GetSprite(UISprites.Genome));
        availableGenomesToolTipInfo = new ToolTipInfo(toolTipGenomeTypes, "_AvailableGenomes", UpdateToolTipInfo);
        SceneReferenceController.SR.menuController.menuControllerCloning.AvailableGenomeCount += availableGenomesToolTipInfo.UpdateAmount;
        inUseGenomesTipInfo = new ToolTipInfo(toolTipGenomeTypes, "_InUseGenomes", UpdateToolTipInfo);
        SceneReferenceController.SR.menuController.menuControllerCloning.InUseGenomeCount += inUseGenomesTipInfo.UpdateAmount;


        toolTipGenomeTypes.toolTipinfos.Add(availableGenomesToolTipInfo);
        toolTipGenomeTypes.toolTipinfos.Add(inUseGenomesTipInfo);

        allTooltips.Add(toolTipGenomeTypes);

        tooltipAttachmentToDestroy = new ToolTip(ToolTipManager.ToolTipID.attachmentModuleToDestroy, "_BuildingDestoryReturnResourcesHeaderText", "_BuildingDestroyReturnResourcesDescriptionText", null);
        allTooltips.Add(tooltipAttachmentToDestroy);


    }

    /// <summary>
    /// Returns the enum name of the tooltip's ID, for example "Iron" for toolTipIron. It is used
    /// only to build the "Discovered" row labels.
    /// </summary>
    private string GetToolTipName(ToolTip toolTipInfo)
    {
        return toolTipInfo.id.ToString();
    }

    /// <summary>
    /// Links a resource tooltip's typed rows to the resource UI manager. The loop walks the
    /// integers 0 to n-1 and keeps the ResourceType whose name equals the tooltip ID's name, so it
    /// relies on ResourceType values being contiguous from zero. If nothing matches, the result
    /// stays ResourceType.None. A new ResourceModel is added to the manager on every call. Each row
    /// with an attribute type is then registered against the pooled widget at the same index, and
    /// ActivateToolTip later records the module's resource as currentActiveResource on the same
    /// manager.
    /// </summary>
    public void SetupResourceModel(ToolTip toolTip)
    {
        ResourceType foundResource = ResourceType.None;
        ToolTipManager.ToolTipID toolTipID = toolTip.id;

        for (int i = 0; i < Enum.GetValues(typeof(ResourceType)).Length; i++)
        {
            if (Enum.GetName(typeof(ResourceType), i) == toolTipID.ToString())
            {
                foundResource = (ResourceType)i;
            }
        }

        var resourceModel = new ResourceModel(foundResource);
        SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels.Add(resourceModel);
        for (int i = 0; i < toolTip.toolTipinfos.Count; i++)
        {
            // Rows with a null attribute are fixed text, so they get no registration and their
            // widget keeps whatever amount text UpdateToolTipInfo writes.
            if (toolTip.toolTipinfos[i].attributeType != null)
            {
                var textItem = toolTipInfoItems[i].infoAmount;
                SceneReferenceController.SR.resourceManager.resourceUIManager.RegisterUIElement(resourceModel.ResourceType, (ResourceAttributeType)toolTip.toolTipinfos[i].attributeType, textItem);
            }
        }
    }

    /// <summary>
    /// Returns the first catalogue entry with the given ID, or null when none was added to
    /// allTooltips.
    /// </summary>
    public ToolTip GetToolTip(ToolTipManager.ToolTipID toolTipID)
    {
        ToolTip tooltip = allTooltips.FirstOrDefault(x=>x.id == toolTipID);
        return tooltip;
    }

    /// <summary>
    /// Looks up the tooltip, records the module's resource type with the resource UI manager, then
    /// dispatches on style; values outside the switch fall back to the full style. Layouts are
    /// rebuilt last, so that sizes reflect everything the style method turned on or off. Any
    /// exception, for example from a null currentToolTipModule or a missing catalogue entry, is
    /// swallowed without a log and leaves the panel as it was when the exception was thrown.
    /// </summary>
    public void ActivateToolTip()
    {
        try
        {
            currentToolTip = GetToolTip(currentToolTipModule.tooltipID);
            SceneReferenceController.SR.resourceManager.resourceUIManager.currentActiveResource = currentToolTipModule.resourceType;

            switch (currentToolTipModule.tooltipStyle)
            {
                case ToolTipStyle.Default:
                    ActivateToolTip((int)currentToolTipModule.tooltipID);
                    break;

                case ToolTipStyle.Simple:
                    ActivateToolTipSimple();
                    break;

                case ToolTipStyle.LargeDescription:
                    ActivateToolTipLargeDescription();
                    break;

                default:
                    ActivateToolTip((int)currentToolTipModule.tooltipID);
                    break;
            }
            UpdateLayoutGroups();

        }
        catch (Exception)
        {
            //Do not handle
        }
    }


    #endregion

    /// <summary>
    /// Shows only the module's own localized header and body, ignoring the catalogue entry's rows
    /// and icon. It hides the rows, the header amount and the icon, then applies the neutral grey
    /// frame.
    /// </summary>
    private void ActivateToolTipLargeDescription()
    {
        toolTipDescriptionTMP.text = SimpleLocalization.LocalizationManager.Localize(currentToolTipModule.tooltipBody);
        toolTipHeaderTMP.text = SimpleLocalization.LocalizationManager.Localize(currentToolTipModule.tooltipHeader);
        toolTipContent.gameObject.SetActive(false);
        toolTipDescriptionGameObject.SetActive(true);
        toolTipHeaderAmountTMP.gameObject.SetActive(false);
        toolTipIcon.gameObject.SetActive(false);
        toolTipParent.gameObject.SetActive(true);
        UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.Grey, UIStyle.Instance.GetSprite(UISprites.Resource), UIColours.DAFFEA);
        UpdatePanelLocation(toolTipAnchor);
    }

    /// <summary>
    /// Shows a header-only tooltip. If the module has no header, it returns before anything is
    /// shown. Headers starting with an underscore are treated as localization keys and anything
    /// else is shown literally.
    /// </summary>
    private void ActivateToolTipSimple()
    {
        if (string.IsNullOrEmpty(currentToolTipModule.tooltipHeader))
        {
            return;
        }

        var toolTipHeader = (currentToolTipModule.tooltipHeader.StartsWith("_") ? SimpleLocalization.LocalizationManager.Localize(currentToolTipModule.tooltipHeader) : currentToolTipModule.tooltipHeader);

        // For Shortcut modules the header is prefixed with the bound key, producing "[" + binding
        // display string + "] " + header. GetHotKey resolves the binding from the module's header
        // key.
        string tooltipText = currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Shortcut ? "[" + GetHotKey(currentToolTipModule) + "] " + toolTipHeader : toolTipHeader;



        toolTipHeaderTMP.text = tooltipText;

        toolTipDescriptionGameObject.SetActive(false);
        toolTipHeaderAmountTMP.gameObject.SetActive(false);
        toolTipIcon.gameObject.SetActive(false);
        toolTipParent.gameObject.SetActive(true);
        toolTipContent.gameObject.SetActive(false);

        UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.Grey, UIStyle.Instance.GetSprite(UISprites.Resource), UIColours.DAFFEA);
        UpdatePanelLocation(toolTipAnchor);
    }

    /// <summary>
    /// The id argument is only logged; all decisions read currentToolTipModule. The tooltips that
    /// are rebuilt on demand get fresh rows here, before the header is set and the rows are drawn.
    /// The destroy variants set the header from the catalogue, and the module's header below then
    /// overwrites it.
    /// </summary>
    private void ActivateToolTip(int id)
    {
        Debug.Log($"ActivateToolTip: {id}");
        toolTipParent.gameObject.SetActive(true);
        toolTipContent.gameObject.SetActive(true);
        toolTipDescriptionGameObject.SetActive(false);
        toolTipIcon.gameObject.SetActive(true);

        if (currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Steel ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Concrete ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.QuartzGlass ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Aluminium ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Iron ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Lead ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Copper ||

        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Coal ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Oil ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Uranium ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Food ||
        currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Population)
        {
            // Only IDs that have a stock or a crew count show the header amount. Every other ID
            // hides it, so a stale value from the previous tooltip is not left on the panel.
            toolTipHeaderAmountTMP.gameObject.SetActive(true);
        }
        else
        {
            toolTipHeaderAmountTMP.gameObject.SetActive(false);
        }

        if(currentToolTipModule.tooltipID == ToolTipID.CrewRelations)
        {
            UpdateCrewRelationsToolTip();
        }

        if (currentToolTipModule.tooltipID == ToolTipID.BuildingRepair)
        {
            UpdateBuildingRepairToolTip();
        }

        if (currentToolTipModule.tooltipID == ToolTipID.BuildingDestroy)
        {
            UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID.BuildingDestroy);
        }

        if (currentToolTipModule.tooltipID == ToolTipID.SubmarineDestroy)
        {
            UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID.SubmarineDestroy);
        }

        if (currentToolTipModule.tooltipID == ToolTipID.attachmentModuleToDestroy)
        {
            UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID.attachmentModuleToDestroy);
        }

        if (currentToolTipModule.tooltipID == ToolTipID.Cloning)
        {
            ShowCloningCapacity();
        }


        // The header comes from the module's key, not from the catalogue entry. UpdateHeader then
        // fills the amount text when this tooltip is current.
        toolTipHeaderTMP.text = SimpleLocalization.LocalizationManager.Localize(currentToolTipModule.tooltipHeader);
        UpdateHeader(currentToolTip);

        // Disable all info items
        for (int i = 0; i < toolTipInfoItems.Count; i++)
        {
            toolTipInfoItems[i].gameObject.SetActive(false);
        }

        // With no rows, for example crew relations with no active affectors, the info area is
        // hidden and the panel is only repositioned. Row styling and the layout rebuild inside
        // UpdateToolTipInfo are skipped.
        if (currentToolTip.toolTipinfos.Count <= 0)
        {
            toolTipInfoParent.SetActive(false);
            UpdatePanelLocation(toolTipAnchor);
            return;
        }
        else
        {
            toolTipInfoParent.SetActive(true);
        }

        UpdateToolTipInfo(currentToolTipModule.tooltipID);
    }

    /// <summary>
    /// Full redraw of every row of the current tooltip, followed by per-ID styling through
    /// UpdateToolTipInfoItemsUI. It does nothing when no tooltip is current. The resource model is
    /// looked up for every tooltip, but it is only read on the resource branch.
    /// </summary>
    public void UpdateToolTipInfo(ToolTipManager.ToolTipID id)
    {
        if (currentToolTip == null)
        {
            return;
        }

        ResourceModel resourceModel = SceneReferenceController.SR.resourceManager.resourceUIManager.GetResourceModel(currentToolTipModule.resourceType);

        for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
        {

            // Amounts are clamped to zero or above, except for crew relations. There an affector's
            // negative total, such as -5, must be shown with its sign.
            int amount = 0;

            if(currentToolTip.id == ToolTipManager.ToolTipID.CrewRelations)
            {
                amount = currentToolTip.toolTipinfos[i].amount;
            }
            else
            {
                amount = currentToolTip.toolTipinfos[i].amount >= 0 ? currentToolTip.toolTipinfos[i].amount : 0;
            }

            switch (currentToolTip.id)
            {
                case ToolTipManager.ToolTipID.Food:
                    // Food rows 0 and 1 are always visible and show stock against the capacity of
                    // their own food quality, for example 40 high-quality food with a capacity of
                    // 100 gives "40/100". The remaining food rows hide when their amount equals
                    // int.MaxValue.
                    if(i == 0)
                    {
                        SetToolTipInfoTextProperties(i ,true, SimpleLocalization.LocalizationManager.Localize(currentToolTip.toolTipinfos[i].text), $"{amount}/{SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)ResourceType.HighQualityFood]}");
                    }
                    else if (i == 1)
                    {
                        SetToolTipInfoTextProperties(i, true, SimpleLocalization.LocalizationManager.Localize(currentToolTip.toolTipinfos[i].text), $"{amount}/{SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)ResourceType.LowQualityFood]}");
                    }
                    else
                    {
                        SetToolTipInfoTextProperties(i, IsToolTipActive(amount), SimpleLocalization.LocalizationManager.Localize(currentToolTip.toolTipinfos[i].text), $"{amount}");
                    }

                    break;
                default:
                    // Resource tooltips take the value from the ResourceModel attribute linked to
                    // each row, so the stored amount is ignored. Rows with no attribute get "0" as
                    // their amount text, which the styling step then hides.
                    if (resourceIDs.Contains(currentToolTip.id))
                    {
                        float gatheringRate = currentToolTip.toolTipinfos[i].attributeType != null ? GetResourceModelAttribute(resourceModel, (ResourceAttributeType)currentToolTip.toolTipinfos[i].attributeType) : 0f;
                        SetToolTipInfoTextProperties(i, IsToolTipActive(resourceModel, currentToolTip.toolTipinfos[i].attributeType), SimpleLocalization.LocalizationManager.Localize(currentToolTip.toolTipinfos[i].text), $"{gatheringRate}");
                    }
                    else
                    {
                        // Every other tooltip shows all of its rows with the stored, clamped
                        // amount.
                        SetToolTipInfoTextProperties(i, true, SimpleLocalization.LocalizationManager.Localize(currentToolTip.toolTipinfos[i].text), $"{amount}");
                    }
                    break;
            }
        }

        UpdatePanelLocation(toolTipAnchor);
        UpdateToolTipInfoItemsUI(id);
    }

    /// <summary>
    /// Decides row visibility for resource tooltips. Rows with no attribute, and DaysRemaining
    /// rows, are hidden when the model's days remaining is 0 or less, or equals the int.MaxValue
    /// sentinel; the Iron tooltip is exempt. All other attributes are always shown. For example,
    /// coal with DaysRemaining 0 hides its days-remaining row and its text lines but keeps gather
    /// rate and consumption.
    /// </summary>
    private bool IsToolTipActive(ResourceModel resourceModel, ResourceAttributeType? p)
    {
        if(!p.HasValue || p == ResourceAttributeType.DaysRemaining)
        {
            if (resourceModel.DaysRemaining <= 0 || resourceModel.DaysRemaining == int.MaxValue)
            {
                if(currentToolTip.id != ToolTipID.Iron)
                {
                    return false;
                }
                
            }
        }
        return true;
    }

    /// <summary>
    /// Hides rows whose amount is negative or equal to int.MaxValue. The int sentinel converts to
    /// the same float as an int amount of int.MaxValue, so the comparison matches it. Callers clamp
    /// negatives to zero first, so in practice only the sentinel hides a row.
    /// </summary>
    private bool IsToolTipActive(float amount)
    {
        if (amount < 0 || amount == int.MaxValue)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Maps a row's attribute to the matching ResourceModel property. LensTotal reads LensAmount,
    /// and any attribute not listed returns 0.
    /// </summary>
    private float GetResourceModelAttribute(ResourceModel model, ResourceAttributeType attributeType)
    {
        switch (attributeType)
        {
            case ResourceAttributeType.GatherRate:
                return model.GatherRate;
            case ResourceAttributeType.ConsumptionRate:
                return model.ConsumptionRate;
            case ResourceAttributeType.DaysRemaining:
                return model.DaysRemaining;
            case ResourceAttributeType.LensTotal:
                return model.LensAmount;
        }

        return 0;
    }

    /// <summary>
    /// Applies the per-ID frame colours and row colours, then rebuilds the layout. Alignment is
    /// reset to left on every pooled item first, because some cases centre particular indices and
    /// the same widgets are reused by the next tooltip.
    /// </summary>
    public void UpdateToolTipInfoItemsUI(ToolTipManager.ToolTipID id)
    {
        for (int i = 0; i < toolTipInfoItems.Count; i++)
        {
            toolTipInfoItems[i].infoText.alignment = TextAlignmentOptions.Left;
        }

        switch (id)
        {
            case ToolTipID.Power:
                UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.DAFFEA, UIStyle.Instance.GetSprite(UISprites.Power), UIColours.DAFFEA);
                
                // Power has two rows, so index 0 (output) gets the bright yellow style and index 1
                // (demand) the dark style with a black background. The index 2 and 3 branches only
                // apply to tooltips with more rows.
                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    if(i == 1 || i == 3)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkPowerYellow, UIColours.Black, UISprites.Power, UIColours.PowerYellow, UIColours.PowerYellow);
                    }
                    else if(i == 2)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkPowerYellow, UIColours.DarkPowerYellow, UISprites.Power, UIColours.PowerYellow, UIColours.PowerYellow);
                    }
                    else
                    {
                        ToolTipInfoStyle(i, UIColours.PowerYellow, UIColours.PowerYellow, UISprites.Power, UIColours.Black, UIColours.Black);
                    }
                    
                    
                }
                break;

            case ToolTipID.Oxygen:
                UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.DAFFEA, UIStyle.Instance.GetSprite(UISprites.Oxygen), UIColours.DAFFEA);
                // For the four oxygen rows, output (0) and dangerous air quality (3) are bright
                // blue, demand (1) is dark on black, and unsafe air quality (2) is dark with a
                // light amount text.
                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    if (i == 1)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkBlue, UIColours.Black, UISprites.Oxygen, UIColours.Blue, UIColours.Blue);
                    }
                    else if (i == 2)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkBlue, UIColours.DarkBlue, UISprites.Oxygen, UIColours.Blue, UIColours.DAFFEA);
                    }
                    else
                    {
                        ToolTipInfoStyle(i, UIColours.Blue, UIColours.Blue, UISprites.Oxygen, UIColours.Black, UIColours.Black);
                    }
                }
                break;

            case ToolTipID.Population:
                UIFrameStyle(UIColours.Purple, UIColours.Purple, UIColours.Purple, UIColours.Black, UIStyle.Instance.GetSprite(UISprites.Population), UIColours.Black);
                // The population header amount is written here straight from the crew list count.
                // This replaces whatever UpdateHeader wrote from the header amount string.
                toolTipHeaderAmountTMP.text =$"{SceneReferenceController.SR.crewManager.allCrew.Count}";
                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    if(i == 0)
                    {
                        ToolTipInfoStyle(i, UIColours.Grey, UIColours.Black, UISprites.Population, UIColours.DAFFEA, UIColours.DAFFEA);
                    }
                    else if (i == 2)
                    {
                        ToolTipInfoStyle(i, UIColours.DAFFEA, UIColours.DAFFEA, UISprites.Population, UIColours.Black, UIColours.Black);
                    }
                    else if (i == 3)
                    {
                        ToolTipInfoStyle(i, UIColours.GeneralCrew, UIColours.GeneralCrew, UISprites.Population, UIColours.Black, UIColours.Black);
                    }
                    else if (i == 4)
                    {
                        ToolTipInfoStyle(i, UIColours.Turquoise, UIColours.Turquoise, UISprites.Population, UIColours.Black, UIColours.Black);
                    }
                    else if (i == 5)
                    {
                        ToolTipInfoStyle(i, UIColours.Blue, UIColours.Blue, UISprites.Population, UIColours.Black, UIColours.Black);
                    }
                    else if (i == 6)
                    {
                        ToolTipInfoStyle(i, UIColours.Explorer, UIColours.Explorer, UISprites.Population, UIColours.Black, UIColours.Black);
                    }
                    else if (i == 7)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkRed, UIColours.DarkRed, UISprites.Population, UIColours.Red, UIColours.Red);
                    }
                    else
                    {
                        ToolTipInfoStyle(i, UIColours.Grey, UIColours.Grey, UISprites.Population, UIColours.DAFFEA, UIColours.DAFFEA);
                    }
                }
                break;

            case ToolTipID.Food:
                UIFrameStyle(UIColours.Green, UIColours.Green, UIColours.Green, UIColours.Black, UIStyle.Instance.GetSprite(UISprites.Food), UIColours.Black);

                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    ToolTipInfoStyle(i, UIColours.DarkGreen, UIColours.DarkGreen, UISprites.Food, UIColours.Green, UIColours.Green);
                }
                break;

            case ToolTipID.Coal:
            case ToolTipID.Oil:
            case ToolTipID.Uranium:
                UIFrameStyle(UIColours.FuelOrange, UIColours.FuelOrange, UIColours.FuelOrange, UIColours.Black, currentToolTip.icon, UIColours.Black);
                
                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    // The frame icon is converted back to a UISprites value so each row shows the
                    // fuel's own icon. The condition below overrides it for specific rows.
                    ToolTipInfoStyle(i, UIColours.DarkFuelOrange, UIColours.DarkFuelOrange, UIStyle.Instance.GetUISpriteFromSprite(currentToolTip.icon), UIColours.FuelOrange, UIColours.FuelOrange);

                    // Index 2 is the days-remaining row in all three fuel tooltips, so it gets the
                    // clock icon instead of the fuel icon.
                    if (i == 2)
                    {
                        toolTipInfoItems[i].toolTipItemImageItem[3].sprite = UIStyle.Instance.GetSprite(UISprites.Clock);
                    }

                    if (((id == ToolTipManager.ToolTipID.Coal) || (id == ToolTipManager.ToolTipID.Oil)) && (currentToolTip.toolTipinfos[i].attributeType == ResourceAttributeType.LensTotal))
                    {
                        toolTipInfoItems[i].toolTipItemImageItem[0].color = UIStyle.Instance.GetColour(UIColours.Black);
                        toolTipInfoItems[i].toolTipItemImageItem[1].color = UIStyle.Instance.GetColour(UIColours.Black);
                        toolTipInfoItems[i].toolTipTextItem[0].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                        toolTipInfoItems[i].toolTipTextItem[1].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                    }
                    else if (!currentToolTip.toolTipinfos[i].attributeType.HasValue)
                    {
                        if(i == 3)
                        {
                            toolTipInfoItems[i].infoText.alignment = TextAlignmentOptions.Center;
                        }

                        toolTipInfoItems[i].toolTipItemImageItem[0].color = UIStyle.Instance.GetColour(UIColours.DarkRed);
                        toolTipInfoItems[i].toolTipItemImageItem[1].color = UIStyle.Instance.GetColour(UIColours.DarkRed);
                        toolTipInfoItems[i].toolTipTextItem[0].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                        toolTipInfoItems[i].toolTipTextItem[1].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                        toolTipInfoItems[i].toolTipTextItem[1].gameObject.SetActive(false);

                    }
                }
                break;

            case ToolTipID.SciencePoints:
                UIFrameStyle(UIColours.Turquoise, UIColours.Turquoise, UIColours.Turquoise, UIColours.Black, UIStyle.Instance.GetSprite(UISprites.Research), UIColours.Black);
                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    ToolTipInfoStyle(i, UIColours.DarkTurquoise, UIColours.DarkTurquoise, UISprites.Research, UIColours.Turquoise, UIColours.Turquoise);
                }
                break;

            case ToolTipID.CrewRelations:
                // These IDs delegate to their rebuild methods, which clear and re-add the rows and
                // apply their own colours. ActivateToolTip has already called the same methods
                // once before the rows were drawn.
                UpdateCrewRelationsToolTip();
                break;

            case ToolTipID.BuildingRepair:
                UpdateBuildingRepairToolTip();
                break;

            case ToolTipID.BuildingDestroy:
                UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID.BuildingDestroy);
                break;

            case ToolTipID.SubmarineDestroy:
                UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID.SubmarineDestroy);
                break;

            case ToolTipID.attachmentModuleToDestroy:

                UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID.attachmentModuleToDestroy);

                break;

            case ToolTipID.Cloning:
                ShowCloningCapacity();
                break;

            case ToolTipID.QuartzGlass:
            case ToolTipID.Concrete:
            case ToolTipID.Steel:
            case ToolTipID.Copper:
            case ToolTipID.Aluminium:
            case ToolTipID.Lead:
            case ToolTipID.Iron:
            case ToolTipID.Ammo:
                // Ammo shares the material styling but gets a red frame instead of orange. For
                // every material, discovered rows and fixed text rows are drawn black, and the
                // text rows lose their amount.
                if(id == ToolTipID.Ammo)
                {
                    UIFrameStyle(UIColours.Red, UIColours.Red, UIColours.Red, UIColours.Black, currentToolTip.icon, UIColours.Black);
                }
                else
                {
                    UIFrameStyle(UIColours.ResourceOrange, UIColours.ResourceOrange, UIColours.ResourceOrange, UIColours.Black, currentToolTip.icon, UIColours.Black);
                }
                
                for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
                {
                    ToolTipInfoStyle(i, UIColours.DarkResourceOrange, UIColours.DarkResourceOrange, UIStyle.Instance.GetUISpriteFromSprite(currentToolTip.icon), UIColours.ResourceOrange, UIColours.ResourceOrange);
                    if (currentToolTip.toolTipinfos[i].attributeType == ResourceAttributeType.LensTotal)
                    {
                        toolTipInfoItems[i].toolTipItemImageItem[0].color = UIStyle.Instance.GetColour(UIColours.Black);
                        toolTipInfoItems[i].toolTipItemImageItem[1].color = UIStyle.Instance.GetColour(UIColours.Black);
                        toolTipInfoItems[i].toolTipTextItem[0].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                        toolTipInfoItems[i].toolTipTextItem[1].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                    }
                    else if (!currentToolTip.toolTipinfos[i].attributeType.HasValue)
                    {
                        toolTipInfoItems[i].toolTipItemImageItem[0].color = UIStyle.Instance.GetColour(UIColours.Black);
                        toolTipInfoItems[i].toolTipItemImageItem[1].color = UIStyle.Instance.GetColour(UIColours.Black);
                        toolTipInfoItems[i].toolTipTextItem[0].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                        toolTipInfoItems[i].toolTipTextItem[1].color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
                        toolTipInfoItems[i].toolTipTextItem[1].gameObject.SetActive(false);
                    }
                }
                break;

            case ToolTipID.GenomeTypes:
                UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.DAFFEA, UIStyle.Instance.GetSprite(UISprites.Gene), UIColours.DAFFEA);

                // The loop runs over the whole widget pool but only styles items 0 and 1, which
                // are the two genome rows; other items keep their previous colours.
                for (int i = 0; i < toolTipInfoItems.Count; i++)
                {
                    if (i == 0)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkPink, UIColours.DarkPink, UISprites.Fauna, UIColours.Pink, UIColours.Pink);

                    }
                    else if(i == 1)
                    {
                        ToolTipInfoStyle(i, UIColours.DarkPink, UIColours.DarkPink, UISprites.Fauna, UIColours.Pink, UIColours.Pink);
                    }
                }
                break;

            case ToolTipID.SubmarineInfo:

                UpdateSubmarineToolTipInfo();

                break;
            // Tooltips with no case of their own get a grey frame, and every pooled item is given
            // the neutral row style.
            default:
                UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.DAFFEA, UIStyle.Instance.GetSprite(UISprites.Resource), UIColours.DAFFEA);
                for (int i = 0; i < toolTipInfoItems.Count; i++)
                {
                    ToolTipInfoStyle(i, UIColours.Grey, UIColours.Black, UISprites.Resource, UIColours.DAFFEA, UIColours.DAFFEA);
                }
                break;
        }
        UpdateLayoutGroups();
    }

    /// <summary>
    /// Callback for the two stock rows of the food tooltip. It only redraws when the food tooltip
    /// is current, and it finds the widget by the row's position in the list. The capacity is cast
    /// to int before formatting, so a capacity of 100.0 prints as "40/100" rather than "40/100.0".
    /// Any index other than 0 or 1 throws ArgumentOutOfRangeException.
    /// </summary>
    private void UpdateFoodTooltip(ToolTip sender, ToolTipInfo infoSender)
    {
        if(currentToolTip != null && currentToolTip.Equals(sender))
        {
            int index = currentToolTip.toolTipinfos.IndexOf(infoSender);
            var resourceModel = toolTipInfoItems[index].infoAmount;
            switch (index)
            {
                case 0:
                    resourceModel.text = $"{infoSender.amount.ToString()}/{(int)SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)ResourceType.HighQualityFood]}";
                    break;
                case 1:
                    resourceModel.text = $"{infoSender.amount.ToString()}/{(int)SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)ResourceType.LowQualityFood]}";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }
    }

    /// <summary>
    /// Single-row redraw used as a callback by most rows. It is ignored unless the sender is the
    /// current tooltip, and the row's position in the list picks the widget. The amount is clamped
    /// to zero or above, and the item is shown or hidden with IsToolTipActive before its amount
    /// text is written.
    /// </summary>
    public void UpdateToolTipInfo(ToolTip sender, ToolTipInfo infoSender)
    {
        if(currentToolTip != null && currentToolTip.Equals(sender))
        {
            int index = currentToolTip.toolTipinfos.IndexOf(infoSender);
            int amount = infoSender.amount < 0 ? 0 : infoSender.amount;
            toolTipInfoItems[index].gameObject.SetActive(IsToolTipActive(amount));

            UpdateLayoutGroups();
            toolTipInfoItems[index].infoAmount.text = $"{amount}";
        }
    }

    /// <summary>
    /// Bounds-checked write into one pooled item. A null infoAmount leaves the widget's previous
    /// amount text in place, and an index past the pool is logged instead of throwing.
    /// </summary>
    private void SetToolTipInfoTextProperties(int index, bool isActive = true, string title = null, string infoAmount = null)
    {
        if (index < toolTipInfoItems.Count)
        {
            toolTipInfoItems[index].gameObject.SetActive(isActive);
            toolTipInfoItems[index].infoText.text = title;
            if(infoAmount != null)
            {
                toolTipInfoItems[index].infoAmount.text = infoAmount;
            }
        }
        else
        {
            Debug.LogError("Error: Trying to access outside of bounds of tooltipInfoItems");
        }
    }

    /// <summary>
    /// Pushes the selected power grid's output and demand, cast to int, into the two power rows.
    /// When the selection is cleared, both rows show 0.
    /// </summary>
    private void OnNewPowerGridSelected(object sender, PowerGrid newGrid)
    {
        if(newGrid != null)
        {
            powerOutputToolTipInfo.UpdateAmount(this, (int)newGrid.totalGridPowerOutput);
            powerDemandToolTipInfo.UpdateAmount(this, (int)newGrid.totalGridPowerDemand);
        }
        else
        {
            powerOutputToolTipInfo.UpdateAmount(this, 0);
            powerDemandToolTipInfo.UpdateAmount(this, 0);
        }
    }

    /// <summary>
    /// Same as the power handler, but for the selected oxygen grid's output and demand. A null grid
    /// resets both rows to 0.
    /// </summary>
    private void OnNewOxygenGridSelected(object o, OxygenGrid newGrid)
    {
        if(newGrid != null)
        {
            oxygenOutputToolTipInfo.UpdateAmount(this, newGrid.totalOxygenOutput);
            oxygenDemandToolTipInfo.UpdateAmount(this, newGrid.totalOxygenDemand);
        }
        else
        {
            oxygenOutputToolTipInfo.UpdateAmount(this, 0);
            oxygenDemandToolTipInfo.UpdateAmount(this, 0);
        }
    }

    /// <summary>
    /// Applies the current UV mode to the fuel rows and HUD animators, then marks the manager as
    /// loaded.
    /// </summary>
    private void LoadTooltips()
    {
        UVModeTooltips(SceneReferenceController.SR.threatManager.UVMode);
        isLoaded = true;
    }

    /// <summary>
    /// Gives every pooled item the black default style. The row icon (image 3) is shown only when
    /// hasResourceIcon is true.
    /// </summary>
    public void DefaultStyleToolTips(bool hasResourceIcon = false)
    {
        for (int i = 0; i < toolTipInfoItems.Count; i++)
        {
            ToolTipInfoStyle(i, UIColours.Black, UIColours.Black, UISprites.Resource, UIColours.DAFFEA, UIColours.DAFFEA);
            if (hasResourceIcon)
            {
                toolTipInfoItems[i].toolTipItemImageItem[3].gameObject.SetActive(true);
            }
            else
            {
                toolTipInfoItems[i].toolTipItemImageItem[3].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the crew relations rows from the currently active affectors each time the tooltip
    /// is shown. Each affector's total is truncated to int and its name is used as the row text.
    /// With no affectors, the content area is hidden and the method returns before styling
    /// anything.
    /// </summary>
    public void UpdateCrewRelationsToolTip()
    {
        toolTipCrewRelations.toolTipinfos.Clear();
        UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.DAFFEA, UIStyle.Instance.GetSprite(UISprites.Resource), UIColours.DAFFEA);
        toolTipIcon.gameObject.SetActive(false);

        if (SceneReferenceController.SR.crewRelationsManager.allActiveAffectors.Count <= 0)
        {
            toolTipContent.gameObject.SetActive(false);
            return;
        }
        else
        {
            for (int i = 0; i < SceneReferenceController.SR.crewRelationsManager.allActiveAffectors.Count; i++)
            {
                toolTipCrewRelations.toolTipinfos.Add(new ToolTipInfo
                {
                    amount = (int)SceneReferenceController.SR.crewRelationsManager.allActiveAffectors[i].totalAffectAmount,
                    text = SceneReferenceController.SR.crewRelationsManager.allActiveAffectors[i].name.ToString(),
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Power)
                });
            }

            for (int i = 0; i < toolTipInfoItems.Count; i++)
            {
                DefaultStyleToolTips();
            }
        }
    }

    /// <summary>
    /// Rebuilds the repair rows from the repair cost list of the selected building's type. Each
    /// row's label is the localization key of that resource's prefab. An empty cost list hides the
    /// content area.
    /// </summary>
    public void UpdateBuildingRepairToolTip()
    {
        toolTipBuildingRepair.toolTipinfos.Clear();

        List<ResourceCapacity> resourceCapacity = SceneReferenceController.SR.buildingManager.GetBuildingRepairCostList(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.buildingType);

        UIFrameStyle(UIColours.Turquoise, UIColours.ResourceOrange, UIColours.Turquoise, UIColours.Black, UIStyle.Instance.GetSprite(UISprites.Food), UIColours.Black);
        toolTipIcon.gameObject.SetActive(false);

        if (resourceCapacity.Count <= 0)
        {
            toolTipContent.gameObject.SetActive(false);
            return;
        }
        else
        {
            for (int i = 0; i < resourceCapacity.Count; i++)
            {
                toolTipBuildingRepair.toolTipinfos.Add(new ToolTipInfo
                {
                    amount = resourceCapacity[i].amount,
                    text = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceCapacity[i].resourceType, false)].localizationKey,
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Resource)
                });
            }

            // Rows are appended in the same order as resourceCapacity, so index i in both lists
            // refers to the same resource. A row's amount text turns red when the cost is more
            // than the current stock, for example 30 steel needed with 20 in stock.
            for (int i = 0; i < toolTipBuildingRepair.toolTipinfos.Count; i++)
            {
                if(toolTipBuildingRepair.toolTipinfos[i].amount > SceneReferenceController.SR.resourceController.allResources[(int)resourceCapacity[i].resourceType])
                {
                    ToolTipInfoStyle(i, UIColours.DarkResourceOrange, UIColours.DarkResourceOrange, UISprites.Resource, UIColours.ResourceOrange, UIColours.Red);
                }
                else
                {
                    ToolTipInfoStyle(i, UIColours.DarkResourceOrange, UIColours.DarkResourceOrange, UISprites.Resource, UIColours.ResourceOrange, UIColours.ResourceOrange);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the refund rows for destroying a building, an attachment module or a submarine.
    /// Buildings with a research module use the research refund list, attachments use the hovered
    /// attachment, and submarines use the full build cost of the clicked unit's type. An empty list
    /// hides the whole panel, not just the content area.
    /// </summary>
    public void UpdateClickableObjectDestroyToolTip(ToolTipManager.ToolTipID type)
    {
        List<ResourceCapacity> resourceCapacityList = new List<ResourceCapacity>();

        toolTipHeaderTMP.text = SimpleLocalization.LocalizationManager.Localize(currentToolTip.header);

        toolTipIcon.gameObject.SetActive(false);

        currentToolTip.toolTipinfos.Clear();

        if (type == ToolTipManager.ToolTipID.BuildingDestroy)
        {
            if (SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.researchModule != null)
            {
                resourceCapacityList = SceneReferenceController.SR.buildingManager.GetResearchBuildingRefundCost(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule);
            }
            else
            {
                resourceCapacityList = SceneReferenceController.SR.buildingManager.GetBuildingRefundCost(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule);
            }
        }
        else if (type == ToolTipManager.ToolTipID.attachmentModuleToDestroy)
        {
            resourceCapacityList = SceneReferenceController.SR.buildingManager.GetBuildingRefundCost(SceneReferenceController.SR.menuController.menuControllerClickableObject.currentHoveredBuildingAttachmentModule);
        }
        else
        {
            resourceCapacityList = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCostList(SceneReferenceController.SR.clickController.clickedControllableUnit.submarineType);
        }

        UIFrameStyle(UIColours.Red, UIColours.Red, UIColours.Red, UIColours.Black, UIStyle.Instance.GetSprite(UISprites.Food), UIColours.Black);

        if (resourceCapacityList.Count <= 0)
        {
            toolTipParent.gameObject.SetActive(false);
            return;
        }
        else
        {
            for (int i = 0; i < resourceCapacityList.Count; i++)
            {
                var amount = 0;

                // For completed buildings and attachments the refund is the cost divided by
                // resourceReturnDivision and truncated to int; for example, 50 with a division of
                // 3 gives 16. Submarines and buildings in any other stage show the full amount.
                if ((type == ToolTipManager.ToolTipID.BuildingDestroy || type == ToolTipManager.ToolTipID.attachmentModuleToDestroy) && SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
                {
                    amount = (int)(resourceCapacityList[i].amount / SceneReferenceController.SR.buildingManager.resourceReturnDivision);
                    if(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.BuildingStage == BuildingModule.BuildingConstructionStage.UnderConstruction)
                    {
                        amount = resourceCapacityList[i].amount;
                    }
                }
                else
                {
                    amount = resourceCapacityList[i].amount;
                }


                currentToolTip.toolTipinfos.Add(new ToolTipInfo
                {
                    amount = amount,
                    text = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resourceCapacityList[i].resourceType, false)].localizationKey,
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Resource)
                });

            }

            // Warning lines are inserted at indices 0 and 1, pushing the refund rows down by two.
            // This happens when a submarine is destroyed, or when destroying the selected building
            // would deplete a habitat.
            if (type == ToolTipID.SubmarineDestroy)
            {
                currentToolTip.toolTipinfos.Insert(0, new ToolTipInfo
                {
                    amount = 0,
                    text = SimpleLocalization.LocalizationManager.Localize("_GeneralWarningText"),
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Resource)
                });

                currentToolTip.toolTipinfos.Insert(1, new ToolTipInfo
                {
                    amount = 0,
                    text = SimpleLocalization.LocalizationManager.Localize("_DestroysSubmarineText"),
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Resource)
                });
            }

            if (type == ToolTipID.BuildingDestroy && DepleteHabitat())
            {
                currentToolTip.toolTipinfos.Insert(0, new ToolTipInfo
                {
                    amount = 0,
                    text = SimpleLocalization.LocalizationManager.Localize("_GeneralWarningText"),
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Resource)
                });

                currentToolTip.toolTipinfos.Insert(1, new ToolTipInfo
                {
                    amount = 0,
                    text = SimpleLocalization.LocalizationManager.Localize("_DepletesHabitatText"),
                    infoSprite = UIStyle.Instance.GetSprite(UISprites.Resource)
                });
            }

            // The first two rows get the black, centred warning style with their amount blanked
            // whenever the tooltip is for a submarine or DepleteHabitat is true; every other row
            // is drawn in red.
            for (int i = 0; i < currentToolTip.toolTipinfos.Count; i++)
            {
                if((i == 0 || i == 1) && (type == ToolTipID.SubmarineDestroy || DepleteHabitat()))
                {
                    ToolTipInfoStyle(i, UIColours.Black, UIColours.Black, UISprites.Resource, UIColours.Black, UIColours.DAFFEA);
                    toolTipInfoItems[i].infoAmount.text = "";
                    toolTipInfoItems[i].infoText.text = currentToolTip.toolTipinfos[i].text;
                    toolTipInfoItems[i].infoText.alignment = TextAlignmentOptions.Center;
                }
                else
                {
                    ToolTipInfoStyle(i, UIColours.Red, UIColours.Red, UISprites.Resource, UIColours.Red, UIColours.Black);
                }

            }
        }
    }
    /// <summary>
    /// True when the selected building is a biomass generator, or produces high-quality food. False
    /// when no building is selected.
    /// </summary>
    private bool DepleteHabitat()
    {
        BuildingModule building = SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule;
        if(building == null)
        {
            return false;
        }

        if(building.buildingType == BuildingTypesEnum.BiomassGenerator)
        {
            return true;
        }
        else if(building.productionModule != null && building.productionModule.resource == ResourceType.HighQualityFood)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces the cloning rows with a single row whose text is a localization key and whose icon
    /// is the cloning menu's clones icon. The row's amount is never set here.
    /// </summary>
    public void ShowCloningCapacity()
    {
        toolTipCloningCapacity.toolTipinfos.Clear();

        UIFrameStyle(UIColours.Turquoise, UIColours.Turquoise, UIColours.Turquoise, UIColours.Black, UIStyle.Instance.GetSprite(UISprites.Food), UIColours.Black);
        toolTipIcon.gameObject.SetActive(false);


        toolTipCloningCapacity.toolTipinfos.Add(new ToolTipInfo
        {
            text = "_CurrentCloningVats",
            infoSprite = SceneReferenceController.SR.menuController.menuControllerCloning.clonesIcon,
        });


        ToolTipInfoStyle(0, UIColours.Black, UIColours.Black, UISprites.Gene, UIColours.Turquoise, UIColours.Turquoise);
    }

    /// <summary>
    /// Returns the current stock of a resource as text, read by casting the enum to an index into
    /// allResources. It is used to seed header amounts at build time.
    /// </summary>
    public string InitaliseHeaderText(ResourceType resourceType)
    {
        return SceneReferenceController.SR.resourceController.allResources[(int)resourceType].ToString();
    }

    /// <summary>
    /// Returns the number of captured animals as text, used to seed the genome header.
    /// </summary>
    public string InitaliseHeaderTextGenomes()
    {
        return SceneReferenceController.SR.wildlifeAcquisitionManager.capturedAnimalList.Count.ToString();
    }

    /// <summary>
    /// Header amount callback. It only writes when its tooltip is current. Population shows the
    /// bare count, while all other IDs show stock against capacity for the module's resource type,
    /// for example "35/200".
    /// </summary>
    public void UpdateHeader(ToolTip toolTip)
    {
        if (currentToolTip == toolTip)
        {
            if(currentToolTip.id == ToolTipID.Population)
            {
                toolTipHeaderAmountTMP.text = currentToolTip.headerAmount;
                return;
            }

            float maxStorage = GetMaxStorageAmount(currentToolTipModule.resourceType);

            toolTipHeaderAmountTMP.text = $"{currentToolTip.headerAmount}/{maxStorage}";
        }
    }

    /// <summary>
    /// The two food qualities share one header, so their capacities are added together; for example
    /// 100 high-quality plus 50 low-quality gives 150. Any other resource reads its own capacity.
    /// </summary>
    private float GetMaxStorageAmount(ResourceType resourceType)
    {
        if(resourceType == ResourceType.HighQualityFood || resourceType == ResourceType.LowQualityFood)
        {
            return SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)ResourceType.HighQualityFood] + SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)ResourceType.LowQualityFood];
        }
        else
        {
            return SceneReferenceController.SR.resourceController.allResourcesMaxStorage[(int)resourceType];
        }
    }


    #region Item Style Functions

    /// <summary>
    /// Adapter that lets the unit collection's CollectionChanged event reach the parameterless
    /// refresh below.
    /// </summary>
    public void UpdateSubmarineToolTipInfo(object sender, NotifyCollectionChangedEventArgs args)
    {
        UpdateSubmarineToolTipInfo();
    }

    /// <summary>
    /// Forces Unity's layout system to recompute sizes immediately instead of at the end of the
    /// frame. This way, rows turned on or off in the same frame are measured before the panel is
    /// positioned and drawn.
    /// </summary>
    public void UpdateLayoutGroups()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(toolTipAnchor);
        LayoutRebuilder.ForceRebuildLayoutImmediate(toolTipContainer);
    }

    /// <summary>
    /// Refreshes the submarine rows from the unit manager. The null check covers collection events
    /// that arrive before InitialiseToolTips has built the tooltip. The amounts are written into
    /// the row data by their fixed indices. Row 2 is turned into a centred category label with no
    /// amount.
    /// </summary>
    public void UpdateSubmarineToolTipInfo()
    {
        if(toolTipSubmarineInfo != null)
        {

            UIFrameStyle(UIColours.Grey, UIColours.Grey, UIColours.Grey, UIColours.DAFFEA, UIStyle.Instance.GetSprite(UISprites.SubPropeller), UIColours.DAFFEA);
            toolTipIcon.gameObject.SetActive(true);

            for (int i = 0; i < toolTipInfoItems.Count; i++)
            {
                ToolTipInfoStyle(i, UIColours.Grey, UIColours.Black, UISprites.Resource, UIColours.DAFFEA, UIColours.DAFFEA);
            }

            toolTipSubmarineInfo.toolTipinfos[0].amount = SceneReferenceController.SR.controllableUnitManager.CurrentMaxSubmarineAmount;
            toolTipSubmarineInfo.toolTipinfos[1].amount = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Count;
            toolTipSubmarineInfo.toolTipinfos[3].amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.ConstructionDrone);
            toolTipSubmarineInfo.toolTipinfos[4].amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.MiningDrone);
            toolTipSubmarineInfo.toolTipinfos[5].amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation);
            toolTipSubmarineInfo.toolTipinfos[6].amount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Exploration);

            ToolTipInfoStyle(2, UIColours.Black, UIColours.Black, UISprites.Gene, UIColours.Black, UIColours.DAFFEA);
            toolTipInfoItems[2].infoAmount.text = "";
            toolTipInfoItems[2].infoText.text = SimpleLocalization.LocalizationManager.Localize("_SubmarineCategoriesToolTip");
            toolTipInfoItems[2].infoText.alignment = TextAlignmentOptions.Center;
        }
    }

    /// <summary>
    /// Sets the flashing animator bool on the three HUD fuel stock indicators according to UV mode.
    /// It also switches every fuel consumption row between the normal and the doubled text key. The
    /// new key takes effect the next time UpdateToolTipInfo localizes the row.
    /// </summary>
    public void UVModeTooltips(bool isOn)
    {
        ExtensionMethods.SetBoolParam(SceneReferenceController.SR.menuController.menuControllerHUD.coalStatUIItem.stockpileLimitAnimator, isFlashingHash, isOn);
        ExtensionMethods.SetBoolParam(SceneReferenceController.SR.menuController.menuControllerHUD.oilStatUIItem.stockpileLimitAnimator, isFlashingHash, isOn);
        ExtensionMethods.SetBoolParam(SceneReferenceController.SR.menuController.menuControllerHUD.uraniumStatUIItem.stockpileLimitAnimator, isFlashingHash, isOn);

        string RateOfConsumptionToolTipInfo = isOn ? "_FuelDailyConsumptionDoubleInfoText" : "_FuelDailyConsumptionInfoText";

        coalRateOfConsumptionToolTipInfo.text = RateOfConsumptionToolTipInfo;
        oilRateOfConsumptionToolTipInfo.text = RateOfConsumptionToolTipInfo;
        uraniumRateOfConsumptionToolTipInfo.text = RateOfConsumptionToolTipInfo;
    }



    /// <summary>
    /// Snaps the given transform to the hovered module's tooltip position. Without a current module
    /// it does nothing.
    /// </summary>
    public void UpdatePanelLocation(RectTransform origin)
    {
        if (currentToolTipModule != null)
        {
            origin.transform.position = currentToolTipModule.toolTipPosition.transform.position;
        }
    }

    /// <summary>
    /// Writes 100 to the gatheringRate field whatever index is passed in.
    /// </summary>
    public void GetGatheringRate(int i)
    {
        gatheringRate = 100;
    }

    /// <summary>
    /// Colours the shared frame. uiFramesItems 0 to 2 are the header, the row frame and the icon
    /// background, and item 3 takes both the icon sprite and its tint. uiTextItems[0] takes the
    /// header text colour.
    /// </summary>
    private void UIFrameStyle(UIColours headerColour, UIColours itemFrameColour, UIColours icon_BG, UIColours icon_Colour, Sprite icon, UIColours textColour)
    {
        UIStyle uiStyle = UIStyle.Instance;

        uiFramesItems[0].color = uiStyle.GetColour(headerColour);
        uiFramesItems[1].color = uiStyle.GetColour(itemFrameColour);
        uiFramesItems[2].color = uiStyle.GetColour(icon_BG);
        uiFramesItems[3].sprite = icon;
        uiFramesItems[3].color = uiStyle.GetColour(icon_Colour);
        uiTextItems[0].color = uiStyle.GetColour(textColour);
    }

    /// <summary>
    /// Styles one pooled row. Image 0 is the frame, images 1 and 2 share the background colour, and
    /// image 3 is the icon. Both text items take the text colour, and the amount text is always
    /// re-enabled, so any caller that wants it hidden must hide it after this call.
    /// </summary>
    private void ToolTipInfoStyle(int index,UIColours frame_Colour, UIColours BG_Colour, UISprites icon, UIColours foreground_Colour, UIColours text_Colour)
    {
        UIStyle uiStyle = UIStyle.Instance;
        toolTipInfoItems[index].toolTipItemImageItem[0].color = uiStyle.GetColour(frame_Colour);
        toolTipInfoItems[index].toolTipItemImageItem[1].color = uiStyle.GetColour(BG_Colour);
        toolTipInfoItems[index].toolTipItemImageItem[2].color = uiStyle.GetColour(BG_Colour);
        toolTipInfoItems[index].toolTipItemImageItem[3].sprite = uiStyle.GetSprite(icon);
        toolTipInfoItems[index].toolTipItemImageItem[3].color = uiStyle.GetColour(foreground_Colour);
        toolTipInfoItems[index].toolTipTextItem[0].color = uiStyle.GetColour(text_Colour);
        toolTipInfoItems[index].toolTipTextItem[1].color = uiStyle.GetColour(text_Colour);
        toolTipInfoItems[index].toolTipTextItem[1].gameObject.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Clearing both current references stops every event callback from redrawing the panel. The
    /// anchor is moved off screen rather than deactivated, so the next tooltip only needs to be
    /// repositioned.
    /// </summary>
    public void DeactivateToolTip()
    {
        currentToolTipModule = null;
        currentToolTip = null;
        toolTipAnchor.transform.position = toolTipOffScreenPosition.transform.position;
    }
    /// <summary>
    /// Resolves the input action for the two shortcut header keys it recognises and returns that
    /// binding's display string. Headers it does not recognise leave the action unset before
    /// GetBindingDisplayString is called.
    /// </summary>
    private string GetHotKey(ToolTipModule currentToolTipModule)
    {
        UnityEngine.InputSystem.InputAction input = null;

        var playerControlsActions = SceneReferenceController.SR.inputController.inputManager.PlayerControls;
        switch (currentToolTipModule.tooltipHeader)
        {
            case "_StartPowerLinetoolTipText":
                input = playerControlsActions.Shortcut_PowerLines;
                break;
            case "_ConnectingTunnelToolTipText":
                input = playerControlsActions.Shortcut_Tunnels;
                break;
            default:
                break;
        }
        string sc = input.GetBindingDisplayString();
        return sc;
    }
}
