/*
 * Holds a small result type and a scene-wide lookup object. ValidityResponse pairs a yes/no
 * verdict with an optional message. SceneReferenceController stores its own instance in the static
 * SR during Awake, and its serialized fields, grouped by Header in the Inspector, give other
 * scripts a single place to reach each manager through SR. Code that reads SR before this Awake
 * has run sees null or whatever instance was stored before. If several instances exist, the last
 * one to wake replaces the others.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Scripts.Developer.DeveloperConsole;

/// <summary>
/// A check result: Valid carries the verdict, and Message can explain it, mainly when Valid is
/// false.
/// </summary>
public struct ValidityResponse
{
    public bool Valid;
    public string Message;
    /// <summary>
    /// The message is optional, so a passing check can be built from just the flag, as new
    /// ValidityResponse(true).
    /// </summary>
    public ValidityResponse(bool isValid, string message = "")
    {
        Valid = isValid;
        Message = message;
    }
}

// The main scene's hub: one reference to every manager and controller, reached through the static SR (set in Awake).
// The persistent controller's parts are copied in by GameController, menuController by StartAfterAdditiveSceneLoad.
public class SceneReferenceController : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance and reached as SceneReferenceController.SR without
    /// a scene lookup; it holds whichever instance ran Awake last.
    /// </summary>
    public static SceneReferenceController SR;

    /// <summary>
    /// References under this header are filled from outside this class rather than wired only in
    /// the Inspector, so they can stay unset until that outside code has run.
    /// </summary>
    [Header("Persistent (set by GameController)")]
    public PersistantController persistantController;
    public PersistentAudioController persistentAudioController;
    public MenuControllerGameStart menuControllerGameStart;
    public SceneController sceneController;
    public ModLoader modLoader;
    public TimeController timeController;
    public DeveloperConsoleBehaviour developerConsoleBehaviour;
    public MenuController menuController;

    /// <summary>
    /// Rendering and view references, including the scene's global post-processing Volume used by
    /// the render pipeline.
    /// </summary>
    [Header("Cameras")]
    public Camera mainCamera;
    public Camera introCamera;
    public CameraController cameraController;
    public PhotoModeController2 photoModeController;
    public CineMachineManager cineMachineManager;
    public TerrainCameraCulling terrainCameraCulling;
    public Volume globalVolume;
    public VisualEffectsController visualEffectsController;

    /// <summary>
    /// Core gameplay systems; ObjectiveController reaches the menus back through SR, so these
    /// references and SR must both be set before an objective ends.
    /// </summary>
    [Header("Game")]
    public GameController gameController;
    public GameIntro gameIntro;
    public CutsceneController gameEnding;
    public InputController inputController;
    public ClickController clickController;
    public ObjectPlacement objectPlacement;
    public PathController pathController;
    public TunnelBuilder tunnelBuilder;
    public PrefabManager prefabManager;
    public WheelSelectionController wheelSelectionController;
    public LensController lensController;
    public TutorialManager tutorialManager;
    public AdvisorController advisorController;
    public ObjectiveController objectiveController;
    public MessageManager messageManager;
    public GameAudioController gameAudioController;
    public StatusTagController statusTagController;
    public UpgradeController upgradeController;
    public TechTreeController techTreeController;
    public ResearchManager researchManager;

    [Header("World")]
    public TerrainGenerator3 terrainGenerator;
    public TerrainUtilities terrainUtilities;
    public AstarPath astarPath;
    public BiomeController biomeController;
    public DayCycleController dayCycleController;
    public PointOfInterestController pointOfInterestController;
    public UnlitObjectCullingManager unlitObjectCullingManager;
    public AnomalyTumorManager tumorManager;

    [Header("Crew")]
    public CrewManager crewManager;
    public CriticalCrewController criticalCrewController;
    public CrewRelationsManager crewRelationsManager;
    public HospitalManager hospitalManager;
    public CloningManager cloningManager;
    public GeneticModificationController geneticModificationController;
    public RecreationBuildingManager recreationManager;

    [Header("Buildings and resources")]
    public BuildingManager buildingManager;
    public BuildingRepairManager buildingRepairManager;
    public TemporaryBuildingsManager temporaryBuildingsManager;
    public ResourceController resourceController;
    public ResourceManager resourceManager;
    public ProductionManager productionManager;
    public PowerManager powerManager;
    public PowerPriorityManager powerPriorityManager;
    public PowerGridManager powerGridManager;
    public OxygenManager oxygenManager;
    public OxygenGridManager oxygenGridManager;
    public CoolingBuildingsManager coolingManager;
    public MarineStabiliserManager stabiliserManager;
    public AreaLightManager areaLightManager;
    public SonarTowerManager sonarTowerManager;

    [Header("Units, wildlife, events")]
    public ControllableUnitManager controllableUnitManager;
    public ExplorationManager explorationManager;
    public WildlifeManager wildlifeManager;
    public WildlifeAcquisitionManager wildlifeAcquisitionManager;
    public ThreatManager threatManager;
    public EventManager eventManager;
    public EventTriggerManager eventTriggerManager;
    public GameplayEventManager gameplayEventManager;

    /// <summary>
    /// Awake runs before any Start in the scene, so a script's Start can use SR safely, but a
    /// script's Awake may run before this one.
    /// </summary>
    private void Awake()
    {
        SR = this;
    }
}
