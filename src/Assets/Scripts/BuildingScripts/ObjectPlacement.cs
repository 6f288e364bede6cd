using Assets;
using Steamworks;
using Pathfinding.RVO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GlassPane;
using static TunnelConnection;
using Random = UnityEngine.Random;

public class ObjectPlacement : MonoBehaviour, IInitialise, ISaveable
{
  /// <summary>
  /// Both constants equal ObjectToPlaceState.NoPlacement, so comparisons written with these names
  /// test for the no-placement state.
  /// </summary>
  public static class ObjectPlacementFunctionality { public const global::ObjectToPlaceState NULL = global::ObjectToPlaceState.NoPlacement; } // older names of NoPlacement
  public static class BuildModeState { public const global::ObjectToPlaceState Empty = global::ObjectToPlaceState.NoPlacement; }
  #region VARIABLES

  [Header("Managers")]
  [SerializeField]
  private PowerManager powerManager;

  [SerializeField]
  private OxygenManager oxygenManager;

  [SerializeField]
  public AreaLightManager areaLightManager;

  [SerializeField]
  public PrefabManager prefabManager;

  [SerializeField]
  private ResourceManager resourceManager;

  [SerializeField]
  private ProductionManager productionManager;

  [SerializeField]
  private SonarTowerManager sonarTowerManager;

  public ControllableUnitManager controllableUnitManager;

  public BuildingManager buildingManager;

  public CrewManager crewManager;

  public WildlifeManager wildlifeManager;

  public CloningManager cloningManager;

  [SerializeField]
  [Header("Controllers")]
  private PathController pathController;

  [SerializeField]
  private PointOfInterestController pointOfInterestController;

  [SerializeField]
  private SceneReferenceController sceneReferenceController;

  [SerializeField]
  private ResourceController resourceController;

  [SerializeField]
  private PopulationController populationController;

  [SerializeField]
  private LensController lensController;

  [SerializeField]
  private TerrainCameraCulling terrainCameraCulling;

  public ClickController clickController;

  public TerrainGridHandler terrainGridHandler;

  public TerrainUtilities terrainUtilities;

  public UpgradeController upgradeController;

  public AdvisorController advisorController;

  public InputController inputController;

  public GameAudioController soundEffectController;

  public TunnelBuilder tunnelBuilder;

  public PowerlineBuilder powerlineBuilder;

  public float lineRendererLength = 100f;

  /// <summary>
  /// One entry per Tunnel-flagged connection of the preview, in connection order. Cleared by
  /// DestroyTunnelLinePreview.
  /// </summary>
  private List<LineRenderer> previewLineRenderers = new List<LineRenderer>();

  /// <summary>
  /// Asks for an AlignmentCheck at the end of the next RaycastTerrain, which clears it again.
  /// </summary>
  private bool performAlignmentCheck = true;

  [Header("Modding")]
  public TriLibCore.Samples.LoadModelFromFileSample loadModelFromFileSample;

  [Header("Layer Masks")]
  public LayerMask terrainLayerMask;

  public LayerMask buildingVolumeLayerMask;

  public LayerMask buildingVolumeAndPowerlineMask;

  public LayerMask buildingVolumeAndTunnelLayerMask;

  public LayerMask buildingVolumeAndTerrainLayerMask;

  public RaycastHit buildingVolumeRaycastHit;

  public LayerMask hydroThermalVentSnapLayerMask;

  public LayerMask snapToLayerMask;

  public LayerMask blockingObjectsLayerMask;

  /// <summary>
  /// A resource type's bit, 1 &lt;&lt; resourceType, decides in PlaceResource whether its squares
  /// get lens marking.
  /// </summary>
  public ResourceTypeMask resourcesOnGrid;

  [Header("Placeable Objects")]
  private ObjectToPlaceState objectToPlaceState;

  /// <summary>
  /// Setting the state also toggles the menu graphic raycasters: off while a building is placed or
  /// moved, on again for NoPlacement. Writing objectToPlaceState directly skips this.
  /// </summary>
  public ObjectToPlaceState ObjectToPlaceState
  {
    get { return objectToPlaceState; }
    set
    {
      objectToPlaceState = value;
      switch (objectToPlaceState)
      {
        case ObjectToPlaceState.NoPlacement:
          SceneReferenceController.SR.menuController.menuControllerGraphicsRaycaster.ActivateGraphicRaycasters();
          break;
        case ObjectToPlaceState.ObjectToPlace:
          SceneReferenceController.SR.menuController.menuControllerGraphicsRaycaster.DeactivateGraphicRaycasters();
          break;
        case ObjectToPlaceState.Preview:
          SceneReferenceController.SR.menuController.menuControllerGraphicsRaycaster.DeactivateGraphicRaycasters();
          break;
      }
    }
  }

  [HideInInspector]
  public GameObject instantiatedObject;

  [HideInInspector]
  public int indexOfSelectedObjectInPrefabManagerList;

  [HideInInspector]
  public BuildingModule buildingModule;

  [EnumListLookup(typeof(PointOfInterestTypes))]
  public List<GameObject> spawnablePointsOfInterest;

  public Transform buildingSceneParentTransform;

  public Transform resourceSceneParentTransform;

  [Header("Placement Preview Objects")]
  public GameObject tunnelPreviewLineRendererPrefab;

  private LineRenderer lightLineRenderer;

  public Material lineRendererDefaultMaterial;

  public Material lineRendererGreenMaterial;

  private BuildingModule currentSnappingBuildingModule;

  private bool isSnappingToPosition = false;

  private Transform objectSnapTransform;

  /// <summary>
  /// Footprint size in grid squares on x and z. SetUpGridSnapping and UseLastRotation set it, and
  /// the snapping methods read it.
  /// </summary>
  private int xOctNum = 0;

  private int zOctNum = 0;

  public OctagonConnectionTypes tunnelOctagonConnection;

  public OctagonConnectionTypes powerLineOctagonConnection;

  public OctagonConnectionTypes buildingModuleOctagonConnection;

  #region INTERACTIONS
  //Snap to position - define what the object needs to be snapped to before interactable
  private ClickableObject previousSnappedObject;

  private Resource previousSnappedResource;

  private Habitat previousSnappedHabitat;

  private PointOfInterest previousSnappedTrench;

  /// <summary>
  /// Save data of the trench snap point found while previewing. PlaceBuilding marks it occupied and
  /// then clears it.
  /// </summary>
  private SnapPoint.SavableData snapPoint;

  // Select transform on raycast hit
  public static Transform selectedTransform;

  public Transform meatTreeTransform;

  //Store the current building that is being placed
  public BuildingTypesEnum currentBuildingType;
  #endregion

  //Boolean to only allow one building to spawn at a time - potential fix for multiple events firing on mouse click
  public bool mouseButtonPressed = false;

  //Placing buildings in darkness
  [Header("Validity")]
  public bool placeBuildingsInDarkness = false;

  /// <summary> Check if the building can be placed </summary>
  [HideInInspector]
  public bool isBuildingPlacementValid;
  [ColorUsage(true, true)]
  public Color buildingPlacementAreaValidColor;
  [ColorUsage(true, true)]
  public Color builidngPlacementAreaInvalidColor;
  [SerializeField]
  private Material buildingPlacementValidCheckMaterial;

  #region OBJECT ROTATION
  [Header("Object Rotation")]

  private float previousLockedRotationY;

  private int targetlockedYAngle;
  private float lockedYAngle;

  /// <summary>
  /// Pending 90 degree turns not yet applied to connection data.
  /// </summary>
  private int clockwiseRotations = 0;
  private int antiClockwiseRotations = 0;
  #endregion

  [Header("Path Builders")]
  /// <summary> Checks if you are currently drag-placing a grid visualizer </summary>
  [HideInInspector]
  public bool placingDraggablePath = false;

  /// <summary> When drag-placing a grid visualiser, this checks if you are supposed to be building the next path after this one is placed </summary>
  [HideInInspector]
  public bool chainedPathPlacement = false;

  #region TUNNEL AUTO CONNECTIONS
  [Header("Tunnels")]

  private int tunnelConnectionIndex = 0;

  [SerializeField]
  private Material tunnelValidPlacementMaterial;

  [SerializeField]
  private Material tunnelGlassMaterial;
  [Serializable]
  public struct SaveEntityData
  {
    public int nextBuildingID;
  }
  /// <summary>
  /// Next value for builtOrderID. It is saved and loaded through SaveEntityData, so numbering
  /// continues after a load.
  /// </summary>
  private int nextBuildingID = 0;
  #endregion

  /// <summary>
  /// The Gridspace size of the object being placed - Octagon shaped
  /// </summary>
  public float GridSpaceSize
  {
    get
    {
      return _gridSpaceSize;
    }
  }

  [Header("Grid System")]
  Vector3 previousVect;

  bool isSnapToOctagon = true;

  float gridSpacing;

  private float _gridSpaceSize;

  #region EVENTS

  /// <summary>
  /// Raised by SpawnGameObject when a preview appears, before the player places it. PlaceBuilding
  /// does not raise it.
  /// </summary>
  public Action<BuildingModule> OnBuildingPlaced;

  #endregion

  /// <summary>
  /// Snapped x and z of the last square entered. Movement feedback fires only when this changes.
  /// </summary>
  private Vector2 previousGridPosition;

  private string buildingPlacementInvalidMessage = "";

  [Header("Audio")]
  public AudioSource[] buildingGridMovementAudio;

  /// <summary>
  /// Round-robin index into buildingGridMovementAudio.
  /// </summary>
  private int currentIndexInBuildingGridMovementAudio;

  [Header("Building Materials (Runtime)")]
  public Material buildingCutoutMaterial;
  public Material buildingTransparentMaterial;
  public Material lightMaterial;
  public Material glassMaterial;
  public Material metalMaterial;
  public Material wireFrameMaterial;
  public Material buildingConstructionMaterial;

  /// <summary>
  /// Added to buildingAssets on each 90 degree turn and negated afterwards, so it alternates
  /// between +(g/2, 0, -g/2) and its negation. Reset to zero whenever the footprint counts are
  /// recomputed.
  /// </summary>
  Vector3 rotationOffset = Vector3.zero;

  public float gridMaterialGradientRadius = 600f; // Adjust this value as needed
  public const float PreviewIndicatorsExtraHeight = 2f;

  public float resourceSpawnMinimumDistanceFromCentralHub;

  public float resourceSpawnMaximumDistanceFromCentralHub;

  [Header("Particle Effects")]
  public ParticleSystem PlacementParticleEffect;

  [Header("Event Handlers")]
  public EventHandler<int> tutorialPromptEvent;

  [HideInInspector]
  [Header("Move Building")]
  public BuildingModule buildingToMove;

  /// <summary>
  /// Move components of buildingToMove, fetched on the first Preview frame.
  /// </summary>
  private IMoveBuildingFunctionality[] buildingMoveFunctions;

  private PointOfInterest currentPointOfInterest;

  [HideInInspector]
  [Header("Sonar")]
  public ScanModule currentSelectedSonarTowerModule;

  public bool placingSonarBeacon;

  /// <summary>
  /// The sender is ignored. An id of -1 means the building has no tutorial.
  /// </summary>
  public void TutorialPromptCheck(object o, int value)
  {
    if (value == -1)
    {
      return;
    }
    if (!SceneReferenceController.SR.tutorialManager.isTutorialsAllowed)
    {
      return;
    }

    Tutorial tutorial = SceneReferenceController.SR.tutorialManager.tutorialsRuntimeInstances.FirstOrDefault(x => x.tutorialPromptInformation.id == value && !x.tutorialPromptInformation.hasTutorialCompleted);
    if (tutorial == null)
    {
      return;
    }
    // Marked complete before the prompt opens, and only incomplete tutorials match, so each prompt
    // shows at most once.
    tutorial.tutorialPromptInformation.hasTutorialCompleted = true;
    SceneReferenceController.SR.menuController.menuControllerTutorialPrompt.ActivateTutorialPromptUI(tutorial);
  }
  #endregion

  #region ISAVEABLE

  public void Initialise(bool isLoaded)
  {
    // Each call adds the handler again; the completed flag still keeps a prompt from showing
    // twice.
    tutorialPromptEvent += TutorialPromptCheck;
    SetTerrainGrid(false);
    sceneReferenceController = SceneReferenceController.SR;
  }

  // Default method that adjusts the grid size (defaults to round down starting from top left for single grids at 16x16 grid squares within a bordered area (extra gridspacing))
  // Needs to extend into differnet grid sizes for larger objects

  public void SetUpGridSpacing()
  {
    // Get the grid spacing which at default is set to 16
    this.gridSpacing = terrainGridHandler.GetGridMaterialFloat("_GridSpacing");
    // Then we convert the gridspacing into a new value based on how many tiles we want each square to be
    // 1024 is the size of the tile and 200 is the amount of squares we have in each axis in the terrain tile
    this._gridSpaceSize = ((float)1024 / (((float)1024 / gridSpacing) / (float)200));
    // The formula above cancels the 1024 tile size and reduces to 200 × gridSpacing, so a material
    // spacing of 0.04 gives squares of 8 units. Several methods divide by (int)_gridSpaceSize, so
    // the result must be at least 1. A spacing of 0 gives 0 here.
    BTBUtilities.SetGridSpaceSize(this._gridSpaceSize);
  }

  /// <summary>
  /// Makes sure the building can be snapped to the grid system
  /// </summary>
  private void SetUpGridSnapping(Bounds b)
  {
    //Get out the selected GameObjects collider size on the x and z axis
    int xOctTest = (int)b.size.x;
    int zOctTest = (int)b.size.z;

    //Overall grid space count for each axis
    xOctNum = (xOctTest / (int)_gridSpaceSize);
    zOctNum = (zOctTest / (int)_gridSpaceSize);

    // Square counts truncate both the bounds and the square size, so a 24 by 16 footprint on
    // squares of 8 is 3 by 2. A footprint narrower than one square counts as 0, which makes the
    // product even.
    rotationOffset = Vector3.zero;

    //Check if the bounds are even squares or not
    if ((xOctNum * zOctNum) % 2 == 0) //If they are not even
    {
      // An even product means at least one axis spans an even count, so the building centre falls
      // on a grid line rather than mid-square. A 3 by 3 footprint keeps octagon snapping; 2 by 2
      // and 2 by 3 do not.
      isSnapToOctagon = false;


      if (xOctNum % 2 == 0 && zOctNum % 2 != 0)
      {
        // Only odd-by-even footprints get a half-square offset, for example (4, 0, -4) on squares
        // of 8. A 90 degree turn swaps which axis is odd, so the rotate methods add this offset
        // and then negate it. Two turns return the assets to where they started.
        rotationOffset = new Vector3(_gridSpaceSize / 2, 0, -(_gridSpaceSize / 2));
      }
      else if (zOctNum % 2 == 0 && xOctNum % 2 != 0)
      {
        rotationOffset = new Vector3(_gridSpaceSize / 2, 0, -(_gridSpaceSize / 2));

      }
    }
    else //If they are
    {
      isSnapToOctagon = true;
    }
  }

  #endregion

  #region SPAWNING GAME OBJECTS

  /// <summary>
  /// Spawns the GameObject according to what the player has selected to spawn in
  /// (Currently works off of what button the player clicks, work around would be having a list of all the 
  /// GameObjects and list these in the UI list in the same way the enums work for both lists
  /// </summary>
  /// <param name="objectToSpawn"> GameObject that will be spawned in</param>
  /// <returns></returns>
  public GameObject SpawnGameObject(GameObject objectToSpawn)
  {
    // The object must be one of the prefabs in buildings. Otherwise IndexOf returns -1 and the
    // index overload throws on buildings[-1]. The enum overload below has the same requirement.
    var buildingPrefab = prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x => Equals(x.gameObject, objectToSpawn));
    var editorIndexForThePrefab = prefabManager.prefabManagerScriptableObject.buildings.IndexOf(buildingPrefab);
    return SpawnGameObject(editorIndexForThePrefab);
  }

  /// <summary>
  /// Spawns the GameObject according to what the player has selected to spawn in
  /// (Currently works off of what button the player clicks, work around would be having a list of all the 
  /// GameObjects and list these in the UI list in the same way the enums work for both lists
  /// </summary>
  /// <param name="objectToSpawn"> GameObject that will be spawned in</param>
  /// <returns></returns>
  public GameObject SpawnGameObject(BuildingTypesEnum buildingType)
  {
    var buildingPrefab = prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x => Equals(x.buildingModule.buildingType, buildingType));
    int anInteger = prefabManager.prefabManagerScriptableObject.buildings.IndexOf(buildingPrefab);
    return SpawnGameObject(anInteger);
  }

  /// <summary>
  /// The index is stored first because LateUpdate respawns from
  /// indexOfSelectedObjectInPrefabManagerList after each placement. Cost is only checked here;
  /// nothing is deducted.
  /// </summary>
  public GameObject SpawnGameObject(int objectToSpawn)
  {
    SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseAllPanels();
    //Store the index of the building as it will be referenced later
    indexOfSelectedObjectInPrefabManagerList = objectToSpawn;

    //Cancel drawing path if another building is being placed
    if (pathController.isDrawingPath && BTBUtilities.ConvertToBTE(objectToSpawn) != BuildingTypesEnum.ConnectingTunnel) pathController.CancelDrawingPath();

    //Make sure the player can afford the building cost
    bool canAfford = CheckPlayerResourcesForBuilding((int)BTBUtilities.ConvertToBTE(objectToSpawn), 1);

    //Clear the previous building
    if (instantiatedObject)
    {
      // The previous preview is destroyed whether or not the new one is affordable, so a failed
      // spawn leaves no preview. Its exit lines are children of it and go with it.
      Destroy(instantiatedObject);
      instantiatedObject = null;
    }
    else instantiatedObject = null;

    //Instantiate the object to be spawned - this is going to be the building until it gets placed, when placed it will be stored in building manager
    if (canAfford || DeveloperMode.DM.godMode)
    {
      // God mode spawns the preview even when the cost check failed.
      sceneReferenceController.menuController.menuControllerBuilding.CloseBuildingMenu();
      sceneReferenceController.menuController.menuControllerBuilding.HideBuildingCost();
      sceneReferenceController.menuController.menuControllerBuilding.HideAllBuildingSelectionButtonHoverStates();

      // The preview appears at this component's own position. RaycastTerrain moves it to the
      // cursor on the next LateUpdate.
      instantiatedObject = Instantiate(prefabManager.prefabManagerScriptableObject.buildings[objectToSpawn].gameObject, transform.position, Quaternion.identity);
      instantiatedObject.transform.SetParent(buildingSceneParentTransform);

      //Get the main script for the preview building so it can be placed later - refactored, was very hard to locate
      buildingModule = instantiatedObject.GetComponent<BuildingModule>();
      buildingModule.objectPlacement = this;

      //Store off whe building being spawned in for the future when the action occurs
      currentBuildingType = buildingModule.buildingType;

      //Turn on the terrain grid to show placement area
      SetTerrainGrid(true);

      //NEWMODSCRIPT
      CheckForBuildingMod(objectToSpawn.ToString());
      // The prefab index, as text, is the key matched against BuildingMod.prefabID.
      SceneReferenceController.SR.biomeController.SetBuildingBiomeEffects(buildingModule);

      //Remove previous invalid message - used for UI
      buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_AlertInvalidPlacementLocationText");

      //Rotates the grid based on the size of the preview building to "rest" it on the grid
      SetUpGridSnapping(buildingModule.buildingFootprintCollider.bounds);

      //Start the components of the building that require start code before the Update is called
      buildingModule.BuildingSpawnStart();

      // Needs currentBuildingType and buildingModule set above. Sonar and demolition modules also
      // need currentSelectedSonarTowerModule.
      BuildingStartFunctionality();

      //Uses the last rotation everytime a new building is selected to make placing building in runs easier
      if (buildingModule.buildingRequiresConstruction)
      {
        // Only buildings that go through construction reuse the last turn. targetlockedYAngle
        // holds the Y angle after the last manual rotation.
        previousLockedRotationY = (int)Mathf.RoundToInt(previousLockedRotationY / 90) * 90;
        Vector3 newRotationValue = new Vector3(instantiatedObject.transform.rotation.x, previousLockedRotationY, instantiatedObject.transform.rotation.z);
        UseLastRotation(targetlockedYAngle);
      }

      // Lines are built after grid snapping and any replayed rotation, so they start from the
      // rotated connection data.
      SetupTunnelLinePreview(buildingModule);

      // Cleared so nothing commits until a new press sets it.
      mouseButtonPressed = false;
      ObjectToPlaceState = ObjectToPlaceState.ObjectToPlace;

      //UI Stuff(needs to be done on game start and when object is spawned)
      sceneReferenceController.menuController.menuControllerBuildingPlacement.SetBuildingPlacementPanel(true);
      sceneReferenceController.menuController.menuControllerBuildingPlacement.SetBuildingPlacementPanelType(buildingModule);

      if (buildingModule.powerLineModule != null)
      {
        SceneReferenceController.SR.powerManager.PowerLinesOn();
      }
      if (buildingModule.tunnelModule != null)
      {
        sceneReferenceController.tunnelBuilder.IsBuildingTunnel = true;
      }
      if (buildingModule.snapToResource)
      {
        lensController.SetBuildingsSnapObjectHighlight(buildingModule, true);
      }

      foreach (var FunctionComponent in buildingModule.FunctionComponents)
      {
        FunctionComponent.OnPrePlacement();
      }

      OnBuildingPlaced?.Invoke(buildingModule);
    }
    else
    {
      BuildingTypesEnum buildingType = BTBUtilities.ConvertToBTE(objectToSpawn);
      // Building names are looked up with keys of the form "_<type>NameText".
      string buildingName = Assets.SimpleLocalization.LocalizationManager.Localize($"_{buildingType}NameText");
      sceneReferenceController.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize("_AlertNotEnoughResourcesForBuildingText", buildingName), OutcomePanels.Invalid);
      // No preview exists now, so the grid is hidden again.
      SetTerrainGrid(false);
    }
    return instantiatedObject;
  }

  /// <summary>
  /// Spawns in a building that will be used for the Preview UI stage - this is used to move buildings and increase the efficiency of the grid placement
  /// algorithm to not have to check all areas again and again when only one is changing - also used for future work on having previews for the buildings throughout
  /// the level selection and tutorial stages
  /// </summary>
  /// <param name="objectToSpawn"></param>
  public void SpawnPreviewBuilding(BuildingTypesEnum buildingType)
  {
    // Used for moving. There is no cost check and no mod data, and the state becomes Preview, so
    // LateUpdate calls the move components of buildingToMove. buildingToMove must be set before
    // calling.
    sceneReferenceController.menuController.menuControllerBuilding.CloseBuildingMenu();
    sceneReferenceController.menuController.menuControllerBuilding.HideBuildingCost();
    sceneReferenceController.menuController.menuControllerBuilding.HideAllBuildingSelectionButtonHoverStates();
    // A type with no prefab makes FirstOrDefault return null, and the Instantiate below then
    // throws.
    var objectToSpawn = prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x => x.buildingModule.buildingType == buildingType);
    instantiatedObject = Instantiate(objectToSpawn.gameObject, transform.position, Quaternion.identity);
    instantiatedObject.name = "Preview";
    instantiatedObject.transform.SetParent(buildingSceneParentTransform);

    //Get the main script for the preview building so it can be placed later - refactored, was very hard to locate
    buildingModule = instantiatedObject.GetComponent<BuildingModule>();

    //Store off whe building being spawned in for the future when the action occurs
    currentBuildingType = buildingModule.buildingType;

    //Set the preview building to a green powered material to represent its actually moving
    buildingModule.SetAllMaterialsOnBuildingExteriorMeshArray(SceneReferenceController.SR.lensController.powerOkMaterial);
    buildingModule.originalMaterialChanged = true;

    SceneReferenceController.SR.biomeController.SetBuildingBiomeEffects(buildingModule);

    //Rotates the grid based on the size of the preview building to "rest" it on the grid
    SetUpGridSnapping(buildingModule.buildingFootprintCollider.bounds);

    //Start the components of the building that require start code before the Update is called
    buildingModule.BuildingSpawnStart();

    BuildingStartFunctionality();

    SetupTunnelLinePreview(buildingModule);

    mouseButtonPressed = false;
    ObjectToPlaceState = ObjectToPlaceState.Preview;

    //UI Stuff(needs to be done on game start and when object is spawned)
    sceneReferenceController.menuController.menuControllerBuildingPlacement.SetBuildingPlacementPanel(true);
    sceneReferenceController.menuController.menuControllerBuildingPlacement.SetBuildingPlacementPanelType(buildingModule);

    if (buildingModule.snapToResource)
    {
      lensController.SetBuildingsSnapObjectHighlight(buildingModule, true);
    }

    foreach (var FunctionComponent in buildingModule.FunctionComponents)
    {
      FunctionComponent.OnPrePlacement();
    }
  }


  #endregion

  #region Modding

  /// <summary>
  /// Check if the building is a moddable building, and if so, checks if the building has any moddable modules, and syncs those values with the building module's
  /// </summary>
  /// <param name="prefabID">the prefabID of the building</param>
  private void CheckForBuildingMod(string prefabID)
  {
    // Only active mods are considered and the first match wins. A match with an empty modName is
    // ignored entirely.
    BuildingMod foundBuildingMod = SceneReferenceController.SR.modLoader.buildingMods
      .Where(x => x.prefabID == prefabID && x.active).FirstOrDefault();

    if (foundBuildingMod != null && foundBuildingMod.active && foundBuildingMod.modName != "")
    {
      Type BMAttachedModules = typeof(BuildingModule.AttachedModules);
      Type modAsset = typeof(ModAsset);

      // Fields are matched by name. Every non-null public field of AttachedModules needs a public
      // field of the same name on ModAsset, whose value goes to SyncModdableValues.
      var BMAttachedModuleFields = BMAttachedModules.GetFields();
      var modAssetFields = modAsset.GetFields();

      foreach (var BMAttachedModuleField in BMAttachedModuleFields)
      {
        var moduleValue = BMAttachedModuleField.GetValue(buildingModule.attachedModules);
        if (moduleValue == null) continue;

        try
        {
          var moddable = (IModdable)moduleValue; // cast first, as the mod editor does: a module that isn't IModdable may have no ModAsset field
          // Only a failed cast is caught. If ModAsset has no field of this name, GetField returns
          // null and GetValue throws.
          var newValue = modAsset.GetField(BMAttachedModuleField.Name).GetValue(foundBuildingMod.modAsset);
          moddable.SyncModdableValues(newValue);
        }
        catch (InvalidCastException)
        {
          Debug.LogError("Invalid cast, module isn't IModdable: " + BMAttachedModuleField.Name);
        }
      }

      if ((foundBuildingMod.modMeshName != null && foundBuildingMod.modMeshName != ""))
      {
        // Mesh paths are built as modName + "/Resources/" + mesh name. Each mesh is swapped only
        // when its name is non-empty.
        buildingModule.BuildingExteriorMeshChange(foundBuildingMod.modName + "/Resources/" + foundBuildingMod.modMeshName);
      }

      if ((foundBuildingMod.modInteriorMeshName != null && foundBuildingMod.modInteriorMeshName != ""))
      {
        buildingModule.BuildingInteriorMeshChange(foundBuildingMod.modName + "/Resources/" + foundBuildingMod.modInteriorMeshName);
      }

      if ((foundBuildingMod.modNavMeshName != null && foundBuildingMod.modNavMeshName != ""))
      {
        buildingModule.BuildingNavMeshChange(foundBuildingMod.modName + "/Resources/" + foundBuildingMod.modNavMeshName);
      }
    }
  }
  #endregion

  #region Resources for Buildings
  List<int> strippedBuildingCostsDeductible;
  List<int> buildingCostsResourceIndexDeductible;
  /// <summary>
  /// Cost lists are indexed by resource index, and zero entries are skipped. Costs [0, 5, 0, 2]
  /// with multiplier 3 need 15 of resource 1 and 6 of resource 3. An empty cost list counts as
  /// affordable.
  /// </summary>
  public bool CheckPlayerResourcesForBuilding(int buildingType, int resourceMultiplier)
  {
    List<int> orginalBuildingCosts = new List<int>();
    List<int> strippedBuildingCosts = new List<int>();
    List<int> buildingCostsResourceIndex = new List<int>();

    orginalBuildingCosts = SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingType);
    for (int i = 0; i < orginalBuildingCosts.Count; i++)
    {
      if (orginalBuildingCosts[i] > 0)
      {
        strippedBuildingCosts.Add(orginalBuildingCosts[i]);
        buildingCostsResourceIndex.Add(i);
      }
    }

    bool hasAllResources = true;

    for (int i = 0; i < strippedBuildingCosts.Count; i++)
    {
      // Every entry is checked even after one fails. The result is true only if all pass.
      if (resourceController.allResources[buildingCostsResourceIndex[i]] < (strippedBuildingCosts[i] * resourceMultiplier))
      {
        hasAllResources = false;
      }
    }
    return hasAllResources;
  }

  /// <summary>
  /// With deductResources false, nothing is checked and true is returned. Otherwise resources are
  /// taken only when every cost is covered, so a shortfall never leaves a partial deduction.
  /// </summary>
  public bool DeductPlayerResourcesForBuilding(int buildingType, bool deductResources, int resourceCostMultiplier)
  {
    bool hasAllResources = true;
    if (deductResources)
    {
      List<int> orginalBuildingCosts = new List<int>();
      // These lists are rebuilt on every deducting call and keep the last call's entries
      // afterwards.
      strippedBuildingCostsDeductible = new List<int>();
      buildingCostsResourceIndexDeductible = new List<int>();

      //returns a list of integers, each integer being the cost of a resource for the particular index at that value's position within the list
      orginalBuildingCosts = SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingType);

      for (int i = 0; i < orginalBuildingCosts.Count; i++)
      {
        if (orginalBuildingCosts[i] > 0)
        {
          strippedBuildingCostsDeductible.Add(orginalBuildingCosts[i]);
          buildingCostsResourceIndexDeductible.Add(i);
        }
      }

      for (int i = 0; i < strippedBuildingCostsDeductible.Count; i++)
      {
        if (resourceController.allResources[buildingCostsResourceIndexDeductible[i]] < (strippedBuildingCostsDeductible[i] * resourceCostMultiplier))
        {
          hasAllResources = false;
        }
      }

      // In god mode nothing is taken, but the result still reports whether the costs were covered.
      if (hasAllResources && !DeveloperMode.DM.godMode)
      {
        for (int i = 0; i < strippedBuildingCostsDeductible.Count; i++)
        {
          SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-(strippedBuildingCostsDeductible[i] * resourceCostMultiplier), buildingCostsResourceIndexDeductible[i]);
        }
      }
    }
    return hasAllResources;
  }
  #endregion

  #region OBJECT ROTATION

  /// <summary>
  /// Uses the last rotation put in place
  /// </summary>
  private void UseLastRotation(float yRotation)
  {
    // Recomputes the square counts and offset as SetUpGridSnapping does, then replays whole 90
    // degree steps. The count truncates: 270 gives 3 steps, 135 gives 1, and 0 gives none.
    GameObject localObject = buildingModule.buildingAssets;

    //Get out the selected GameObjects collider size on the x and z axis
    int xOct = (int)buildingModule.buildingFootprintCollider.bounds.size.x;
    int zOct = (int)buildingModule.buildingFootprintCollider.bounds.size.z;

    //Overall grid space count for each axis
    xOctNum = (xOct / (int)_gridSpaceSize);
    zOctNum = (zOct / (int)_gridSpaceSize);

    //Store off the rotation offest to keep it on the grid
    rotationOffset = Vector3.zero;
    if ((xOctNum * zOctNum) % 2 == 0) //If they are not even
    {
      if (xOctNum % 2 == 0 && zOctNum % 2 != 0)
      {
        rotationOffset = new Vector3(_gridSpaceSize / 2, 0, -(_gridSpaceSize / 2));
      }
      else if (zOctNum % 2 == 0 && xOctNum % 2 != 0)
      {
        rotationOffset = new Vector3(_gridSpaceSize / 2, 0, -(_gridSpaceSize / 2));
      }
    }

    //This is to move the object across the grid axis to make a rounded rotation happen of 90 degrees
    //Change the rotation to be 90 degrees divided and rounded down to the nearest integer value
    int rotationValue = (int)(yRotation / 90);

    //Check if the rotation is being spun clockwise or anticlockwise
    if (yRotation < 0)
    {
      clockwiseRotations = rotationValue;
      for (int i = 0; i < clockwiseRotations; i++)
      {
        lockedYAngle = (int)buildingModule.buildingAssets.transform.rotation.eulerAngles.y - 90;
        targetlockedYAngle = (int)lockedYAngle;
        localObject.transform.position += rotationOffset;
        localObject.transform.rotation = Quaternion.Euler(localObject.transform.rotation.x, lockedYAngle, localObject.transform.rotation.z);
        // The same alternating half-square shift as the rotate methods, so replaying n steps lands
        // where n manual turns would.
        rotationOffset *= -1;
      }
    }

    else
    {
      antiClockwiseRotations = rotationValue;
      for (int i = 0; i < antiClockwiseRotations; i++)
      {
        lockedYAngle = (int)buildingModule.buildingAssets.transform.rotation.eulerAngles.y + 90;
        targetlockedYAngle = (int)lockedYAngle;
        localObject.transform.position += rotationOffset;
        localObject.transform.rotation = Quaternion.Euler(localObject.transform.rotation.x, lockedYAngle, localObject.transform.rotation.z);
        rotationOffset *= -1;
      }
    }

    // The loop left the replayed count in clockwiseRotations or antiClockwiseRotations, and this
    // call turns the connections that many times.
    UpdateTunnelConnectionsRotation(buildingModule);
  }

  /// <summary>
  /// Checks alignment with other tunnels within a certain distance of an avaliable auto-connection tunnel marker and specififed building type.
  /// Grid squares with valid buildings to connect to are indicated with a valid marker.
  /// </summary>
  /// <param name="lineDistance"> maximum distance to search for avaliable connections </param>
  /// <returns> potential building to connect to </returns>
  private BuildingModule AlignmentValidityCheck(float lineDistance, float validGridSquareDistance, List<BuildingTypesEnum> validBuildingTypes)
  {
    // Looks for auto connections from the preview's exits within lineDistance. Lines turn green
    // only for targets of an allowed type. Among targets with a marker inside
    // validGridSquareDistance, the last one in the list is returned.
    List<BuildingModule.AutoConnectionArgs> autoConnections = buildingModule.CheckForAutoConnections(buildingModule.tunnelConnections, true, lineDistance, buildingVolumeLayerMask);
    BuildingModule targetBuilding = null;

    // If connections exist but none has an allowed type, the lines keep their previous colour and
    // length. The reset below runs only when nothing was found at all.
    if (autoConnections.Count > 0)
    {
      List<int> validIndices = new();
      for (int k = 0; k < autoConnections.Count; k++)
      {
        if (validBuildingTypes.Contains(autoConnections[k].targetBuilding.buildingType))
        {
          // Lines are looked up by connection index, which matches previewLineRenderers only while
          // every connection received a line in SetupTunnelLinePreview.
          LineRenderer ln = previewLineRenderers[autoConnections[k].origTc.indexInList];
          ln.sharedMaterial = lineRendererGreenMaterial;

          // move starting position back to align line renderer with edge of footprint
          Vector3 startPos = new Vector3(0, 1.5f, 0) - 2 * (Vector3)buildingModule.tunnelConnections[autoConnections[k].origTc.indexInList].dirVector;

          // end position based on line distance between nearest auto-connections
          float lineLength = Vector3.Distance(autoConnections[k].targetBuilding.buildingFootprintCollider.transform.position + (Vector3)autoConnections[k].targetTc.pos, buildingModule.buildingFootprintCollider.transform.position + (Vector3)autoConnections[k].origTc.pos);
          // Positions are local to the line and 1.5 above it. With lineLength 10 and dir (1, 0,
          // 0), the line runs from (-2, 1.5, 0) to (12, 1.5, 0), covering the gap plus 2 at each
          // end.
          Vector3 endPos = new Vector3(0, 1.5f, 0) + (lineLength + 2f) * (Vector3)buildingModule.tunnelConnections[autoConnections[k].origTc.indexInList].dirVector;

          Vector3[] pos = { startPos, endPos };
          ln.SetPositions(pos);

          validIndices.Add(autoConnections[k].origTc.indexInList);

          // if there is a marker on the target grid square, check position in grid and set valid/invalid marker
          if (autoConnections[k].targetTc.TCMarkerRef != null)
          {
            // Subtracting each offset compares the squares the connections belong to, not the exit
            // points.
            Vector3 origConnectionPos = buildingModule.buildingFootprintCollider.transform.position + (autoConnections[k].origTc.pos - autoConnections[k].origTc.offset);
            Vector3 targetConnectionPos = autoConnections[k].targetBuilding.buildingFootprintCollider.transform.position + (autoConnections[k].targetTc.pos - autoConnections[k].targetTc.offset);

            if (Vector3.Distance(origConnectionPos, targetConnectionPos) <= validGridSquareDistance)
            {
              autoConnections[k].targetTc.TCMarkerRef.material = lensController.tcMarkerValid;
              targetBuilding = autoConnections[k].targetBuilding;
            }
            else
            {
              autoConnections[k].targetTc.TCMarkerRef.material = lensController.tcMarkerInvalid;
            }
          }
        }
      }
    }
    // reset material and postions if no alignment
    else
    {
      for (int k = 0; k < previewLineRenderers.Count; k++)
      {
        LineRenderer ln = previewLineRenderers[k];

        // Only lines that are not already default are rewritten, so idle frames skip SetPositions.
        // The reset length is 30 along the exit, not lineRendererLength.
        if (ln.sharedMaterial != lineRendererDefaultMaterial)
        {
          ln.sharedMaterial = lineRendererDefaultMaterial;
          Vector3[] pos = { 2 * (Vector3)buildingModule.tunnelConnections[k].dirVector, 30 * (Vector3)buildingModule.tunnelConnections[k].dirVector };
          ln.SetPositions(pos);
        }
      }
    }

    return targetBuilding;
  }

  /// <summary>
  /// Same line update as AlignmentValidityCheck, but with no type filter. Every found target's
  /// marker is set valid regardless of distance.
  /// </summary>
  public void AlignmentCheck(float distance)
  {
    List<BuildingModule.AutoConnectionArgs> autoConnections = buildingModule.CheckForAutoConnections(buildingModule.tunnelConnections, true, distance, buildingVolumeLayerMask);

    if (autoConnections.Count > 0)
    {
      List<int> validIndices = new();
      for (int k = 0; k < autoConnections.Count; k++)
      {
        LineRenderer ln = previewLineRenderers[autoConnections[k].origTc.indexInList];
        ln.sharedMaterial = lineRendererGreenMaterial;

        // move starting position back to align line renderer with edge of footprint
        Vector3 startPos = new Vector3(0, 1.5f, 0) - 2 * (Vector3)buildingModule.tunnelConnections[autoConnections[k].origTc.indexInList].dirVector;

        // end position based on line distance between nearest auto-connections
        float lineLength = Vector3.Distance(autoConnections[k].targetBuilding.buildingFootprintCollider.transform.position + (Vector3)autoConnections[k].targetTc.pos, buildingModule.buildingFootprintCollider.transform.position + (Vector3)autoConnections[k].origTc.pos);
        Vector3 endPos = new Vector3(0, 1.5f, 0) + (lineLength + 2f) * (Vector3)buildingModule.tunnelConnections[autoConnections[k].origTc.indexInList].dirVector;

        Vector3[] pos = { startPos, endPos };
        ln.SetPositions(pos);

        validIndices.Add(autoConnections[k].origTc.indexInList);

        // if there is a marker on the target grid square, set it valid
        if (autoConnections[k].targetTc.TCMarkerRef != null)
        {
          autoConnections[k].targetTc.TCMarkerRef.material = lensController.tcMarkerValid;
        }
      }
    }
    // reset material and postions if no alignment
    else
    {
      for (int k = 0; k < previewLineRenderers.Count; k++)
      {
        LineRenderer ln = previewLineRenderers[k];

        if (ln.sharedMaterial != lineRendererDefaultMaterial)
        {
          ln.sharedMaterial = lineRendererDefaultMaterial;
          Vector3[] pos = { 2 * (Vector3)buildingModule.tunnelConnections[k].dirVector, 30 * (Vector3)buildingModule.tunnelConnections[k].dirVector };
          ln.SetPositions(pos);
        }
      }
    }
  }

  /// <summary>
  /// Spawns in line renderer objects representing the exits of a building
  /// </summary>
  /// <param name="building"> building model to spawn the references from</param>
  private void SetupTunnelLinePreview(BuildingModule building)
  {
    // One line per connection with the Tunnel flag, each a child of the building, so destroying
    // the building also destroys them.
    for (int i = 0; i < building.tunnelConnections.Count; i++)
    {
      if (building.tunnelConnections[i].octagonConnectionType.HasFlag(OctagonConnectionTypes.Tunnel))
      {
        GameObject line = Instantiate(tunnelPreviewLineRendererPrefab, building.transform, false);
        // Raised by PreviewIndicatorsExtraHeight above the exit point.
        line.transform.position = building.buildingFootprintCollider.transform.position + (Vector3)building.tunnelConnections[i].pos + new Vector3(0, PreviewIndicatorsExtraHeight, 0);

        var lr = line.GetComponent<LineRenderer>();

        //Line renderers start at the center for some odd reason, so the calculation is needed to 
        Vector3[] pos = { 2 * (Vector3)building.tunnelConnections[i].dirVector, lineRendererLength * (Vector3)building.tunnelConnections[i].dirVector };
        lr.SetPositions(pos);

        line.SetActive(true);

        previewLineRenderers.Add(lr);
      }
    }

    // Lights, sonar and mining relays get an extra line, which IsPlaceableObjectInRangeOfOthers
    // points at the source in range.
    if (building.lightModule != null || building.sonarModule != null || building.miningRelayModule != null)
    {
      GameObject line = Instantiate(tunnelPreviewLineRendererPrefab, building.transform, false);
      line.transform.position = building.buildingFootprintCollider.transform.position;

      lightLineRenderer = line.GetComponent<LineRenderer>();
    }
  }

  /// <summary>
  /// Updates the Line renderer positions for predictive refund calculations
  /// </summary>
  private void UpdateTunnelPreview()
  {
    // Nothing to do when no exit lines exist. Otherwise the lines follow the rotated connection
    // points.
    if (previewLineRenderers.Count > 0)
    {
      for (int i = 0; i < buildingModule.tunnelConnections.Count; i++)
      {
        if (buildingModule.tunnelConnections[i].octagonConnectionType.HasFlag(OctagonConnectionTypes.Tunnel))
        {
          LineRenderer lr = previewLineRenderers[i];
          lr.gameObject.transform.position = buildingModule.buildingFootprintCollider.transform.position + (Vector3)buildingModule.tunnelConnections[i].pos;

          //Line renderers start at the center for some odd reason, so the calculation is needed to 
          Vector3[] pos = { 2 * (Vector3)buildingModule.tunnelConnections[i].dirVector, lineRendererLength * (Vector3)buildingModule.tunnelConnections[i].dirVector };
          lr.SetPositions(pos);
        }
      }

      // Alignment colours are recomputed at the end of the next RaycastTerrain.
      performAlignmentCheck = true;
    }
  }

  /// <summary>
  /// Destroys the line preview renderers after building has been placed
  /// </summary>
  private void DestroyTunnelLinePreview()
  {
    // Entries may already be destroyed along with their building; Unity's null comparison catches
    // those.
    for (int i = 0; i < previewLineRenderers.Count; i++)
    {
      if (previewLineRenderers[i] != null)
      {
        Destroy(previewLineRenderers[i].gameObject);
      }
    }

    if (lightLineRenderer)
    {
      Destroy(lightLineRenderer.gameObject);
    }

    // Cleared so the next preview's lines start at index 0.
    previewLineRenderers.Clear();
  }
  #endregion

  #region Functions
  /// <summary>
  /// The demolition cast requires currentSelectedSonarTowerModule to be a DefensiveTowerModule and
  /// throws otherwise.
  /// </summary>
  private void BuildingStartFunctionality()
  {
    //When building first selected
    if (currentBuildingType == BuildingTypesEnum.ConnectingTunnel)
    {
      lensController.ToggleTunnelValidPlacementLens(true, pathController.lensController.tunnelOctagonConnectionType);
    }
    else if (currentBuildingType == BuildingTypesEnum.PowerLine)
    {
      terrainGridHandler.SetGridMaterialFloat("_PowerGridActive", 1);
    }
    else
    {
      lensController.ToggleTunnelValidPlacementLens(true, OctagonConnectionTypes.BuildingModule);
    }

    if (buildingModule.sonarModule)
    {
      buildingModule.sonarModule.parentSonarTowerModule = currentSelectedSonarTowerModule;
      buildingModule.sonarModule.sonarScanType = currentSelectedSonarTowerModule.sonarScanType;
      //Allows the overlay to display boverlapbox sizing
      placingSonarBeacon = true;
    }

    if (buildingModule.demolitionModule)
    {
      buildingModule.demolitionModule.parentSonarTowerModule = (DefensiveTowerModule)currentSelectedSonarTowerModule;
    }
  }

  /// <summary>
  /// The power grid overlay is cleared only when no placement is in progress, so callers set
  /// NoPlacement first when they want it off.
  /// </summary>
  public void SetTerrainGrid(bool active)
  {
    terrainCameraCulling.isTerrainGridActive = active;
    terrainCameraCulling.CheckTerrainInView();

    if (ObjectToPlaceState == ObjectToPlaceState.NoPlacement)
    {
      terrainGridHandler.SetGridMaterialFloat("_PowerGridActive", 0);
    }
  }

  private void DestroyBuilding(bool destroyAsInvalid)
  {
    Destroy(instantiatedObject);
    instantiatedObject = null;
  }

  /// <summary>
  /// Drops instantiatedObject without destroying it. With cancelObjectPlacement false, as in
  /// scripted spawns, nothing else changes.
  /// </summary>
  public void EndObjectPlacement(bool cancelObjectPlacement, BuildingModule buildingModule)
  {
    instantiatedObject = null;

    if (cancelObjectPlacement)
    {

      ObjectToPlaceState = ObjectToPlaceState.NoPlacement;
      mouseButtonPressed = false;
      isSnappingToPosition = false;
      DestroyTunnelLinePreview();

      if (SceneReferenceController.SR.menuController != null)
      {
        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.SetBuildingPlacementPanel(false);
      }

      if (SceneReferenceController.SR.menuController != null)
      {
        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.DeactiveMiningRelationInformationPanel();

      }
      if (SceneReferenceController.SR.menuController != null)
      {
        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.DeactiveMiningRelationInformationPanel();
      }


      // The tunnel lens stays on while a path is still being drawn.
      if (!pathController.isDrawingPath)
      {
        lensController.ToggleTunnelValidPlacementLens(false, pathController.lensController.tunnelOctagonConnectionType);
      }
      if (buildingModule.snapToResource)
      {
        lensController.SetBuildingsSnapObjectHighlight(buildingModule, false);
      }

      //Turn off whilst placing the beacon
      if (buildingModule.sonarModule)
      {
        placingSonarBeacon = false;
      }
    }
  }

  public void EndMoveBuilding()
  {
    // Copied before DestroyBuilding clears instantiatedObject. Only the position is copied.
    buildingToMove.transform.position = instantiatedObject.transform.position;
    DestroyBuilding(false);
    EndObjectPlacement(true, buildingModule);
    SetTerrainGrid(false);
    ObjectToPlaceState = ObjectToPlaceState.NoPlacement;
    mouseButtonPressed = false;
    isSnappingToPosition = false;
    instantiatedObject = null;
    DestroyTunnelLinePreview();

    if (SceneReferenceController.SR.menuController != null)
    {
      SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.SetBuildingPlacementPanel(false);
    }

    if (SceneReferenceController.SR.menuController != null)
    {
      SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.DeactiveMiningRelationInformationPanel();
    }

    if (SceneReferenceController.SR.menuController != null)
    {
      SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.DeactiveMiningRelationInformationPanel();
    }

    // Move components are told the move is finished after the preview is gone and before
    // buildingToMove is cleared.
    foreach (IMoveBuildingFunctionality component in buildingToMove.GetComponents<IMoveBuildingFunctionality>())
    {
      component.OnMoveBuildingComplete();
    }
    buildingToMove = null;
    buildingMoveFunctions = null;
  }

  #endregion

  #region UPDATING & PLACING PREVIEW BUILDING VISUALIZER

  /// <summary>
  /// Used to check if the building is placed within the mesh bounds of the terrain and
  /// to section the building accross the grid defensively when being placed
  /// </summary>
  private void LateUpdate()
  {
    // Status tags refresh every frame for a new building, not for a move preview.
    if (objectToPlaceState == ObjectToPlaceState.ObjectToPlace)
    {
      buildingModule.SetUpBuildingStatusTags();
    }

    if (ObjectToPlaceState == ObjectToPlaceState.Preview)
    {
      // Cached once per move. EndMoveBuilding and CancelBuildingPlacement clear it, so the next
      // move reads the new buildingToMove. buildingToMove must be set whenever the state is
      // Preview.
      if (buildingMoveFunctions == null)
      {
        buildingMoveFunctions = buildingToMove.GetComponents<IMoveBuildingFunctionality>();
      }

      for (int i = 0; i < buildingMoveFunctions.Length; i++)
      {
        buildingMoveFunctions[i].OnMoveUpdate();
      }
    }

    // Placing and moving share the tracking and release logic below. The building commits only on
    // release after mouseButtonPressed was set, and only if the last validity check passed.
    if (ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace ||
      ObjectToPlaceState == ObjectToPlaceState.Preview)
    {
      // Tracking stops while the button is held, so the preview stays put between press and
      // release.
      if (!mouseButtonPressed)
      {
        try
        {
          RaycastTerrain();
        }
        catch (Exception)
        {
        }
      }
      //Player must take their finger off the mouse button before they can trigger a second spawn of the building
      if (mouseButtonPressed && !Input.GetMouseButton(0) && isBuildingPlacementValid)
      {

        // PlaceBuilding leaves instantiatedObject in the world. EndObjectPlacement then only drops
        // the reference, so the former preview becomes the placed building.
        if (ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace)
        {
          PlaceBuilding(true, buildingModule, instantiatedObject);
          EndObjectPlacement(true, buildingModule);

          // Tunnels and power lines are not respawned. Every other type immediately spawns a fresh
          // preview of the same prefab so the player can keep placing.
          if (buildingModule.tunnelModule == null && buildingModule.powerLineModule == null)
          {
            SpawnGameObject(indexOfSelectedObjectInPrefabManagerList);

            // If SpawnGameObject could afford the new preview, buildingModule now points at that
            // preview; otherwise it still points at the building just placed. When that module
            // skips construction, its cost list is subtracted here one entry at a time.
            if (!buildingModule.buildingRequiresConstruction)
            {
              List<ResourceCapacity> buildingCostList =
                SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingModule.buildingType);

              for (int i = 0; i < buildingCostList.Count; i++)
              {
                SceneReferenceController.SR.resourceController
                  .AddResourceByIndex(-buildingCostList[i].amount, (int)buildingCostList[i].resourceType);
              }
            }
          }
          // Reads the same buildingModule reference as above, so the tutorial id comes from
          // whichever module that now is.
          tutorialPromptEvent?.Invoke(this, buildingModule.tutorialId);

        }
        else if (ObjectToPlaceState == ObjectToPlaceState.Preview)
        {
          MoveBuildingNewPosition(buildingToMove);
          EndMoveBuilding();
        }
      }

      else if (!Input.GetMouseButton(0) && mouseButtonPressed)
      {
        // A release while invalid clears the press so tracking resumes. Darkness is reported
        // before any other reason and ends the frame.
        mouseButtonPressed = false;
        //Audio for play on invalid placement
        soundEffectController.invalidBuildingPlacementAudio.Play();

        if (!buildingModule.canBePlacedInDarkness && !areaLightManager.CheckRangeForBuilding(buildingModule))
        {
          sceneReferenceController.menuController.menuControllerAlerts.AlertPanel(buildingPlacementInvalidMessage, OutcomePanels.Invalid);
          return;
        }

        if (!isBuildingPlacementValid)
        {
          if (buildingModule.buildingType == BuildingTypesEnum.MarineRestorator)
          {
            buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_MarineRestoratorPlacementInvalid");
          }
          sceneReferenceController.menuController.menuControllerAlerts.AlertPanel(buildingPlacementInvalidMessage, OutcomePanels.Invalid);
        }
      }
    }
  }

  /// <summary>
  /// Cancel the building being placed or moved
  /// </summary>
  public void CancelBuildingPlacement()
  {
    // Pre-placement effects are undone first, while the preview still exists.
    if (buildingModule != null)
    {
      foreach (IBuildingFunctions component in buildingModule.FunctionComponents)
      {
        component.OnCancelPrePlacement();
      }

      buildingModule.RemoveObjectStatusTag(((int)ObjectStatusTagType.MissingRequirements).ToString());
    }

    if (ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace ||
        ObjectToPlaceState == ObjectToPlaceState.Preview)
    {
      // Destroy takes effect at the end of the frame, so buildingModule stays readable by the
      // calls below and by BuildingSpecificPanelClosing.
      DestroyBuilding(false);
      EndObjectPlacement(true, buildingModule);
      // The grid stays visible while the power lens uses it.
      if (!SceneReferenceController.SR.lensController.powerLensActive) SetTerrainGrid(false);

      if (buildingModule.snapToResource)
      {
        lensController.SetBuildingsSnapObjectHighlight(buildingModule, false);
      }

      if (buildingToMove != null)
      {
        foreach (IMoveBuildingFunctionality component in buildingToMove.GetComponents<IMoveBuildingFunctionality>())
        {
          component.OnMoveBuildingCancel();
        }
      }

      //Make sure we don't move the object again
      buildingToMove = null;
      buildingMoveFunctions = null;
    }

    // Exceptions from the right-click handler are discarded so the camera and panel steps below
    // still run.
    try
    {
      clickController.Action_RightClickDown();
    }
    catch (Exception)
    {
    }

    SceneReferenceController.SR.cameraController.CameraFollowOff();
    BuildingSpecificPanelClosing();
  }

  private void BuildingSpecificPanelClosing()
  {
    //If the sonar beacon is cancelled the sonar tower module will be reset to 
    //top of the panel hierarchy
    if (buildingModule != null)
    {
      if (buildingModule.buildingType == BuildingTypesEnum.SonarBeacon)
      {
        // Cancelling a sonar beacon reselects its parent tower and reopens that tower's panel.
        // This needs parentSonarTowerModule, which BuildingStartFunctionality sets.
        BuildingModule sonarBuildingModule = buildingModule.sonarModule.parentSonarTowerModule.buildingModule;
        SceneReferenceController.SR.clickController.ClickedBuildingModule = buildingModule.sonarModule.parentSonarTowerModule.buildingModule;
        SceneReferenceController.SR.clickController.clickedObject = sonarBuildingModule;
        SceneReferenceController.SR.clickController.clickedObject.Select();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[0]);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SetActivePanel(0);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.OpenBuildingSpecificPanel(sonarBuildingModule);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SetActivePanelButton(0);

        //Set the update to be the building panel function
        SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.
          menuControllerClickableObject.UpdateClickedBuildingUI;
      }
    }
  }

  /// <summary>
  /// Cancel the drawing associated with placing tunnels or powerlines
  /// </summary>
  public void CancelDrawingPlacement()
  {
    if (ObjectToPlaceState == ObjectToPlaceState.ObjectToPlace)
    {
      DestroyBuilding(false);
      EndObjectPlacement(true,
        buildingModule); //End the placement and remove the game object - this has to be called before CancelDrawingPath
      SetTerrainGrid(false);
    }

    clickController.CancelPlacingPath();//This is called after as BuildingObjectCheck() will be called if the buildingModule is still there so doing this first and then nulling the buildingModule will help avoid exceptions and errors
    pathController.CancelDrawingPath();
  }

  /// <summary>
  /// Rotates the object clockwise by 90 degrees
  /// </summary>
  public void RotateBuildingClockwise()
  {
    GameObject localObject = buildingModule.buildingAssets;

    if (localObject != null)
    {
      if (buildingModule.canRotate)
      {
        // The Y angle is cast to int before stepping, so the stored angle is whole degrees.
        lockedYAngle = (int)(buildingModule.buildingAssets.transform.rotation.eulerAngles.y) - 90;
        targetlockedYAngle = (int)lockedYAngle;
        localObject.transform.position += rotationOffset;
        localObject.transform.rotation = Quaternion.Euler(localObject.transform.rotation.x, lockedYAngle, localObject.transform.rotation.z);
        rotationOffset *= -1;
        // Counted here and applied to the connection data by the call below, so the connections
        // turn in step with the model.
        clockwiseRotations++;

        UpdateTunnelConnectionsRotation(buildingModule);
        // Moves the exit lines to the rotated connection points and requests an alignment refresh.
        UpdateTunnelPreview();
      }
    }
  }

  /// <summary>
  /// Rotates the object anticlockwise by 90 degrees
  /// </summary>
  public void RotateBuildingAntiClockwise()
  {
    GameObject localObject = buildingModule.buildingAssets;

    if (localObject != null)
    {
      if (buildingModule.canRotate)
      {
        lockedYAngle = (int)(buildingModule.buildingAssets.transform.rotation.eulerAngles.y) + 90;
        targetlockedYAngle = (int)lockedYAngle;
        localObject.transform.position += rotationOffset;
        localObject.transform.rotation = Quaternion.Euler(localObject.transform.rotation.x, lockedYAngle, localObject.transform.rotation.z);
        rotationOffset *= -1;
        antiClockwiseRotations++;

        UpdateTunnelConnectionsRotation(buildingModule);
        UpdateTunnelPreview();
      }
    }
  }

  /// <summary>
  /// Updates building module tunnelconnections by the number of rotations performed
  /// </summary>
  private void UpdateTunnelConnectionsRotation(BuildingModule buildingModule)
  {
    // update tunnel connections and rotations in terms of number of 90 degree rotations performed by player
    for (int i = 0; i < buildingModule.tunnelConnections.Count; i++)
    {
      // The counters are consumed here and reset to 0 at the end. Callers raise clockwiseRotations
      // or antiClockwiseRotations just before calling, so each turn reaches pos, dirVector, offset
      // and the footprint exactly once.
      TunnelConnection tc = buildingModule.tunnelConnections[i];

      if (clockwiseRotations > 0)
      {
        for (int j = 0; j < clockwiseRotations; j++)
        {
          //Rotates the tunnel connections array clockwise around the center of the collider
          tc.pos = RotateVector3(tc.pos, true);
          tc.dirVector = RotateVector3(tc.dirVector, true);
          tc.offset = RotateVector3(tc.offset, true);
        }
      }
      if (antiClockwiseRotations > 0)
      {
        for (int j = 0; j < antiClockwiseRotations; j++)
        {
          //Rotates the tunnel connections array anti-clockwise around the center of the collider
          tc.pos = RotateVector3(tc.pos, false);
          tc.dirVector = RotateVector3(tc.dirVector, false);
          tc.offset = RotateVector3(tc.offset, false);
        }
      }
    }

    // The footprint turns the same number of steps as the connections, so grid checks match the
    // rotated model.
    if (clockwiseRotations > 0)
    {
      if (buildingModule.footprint)
      {

        for (int j = 0; j < clockwiseRotations; j++)
        {
          buildingModule.footprint.Rotate(true);
        }
      }
    }
    if (antiClockwiseRotations > 0)
    {
      if (buildingModule.footprint)
      {
        for (int j = 0; j < antiClockwiseRotations; j++)
        {
          buildingModule.footprint.Rotate(false);
        }
      }
    }

    // Resetting here keeps a later call, such as the one in PlaceBuildingSharedFunctionality, from
    // turning the connections a second time.
    clockwiseRotations = 0;
    antiClockwiseRotations = 0;
  }


  /// <summary>
  /// direction true maps (x, y, z) to (-z, y, x), and false maps it to (z, y, -x). For example (1,
  /// 0, 0) becomes (0, 0, 1) with true and (0, 0, -1) with false, and one step each way returns the
  /// input. y is never changed.
  /// </summary>
  private Vector3 RotateVector3(Vector3 input, bool direction)
  {
    if (direction == false)
    {
      return new Vector3(input.z, input.y, -input.x);
    }
    else
    {
      // clockwise
      var x = input.x;
      return new Vector3(-input.z, input.y, x);
    }
  }
  #endregion


  #region HANDLING GRID MOVEMENT (4x4, 8x8, 16x6) SNAPPING TO TERRAIN AND FUTURE SNAP POINTS USING MOUSE INPUT

  public BuildingModule raycastHitBuildingModule;

  /// <summary>
  /// Ray cast a building
  /// </summary>
  private void RaycastTerrain()
  {
    // Three modes are tried in order: snapping to a building; snapping to a resource, habitat or
    // trench; or a direct connection. Afterwards, unless a snap target fixed the position, the
    // preview follows the terrain and the grid checks run.
    Ray ray = this.inputController.currentPrimaryRay;

    // Set once a connection or attachment slot has taken over positioning. This skips the terrain
    // height pass below.
    bool tunnelConnectionIsValid = false;

    if (buildingModule.snapToBuilding)
    {
      // Single ray for all buildings, so the power/tunnel snapping could be on the same ray.

      if (Physics.Raycast(ray, out buildingVolumeRaycastHit, 1000, buildingVolumeAndTerrainLayerMask))
      {
        var hitObject = buildingVolumeRaycastHit.collider.gameObject;
        Collider[] hitColliders = { };
        var currentTerrainPosition = GetCurrentTerrainPosition();

        // Tests whether the hit object's layer is one of the terrain layers.
        if (terrainLayerMask == (terrainLayerMask | (1 << hitObject.layer)))
        {
          if (buildingModule.childBuildingPrefab != null)
          {
            buildingModule.childBuildingPrefab.exteriorMeshes[0].gameObject.SetActive(true);
          }

          // OverlapBox takes half extents, so the box reaches two footprint widths plus 2 from the
          // cursor on each side. Footprint extents of 8 give a box 36 units wide and 16 units
          // tall.
          hitColliders = Physics.OverlapBox(currentTerrainPosition, new Vector3(buildingModule.buildingVolumeCollider.bounds.extents.x * 2f + 2f, 8f, buildingModule.buildingVolumeCollider.bounds.extents.z * 2f + 2f), Quaternion.identity, buildingVolumeLayerMask);
        }

        Collider selectedHitCollider;
        if (hitColliders.Length > 0)
        {
          // Picks the collider closest to the cursor's snapped square.
          float shortestDistance = 99999f;
          int shortestIndex = 0;
          for (int i = 0; i < hitColliders.Length; i++)
          {
            float d = Vector3.Distance(currentTerrainPosition, hitColliders[i].transform.position);
            if (d < shortestDistance)
            {
              shortestDistance = d;
              shortestIndex = i;
            }
          }

          selectedHitCollider = hitColliders[shortestIndex];
          var delta = hitColliders[0].transform.position - new Vector3(currentTerrainPosition.x, hitColliders[shortestIndex].transform.position.y, currentTerrainPosition.z);
          Physics.Raycast(new Vector3(currentTerrainPosition.x - delta.x, hitColliders[shortestIndex].transform.position.y, currentTerrainPosition.z - delta.z), delta * 2f, out buildingVolumeRaycastHit, delta.magnitude * 2f, buildingVolumeLayerMask);
          Debug.DrawRay(new Vector3(currentTerrainPosition.x - delta.x, hitColliders[shortestIndex].transform.position.y, currentTerrainPosition.z - delta.z), delta * 2f, Color.yellow, 2f);
        }
        else
        {
          selectedHitCollider = buildingVolumeRaycastHit.collider;
        }


        // Left null when the ray hit plain terrain with no building nearby.
        BuildingModule hitBuildingModule = selectedHitCollider.gameObject.GetComponentInParent<BuildingModule>();
        raycastHitBuildingModule = hitBuildingModule;

        Vector3 buildingPos;
        bool isValid = false; // returns true if an empty connection has been found on hitbuilding. 

        if (hitBuildingModule != null)
        {
          selectedTransform = hitBuildingModule.transform;
          if (currentBuildingType == BuildingTypesEnum.ConnectingTunnel)
          {
            isBuildingPlacementValid = true; // is true if there is a valid connection point position (not needed as isValid is used for positioning purposes)
            currentSnappingBuildingModule = hitBuildingModule;

            Vector3 snappingBuildingModulePosition = currentSnappingBuildingModule.buildingAssets.transform.localPosition;

            if (currentBuildingType == BuildingTypesEnum.ConnectingTunnel && currentSnappingBuildingModule.canConnectTunnels || currentBuildingType != BuildingTypesEnum.ConnectingTunnel)
            {
              tunnelConnectionIsValid = true;

              terrainGridHandler.SetGridMaterialVector("_ObjPos", buildingModule.childBuildingPrefab.transform.position);

              //If the player is trying to build a tunnel off another tunnel then override the normal algorithm and just allow placement for now - refine later into a more generic function
              if (hitBuildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel || currentBuildingType == BuildingTypesEnum.ConnectingTunnel || currentBuildingType == BuildingTypesEnum.PowerLine)
              {
                Vector3 terrainOffset = currentSnappingBuildingModule.buildingAssets.transform.position - new Vector3(snappingBuildingModulePosition.x, 0, snappingBuildingModulePosition.z);
                // Picks the free exit nearest the mouse ray and stores its index in
                // tunnelConnectionIndex, which PlaceBuilding passes to StartTunnelPlacement.
                buildingPos = GetBuildingEdgePositionFromFaceWithOffset(hitBuildingModule, ref isValid, ray.direction, false, tunnelOctagonConnection);

                // draws tunnel if is connecting-tunnel
                // else - transition building placement in place of an existing connection-tunnel
                if (hitBuildingModule.buildingType != BuildingTypesEnum.ConnectingTunnel)
                {
                  instantiatedObject.transform.position = buildingPos;
                  buildingModule.childBuildingPrefab.exteriorMeshes[0].gameObject.SetActive(true);
                }
                else
                {
                  instantiatedObject.transform.position = buildingPos;

                  hitBuildingModule.tunnelConnectionModule.SelectionHighlight(true);

                  // deactivate micro tunnel mesh if not on top of an existing tunnel
                  buildingModule.childBuildingPrefab.exteriorMeshes[0].gameObject.SetActive(false);
                }
              }

              // binary check whether there are tunnel spots avaliable. 
              if (!isValid)
              {
                // isValid false means the hit building has no free, unblocked exit of the tunnel
                // connection type.
                isBuildingPlacementValid = false;
                buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_AlertNoValidConnectionPointsText");
                buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
                if (buildingModule.tunnelModule)
                {
                  buildingModule.tunnelModule.tunnelVisualRepresentationMeshRenderer.material = tunnelGlassMaterial;
                }
              }
              else
              {
                isBuildingPlacementValid = true;
                buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;
                if (buildingModule.tunnelModule)
                {
                  buildingModule.tunnelModule.tunnelVisualRepresentationMeshRenderer.material = tunnelValidPlacementMaterial;
                }
              }

              terrainGridHandler.SetGridMaterialVector("_ObjPos", instantiatedObject.transform.position);

              if (isBuildingPlacementValid)
              {
                // A valid connection still needs a light in range.
                isBuildingPlacementValid = CheckLightRangeForObject();
              }

              // Hide line renderers as player has found a building to connect to - need a better more general way to do this rather than checking this again
              else if (lightLineRenderer != null)
              {
                lightLineRenderer.gameObject.SetActive(false);
              }

              if (!isBuildingPlacementValid)
              {
                buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
              }
            }
          }
          else if (researchModuleTypes.Contains(currentBuildingType))
          {
            currentSnappingBuildingModule = hitBuildingModule;
            if (hitBuildingModule.researchModule != null)
            {
              // The first empty attachment slot supplies both position and rotation.
              if (hitBuildingModule.researchModule.IsModulePlacementValid(buildingModule.attachmentModuleBuilding))
              {
                instantiatedObject.transform.position = hitBuildingModule.researchModule.attachmentSlots[hitBuildingModule.researchModule.GetEmptyAttachmentSlot()].snapPoint.transform.position;
                buildingModule.buildingAssets.transform.rotation = hitBuildingModule.researchModule.attachmentSlots[hitBuildingModule.researchModule.GetEmptyAttachmentSlot()].snapPoint.transform.rotation;
                isBuildingPlacementValid = true;
                buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;
                tunnelConnectionIsValid = true;
              }
              else
              {
                isBuildingPlacementValid = false;
                buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
                buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
              }
            }
            else
            {
              isBuildingPlacementValid = false;
              buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
              buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
            }
          }
          else if (currentBuildingType == BuildingTypesEnum.UVAttachmentModule)
          {
            currentSnappingBuildingModule = hitBuildingModule;
            if (hitBuildingModule.lightModule != null && (hitBuildingModule.buildingType == BuildingTypesEnum.HalogenLight || hitBuildingModule.buildingType == BuildingTypesEnum.IncandescentLight))
            {
              if (hitBuildingModule.lightModule.IsModulePlacementValid())
              {
                instantiatedObject.transform.position = hitBuildingModule.lightModule.attachmentSlot.snapPoint.transform.position;
                buildingModule.buildingAssets.transform.rotation = hitBuildingModule.lightModule.attachmentSlot.snapPoint.transform.rotation;
                isBuildingPlacementValid = true;
                buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;
                tunnelConnectionIsValid = true;
              }
              else
              {
                isBuildingPlacementValid = false;
                buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
                buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
              }
            }
            else
            {
              isBuildingPlacementValid = false;
              buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
              buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
            }
          }
          else if ((currentBuildingType == BuildingTypesEnum.OilRefinery))
          {
            currentSnappingBuildingModule = hitBuildingModule;
            // Called for its side effects only: it records tunnelConnectionIndex and isValid for
            // the hit building.
            buildingPos = GetBuildingEdgePositionFromFaceWithOffset(hitBuildingModule, ref isValid, ray.direction, false, buildingModuleOctagonConnection);

            if (hitBuildingModule.oilWellModule != null)
            {
              if (hitBuildingModule.oilWellModule.IsModulePlacementValid())
              {
                instantiatedObject.transform.position = hitBuildingModule.oilWellModule.oilRefinerySnapGameObjects[hitBuildingModule.oilWellModule.GetNextSlotIndex()].transform.position;
                buildingModule.buildingAssets.transform.rotation = hitBuildingModule.oilWellModule.oilRefinerySnapGameObjects[hitBuildingModule.oilWellModule.GetNextSlotIndex()].transform.rotation;
                isBuildingPlacementValid = true;
                buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;
                tunnelConnectionIsValid = true;
              }
              else
              {
                isBuildingPlacementValid = false;
                buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
                buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
              }
            }
            else
            {
              isBuildingPlacementValid = false;
              buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
              buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
            }
          }
          else if ((currentBuildingType == BuildingTypesEnum.OilWell))
          {
            currentSnappingBuildingModule = hitBuildingModule;
            buildingPos = GetBuildingEdgePositionFromFaceWithOffset(hitBuildingModule, ref isValid, ray.direction, false, buildingModuleOctagonConnection);

            if (hitBuildingModule.oilThumperModule != null)
            {
              if (hitBuildingModule.oilThumperModule.IsModulePlacementValid())
              {
                instantiatedObject.transform.position = hitBuildingModule.oilThumperModule.oilWellSnapGameObjects[hitBuildingModule.oilThumperModule.GetNextSlotIndex()].transform.position;
                isBuildingPlacementValid = true;
                buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;
                tunnelConnectionIsValid = true;
              }
              else
              {
                isBuildingPlacementValid = false;
                buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
                buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
              }
            }
            else
            {
              isBuildingPlacementValid = false;
              buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
              buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
            }
          }
          else
          {
            buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
          }
        }
        else
        {
          //If we haven't hit a building module then just mark it as invalid
          buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;

          selectedTransform = null;
        }

        // A tunnel with no free exit keeps the glass material instead of the valid one.
        if (!isValid && buildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
          buildingModule.tunnelModule.tunnelVisualRepresentationMeshRenderer.material = tunnelGlassMaterial;
        }

      }


    }
    // Marine Tunnel checker for the marine tunnel bisector tower
    else if (buildingModule.snapToResource)
    {

      // The radius is the footprint half width plus 5, so extents of 12 search 17 units around the
      // cursor.
      Collider[] sliderColliders = Physics.OverlapSphere(GetCurrentTerrainPosition(), buildingModule.buildingFootprintCollider.bounds.extents.x + 5, snapToLayerMask);

      //Snaps me to a resource and an outputpoint- VERY HACKY
      if (sliderColliders.Length > 0)
      {
        // The target is chosen once and kept. firstPassSnap goes back to true only at the end of
        // this method when placement turns invalid, and then the next frame searches again.
        if (firstPassSnap)
        {
          firstPassSnap = false;

          previousSnappedResource = null;
          previousSnappedHabitat = null;
          previousSnappedTrench = null;

          // Resources and habitats stop at the first collider that carries one. Trenches keep
          // looping, so the last collider decides. Every trench collider on snapToLayerMask needs
          // a SnapPoint component.
          for (int i = 0; i < sliderColliders.Length; i++)
          {
            //Another super hacky solution to determine what it is being clicked on
            if (buildingModule.snapToType == SnapToType.Resource)
            {
              previousSnappedResource = sliderColliders[i].gameObject.GetComponentInParent<Resource>();
              previousSnappedObject = sliderColliders[i].gameObject.GetComponentInParent<ClickableObject>();

              if (previousSnappedResource != null)
              {
                break;
              }
            }
            else if (buildingModule.snapToType == SnapToType.Habitat)
            {
              previousSnappedHabitat = sliderColliders[i].gameObject.GetComponentInParent<Habitat>();
              previousSnappedObject = sliderColliders[i].gameObject.GetComponentInParent<ClickableObject>();

              if (previousSnappedHabitat != null)
              {
                break;
              }
            }
            else if (buildingModule.snapToType == SnapToType.Trench)
            {
              previousSnappedTrench = sliderColliders[i].gameObject.GetComponentInParent<PointOfInterest>();
              snapPoint = sliderColliders[i].gameObject.GetComponent<SnapPoint>().cachedSaveData;
              previousSnappedObject = sliderColliders[i].gameObject.GetComponentInParent<ClickableObject>();

              if (previousSnappedTrench != null)
              {
                objectSnapTransform = sliderColliders[i].gameObject.transform;
              }
            }
          }

          //check to see if the tidal turbine is near any component of the given tidal source
          if (previousSnappedResource != null && !previousSnappedResource.hasSnappedBuilding || (previousSnappedHabitat != null && !previousSnappedHabitat.hasSnappedBuilding || previousSnappedTrench != null && !previousSnappedTrench.hasSnappedBuilding && snapPoint != null && !snapPoint.Occupied))
          {
            // A target counts only if it is free. That means a resource or habitat with no snapped
            // building, or a trench with none whose snap point is unoccupied. An unlit target is
            // always invalid.
            if (!previousSnappedObject.Lit)
            {
              isBuildingPlacementValid = false;
            }
            else if (previousSnappedResource != null)
            {
              if (buildingModule.productionModule != null)
              {
                if (buildingModule.productionModule.resourcesToMine.Contains(previousSnappedResource.resourceType))
                {
                  //If this is a Tidal Turbine, adjust the orientation to fit the model
                  if (buildingModule.buildingType == BuildingTypesEnum.HydroTurbine)
                  {
                    SetTidalTurbineRot();
                  }

                  isSnappingToPosition = true;
                  objectSnapTransform = previousSnappedResource.transform;
                  isBuildingPlacementValid = true;
                  if (previousSnappedResource.resourceParticleSystem)
                  {
                    previousSnappedResource.resourceParticleSystem.startLifetime = 1;
                  }
                }
                else
                {
                  isBuildingPlacementValid = false;
                }
              }
              else
              {
                isBuildingPlacementValid = false;
              }
            }
            else if (previousSnappedHabitat != null)
            {
              if (buildingModule.powerGeneratorModule != null || buildingModule.genomeHuntingModule != null || (buildingModule.productionModule != null && buildingModule.productionModule.requiresHabitat))
              {
                isSnappingToPosition = true;
                objectSnapTransform = previousSnappedHabitat.transform;
                isBuildingPlacementValid = true;
                // The habitat and the building are linked while the building is still a preview.
                buildingModule.snappedHabitat = previousSnappedHabitat;
                buildingModule.snappedHabitat.snappedBuildingModule = buildingModule;

                //check if building has checker functionality and if so present what ever it checks for
                if (buildingModule.genomeHuntingModule != null)
                {
                  isBuildingPlacementValid = buildingModule.genomeHuntingModule.SnapValidationCheck(buildingModule.snappedHabitat);
                  if (!isBuildingPlacementValid)
                  {
                    buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_AdvancedFaunaTrapRequired");
                  }
                }
              }
              else
              {
                isBuildingPlacementValid = false;
              }
            }
            else if (previousSnappedTrench != null) // if statement for POI 
            {
              // check for production module and such must go here
              if (buildingModule.powerGeneratorModule != null || buildingModule.genomeHuntingModule != null || (buildingModule.genomeProductionModule != null && buildingModule.genomeProductionModule.requiresTrench))
              {
                isSnappingToPosition = true;
                isBuildingPlacementValid = true;
                buildingModule.snappedPointOfInterest = previousSnappedTrench;

                // Turns are counted from the rounded difference. A snap yaw of 270 against a
                // building yaw of 0 gives 3 anticlockwise steps, and -90 gives 1 clockwise step.
                // The assets then copy the snap rotation directly, and the counts only turn the
                // connection data and footprint.
                float rotationOffSet = objectSnapTransform.rotation.eulerAngles.y - buildingModule.buildingAssets.transform.rotation.eulerAngles.y;
                rotationOffSet = Mathf.RoundToInt(rotationOffSet);
                if (rotationOffSet > 0)
                {
                  antiClockwiseRotations = (int)(rotationOffSet / 90);
                }
                else
                {
                  clockwiseRotations = (int)(Math.Abs(rotationOffSet) / 90);
                }

                buildingModule.buildingAssets.transform.rotation = objectSnapTransform.rotation;
                UpdateTunnelConnectionsRotation(buildingModule);
                UpdateTunnelPreview();
              }
              else
              {
                isBuildingPlacementValid = false;
              }
            }
            else
            {
              isBuildingPlacementValid = false;
            }
          }
          else
          {
            isBuildingPlacementValid = false;
          }
        }
      }
      else
      {
        // Nothing is near the cursor, so snapping ends and placement is invalid.
        isSnappingToPosition = false; //Reset snapping if the player does not hit a snap to component so the object is only snapped while in snapping mode

        buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;

        isBuildingPlacementValid = false;

        //hack to provide error message to player when trying to build over hydrothermal vents without a hydrovent snappingsnap
        if (currentBuildingType == BuildingTypesEnum.HydroThermalGenerator)
        {
          buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_AlertHydroThermalMustBePlacedOnVentText");
        }
        else if (currentBuildingType == BuildingTypesEnum.HydroThermalGenerator)
        {
          buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_AlertConcreteExtractorMustBePlacedOnConcreteText");
        }

      }
    }
    // Building checker for the tunnel connection blocks and the research modules - has a spherecasting component
    else if (buildingModule.directConnectionToBuildingRequired)
    {
      // Markers are reset before the check so only this frame's matches stay coloured.
      lensController.ResetAllTCMarkers(instantiatedObject.transform.position.y);
      // Targets must line up within 1 unit of square position.
      BuildingModule targetBuilding = AlignmentValidityCheck(lineRendererLength, 1f, buildingModule.directConnectionToBuildingTypes);
      if (targetBuilding != null)
      {
        // temp to remove extra attached modules awaiting openmodulebay function
        AttachmentBase attachmentBase = buildingModule.GetComponent<AttachmentBase>();

        // A unique module is refused when the target already has an attachment of a matching type.
        if (buildingModule.isUniqueModule && attachmentBase != null && BuildingModuleHasAttachment(targetBuilding, attachmentBase.GetType()))
        {
          isBuildingPlacementValid = false;
          buildingPlacementInvalidMessage = "Building already has this module";
          buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
        }
        else
        {
          isBuildingPlacementValid = true;
          buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;

          // store reference for building module connection on previously found connection position
          currentSnappingBuildingModule = targetBuilding;
        }
      }
      else
      {
        isBuildingPlacementValid = false;

        if (buildingModule.directConnectionToBuildingTypes.Count == 1)
        {
          buildingPlacementInvalidMessage = "Building must be attached to a " + buildingModule.directConnectionToBuildingTypes[0].ToString();
        }
        else
        {
          buildingPlacementInvalidMessage = "Invalid building";
        }

        buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
      }

      // Clears any earlier request, so the unfiltered AlignmentCheck below runs only if the height
      // pass raises it again.
      performAlignmentCheck = false;
    }

    if (isBuildingPlacementValid == false)
    {
      // The next frame rescans for snap targets.
      firstPassSnap = true; //Used to reset hydroThermal snapping to end the building placement faster
    }

    //Always update the building height when the player moves their mouse
    if (!tunnelConnectionIsValid)
    {
      if (Physics.Raycast(ray, out RaycastHit rayHit2, 1000, terrainLayerMask))
      {
        // Power lines follow raw terrain height, snapped buildings take the square of their snap
        // target, and everything else takes the cursor's square. Grid validity is checked after
        // the height is set.
        if (buildingModule.powerLineModule)
        {
          instantiatedObject.transform.position = GetCurrentTerrainPosition();
          instantiatedObject.transform.position = SetObjectHeight(buildingModule, instantiatedObject, false);
        }
        else if (isSnappingToPosition)
        {
          //If the building module wants to snap interiors to its snap points, then we-
          instantiatedObject.transform.position = GetCurrentTerrainPositionSnapping(objectSnapTransform.position);
          instantiatedObject.transform.position = SetObjectHeight(buildingModule, instantiatedObject);
        }
        else
        {
          //By default, snap the building to the grid
          instantiatedObject.transform.position = GetCurrentTerrainPosition();
          instantiatedObject.transform.position = SetObjectHeight(buildingModule, instantiatedObject);
        }
        CheckValidGridSquares(buildingModule.buildingFootprintCollider.bounds, buildingModule.buildingAssets, 0);
      }
    }

    // Set when the cursor enters a new square or the exits rotate.
    if (performAlignmentCheck == true)
    {
      lensController.ResetAllTCMarkers(instantiatedObject.transform.position.y);
      AlignmentCheck(lineRendererLength);

      performAlignmentCheck = false;
    }
  }

  /// <summary>
  /// The euler Y is compared exactly with 90 and 180. Any other yaw, including 270, leaves the
  /// turbine at identity.
  /// </summary>
  private void SetTidalTurbineRot()
  {
    Vector3 tempRot = previousSnappedResource.transform.rotation.eulerAngles;

    Quaternion turbRot = Quaternion.identity;
    if (tempRot.y == 90f)
    {
      turbRot = Quaternion.Euler(new Vector3(0, 90, 0));
    }
    else if (tempRot.y == 180)
    {
      turbRot = Quaternion.Euler(new Vector3(0, -180, 0));
    }
    buildingModule.buildingAssets.transform.rotation = turbRot;
  }

  /// <returns> whether the building module has the specified attachment type </returns>
  private bool BuildingModuleHasAttachment(BuildingModule building, Type attachmentType)
  {
    // Null entries are skipped. IsAssignableFrom returns true when an existing module's type
    // equals the requested type or is a base of it. So an existing Base blocks a Derived, but an
    // existing Derived does not block a Base.
    foreach (AttachmentBase attachmentModule in building.attachmentModules)
    {
      if (attachmentModule == null) continue;
      if (attachmentModule.GetType().IsAssignableFrom(attachmentType))
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Check if the player is within range of a light and sets the building snap to the nearest snap able building
  /// </summary>
  /// <returns></returns>
  public bool CheckLightRangeForObject()
  {
    // The global darkness flag overrides every rule below.
    if (placeBuildingsInDarkness)
      return true;

    // Buildings that need light must be inside an area light's range, unless developer mode allows
    // darkness. Buildings that may sit in darkness must instead reach a source of their own kind.
    if (!buildingModule.canBePlacedInDarkness)
    {
      // If the player is not within the range of the area light or is not in developer mode
      if (!areaLightManager.CheckRangeForBuilding(buildingModule) && !DeveloperMode.DM.placeInDarkness)
      {
        return false;
      }
      return true;
    }
    else
    {
      // Lights must chain: the new light's range plus an existing functional light's range must
      // cover the distance between them. A new range of 20 and an existing 30 accept up to 50
      // units.
      if (buildingModule.lightModule != null)
      {
        List<float> allLightRanges = areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(
          x => x.lightModule.GetLightRange()).ToList();
        List<Vector3> allLightPositions = areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(
          x => x.transform.position).ToList();
        float currentLightRange = buildingModule.lightModule.GetLightRange(); //Get the range of the light we are placing

        return IsPlaceableObjectInRangeOfOthers(instantiatedObject.transform.position,
          currentLightRange, allLightPositions, allLightRanges,
          lightLineRenderer);
      }
      else if (buildingModule.sonarModule != null || buildingModule.demolitionModule != null)
      {
        // A beacon or demolition charge adds no range of its own, so it must lie within the
        // selected tower's launch range.
        List<float> sonarBeaconAOERanges = new() { currentSelectedSonarTowerModule.maxSonarBeaconLaunchRange };
        List<Vector3> sonarBeaconPositions = new() { currentSelectedSonarTowerModule.transform.position };
        float defaultRange = 0;

        return IsPlaceableObjectInRangeOfOthers(instantiatedObject.transform.position,
          defaultRange, sonarBeaconPositions, sonarBeaconAOERanges,
          lightLineRenderer);
      }
      else if (buildingModule.miningRelayModule != null)
      {
        List<float> allLightRanges = areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(
          x => x.lightModule.GetLightRange()).ToList();
        List<Vector3> allLightPositions = areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(
          x => x.transform.position).ToList();
        // Mining relays reach existing lights with their own darkness placement range.
        float currentLightRange = buildingModule.miningRelayModule.darknessPlacementRange; //Get the range of the light we are placing

        return IsPlaceableObjectInRangeOfOthers(instantiatedObject.transform.position,
          currentLightRange, allLightPositions, allLightRanges,
          lightLineRenderer);
      }

      // Any other darkness-capable building is always accepted.
      return true;
    }
  }

  /// <summary>
  /// Checks the terrain bounds of the terrain grid the player is currently in to see if they are able to build the building there based on the rules 
  /// defined within the grid.
  /// </summary>
  private bool CheckCurrentGridSquareBiome()
  {
    // An index of -1 counts as false. The result is true only for a volcanic biome;
    // GetCurrentBiomeType below also requires the biome to be discovered.
    int nearestBiomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(buildingModule.transform.position, 200);

    if (nearestBiomeIndex == -1)
    {
      return false;
    }

    Biome usedBiome = SceneReferenceController.SR.biomeController.generatedBiomes[nearestBiomeIndex];

    if (usedBiome.biomeType == BiomeTypes.Volcanic)
    {
      return true;
    }

    return false;
  }

  public bool GetCurrentBiomeType()
  {
    int nearestBiomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(buildingModule.transform.position, 200);

    if (nearestBiomeIndex == -1)
    {
      return false;
    }

    Biome usedBiome = SceneReferenceController.SR.biomeController.generatedBiomes[nearestBiomeIndex];

    if (usedBiome.biomeType == BiomeTypes.Volcanic && usedBiome.BiomeDiscovered)
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Uses predefined buildings debounding box to use as an overlap box to check if the building is within a valid building zone also checks if the building is not 
  /// within an area where a building already exists
  /// </summary>
  /// <param name="bounds"></param>
  /// <param name="instantiatedGameObject"></param>
  /// <returns></returns>
  private bool CheckValidGridSquares(Bounds bounds, GameObject instantiatedGameObject, int offset)
  {
    // Each later check runs only while the result is still valid, so the message comes from the
    // first failure.
    if (!buildingModule.mustBeSnappedToBuilding)
    {
      Ray ray = this.inputController.currentPrimaryRay;
      Vector3 rayHitPosition = new Vector3(0f, 0f, 0f);
      RaycastHit rayHit;
      if (Physics.Raycast(ray, out rayHit, 1000, terrainLayerMask))
      {
        rayHitPosition = rayHit.point;
      }

      // perform check for other buildings if does not snap with a resource
      if (!buildingModule.snapToResource && !buildingModule.snapToBuilding)
      {
        // Snapping buildings skip the footprint tests and keep the result from RaycastTerrain.
        // Power lines, sonar and demolition use the power texture, direct-connection buildings and
        // elevators use the direct texture, and everything else uses the main texture.
        if (buildingModule.powerLineModule != null || buildingModule.sonarModule != null || buildingModule.demolitionModule)
        {
          isBuildingPlacementValid = terrainGridHandler.CheckValidByFootprint(instantiatedGameObject.transform.position, bounds, offset, terrainGridHandler.texPower,
            terrainGridHandler.invalidPowerlineGridColours, null, buildingModule.footprint);
        }

        //then if it's a default building or bouy that places on other buildings only check for direct grid and not the main grid - hacky but hope it works out
        else if (buildingModule.directConnectionToBuildingRequired || buildingModule.buildingType == BuildingTypesEnum.Elevator)
        {
          // Elevators start valid here, and only the direct-grid test can reject them.
          if (buildingModule.buildingType == BuildingTypesEnum.Elevator)
          {
            isBuildingPlacementValid = true;
          }

          if (terrainGridHandler.CheckValidByFootprint(instantiatedGameObject.transform.position, bounds, offset, terrainGridHandler.texMain,
            terrainGridHandler.invalidDirectGridColours, null, buildingModule.footprint) == false)
          {
            isBuildingPlacementValid = false;
          }
        }
        else
        {
          isBuildingPlacementValid = terrainGridHandler.CheckValidByFootprint(instantiatedGameObject.transform.position, bounds, offset,
            terrainGridHandler.texMain,
            terrainGridHandler.invalidMainGridColours, null, buildingModule.footprint);
        }
      }

      // Light range is checked after the footprint tests. Only lights and sonar get the
      // out-of-range message.
      if (isBuildingPlacementValid == true)
      {
        if (!CheckLightRangeForObject())
        {
          isBuildingPlacementValid = false;
          if (buildingModule.lightModule != null ||
              buildingModule.sonarModule != null)
          {
            buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_AlertOutOfTowerRange");
          }
        }
      }
      //If the building is in an invalid position, this function will manage the turning off of the line renderers
      else if (lightLineRenderer != null)
      {
        lightLineRenderer.gameObject.SetActive(false);
      }


      if (isBuildingPlacementValid == true)
      {
        if (buildingModule.sonarModule == null && buildingModule.demolitionModule == null)
        {
          // Sonar and demolition skip the anomaly texture test.
          isBuildingPlacementValid = terrainGridHandler.CheckValidByFootprint(instantiatedGameObject.transform.position, bounds, offset, terrainGridHandler.texAnomaly,
            terrainGridHandler.invalidAnomalyGridColour, null, buildingModule.footprint);
        }
      }

      if (isBuildingPlacementValid == true)
      {
        foreach (IBuildingFunctions component in buildingModule.FunctionComponents)
        {
          // Each component overwrites the result and the loop stops at the first failure, so
          // placement is valid only if every component passes.
          ValidityResponse valid = component.OnValidityCheck();
          isBuildingPlacementValid = valid.Valid;
          if (!valid.Valid)
          {
            buildingPlacementInvalidMessage = valid.Message;
            break;
          }
        }
      }

      if (isBuildingPlacementValid == true)
      {
        // While the advisor is placing a light, lights within 25 units of the central hub are
        // refused.
        if (advisorController.IsPlacingLight() && buildingModule.buildingType == BuildingTypesEnum.IncandescentLight ||
            advisorController.IsPlacingLight() && buildingModule.buildingType == BuildingTypesEnum.HalogenLight)
        {
          if (Vector3.Distance(instantiatedGameObject.transform.position, buildingManager.centralHubModule.transform.position) > 25.0f)
          {
            isBuildingPlacementValid = true;
          }
          else
          {
            isBuildingPlacementValid = false;
          }
        }
      }

      //Red or green boundaries on-screen, sets the building to be placed or not here

      if (isBuildingPlacementValid == true)
      {
        buildingPlacementValidCheckMaterial.color = buildingPlacementAreaValidColor;
      }
      else
      {
        buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
        if (buildingModule.buildingType == BuildingTypesEnum.PowerLine)
        {
          buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_PowerLineMustBeConnectedToGridOrLineText");
        }
      }
    }
    else
    {
      // Buildings that must snap to another building are never valid through the grid path.
      isBuildingPlacementValid = false;

      if (buildingModule.attachmentModules.Count < 0)
      {
        buildingPlacementInvalidMessage = Assets.SimpleLocalization.LocalizationManager.Localize("_BuildingModuleMustBeConnectedToStackText");
      }

      buildingPlacementValidCheckMaterial.color = builidngPlacementAreaInvalidColor;
    }

    return isBuildingPlacementValid;
  }

  /// <summary>
  /// Gets the current terrain position using ray casting and the mouse position
  /// </summary>
  /// <returns></returns>
  public Vector3 GetCurrentTerrainPosition()
  {
    // When the ray misses the terrain this stays at the origin and is still snapped, so the
    // preview goes to the square at world zero.
    Vector3 currentTerrainPosition = new Vector3(0f, 0f, 0f);

    RaycastHit hit;
    Ray ray = this.inputController.currentPrimaryRay;

    // Check if the ray intersects a terrainLayerMask at hit and store that coordinate in the localVector to spawn the object
    if (Physics.Raycast(ray, out hit, 1000, terrainLayerMask))
    {
      currentTerrainPosition = hit.point;
    }

    Vector2 gridPos;

    //Check if the grid is an octagonal shape, if it is then use the offset collider size to snap the grid
    if (isSnapToOctagon)
    {
      // Octagon snapping floors to the line below and then adds half a square, so the position
      // lands mid-square: 1037.3 becomes 1032 + 4 = 1036 with squares of 8.
      Vector3 newPos = SnapToPositionWithOffset(currentTerrainPosition, new Vector2(0, 0));

      // Change the grid size to snap to the center of the octagonal grid square
      currentTerrainPosition.x = newPos.x + (_gridSpaceSize / 2f);
      currentTerrainPosition.z = newPos.z + (_gridSpaceSize / 2f);

    }
    else
    {
      //Adjust the normal grid offset to be the size of the object that is being placed down
      Vector3 newPos = SnapToPositionWithOffset(currentTerrainPosition, new Vector2(_gridSpaceSize / 2, (_gridSpaceSize / 2)));

      // Even footprints sit on the nearest line so they straddle squares evenly. When exactly one
      // axis spans an odd count, only that axis is shifted half a square. This matches the
      // rotationOffset chosen in SetUpGridSnapping.
      currentTerrainPosition.x = newPos.x;
      currentTerrainPosition.z = newPos.z;

      if (xOctNum % 2 == 0 && zOctNum % 2 != 0)
      {
        currentTerrainPosition.z = newPos.z + (_gridSpaceSize / 2f);
      }

      else if (zOctNum % 2 == 0 && xOctNum % 2 != 0)
      {
        currentTerrainPosition.x = newPos.x + (_gridSpaceSize / 2f);
      }
    }

    gridPos = new Vector2(currentTerrainPosition.x, currentTerrainPosition.z);

    var positonToUpdate = currentTerrainPosition;

    // Feedback runs only when the snapped square changes. The next movement clip plays, the grid
    // shader gets the new position, and an alignment refresh is requested.
    if (!previousGridPosition.Equals(gridPos))
    {
      previousVect = positonToUpdate;

      //This will handle Audio for grid movement
      buildingGridMovementAudio[currentIndexInBuildingGridMovementAudio].Play();
      // Wraps to 0 after the last source. An empty buildingGridMovementAudio array throws on the
      // Play above.
      currentIndexInBuildingGridMovementAudio++;

      if (currentIndexInBuildingGridMovementAudio >= buildingGridMovementAudio.Length)
      {
        currentIndexInBuildingGridMovementAudio = 0;
      }

      terrainGridHandler.SetGridMaterialVector("_ObjPos", positonToUpdate);

      previousVect = positonToUpdate;
      previousGridPosition = gridPos;

      //Set off an AlignmentCheck to be carried out in LateUpdate
      performAlignmentCheck = true;
    }
    else
    {
      // Inside the same square, the returned y is the one stored when the square was entered, not
      // the new hit height.
      positonToUpdate.y = previousVect.y;
    }

    return positonToUpdate;
  }

  /// <summary>
  /// Imposes a position offset for the snap when using it for a pre-decided grid square size e.g. 4x4 16x16 8x8 to allow for snapping on the differnet sizes
  /// and buildings
  /// </summary>
  /// <returns></returns>
  public Vector3 SnapToPositionWithOffset(Vector3 newVect, Vector2 offset)
  {
    // Coordinates are reduced per 1024-unit terrain tile, so grid lines restart at each tile
    // origin. Adding one square and then subtracting one from the index floors positive input, and
    // an offset of half a square turns that into rounding to the nearest line. With squares of 8,
    // x = 1037.3 with offset 0 gives 1032. With offset 4 it gives (int)(25.3) / 8 = 3, so 1024 +
    // 16 = 1040. y passes through unchanged.
    int x = ((int)newVect.x) / 1024;
    int xGridIndex = ((int)(newVect.x - 1024 * x + _gridSpaceSize + offset.x) / (int)_gridSpaceSize);
    float xVal = (1024 * x) + ((xGridIndex - 1) * _gridSpaceSize);
    int z = ((int)newVect.z) / 1024;
    int zGridIndex = ((int)(newVect.z - 1024 * z + _gridSpaceSize + offset.y) / (int)_gridSpaceSize);
    float zVal = (1024 * z) + ((zGridIndex - 1) * _gridSpaceSize);

    return new Vector3(xVal, newVect.y, zVal);
  }

  /// <summary>
  /// Used for snapping the object to a snap position - resource, external building, etc
  /// </summary>
  /// <returns> Updates the local postion </returns>
  private Vector3 GetCurrentTerrainPositionSnapping(Vector3 positionToChange)
  {
    // Same snapping as GetCurrentTerrainPosition, but for a given point, with no raycast and no
    // change to y.
    Vector3 currentTerrainPosition = new Vector3(0f, 0f, 0f);

    currentTerrainPosition = positionToChange;
    //NOTE - == only checks for identical values for vector 3 - this may not be the best logic here because we could be looking for extremely close values
    Vector3 dummyVec = new Vector3(0f, 0f, 0f);

    //Check if the grid is an octagonal shape, if it is then use the offset collider size to snap the grid
    if (isSnapToOctagon)
    {
      Vector3 newPos = SnapToPositionWithOffset(currentTerrainPosition, new Vector2(0, 0));

      // Change the grid size to snap to the center of the octagonal grid square
      currentTerrainPosition.x = newPos.x + (_gridSpaceSize / 2f);
      currentTerrainPosition.z = newPos.z + (_gridSpaceSize / 2f);

    }
    else
    {
      //Adjust the normal grid offset to be the size of the object that is being placed down
      Vector3 newPos = SnapToPositionWithOffset(currentTerrainPosition, new Vector2(_gridSpaceSize / 2, (_gridSpaceSize / 2)));
      currentTerrainPosition.x = newPos.x;
      currentTerrainPosition.z = newPos.z;

      if (xOctNum % 2 == 0 && zOctNum % 2 != 0)
      {
        currentTerrainPosition.z = newPos.z + (_gridSpaceSize / 2f);
      }

      else if (zOctNum % 2 == 0 && xOctNum % 2 != 0)
      {
        currentTerrainPosition.x = newPos.x + (_gridSpaceSize / 2f);
      }
    }

    // Compares the unsnapped input with previousVect, which GetCurrentTerrainPosition also writes,
    // so the two methods share this state.
    if (previousVect != positionToChange)
    {
      previousVect = positionToChange;

      //This will handle Audio for grid movement
      buildingGridMovementAudio[currentIndexInBuildingGridMovementAudio].Play();
      currentIndexInBuildingGridMovementAudio++;

      if (currentIndexInBuildingGridMovementAudio >= buildingGridMovementAudio.Length)
      {
        currentIndexInBuildingGridMovementAudio = 0;
      }
    }

    return currentTerrainPosition;
  }
  #endregion

  /// <summary>
  /// Changes the Y height of the building to be the exact center of a grid square so its always on the grid
  /// </summary>
  private float SetObjectHeight(float currentHeight)
  {
    // Heights snap to multiples of 16 and then sit 8 above, halfway between levels: 37 gives
    // Round(2.3125) = 2, so 40. Mathf.Round sends halves to the even integer, so 24 (1.5) gives 40
    // but 8 (0.5) gives 8.
    return Mathf.Round(currentHeight / 16) * 16 + 8;
  }

  /// <summary>
  /// Changes the Y height of the building to be the exact center of a grid square so its always on the grid
  /// </summary>
  private Vector3 SetObjectHeight(BuildingModule buildingModule, GameObject instantiatedObject, bool roundHeight = true)
  {
    float position;
    // Power lines pass roundHeight false and follow raw terrain height; everything else gets the
    // 16-unit level. A footprint is sampled over its squares; without one, a single point at the
    // object is sampled.
    if (roundHeight)
    {
      if (buildingModule)
      {
        if (buildingModule.footprint)
        {
          position = SetObjectHeight(terrainUtilities.SampleAverageTerrainHeight(buildingModule.footprint));
        }
        else
        {
          position = SetObjectHeight(terrainUtilities.SampleAverageTerrainHeight(instantiatedObject.transform.position));
        }
      }
      else
      {
        position = SetObjectHeight(terrainUtilities.SampleAverageTerrainHeight(instantiatedObject.transform.position));
      }
    }
    else
    {
      position = terrainUtilities.SampleAverageTerrainHeight(instantiatedObject.transform.position);
    }

    //Add 4f for a small hop
    SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateDraggableCostingUI(buildingModule.buildingType, new Vector3(instantiatedObject.transform.position.x, position + 4, instantiatedObject.transform.position.z));
    return new Vector3(instantiatedObject.transform.position.x, position, instantiatedObject.transform.position.z);
  }

  #region Place Buildings and Game Object in the game world
  /// <summary>
  /// Places a building into the game world at the location the user decides
  /// </summary>
  private void PlaceBuilding(bool playerPlacement, BuildingModule buildingModuleToPlace, GameObject instantiatedObjectToPlace)
  {
    // Shared steps come first: grid squares, connections, construction and the build order id.
    // Type-specific registration follows.
    PlaceBuildingSharedFunctionality(playerPlacement, buildingModuleToPlace, instantiatedObjectToPlace);

    // The population cap grows by the number of building roles.
    if (buildingModuleToPlace.habitationModule != null)
    {
      populationController.IncreaseMaxPopulation(buildingModuleToPlace.buildingRoles.Count);
      buildingManager.livingQuartersModules.Add(buildingModuleToPlace);
    }

    // From here on this is an else-if chain, so only the first matching branch runs and the order
    // decides which registration a multi-module building gets.
    if (buildingModuleToPlace.recreationalModule != null)
    {
      SceneReferenceController.SR.recreationManager.recreationBuildings.Add(buildingModuleToPlace);
    }

    else if (buildingModuleToPlace.coolingModule != null)
    {
      SceneReferenceController.SR.coolingManager.coolingBuildings.Add(buildingModuleToPlace);
    }

    else if ((buildingModuleToPlace.buildingType == BuildingTypesEnum.IncandescentLight) ||
             (buildingModuleToPlace.buildingType == BuildingTypesEnum.HalogenLight))
    {
      buildingModuleToPlace.lightModule.lightSettingsSC.lightSettings.outerAngle = upgradeController.CheckUpgradeUnlockedAndApply(buildingModuleToPlace.lightModule.lightSettingsSC.lightSettings.outerAngle, (int)UpgradeableValuesType.LightsAngle);
      buildingModuleToPlace.lightModule.SetLightRadiusSpotAngle();

    }
    else if (buildingModuleToPlace.sonarModule != null)
    {
      sonarTowerManager.sonarBeacons.Add(buildingModuleToPlace);
      buildingModuleToPlace.sonarModule.resourceManager = resourceManager;
      buildingModuleToPlace.sonarModule.sonarTowerManager = sonarTowerManager;
      buildingModuleToPlace.sonarModule.parentSonarTowerModule = currentSelectedSonarTowerModule;
    }
    else if (buildingModuleToPlace.sonarTowerModule != null)
    {
      sonarTowerManager.sonarTowers.Add(buildingModuleToPlace);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.LowQualityFarm || (
      buildingModuleToPlace.buildingType == BuildingTypesEnum.AdvancedLowQualityFarm) ||
             (buildingModuleToPlace.buildingType == BuildingTypesEnum.BasicHighQualityFarm) || (
               buildingModuleToPlace.buildingType == BuildingTypesEnum.AdvancedHighQualityFarm))
    {
      productionManager.productionModules.Add(buildingModuleToPlace);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.VehicleManufacturing)
    {
      VehicleManufacturingModule vehicleModule = buildingModuleToPlace.vehicleManufacturingModule;
      vehicleModule.resourceController = resourceController;
      vehicleModule.buildingManager = buildingManager;
      vehicleModule.controllableUnitManager = controllableUnitManager;
    }
    else if ((buildingModuleToPlace.buildingType == BuildingTypesEnum.OxygenGenerator) ||
              (buildingModuleToPlace.buildingType == BuildingTypesEnum.AdvancedOxygenGenerator))
    {
      upgradeController.CheckUpgradeUnlockedAndApply(buildingModuleToPlace.oxygenGeneratorModule.MaxOxygenOutput, (int)UpgradeableValuesType.OxygenGeneratorOutput);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.CloningLab)
    {
      cloningManager.AddCloningLabToList(buildingModuleToPlace);
      cloningManager.removeGenomeCost = upgradeController.CheckUpgradeUnlockedAndApply(cloningManager.removeGenomeCost, (int)UpgradeableValuesType.CloningLabCost);
    }
    else if (buildingModuleToPlace.researchModule)
    {
      sceneReferenceController.techTreeController.allResearchAndDevelopmentBuildingModules.Add(buildingModuleToPlace);

      buildingModuleToPlace.researchModule.maxSciencePerDay = upgradeController.CheckUpgradeUnlockedAndApply(buildingModuleToPlace.researchModule.maxSciencePerDay, (int)UpgradeableValuesType.LabPointCap);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.BlastFurnace)
    {
      productionManager.productionModules.Add(buildingModuleToPlace);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.AlloyFurnace)
    {
      productionManager.productionModules.Add(buildingModuleToPlace);
      buildingModuleToPlace.productionModule.inputCost = (int)upgradeController.CheckUpgradeUnlockedAndApply(buildingModuleToPlace.productionModule.inputCost, (int)UpgradeableValuesType.AlloyFurnaceScrapCost);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.Composter)
    {
      productionManager.productionModules.Add(buildingModuleToPlace);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.ElevatorShaft)
    {
      buildingModuleToPlace.elevatorModule.DelayedStart();
    }

    //if the building is a tunnel
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.ConnectingTunnel)
    {
      pathController.activePathBuilder = tunnelBuilder;
      buildingModuleToPlace.tunnelModule.pathController = pathController;
      buildingModuleToPlace.tunnelModule.tunnelBuilder = tunnelBuilder;

      // currentSnappingBuildingModule and tunnelConnectionIndex come from the last RaycastTerrain.
      buildingModuleToPlace.tunnelModule.StartTunnelPlacement(currentSnappingBuildingModule, tunnelConnectionIndex);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.PowerLine)
    {
      SceneReferenceController.SR.powerManager.PowerLinesOn();
      pathController.pathType = PathType.Power;
      pathController.currentPowerLineModule = buildingModuleToPlace.powerLineModule;
      pathController.activePathBuilder = powerlineBuilder;

      // check if connecting to a power grid
      powerlineBuilder.ClaimGraphNodes();

      buildingModuleToPlace.powerLineModule.StartPowerLinePlacement(buildingModuleToPlace.transform.position);
    }

    // production modules and snap to resource
    else if (buildingModuleToPlace.productionModule != null && buildingModuleToPlace.snapToResource)
    {
      // if resource is snapped to
      if (previousSnappedResource != null)
      {
        // Marking the target taken keeps later previews from snapping to it.
        productionManager.productionModules.Add(buildingModuleToPlace);
        buildingModuleToPlace.productionModule.resourceExtracting = previousSnappedResource;
        buildingModuleToPlace.productionModule.resource = previousSnappedResource.resourceType;
        previousSnappedResource.hasSnappedBuilding = true;
      }
      // else if habitat is snapped to
      else if (previousSnappedHabitat != null)
      {
        buildingModuleToPlace.snappedHabitat = previousSnappedHabitat;
        buildingModuleToPlace.snappedHabitat.snappedBuildingModule = buildingModuleToPlace;

        previousSnappedHabitat.hasSnappedBuilding = true;
      }
      // else trench 
      else if (previousSnappedTrench != null && snapPoint != null)
      {
        previousSnappedTrench.hasSnappedBuilding = true;
        buildingModuleToPlace.snapPoints = new SnapPoint.SavableData[] { snapPoint };
        snapPoint.Occupied = true;
        snapPoint = null;
      }
    }

    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.Hospital)
    {
      SceneReferenceController.SR.hospitalManager.hospitalBuildings.Add(buildingModuleToPlace);
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.GenomeHunter || buildingModuleToPlace.buildingType == BuildingTypesEnum.AdvancedFaunaTrap)
    {
      buildingModuleToPlace.genomeHuntingModule.DelayedStart();
    }
    else if (buildingModuleToPlace.buildingType == BuildingTypesEnum.MarineStabiliser)
    {
      sceneReferenceController.stabiliserManager.stabilisers.Add(buildingModuleToPlace.stabiliserModule);
    }

    // Power generators register independently of the chain above.
    if (buildingModuleToPlace.powerGeneratorModule) //If the building is a power generator
    {
      //Take a copy of the power generator module of the object to store in the powerGeneratorManager
      PowerGeneratorModule tempPowerGeneratorModule = buildingModuleToPlace.powerGeneratorModule;
      //Manager the building via the powerGeneratorManager
      powerManager.allPowerGenerators.Add(tempPowerGeneratorModule);
    }

    //have to reset built resources or tidal turbines won't save correctly
    if (buildingModuleToPlace.powerGeneratorModule != null || buildingModuleToPlace.genomeHuntingModule != null || (buildingModuleToPlace.productionModule != null && buildingModuleToPlace.productionModule.requiresHabitat))
    {
      // Resolves the snap target again from previousSnappedObject and marks it taken.
      if (buildingModuleToPlace.snapToResource)
      {
        previousSnappedResource = previousSnappedObject.GetComponent<Resource>();
        previousSnappedHabitat = previousSnappedObject.GetComponent<Habitat>();

        if (previousSnappedResource != null)
        {
          previousSnappedResource.hasSnappedBuilding = true;
        }
        else if (previousSnappedHabitat != null)
        {
          previousSnappedHabitat.hasSnappedBuilding = true;
        }
      }
    }

    if (buildingModuleToPlace.submarineCommandModule != null && buildingModuleToPlace.buildingType != BuildingTypesEnum.CentralHub)
    {
      sceneReferenceController.explorationManager.submarineCommandModules.Add(buildingModuleToPlace);
      sceneReferenceController.buildingRepairManager.submarineCommandModules.Add(buildingModuleToPlace);
    }

    if (buildingModuleToPlace.miningRelayModule != null)
    {
      sceneReferenceController.resourceManager.miningRelayBuildingModules.Add(buildingModuleToPlace);
    }

    if (buildingModuleToPlace.objectAreaOfEffect != null)
    {
      buildingModuleToPlace.objectAreaOfEffect.SetActive(false);
    }

    if (buildingModuleToPlace.oxygenGeneratorModule != null)
    {
      oxygenManager.oxygenGenModules.Add(buildingModuleToPlace);
      buildingModuleToPlace.oxygenGeneratorModule.currentOxygenOutput = buildingModuleToPlace.oxygenGeneratorModule.CalculateOxygenOutputFromScore(buildingModuleToPlace.oxygenGeneratorModule.currentOxygenOutput);
      sceneReferenceController.oxygenGridManager.CreateNewGrid(buildingModuleToPlace);
    }

    if (buildingModuleToPlace.lightModule != null)
    {
      areaLightManager.AddAreaLight(buildingModuleToPlace);
    }

    // Links the building to power lines and generators whose colliders fall inside its footprint
    // box.
    BuildingPlacementOverlapBox(buildingModuleToPlace);

    foreach (IBuildingFunctions FunctionComponent in buildingModuleToPlace.FunctionComponents)
    {
      FunctionComponent.OnPlacementComplete();
    }

    // Connections are wired both ways: OnConnectionCompleteMale on the new building and
    // OnConnectionCompleteFemale on the building it joined.
    if (buildingModuleToPlace.snapToBuilding || buildingModuleToPlace.directConnectionToBuildingRequired)
    {
      if (buildingModuleToPlace.buildingType == BuildingTypesEnum.OilRefinery)
      {
        // A refinery extracts from the oil field of the well it snapped to.
        buildingModuleToPlace.productionModule.resourceExtracting = currentSnappingBuildingModule.oilWellModule.targetOilField.GetComponent<Resource>();
        buildingModuleToPlace.productionModule.resource = buildingModuleToPlace.productionModule.resourceExtracting.resourceType;
      }

      if (buildingModuleToPlace.attachmentModuleBuilding != null)
      {
        buildingModuleToPlace.attachmentModuleBuilding.connectedToBuildingModule = currentSnappingBuildingModule;
        currentSnappingBuildingModule.attachmentModules.Add(buildingModuleToPlace.attachmentModuleBuilding);
      }

      foreach (IBuildingFunctions FunctionComponent in buildingModuleToPlace.FunctionComponents)
      {
        FunctionComponent.OnConnectionCompleteMale(currentSnappingBuildingModule);
      }


      foreach (IBuildingFunctions FunctionComponent in currentSnappingBuildingModule.FunctionComponents)
      {
        FunctionComponent.OnConnectionCompleteFemale(buildingModuleToPlace);
      }
    }

    // Cleared so the next commit needs a fresh validity check.
    isBuildingPlacementValid = false;

    //Instant build mode
    if (DeveloperMode.DM.instantBuildMode)
    {
      buildingModuleToPlace.CompleteConstruction();
    }
  }

  private void PlaceBuildingSharedFunctionality(bool playerPlacement, BuildingModule buildingModuleToPlace, GameObject instantiatedObjectToPlace)
  {
    // Place the copied prefab version of the actual object and its location
    buildingModuleToPlace.SetUpBuildingStatusTags();

    // Connections are rotated first, so the auto connections below use the final orientation.
    if (buildingModuleToPlace != null)
    {
      // update connections by number of rotations
      UpdateTunnelConnectionsRotation(buildingModuleToPlace);

      //connect the building to the a communications grid here
      if (buildingModuleToPlace.childBuildingPrefab != null)
      {
        if (buildingModuleToPlace.childBuildingPrefab.buildingInterior != null)
        {
          // For buildings with an interior, existing navmesh data is updated, and the navmesh is
          // built from scratch when there is none.
          if (clickController.navMeshSurface.navMeshData != null)
          {
            clickController.navMeshSurface.UpdateNavMesh(clickController.navMeshSurface.navMeshData);
          }
          else
          {
            clickController.navMeshSurface.BuildNavMesh();
          }
        }
      }

      buildingModuleToPlace.objectPlacement = this;

      //Set the rotation for this building
      previousLockedRotationY = buildingModuleToPlace.buildingAssets.transform.rotation.eulerAngles.y;

      //Start constructing all buildings that need to be constructed - were not sure what this did maybe it was constructing resources or something
      if (buildingModuleToPlace.buildingRequiresConstruction || buildingModuleToPlace.buildingType == BuildingTypesEnum.MiningRelay ||
          buildingModuleToPlace.buildingType == BuildingTypesEnum.PowerGrid || (buildingModuleToPlace.buildingType != BuildingTypesEnum.CentralHub && buildingModuleToPlace.stockpileModule != null) ||
          (buildingModuleToPlace.buildingType == BuildingTypesEnum.SonarBeacon) || (buildingModuleToPlace.buildingType == BuildingTypesEnum.Beacon) ||
          (buildingModuleToPlace.buildingType == BuildingTypesEnum.OilDrill))
      {
        // Only these types enter construction and the manager's building list; the central hub is
        // added below instead.
        buildingModuleToPlace.SetConstruction();

        //Feeding the building data into the building manager
        buildingManager.buildingModules.Add(buildingModuleToPlace);
      }

      //Manager stuff below
      if (buildingModuleToPlace.buildingType == BuildingTypesEnum.CentralHub)
      {
        buildingManager.centralHubModule = buildingModuleToPlace;

        buildingManager.buildingModules.Add(buildingModuleToPlace);
      }

      if (buildingModuleToPlace.buildingType == BuildingTypesEnum.DestroyedCentralHub)
      {
        buildingManager.destroyedLab = buildingModuleToPlace;
      }

      //If the building has a drop down cover for grid placement then disable it in the game world
      if (buildingModuleToPlace.buildingFootprintAreaObj)
      {
        buildingModuleToPlace.buildingFootprintAreaObj.SetActive(false);
      }

      if (buildingModuleToPlace.requiresOxygen)
      {
        oxygenManager.allBuildingModules.Add(buildingModuleToPlace);
      }

      if (buildingModuleToPlace.buildingVolumeCollider != null)
      {
        buildingModuleToPlace.buildingVolumeCollider.gameObject.SetActive(true);
      }

      // Only non-tunnel placements auto-connect here, to neighbours within 5 units on the building
      // volume and tunnel layers.
      if (currentBuildingType != BuildingTypesEnum.ConnectingTunnel)
      {
        List<BuildingModule.AutoConnectionArgs> autoConnections = buildingModuleToPlace.CheckForAutoConnections(buildingModuleToPlace.tunnelConnections, false, 5f, buildingVolumeAndTunnelLayerMask);

        if (autoConnections.Count > 0)
        {
          for (int k = 0; k < autoConnections.Count; k++)
          {
            if (autoConnections[k].targetBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
            {
              // An odd dir marks a diagonal exit. A link to a tunnel needs only this building's
              // exit to be diagonal. Between two buildings, both exits must be diagonal and
              // neither may override it. Diagonal pipes are created before the connection itself.
              if (autoConnections[k].origTc.dir % 2 != 0) tunnelBuilder.CreateDiagonalConnection(buildingModuleToPlace, autoConnections[k].targetBuilding, autoConnections[k].origTc, autoConnections[k].targetTc);
              buildingModuleToPlace.AutoConnectToAdjacentTunnel(autoConnections[k].targetBuilding, autoConnections[k].targetTc, autoConnections[k].origTc);
              tunnelBuilder.UpdateTunnelBasedOnConnections(autoConnections[k].targetBuilding);
            }
            else
            {
              // if there is a diagonal connection between stand-alone buildings, add the connection pipes
              if (autoConnections[k].origTc.dir % 2 != 0 && autoConnections[k].targetTc.dir % 2 != 0 && !autoConnections[k].origTc.overrideDiagonal && !autoConnections[k].targetTc.overrideDiagonal)
              {
                tunnelBuilder.CreateDiagonalConnection(buildingModuleToPlace, autoConnections[k].targetBuilding, autoConnections[k].origTc, autoConnections[k].targetTc);
              }
              buildingModuleToPlace.AutoConnectToAdjacentBuilding(autoConnections[k].targetBuilding, autoConnections[k].targetTc, autoConnections[k].origTc);
            }
          }

          // When construction finishes, the navmesh is refreshed and the handler unsubscribes
          // itself.
          buildingModuleToPlace.OnBuildingComplete += CompleteBuildingAutoConnections;
        }

        // setup blocked connection field
        terrainGridHandler.SetBlockedConnections(buildingModuleToPlace);
      }


      int biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(buildingModuleToPlace.buildingAssets.transform.position, 200);

      // Falls back to defaultBiome when no biome is found. The raw index, possibly -1, still goes
      // to SetBuildingBiomeEffects.
      if (biomeIndex >= 0 && biomeIndex < SceneReferenceController.SR.biomeController.generatedBiomes.Count)
      {
        buildingModuleToPlace.buildingParentBiome = SceneReferenceController.SR.biomeController.generatedBiomes[biomeIndex];
      }
      else
      {
        buildingModuleToPlace.buildingParentBiome = SceneReferenceController.SR.biomeController.defaultBiome;
      }

      SceneReferenceController.SR.biomeController.SetBuildingBiomeEffects(buildingModuleToPlace, biomeIndex);

      //Lighting has multiple behaviours that need to be manually linked together
      if (currentBuildingType != BuildingTypesEnum.PowerLine && currentBuildingType != BuildingTypesEnum.ConnectingTunnel)
      {
        // Power lines and tunnels are not linked to area lights.
        areaLightManager.AddBuildingToLight(buildingModuleToPlace);
      }
    }

    //added stockpile modules and default (null) types for "guerillians"
    if (buildingModuleToPlace.buildingRequiresConstruction || buildingModuleToPlace.stockpileModule != null || buildingModuleToPlace.buildingType == BuildingTypesEnum.CentralHub || buildingModuleToPlace.buildingType == BuildingTypesEnum.MiningRelay ||
        buildingModuleToPlace.buildingType == BuildingTypesEnum.PowerGrid || buildingModuleToPlace.buildingType == BuildingTypesEnum.SonarBeacon)
    {
      // These types mark their squares with the invalid main-grid colour.
      terrainGridHandler.SetTerrainGridSquares(buildingModuleToPlace.buildingAssets, buildingModuleToPlace.buildingFootprintCollider.bounds,
        terrainGridHandler.invalidMainGridColour,
        buildingModuleToPlace.seekerTag, false, 0, buildingModuleToPlace.UpdateSurroundingBMConnections, buildingModuleToPlace.footprint);

      // Buildings stand 8 above a 16-unit level, so y - 8 puts the effect on that level.
      float placementHeight = instantiatedObjectToPlace.transform.position.y - 8;
      if (playerPlacement)
      {
        //Play build audio once all the buildings build conditions have been met
        soundEffectController.placeBuildingAudio.Play();
      }

      if (playerPlacement)
      {
        Vector3 particleEffect = new Vector3(2, -4, 2); //PlacementParticleEffect.shape.scale;
        ParticleSystem.ShapeModule shapeModule = PlacementParticleEffect.shape;

        //Copy of the particle system to scale to the object on build compelte
        GameObject particleSystemU = Instantiate(PlacementParticleEffect.gameObject, new Vector3(instantiatedObjectToPlace.transform.position.x, placementHeight, instantiatedObjectToPlace.transform.position.z), Quaternion.identity);
      }

      // Ids rise by one for each building that marks grid squares here.
      buildingModuleToPlace.builtOrderID = nextBuildingID;
      nextBuildingID++;
    }
  }

  public ParticleSystem PlayPlacementParticleSystem(GameObject targetObj)
  {
    // Same 8-unit drop as in placement.
    float placementHeight = targetObj.transform.position.y - 8;

    Vector3 particleEffect = new Vector3(2, -4, 2); //PlacementParticleEffect.shape.scale;
    ParticleSystem.ShapeModule shapeModule = PlacementParticleEffect.shape;

    //Copy of the particle system to scale to the object on build compelte
    GameObject particleSystemU = Instantiate(PlacementParticleEffect.gameObject, new Vector3(targetObj.transform.position.x, placementHeight, targetObj.transform.position.z), Quaternion.identity);

    return particleSystemU.GetComponent<ParticleSystem>();
  }
  #endregion
  #region MOVING BUILDINGS
  /// <summary>
  /// Must run before EndMoveBuilding, which destroys the preview read here.
  /// </summary>
  private void MoveBuildingNewPosition(BuildingModule buildingModule)
  {
    BuildingPlacementOverlapBox(buildingModule);
    tutorialPromptEvent?.Invoke(this, buildingModule.tutorialId);

    //Set the rotation for this building
    previousLockedRotationY = buildingModule.buildingAssets.transform.rotation.eulerAngles.y;

    //If the building has a drop down cover for grid placement then disable it in the game world
    if (buildingModule.buildingFootprintAreaObj)
    {
      buildingModule.buildingFootprintAreaObj.SetActive(false);
    }

    if (buildingModule.buildingVolumeCollider != null)
    {
      buildingModule.buildingVolumeCollider.gameObject.SetActive(true);
    }


    int biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(buildingModule.buildingAssets.transform.position, 200);
    SceneReferenceController.SR.biomeController.SetBuildingBiomeEffects(buildingModule, biomeIndex);

    terrainGridHandler.SetTerrainGridSquares(buildingModule.buildingAssets, buildingModule.buildingFootprintCollider.bounds,
      terrainGridHandler.invalidMainGridColour, buildingModule.seekerTag, false, 0, buildingModule.UpdateSurroundingBMConnections, buildingModule.footprint);

    float placementHeight = 90f; //default height temp

    // The effect spawns at the preview's position, at terrain height.
    placementHeight = terrainUtilities.SampleTerrainHeight(instantiatedObject.transform.position);

    //Play build audio once all the buildings build conditions have been met
    soundEffectController.placeBuildingAudio.Play();

    Vector3 particleEffect = new Vector3(2, -4, 2); //PlacementParticleEffect.shape.scale;
    ParticleSystem.ShapeModule shapeModule = PlacementParticleEffect.shape;

    //Copy of the particle system to scale to the object on build compelte
    GameObject particleSystemU = Instantiate(PlacementParticleEffect.gameObject, new Vector3(instantiatedObject.transform.position.x, placementHeight, instantiatedObject.transform.position.z), Quaternion.identity);
  }
#endregion

  /// <summary>
  /// Handler for when an auto-connection building completes. Required for refreshing navmesh to account for unhittable space.
  /// </summary>
  private void CompleteBuildingAutoConnections(object sender, bool value)
  {
    // Only the true case refreshes the navmesh and unsubscribes.
    if (value)
    {
      BuildingModule buildingModule = (BuildingModule)sender;
      clickController.navMeshSurface.UpdateNavMesh(clickController.navMeshSurface.navMeshData)
        .completed += asyncOperation =>
        {
        };

      buildingModule.OnBuildingComplete -= CompleteBuildingAutoConnections;
    }
  }



  /// <summary>
  /// Creates the starting buildings which are the Central Hub and lights
  /// </summary>
  public int startingTerrain = 9; // 0-2 NW, 3-5 NE, 6-8 SE, 9-11 SW
  public void GenerateStartingBuildings(int startingTerrain)
  {
    // A loaded game already has its buildings, so nothing is spawned.
    if (!SceneReferenceController.SR.gameController.loadedFromSaveFile)
    {
      Vector3 position = BTBUtilities.GetCenterOfWorld();
      int index = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.CentralHub);

      // The hub goes first because SpawnStartingResources finds it in
      // buildingManager.buildingModules and spawns around it.
      SpawnBuildingAndPlaceAtLocation(index, position, true);
      SceneReferenceController.SR.terrainGenerator.centralHubPositions.Clear();
      SpawnStartingResources();
      SpawnDestroyedCentralHub();
      SpawnCreatureHabitat();

      //Generate the starting NavMesh for both the Player AI and the fauna that pre-spawn around the central hub
      AsyncOperation navmeshUpdate = clickController.navMeshSurface.UpdateNavMesh(clickController.navMeshSurface.navMeshData);
      // The coroutine waits for the async navmesh update and then ends.
      StartCoroutine(WaitForNavMeshUpdate(navmeshUpdate));
    }
  }

  private IEnumerator WaitForNavMeshUpdate(AsyncOperation asyncOperation)
  {
    while (!asyncOperation.isDone)
    {
      yield return null;
    }
  }


  /// <summary>
  /// Sets the game object we have in the game to be parented to the building manager then spawns it in the game
  /// LONG TERM PLAN FOR RESEARCH PROGRESSION** - However, having no default handler means block building placement in
  /// all boundaries besides the grid we are focused on
  /// </summary>
  /// <param name="buildingTypeInt"></param>
  public BuildingModule SpawnBuildingAndPlaceAtLocation(int buildingIndex, Vector3 position, bool instantBuild = true)
  {
    //tempInstantiateObj and adding it to a list in this class (buildingModule)
    GameObject gameObjectToSpawn = Instantiate(sceneReferenceController.prefabManager.prefabManagerScriptableObject.buildings[buildingIndex].gameObject, position, Quaternion.Euler(0, 0, 0));
    // Scripted spawns reuse currentBuildingType, the grid snapping fields and instantiatedObject
    // from player placement. Calling this while a preview is active changes how that preview snaps
    // and clears the reference to it.
    gameObjectToSpawn.transform.SetParent(buildingSceneParentTransform);

    BuildingModule buildingModuleToPlace = gameObjectToSpawn.GetComponent<BuildingModule>();
    BuildingModule buildingModuleToSpawn = buildingModuleToPlace;

    if (buildingModuleToPlace != null)
    {
      buildingModuleToPlace.BuildingSpawnStart();
    }

    //Store off whe building being spawned in for the future when the action occurs
    currentBuildingType = buildingModuleToPlace.buildingType;

    //Rotates the grid based on the size of the preview building to "rest" it on the grid
    SetUpGridSnapping(buildingModuleToPlace.buildingFootprintCollider.bounds);

    //Use it to place
    gameObjectToSpawn.transform.position = GetCurrentTerrainPositionSnapping(position);

    //This will raycast and move the building up to match the terrain height of what the building is snapping to onto
    gameObjectToSpawn.transform.position = SetObjectHeight(buildingModuleToPlace, gameObjectToSpawn);


    // playerPlacement false skips the sound and particles.
    PlaceBuilding(false, buildingModuleToPlace, gameObjectToSpawn);
    EndObjectPlacement(false, buildingModuleToPlace);

    if (instantBuild)
    {
      buildingModuleToPlace.InstantUpgradeToCurrentLevel();
    }

    return buildingModuleToSpawn;
  }

  public void SpawnFlareAndPlaceAtLocation(Transform Position, SubTagTypes iconOverride = SubTagTypes.None)
  {
    SpawnFlareAndPlaceAtLocation(Position.position, iconOverride);
  }

  public void SpawnFlareAndPlaceAtLocation(Vector3 position, SubTagTypes iconOverride = SubTagTypes.None)
  {
    SpawnFlareAndPlaceAtLocation(position, new Vector3(5f, 0, 5f), iconOverride);
  }

  public void SpawnFlareAndPlaceAtLocation(Vector3 position, Vector3 offset, SubTagTypes iconOverride = SubTagTypes.None)
  {
    int index = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.Beacon);

    float placementHeight = terrainUtilities.SampleTerrainHeight(position);
    // The offset is subtracted before snapping; the default moves the flare back 5 units on x and
    // z.
    Vector3 newPosition = new Vector3(position.x - offset.x, placementHeight, position.z - offset.z);
    //Snap to the centre of the grid square regardless of where it actually refs
    newPosition = SnapToPositionWithOffset(newPosition, new Vector2(0, 0));

    // With a zero offset, snapping floors x and z to the grid line at or below.
    GameObject gameObjectToSpawn = Instantiate(sceneReferenceController.prefabManager.prefabManagerScriptableObject.buildings[index].gameObject, newPosition, Quaternion.Euler(0, 0, 0));
    gameObjectToSpawn.transform.SetParent(buildingSceneParentTransform);
    BuildingModule buildingModuleToPlace = gameObjectToSpawn.GetComponent<BuildingModule>();

    if (iconOverride != SubTagTypes.None)
    {
      gameObjectToSpawn.GetComponent<TimedBuildingModule>().iconOverride = iconOverride;
    }

    PlaceBuilding(false, buildingModuleToPlace, gameObjectToSpawn);
  }

  public void SpawnTimedIconAtLocation(Vector3 position, SubTagTypes icon, float timeDur = 60f)
  {
    int index = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.TimedIcon);

    float placementHeight = terrainUtilities.SampleTerrainHeight(position);
    Vector3 newPosition = new Vector3(position.x, placementHeight, position.z);
    //Snap to the centre of the grid square regardless of where it actually refs
    newPosition = SnapToPositionWithOffset(newPosition, new Vector2(0, 0));

    GameObject gameObjectToSpawn = Instantiate(sceneReferenceController.prefabManager.prefabManagerScriptableObject.buildings[index].gameObject, newPosition, Quaternion.Euler(0, 0, 0));
    gameObjectToSpawn.transform.SetParent(buildingSceneParentTransform);
    BuildingModule buildingModuleToPlace = gameObjectToSpawn.GetComponent<BuildingModule>();
    TimedBuildingModule timedBuildingModule = gameObjectToSpawn.GetComponent<TimedBuildingModule>();

    if (timedBuildingModule != null)
    {
      timedBuildingModule.iconOverride = icon;
      timedBuildingModule.timeToDestroy = timeDur;
      // Type None keeps every type branch in PlaceBuilding from matching.
      buildingModuleToPlace.buildingType = BuildingTypesEnum.None;
    }

    PlaceBuilding(false, buildingModuleToPlace, gameObjectToSpawn);
  }

  /// <summary>
  /// Spawns in a resource based on its resource type (as an int that was automatically generated)
  /// </summary>
  /// <param name="buildingTypeInt"> resource type derived from a list</param>
  public GameObject SpawnResource(ResourceType resourceType, bool isLargeDeposit, float rotation)
  {
    int index = prefabManager.prefabManagerScriptableObject.GetIndex(resourceType, isLargeDeposit); //Get the spawn index which is specific to the actes asset manager I have been using
    GameObject gameObjectToSpawn = Instantiate(prefabManager.prefabManagerScriptableObject.resourcePrefabs[index].gameObject, Vector3.zero, Quaternion.identity);
    gameObjectToSpawn.transform.SetParent(resourceSceneParentTransform);

    gameObjectToSpawn.transform.rotation = Quaternion.Euler(gameObjectToSpawn.transform.rotation.eulerAngles.x, rotation, gameObjectToSpawn.transform.rotation.eulerAngles.z);

    return gameObjectToSpawn;
  }

  public GameObject SpawnTumor(float rotation)
  {
    int index = prefabManager.prefabManagerScriptableObject.GetTumorIndex(); //Get the spawn index which is specific to the actes asset manager I have been using
    GameObject gameObjectToSpawn = Instantiate(prefabManager.prefabManagerScriptableObject.allPrefabs[index].gameObject, Vector3.zero, Quaternion.identity);
    gameObjectToSpawn.transform.SetParent(resourceSceneParentTransform);
    
    gameObjectToSpawn.transform.rotation = Quaternion.Euler(gameObjectToSpawn.transform.rotation.eulerAngles.x, rotation, gameObjectToSpawn.transform.rotation.eulerAngles.z);

    ExpeditionObject expeditionObject = gameObjectToSpawn.GetComponent<ExpeditionObject>();
    expeditionObject.Initialize();
    sceneReferenceController.explorationManager.expeditionObjects.Add(expeditionObject);

    return gameObjectToSpawn;
  }
  public Resource PlaceResource(Vector3 position, GameObject instantiatedResourceObject, bool overrideYPosition, bool isLargeDeposit)
  {
    instantiatedResourceObject.transform.position = position;
    Resource resource;
    Footprint solution = instantiatedResourceObject.GetComponent<Footprint>();
    resource = instantiatedResourceObject.GetComponent<Resource>();
    resource.resourceMaxAmount = Random.Range(resource.minDepositThreshold, resource.maxDepositThreshold + 1);
    resource.resourceAmount = resource.resourceMaxAmount;

    //Manager
    resourceManager.resourceList.Add(resource);

    if (resource != null)
    {
      ExpeditionObject expeditionObject = resource.gameObject.GetComponent<ExpeditionObject>();
      expeditionObject.Initialize();
      sceneReferenceController.explorationManager.expeditionObjects.Add(expeditionObject);
    }


    if (!overrideYPosition)
    {
      float placementHeight = terrainUtilities.SampleTerrainHeight(instantiatedResourceObject.transform.position);
      instantiatedResourceObject.transform.position = new Vector3(instantiatedResourceObject.transform.position.x, placementHeight, instantiatedResourceObject.transform.position.z);
    }

    // One bit per resource type, so type 3 checks bit 8. Resources on the lens mask with a lens
    // renderer mark their squares with a heavy path penalty, other large deposits use the default
    // tag, and the rest leave the grid untouched.
    ResourceTypeMask resourceLensColour = (ResourceTypeMask)(1 << (int)resource.resourceType);
    if (resourcesOnGrid.HasFlag(resourceLensColour) && resource.resourceLensRenderer)
    {
      // Without a Footprint, an 8-unit box around the position is used.
      terrainGridHandler.SetTerrainGridSquares(instantiatedResourceObject, solution != null ?
          solution.footprintPlaneMeshCollider.bounds : new Bounds(position, Vector3.one * 8),
          terrainGridHandler.resourceColour, SeekerTag.HeavyPenalty, false, 0, null, solution);
    }
    else if(isLargeDeposit)
    {
      terrainGridHandler.SetTerrainGridSquares(instantiatedResourceObject, solution != null ?
          solution.footprintPlaneMeshCollider.bounds : new Bounds(position, Vector3.one * 8),
          terrainGridHandler.resourceColour, SeekerTag.Default, false, 0, null, solution);
    }
    
    return resource;
  }
  /// <summary>
  /// Spawns in a resource based on the Unique index of what type of resource we are attempting to spawn
  /// </summary>
  /// <param name="buildingTypeInt"> resource type derived from a list</param>
  public Resource SpawnResourceAndPlaceAtAtLocation(ResourceType resourceType, bool isLargeDeposit, Vector3 position, float rotation, bool overrideYPosition)
  {
    GameObject gameObject = SpawnResource(resourceType , isLargeDeposit, rotation);
    return PlaceResource(position, gameObject, overrideYPosition, isLargeDeposit);
  }

  /// <summary>
  /// Spawns in a POI based on its point of interest type (as an int that was automatically generated)
  /// </summary>
  /// <param name="poiType"> resource type derived from a list </param>
  public GameObject SpawnPointOfInterest(int poiType, float rotation)
  {
    // poiType indexes spawnablePointsOfInterest, which is laid out by PointOfInterestTypes.
    GameObject gameObjectToSpawn = Instantiate(spawnablePointsOfInterest[poiType], this.transform.position, Quaternion.identity);
    gameObjectToSpawn.transform.SetParent(resourceSceneParentTransform);
    gameObjectToSpawn.transform.rotation = Quaternion.Euler(gameObjectToSpawn.transform.rotation.eulerAngles.x, rotation, gameObjectToSpawn.transform.rotation.eulerAngles.z);

    return gameObjectToSpawn;
  }

  public PointOfInterest PlacePointOfInterest(GameObject spawnedPOI, Vector3 position)
  {
    spawnedPOI.transform.position = position;
    PointOfInterest pointOfInterest = spawnedPOI.GetComponent<PointOfInterest>();

    pointOfInterestController.pointsOfInterest.Add(pointOfInterest);
    Footprint solution = spawnedPOI.GetComponent<Footprint>();
    ExpeditionObject expeditionObject = pointOfInterest.gameObject.GetComponent<ExpeditionObject>();
    expeditionObject.Initialize();
    sceneReferenceController.explorationManager.expeditionObjects.Add(expeditionObject);

    // Listed child objects are dropped to terrain height one by one.
    if (pointOfInterest.objectsToMoveOnPlacement != null)
    {
      for (int i = 0; i < pointOfInterest.objectsToMoveOnPlacement.Length; i++)
      {
        Vector3 temp = pointOfInterest.objectsToMoveOnPlacement[i].transform.position;
        temp.y = terrainUtilities.SampleTerrainHeight(temp);
        pointOfInterest.objectsToMoveOnPlacement[i].transform.position = temp;
      }
    }

    // Point-of-interest squares are marked invalid for building and given a heavy path penalty.
    terrainGridHandler.SetTerrainGridSquares(spawnedPOI, solution != null ? solution.footprintPlaneMeshCollider.bounds :
        new Bounds(spawnedPOI.transform.position, Vector3.one * 8), terrainGridHandler.invalidMainGridColour, SeekerTag.HeavyPenalty, false, 0, null, solution);

    return pointOfInterest;
  }


  /// <summary>
  /// Spawns the habitat prefab at the specified position and stores off the Habitat component as a habitat for global counting - currently not in use
  /// </summary>
  /// <param name="position"></param>
  /// <returns></returns>
  public Habitat SpawnHabitatAndPlaceAtLocation(Vector3 position, Bounds placementBounds, Biome biome, int placementAttempts, GameObject habitatPrefab, Bounds? exclusionBounds = null, BTBUtilities.Range? radialRange = null)
  {
    // All tiles use the first terrain tile's heightmap resolution for the biome threshold.
    float terrainTileRes = terrainUtilities.terrainList[0].terrainData.heightmapResolution;

    GameObject gameObjectToSpawn = Instantiate(habitatPrefab, position, Quaternion.identity, resourceSceneParentTransform);
    Habitat habitat = gameObjectToSpawn.GetComponent<Habitat>();
    Footprint solution = gameObjectToSpawn.GetComponentInChildren<Footprint>();

    Vector3 outputPoint;
    if (!SceneReferenceController.SR.terrainGenerator.GetPositionInBiome(placementBounds, placementAttempts, new Vector3(12f, 100f, 12f),
      (potentialPosition, distanceFromHub) =>
      {
        // Candidates must be at least 160 from the hub, inside the biome threshold and inside
        // camera bounds.
        if (distanceFromHub < 160 || !biome.CheckWithinBiomeThreshold(potentialPosition.x, potentialPosition.z, terrainTileRes) || !TerrainUtilities.InsideCameraBounds(potentialPosition))
        {
          return false;
        }

        return true;
      }, out outputPoint, exclusionBounds, solution, radialRange))
    {
      // Returns null when no spot passes, after destroying the instance, so callers must handle
      // null.
      Destroy(gameObjectToSpawn);
      return null;
    }
    // Registered only after a position was found.
    sceneReferenceController.wildlifeAcquisitionManager.allHabitats.Add(habitat);

    gameObjectToSpawn.name = biome.biomeName + "_Habitat";

    // This is -1 when the biome is not in generatedBiomes.
    habitat.biomeIndex = SceneReferenceController.SR.biomeController.generatedBiomes.IndexOf(biome);

    gameObjectToSpawn.transform.position = outputPoint;

    ExpeditionObject expeditionObject = habitat.gameObject.GetComponent<ExpeditionObject>();
    sceneReferenceController.explorationManager.expeditionObjects.Add(expeditionObject);
    expeditionObject.Initialize();

    //Do the "Place building function so that they get grid squares applied and added to the habitat biome.
    terrainUtilities.terrainGridHandler.SetTerrainGridSquares(gameObjectToSpawn, solution.footprintPlaneMeshCollider.bounds, terrainUtilities.terrainGridHandler.resourceColour, SeekerTag.Default, false, 0, null, solution);

    return habitat;
  }

  /// <summary>
  /// Spawns the habitat prefab at the specified position and stores off the Habitat component as a habitat for global counting - currently not in use
  /// </summary>
  /// <param name="position"></param>
  /// <returns></returns>
  public Habitat SpawnHabitatAndPlaceAtLocationInBiome(Vector3 position, Biome biome, bool starterHabitat, Bounds? exclusionBounds = null)
  {
    float maxPlacementAttempts = 1000f;
    float terrainTileRes = terrainUtilities.terrainList[0].terrainData.heightmapResolution;

    GameObject gameObjectToSpawn = Instantiate(sceneReferenceController.terrainGenerator.habitatPrefab, position, Quaternion.identity, resourceSceneParentTransform);

    Habitat habitat = gameObjectToSpawn.GetComponent<Habitat>();
    Footprint solution = gameObjectToSpawn.GetComponentInChildren<Footprint>();
    Vector3 outputPoint;

    Func<Vector3, float, bool> isValidHabitatPosition = (potentialPosition, distanceFromHub) =>
    {
      if (distanceFromHub < 160 || !biome.CheckWithinBiomeThreshold(potentialPosition.x, potentialPosition.z, terrainTileRes) || !TerrainUtilities.InsideCameraBounds(potentialPosition))
      {
        return false;
      }

      return true;
    };

    // Starter habitats pass a radial range from minimumClearRange to twice the default light
    // range.
    if (starterHabitat)
    {
      BuildingModule centralHubModule = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x => x.buildingModule.buildingType == BuildingTypesEnum.CentralHub).buildingModule;
      BuildingModule defaultLightModule = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x => x.buildingModule.buildingType == BuildingTypesEnum.IncandescentLight).buildingModule;

      int minimumClearRange = (int)centralHubModule.lightModule.GetLightRange() + Mathf.Max((int)solution.footprintPlaneMeshCollider.bounds.max.x,
        (int)solution.footprintPlaneMeshCollider.bounds.max.z);

      if (!SceneReferenceController.SR.terrainGenerator.GetPositionInBiome(biome.bounds, (int)maxPlacementAttempts, new Vector3(12, 100, 12),
      isValidHabitatPosition, out outputPoint, null, solution,
        new BTBUtilities.Range(minimumClearRange, (int)defaultLightModule.lightModule.GetLightRange() * 2)))
      {
        Destroy(gameObjectToSpawn);
        return null;
      }
    }
    else if (!SceneReferenceController.SR.terrainGenerator.GetPositionInBiome(biome.bounds, (int)maxPlacementAttempts, new Vector3(12, 100, 12),
      isValidHabitatPosition, out outputPoint, exclusionBounds, solution, null))
    {
      Destroy(gameObjectToSpawn);
      return null;
    }
    sceneReferenceController.wildlifeAcquisitionManager.allHabitats.Add(habitat);

    gameObjectToSpawn.name = biome.biomeName + "_Habitat";

    habitat.biomeIndex = SceneReferenceController.SR.biomeController.generatedBiomes.IndexOf(biome);

    gameObjectToSpawn.transform.position = outputPoint;

    ExpeditionObject expeditionObject = habitat.gameObject.GetComponent<ExpeditionObject>();
    sceneReferenceController.explorationManager.expeditionObjects.Add(expeditionObject);
    expeditionObject.Initialize();

    //Do the "Place building function so that they get grid squares applied and added to the habitat biome.
    terrainUtilities.terrainGridHandler.SetTerrainGridSquares(gameObjectToSpawn, solution.footprintPlaneMeshCollider.bounds, terrainUtilities.terrainGridHandler.resourceColour, SeekerTag.Default, false, 0, null, solution);

    return habitat;
  }

  /// <summary>
  /// Places the POI at the specified location
  /// </summary>
  /// <param name="position"></param>
  /// <returns></returns>
  public PointOfInterest SpawnPointOfInterestAndPlaceAtLocation(int poiType, Vector3 position)
  {
    GameObject poi = SpawnPointOfInterest(poiType, 0);

    return PlacePointOfInterest(poi, position);
  }


  /// <summary>
  /// Gets intended position on building face as a fraction of the largest extent of the grid occupied by the building (for rectangular size building modules)
  /// </summary>
  public Vector3 GetBuildingEdgePositionFromFaceWithOffset(BuildingModule building, ref bool isValid, Vector3 direction, bool useFaces, OctagonConnectionTypes octagonConnectionType)
  {
    // Returns the zero vector when no exit is chosen or when useFaces is true.
    Vector3 buildingPos = new Vector3(0, 0, 0);

    // isValid is written only in this branch; otherwise the caller's value stands.
    if (building.tunnelConnections.Count > 0 && useFaces == false) // For buildings with orientation
    {
      float lineShortestDistance = 9999;
      // Reset to -1 so that a building with no matching exit leaves -1 for PlaceBuilding.
      tunnelConnectionIndex = -1;
      for (int i = 0; i < building.tunnelConnections.Count; i++)
      {
        // if connection is of correct octagon connection type, is not blocked (occupied or blocked), and is closer to the line than previously found connections
        if (building.tunnelConnections[i].octagonConnectionType.HasFlag(octagonConnectionType) && building.tunnelConnections[i].occupied == false && building.tunnelConnections[i].blocked == false)
        {
          // line start point and end point

          Vector3 otherEndPoint = buildingVolumeRaycastHit.point + direction * 10;
          // Each exit is measured against a 10-unit segment from buildingVolumeRaycastHit along
          // the ray, so that hit must come from the current frame. Only exits of the requested
          // type that are neither occupied nor blocked compete.
          float distanceLineSegmentPoint = (BTBUtilities.DistanceLineSegmentPoint(buildingVolumeRaycastHit.point,
              otherEndPoint, building.tunnelConnections[i].pos + building.buildingFootprintCollider.transform.position));

          if (distanceLineSegmentPoint < lineShortestDistance)
          {
            lineShortestDistance = distanceLineSegmentPoint;
            tunnelConnectionIndex = i;
          }
        }
      }

      // if CheckClosestConnection() did find a tunnel connection less than 10m under the mouse.
      if (tunnelConnectionIndex != -1)
      {
        if (building.tunnelConnections[tunnelConnectionIndex].occupied == false)
        {
          isValid = true;
        }
        else
        {
          isValid = false;
        }

        Vector3 tunnelPosition = building.tunnelConnections[tunnelConnectionIndex].pos;
        buildingPos = building.buildingFootprintCollider.transform.position + tunnelPosition;

        // The tunnel preview faces the exit direction, flattened onto the horizontal plane.
        if (buildingModule.tunnelModule != null)
          buildingModule.tunnelModule.tunnelVisualRepresentationObject.transform.rotation = Quaternion.LookRotation(new Vector3(building.tunnelConnections[tunnelConnectionIndex].dirVector.x, 0,
        building.tunnelConnections[tunnelConnectionIndex].dirVector.z));
      }
      else
      {
        isValid = false;
      }
    }

    return buildingPos;
  }

  /// <summary>
  /// Spawns the following starting resources and adds them to the overall pool of resources available to the player - should be called at the onset of the game
  // LONG TERM PLAN FOR RESEARCH PROGRESSION** - However, having no default handler means block building placement in
  // all boundaries besides the grid we are focused on
  /// </summary>
  public void SpawnStartingResources()
  {
    // Needs the central hub in buildingManager.buildingModules and inside a biome.
    BuildingModule centralHubModule = buildingManager.buildingModules.FirstOrDefault(x => x.buildingType == BuildingTypesEnum.CentralHub);

    Vector3 spawnPosition = centralHubModule.transform.position;

    int currentBiomeIndex = sceneReferenceController.biomeController.GetNearestBiomeIndex(spawnPosition, 200);
    Biome currentBiome = sceneReferenceController.biomeController.generatedBiomes[currentBiomeIndex];

    // Bounds take a full size, so the area reaches half the maximum distance on each side of the
    // hub.
    Bounds areaBounds = new Bounds(spawnPosition, new Vector3(resourceSpawnMaximumDistanceFromCentralHub, 1,
      resourceSpawnMaximumDistanceFromCentralHub));
    Bounds exclusionBounds = new Bounds(spawnPosition, new Vector3(resourceSpawnMinimumDistanceFromCentralHub, 1,
      resourceSpawnMinimumDistanceFromCentralHub));
    BTBUtilities.Range range = new BTBUtilities.Range((int)resourceSpawnMinimumDistanceFromCentralHub, (int)resourceSpawnMaximumDistanceFromCentralHub);


    for (int i = 0; i < startingZoneResouceSpawnWeights.Count; i++)
    {
      // The maximum is exclusive for ints, so a range of 2 to 5 spawns 2, 3 or 4.
      int resourcesToSpawn = Random.Range(startingZoneResouceSpawnWeights[i].minimumAmountToSpawn,
        startingZoneResouceSpawnWeights[i].maximumAmountToSpawn);

      for (int j = 0; j < resourcesToSpawn; j++)
      {
        sceneReferenceController.terrainGenerator.TryToPlaceResourceInBounds(startingZoneResouceSpawnWeights[i].resourceType, startingZoneResouceSpawnWeights[i].isLargeDeposit, areaBounds, null, range);
      }
    }


    Footprint fp = prefabManager.prefabManagerScriptableObject.resourcePrefabs.FirstOrDefault(x => x.resourceScript.resourceType == ResourceType.Coal && x.resourceScript.isLargeResourceDeposit).gameObject.GetComponentInChildren<Footprint>();
    BuildingModule defaultLightModule = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x => x.buildingModule.buildingType == BuildingTypesEnum.IncandescentLight).buildingModule;


    // The clear range is the hub light range plus the larger footprint side times 8. A range of 60
    // and a 3 by 2 footprint give 84.
    int minimumClearRange = (int)centralHubModule.lightModule.GetLightRange() + Mathf.Max(fp.Height, fp.Width)* 8;
    //Crude - Coal must be placed first in order for coke to have a possible iron deposit spawnable nearby
    sceneReferenceController.terrainGenerator.TryToPlaceResourceInBounds(ResourceType.Coal, true, sceneReferenceController.biomeController.generatedBiomes[0].bounds, null,
      new BTBUtilities.Range(minimumClearRange, (int)defaultLightModule.lightModule.GetLightRange() * 2));

    Footprint fq = prefabManager.prefabManagerScriptableObject.resourcePrefabs.FirstOrDefault(x => x.resourceScript.resourceType == ResourceType.QuartzGlass && x.resourceScript.isLargeResourceDeposit).gameObject.GetComponentInChildren<Footprint>();
    sceneReferenceController.terrainGenerator.TryToPlaceResourceInBounds(ResourceType.QuartzGlass, true, sceneReferenceController.biomeController.generatedBiomes[0].bounds, null,
      new BTBUtilities.Range(minimumClearRange, (int)defaultLightModule.lightModule.GetLightRange() * 3));

    Footprint fi = prefabManager.prefabManagerScriptableObject.resourcePrefabs.FirstOrDefault(x => x.resourceScript.resourceType == ResourceType.Concrete && x.resourceScript.isLargeResourceDeposit).gameObject.GetComponentInChildren<Footprint>();
    sceneReferenceController.terrainGenerator.TryToPlaceResourceInBounds(ResourceType.Concrete, true, sceneReferenceController.biomeController.generatedBiomes[0].bounds, null,
      new BTBUtilities.Range(minimumClearRange, (int)defaultLightModule.lightModule.GetLightRange() * 3));

    currentBiome.GetAllResourcesInBiome();
    currentBiome.CalculateTotalResources();
  }

  /// <summary>
  /// Spawns the damaged version of the CentralHub where the player can salvage resources and find access points to the ruins on top of the ocean, also solo loous logs
  /// </summary>
  public void SpawnDestroyedCentralHub()
  {
    int index = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.DestroyedCentralHub);

    //Biome selection - DarkGlows for now
    Biome biome = BTBUtilities.First(sceneReferenceController.biomeController.generatedBiomes, x => x.biomeType == BiomeTypes.DarkGlows);

    if (biome == null)
    {
      Debug.LogError("Critical: Couldn't find biome to place destroyed central hub POI");
      return;
    }

    //Generate Position for the destroyed lab
    Vector3 hubSpawnPosition;
    // Up to 20 attempts, more than 500 from the hub, with a 150-unit box around the biome centre
    // passed as exclusion.
    sceneReferenceController.terrainGenerator.GetPositionInBiome(biome.bounds, 20, new Vector3(24, 24, 24), (potentialPosition, distanceFromHub) =>
    {
      if (biome.CheckWithinBiomeThreshold(potentialPosition.x, potentialPosition.z, biome.biomeResolution) && distanceFromHub > 500 &&
          TerrainUtilities.InsideCameraBounds(potentialPosition))
      {
        return true;
      }
      else
      {
        return false;
      }
    }, out hubSpawnPosition, new Bounds(biome.Position, new Vector3(150, 0, 150)));



    // The destroyed hub is both a building and a point of interest, so it is registered with both.
    GameObject destroyedHubBuilding = SpawnBuildingAndPlaceAtLocation(index, hubSpawnPosition).gameObject;
    currentPointOfInterest = destroyedHubBuilding.GetComponent<PointOfInterest>();
    pointOfInterestController.pointsOfInterest.Add(currentPointOfInterest);
    destroyedHubBuilding.GetComponent<ExpeditionObject>().Initialize();
    sceneReferenceController.explorationManager.expeditionObjects.Add(destroyedHubBuilding.GetComponent<ExpeditionObject>());
  }

  public void SpawnAnomalousCarcass()
  {
    //Biome selection - SeaGrassDunes for now
    Biome biome = BTBUtilities.First(sceneReferenceController.biomeController.generatedBiomes, x => x.biomeType == BiomeTypes.SeaGrassDunes);

    if (biome == null)
    {
      Debug.LogError("Critical: Couldn't find biome to place AnomalousCarcass POI");
      return;
    }

    //Generate Position for the anomalous carcass
    Vector3 anomalousCarcassPosition;
    // Same search as for the destroyed hub, but only more than 100 from the hub.
    sceneReferenceController.terrainGenerator.GetPositionInBiome(biome.bounds, 20, new Vector3(24, 24, 24), (potentialPosition, distanceFromHub) =>
    {
      if (biome.CheckWithinBiomeThreshold(potentialPosition.x, potentialPosition.z, biome.biomeResolution) && distanceFromHub > 100 &&
          TerrainUtilities.InsideCameraBounds(potentialPosition))
      {
        return true;
      }
      else
      {
        return false;
      }
    }, out anomalousCarcassPosition, new Bounds(biome.Position, new Vector3(150, 0, 150)));

    SpawnPointOfInterestAndPlaceAtLocation(16, anomalousCarcassPosition);
  }

  public Bounds SpawnTrench()
  {
    Bounds outputBounds = new Bounds();
    //Biome selection - Volcanic for now
    Biome biome = BTBUtilities.First(sceneReferenceController.biomeController.generatedBiomes, x => x.biomeType == BiomeTypes.Volcanic);

    float[] trenchRotations = {0, 90f, 180f, 270f};
    int rand = Random.Range(0, trenchRotations.Length-1);

    if (biome == null)
    {
      Debug.LogError("Critical: Couldn't find biome to place Trench POI");
      return outputBounds;
    }

    //dont forget to flip the y/z
    GameObject poiObject = SpawnPointOfInterest(6, trenchRotations[rand]);
    Footprint footprint = poiObject.GetComponent<Footprint>();
    lensController.trench = poiObject.GetComponent<ClickableObject>();

    if (footprint != null)
    {
      // Snapped from the footprint bounds before the position search.
      poiObject.transform.position = SnapObjectToGrid(footprint.footprintPlaneMeshCollider.bounds);
      // The footprint turns once per 90 degree step of the chosen yaw, so its squares match the
      // model.
      for (int i = 0; i < rand; i++)
      {
        footprint.Rotate(false);
      }
    }
    else
    {
      Debug.LogError("Missing footprint: " + poiObject.name);
    }

    //Generate Position for the trench
    Vector3 poiPosition;

    sceneReferenceController.terrainGenerator.GetPositionInBiome(biome.bounds, 1000, new Vector3(24, 24, 24), (potentialPosition, distanceFromHub) =>
    {
      // The trench reaches 155 units each way along its right axis and 45 along its forward axis.
      // All four ends must be inside camera bounds.
      if (!TerrainUtilities.InsideCameraBounds(potentialPosition - poiObject.transform.right * 155) || 
      !TerrainUtilities.InsideCameraBounds(potentialPosition + poiObject.transform.right * 155) ||
      !TerrainUtilities.InsideCameraBounds(potentialPosition + poiObject.transform.forward * 45) ||
      !TerrainUtilities.InsideCameraBounds(potentialPosition - poiObject.transform.forward * 45)) 
      {
        return false;
      }
      if (Vector3.Distance(potentialPosition, biome.Position) < 300)
      {
        return false;
      }

      float leftHeight = terrainUtilities.SampleTerrainHeight(potentialPosition - poiObject.transform.right * 155);
      float rightHeight = terrainUtilities.SampleTerrainHeight(potentialPosition + poiObject.transform.right * 155);
      float forwardHeight = terrainUtilities.SampleTerrainHeight(potentialPosition + poiObject.transform.forward * 45);
      float backHeight = terrainUtilities.SampleTerrainHeight(potentialPosition - poiObject.transform.forward * 45);
      

      // Refused when any end sample rises more than 7 above the centre.
      if (leftHeight - potentialPosition.y > 7 || rightHeight - potentialPosition.y > 7 || forwardHeight - potentialPosition.y > 7 || backHeight - potentialPosition.y > 7) //no steep slopes
      {
        return false;
      }

      // Must also be more than 1072 from the hub, and at least 300 from the biome centre as
      // checked above.
      if (biome.CheckWithinBiomeThreshold(potentialPosition.x, potentialPosition.z, biome.biomeResolution) && distanceFromHub > 1072 &&
          TerrainUtilities.InsideCameraBounds(potentialPosition))//min 1072
      {
        return true;
      }
      else
      {
        return false;
      }
    }, out poiPosition, null, footprint);

    // Half extents give a 360 by 160 by 90 box aligned with the trench.
    Collider[] blockedColliders = Physics.OverlapBox(poiPosition, new Vector3(180, 80, 45), poiObject.transform.rotation, blockingObjectsLayerMask);
    // Nothing is cleared unless more than one collider is found.
    if (blockedColliders.Length > 1)
    {
      for (int i = 0; i < blockedColliders.Length; i++)
      {
        // Everything with a Footprint except resources is removed: its squares go back to valid
        // first, then its object is destroyed.
        if (!blockedColliders[i].gameObject.CompareTag("Resource"))
        {
          Footprint colFootprint = blockedColliders[i].gameObject.GetComponentInParent<Footprint>();
          if (colFootprint)
          {
            SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquares(
              blockedColliders[i].gameObject, colFootprint != null ? colFootprint.footprintPlaneMeshCollider.bounds : new Bounds(blockedColliders[i].transform.position, Vector3.one * 8), SceneReferenceController.SR.objectPlacement.terrainGridHandler.validMainGridColour, SeekerTag.Default, true, 0, null, colFootprint
              );
            Destroy(colFootprint.gameObject);
          }
        }
      }
    }

    PlacePointOfInterest(poiObject, poiPosition);
    // The terrain hole uses the same yaw as the trench.
    terrainUtilities.CutTerrainHole(poiPosition, trenchRotations[rand]);
    outputBounds = footprint.footprintPlaneMeshCollider.bounds;
    return outputBounds;
  }

  public void SpawnCreatureHabitat()
  {
    //Biome selection - Anomalous for now
    Biome biome = BTBUtilities.First(sceneReferenceController.biomeController.generatedBiomes, x => x.biomeType == BiomeTypes.Anomalous);

    if (biome == null)
    {
      Debug.LogError("Critical: Couldn't find biome to place creature POI");
      return;
    }

    //Generate Position for the Creature - ideally a farism placement but for 1km from hub radius
    Vector3 spawnPosition = SceneReferenceController.SR.biomeController.generatedBiomes.Where(x => x.biomeType == BiomeTypes.Anomalous).FirstOrDefault().Position;
    // The creature point of interest sits at the centre of the first anomalous biome, dropped to
    // terrain height.
    spawnPosition.y = terrainUtilities.SampleTerrainHeight(spawnPosition);

    SpawnPointOfInterestAndPlaceAtLocation(7, spawnPosition);
  }

  /// <summary>
  /// Spawns x5 creature habitats at the location of a parasite infected animal's corpse, used by parasite activity script
  /// </summary>
  public void SpawnAnomalyHabitats(Vector3 pos, Biome biome)
  {
    Bounds bounds = new Bounds(pos, new Vector3(500, 5, 500));
    Bounds exclBounds = new Bounds(pos, new Vector3(300, 5, 300));
    // Five separate attempts inside a 500 box and outside a 300 box around the corpse, with up to
    // 3000 tries each. A failed attempt is logged and skipped.
    for (int i = 0; i < 5; i++)
    {
      Habitat habitat = SpawnHabitatAndPlaceAtLocation(pos, bounds, biome, 3000, sceneReferenceController.terrainGenerator.anomalyHabitatPrefab, exclBounds);

      if (habitat != null)
      {
        AnimalDefinition animalDefinition = wildlifeManager.wildlifeSCManager.GetAnimalDefinition(36);
        // Current and maximum population both start at the definition's maximum.
        habitat.habitant = new Habitat.Habitant(animalDefinition.animalID,animalDefinition.populationMax,animalDefinition.populationMax);
      }
      else
      {
        Debug.LogError("Could not find location to spawn habitat");
      }
    }
  }

  /// <summary>
  /// Any object that changes the logic the terrain grid's buildings snap to must use the 
  /// CheckValidByFootprint to alert the building that the terrain grid has changed and to not spawn
  /// within the territory of the new monstrosity placed on the terrain
  /// </summary>
  public void BuildingPlacementOverlapBox(BuildingModule buildingModule)
  {
    // Half extents reach 4 beyond the footprint on each horizontal side, and the power detection
    // range vertically.
    Vector3 overlapBox = new Vector3(buildingModule.buildingFootprintCollider.bounds.extents.x + 4,
      powerlineBuilder.powerLineDetectionRange.y,
      buildingModule.buildingFootprintCollider.bounds.extents.z + 4);
    Collider[] hitColliders =
      Physics.OverlapBox(buildingModule.transform.position, overlapBox);

    // debug
    BoxCastDebug.DrawBoxCastBox(buildingModule.transform.position, overlapBox,
      Quaternion.identity, Vector3.zero, Vector3.zero.magnitude, Color.red, 10);
    // A building with several colliders in the box is listed once per collider, and the placed
    // building itself can be among them.
    List<BuildingModule> foundBuildingModules = new List<BuildingModule>();

    //Get off the list of building modules that the building modules are register with here 
    for (int i = 0; i < hitColliders.Length; i++)
    {
      var hitCollider = hitColliders[i];
      BuildingModule hitBuildingModule = hitCollider.GetComponentInParent<BuildingModule>();
      if (hitBuildingModule != null)
      {
        foundBuildingModules.Add(hitBuildingModule);
      }
    }

    for (int i = 0; i < foundBuildingModules.Count; i++)
    {
      // Power lines leave the loop at once, so only the grid creation step below can apply to
      // them.
      if (buildingModule.powerLineModule != null)
      {
        break;
      }

      //If the building is a power generator and we have a power line to connect to
      if (foundBuildingModules[i].powerGeneratorModule != null && buildingModule.powerLineModule != null)
      {
        SceneReferenceController.SR.powerGridManager.AquireGrid(buildingModule, foundBuildingModules[i]);
      }
      //If the building is a power line and we're connecting it to other power lines then check if the power grid needs to be adjusted as well
      else if (foundBuildingModules[i].powerLineModule != null)
      {
        SceneReferenceController.SR.powerGridManager.AquireGrid(buildingModule, foundBuildingModules[i]);
      }

      if (foundBuildingModules[i].powerLineModule != null && foundBuildingModules[i].savableEntity.isReadyToSave)
      {
        foundBuildingModules[i].powerLineModule.AddBuildingModule(buildingModule);
      }

      if (buildingModule.powerGeneratorModule != null && foundBuildingModules[i].powerLineModule != null)
      {
        buildingModule.powerGeneratorModule.AddPowerLineModule(foundBuildingModules[i].powerLineModule);
        SceneReferenceController.SR.powerGridManager.AquireGrid(foundBuildingModules[i], buildingModule);
      }
    }

    //If we are placing a powerGenerator create a new grid
    if (buildingModule.powerGeneratorModule != null && buildingModule.powerGridRef == null)
    {
      // A generator that joined no grid starts its own.
      SceneReferenceController.SR.powerGridManager.CreateNewGrid(buildingModule);
    }
  }

  /// <summary>
  /// Checks if the building being placed is on power or not
  /// </summary>
  public bool CheckBuildingInRangeOfPowerLine(BuildingModule bm)
  {
    // The valid power colours go where other calls pass invalid ones, and the result is negated.
    bool isTestValid =
      terrainGridHandler.CheckValidByFootprint(bm.transform.position, bm.buildingFootprintCollider.bounds, 0, terrainGridHandler.texPower,
        terrainGridHandler.validPowerlineGridColours, null, bm.footprint);

    return !isTestValid;
  }

  /// <summary>
  /// Adds a building to the point of interest controller
  /// </summary>
  /// <param name="buildingToAdd"></param>
  public void AddBuildingToPointOfInterest(GameObject buildingToAdd)
  {
    PointOfInterest pointOfInterest = buildingToAdd.GetComponent<PointOfInterest>();
    pointOfInterestController.pointsOfInterest.Add(pointOfInterest);
  }

  public void PlaceAllPrefabs()
  {
    // Tunnels, power lines and drill extractors are skipped.
    int[] ignoreBuildingIndexes = new int[] {
      sceneReferenceController.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.ConnectingTunnel),
      sceneReferenceController.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.PowerLine),
      sceneReferenceController.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.DrillExtractor)
    };
    // Buildings are laid out 50 units apart along x from a fixed point.
    Vector3 start = new Vector3(2600, 88.46365f, 1500);
    Vector3 step = new Vector3(50, 0, 0);

    for (int i = 0; i < sceneReferenceController.prefabManager.prefabManagerScriptableObject.buildings.Count; i++)
    {
      if (ignoreBuildingIndexes.Contains(i))
        continue;

      SpawnBuildingAndPlaceAtLocation(i, start);
      start += step;
    }


  }

  public void PlaceNumberOfBuildings(int num)
  {
    int[] ignoreBuildingIndexes = new int[] {
      sceneReferenceController.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.ConnectingTunnel),
      sceneReferenceController.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.PowerLine),
      sceneReferenceController.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.DrillExtractor)
    };
    Vector3 start = new Vector3(2600, 88.46365f, 1500);
    Vector3 start2 = start;
    Vector3 step = new Vector3(50, 0, 0);
    Vector3 nextLine = new Vector3(0, 0, 50);
    int lineCount = 0;

    for (int i = 0; i < num; i++)
    {
      // Rows hold 9 buildings. Each new row moves 50 along z and restarts at the first x.
      if (lineCount >= 9)
      {
        lineCount = 0;
        start2 += nextLine;
        start2.x = start.x;
      }
      //Home is where the heart is
      int midasIndex = UnityEngine.Random.Range(0,
        sceneReferenceController.prefabManager.prefabManagerScriptableObject.buildings.Count);
      // Rerolls while the index is ignored, so the prefab list needs at least one entry outside
      // the ignore list.
      while (ignoreBuildingIndexes.Contains(midasIndex))
      {
        midasIndex = UnityEngine.Random.Range(0,
          sceneReferenceController.prefabManager.prefabManagerScriptableObject.buildings.Count);
      }

      SpawnBuildingAndPlaceAtLocation(midasIndex, start2);
      start2 += step;

      lineCount++;
    }


  }

  /// <summary>
  /// This function is to snap another building to a resources grid square
  /// </summary>
  /// <param name="b"></param>
  public Vector3 SnapObjectToGrid(Bounds b)
  {
    // Overwrites the shared grid snapping fields.
    SetUpGridSnapping(b);
    return GetCurrentTerrainPositionSnapping(b.center);
  }

  /// <summary>
  /// Determine whether a game object that uses distance as a factor of placement is in range of other objects that are defined by their location within the world
  /// and their range 
  /// </summary>
  public bool IsPlaceableObjectInRangeOfOthers(Vector3 currentGameObjectPosition, float extendedRange,
    List<Vector3> otherGameObjectPositions, List<float> otherGameObjectAOERanges,
    LineRenderer ln = null)
  {
    // Positions and ranges are parallel lists. The first source in range wins and the line points
    // at it. Empty lists return false.
    for (int i = 0; i < otherGameObjectPositions.Count; i++)
    {

      // In range when the distance is at most extendedRange plus that source's range, so 45 units
      // apart passes for 20 + 30.
      float distance = Vector3.Distance(currentGameObjectPosition, otherGameObjectPositions[i]);
      Vector3 direction = otherGameObjectPositions[i] - currentGameObjectPosition;

      //if we are within range of the current area light from its defined area of effect then return true
      if (distance <= extendedRange + otherGameObjectAOERanges[i])
      {
        //if the line renderer exists then we need to position it and turn it on as a visualisation
        if (ln)
        {
          // The line is drawn in its own local space, from zero to the offset of the source.
          Vector3[] pos = { Vector3.zero, distance * direction.normalized };
          ln.SetPositions(pos);
          ln.gameObject.SetActive(true);
        }

        //We aren't going to place in darkness and therefore loop over the light poisitions
        return true;
      }
    }

    //If the line renderer exists then we need to turn it off for performance saving and we dont want it on now cause we aren't placing near a light
    if (ln)
    {
      ln.gameObject.SetActive(false);
    }

    return false;
  }
  /// <summary>
  /// Interface Functions
  /// </summary>
  /// <returns></returns>
  
  public object SaveData()
  {
    // Only nextBuildingID is saved.
    SaveEntityData data = new SaveEntityData();

    data.nextBuildingID = nextBuildingID;

    return data;
  }
  public void LoadData(object loadData)
  {
    // The loaded object must be a boxed SaveEntityData; any other type throws.
    SaveEntityData data = (SaveEntityData)loadData;
    nextBuildingID = data.nextBuildingID;
  }

  [Header("Snap To Position")]
  public List<BuildingTypesEnum> researchModuleTypes = new List<BuildingTypesEnum>();
  /// <summary>
  /// True means the next snap-to-resource frame scans for a new target.
  /// </summary>
  bool firstPassSnap = true;

  [SerializeField]
  [Header("Starting Resources")]
  private List<ResourceSpawnInfo> startingZoneResouceSpawnWeights = new List<ResourceSpawnInfo>();
}
