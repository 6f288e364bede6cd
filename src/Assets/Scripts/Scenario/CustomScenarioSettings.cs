/*
 * Holds the serialisable settings of a custom scenario: crew counts, starting resource amounts,
 * multipliers, terrain, anomaly and time-attack options. ActivateCustomScenario pushes the crew
 * counts into crewManager and the starting amounts into the resource controller's global
 * stockpile, then sets hasBeenActivated. ScenarioUpdate runs the optional time-attack countdown
 * and reports a lost objective when it expires. Initialise is empty.
 */
using UnityEngine;

[System.Serializable]

public class CustomScenarioSettings : IInitialise
{
    public string scenarioDescription = "";
    public string uniqueID = "-1";
    public string scenarioName = "Null";
    public ScenarioDifficulty scenarioDifficulty = ScenarioDifficulty.Custom;

    [Header("General Scenario Properties")]
    public bool isCustom = false;

    [Header("Introduction Objectives")]
    public bool isIntroductionObjectivesActive = false;

    [Header("Crew")]
    public int numberOfGeneralistCrew = 12;
    public int numberOfScientistCrew = 0;
    public int numberOfEngieerCrew = 0;

    [Header("Research")]
    public int researchData = 60;

    [Header("Clone")]
    public float cloningMaxLifespawn = 1f;

    [Header("Resources")]

    public float foodConsumptionRate = 1f;
    public float powerOutputMult = 1f;
    public float oxygenOxygenMult = 1f;

    public int startResourceAmount_lowQualityFood = 35;
    public int startResourceAmount_highQualityFood = 35;
    public int startResourceAmount_steel = 50;
    public int startResourceAmount_concrete = 60;
    public int startResourceAmount_quartzGlass = 50;
    public int startResourceAmount_iron = 30;
    public int startResourceAmount_aluminium = 10;

    public int startResourceAmount_copper = 0;
    public int startResourceAmount_lead = 0;
    public int startResourceAmount_coal = 40;
    public int startResourceAmount_oil = 0;

    /// <summary>
    /// Inspector slider limited to 1–6.
    /// </summary>
    [Range(1, 6)]
    public float resourceSpawnDensity = 1f;

    [Range(-0.5f, -2.5f)]
    [Header("Terrain")]
    public float terrainVerticality = -1.1f;

    [Header("Anomaly")]
    public bool isAnomalyActive = true;
    public float anomolyAggression = 1f;

    [Header("Objectives")]
    public bool isObjectivesActive = true;

    [Header("Other")]
    public bool isTimeAttackActive = false;
    public float timeAttackTimeRemaining = 30f;

    [Header("Activation")]
    public bool hasBeenActivated = false;

    public void Initialise(bool isLoaded)
    {

    }

    /// <summary>
    /// Adds the three crew types and every starting resource in one pass; nothing here checks
    /// hasBeenActivated, so each call adds them again.
    /// </summary>
    public void ActivateCustomScenario()
    {
        // These checks only log; execution continues to the calls below regardless.
        if (SceneReferenceController.SR == null)
        {
            Debug.LogError("SceneRefController is Null");
        }

        if (SceneReferenceController.SR.menuController == null)
        {
            Debug.LogError("SceneRefController.Menucontroller is Null");
        }

        SceneReferenceController.SR.crewManager.AddCrew(numberOfGeneralistCrew, CrewSpecialistType.Generalist);
        SceneReferenceController.SR.crewManager.AddCrew(numberOfScientistCrew, CrewSpecialistType.Scientist);
        SceneReferenceController.SR.crewManager.AddCrew(numberOfEngieerCrew, CrewSpecialistType.Engineer);

        // The number passed with each amount selects the stockpile entry, so changing a pairing
        // sends that amount to a different resource.
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_lowQualityFood, 1);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_highQualityFood, 18);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_steel, 15);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_concrete, 2);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_quartzGlass, 8);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_iron, 12);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_aluminium, 11);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_copper, 10);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_lead, 13);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_coal, 3);
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(startResourceAmount_oil, 17);
        hasBeenActivated = true;
        Debug.Log("Custom Scenario Settings were activated.");
    }

    /// <summary>
    /// Sum of all three specialist counts, e.g. the defaults give 12 + 0 + 0 = 12.
    /// </summary>
    public int CalculateTotalStartingCrew()
    {
        int generalistCrew = numberOfGeneralistCrew + numberOfScientistCrew + numberOfEngieerCrew;
        return generalistCrew;
    }

    public void LoadData()
    {
        var n = this;
        uniqueID = n.uniqueID;
        scenarioName = n.scenarioName;

        isIntroductionObjectivesActive = n.isIntroductionObjectivesActive;

        hasBeenActivated = n.hasBeenActivated;

        numberOfGeneralistCrew = n.numberOfGeneralistCrew;
        numberOfScientistCrew = n.numberOfScientistCrew;
        numberOfEngieerCrew = n.numberOfEngieerCrew;

        cloningMaxLifespawn = n.cloningMaxLifespawn;
        foodConsumptionRate = n.foodConsumptionRate;
        powerOutputMult = n.powerOutputMult;
        oxygenOxygenMult = n.oxygenOxygenMult;
        startResourceAmount_lowQualityFood = n.startResourceAmount_lowQualityFood;
        startResourceAmount_highQualityFood = n.startResourceAmount_highQualityFood;
        startResourceAmount_steel = n.startResourceAmount_steel;
        startResourceAmount_concrete = n.startResourceAmount_concrete;
        startResourceAmount_quartzGlass = n.startResourceAmount_quartzGlass;
        startResourceAmount_iron = n.startResourceAmount_iron;
        startResourceAmount_aluminium = n.startResourceAmount_aluminium;
        startResourceAmount_copper = n.startResourceAmount_copper;
        startResourceAmount_lead = n.startResourceAmount_lead;
        startResourceAmount_coal = n.startResourceAmount_coal;
        startResourceAmount_oil = n.startResourceAmount_oil;
        resourceSpawnDensity = n.resourceSpawnDensity;
        terrainVerticality = n.terrainVerticality;

        isAnomalyActive = n.isAnomalyActive;
        anomolyAggression = n.anomolyAggression;
        isObjectivesActive = n.isObjectivesActive;

        isTimeAttackActive = n.isTimeAttackActive;
        timeAttackTimeRemaining = n.timeAttackTimeRemaining;
    }

    /// <summary>
    /// Subtracts scaled frame time, so the countdown is in game seconds and stops while the time
    /// scale is zero. Once it reaches zero it stays there, and the isFailedObjctive check keeps
    /// ObjectiveLose from being called again after the objective has failed.
    /// </summary>
    public void ScenarioUpdate()
    {
        if (isTimeAttackActive)
        {
            timeAttackTimeRemaining -= Time.deltaTime;
            if (timeAttackTimeRemaining <= 0 && !SceneReferenceController.SR.objectiveController.isFailedObjctive)
            {
                SceneReferenceController.SR.objectiveController.ObjectiveLose();
            }
        }
    }
}
