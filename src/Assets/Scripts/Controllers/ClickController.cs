/*
 * Turns player mouse input into selection, hover highlighting and orders for units, buildings and
 * other clickable objects in the scene. Update caches a ray, a hover target and mouse-motion state
 * each frame. The Action_* methods are input handlers that act on that cached ray and the hit
 * fields. Left clicks select a clickable object and drive the matching UI panel, or finish a path
 * being drawn. Right clicks cancel path placement and send the selected unit to the clicked
 * resource, animal, damaged building or terrain point. Selection state lives in public fields that
 * other code reads, and DeselectClickedObject clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using Cinemachine;
using static ExtensionMethods;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

/// <summary>
/// Initialise must run before input arrives, because it sets the multi-select flags, subscribes to
/// building destruction and builds the nav mesh.
/// </summary>
public class ClickController : MonoBehaviour, IInitialise
{
    [Header("General References")]
    [SerializeField]
    PathController pathController;
    [SerializeField]
    ControllableUnitManager controllableUnitManager;
    [SerializeField]
    CrewManager crewManager;
    [SerializeField]
    PowerManager powerManager;
    [SerializeField]
    LensController lensController;
    [SerializeField]
    ObjectPlacement objectPlacement;
    [SerializeField]
    InputController inputController;

    [Header("Player")]
    public GameObject playerCamera;
    /// <summary>
    /// Holds units only while isMultiSelecting is set, and each such click appends one unit. A
    /// normal single unit click empties the list, so the lone selection is kept only in
    /// clickedControllableUnit.
    /// </summary>
    public List<ControllableUnit> clickedCrewMembers = new List<ControllableUnit>();

    [Header("Clicked")]
    public System.Action<BuildingModule> BuildingSelected;
    public ClickableObject clickedObject;
    public ClickableObject previouslyClickedObject;

    /// <summary>
    /// clickedBuildingModule is the current selection and goes back to null on deselect.
    /// lastClickedBuilding keeps the most recent non-null selection after that, until that building
    /// is destroyed.
    /// </summary>
    BuildingModule clickedBuildingModule;
    BuildingModule lastClickedBuilding;
    public BuildingModule ClickedBuildingModule
    {
        get
        {
            return this.clickedBuildingModule;
        }
        set
        {

            // Only non-null values are copied, so clearing the selection leaves
            // LastClickedBuilding pointing at the building that was selected before.
            if (value != null)
                LastClickedBuilding = value;

            clickedBuildingModule = value;
            // Subscribers are told about every assignment, null included, so a deselect also
            // raises BuildingSelected.
            BuildingSelected?.Invoke(clickedBuildingModule);
        }
    }
    public BuildingModule LastClickedBuilding
    {
        get
        {
            return this.lastClickedBuilding;
        }
        set
        {
            this.lastClickedBuilding = value;
        }
    }
    /// <summary>
    /// Set by Action_LeftClickDown before it calls LeftClickClickableObject, which reads these two
    /// fields rather than taking them as arguments.
    /// </summary>
    public BuildingModule raycastHitBuildingModule;
    public ControllableUnit raycastHitControllableUnit;

    [Header("Drones and Wildlife")]
    public ControllableUnit clickedControllableUnit;
    public AnimalDefinition clickedAnimal;
    Drone clickedDrone;
    public Resource clickedResource;
    public PointOfInterest clickedPointOfInterest;

    public AnomalyTumor clickedTumor;

    public BuildingModule clickedPowerGenerator;

    [HideInInspector]
    public BuildingModule clickedOxygenGenerator;

    [HideInInspector]
    public BuildingModule clickedVehicleManufacturingModule;

    [HideInInspector]
    public BuildingModule clickedSonarModule;

    [HideInInspector]
    public BuildingModule clickedScanningModule;


    [HideInInspector]
    public Crew clickedCrew;
    public BuildingModule clickedLight;

    [Header("Cursor")]
    public Texture2D cursorNormal;
    public Texture2D cursorInvalid;
    public Texture2D cursorAssignToBuilding;
    public Texture2D cursorCannotAssignToBuilding;
    public Texture2D currentCursor;

    [Header("Layers")]
    public LayerMask terrainBuildingClickableLayerMask;
    public LayerMask terrainLayerMask;
    public LayerMask buildingVolumeAndClickableObjectLayerMask;
    public LayerMask terrainBuildingLayerMask;
    public LayerMask crewLayerMask;
    public LayerMask buildingVolumeAndTerrainLayerMask;
    public LayerMask buildingVolumeLayerMask;


    [Header("Event Systems")]
    public EventSystem m_EventSystem;
    public Image selectionBoxImage;
    public RectTransform selectionBoxImageRectTransform;

    public bool isClickDragging;
    public bool isMultiSelecting;
    public bool isMultiSelectAvilable;

    [Header("Multi Selection")]
    public UnityEngine.Vector3 selectionBoxStartPosition = UnityEngine.Vector3.zero;
    public UnityEngine.Vector3 selectionBoxEndPosition = UnityEngine.Vector3.zero;
    public Rect selectionBoxRect = new Rect(0, 0, 0, 0);
    /// <summary>
    /// The latest shared hit results. Several methods overwrite raycastHitAll, and later code such
    /// as LeftClickClickableObject reads whatever the most recent raycast stored.
    /// </summary>
    public RaycastHit raycastHitAll;
    public RaycastHit raycastHitTerrain;
    /// <summary>
    /// The ray is copied from inputController in UpdateRaycasts. It is only refreshed while
    /// playerCamera is active, so input handlers can act on the last ray cached before that.
    /// </summary>
    public Ray ray;

    public bool isCyclingFLoors;
    public int floorIndex;

    public GameObject clickMarker;
    public Animator clickMarkerAnimator;

    [Header("Highlight")]

    ClickableObject hoveredObject;
    ClickableObject previouslyHoveredObject;
    public BuildingModule hoveredBuildingModule;
    /// <summary>
    /// -1 stands for no object cached. The hover code compares it with the instance ID of the
    /// object under the cursor, so the component lookups only run again when that object changes.
    /// </summary>
    public int previousBuildingInstanceID = -1;
    const float MouseTimeToBecomeIdle = 3f; // How long until cursor is considered idle
    const float MaxMouseDeltaToStayIdle = 0.3f; // What is the maximum delta of the mouse before it stops being idle
    float mouseIdleTime;
    Vector3 _lastMousePosition;
    public Vector3 WorldMousePosition { get; private set; }
    public bool IsMouseIdle { get; private set; }
    public float MouseSpeed { get; private set; }

    [Header("NavMesh Surface ")]
    public UnityEngine.AI.NavMeshSurface navMeshSurface;

    /// <summary>
    /// The hash of the "Clicked" animator parameter is computed once, so the marker animation can
    /// be switched without a string lookup on each click.
    /// </summary>
    private int clickedHash = Animator.StringToHash("Clicked");

    [HideInInspector]
    public bool duplicateActive;

    /// <summary>
    /// Refreshed in UpdateRaycasts, so click handlers see the UI-hover state from the most recent
    /// frame.
    /// </summary>
    bool pointerOnUI;


    public void Initialise(bool isLoaded)
    {
        isMultiSelecting = false;
        isMultiSelectAvilable = true;
        // lastClickedBuilding is cleared when that building is destroyed, so it never keeps a
        // destroyed building.
        SceneReferenceController.SR.buildingManager.OnBuildingDestroyed += OnBuildingDestroyed;
        // The nav mesh is baked here at start-up, after the flags above are reset.
        navMeshSurface.BuildNavMesh();
    }

    void OnBuildingDestroyed(BuildingModule bm)
    {
        // Only the last-clicked reference is cleared. The current selection in
        // clickedBuildingModule is left as it is.
        if (lastClickedBuilding == bm) lastClickedBuilding = null;
    }

    // Do the raycasts only if the camera is active
    void Update()
    {
        if (playerCamera.activeSelf)
        {
            UpdateRaycasts();
        }

        if (clickedControllableUnit != null)
        {
            // While a unit is selected, its path line is redrawn every frame so it follows the
            // moving unit.
            clickedControllableUnit.UpdatePathLineRenderer();
        }

        float mouseDelta = Vector3.Distance(Input.mousePosition, _lastMousePosition);
        // Exponential smoothing toward the current frame delta. At 60 fps the factor is 10*0.0167,
        // about 0.17, so from a speed of 0 a 50 pixel move gives about 8. Once a frame takes 0.1 s
        // or longer the factor clamps to 1 and the speed jumps straight to the delta.
        MouseSpeed += (mouseDelta - MouseSpeed) * Mathf.Clamp01(10 * Time.deltaTime);
        // A NaN would otherwise stay in MouseSpeed for good, because every later update adds to
        // it.
        if (float.IsNaN(MouseSpeed)) {
          MouseSpeed = 0;
        }
        // Moves under 0.3 pixels in a frame count as still and add to the idle time. Any larger
        // move resets it, so the cursor reads as idle only after more than 3 seconds of
        // near-stillness.
        if (mouseDelta < MaxMouseDeltaToStayIdle)
            mouseIdleTime += Time.deltaTime;
        else
            mouseIdleTime = 0;

        IsMouseIdle = mouseIdleTime > MouseTimeToBecomeIdle;
        _lastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// The right-click handler. It first undoes any path or lens placement in progress, and then
    /// gives orders only if a unit is selected.
    /// </summary>
    public void Action_RightClickDown()
    {
        // Cancel building a path
        CancelPlacingPath();
        // CancelPlacingPath only restores UI and lens state, so the path itself is dropped here.
        pathController.CancelDrawingPath(true);

        // If unit is selected
        if (clickedControllableUnit != null)
        {
            // If Raycast hits Buildings, Resources, Fish
            if (Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, buildingVolumeAndClickableObjectLayerMask))
            {
                BuildingModule buildingModule = raycastHitAll.collider.GetComponentInParent<BuildingModule>();

                if (raycastHitAll.collider.CompareTag("Resource"))
                {
                    // Any selected unit is sent toward the resource. Only mining tanks also take
                    // it as their mining target.
                    clickedControllableUnit.controllableUnitManager.ClickToMoveSubmarine(clickedControllableUnit, raycastHitAll.collider.gameObject.transform.position);

                    if (clickedControllableUnit.submarineType == SubmarineType.MiningTank)
                    {
                        Resource resource = raycastHitAll.collider.gameObject.GetComponentInParent<Resource>();

                        // When the clicked resource is of a different type from the current
                        // target, the player's choice is marked as set and the automatic search
                        // for a specific resource is switched off. Clicking another resource of
                        // the same type only changes the target object.
                        if (clickedControllableUnit.miningSubmarineModule.targetResourceToMine.resourceType != resource.resourceType)
                        {
                            clickedControllableUnit.miningSubmarineModule.hasPlayerSetResource = true;
                            clickedControllableUnit.miningSubmarineModule.searchingForSpecificResource = false;
                        }

                        clickedControllableUnit.miningSubmarineModule.targetResourceToMine = raycastHitAll.collider.gameObject.GetComponentInParent<Resource>();
                        lensController.SetResourceLens(-1);
                    }
                }
                else if (raycastHitAll.collider.tag == "Fish")
                {
                    // An animal is targeted only by a unit that has a hunting module, has no
                    // animal locked in and has submarine type NULL. Any other unit ignores the
                    // click on an animal.
                    if (clickedControllableUnit.huntingSubmarineModule != null && !clickedControllableUnit.huntingSubmarineModule.targetFishLockedIn && clickedControllableUnit.submarineType == SubmarineType.NULL)
                    {
                        clickedControllableUnit.huntingSubmarineModule.targetAnimal.animalObject = raycastHitAll.collider.gameObject.GetComponentInParent<ObjectToPool>();
                        clickedControllableUnit.huntingSubmarineModule.capturingSpecificAnimal = true;

                        clickedControllableUnit.huntingSubmarineModule.SetCaptureAnimalSharedFunctionality(clickedControllableUnit.huntingSubmarineModule.targetAnimal);
                    }

                }
                else if (buildingModule != null && buildingModule.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Damaged && clickedControllableUnit.submarineType == SubmarineType.ConstructionDrone)
                {
                    // Only construction drones respond to a damaged building. They move to it and
                    // keep it as the building they target.
                    clickedControllableUnit.controllableUnitManager.ClickToMoveSubmarine(clickedControllableUnit, buildingModule.gameObject.transform.position);
                    clickedControllableUnit.targetBuildingModule = buildingModule;
                }
            }
            // If unit selected has finished going to a spot and back to idle 
            else if (Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, terrainLayerMask)
                && (clickedControllableUnit.CurrentState == SceneReferenceController.SR.controllableUnitManager.controllableUnitIdleState ||
                    clickedControllableUnit.CurrentState == SceneReferenceController.SR.controllableUnitManager.controllableUnitMovingToDestinationState))
            {
                if (clickedControllableUnit.explorationSubmarineModule != null)
                {
                    // Units with an exploration module take no terrain move orders, and this exits
                    // before the click marker plays.
                    return;
                }
                else if (clickedControllableUnit.huntingSubmarineModule != null)
                {
                    if (clickedControllableUnit.huntingSubmarineModule.fishCaptured)
                    {
                        // A hunting unit that holds a captured animal releases it before it moves
                        // off.
                        clickedControllableUnit.huntingSubmarineModule.ReleaseAnimal();
                    }
                }

                GameObject tempClickToMoveTransform = new GameObject();
                // The destination keeps the unit's current height and takes only x and z from the
                // hit, so the unit moves level across the terrain.
                tempClickToMoveTransform.transform.position = new Vector3(raycastHitAll.point.x, clickedControllableUnit.transform.position.y, raycastHitAll.point.z);
                clickedControllableUnit.controllableUnitManager.ClickToMoveSubmarine(clickedControllableUnit, tempClickToMoveTransform.transform.position);

                Vector3 selectedHitPoint = new Vector3(raycastHitAll.point.x, raycastHitAll.point.y, raycastHitAll.point.z);
                if (clickedControllableUnit.hasAreaOfEffect)
                {
                    // The area-of-effect object goes to the true hit point, terrain height
                    // included, not to the unit's level.
                    clickedControllableUnit.objectAreaOfEffect.transform.position = selectedHitPoint;
                }

                clickMarkerAnimator.SetBoolParam(clickedHash, true);
                // The marker's Clicked flag is switched off again after 0.4 seconds by
                // DelayedRemoveClickEffect.
                StartCoroutine(DelayedRemoveClickEffect());
            }
        }
    }

    /// <summary>
    /// Restores UI and lens state for an abandoned placement. It does not cancel the path itself,
    /// which is why the callers follow it with pathController.CancelDrawingPath(true).
    /// </summary>
    public void CancelPlacingPath()
    {
        if (pathController.isDrawingPath)
        {
            // The hidden child building is shown again and the crew list is closed only when no
            // unit is selected, so a unit's selection UI stays as it is.
            if (!clickedControllableUnit)
            {
                if (ClickedBuildingModule && ClickedBuildingModule.childBuildingPrefab != null)
                {
                    ClickedBuildingModule.childBuildingPrefab.gameObject.SetActive(true);
                }

                SceneReferenceController.SR.menuController.menuControllerClickableObject.allAvailableCrewGameObject.SetActive(false);
            }
        }
        else
        {
            // When no path is being drawn, right clicking leaves power lens mode and tunnel
            // building mode instead.
            if (SceneReferenceController.SR.lensController.powerLensActive)
            {
                SceneReferenceController.SR.menuController.menuControllerLenses.TogglePowerLens(false);
                powerManager.PowerLinesOff();
            }

            if (SceneReferenceController.SR.tunnelBuilder.IsBuildingTunnel)
            {
                SceneReferenceController.SR.tunnelBuilder.IsBuildingTunnel = false;
            }
        }
    }

    /// <summary>
    /// Handles a double click only while the player camera is active and no object is being placed.
    /// A miss on empty space deselects the object, in the same way a left click on nothing does.
    /// </summary>
    void Action_LeftDoubleClick()
    {
        // Left double clicked on blank space and not placing a given building type, deselect currently clicked object
        if (playerCamera.activeSelf && objectPlacement.ObjectToPlaceState == ObjectPlacement.ObjectPlacementFunctionality.NULL)
        {
            // Double clicking on a building/resource
            if (!pointerOnUI && Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, buildingVolumeAndClickableObjectLayerMask))
            {
                // A hit on a building or clickable object passes the world hit point on to
                // LeftDoubleClickClickableObject.
                LeftDoubleClickClickableObject(raycastHitAll.point);
            }
            // Double clicking on empty space
            else if (!pointerOnUI)
            {
                if (clickedObject != null)
                {
                    DeselectClickedObject();
                }
                else if (previouslyClickedObject != null)
                {
                    DeselectPreviosulyClickedObject();
                }
            }

            // The active panel's update delegate runs even when the click was on UI, so the open
            // panel shows current values.
            if (SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate != null)
            {
                SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate();
            }
        }
    }

    void LeftDoubleClickClickableObject(Vector3 cameraFocusPosition)
    {
    }

    /// <summary>
    /// Shift plus left click starts placement of another building of the type under the cursor.
    /// </summary>
    public void Action_ShiftLeftClickDown()
    {
        if (EventSystem.current == null)
            return;
        // The last UI raycast result for the mouse is read from the input module. The cast assumes
        // the current module is an InputSystemUIInputModule. Clicks that landed on a UI-layer
        // object are ignored.
        var rayFromMousePostion = ((InputSystemUIInputModule)EventSystem.current.currentInputModule).GetLastRaycastResult(Mouse.current.deviceId);
        if (rayFromMousePostion.gameObject != null && rayFromMousePostion.gameObject.layer == LayerMask.NameToLayer("UI"))
            return;

        if (Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, terrainBuildingLayerMask))
        {
            BuildingModule raycastHitBuildingModule = null;
            raycastHitBuildingModule = raycastHitAll.collider.gameObject.GetComponentInParent<BuildingModule>();

            if (raycastHitBuildingModule != null)
            {
                DuplicateBuilding(raycastHitBuildingModule.buildingType);
            }
        }
    }

    /// <summary>
    /// The main left-click handler. Exceptions are logged and caught here so one bad click does not
    /// stop later input handling.
    /// </summary>
    public void Action_LeftClickDown()
    {
        try
        {
            if(!playerCamera.activeSelf)
                return;

            if (objectPlacement.ObjectToPlaceState != ObjectPlacement.ObjectPlacementFunctionality.NULL)
                return;

            bool clickedInteractable = false;
            // Check if you left clicked on a building while still creating the power path, then leftclick again to place the second node
            if (pathController.isDrawingPath && Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, terrainBuildingLayerMask))
            {
                if (pointerOnUI)
                {
                    CancelPlacingPath();
                    pathController.CancelDrawingPath(true);
                }
                else
                {
                    raycastHitBuildingModule = raycastHitAll.collider.gameObject.GetComponentInParent<BuildingModule>();
                    LeftClickPlacePath();
                    // Completing a path counts as an interactable click, so the deselect step
                    // below does not clear the current selection.
                    clickedInteractable = true;
                }
            }
            // Main Left mouse button, if not over UI and not mid building a path
            else if (!pointerOnUI && !pathController.isDrawingPath && Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, terrainBuildingClickableLayerMask))
            {
                GameObject raycastHitObject = raycastHitAll.collider.gameObject;
                raycastHitBuildingModule = raycastHitAll.collider.gameObject.GetComponentInParent<BuildingModule>();
                raycastHitControllableUnit = raycastHitAll.collider.gameObject.GetComponentInParent<ControllableUnit>();

                // If user hit a Building, ControllableUnit, or Drone
                if (buildingVolumeAndClickableObjectLayerMask == (buildingVolumeAndClickableObjectLayerMask | (1 << raycastHitObject.layer)))
                {
                    LeftClickClickableObject();

                    clickedInteractable = true;
                }
                // If user hit terrain
                else if (terrainLayerMask == (terrainLayerMask | (1 << raycastHitObject.layer)))
                {
                    // LeftClickTerrain clears clickedObject, so the step below then deselects
                    // previouslyClickedObject as well.
                    LeftClickTerrain();
                }
            }

            // Any click in the world that did not hit an interactable object deselects. Clicks
            // over UI or during path drawing keep the selection.
            if (!pointerOnUI && !clickedInteractable && !pathController.isDrawingPath)
            {
                if (clickedObject != null)
                {
                    DeselectClickedObject();
                }
                else if (previouslyClickedObject != null)
                {
                    DeselectPreviosulyClickedObject();
                }
            }

            if (SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate != null)
            {
                SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    void LeftClickTerrain()
    {
        DeselectClickedObject();
    }

    void LeftClickPlacePath()
    {
        // raycastHitBuildingModule must already hold the hit from this click, because the path is
        // finished on it.
        pathController.activePathBuilder.CompletePath(raycastHitBuildingModule);
    }
    /// <summary>
    /// Sets the clicked building's path line render active and holds the building panel that the player has clicked
    /// object is a ClickableObject like BuildingModule or ControllableUnit, but this also could be more in the future
    /// Sets the previously clicked object with the current clicked object
    /// Opens up the panel for that building or controllable cunit
    /// </summary>
    public void LeftClickClickableObject(ClickableObject clickableObject = null)
    {
        // Closes the crew list only when the newly hit building differs from the current one, so
        // clicking the same building again keeps the list open.
        FunctionalityBeforeClickNewBuilding();

        if (ClickedBuildingModule != null)
        {
            if (ClickedBuildingModule.dockModule != null)
            {
                ClickedBuildingModule.dockModule.DeactivateRoutesLineRenderer();
            }
        }

        // Goes through the property setter, so BuildingSelected fires with the new building, or
        // with null when a unit or other object was hit.
        ClickedBuildingModule = raycastHitBuildingModule;
        ClickableObject tempClickedObject = clickableObject;
        clickedObject = clickableObject;

        if (clickableObject == null)
        {
            // With no object passed in, the target is found from raycastHitAll. Callers must have
            // run a raycast that hit the intended collider first.
            tempClickedObject = raycastHitAll.collider.gameObject.GetComponentInParent<ClickableObject>();
            clickedObject = tempClickedObject;
        }

        // Highlight selection is swapped only when no path is being drawn and no path builder is
        // active. The previous object is deselected before the new one is selected, so clicking
        // the same object twice runs Deselect and then Select on it.
        if (!pathController.isDrawingPath && pathController.activePathBuilder == null)
        {
            if(previouslyClickedObject != null)
            {
                DeselectPreviosulyClickedObject();
            }

            if(tempClickedObject)
            {
                clickedObject.Select();
            }

            previouslyClickedObject = clickedObject;
        }

        if (clickedControllableUnit != null)
        {
            clickedControllableUnit.DeactivatePathLinerenderer();
            clickedControllableUnit = null;
        }

        // The unit comes from the field set by the caller, so it is null when the hit object has
        // no ControllableUnit in its parents.
        clickedControllableUnit = raycastHitControllableUnit;
        // Both generator references are cleared before the building checks below set at most one
        // of them again.
        ClearClickedGenerators();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleSubCyclePanel(false);

        // Audio
        if(tempClickedObject)
        {
            SceneReferenceController.SR.gameAudioController.PlayRandomAudioSourceFromArray(SceneReferenceController.SR.gameAudioController.buildingSelectionAudioSources);
        }

        // The branches below are tried in order: building, unit, resource, tumor, animal. The
        // first match decides which panel opens, and a hit on none of them clears the crew
        // selection.
        if (ClickedBuildingModule)
        {

            if(ClickedBuildingModule.dockModule != null)
            {
                ClickedBuildingModule.dockModule.ActivateRoutesLineRenderer();
            }
            else if(ClickedBuildingModule.tunnelConnectionModule != null)
            {
                // A hit on a tunnel connection is redirected to the building above it. The search
                // starts from the parent transform, because GetComponentInParent also checks the
                // object itself and would return the connection again. The setter fires
                // BuildingSelected a second time.
                ClickedBuildingModule = ClickedBuildingModule.transform.parent.GetComponentInParent<BuildingModule>();
            }

            SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[(int)ClickableObjectUI.ClickablePanels.BuildingSelected]);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SetActivePanel((int)ClickableObjectUI.ClickablePanels.BuildingSelected);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SetUpClickedBuildingUI(ClickedBuildingModule.buildingType);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SetActivePanelButton((int)ClickableObjectUI.ClickablePanels.BuildingSelected);
            // The update delegate is stored so that later clicks and double clicks can refresh
            // this panel, and it is run once now to fill it.
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateClickedBuildingUI;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate();
            SceneReferenceController.SR.menuController.menuControllerClickableObject.ShowHideBuildingCyclePanel();

            if (ClickedBuildingModule.buildingRoles.Count >= 0)
            {
                SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateAllExternalCrewScrollView(ClickedBuildingModule);
                SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingCrewInternalScrollView();
            }

            
            

            if (ClickedBuildingModule.powerGeneratorModule)
            {
                // Taken from the hit collider rather than from ClickedBuildingModule, so it
                // depends on raycastHitAll from this click.
                clickedPowerGenerator = raycastHitAll.collider.gameObject.GetComponentInParent<BuildingModule>();
                clickedOxygenGenerator = null;
                SceneReferenceController.SR.menuController.menuControllerClickableObject.powerGeneratorHasRetrievedAllocatedPowers = false;
            }

            else if (ClickedBuildingModule.sonarModule)
            {
                clickedSonarModule = ClickedBuildingModule;
            }

            else if (ClickedBuildingModule.sonarTowerModule || ClickedBuildingModule.defensiveTowerModule)
            {
                clickedScanningModule = ClickedBuildingModule;
            }

            else if (ClickedBuildingModule.lightModule)
            {
                clickedLight = ClickedBuildingModule;
            }
            else if (ClickedBuildingModule.oxygenGeneratorModule)
            {
                clickedOxygenGenerator = ClickedBuildingModule;
                clickedPowerGenerator = null;
            }
            else if (ClickedBuildingModule.vehicleManufacturingModule)
            {
                clickedVehicleManufacturingModule = ClickedBuildingModule;
                SceneReferenceController.SR.menuController.menuControllerClickableObject.currentVehicleManufacturingBuilding = ClickedBuildingModule;
            }
        }
        else if (clickedControllableUnit)
        {
            if (clickedControllableUnit.explorationSubmarineModule == null)
            {
                clickedControllableUnit.ActivatePathLinerenderer();
            }

            // Subscribes the unit panel to the unit's status changes. DeselectClickedObject
            // removes the subscriptions again through ClearAllSubscriptions.
            clickedControllableUnit.OnSubStatusChange += SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateControllableUnitUI;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectMainPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[(int)ClickableObjectUI.ClickableMainPanels.ControllableUnitSelected]);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateControllableUnitUI;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.ResetResourceHeldList();
            SceneReferenceController.SR.menuController.menuControllerClickableObject.ShowHideSubCyclePanel();

            // Console builds move controller focus to a fixed starting button so the unit panel
            // can be used without a mouse.
            if (VersionController.VC.isConsoleVersion)
            {
                SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.huntingDroneStartingButton);
            }

            if (isMultiSelecting)
            {
                clickedCrewMembers.Add(clickedControllableUnit);
            }
            else
            {
                clickedCrewMembers.Clear();
            }
        }
        else if (raycastHitAll.collider.gameObject.GetComponentInParent<Resource>() != null)
        {
            clickedResource = raycastHitAll.collider.gameObject.GetComponentInParent<Resource>();
            // The clicked resource is stored even when it is not lit, but the method returns
            // before any panel opens. The tumor branch below does the same.
            if(!clickedResource.Lit)return;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectMainPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[(int)ClickableObjectUI.ClickableMainPanels.PointOfInterestSelected]);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateResourceUI;
        }
        else if (raycastHitAll.collider.gameObject.GetComponentInParent<AnomalyTumor>() != null)
        {
            clickedTumor = raycastHitAll.collider.gameObject.GetComponentInParent<AnomalyTumor>();
            if(!clickedTumor.Lit)return;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectMainPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[(int)ClickableObjectUI.ClickableMainPanels.PointOfInterestSelected]);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateTumorUI;
        }
        else if (raycastHitAll.collider.gameObject.GetComponentInParent<AnimalClickableObject>() != null)
        {
            // The animal's definition is stored rather than the clicked component, and the shared
            // point-of-interest panel shows it.
            clickedAnimal = raycastHitAll.collider.gameObject.GetComponentInParent<AnimalClickableObject>()?.animal.animalDefinition;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectMainPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[(int)ClickableObjectUI.ClickableMainPanels.PointOfInterestSelected]);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateAnimalUI;
        }
        else
        {
            DeselectCrewMembers();
        }
    }

    public void FunctionalityBeforeClickNewBuilding()
    {
        // The crew list is hidden only when a different building was hit, including when the hit
        // was not a building at all, so reselecting the same building keeps it open.
        if (ClickedBuildingModule != null && ClickedBuildingModule != raycastHitBuildingModule)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.allAvailableCrewGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the whole current selection. Line renderers and menus go first, and the references
    /// are nulled last, because the earlier steps still read clickedControllableUnit and
    /// ClickedBuildingModule.
    /// </summary>
    public void DeselectClickedObject()
    {
        if (clickedControllableUnit != null)
        {
            clickedControllableUnit.DeactivatePathLinerenderer();
        }

        if (SceneReferenceController.SR.menuController.menuControllerBuilding.buildingSelectionMenuOpen)
        {
            SceneReferenceController.SR.menuController.menuControllerBuilding.OpenCloseBuildingSelectionMenu();
        }

        // Power lines are hidden unless the power lens is on, since the lens shows them on
        // purpose.
        if (!lensController.powerLensActive)
        {
            powerManager.PowerLinesOff();

        }

        // The resource lens is toggled only when a mining tank was selected, the case where
        // selecting the tank had the lens showing.
        if (lensController.resourceLensActive)
        {
            if (clickedControllableUnit != null)
            {
                if(clickedControllableUnit.submarineType == SubmarineType.MiningTank)
                {
                    SceneReferenceController.SR.menuController.menuControllerLenses.ToggleResourceLens();
                }
            }
            
        }

        if (clickedObject != null)
        {
            clickedObject.Deselect();
            // Closes every clickable-object panel, brings back the HUD and drops the panel update
            // delegate and the current building and role, so nothing refreshes a closed panel.
            SceneReferenceController.SR.menuController.HUDCanvas.SetActive(true);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseAllPanels();
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = null;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule = null;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentBuildingRole = null;
        }

        if(ClickedBuildingModule != null)
        {
            if (ClickedBuildingModule.dockModule != null)
            {
                ClickedBuildingModule.dockModule.DeactivateRoutesLineRenderer();
            }

            // Assigning null goes through the property setter, so BuildingSelected fires with null
            // and LastClickedBuilding stays as it was.
            SceneReferenceController.SR.menuController.menuControllerClickableObject.ClearAllSubscriptions(ClickedBuildingModule);
            ClickedBuildingModule = null;
        }

        if (clickedControllableUnit != null)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.ClearAllSubscriptions(clickedControllableUnit);
            clickedControllableUnit = null;
        }

        // previouslyClickedObject is not cleared here. Callers that also need it cleared call
        // DeselectPreviosulyClickedObject.
        clickedObject = null;
    }

    public void DeselectPreviosulyClickedObject()
    {
        if (previouslyClickedObject != null)
        {
            previouslyClickedObject.Deselect();
        }

        if (previouslyClickedObject != null)
        {
            previouslyClickedObject = null;
        }
    }

    /// <summary>
    /// Called each frame from Update while the camera is active. It refreshes the ray, the terrain
    /// hit, the UI flag and WorldMousePosition, then settles the hover highlight. Each mode returns
    /// early, so the checks run in priority order: placement, path drawing, crew, then general
    /// objects.
    /// </summary>
    void UpdateRaycasts()
    {
        ray = inputController.currentPrimaryRay;

        // The terrain hit is stored in the public raycastHitTerrain field for other code. Nothing
        // in this class reads it.
        Physics.Raycast(ray, out raycastHitTerrain, ConstantData.LevelData.RaycastLength, terrainLayerMask);

        // Pointer ID -1 is the mouse in EventSystem, so this reports whether the mouse is over a
        // UI element.
        pointerOnUI = EventSystem.current.IsPointerOverGameObject(-1);

        // Raycast while ghost is active
        if (objectPlacement.ObjectToPlaceState != ObjectPlacement.ObjectPlacementFunctionality.NULL)
        {
            if(previouslyHoveredObject != null && previouslyHoveredObject.highlightOnHover)
            {
                previouslyHoveredObject.HoverExit();
                previouslyHoveredObject = null;
            }
            previousBuildingInstanceID = -1;
            return;
        }

        // Placing power path lines raycast on buildings, terrain, or display that player raycasted on nothing
        if (pathController.isDrawingPath && Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, terrainBuildingLayerMask))
        {
            GameObject raycastHitObject = raycastHitAll.collider.gameObject;
            WorldMousePosition = raycastHitAll.point;

            int currentBuildingInstanceID = raycastHitObject.GetInstanceID();

            // The component lookups run only when the collider under the cursor changes. During
            // path drawing the new target is not highlighted. It is only kept in hoveredObject and
            // hoveredBuildingModule for the path code.
            if (currentBuildingInstanceID != previousBuildingInstanceID)
            {
                hoveredObject = raycastHitObject.GetComponent<ClickableObject>();

                if (hoveredObject == null)
                {
                    hoveredObject = raycastHitObject.GetComponentInParent<ClickableObject>();
                }

                hoveredBuildingModule = raycastHitObject.GetComponentInParent<BuildingModule>();
            }

            if (previouslyHoveredObject != null)
            {
                if (previousBuildingInstanceID != currentBuildingInstanceID)
                {
                    previouslyHoveredObject.HoverExit();
                    previouslyHoveredObject = null;
                }

                // The cached ID moves forward only while something is highlighted. With nothing
                // highlighted the lookups above run every frame.
                previousBuildingInstanceID = currentBuildingInstanceID;
            }

            return;
        }
        // Raycast for Crew
        if (Physics.Raycast(ray, out raycastHitAll, 700f, crewLayerMask))
        {
            if (pathController.pathType == PathType.Power && pathController.isDrawingPath)
                return;

            GameObject raycastHitObject = raycastHitAll.collider.gameObject;
            WorldMousePosition = raycastHitAll.point;

            if (crewLayerMask == (crewLayerMask | (1 << raycastHitObject.layer)))
            {
                int currentCrewInstanceID = raycastHitObject.GetInstanceID();

                if (currentCrewInstanceID != previousBuildingInstanceID)
                {
                    hoveredObject = raycastHitObject.GetComponentInParent<ClickableObject>();
                }

                if (previouslyHoveredObject != null)
                {

                    if (previousBuildingInstanceID != currentCrewInstanceID)
                    {
                        previouslyHoveredObject.HoverExit();
                        previouslyHoveredObject = null;
                    }

                    previousBuildingInstanceID = currentCrewInstanceID;
                }

                // This branch highlights crew only while pointerOnUI is true, the opposite of the
                // building branch below.
                if (hoveredObject != null && hoveredObject.highlightOnHover && pointerOnUI)
                {
                    hoveredObject.HoverEnter();
                    previouslyHoveredObject = hoveredObject;
                }
            }

            return;
        }
        // Raycast for highlight
        if (Physics.Raycast(ray, out raycastHitAll, ConstantData.LevelData.RaycastLength, terrainBuildingClickableLayerMask))
        {
            if (pathController.pathType == PathType.Power && pathController.isDrawingPath)
                return;

            GameObject raycastHitObject = raycastHitAll.collider.gameObject;
            WorldMousePosition = raycastHitAll.point;

            if (buildingVolumeAndClickableObjectLayerMask == (buildingVolumeAndClickableObjectLayerMask | (1 << raycastHitObject.layer)))
            {
                int currentBuildingInstanceID = raycastHitObject.GetInstanceID();

                if (currentBuildingInstanceID != previousBuildingInstanceID)
                {
                    hoveredObject = raycastHitObject.GetComponent<ClickableObject>();

                    if (hoveredObject == null)
                    {
                        hoveredObject = raycastHitObject.GetComponentInParent<ClickableObject>();
                    }

                    hoveredBuildingModule = raycastHitObject.GetComponentInParent<BuildingModule>();
                }

                // While a path is being drawn, hoveredObject and hoveredBuildingModule are updated
                // but no highlight changes.
                if (pathController.isDrawingPath)
                    return;

                if (previouslyHoveredObject != null)
                {

                    if (previousBuildingInstanceID != currentBuildingInstanceID)
                    {
                        previouslyHoveredObject.HoverExit();
                        previouslyHoveredObject = null;
                    }

                    previousBuildingInstanceID = currentBuildingInstanceID;
                }

                if (hoveredObject != null && hoveredObject.highlightOnHover && !pointerOnUI)
                {
                    hoveredObject.HoverEnter();
                    previouslyHoveredObject = hoveredObject;
                }
            }
            else if (terrainLayerMask == (terrainLayerMask | (1 << raycastHitObject.layer)))
            {
                hoveredBuildingModule = null;
                previousBuildingInstanceID = -1;

                if (previouslyHoveredObject != null)
                {
                    previouslyHoveredObject.HoverExit();
                    previouslyHoveredObject = null;
                }
            }
        }
        else
        {
            // Nothing hit: the hovered building and highlight are cleared, but
            // previousBuildingInstanceID keeps its last value.
            hoveredBuildingModule = null;

            if (previouslyHoveredObject != null)
            {
                previouslyHoveredObject.HoverExit();
                previouslyHoveredObject = null;
            }
        }
    }

    /// <summary>
    /// An on-demand check that uses only the building-volume layers and the cached ray. It returns
    /// null when no building volume is under the cursor.
    /// </summary>
    public BuildingModule CheckHoverBuilding()
    {
        RaycastHit hit;
        BuildingModule bm = null;

        if (Physics.Raycast(ray, out hit, ConstantData.LevelData.RaycastLength, buildingVolumeLayerMask))
        {
            bm = hit.collider.gameObject.GetComponentInParent<BuildingModule>();
        }

        return bm;

    }

    public void ClearClickedGenerators()
    {
        clickedOxygenGenerator = null;
        clickedPowerGenerator = null;
    }

    /// <summary>
    /// Clears only the unit reference and the multi-select list. The unit's path line and panel
    /// subscriptions are left as they are.
    /// </summary>
    public void DeselectCrewMembers()
    {
        clickedControllableUnit = null;
        clickedCrewMembers.Clear();
    }

    /// <summary>
    /// Started by Action_RightClickDown after it sets the marker's Clicked flag. After 0.4 seconds
    /// it sets the flag back to false so the marker animation can play again on the next order.
    /// </summary>
    private IEnumerator DelayedRemoveClickEffect()
    {
        yield return new WaitForSeconds(0.4f);

        clickMarkerAnimator.SetBoolParam(clickedHash, false);
    }

    public void SetCursorNormal()
    {
        // The hotspot (30, 10) is the pixel within cursorNormal that counts as the click point.
        // The invalid cursor below uses its top-left corner.
        Cursor.SetCursor(cursorNormal, new Vector2(30, 10), CursorMode.Auto);
    }
    public void SetCursorInvalid()
    {
        Cursor.SetCursor(cursorInvalid, new Vector2(0, 0), CursorMode.Auto);
    }
    /// <summary>
    /// Starts placement of another building of the given type, and only while nothing else is being
    /// placed. A building locked in the tech tree shows the localized locked alert instead.
    /// </summary>
    public void DuplicateBuilding(BuildingTypesEnum buildingToDuplicate)
    {
        if (SceneReferenceController.SR.objectPlacement.ObjectToPlaceState == ObjectPlacement.ObjectPlacementFunctionality.NULL)
        {

            // The cost list is looked up here, but its result is not used in this method.
            SceneReferenceController.SR.buildingManager.GetBuildingCostList(buildingToDuplicate);

            if (SceneReferenceController.SR.techTreeController.isBuildingUnlocked(buildingToDuplicate))
            {
                // Only include buildings that are not excluded from the building list
                List<BuildingPrefab> onlyBuildingsList = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings.Where(x => x.excludeFromBuildingList == false).ToList();

                // The Trench Extractor cannot be duplicated
                if (buildingToDuplicate != BuildingTypesEnum.TrenchExtractor)
                {
                    // SpawnGameObject is called once for each remaining entry whose module has the
                    // matching type. With exactly one matching entry, one placement starts.
                    for (int i = 0; i < onlyBuildingsList.Count(); i++)
                    {
                        if (onlyBuildingsList[i].buildingModule.buildingType == buildingToDuplicate)
                        {
                            SceneReferenceController.SR.objectPlacement.SpawnGameObject(buildingToDuplicate);
                        }
                    }
                }
            }
            else
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_LockedItemText"), OutcomePanels.Invalid);
            }
        }
    }
}
