using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public enum RecreationBuildingTypes{
    Garden,
    PhysicalMaintenance,
    InebriationPavillion,
    MessHall
}

public interface IMoveBuildingFunctionality {
    void OnMoveBuildingStart();
    void OnMoveUpdate();
    void OnMoveBuildingComplete();
    void OnMoveBuildingCancel();
}
public interface ICalculatePath{
    void CalculatePathNodePositions(Pathfinding.Path p, PathType pathType,
    Transform pathStartTransform,
    Transform pathInteriorStartTransform,
    Transform pathEndTransform, Transform pathInteriorEndTransform, 
    System.Collections.Generic.List<Dreamteck.Splines.SplineComputer> currentSplineComputers,
                System.Collections.Generic.List<Dreamteck.Splines.SplineMesh> currentSplineMeshs);

    void CalculatePathNodePositionsTunnels(Pathfinding.Path p, Transform pathStartTransform, Transform pathInteriorStartTransform, Transform pathEndTransform, Transform pathInteriorEndTransform, System.Collections.Generic.List<Dreamteck.Splines.SplineComputer> currentSplineComputers, System.Collections.Generic.List<Dreamteck.Splines.SplineMesh> currentSplineMeshs, System.Collections.Generic.List<MeshRenderer> currentSplineMeshRenderers, int splineComputerIndex, System.Collections.Generic.List<Pathfinding.GraphNode> storedGraphNodes, BuildingModule connectionOriginBuilding, System.Collections.Generic.List<GameObject> tunnelConnectionObjs, 
                System.Collections.Generic.List<MeshRenderer> tunnelConnectionMeshRenderers, 
                System.Collections.Generic.List<TunnelConnectionPrefab> tunnelConnectionPrefabs, TunnelModule currentTunnelModule);

    void CalculatePathStart(Transform pathStartTransform, Transform pathInteriorStartTransform,
                Transform pathEndTransform, Transform pathInteriorEndTransform, PathType pathType,
                BuildingModule connectionOriginBuilding,
                System.Collections.Generic.List<Dreamteck.Splines.SplineComputer> currentSplineComputers,
                System.Collections.Generic.List<Dreamteck.Splines.SplineMesh> currentSplineMeshs,
                System.Collections.Generic.List<MeshRenderer> currentSplineMeshRenderers, int splineComputerIndex,
                System.Collections.Generic.List<Pathfinding.GraphNode> storedGraphNodes,
                float xOffsetEnd, float zOffsetEnd, float xOffsetEndExterior, float zOffsetEndExterior,
                System.Collections.Generic.List<GameObject> tunnelConnectionObjs,
                System.Collections.Generic.List<MeshRenderer> tunnelConnectionMeshRenderers,
                System.Collections.Generic.List<TunnelConnectionPrefab> tunnelConnectionPrefabs, TunnelModule currentTunnelModule);
}
public interface IPathBuilder{
    Transform PathStartTransform { get; }
    Transform PathEndTransform { get; }
    Vector3[] NodePositions { get; set; }


    void StartPath(Vector3 startPos);
    void UpdatePath(Action callback = null);
    void OnBuildingHit(BuildingModule building);
    void CompletePath(object pathTarget);
    void CancelPath(Action callback = null);
    bool Validate(bool displayErrorMessage, bool currentPathValid, BuildingModule connectionOriginBuilding);
    void KeyPress(KeyCode key);
    void PartialComplete();
}
[Flags, Serializable]
public enum OctagonConnectionTypes {
    Tunnel = 1 << 0, // 1
    PowerLine = 1 << 1, // 2
    BuildingModule = 1 << 2, // 4
}

public interface IBuildingFunctions {
    void OnPrePlacement();
    void OnCancelPrePlacement();
    void OnPlacementComplete();
    void OnConstructionComplete();
    void OnFunctional();
    void OnNonFunctional();
    void OnSelect();
    void OnDeselect();
    void OnDestroyBuilding();
    void OnNoEnergy();
    void OnNoOxygen();
    void OnManualPowerToggle(bool toggle);
    void OnConnectionCompleteMale(BuildingModule buildingModule);
    void OnConnectionCompleteFemale(BuildingModule buildingModule);
    ValidityResponse OnValidityCheck();
}

public interface IAttachmentFunctionality {
    void AttachmentActivate();
    void AttachmentDeactivate();
}

public interface IGeneticConsequence{
    void DoConsequence(Crew crew, BuildingModule buildingModule);
}

public interface IToolTipable {
    void UpdateInfo();
}
public interface IModdable{
    object GetModProperties();
    void SyncModdableValues(object values);
    void SetModdableValuesVariable();
}
public struct ModProp{
    public string propertyName;
    public object propertyValue;
    public Type fieldType;
    public bool header;
    public UnityAction<object> callback;
}
public interface ISaveService {
    RuntimePlatform GetTargetPlatform();
    void SaveGame();
    void LoadGame();
}
public interface ISaveable {
    object SaveData();
    void LoadData(object loadData);
}
public interface ICrewState {
    void OnActiveObject(CrewManager crewManager, Crew currentCrew, ObjectToPool currentObject);
    void OnEnterState(CrewManager crewManager, Crew currentCrew);
    void OnExitState(CrewManager crewManager, Crew currentCrew);
    ICrewState OnUpdateState(CrewManager crewManager, Crew currentCrew);
}
#if false // declared (with its comments) in _MyFiles/Scripts/ComputerScripts/TutorialSystem/TutorialStep-MineSteel.cs
public interface ITutorialExecuteState{
    void TutorialStartState(AdvisorController advisorController);
    ITutorialExecuteState TutorialExecuteStep(AdvisorController advisorController);
    bool TutorialExecuteObjetive1(AdvisorController advisorController);
    bool TutorialExecuteObjective2(AdvisorController advisorController);
    bool TutorialExecuteObjective3(AdvisorController advisorController);
    void TutorialExitState(AdvisorController advisorController);
}
#endif
public interface IAnimalDoCurrentState{
    void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject);
    void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal);
    IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal);
    void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal);
    string ToString();
}
public interface IInputController{
    Vector2 GetMovementVector2();
}
public interface IInventorySharedFunctionality{
    System.Collections.Generic.List<System.Object> CreateInventory<T>(System.Collections.Generic.List<T> objectList);
    void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex);
}
public interface IInitialise {
    void Initialise(bool isLoaded);
}

public interface IControllable{
    string StateDescription { get; set; }
    string DefaultStateKey { get; }
    string SetControllableUnitText(ControllableUnit controllableUnit);
    void OnEnterState(ControllableUnit controllableUnit);
    IControllable OnUpdateState(ControllableUnit controllableUnit);
    void OnExitState(ControllableUnit controllableUnit); 
    void OnLoad(ControllableUnit controllableUnit);

}

public interface IObjectPoolFunctionality{
    void UniqueGetObjectFunctionality(ObjectToPool currentObjectToPool, System.Object currentObject);
    void UniqueCreateObjectFunctionality(ObjectToPool currentObjectToPool, System.Object currentObject);
    void UniqueReturnObjectFunctionality(ObjectToPool currentObjectToPool);

}

public enum GameTimeState{
    Intro,
    Early,
    Mid,
    Late,
    Prologue = Intro
}

public enum ObjectToPlaceState{
    NoPlacement,
    ObjectToPlace,
    Preview,
    NoObjectToPlace = NoPlacement
}

public enum CommonButton{
    Building,
    Tunnel,
    Power,
    Tech,
    ResourceCat,
    PowerCat,
    LifeCat,
    PopCat,
    ExpCat,
    ResearchCat,
    GeneCat,
    InfraCat,
    TechResourceCat,
    TechPowerCat,
    TechLifeCat,
    TechPopCat,
    TechExpCat,
    TechResearchCat,
    CrewPriority
}

public enum DayOfTheWeek{
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    Sunday
}

public enum FullScreenMenuType{
    Cloning,
    TechTree,
    Exploration, 
    MessagingSystem,
    TutorialPrompt,
    CrewManagement,
    WinLose

}

public enum PopulationState{
    Declining,
    Stable,
    Stabilising
}

public enum ExpeditionClass{
    Tech,
    Ancient,
    Bio
}

public enum GatherGenomeTaskType{
    Rarity,
    SpecificGenome
}

public enum ExpeditionColourTypes {
    PointOfInterest,
    BuildingMaterial,
    Fuel,
    Biome,
    Habitat,
    Oxygen,
    Tumor
}

public enum PointOfInterestCategory{
    All,
    Resource,
    Specimen,
    Building
}

public enum FlattenTerrainType{
    Normal, 
    Road,
    BridgeEnd,
    Farm, 
    DeleteRoad,
    PointOfInterest
} 

public enum ExpeditionDestinationObjectType{
    PointOfInterest,
    LargeResouceDeposit,
    Biome,
    Habitat,
    SmallResourceDeposit,
    Tumor
}

public enum ExpeditionAssignableResources { 
    Crew, 
    Food,
    Fuel
}

public enum RequiredAmountType { 
    SetAmount, 
    AdditionalAmount
}

public enum PointOfInterestTypes{
    DestroyedCentralHub,
    SunkenShip,
    SeaMine,
    MysteriousFlesh,
    SunkenSubmarine,
    SunkenPlane,
    Trench,
    CreatureHabitat,
    BrinePool,
    GiantClam,
    GiantCoral,
    SunkenMissileCruiser,
    CaveSystem,
    OilRig,
    DecimatedWhale,
    ToxicCarcass,
    AnomalousCarcass,
    DestroyedDrone,
    DarkGlowsRecovery,
    MonsterCage,
    AnomalousGrowth,
    None
}

public enum MenuButtons{
    ReturnToGame,
    NewGame,
    LoadMenu,
    ExitToMenu,
    OpenModScene,
    SaveMenu
}
public enum GridTerrainTypesEnum{
    Unwalkable,
    Building,
    OpenUnpowered,
    OpenPowered,
    ClosedUnpowered,
    ClosedPowered
}

public enum CrewSortingCategories{
    FirstName, 
    LastName,
    Specialist
}

public enum CrewState{
    Idle,
    Wandering,
    MovingToBuilding,
    Dead,
    Inaccessible
}

public enum CrewSpecialistType{
    Generalist,
    Scientist,
    Engineer,
    Explorer,
    Basic, // other crew member than individuals
    Any,
    Genius,
}

public enum ECATrait{
    None,
    Aggressive,
    Gluttonous,
    Sickly,
    Unstable,
    Unemployable,
    Uncanny,
    ReduceMutations,
    NONE = None,
}

public enum CrewHealthAffector
{
    LowQualityFood,
    LowQualityAir,
    Insomnia,
    Injury,
    NoFood,
    NoOxygen,
    Sickness,
    None
}
public enum ResourceType{
    None,
    LowQualityFood,
    Concrete,
    Coal,
    Unused1,
    Unused2,
    Unused3,
    Unused4,
    QuartzGlass,
    Uranium,
    Copper,
    Aluminium,
    Iron,
    Lead,
    Unused5,
    Steel,
    Unused6,
    Oil,
    HighQualityFood,
    OxygenCollection,
    HydroCurrent,
    Ammo,
    SonarTowerObject,
    BuildingMaterial,
    FuelResources,
    NONE = None,
    NullType = None
}
public enum GroundTextureType{
    Sand1,
    Sand2,
    Sand3,
    Rock1,
    Rock2,
    Rock3,
    SilicaSand,
    Concrete
}

[Serializable]
public struct ResourcePrefab{
    public GameObject gameObject;
    public Resource resourceScript;
    public string localizationKey;
    public Sprite resourceSprite;
    public Sprite resourceClickedSprite;
}

[Serializable]
public struct ControllableUnitPrefab{
    public GameObject gameObject;
    public ControllableUnit controllableUnitScript;
    public string localizationKey;
    public Sprite controllableUnitSprite;
}

[Serializable]
public struct PointOfInterestPrefab{
    public GameObject gameObject;
    public PointOfInterest pointOfInterestScript;
    public string localizationKey;
    public Sprite pointOfInterestSprite;
}
public enum VideoTypes{
    Intro,
    Outro,
    Button,
    GenomeExtracted,
    Join
}

public enum ItemState{
    Available,
    Unavailable,
    Unlocked,
    Locked = Available
}



public enum CrewDeathType{
    Unknown,
    Illness,
    Starvation,
    Suffocation,
    Insanity,
    Murdered,
    Drowned,
    Age,
    Decision,
    Injury,
    Malnourishment,
    Insomnia,
    Pollution,
    ReturnToSurface,
    Anomaly
}


public enum CrewRelationsTriggerType{
    Positive,
    Negative
}

public enum CrewRelationStates{
    Critical = 1,
    Poor = 2,
    Normal = 3,
    Positive = 4,
    Excellent = 5
}

public enum RoleType{
    Workplace,
    Residential,
    HoldingArea,
    Patient,
    Recreation,
    Submarine,
    None,
    Prisoner,
    Specialist
}

public enum ResearchModuleType {
    RatePerDay,
    Multiplier
}

public enum ProductionModuleState{
    Paused,
    Producing,
    StockpileLimitReached,
    WaitingForInputResorces,
    Inactive,
}

public enum ModuleMultipliers{
    Power,
    Food,
    CaptureRate
}

public enum ResourceAttributeType{
    GatherRate,
    ConsumptionRate,
    DaysRemaining,
    LensTotal
}

public enum ResourceCategory{
    Resource,
    Fuel,
    Rawmaterial = Resource,
    Minerals = Resource,
    Ore = Resource
}

[Flags, Serializable]
public enum ResourceTypeMask {
    None = 1 << 0, // 1
    Food = 1 << 1, // 2
    Concrete = 1 << 2, // 4
    Coal = 1 << 3, // 8
    CopperOre = 1 << 4, // 16
    AluminiumOre = 1 << 5, // 32
    Null = 1 << 6, // 64
    LeadOre = 1 << 7, // 128
    QuartzGlass = 1 << 8, //256
    Uranium = 1 << 9, //512
    Copper = 1 << 10, //1024
    Aluminium = 1 << 11,  //2048
    Iron = 1 << 12, //4096
    Lead = 1 << 13,  //8192
    Glass = 1 << 14, //16384
    Steel = 1 << 15, //32768
    HydothermalVent = 1 << 16, //65536
    Oil = 1 << 17, //131072
    HydroCurrent = 1 << 18, //262144
}
public enum OutcomePanels{
    Fauna,
    Habitat,
    Cloning,
    CrewDeath,
    EmergencyLowFuel,
    Invalid,
    Positive,
    Threat,
    SubDestroyed,
    Beacon,
    Negative,
    ThreatAttacking,
    Biome,
    CloningStopped,
    CrewLeft, 
    EmergencyCrewSuffocating
}
public enum CrewClickableObjectState{
    Off,
    AllocatedToBuilding,
    InBuilding,
    OnRoute,
    Working,
    OnRouteToElevator
}
internal enum SelectedObjPanels{
    Building,
    Crew,
    SelectedObject
}
internal enum SelectedObjBuildingPanels{
    Stockpile,
    PowerGenerator,
    Oxygen,
    VehicleManufacturing,
    SonarTower,
    ResearchAndDevelopment,
    Cloning,
    Manufacturing,
    AllCrewDetails,
    TunnelModule,
    Construction,
    SubCommand,
    MiningRelay,
    AnimalTrap,
    OilThumper,
    PowerGrid,
    ObservationTower,
    SonarBeacon,
    Hospital,
    CentralHub,
    MarineStabiliser,
    FaunaHarvesters,
    Restorator,
    Brig,
    RepairDestroyedLab

}
public enum BuildingTypesEnum{
    None,
    Crew,
    Unused1,
    LivingQuarters,
    FaunaCaptureRateModuleAttachment,
    ConnectingTunnel,
    Cafeteria,
    IncandescentLight,
    HydroThermalGenerator,
    NuclearGenerator,
    OilRefinery,
    FuelBurningGenerator,
    TidalGenerator,
    Submarine,
    AncientShrine,
    MiningDrone,
    ShipWreck,
    NavalMine,
    ResourceDeposit,
    CentralHub,
    FoodStockpile,
    LowQualityFarm,
    OxygenGenerator,
    VehicleManufacturing,
    TowerFoundation,
    BlastFurnace,
    AlloyFurnace,
    CircuitMaker,
    SonarTower,
    CloningLab,
    BasicResearchLab,
    DroneHub,
    Composter,
    ElevatorShaft,
    DestroyedCentralHub,
    SteamGenerator,
    DrillExtractor,
    HalogenLight,
    AdvancedSteamGenerator,
    AdvancedOxygenGenerator,
    ModernLivingQuarters,
    AdvancedLowQualityFarm,
    SubmarineCommand,
    PowerLine,
    GardenDome,
    Beacon,
    PowerEfficiencyModuleAttachment,
    DepartmentOfInsight,
    Hospital,
    OceanicResearchLab,
    StandardResearchLab,
    ModdableBuildingPrefab,
    Docks,
    WaterPurifier,
    GenomeHunter,
    MiningRelay,
    OilGenerator,
    OilDrill,
    ObservationTower,
    OilWell,
    MultiplierResearchAttachmentModule,
    TierResearchModule,
    ImpactExtractor,
    CoalExtractor,
    BlastExtractor,
    PowerGrid,
    BasicHighQualityFarm,
    ExtractorEfficencyAttachmentModule,
    AdvancedResearchMultiplierAttachmentModule,
    AdvancedResearchLab,
    RatePerDayAttachmentModule,
    Elevator,
    AdvancedHighQualityFarm,
    Junction,
    MiniHub,
    MessHall,
    InebriationPavillion,
    PhysicalMaintenanceCentre,
    SonarBeacon,
    BiomassGenerator,
    FuelStockpile,
    BuildingMaterialStockpile,
    TrenchExtractor,
    MarineStabiliser,
    IronResearchModule,
    CoalResearchModule,
    BasicAirPurifier,
    AdvancedFaunaTrap,
    MarineRestorator,
    CloningUsesAttachmentModule,
    CloningSlotsAttachmentModule,
    CloningLifespanAttachmentModule,
    AdvancedAirPurifier,
    Brig,
    OxygenCollector,
    HydroTurbine,
    UVAttachmentModule,
    AutomationModule,
    TimedIcon,
    CoolingBuilding,
    DemolitionBeacon,
    DefensiveTower,
    MunitionsFactory,
    Null = None
    
}
public enum BuildingWallType{
    ExteriorWall,
    BuildingConnectionWall,
    ConnectingTunnelWall

}

public enum LightType{
    Default,
    Emergency,
    UV
}

public enum CloneStates{
    Queued,
    Failed,
    InProgress,
    Complete, //Requires Manual Clearing
    Empty
}
internal enum CrewDeath{
    Location,
    BuildingIconBG,
    BuildingIcon
}
internal enum ImageElements{
    RightIcon,
    LeftIcon,
    FuelIcon,
    UVBackground,
    FuelConsumptionBackground
}
public enum SecondaryMenuObjects{
    LanguageSelect,
    SaveGamePanel,
    SettingsUI,
    ModActiveListPanel,
    NewGameSettings
}

public enum GlobalConfirmationPanelEnum{
    SaveFileError,
    LoadFileError,
    ResolutionChange,
    DeleteAllSaves,
    LoadFileConfirmation,
    DeleteFileConfirmation,
    NewSaveFile,
    OverwriteSaveFile,
    OutdatedSaveVersion,
    ConfirmExitGame,
    ChangedSettingsConfirmation,
    InvalidSaveFileName,
    ReturnToMainMenuConfirmation,
    KeyBindingsConfirmation,
    OverwriteScenarioFile,
    DeleteScenarioFile,
    InvalidScenarioFileName,
    UnsavedScenarioChanges,
    StartingWithUnsavedSettings,
}

public enum SeekerTag {
	Default,
    HeavyPenalty,
    Restricted,
    BuildingTall,
    Tunnel,
    BuildingShort,
    Stored
}

internal enum Fauna{
    FishName,
    PotencyPercentage,
    GenomeUses,
    LifespanEffect,
    AggressionChance
}
internal enum HabitatNotifications{
    FishName,
    PopulationCount,
    PopulationRarity,
    PopulationPanelBG,
    PopulationIcon,
    RarityIcon
}
internal enum Emergency{
    FuelTimeRemaining
}
internal enum Cloning{
    CloneName,
    Health,
    Lifespan,
}

public enum Messagetype{
    Information,
    Objective,
    DecisionMaking,
    ImportantInformation,
    Request,
    Danger,
    AnomalyTumor,
    Environmental,
}

public enum ScenarioDifficulty{
    None,
    Easy,
    Medium,
    Hard,
    VeryHard,
    Custom
}

public enum PathType{
    None,
    Tunnel,
    Power
}

public enum ResourceEffect{
    None,
    FoodConsumption,
    OxygenConsumption
}


public enum ObjectPoolableType{
    OceanFloorType,
    LowSwiming,
    MidSwimming,
    HighSwimming,
    HighSwiming = HighSwimming
}

public struct FlockAvoidTargets{
    public Unity.Mathematics.float3 Position;
    public float AvoidRange;
    public float AvoidStrength;
    public float Duration;
    public float TimeAdded;
}

internal enum ECAButtons{
    SelectCrewButton
}

public enum MiningRelaySelectionType{
    AnyResource,
    Resource
}

public struct EventInfo{
    public float valueFloat;
    public string valueString;
    public int valueInt;
}
[Serializable]
public struct GameFinishedData{
    public bool GameFinished;
}

[Serializable]
public struct DarkGlowsExpeditionData{
    public string targetSubId;
    public bool waitingToTurnBack;
    public bool waitingToDestroySub;
    public float timeRemaining;
}
[Serializable]
public struct DockingPoint{
    public bool isFree;
    public Transform pos;
}

[Serializable]
public enum CloneTutorialCompleteAction{
    ClickOK,
    AddGenome,
    StartCloning
}

[Serializable]
public struct CloningLabTabInfo{
    public Image headerImage;
    public GameObject panel;
}
internal enum ModMeshType
{
    Exterior,
    Interior,
    Nav
}


internal enum ECAInventoryTextItems{
    CrewName,
    CrewWorkplace,
    LifeSpan
}

internal enum ECAInventoryImageItems{
    CrewNameImage,
    LifespanTextBGImage,
    CrewSpecialistIndicatorImage,
    CrewWorkplaceBG,
    WorkplaceIcon,
    WorkplaceIconBG,
    LifeSpanBG,
    LifeSpanIcon,
    CrewIconBG,
    TraitBG,
    TraitIcon,
    CrewIcon,
    KeyCrewFrame
}

internal enum ECAColours{
    DAFFEA,
    Turquoise,
    LightBlue,
    Purple,
    Red,
    GreenGrey,
    PowerYellow,
    OxygenBlue,
    OxygenBG,
    Black,
    LifespanRedBG,
    LifespanRed,
    OrangeYellow,
    Orange,
    LimeGreen,

}

internal enum ECATMP { //ECA Text Mesh pro elements
    Health
}

internal enum ECAGameObjects{
    ExternalCrewGameObject,
    IsAccessableOverlay,
}

internal enum RectTransforms{
    toolTipOffScreenPosition,
    Anchor
}

public enum SavableType { 
    Terrain, 
    Building,  
    Resource, 
    Tunnel, 
    Crew,
    Submarine, 
    Preinstantiated, 
    CrewManager,
    EventManager,
    GeneralManager
}


public enum SnapToType 
{
    Resource,
    Habitat,
    Trench
}

[Serializable]
public struct SampleData{
    public string id;
    public string displayText;
}

public struct ObjectTerrainData{
    public string type;
    public int cornerID;
    public int terrainIndex;
    public Terrain terrain;
    public TerrainData terrainData;
    public int xPosInsideTerrain;
    public int zPosInsideTerrain;
    public int xSize;
    public int zSize;
    public int middleX;
    public int middleZ;
} 

public struct Partner
{
    public float distFromPrevious;
    public float distToNext;
    public System.Collections.Generic.List<GameObject> gameObjects;

}
[Serializable]
public struct EventDecisionEffect{
    public EffectType decisionType;
    public ResourceAffected resourceAffected;
    public string decisionEffectsInjectedValue;

    public enum EffectType{
        Netural,
        Positive,
        Negative
    }

    public enum ResourceAffected{
        None = -1,
        Food,
        Steel,
        Concrete,
        QuartzGlass,
        Iron,
        CrewRelations,
        Coal,
        Oil,
        CrewInjured,
        Aluminium,
        Copper,
        Crew
    }
}

public enum AffectedResource{
    Crew,
    Food,
    Fuel,
    BuildingMaterials,
    MobilityMaterials,
    Exosuit,
    ModuleMaterials,
    DroneMaterials,
    BeaconMaterials
}

public enum UnlocalisedGlobalTextTypes{
    RepairStarted,
    LensSubmitted,
    No,
    Yes,
    CentralHub,
    PointOfInterest,
    Resource,
    Crew,
    Fauna,
    ProducingBuilding,
    ConnectingBuilding,
    ConnectingTunnel,
    RequestLbl,
    AvailableOnlyAtSurface,
    LensLbl
}
public enum UnlocalisedLocalTextTypes{
    VehicleManufacturing,
    CloningLab,
    TechTree,
    DepartmentOfInsight,
    MiningRelay,
    GoToBuilding,
}

public interface IAudioService{
    void playSound(int soundID);
    void stopSound(int soundID);
    void stopAllSounds();
}

public enum SoundChannel
{
    SFX,
    Themes,
    Walls,
    Tanks,
    Accents,
    Colliders,
    MusicBox,
    Emergency,
    PowerAccent
}




[Serializable]
public struct SeekerConfig {
    public Pathfinding.GraphMask graphMask;
    
    public int[] tagPenalties;
    public int traversableTags;
    public int nodeSearchLimit;
}

public interface IUnlitCullable{
    void SetEnabled(bool enabled);
    bool GetEnabled();
    Vector3 GetPosition();
    float GetRange();
}




public delegate void Invokable();



public enum WildlifeState{
    Wandering,
    Harrassing,
    Luring
}

public enum VideoCategory{
    TypesOfHabitats,
    GeneBlending,
    AutonomousSubmarines,
    HighCrewContent,
    LowCrewContent,
    MedCrewContent

}

[Serializable]
public enum AttributeType{
    Canned,
    Gene,
    Mutation
}

public enum AffectMask{ //flags
    Population = 1 << 0,
    Rarity = 1 << 1
}
//Keys for PlayerPrefs only, do not insert new Keys.
[Serializable]
public enum UnityPlayerPrefKeys{
    mousePos, //Vector
    windowSize, //vector2
    presetResolutionIndex, //int
    language, //string
    graphicsSettingsPressets, //GraphicsQuality
    graphicsQuality,
    displayMode, //fullscreen or windowed
    windowToggle,
    exposure,
    saturation,
    vignette,
    filmgrain,
    temperature,
    ChromaticAberrationIntensity,
    brightness,
    contrast,
    antiAliasing,
    sunShafts,
    waterReflection,
    fog,
    sessionPlayCount,
    screenshotAmount,
    mainVolume,
    musicVolume,
    sfxVolume,
    overlayVolume,
    clickBuildSpeed, //int
    windowBlendMode,//anything that can be toggled
    optionsSettings, //bit flag, save the first 7 options as a bool on and off
    lastSave, // string the filename of the last save
    softwareResolutionScale,
    paniniDistortion


}

// Enums and constant sets the scripts use that were declared nowhere (numbers follow what the callers rely on).
public enum AffectorType { Cumulative, Persistent, Timed } // Timed: an event's, kept until its time runs out (CrewRelationsManager.UpdateCrewAffectors)
public enum AnimalRarity { Bait, Abundant, Common, Uncommon, Rare, Vanilla } // bait for a rarity is rarity - 1; habitats draw rarities from 1
[Flags] public enum AnimalRarityMask { Bait = 1 << (int)AnimalRarity.Bait, Abundant = 1 << (int)AnimalRarity.Abundant, Common = 1 << (int)AnimalRarity.Common, Uncommon = 1 << (int)AnimalRarity.Uncommon, Rare = 1 << (int)AnimalRarity.Rare, Vanilla = 1 << (int)AnimalRarity.Vanilla }
public enum AnimalTypes { }
public enum AutoCompleteTaskType { FireThreatWave, EndGame }
public enum BiomeDetailNoiseType { Normal }
public enum BiomeEffectType { }
public enum BiomeTypes { SeaGrassDunes, CoralReef, KelpForest, DarkGlows, Anomalous, Volcanic } // MenuControllerCloning.GetBiomeOrder
public enum BuildingCategoryEnum { LifeSupport, Genetics, Power, Infrastructure, Exploration, Resources, Research, Population, Unused, Agriculture } // MenuGenerator list indexes
public enum BuildingFunctionType { GeneralAbility, Resource, AttachmentFunctions, Submarines, AirQuality, OxygenOutput, PowerOutput, ResearchData, CrewHousing, Prison }
public enum BuildingProductionState { Inactive, Active }
public static class BuildingRoleType { public const RoleType OperationsRole = RoleType.Workplace; }
public static class CrewSpecialists { public const CrewSpecialistType None = CrewSpecialistType.Generalist; } // no specialism
public static class Specialists { public const CrewSpecialistType None = CrewSpecialistType.Generalist; }
public static class ResourceEnum { public const ResourceType Ammo = ResourceType.Ammo; }
public enum ScenesEnum { DimensionScene = 2 } // the MainScene build index
public enum SonarScanType { Ore, Fuel, Habitat, PointOfInterest, CreepTumor, Demolition, Biome, Ambush, // beacon buttons pass these indexes
    StandardResource = Ore, LiquidFuel = Fuel, RareResource = Ore, PoI = PointOfInterest, HabitatBeacon = Habitat, Creature = CreepTumor, HuntMonster = Demolition, CurrentBiome = Biome }
public enum SplineType { Tunnel, Powerline }
public enum StockpileTypeEnum { BuildingMaterial, Food, Fuel, AllResources }
public enum SubmarineType { MiningDrone, ConstructionDrone, Exploration, NULL, Transportation, MiningTank, Mining = MiningDrone } // NULL is the hunting drone
public enum SubmarineUpgradeType { ImprovedDrillBit }
public enum TechTreeCategory { Population, ResearchGenetics, LifeSupport, Power, Exploration, Resources } // MenuControllerTechTree starts on 2 = LifeSupport
public enum TechTreeItemType { Default, Unlock, Upgrade }
public enum TechTreeSlotDirection { None = 0, up = 1, right = 2, down = 3, leftright = 9, downup = 10 } // TechTreeSlot.lines: 0 None, 1 Up … 9 Horizontal, 10 Vertical
public enum TechTreeSlotStates { Hidden, available, unlocked } // stateColor: 0 Hidden, 1 Locked (available), 2 Unlocked
public enum TechTreeUpgradeCategory { Capacity, Percentage }
public enum TechTreeUpgradeType { Standard, Cloning, Production }
public enum TerrainPixelError { }
public enum ThreatAttackGroup { Small, Large, PartialReveal, Big, Dome, Extractor, Long, Tall, Unique }
public enum TutorialSectionEnum { None, BaseGameplayIntroduction, ExplorationAndResourceGathering, TechTree, IntroductionToGenetics, Wildlife }
public enum Urgency { }
public enum UpgradeableValuesType { LightsAngle, OxygenGeneratorOutput, CloningLabCost, LabPointCap = 16, AlloyFurnaceScrapCost } // tech tree upgrade item ids (an item's id is its place in the tech tree's list, as TechTreeSCManager.UpdateTechTreeItemIDs gives it: the lab upgrade is the 17th)

// Status tags: a building tag's id is the number of its SubTagTypes (the sprite index in MenuControllerStatusTags.objectStatusTagSprites).
public enum SubTagTypes { None = 0, Unlit = 1, Unpowered = 2, RequiresOxygen = 3, UnderConstruction = 4, BuildingDamaged = 5, RawMaterial = 6, Fuel = 7, RequiresCrew = 8,
    Crew = 9, UnderAttack = 10, PowerlineRequired = 11, ManuallyPoweredDown = 12, Objective = 13, PointOfInterestEvent = 14, Integrity = 15, TimedTag = 16, Biome = 17,
    Habitat = 18, NoBait = 19, NoMiningRelays = 20, FaunaPopulationEmpty = 21, Unknown = 22, WaitingForResourcesToBeDelivered = 23, Building = 24,
    BuildingDestoryed = 29, AirQuality = 32, RequiresCooling = 33, AnomalyTumor = 34, Null = 35 } // 25-28: habitat rarities (Habitat.rarityTagIndex)
public enum AlertType { NoMiningRelays = (int)SubTagTypes.NoMiningRelays }
public enum InformationalTags { habitationGenomeHunting_requiredBaitMissing = (int)SubTagTypes.NoBait, habitationGenomeHunting_habitatDepleted = (int)SubTagTypes.FaunaPopulationEmpty }
public enum ObjectStatusTags { AutomaticFaunaHarvesterActive }
public enum ObjectStatusTagType { MissingRequirements = 30 }
public enum TagClassification { Health }
public enum Tags { RedTag }
public static class NotificationsController { public enum NotificationTypes { AbleToRetrieveRuins = 31 } }
public static class TerminalModule { public static class MessageManager { public static class ImportanceLevels { public const int Low = 1; } } }
public static class MessageBoxType { public const int Expeditions = 2; } // MenuControllerFullscreenMenus panel index

// Vital ids: CrewManager.HEALTH/HUNGER/OXYGEN/SANITY
public static class CrewVitalEnum { public const int Health = CrewManager.HEALTH; }
public static class VitalsEnum { public const int Health = CrewManager.HEALTH, Hunger = CrewManager.HUNGER, Oxygen = CrewManager.OXYGEN; }
public static class VitalsList { public const int Health = CrewManager.HEALTH; }
public enum VitalTypes { Health = CrewManager.HEALTH }
public enum VitalReference { HungerVitalId = CrewManager.HUNGER }

// UI: values index serialized lists (UIStyle, inventories, crewAssignmentColours, tab buttons)
public static class ClickableObjectUI { public enum ClickablePanels { BuildingSelected } public enum ClickableMainPanels { PointOfInterestSelected = 2, ControllableUnitSelected = 3 } } // mainSelectionPanels: 0 building, 1 crew, 2 POI/habitat
public enum CrewListColours { Background_Default, InjuredBackground, MutedBuildingAssignment, Lifespan, HealthVitalCauseOfDeath }
public enum InventoryButtonData { Submit, AddToSelection, RemoveFromSelection }
public enum InventoryGameObjectData { ActiveSlotIndicator, NoSlotIndicator, GeneCostPanel, LinkIcon }
public enum InventoryImageData { BuildingIcon, CircleBackground, BuildingIconBorder, BackgroundColour, SpecialistBorder, SpecialistIcon, IntegrityValue, TraitCheckCircle,
    CautionImage, HeartBackgroundIcon, HeartIcon, SpecialistTypeIcon, SpecialistBackground, TraitBackgroundCircle }
public enum InventoryTextData { CrewRoleText, CrewNameText, LifespanValueText, EmptySlotText, IntegrityValue, MoraleText, HealthText, PlaceInQueue, TimeSpentInTheHospital }
public enum ToolTipStyle { Default, Simple, LargeDescription }
public enum TypeOfInvalid { Placement, Warning }
public enum UIColours { DAFFEA, Black, Grey, Red, Green, Blue, Turquoise, Purple, Pink, PowerYellow, ResourceOrange, FuelOrange,
    DarkRed, DarkGreen, DarkBlue, DarkTurquoise, DarkPurple, DarkPink, DarkPowerYellow, DarkResourceOrange, DarkFuelOrange,
    GeneralCrew, Scientists, Engineers, Explorer, BasicCrew, Genius, GeneralCrewDark, ScientistsDark, EngineersDark, ExplorerDark, BasicCrewDark, GeniusDark }
public enum UIPanelsEnum { BuildingUI_Engineering }
public enum UISprites { Resource, Population, Research, Power, Oxygen, Air, Food, Fuel, Warning, Gene, Genome, Bait, Fauna, Habitat, PoI, SubPropeller, SubCommand,
    Coal, Oil, Glass, Concrete, Steel, Copper, Aluminum, Lead, Iron, Uranium, Ammo, Abundant, Common, Uncommon, Rare,
    Generalist, Scientist, Engineer, Explorer, BasicCrew, GeniusCrew, Crew, Unemployed, Death, AutomatedRole,
    LightBulb, Halt, Delete, Cancel, Checkmark, Lock, Clock, MainObjective }
