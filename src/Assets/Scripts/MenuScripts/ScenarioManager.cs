/*
 * Drives the scenario menu, where the player picks, edits, saves, deletes and starts scenarios.
 * Awake makes sure a Scenarios folder exists under persistentDataPath, copies the default scenario
 * asset's settings into two objects, and builds two button lists: one from the built-in scenario
 * assets and one from every file in that folder. selectedScenarioSettings is the chosen scenario
 * that UpdateScenarioUI shows, while settingsForDisplay collects edits through the property
 * setters, and each setter also raises hasScenarioBeenChanged. While that flag is set, changing
 * the selection or starting a game opens the global confirmation panel instead, and the public
 * OnClick and OnCancel methods accept the same path and settings objects passed to that panel.
 * Saving serializes settingsForDisplay with BinaryFormatter into "<name>.gd", then rebuilds both
 * lists and highlights a button.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Assets.SimpleLocalization;


// General manager for the screen menu scenario UI

public class ScenarioManager : MonoBehaviour
{
    [Header("General References")]
    public PersistantController persistantController;
    public MenuControllerGameStart menuControllerGameStart;
    public ScenarioScriptableObject defaultIntroductionObjectivesScenarioSettings;
    public ScenarioScriptableObject defaultScenarioSettings;
    /// <summary>
    /// Files in the Scenarios folder, newest creation time first, rebuilt on each refresh; files
    /// that fail to load get no button, so a file's position here can differ from its button's
    /// position.
    /// </summary>
    public FileInfo[] scenarioFileInfos;
    /// <summary>
    /// The scenario currently chosen; UpdateScenarioUI reads from it, and it is replaced on
    /// selection, save, game load and starting with unsaved settings.
    /// </summary>
    public CustomScenarioSettings selectedScenarioSettings = new CustomScenarioSettings();
    /// <summary>
    /// Collects edits made through the setters below; this object is what OnClickSaveCustomScenario
    /// writes to disk and what OnClickStartWithUnsavedSettings starts the game with.
    /// </summary>
    public CustomScenarioSettings settingsForDisplay = new CustomScenarioSettings();
    /// <summary>
    /// Recorded by SetSelectedScenario before the unsaved-changes check, so
    /// OnCancelUnsavedScenarioChanges can restore the highlight that was showing.
    /// </summary>
    public SelectedElement previousSelectedElement = new SelectedElement();
    [SerializeField]
    private UIStyle style;
    /// <summary>
    /// Raised by every setter below, even when the new value equals the old one; lowered after
    /// saving, deleting, a completed selection, opening the editor and initialising the new game
    /// panel.
    /// </summary>
    public bool hasScenarioBeenChanged;

    [Header("Dev Created Scenarios")]
    public List<ScenarioScriptableObject> devCreatedScenarios = new List<ScenarioScriptableObject>();
    /// <summary>
    /// Any buttons in this list are destroyed and the list emptied at the start of each refresh.
    /// </summary>
    public List<ScenarioButton> scenarioButtons = new List<ScenarioButton>(0);

    [Header("UI Refs")]
    public Transform scenarioButtonPrefabParent;
    public ScenarioButton scenarioButtonPrefab;
    [SerializeField]
    private GameObject createScenarioPrefab;
    public TMP_Text selectedScenarioNameText;
    /// <summary>
    /// Set only at the end of Awake, so the create-scenario prefab is instantiated once, during the
    /// refresh that Awake runs.
    /// </summary>
    private bool hasCreatedScenarioButtons;

    [Header("UI Elements")]
    // Scenario Name UI Elements
    public TMP_InputField scenarioNameInputField;

    // Objectives UI Elements
    public Toggle introductionObjectivesToggle;

    // Scenario Description UI Element
    public TMP_InputField scenarioDescriptionInputField;

    // Number Of Crew UI Elements
    public TMP_InputField numberOfGeneralistsInputField;
    public TMP_InputField numberOfScientistsInputField;
    public TMP_InputField numberOfEngineerInputField;

    // Start Materials UI Elements
    public TMP_InputField researchDataInputField;

    // Food Consumption Rate UI Element
    public Slider foodConsumptionRateSlider;

    // Power Output Multiplier UI Element
    public Slider powerOutputSlider;

    // Oxygen Output Multiplier UI Element
    public Slider oxygenOutputSlider;

    // Cloning Max Lifespan UI Element
    public Slider cloningMaxLifespanSlider;

    // Start Resources UI Elements
    public TMP_InputField lowQFoodInputField;
    public TMP_InputField highQFoodInputField;
    public TMP_InputField steelInputField;
    public TMP_InputField concreteInputField;
    public TMP_InputField quartzGlassInputField;
    public TMP_InputField ironInputField;
    public TMP_InputField aluminiumInputField;
    public TMP_InputField copperInputField;
    public TMP_InputField leadInputField;
    public TMP_InputField coalInputField;
    public TMP_InputField oilInputField;

    // Resource Density UI Element
    public Slider resourceDensitySlider;

    // Terrain Verticality UI Element
    public Slider terrainVerticalitySlider;

    // Anomoly Behaviour UI Element
    public Toggle anomolyActiveToggle;
    public Slider anomolyAggressionSlider;

    // Objectives UI Elements
    public Toggle objectivesActiveToggle;

    // Time Attack UI Element
    public Toggle timeAttackActiveToggle;

    [Header("General Scenario Properties")]
    private string scenarioName;
    private string _scenarioDescription;

    /// <summary>
    /// Each setter writes the value into settingsForDisplay and its backing field; the backing
    /// field is what OnClickSaveCustomScenario validates.
    /// </summary>
    public string ScenarioName
    {
        get {  return scenarioName; }
        set
        {
            settingsForDisplay.scenarioName = value;
            scenarioName = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string ScenarioDescription
    {
        get { return _scenarioDescription; }
        set
        {
            settingsForDisplay.scenarioDescription = value;
            _scenarioDescription = value;
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Introduction Objectives")]
    private bool isIntroObjectivesActive;

    public bool IsIntroObjectivesActive
    {
        get { return isIntroObjectivesActive; }
        set
        {
            settingsForDisplay.isIntroductionObjectivesActive = value;
            isIntroObjectivesActive =  value;
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Crew Properties")]
    public TMP_Text generalistCrewTMP;
    public TMP_Text scientistCrewTMP;
    public TMP_Text engineerCrewTMP;
    private string numberOfGeneralistCrew;
    private string numberOfScientistCrew;
    private string numberOfEngineerCrew;

    /// <summary>
    /// Only the exact strings "0", "00" and "" become "1"; unlike the scientist and engineer counts
    /// there is no clamp, and text that int.Parse rejects throws before any field is written.
    /// </summary>
    public string NumberOfGeneralistCrew
    {
        get { return numberOfGeneralistCrew; }
        set
        {
            if(value == "0" || value == "00" || value == "")
            {
                value = "1";
            }

            numberOfGeneralistsInputField.text = value;
            settingsForDisplay.numberOfGeneralistCrew = int.Parse(value);
            numberOfGeneralistCrew = value;
            generalistCrewTMP.text = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string NumberOfScientistCrew
    {
        get { return numberOfScientistCrew; }
        set
        {
            // Empty text counts as zero so int.Parse does not throw on a cleared field.
            if (value == "")
            {
                value = "0";
            }

            // Example: "250" becomes "100" and "-5" becomes "0"; the limited text is written back
            // into the input field, so the field shows what was actually stored.
            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            numberOfScientistsInputField.text = value;
            numberOfScientistCrew = value;
            settingsForDisplay.numberOfScientistCrew = int.Parse(value);
            scientistCrewTMP.text = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string NumberOfEngineerCrew
    {
        get { return numberOfEngineerCrew; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            // Same 0 to 100 clamp as scientists; the settings field keeps the spelling
            // numberOfEngieerCrew used elsewhere.
            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            numberOfEngineerInputField.text = value;
            settingsForDisplay.numberOfEngieerCrew = int.Parse(value);
            numberOfEngineerCrew = value;
            engineerCrewTMP.text = value;
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Research Properties")]
    public TMP_Text researchDataTMP;
    private string _researchData;
    public string ResearchData
    {
        get { return _researchData; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            // Upper limit here is 10000 rather than 100: "12000" becomes "10000", and the chained
            // assignment puts that one string into the input field, the label and the backing
            // field.
            var clampedValue = value = Math.Clamp(int.Parse(value), 0, 10000).ToString();
            researchDataInputField.text = researchDataTMP.text = _researchData = value;
            settingsForDisplay.researchData = int.Parse(value);
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Cloning Properties")]
    public TMP_Text multiplierTMP;
    private float cloningMaxLifespan;

    public float CloningMaxLifespan
    {
        get { return cloningMaxLifespan; }
        set
        {
            // Rounds to one decimal place: 1.26 gives RoundToInt(12.6) = 13, then 13 / 10f = 1.3,
            // and the label shows "x1.3".
            float convertedValue = Mathf.RoundToInt(value * 10) / 10f;
            settingsForDisplay.cloningMaxLifespawn = convertedValue;
            cloningMaxLifespan = convertedValue;
            multiplierTMP.text = ("x" + convertedValue.ToString("n1"));
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Resource Properties")]
    public TMP_Text resourceSpawnDensityTMP;
    public TMP_Text foodConsumptionRateTMP;
    public TMP_Text powerOutputMultiplierTMP;
    public TMP_Text oxygenOutputMultiplierTMP;
    private string startResourceAmount_lowQualityFood;
    private string startResourceAmount_highQualityFood;
    private string startResourceAmount_steel;
    private string startResourceAmount_concrete;
    private string startResourceAmount_quartzGlass;
    private string startResourceAmount_iron;
    private string startResourceAmount_aluminium;
    private string startResourceAmount_copper;
    private string startResourceAmount_lead;
    private string startResourceAmount_coal;
    private string startResourceAmount_oil;

    public string StartResourceAmount_lowQualityFood
    {
        get { return startResourceAmount_lowQualityFood; }
        set
        {
            // All eleven start-resource setters follow one pattern: empty becomes "0", the number
            // is clamped to 0 to 100, written back to its input field, then stored as an int in
            // settingsForDisplay and as text here.
            if(value == "")
            {
                value = "0";
            }
            
            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            lowQFoodInputField.text = value;
            settingsForDisplay.startResourceAmount_lowQualityFood = int.Parse(value);
            startResourceAmount_lowQualityFood = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_highQualityFood
    {
        get { return startResourceAmount_highQualityFood; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            highQFoodInputField.text = value;
            settingsForDisplay.startResourceAmount_highQualityFood = int.Parse(value);
            startResourceAmount_highQualityFood = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_steel
    {
        get { return startResourceAmount_steel; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            steelInputField.text = value;
            settingsForDisplay.startResourceAmount_steel = int.Parse(value);
            startResourceAmount_steel = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_concrete
    {
        get { return startResourceAmount_concrete; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            concreteInputField.text = value;
            settingsForDisplay.startResourceAmount_concrete = int.Parse(value);
            startResourceAmount_concrete = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_quartzGlass
    {
        get { return startResourceAmount_quartzGlass; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            quartzGlassInputField.text = value;
            settingsForDisplay.startResourceAmount_quartzGlass = int.Parse(value);
            startResourceAmount_quartzGlass = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_iron
    {
        get { return startResourceAmount_iron; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            ironInputField.text = value;
            settingsForDisplay.startResourceAmount_iron = int.Parse(value);
            startResourceAmount_iron = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_aluminium
    {
        get { return startResourceAmount_aluminium; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            aluminiumInputField.text = value;
            settingsForDisplay.startResourceAmount_aluminium = int.Parse(value);
            startResourceAmount_aluminium = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_copper
    {
        get { return startResourceAmount_copper; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            copperInputField.text = value;
            settingsForDisplay.startResourceAmount_copper = int.Parse(value);
            startResourceAmount_copper = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_lead
    {
        get { return startResourceAmount_lead; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            leadInputField.text = value;
            settingsForDisplay.startResourceAmount_lead = int.Parse(value);
            startResourceAmount_lead = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_coal
    {
        get { return startResourceAmount_coal; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            coalInputField.text = value;
            settingsForDisplay.startResourceAmount_coal = int.Parse(value);
            startResourceAmount_coal = value;
            hasScenarioBeenChanged = true;
        }
    }

    public string StartResourceAmount_oil
    {
        get { return startResourceAmount_oil; }
        set
        {
            if (value == "")
            {
                value = "0";
            }

            value = Math.Clamp(int.Parse(value), 0, 100).ToString();
            oilInputField.text = value;
            settingsForDisplay.startResourceAmount_oil = int.Parse(value);
            startResourceAmount_oil = value;
            hasScenarioBeenChanged = true;
        }
    }

    /// <summary>
    /// Density is stored unrounded and its label uses plain ToString, so 1.25 shows as "x1.25".
    /// </summary>
    private float resourceSpawnDensity = 1;

    public float ResourceSpawnDensity
    {
        get { return resourceSpawnDensity; }
        set
        {
            settingsForDisplay.resourceSpawnDensity = value;
            resourceSpawnDensity = value;
            resourceSpawnDensityTMP.text = "x" + value.ToString();
            hasScenarioBeenChanged = true;
        }
    }

    private float foodConsumptionRate = 1;

    public float FoodConsumptionRate
    {
        get { return foodConsumptionRate; }
        set
        {
            // Same one-decimal rounding as the cloning lifespan: 0.74 becomes RoundToInt(7.4) = 7,
            // so 0.7 is stored and "x0.7" is shown.
            float convertedValue = Mathf.RoundToInt(value * 10) / 10f;
            settingsForDisplay.foodConsumptionRate = convertedValue;
            foodConsumptionRate = convertedValue;
            foodConsumptionRateTMP.text = ("x" + convertedValue.ToString("n1"));
            hasScenarioBeenChanged = true;
        }
    }

    [Range(1, 4)]
    private float powerOutputMultiplier = 1;

    public float PowerOutputMultiplier
    {
        get { return powerOutputMultiplier; }
        set
        {
            float convertedValue = Mathf.RoundToInt(value * 10) / 10f;
            settingsForDisplay.powerOutputMult = convertedValue;
            powerOutputMultiplier = convertedValue;
            powerOutputMultiplierTMP.text = ("x" + convertedValue.ToString("n1"));
            hasScenarioBeenChanged = true;

            // Unlike the other slider setters, this one pushes the rounded value back into its
            // slider, so a drag to 2.34 leaves the slider at 2.3.
            powerOutputSlider.value = convertedValue;
        }
    }

    [Range(1, 4)]
    private float oxygenOutputMultiplierb = 1;

    public float OxygenOutputMultiplierb
    {
        get { return oxygenOutputMultiplierb; }
        set
        {
            float convertedValue = Mathf.RoundToInt(value * 10) / 10f;
            // Stored under the settings field oxygenOxygenMult, which UpdateScenarioUI also reads.
            settingsForDisplay.oxygenOxygenMult = convertedValue;
            oxygenOutputMultiplierb = convertedValue;
            oxygenOutputMultiplierTMP.text = ("x" + convertedValue.ToString("n1"));
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Terrain Properties")]
    public TMP_Text terrainVerticalityTMP;
    [Range(-0.5f, -2.5f)]
    private float terrainVerticality = -1.1f; // By default the value is -1.1f

    public float TerrainVerticality
    {
        get { return terrainVerticality; }
        set
        {
            settingsForDisplay.terrainVerticality = value;
            terrainVerticality = value;
            terrainVerticalityTMP.text = value.ToString("n2");
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Anomoly Properties")]
    public TMP_Text anomalyAggressionTMP;
    /// <summary>
    /// Anomalies and objectives both start enabled until a scenario's settings are loaded into the
    /// controls.
    /// </summary>
    private bool isAnomolyActive = true;

    public bool IsAnomolyActive
    {
        get { return isAnomolyActive; }
        set
        {
            settingsForDisplay.isAnomalyActive = value;
            isAnomolyActive = value;
            hasScenarioBeenChanged = true;
        }
    }

    [Range(1, 5)]
    private float anomolyAggression = 1;

    public float AnomolyAggression
    {
        get { return anomolyAggression; }
        set
        {
            settingsForDisplay.anomolyAggression = value;
            anomolyAggression = value;
            // Aggression is shown with plain ToString and no rounding, unlike the multipliers.
            anomalyAggressionTMP.text = value.ToString();
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Objectives Properties")]
    private bool isObjectiveActive = true;

    public bool IsObjectiveActive
    {
        get { return isObjectiveActive; }
        set
        {
            settingsForDisplay.isObjectivesActive = value;
            isObjectiveActive = value;
            hasScenarioBeenChanged = true;
        }
    }

    [Header("Other")]
    private bool isTimeAttackAvailable;

    public bool IsTimeAttackAvailable
    {
        get { return isTimeAttackAvailable; }
        set
        {
            settingsForDisplay.isTimeAttackActive = value;
            isTimeAttackAvailable = value;
            hasScenarioBeenChanged = true;
        }
    }

    [Header("New Game Panel")]
    [SerializeField]
    private GameObject customScenarioPanel;
    [SerializeField]
    private GameObject newGamePanel;
    [SerializeField]
    private GameObject scenarioEditor;
    /// <summary>
    /// Position in devCreatedScenarios for the new game panel; CycleThroughScenarios wraps it and
    /// treats the value 4 as the custom scenario panel.
    /// </summary>
    public int scenarioIndex;
    [SerializeField]
    private TextMeshProUGUI selectedScenarioNameTMP;
    [SerializeField]
    private TextMeshProUGUI selectedScenarioDifficultyTMP;
    [SerializeField]
    private Image newGamePanelDifficultyImage;
    [SerializeField]
    private TextMeshProUGUI selectedScenarioDescriptionTMP;
    [SerializeField]
    private TextMeshProUGUI customScenarioDescriptionTMP;

    [SerializeField]
    private DefaultScenariosInventory defaultScenariosInventory;
    [SerializeField]
    private CustomScenarioInventory customScenarioInventory;

    // Scenario Panel UI
    [Header("Scenario Panel UI")]
    [SerializeField]
    private TMP_Text scenarioNameTMP;
    [SerializeField]
    private TMP_Text difficultyTMP;
    [SerializeField]
    private Image difficultyImage;

    // Public functions

    public void Awake()
    {
        // The folder must exist before RefreshScenarioScreen lists it and before any save writes
        // into it.
        if (!Directory.Exists(Application.persistentDataPath + "/Scenarios"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Scenarios");
        }

        // Each field takes the customScenarioSettings from its own CreateCopyScriptableObject call
        // on the default asset, so the selected scenario and the edit buffer are separate objects.
        selectedScenarioSettings = BTBUtilities.CreateCopyScriptableObject<ScenarioScriptableObject>(defaultScenarioSettings).customScenarioSettings;
        settingsForDisplay = BTBUtilities.CreateCopyScriptableObject<ScenarioScriptableObject>(defaultScenarioSettings).customScenarioSettings;

        // Lists are built first, then the controls are filled from selectedScenarioSettings, then
        // the first built-in button is highlighted.
        RefreshScenarioScreen();
        UpdateScenarioUI();

        defaultScenariosInventory.defaultInventoryBase.SelectInventoryItem(0);

        // Set after the first refresh so later refreshes do not add another create-scenario entry.
        hasCreatedScenarioButtons = true;
    }

    public void RefreshScenarioScreen()
    {
        if (scenarioFileInfos != null)
        {
            // Nulls out the old entries; the array is replaced below anyway.
            Array.Clear(scenarioFileInfos, 0, scenarioFileInfos.Length);
        }

        // Rechecked here because this method also runs after saves and deletes, not only from
        // Awake.
        if (!Directory.Exists(Application.persistentDataPath + "/Scenarios"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Scenarios");
        }

        DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/Scenarios/");

        // Every file in the folder is read regardless of extension; newest creation time first
        // decides the order of the custom list.
        scenarioFileInfos = d.GetFiles().OrderByDescending(p => p.CreationTime).ToArray();

        // Clear scenario buttons that are active
        for (int i = scenarioButtons.Count - 1; i >= 0; i--)
        {
            Destroy(scenarioButtons[i].gameObject);
        }
        scenarioButtons.Clear();
        // Both inventories are emptied before rebuilding, so indices held from before this call
        // refer to the new contents.
        defaultScenariosInventory.defaultInventoryBase.ClearInventory();
        customScenarioInventory.customInventoryBase.ClearInventory();


        List<ScenarioButton> buttons = new List<ScenarioButton>();

        // One button per built-in asset, in list order, each holding settings from its own copy of
        // that asset.
        for (int i = 0; i < devCreatedScenarios.Count; i++)
        {
            var scenarioButton = Instantiate(scenarioButtonPrefab);
            scenarioButton.customScenarioSettings = BTBUtilities.CreateCopyScriptableObject<ScenarioScriptableObject>(devCreatedScenarios[i]).customScenarioSettings;
            scenarioButton.scenarioManager = this;
            buttons.Add(scenarioButton);
        }

        defaultScenariosInventory.CreateInventory(buttons);
        // The same list is then reused for the custom buttons.
        buttons.Clear();

        if (!hasCreatedScenarioButtons)
        {
            Instantiate(createScenarioPrefab, scenarioButtonPrefabParent);
        }

        for (int i = 0; i < scenarioFileInfos.Length; i++)
        {
            // Unreadable or missing files return null and are skipped, so a corrupt file just has
            // no button.
            CustomScenarioSettings loadedSettings = LoadScenarioFromPath(scenarioFileInfos[i].FullName);
            if (loadedSettings == null)
            {
                continue;
            }
            ScenarioButton scenarioButton = Instantiate(scenarioButtonPrefab);
            scenarioButton.customScenarioSettings = loadedSettings;
            // Loaded settings are always flagged custom, whatever was stored, and the file path is
            // kept on the button.
            scenarioButton.customScenarioSettings.isCustom = true;
            scenarioButton.scenarioManager = this;
            scenarioButton.path = scenarioFileInfos[i].FullName;
            buttons.Add(scenarioButton);
        }

        customScenarioInventory.CreateInventory(buttons);
    }

    public void CreateScenarioFile(string scenarioName, object customScenarioData)
    {
        var overWritePath = false;

        // Example: the name "My Base" gives ".../Scenarios/My Base.gd"; the validation in
        // OnClickSaveCustomScenario keeps separators out of the name.
        string path = Application.persistentDataPath + "/Scenarios/" + scenarioName + ".gd";

        // An existing file is not overwritten here; the confirmation panel receives the path and
        // data, in the same form that OnClickConfirmOverwriteScenarioFile accepts.
        if (File.Exists(path))
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.OverwriteScenarioFile, path, customScenarioData);
            return;
        }

        // overWritePath is always false at this point, so SaveScenario will highlight the first
        // custom item afterwards.
        SaveScenario(path, customScenarioData, overWritePath);
    }

    // Saves the current custom scenario
    public void OnClickSaveCustomScenario()
    {
        // Validates the backing field while the file name comes from
        // settingsForDisplay.scenarioName; the ScenarioName setter writes both together.
        var scenarioName = this.scenarioName;
        // If scenario name is invalid, it will display panel
        if (!ScenarioNameValidation(scenarioName))
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.InvalidScenarioFileName, "", null);
            return;
        }

        // A new GUID on every save, so overwriting a file also gives it a new ID; the difficulty
        // is forced to Custom.
        settingsForDisplay.uniqueID = Guid.NewGuid().ToString();
        settingsForDisplay.scenarioDifficulty = ScenarioDifficulty.Custom;
        settingsForDisplay.isCustom = true;
        CreateScenarioFile(settingsForDisplay.scenarioName, settingsForDisplay);
    }

    // Checks if the string contains only letters, numbers or spaces
    private bool ScenarioNameValidation(string name)
    {
        // If string is null or empty
        if (string.IsNullOrEmpty(name)) { return false; }
        // Checks if name contains anything other than a number, letter or space
        else if (name.Any(ch => !Char.IsLetterOrDigit(ch) && !(ch == ' '))) {return false; }

        // Char.IsLetterOrDigit accepts letters from any script, and the only other character
        // allowed is the plain space, so "My Base 2" passes while "a/b", "a_b" and "" fail.
        return true; // Scenario Name Is Valid
    }

    public void OnClickStartGameWithCustomScenario()
    {
        // Unsaved edits stop the start and open the panel; OnClickStartWithUnsavedSettings starts
        // with those edits instead.
        if (hasScenarioBeenChanged)
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.StartingWithUnsavedSettings, "", null);
            return;
        }

        // Passing true shows the new game panels and hides the editor before the game starts.
        ScenarioEditorToggle(true); // Hide Editor
        persistantController.NewGame();
    }

    public void DeleteCustomScenario(string path)
    {
        // A missing file is only logged; the refresh and reselection below still run.
        if (!File.Exists(path))
        {
            Debug.LogError("File Path doesn't exist: " + path);
        }
        else
        {
            File.Delete(path); // Deletes File
        }

        // Lowered before SetSelectedScenario so that call cannot be stopped by the unsaved-changes
        // panel.
        hasScenarioBeenChanged = false;

        RefreshScenarioScreen(); // Refreshes the scenario screen basically clear all the content then redraw it.

        // Uses the default asset's own settings object here, not the result of a
        // CreateCopyScriptableObject call as in Awake.
        SetSelectedScenario(defaultScenarioSettings.customScenarioSettings);

        defaultScenariosInventory.defaultInventoryBase.SelectInventoryItem(0);
    }

    // Loads the specificied scenario
    public CustomScenarioSettings LoadScenarioFromPath(string path)
    {
        if (!File.Exists(path))
        {
            // if file doesn't exist return null
            return null;
        }

        // Reading uses SaveSerializationBinder to resolve stored types; SaveScenario writes
        // without setting a binder.
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new SaveSerializationBinder();
        // Opened before the try, so both branches close the stream themselves.
        FileStream file = File.Open(path, FileMode.Open);
        try
        {
            object customScenarioData = formatter.Deserialize(file);
            file.Close();
            // The cast is inside the try, so a file holding some other type is handled as a failed
            // load and yields null.
            return (CustomScenarioSettings)customScenarioData;
        }

        catch
        {
            Debug.Log("Couldn't load file: " + path);
            file.Close();
            return null;
        }
    }


    public void OnLoadConfirmScenarioSettings()
    {
        // Makes sure correct Scenario Settings have been applied.
        if (Game.current.scenarioSettings.uniqueID == "-1" || Game.current.scenarioSettings.uniqueID == null)
        {
            Game.current.scenarioSettings = BTBUtilities.CreateCopyScriptableObject<ScenarioScriptableObject>(defaultScenarioSettings).customScenarioSettings;
            Game.current.scenarioSettings.hasBeenActivated = true;
            Debug.LogError("Older save file did not have scenario settings. Setting scenario settings to default scenario.");
        }
        Game.current.scenarioSettings.LoadData();
        // The selection becomes the running game's own settings object.
        selectedScenarioSettings = Game.current.scenarioSettings;
    }

    public void UpdateSelectedScenarioUI()
    {
        scenarioNameTMP.text = selectedScenarioSettings.scenarioName;
        scenarioDescriptionInputField.text = selectedScenarioSettings.scenarioDescription;
    }

    public void SetSelectedScenario(CustomScenarioSettings customScenarioSettings)
    {
        // Both branches store the current settings; only the inventory whose highlighted index is
        // recorded differs, chosen by isCustom.
        if (selectedScenarioSettings.isCustom)
        {
            previousSelectedElement.settings = selectedScenarioSettings;
            previousSelectedElement.index = customScenarioInventory.customInventoryBase.indexOfHighlightedInventory;
        }
        else
        {
            previousSelectedElement.settings = selectedScenarioSettings;
            previousSelectedElement.index = defaultScenariosInventory.defaultInventoryBase.indexOfHighlightedInventory;
        }

        // The requested settings go to the panel, and OnClickChangeSettings takes an object of
        // that form and applies it without this check.
        if (hasScenarioBeenChanged)
        {
            // Open the warning panel
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.UnsavedScenarioChanges, "", customScenarioSettings);
            return;
        }

        selectedScenarioSettings = customScenarioSettings;
        selectedScenarioNameText.text = selectedScenarioSettings.scenarioName;
        UpdateScenarioUI();
        // Lowered after UpdateScenarioUI, so it ends false even if writing into the controls runs
        // the setters above.
        hasScenarioBeenChanged = false;
    }

    public void OnClickChangeSettings(object customScenarioSettings)
    {
        // If the object is not a CustomScenarioSettings, the as-cast yields null and the next line
        // throws.
        selectedScenarioSettings = customScenarioSettings as CustomScenarioSettings;
        selectedScenarioNameText.text = selectedScenarioSettings.scenarioName;
        UpdateScenarioUI();
        hasScenarioBeenChanged = false;
    }

    // Updates the UI to correspond to the selected scenario
    public void UpdateScenarioUI()
    {
        // General UI
        scenarioNameInputField.text = selectedScenarioSettings.scenarioName;

        // Introduction Objectives UI
        introductionObjectivesToggle.isOn = selectedScenarioSettings.isIntroductionObjectivesActive;

        // Crew UI
        numberOfGeneralistsInputField.text = selectedScenarioSettings.numberOfGeneralistCrew.ToString();
        numberOfScientistsInputField.text = selectedScenarioSettings.numberOfScientistCrew.ToString();
        numberOfEngineerInputField.text = selectedScenarioSettings.numberOfEngieerCrew.ToString();

        // Resource UI
        foodConsumptionRateSlider.value = selectedScenarioSettings.foodConsumptionRate;
        // Labels here use plain ToString while the setters use "n1", so 2 shows as "x2" here but
        // "x2.0" after a slider change.
        powerOutputSlider.value = selectedScenarioSettings.powerOutputMult;
        powerOutputMultiplierTMP.text = ("x" + powerOutputSlider.value.ToString());
        oxygenOutputSlider.value = selectedScenarioSettings.oxygenOxygenMult;
        oxygenOutputMultiplierTMP.text = ("x" + oxygenOutputSlider.value.ToString());
        cloningMaxLifespanSlider.value = selectedScenarioSettings.cloningMaxLifespawn;

        // Start Resources
        lowQFoodInputField.text = selectedScenarioSettings.startResourceAmount_lowQualityFood.ToString();
        highQFoodInputField.text = selectedScenarioSettings.startResourceAmount_highQualityFood.ToString();
        steelInputField.text = selectedScenarioSettings.startResourceAmount_steel.ToString();
        concreteInputField.text = selectedScenarioSettings.startResourceAmount_concrete.ToString();
        quartzGlassInputField.text = selectedScenarioSettings.startResourceAmount_quartzGlass.ToString();
        ironInputField.text = selectedScenarioSettings.startResourceAmount_iron.ToString();
        aluminiumInputField.text = selectedScenarioSettings.startResourceAmount_aluminium.ToString();
        copperInputField.text = selectedScenarioSettings.startResourceAmount_copper.ToString();
        leadInputField.text = selectedScenarioSettings.startResourceAmount_lead.ToString();
        coalInputField.text = selectedScenarioSettings.startResourceAmount_coal.ToString();
        oilInputField.text = selectedScenarioSettings.startResourceAmount_oil.ToString();

        // Terrain
        resourceDensitySlider.value = selectedScenarioSettings.resourceSpawnDensity;
        // Terrain sliders, the anomaly toggle and the aggression slider are filled straight from
        // the settings, with no rounding.
        terrainVerticalitySlider.value = selectedScenarioSettings.terrainVerticality;
        anomolyActiveToggle.isOn = selectedScenarioSettings.isAnomalyActive;
        anomolyAggressionSlider.value = selectedScenarioSettings.anomolyAggression;

        // Objectives
        objectivesActiveToggle.isOn = selectedScenarioSettings.isObjectivesActive;

        // Time Attack
        timeAttackActiveToggle.isOn = selectedScenarioSettings.isTimeAttackActive;

        // Scenario Panel UI
        scenarioNameTMP.text = selectedScenarioSettings.scenarioName;
        difficultyTMP.text = selectedScenarioSettings.scenarioDifficulty.ToString();

        // An empty description shows the localized boilerplate; the check must come first because
        // indexing [0] on an empty string throws.
        if(selectedScenarioSettings.scenarioDescription == "")
        {
            scenarioDescriptionInputField.text = LocalizationManager.Localize("_CustomScenarioBoilerPlater");
        }
        else
        {
            // A description that starts with '_' is treated as a localization key; any other text
            // is shown as written.
            scenarioDescriptionInputField.text = (selectedScenarioSettings.scenarioDescription[0] == '_') ? LocalizationManager.Localize(selectedScenarioSettings.scenarioDescription) : selectedScenarioSettings.scenarioDescription;
        }

        researchDataInputField.text = $"{selectedScenarioSettings.researchData}";
        // The same difficulty gives the image colour (true) and the text colour (false).
        difficultyImage.color = style.GetDifficultyColor(selectedScenarioSettings.scenarioDifficulty, true);
        difficultyTMP.color = style.GetDifficultyColor(selectedScenarioSettings.scenarioDifficulty, false);
    }

    public void CycleThroughScenarios(int direction)
    {
        // Valid positions run from 0 to devCreatedScenarios.Count inclusive; with four assets, 4 +
        // 1 wraps to 0 and 0 - 1 wraps to 4.
        scenarioIndex += direction;

        // Loop Around
        if (scenarioIndex < 0)
        {
            scenarioIndex = devCreatedScenarios.Count;
        }
        else if (scenarioIndex > devCreatedScenarios.Count)
        {
            scenarioIndex = 0;
        }

        // Custom Scenario
        if (scenarioIndex == 4)
        {
            newGamePanel.SetActive(false);
            customScenarioPanel.SetActive(true);
            customScenarioDescriptionTMP.text = LocalizationManager.Localize("_CustomScenarioPanelDescription");
            return;
        }

        newGamePanel.SetActive(true);
        customScenarioPanel.SetActive(false);
        SetNewGamePanelUI(devCreatedScenarios[scenarioIndex].customScenarioSettings);
        // The asset's own settings object becomes the selection, not a copy.
        selectedScenarioSettings = devCreatedScenarios[scenarioIndex].customScenarioSettings;
    }

    // Sets the new game panel UI
    public void SetNewGamePanelUI(CustomScenarioSettings customScenarioSettings)
    {
        // Set UI
        selectedScenarioNameTMP.text = customScenarioSettings.scenarioName;
        selectedScenarioDifficultyTMP.text = customScenarioSettings.scenarioDifficulty.ToString();

        selectedScenarioDifficultyTMP.color = style.GetDifficultyColor(customScenarioSettings.scenarioDifficulty, false);
        newGamePanelDifficultyImage.color = style.GetDifficultyColor(customScenarioSettings.scenarioDifficulty, true);

        // The description always goes through Localize here, unlike UpdateScenarioUI, which first
        // checks for a leading '_'.
        selectedScenarioDescriptionTMP.text = LocalizationManager.Localize(customScenarioSettings.scenarioDescription);
    }

    public void ScenarioEditorToggle(bool active)
    {
        // true shows both new game panels and hides the editor; false does the reverse.
        newGamePanel.SetActive(active);
        customScenarioPanel.SetActive(active);
        scenarioEditor.SetActive(!active);

        // The flag is lowered only when the editor ends up active in the hierarchy, which requires
        // its parents to be active too.
        if (scenarioEditor.activeInHierarchy)
        {
            hasScenarioBeenChanged = false;
        }
    }

    public void InitialiseNewGamePanel()
    {
        // Same panel choice as CycleThroughScenarios, but without moving the index or changing the
        // selection.
        if(scenarioIndex != 4)
        {
            newGamePanel.SetActive(true);
            customScenarioPanel.SetActive(false);
            SetNewGamePanelUI(devCreatedScenarios[scenarioIndex].customScenarioSettings);
        }
        else
        {
            newGamePanel.SetActive(false);
            customScenarioPanel.SetActive(true);
            customScenarioDescriptionTMP.text = LocalizationManager.Localize("_CustomScenarioPanelDescription");
        }

        hasScenarioBeenChanged = false;
    }

    public void OnClickConfirmOverwriteScenarioFile(string path, object customScenarioData)
    {
        // pathExists is true, so after the save the previously highlighted item is selected again
        // rather than the first custom one.
        SaveScenario(path, customScenarioData, true);
    }

    public void OnCancelUnsavedScenarioChanges()
    {
        // Restores the highlight recorded by SetSelectedScenario; both branches go through
        // customScenarioInventory, clearing highlights in one of its bases and selecting the
        // stored index in the other.
        if(previousSelectedElement.settings.isCustom)
        {
            customScenarioInventory.defaultInventoryBase.ResetAllHighlights();
            customScenarioInventory.customInventoryBase.SelectInventoryItem(previousSelectedElement.index);
        }
        else
        {
            customScenarioInventory.customInventoryBase.ResetAllHighlights();
            customScenarioInventory.defaultInventoryBase.SelectInventoryItem(previousSelectedElement.index);
        }
    
    }

    public void OnClickStartWithUnsavedSettings()
    {
        // Set Scenario Settings base.
        settingsForDisplay.scenarioName = "Temp Scenario";
        selectedScenarioSettings = settingsForDisplay;

        ScenarioEditorToggle(true); // Hide Editor
        persistantController.NewGame(); // Start New Game
    }

    // General save function
    private void SaveScenario(string path, object css = null, bool pathExists = false)
    {

        // The highlighted index is captured before RefreshScenarioScreen clears both inventories,
        // so it can be reselected afterwards.
        SelectedElement selectedElement = new SelectedElement(selectedScenarioSettings, selectedScenarioSettings.isCustom ? customScenarioInventory.customInventoryBase.indexOfHighlightedInventory : defaultScenariosInventory.defaultInventoryBase.indexOfHighlightedInventory);

        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create truncates an existing file, which is how a confirmed overwrite replaces the
        // old data.
        FileStream file = File.Create(path);
        formatter.Serialize(file, css);
        file.Close();

        // css must be a CustomScenarioSettings, because the saved object becomes the selection.
        selectedScenarioSettings = (CustomScenarioSettings)css;

        // Refresh Scenario Screen
        RefreshScenarioScreen();

        // If the file path already exists, it may need to re-select the Default/Custom inventory
        if (pathExists)
        {
            // An overwrite keeps the file's position in the list, so the index captured earlier
            // highlights the same entry in whichever list isCustom picks.
            if(selectedScenarioSettings.isCustom)
            {
                customScenarioInventory.customInventoryBase.ResetAllHighlights();
                customScenarioInventory.customInventoryBase.SelectInventoryItem(selectedElement.index);
            }
            else
            {
                defaultScenariosInventory.defaultInventoryBase.ResetAllHighlights();
                defaultScenariosInventory.defaultInventoryBase.SelectInventoryItem(selectedElement.index);
            }
        }
        else
        {
            // Select first index
            customScenarioInventory.customInventoryBase.SelectInventoryItem(0);
        }

        // Lowered after a save so a later selection or game start proceeds without the warning.
        hasScenarioBeenChanged = false;
    }

    /// <summary>
    /// value is passed by ref, so the caller's string is changed: "" becomes "0", "150" becomes
    /// "100" and "-3" becomes "0", while text that int.Parse rejects throws.
    /// </summary>
    private void InputValidation(ref string value)
    {
        // Make Sure Input isn't empty
        if (value == "")
        {
            value = "0";
        }
        else if (int.Parse(value) > 100)
        {
            value = "100";
        }
        else if (int.Parse(value) < 0)
        {
            value = "0";
        }
    }
}
