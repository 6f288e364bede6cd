/*
 * Drives the interactive placement of a power line. A path request between a start and an end
 * transform returns graph nodes; these become terrain-height world positions and then the points
 * of one spline mesh. StartPath creates the spline object and makes the first request, UpdatePath
 * repeats it as the end moves, and each result passes through CalculatePathPowerlinePositions,
 * which then runs the stored callback. Validate runs the checks, recolours the line and the
 * terrain grid, and rebuilds the set of powered buildings along the line; add and remove events on
 * that set toggle each building's flag and lens visuals. CompletePath validates again, deducts the
 * cost, parents the spline to the current power line module and connects buildings and grids,
 * while CancelPath undoes all of it. The pathbuilder and pathController fields are set in Start,
 * so the path methods need Start to have run first.
 */
using System;
using System.Collections.Generic;
using Dreamteck.Splines;
using Lean.Pool;
using UnityEngine;
using PathCreation;
using TMPro;
using Pathfinding;
using JBooth.MicroSplat;
using Pathfinding.Drawing;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

/// <summary>
/// Start reads the PathbuilderModule from this same GameObject, and this attribute guarantees one
/// is present.
/// </summary>
[RequireComponent(typeof(PathbuilderModule))]
public class PowerlineBuilder : MonoBehaviour, IPathBuilder
{
    /// <summary>
    /// Observable so that every Add or Remove raises CollectionChanged, which the handler
    /// subscribed in Awake uses to keep each building's IsNearConstructionPowerline flag in step
    /// with membership.
    /// </summary>
    private ObservableCollection<BuildingModule> buildingsInRange = new ObservableCollection<BuildingModule>();

    /// <summary>
    /// Set by CalculatePathStart and invoked at the end of CalculatePathPowerlinePositions, so only
    /// the callback from the most recent request survives.
    /// </summary>
    private Action OnPowerlineFinished;
    public PathbuilderModule pathbuilder;
    private PathController pathController;
    /// <summary>
    /// Added to the sampled terrain height of every node; terrain at 5.0 gives a node height of 6.0
    /// with the default value.
    /// </summary>
    public float powerlineHeightOffset = 1.0f;

    /// <summary>
    /// Passed as the range to IsPlaceableObjectInRangeOfOthers for each checked point in
    /// CheckInRangeOfLights.
    /// </summary>
    public float darknessBuildRange = 120f;

    [Header("Power Line Info")]
    public Vector3 powerLineDetectionRange;
    public GameObject powerSplinePrefab;
    /// <summary>
    /// Only colliders on these layers are returned by the segment box casts.
    /// </summary>
    [SerializeField] private LayerMask powerLineBuildingModuleLayerMask;
    /// <summary>
    /// Both transforms live on the PathbuilderModule, and their positions at the time of
    /// CalculatePathStart are the two ends of the next path request.
    /// </summary>
    public Transform PathStartTransform
    {
        get { return pathbuilder.pathStartTransform; }
    }
    public Transform PathEndTransform
    {
        get { return pathbuilder.pathEndTransform; }
    }

    /// <summary>
    /// Stored on the PathbuilderModule, so the spline builder, the cost and the light-range check
    /// all read the same array.
    /// </summary>
    public Vector3[] NodePositions
    {
        get { return pathbuilder.nodePositions; }
        set { pathbuilder.nodePositions = value; }
    }
    /// <summary>
    /// Integer divisor in GetPowerLineCost; a larger value makes longer lines cheaper per node.
    /// </summary>
    public int divideNodeLengthForResourceCost = 4;
    /// <summary>
    /// Spline object instantiated in StartPath; CancelPath destroys it.
    /// </summary>
    public GameObject starterPowerline;

    /// <summary>
    /// When true, CalculatePathPowerlinePositions throws at its start, so the catch block logs and
    /// the callback still runs without the spline changing.
    /// </summary>
    public bool forceThrow = false;

    private void Awake()
    {
        // Subscribing here, before Start, means the first building added during any path work
        // already raises a handled event.
        buildingsInRange.CollectionChanged += buildingsInRangeCollectionChanged;
    }

    /// <summary>
    /// Gathers the buildings carried by an Add or Remove event, sets their flag, and passes them to
    /// the lens controller in one call; any other action, such as Reset, gives an empty list to
    /// that same call.
    /// </summary>
    private void buildingsInRangeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        List<BuildingModule> changedBuildings = new List<BuildingModule>();
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (BuildingModule building in e.NewItems)
            {
                building.IsNearConstructionPowerline = true;
                changedBuildings.Add(building);
            }    
        }

        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            foreach (BuildingModule building in e.OldItems)
            {
                building.IsNearConstructionPowerline = false;
                changedBuildings.Add(building);
            }    
        }

        SceneReferenceController.SR.lensController.UpdatePowerLensBuildingVisuals(changedBuildings);
    }

    #region powerline functions
    public void CancelPath(System.Action callback = null)
    {
        // Unpaints the grid squares saved for this module before the spline objects and the module
        // are destroyed.
        ClearCurrentGrid();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleDraggableObjectCostingUI(BuildingTypesEnum.ConnectingTunnel, false);
        ResetSplineObjects();
        // Hands the graph nodes back and resets the path controller so that no builder is active
        // and no path is being drawn.
        pathbuilder.ReleaseEditedGraphNodes();
        SceneReferenceController.SR.powerManager.PowerLinesOff();
        pathController.pathType = PathType.None;
        pathController.activePathBuilder = null;
        pathController.isDrawingPath = false;
        pathController.objectPlacement.SetTerrainGrid(false);
        if (starterPowerline != null) Destroy(starterPowerline.gameObject);

        //Activate power a line module for savableEntity!!
        pathController.currentPowerLineModule.buildingModule.savableEntity.isReadyToSave = true;

        // Destroys the power line module that was being placed, so cancelling leaves no building
        // behind.
        if (pathController.currentPowerLineModule != null)
        {
            Destroy(pathController.currentPowerLineModule.gameObject);
        }
        // Removing one item at a time raises a Remove event for each, which clears every flag;
        // Clear would raise Reset, and the handler clears no flags for Reset.
        while (buildingsInRange.Count > 0)
            buildingsInRange.RemoveAt(0);
        // The callback runs last, after all teardown is done.
        if (callback != null) callback();
    }

    /// <summary>
    /// Destroys every spline GameObject and empties the computer and collider lists; the other
    /// lists keep their entries until StartPath replaces them.
    /// </summary>
    public void ResetSplineObjects()
    {
        if (pathbuilder.currentSplineComputers != null)
        {
            for (int i = 0; i < pathbuilder.currentSplineComputers.Count; i++)
            {
                Destroy(pathbuilder.currentSplineComputers[i].gameObject);
            }
        }
        pathbuilder.currentSplineComputers.Clear();
        pathbuilder.currentSplineMeshColliders.Clear();
    }

    /// <summary>
    /// Places the line being drawn; pathTarget is not read.
    /// </summary>
    public void CompletePath(object pathTarget)
    {
        List<float> areaLightRanges = (pathController.areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(x => x.lightModule.GetLightRange())).ToList();
        List<Vector3> areaLightPositions = (pathController.areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(x => x.transform.position)).ToList();

        // Passing true makes Validate show the alert when it fails; on success Validate has
        // already repainted the grid and rebuilt buildingsInRange.
        if (Validate(true, false, null))
        {
            //Deduct costs for powerline once validated still
            if (!pathController.objectPlacement.DeductPlayerResourcesForBuilding((int)BuildingTypesEnum.PowerLine, true, GetPowerLineCost()))
            {
                // When the deduction fails, an alert appears and the spline stays as drawn, so the
                // player can retry or cancel.
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize("_NotEnoughSteelForPowerLineAlert"), OutcomePanels.Negative);
            }
            else
            {
                // Reparents each spline object under the placed module and turns its mesh collider
                // on, which happens only here once the line is placed.
                for (int i = 0; i < pathbuilder.currentSplinesGameObjects.Count; i++)
                {
                    pathbuilder.currentSplinesGameObjects[i].transform.SetParent(pathController.currentPowerLineModule.transform);
                    pathbuilder.currentSplinesGameObjects[i].GetComponent<MeshCollider>().enabled = true;
                }

                // The module takes over the spline renderers so that it can change their materials
                // later.
                pathController.currentPowerLineModule.powerLineMeshRenderers.AddRange(pathbuilder.currentSplineMeshRenderers);
                // Saves the final node positions on the module, paints them valid and plays the
                // placement sound.
                UpdateGridTexture(true);
                // Connects every building and grid touched along the placed spline.
                PowerCableOverlap(pathController.currentPowerLineModule, pathbuilder.currentSplineComputers);
                // The line is no longer under construction, so each building loses its
                // near-powerline flag through Remove events.
                while (buildingsInRange.Count > 0)
                    buildingsInRange.RemoveAt(0);
                // Stops the spline computer and mesh from rebuilding, which freezes the placed
                // mesh in its current shape.
                pathbuilder.currentSplineComputers[0].enabled = false;
                pathbuilder.currentSplineMeshs[0].autoUpdate = false;
                // Marks the path type as Power once the line is placed.
                pathController.pathType = PathType.Power;

                //area light destroy if needed
                pathController.currentPowerLineModule.OnPowerLineComplete();

                //Always create a power line at the end of power line so players can place fences etc if needed
                SceneReferenceController.SR.objectPlacement.SpawnBuildingAndPlaceAtLocation(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(BuildingTypesEnum.PowerLine), PathEndTransform.position);
            }
        }
        else
        {
            // A failed validation only clears the grid colouring; the line stays in drawing mode.
            ClearCurrentGrid();
        }
    }

    /// <summary>
    /// Paints the squares this module saved with the invalid colour, then asks the grid handler to
    /// refresh its valid power line squares; the refresh runs even when nothing was saved.
    /// </summary>
    private void ClearCurrentGrid()
    {
        if (pathController.currentPowerLineModule.nodesToSave != null && pathController.currentPowerLineModule.nodesToSave.Count > 0)
        {
            SceneReferenceController.SR.pathController.objectPlacement.terrainGridHandler.SetTerrainGridSquaresPower(pathController.currentPowerLineModule.nodesToSave, SceneReferenceController.SR.pathController.objectPlacement.terrainGridHandler.invalidPowerlineGridColour);
        }
        SceneReferenceController.SR.pathController.objectPlacement.terrainGridHandler.RefreshAllValidPowerlineGridSqaures();
    }

    /// <summary>
    /// ClearCurrentGrid must run first because nodesToSave is replaced next, and the old squares
    /// could not be unpainted afterwards.
    /// </summary>
    private void UpdateGridTexture(bool playAudio)
    {
        ClearCurrentGrid();
        pathController.currentPowerLineModule.nodesToSave = new List<SerializableVector3>();
        for (int i = 0; i < NodePositions.Length; i++)
        {
            pathController.currentPowerLineModule.nodesToSave.Add(NodePositions[i]);
        }

        // Every current node is painted with the valid colour through the newly saved list.
        pathController.objectPlacement.terrainGridHandler.SetTerrainGridSquaresPower(pathController.currentPowerLineModule.nodesToSave, pathController.objectPlacement.terrainGridHandler.validPowerlineGridColour);

        if (playAudio)
        {
            pathController.objectPlacement.soundEffectController.placePowerLineAudio.Play();
        } 
    }

    /// <summary>
    /// For each active spline it sweeps a box along every pair of consecutive points, lifted 2
    /// units, so 4 points give 3 sweeps. Each hit building joins the module, and the module's grid
    /// is then resolved and refreshed for each segment.
    /// </summary>
    public void PowerCableOverlap(PowerLineModule powerLineModule, List<SplineComputer> currentSplineComputers)
    {
        for (int j = 0; j < currentSplineComputers.Count; j++)
        {
            if (currentSplineComputers[j].gameObject.activeSelf)
            {
                SplinePoint[] sp = currentSplineComputers[j].GetPoints(SplineComputer.Space.World);
                for (int i = 0; i < sp.Length; i++)
                {
                    // A spline with fewer than two points has no segment to sweep.
                    if (sp.Length < 2)
                        break;

                    int curIndex = i;
                    int nextIndex = i + 1;
                    // The last point has no next point, so the loop ends there.
                    if (nextIndex > sp.Length - 1)
                        break;

                    //detect building modules for each node on attempt
                    Vector3 startPos = new Vector3(sp[curIndex].position.x, sp[curIndex].position.y + 2, sp[curIndex].position.z);
                    Vector3 endPos = new Vector3(sp[nextIndex].position.x, sp[nextIndex].position.y + 2, sp[nextIndex].position.z);
                    // Direction and length turn the point pair into a sweep that starts at
                    // startPos and stops at endPos.
                    Vector3 direction = (endPos - startPos).normalized;
                    float distance = Vector3.Distance(endPos, startPos);
                    RaycastHit[] hits = Physics.BoxCastAll(startPos, powerLineDetectionRange, direction, Quaternion.identity, distance, powerLineBuildingModuleLayerMask.value);

                    // Holds the distinct grids that this one segment touches, so a merge only
                    // joins grids found along that segment.
                    List<PowerGrid> discoveredPowerGrids = new List<PowerGrid>();
                    for (int k = 0; k < hits.Length; k++)
                    {
                        BuildingModule hitBuildingModule = hits[k].collider.GetComponentInParent<BuildingModule>();
                        if (hitBuildingModule != null)
                        {
                            //add building module to list
                            //Attempt to add the buidlingmodule, does some logic in the add itself
                            powerLineModule.AddBuildingModule(hitBuildingModule);
                            //do additional updates
                            SplineSample p = currentSplineComputers[j].Project(hitBuildingModule.transform.position);
                            // Projects the building onto the spline and stores the nearest spline
                            // point as the spot its connector aims at.
                            hitBuildingModule.powerSplineConnectorTargetPosition = p.position;
                            // Null grids and grids already in the list are skipped, so each grid
                            // appears once.
                            if (hitBuildingModule.powerGridRef != null &&
                                !discoveredPowerGrids.Contains(hitBuildingModule.powerGridRef))
                                discoveredPowerGrids.Add(hitBuildingModule.powerGridRef);
                        }
                    }

                    //Join to first powered grid found
                    if (powerLineModule.buildingModule.powerGridRef == null)
                    {
                        // First choice while the module has no grid: the grid of the first linked
                        // power line module that already has one.
                        for (int a = 0; a < powerLineModule.powerLineModules.Count; a++)
                        {
                            if (powerLineModule.powerLineModules[a].buildingModule.powerGridRef != null)
                            {
                                SceneReferenceController.SR.powerGridManager.AddBuildingToGrid(powerLineModule.powerLineModules[a].buildingModule.powerGridRef, powerLineModule.buildingModule, true);
                                break;
                            }
                        }
                    }

                    //Join to off/on focus building with grid
                    if (powerLineModule.buildingModule.powerGridRef == null)
                    {
                        // Second choice, reached only if the module still has no grid: the grid of
                        // the first in-range building that has one.
                        for (int a = 0; a < powerLineModule.inRangeBuildingModules.Count; a++)
                        {
                            if (powerLineModule.inRangeBuildingModules[a].powerGridRef != null)
                            {
                                SceneReferenceController.SR.powerGridManager.AddBuildingToGrid(powerLineModule.inRangeBuildingModules[a].powerGridRef, powerLineModule.buildingModule, true);
                                break;
                            }
                        }
                    }

                    //Join to powered with source building in range
                    if (powerLineModule.buildingModule.powerGridRef == null)
                    {
                        // Third choice: the first in-range building with a generator module,
                        // followed by an immediate grid refresh.
                        for (int a = 0; a < powerLineModule.inRangeBuildingModules.Count; a++)
                        {
                            if (powerLineModule.inRangeBuildingModules[a].powerGeneratorModule != null)
                            {
                                SceneReferenceController.SR.powerGridManager.AddBuildingToGrid(powerLineModule.inRangeBuildingModules[a].powerGridRef, powerLineModule.buildingModule, true);
                                //Refresh power system after joining power line to power grid
                                SceneReferenceController.SR.powerGridManager.RefreshPowerlineGridInformation(powerLineModule);
                                break;
                            }
                        }
                    }

                    // Refreshes the module's grid information after every segment, whether or not
                    // it joined a grid.
                    SceneReferenceController.SR.powerGridManager.RefreshPowerlineGridInformation(powerLineModule);

                    // Two or more distinct grids touched by one segment are merged into one; a
                    // single grid needs no merge.
                    if (discoveredPowerGrids.Count > 1)
                    {
                        SceneReferenceController.SR.powerGridManager.CombineGrids(discoveredPowerGrids);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds buildingsInRange from scratch using the same segment sweeps as PowerCableOverlap.
    /// It keeps only buildings that require power with RequiredPower above zero, and each Add
    /// raises its own event.
    /// </summary>
    public void FindBuildingsInRange(PowerLineModule powerLineModule, List<SplineComputer> currentSplineComputers)
    {
        //Clear building at the start so we dont stack and get duplicates
        while (buildingsInRange.Count > 0)
            buildingsInRange.RemoveAt(0);

        //build list of building modules requiring power and queue them to eb added to the grid
        for (int j = 0; j < currentSplineComputers.Count; j++)
        {
            // Inactive spline objects are not swept.
            if (currentSplineComputers[j].gameObject.activeSelf)
            {
                SplinePoint[] sp = currentSplineComputers[j].GetPoints(SplineComputer.Space.World);
                for (int i = 0; i < sp.Length; i++)
                {
                    if (sp.Length < 2)
                        break;

                    int curIndex = i;
                    int nextIndex = i + 1;
                    if (nextIndex > sp.Length - 1)
                        break;

                    //detect building modules for each node on attempt
                    Vector3 startPos = new Vector3(sp[curIndex].position.x, sp[curIndex].position.y + 2, sp[curIndex].position.z);
                    Vector3 endPos = new Vector3(sp[nextIndex].position.x, sp[nextIndex].position.y + 2, sp[nextIndex].position.z);
                    Vector3 direction = (endPos - startPos).normalized;
                    float distance = Vector3.Distance(endPos, startPos);
                    RaycastHit[] hits = Physics.BoxCastAll(startPos, powerLineDetectionRange, direction, Quaternion.identity, distance, powerLineBuildingModuleLayerMask.value);

                    for (int k = 0; k < hits.Length; k++)
                    {
                        BuildingModule hitBuildingModule = hits[k].collider.GetComponentInParent<BuildingModule>();
                        // The Contains check stops a building hit by several segments from being
                        // added twice.
                        if (hitBuildingModule != null && hitBuildingModule.requiresPower && 
                            hitBuildingModule.RequiredPower > 0 && !buildingsInRange.Contains(hitBuildingModule))
                        {
                            buildingsInRange.Add(hitBuildingModule);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both transforms start at startPos, so the first path request runs from a point to that same
    /// point.
    /// </summary>
    public void StartPath(Vector3 startPos)
    {
        pathController.isDrawingPath = true;

        PathStartTransform.position = startPos;
        PathEndTransform.position = startPos;

        // New lists replace the previous ones, so earlier spline references are dropped, not
        // cleared.
        pathbuilder.currentSplinesGameObjects = new List<GameObject>();
        pathbuilder.currentSplineMeshRenderers = new List<MeshRenderer>();
        pathbuilder.currentSplineComputers = new List<SplineComputer>();
        pathbuilder.currentSplineMeshs = new List<SplineMesh>();
        pathbuilder.currentSplineMeshColliders = new List<MeshCollider>();

        //start node of power line
        starterPowerline = Instantiate(powerSplinePrefab, new Vector3(0, -20, 0), Quaternion.identity);
        pathbuilder.currentSplinesGameObjects.Add(starterPowerline);
        starterPowerline.GetComponent<TunnelSplineModule>().parentPowerLineBuildingModule = pathController.currentPowerLineModule.buildingModule;

        // Renderers are collected only for the Power path type; Validate and
        // UpdatePowerLineTextures read element 0 of this list, so they rely on it being filled
        // here.
        if (pathController.pathType == PathType.Power)
        {
            pathbuilder.currentSplineMeshRenderers.AddRange(pathbuilder.currentSplinesGameObjects[0].GetComponents<MeshRenderer>());
        }
        pathbuilder.currentSplineComputers.Add(pathbuilder.currentSplinesGameObjects[0].GetComponent<SplineComputer>());
        pathbuilder.currentSplineMeshs.Add(pathbuilder.currentSplinesGameObjects[0].GetComponent<SplineMesh>());

        SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleDraggableObjectCostingUI(BuildingTypesEnum.PowerLine, true);

        // Fills every material slot of each renderer with the powered material; a new array is
        // assigned because Unity's sharedMaterials getter returns a copy.
        for (int i = 0; i < pathbuilder.currentSplineMeshRenderers.Count; i++)
        {
            Material[] changeMaterials = new Material[pathbuilder.currentSplineMeshRenderers[i].sharedMaterials.Length];
            for (int j = 0; j < pathbuilder.currentSplineMeshRenderers[i].sharedMaterials.Length; j++)
            {
                changeMaterials[j] = SceneReferenceController.SR.buildingManager.powerLinePoweredMaterial;
            }
            pathbuilder.currentSplineMeshRenderers[i].sharedMaterials = changeMaterials;
        }

        // Turns the placement grid on and then makes the first path request.
        SetPathStart(startPos);
        CalculatePathStart();

        pathController.originalMousePosition = startPos;
    }

    /// <summary>
    /// Shows the terrain grid in power mode through the shader float and moves the start transform.
    /// </summary>
    public void SetPathStart(Vector3 startPoint)
    {
        //start temp grid for placement
        SceneReferenceController.SR.objectPlacement.SetTerrainGrid(true);
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetGridMaterialFloat("_PowerGridActive", 1);
        PathStartTransform.position = startPoint;
    }
    /// <summary>
    /// Moving the end transform and calling this recalculates the whole path, and the callback runs
    /// once the new spline is set.
    /// </summary>
    public void UpdatePath(Action callback = null)
    {
        CalculatePathStart(callback);
    }
    /// <summary>
    /// Replaces any earlier callback, sends the end position to the grid shader, and asks the
    /// pathbuilder for a path that finishes in OnPowerlinePathComplete.
    /// </summary>
    public void CalculatePathStart(Action callback = null)
    {
        OnPowerlineFinished = callback;
        SceneReferenceController.SR.objectPlacement.terrainGridHandler.SetGridMaterialVector("_ObjPos", PathEndTransform.position);
        pathbuilder.StartPath(PathStartTransform.position, PathEndTransform.position, OnPowerlinePathComplete);
    }




    /// <summary>
    /// Converts the finished path with the current path type and the two shared transforms.
    /// </summary>
    void OnPowerlinePathComplete(Path p)
    {
        CalculatePathPowerlinePositions(p, pathController.pathType, PathStartTransform, PathEndTransform);
    }

    /// <summary>
    /// Turns path nodes into world positions and keeps only the nodes where direction or height
    /// changes enough to need a spline point. It then writes those points to the first spline, and
    /// any exception is logged.
    /// </summary>
    public void CalculatePathPowerlinePositions(Path p, PathType pathType, Transform pathStartTransform, Transform pathEndTransform)
    {
        try
        {
            int count = 0;

            if (forceThrow)
            {
                throw new ArgumentOutOfRangeException();
            }

            // One position per path node, written in path order through count.
            NodePositions = new Vector3[p.path.Count];
            List<SplinePoint> splinePoints = new List<SplinePoint>();
            foreach (GraphNode node in p.path)
            {
                float y = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight((Vector3)node.position);
                // Graph coordinates are divided by 1000 to give world units, so a node x of 12500
                // becomes 12.5; the height comes from the terrain plus the offset.
                NodePositions[count] = new Vector3((node.position.x / 1000f), y + powerlineHeightOffset, (node.position.z / 1000f));
                count++;
            }

            // Decides node by node which positions become spline points.
            for (int i = 0; i < NodePositions.Length; i++)
            {
                // The defaults differ, so the first and last nodes, which skip the angle block,
                // always become spline points.
                float ang1 = -1;
                float ang2 = 0;
                float angtol = 2;
                float prevHeight = 0;
                float curHeight = 0;

                // Interior nodes compare the XZ heading of the incoming and outgoing segments.
                if (i > 0 && NodePositions.Length > i + 1)
                {
                    Vector2 direction = new Vector2(NodePositions[i].x, NodePositions[i].z) - new Vector2(NodePositions[i - 1].x, NodePositions[i - 1].z);
                    // Heading in degrees; a step of (1,0) gives 0 and (0,1) gives 90.
                    ang1 = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    direction = new Vector2(NodePositions[i + 1].x, NodePositions[i + 1].z) - new Vector2(NodePositions[i].x, NodePositions[i].z);
                    ang2 = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    prevHeight = NodePositions[i - 1].y;
                    curHeight = NodePositions[i].y;
                }

                if (i == 0)
                {
                    // The first and last nodes are snapped horizontally onto the start and end
                    // transforms and keep their sampled heights.
                    NodePositions[i] = new Vector3(pathStartTransform.position.x, NodePositions[i].y, pathStartTransform.position.z);
                }

                if (i == NodePositions.Length - 1)
                {
                    NodePositions[i] = new Vector3(pathEndTransform.position.x, NodePositions[i].y, pathEndTransform.position.z);
                }

                // Any change in heading keeps the node, so a straight run of nodes collapses onto
                // its corner points.
                if (ang1 != ang2)
                {
                    splinePoints.Add(pathbuilder.CreateSplinePoint(new Vector3(NodePositions[i].x, NodePositions[i].y, NodePositions[i].z)));
                }
                else
                {
                    // On a straight run a node is kept only if it rises or falls at least 2 from
                    // the previous node; heights 3.0 then 5.5 differ by 2.5, so both nodes are
                    // added.
                    if ((curHeight - prevHeight) >= angtol || (curHeight - prevHeight) <= -angtol)
                    {
                        splinePoints.Add(pathbuilder.CreateSplinePoint(new Vector3(NodePositions[i - 1].x, NodePositions[i - 1].y, NodePositions[i - 1].z)));
                        splinePoints.Add(pathbuilder.CreateSplinePoint(new Vector3(NodePositions[i].x, NodePositions[i].y, NodePositions[i].z)));
                    }
                }
            }

            // Auto update is paused while the channel count and the points change, so the mesh is
            // rebuilt once with both in place; 5 points give a channel count of 4.
            pathbuilder.currentSplineMeshs[0].autoUpdate = false;
            pathbuilder.currentSplineMeshs[0].GetChannel(0).count = splinePoints.Count - 1;
            pathbuilder.currentSplineComputers[0].SetPoints(splinePoints.ToArray(), SplineComputer.Space.World);
            pathbuilder.currentSplineMeshs[0].autoUpdate = true;

            // Updates the costing UI at the line's end position.
            SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateDraggableCostingUI(BuildingTypesEnum.PowerLine, PathEndTransform.position);
        }
        catch (Exception)
        {
            // Any exception leaves the spline as it was and logs the sizes of both lists.
            Debug.LogError("Error in CalculatePathPowerlinePositions. currentSplineMeshs count: " + pathbuilder.currentSplineMeshs.Count.ToString() + "  currentSplineComputers count: " + pathbuilder.currentSplineComputers.Count.ToString());
        }


        // Runs after success or failure, so a caller's callback is never skipped.
        OnPowerlineFinished?.Invoke();
    }

    public int GetPowerLineCost()
    {
        // Integer division: a base amount of 10 with 10 nodes and the divisor 4 gives 10 × 3 = 30;
        // a single node gives 3 / 4 = 0, which is raised to 1, so the cost is 10.
        return SceneReferenceController.SR.buildingManager.GetBuildingCostList(BuildingTypesEnum.PowerLine)[0].amount * Mathf.Max(1, ((NodePositions.Length + 2) / divideNodeLengthForResourceCost));
    }

    /// <summary>
    /// Runs the checks, recolours the line, then refreshes the grid and the building set if the
    /// path is valid, or clears the grid if not. Only displayErrorMessage of the three parameters
    /// is read.
    /// </summary>
    public bool Validate(bool displayErrorMessage, bool currentPathValid, BuildingModule connectionOriginBuilding)
    {
        bool validPath = true;
        string invalidPathMessage = "";

        pathbuilder.currentSplineMeshRenderers[0].materials[0] = pathController.buildingManager.powerLinePoweredMaterial;
        pathbuilder.currentSplineMeshRenderers[0].materials[1] = pathController.buildingManager.powerLinePoweredMaterial;


        //Checks
        validPath = CheckPowerLineValidations(ref invalidPathMessage);

        // The line is recoloured before the grid so the player sees the result of the checks at
        // once.
        UpdatePowerLineTextures(validPath);

        // A valid path repaints the grid and refreshes buildingsInRange, whose events update the
        // lens visuals.
        if (validPath)
        {
            UpdateGridTexture(false);
            FindBuildingsInRange(pathController.currentPowerLineModule, pathbuilder.currentSplineComputers);
        }
        else
        {
            ClearCurrentGrid();
        }

        //Populate UI errors if needed
        if (!validPath && displayErrorMessage)
        {
            // Alerts only when asked to, and only with a non-empty message key.
            PowerLineAlert(invalidPathMessage);
        }

        return validPath;
    }

    /// <summary>
    /// Runs the same checks and discards the message key.
    /// </summary>
    public bool CheckPowerLineValidations()
    {
        string str = string.Empty;
        return CheckPowerLineValidations(ref str);
    }

    /// <summary>
    /// The ref parameter lets each check write the localisation key that explains its failure.
    /// </summary>
    delegate bool ValidationRef(ref string item);
    private List<ValidationRef> PowerlineValidations = null;
    /// <summary>
    /// The order sets priority: the resource check runs before the light-range check.
    /// </summary>
    private void PopulateValidations()
    {
        PowerlineValidations = new List<ValidationRef>()
        {
            CheckResourceSupply,
            CheckInRangeOfLights,
        };

    }

    /// <summary>
    /// Populates the list on demand if Start has not yet run; an empty list would return true.
    /// </summary>
    public bool CheckPowerLineValidations(ref string invalidPathMessage)
    {
        if (PowerlineValidations == null)
        {
            PopulateValidations();
        }

        bool validPath = true;

        foreach (ValidationRef validation in PowerlineValidations)
        {
            // The first failing check stops the loop, so its message is the one kept.
            validPath = validation(ref invalidPathMessage);
            if (!validPath)
            {
                break;
            }
        }

        return validPath;
    }

    /// <summary>
    /// Writes to only the first two material slots of the first renderer, so that renderer must
    /// have at least two.
    /// </summary>
    public void UpdatePowerLineTextures(bool valid)
    {
        if (valid)
        {
            Material[] changeMaterials = pathbuilder.currentSplineMeshRenderers[0].sharedMaterials;
            changeMaterials[0] = pathController.buildingManager.powerLinePoweredMaterial;
            changeMaterials[1] = pathController.buildingManager.powerLinePoweredMaterial;
            pathbuilder.currentSplineMeshRenderers[0].sharedMaterials = changeMaterials;
        }
        else
        {
            Material[] changeMaterials = pathbuilder.currentSplineMeshRenderers[0].sharedMaterials;
            changeMaterials[0] = pathController.buildingManager.powerLineInvalidMaterial;
            changeMaterials[1] = pathController.buildingManager.powerLineInvalidMaterial;
            pathbuilder.currentSplineMeshRenderers[0].sharedMaterials = changeMaterials;
        }
    }

    /// <summary>
    /// An empty key raises no alert.
    /// </summary>
    void PowerLineAlert(string invalidPathMessage)
    {
        if (invalidPathMessage != "")
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize(invalidPathMessage), OutcomePanels.Invalid);
    }

    /// <summary>
    /// Raycasts the pointer ray at the terrain, then takes colliders in a 4 by 32 by 4 box at the
    /// terrain point and picks the one nearest the box centre. The method returns whether any
    /// collider was found.
    /// </summary>
    bool GetHitBuilding()
    {
        Ray ray = SceneReferenceController.SR.inputController.currentPrimaryRay;
        RaycastHit hit;

        Collider hitCollider = null;
        if (Physics.Raycast(ray, out hit, 1000f, SceneReferenceController.SR.objectPlacement.terrainLayerMask))
        {
            GameObject collidedObject = hit.collider.gameObject;
            Collider[] hitColliders = new Collider[0];
            Vector3 hitScreenPos = SceneReferenceController.SR.objectPlacement.GetCurrentTerrainPosition();
            hitColliders = Physics.OverlapBox(hitScreenPos, new Vector3(2, 16, 2), Quaternion.identity, SceneReferenceController.SR.objectPlacement.buildingVolumeAndPowerlineMask.value);
            if (hitColliders.Length > 0)
            {
                // A large starting distance means any real distance beats it, and index 0 is kept
                // if nothing does.
                float distanceBest = 99999;
                int indexBest = 0;
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    var distanceCalc = Vector3.Distance(hitScreenPos, hitColliders[i].transform.position);
                    if (distanceCalc < distanceBest)
                    {
                        distanceBest = distanceCalc;
                        indexBest = i;
                    }
                }
                hitCollider = hitColliders[indexBest];
            }
        }
        return hitCollider != null;
    }

    /// <summary>
    /// Writes the "_NotSelectedABuilding" key when no building or power line is under the pointer.
    /// </summary>
    bool CheckBuildingHovered(ref string invalidPathMessage)
    {
        if (!GetHitBuilding())
        {
            invalidPathMessage = "_NotSelectedABuilding";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Always passes when no path is being drawn; otherwise it compares the player's resources for
    /// the current building type against GetPowerLineCost.
    /// </summary>
    bool CheckResourceSupply(ref string invalidPathMessage)
    {
        if (!pathController.isDrawingPath)
            return true;

        if (!SceneReferenceController.SR.objectPlacement.CheckPlayerResourcesForBuilding((int)pathController.objectPlacement.currentBuildingType, GetPowerLineCost()))
        {
            invalidPathMessage = "_NotEnoughSteelForPowerLineAlert";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Both lists come from the same filtered sequence of fully functional lights, so each range
    /// lines up by index with its position.
    /// </summary>
    bool CheckInRangeOfLights(ref string invalidPathMessage)
    {
        Vector3[] points = NodePositions;
        var areaLightRanges = (pathController.areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(x => x.lightModule.GetLightRange())).ToList();
        var areaLightPositions = (pathController.areaLightManager.areaLightBuildingModules.Where(x => x.FullyFunctional).Select(x => x.transform.position)).ToList();

        //Doesnt matter if we are creating the powerline, use the first valid build spot as an indicator
        if (!pathController.isDrawingPath)
        {
            // With no path being drawn, only the terrain point under the pointer is checked; a
            // miss fails without setting a message, so no alert follows.
            if (Physics.Raycast(SceneReferenceController.SR.inputController.currentPrimaryRay, out RaycastHit centerScreenHit, 1000f, SceneReferenceController.SR.objectPlacement.terrainLayerMask))
            {
                points = new Vector3[1] { centerScreenHit.point };
            }
            else
            {
                return false;
            }            
        }

        // Every node must be within range of a light, and the first one that is not fails the
        // check.
        for (int i = 0; i < points.Count(); i++)
        {
            if (!pathController.objectPlacement.IsPlaceableObjectInRangeOfOthers(points[i], darknessBuildRange, areaLightPositions, areaLightRanges, null))
            {
                invalidPathMessage = "_PowerLineTooFarFromLight";
                return false;
            }
        }

        return true;
    }

    public void OnBuildingHit(BuildingModule building)
    {
        //Not used
    }

    /// <summary>
    /// Forwards the claim to the PathbuilderModule.
    /// </summary>
    public void ClaimGraphNodes()
    {
        pathbuilder.ClaimGraphNodes();
    }
    #endregion

    /// <summary>
    /// Looks up both references, then fills the validation list before any check runs.
    /// </summary>
    private void Start()
    {
        pathbuilder = this.GetComponent<PathbuilderModule>();
        pathController = SceneReferenceController.SR.pathController;
        PopulateValidations();
    }

    /// <summary>
    /// Power lines have no key handling, so any call only logs an error.
    /// </summary>
    public void KeyPress(KeyCode key)
    {
        Debug.LogError("No key press functionality for powerline builder");
    }

    /// <summary>
    /// Partial completion is not possible for power lines, so any call only logs an error.
    /// </summary>
    public void PartialComplete()
    {
        Debug.LogError("No partial complete functionality for powerline builder");
    }
}
