/*
 * Drives interactive tunnel placement between buildings on a pathfinding grid. StartPath
 * pre-spawns a pool of spline objects and anchors the start. CalculatePath hands start and end to
 * the PathbuilderModule, whose asynchronous result comes back through OnTunnelPathComplete. That
 * handler flattens the path, detects turns, places pooled junction prefabs and fills the pooled
 * splines between them, then realigns spline heights to the junctions. Validate recolours the
 * preview and gates placement. CompletePath or PartialComplete commits the pieces to a
 * TunnelModule and refreshes the terrain grid, oxygen grids and nav mesh, while CancelPath tears
 * everything down. The per-preview lists and the retagged start and target graph nodes are shared
 * state; the Reset methods must restore the node tags before a new preview or after committing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using Dreamteck.Splines;
using Pathfinding;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Start fetches the PathbuilderModule on the same GameObject, and every path property below
/// forwards to it, so the component must be present.
/// </summary>
[RequireComponent(typeof(PathbuilderModule))]
public class TunnelBuilder : MonoBehaviour, IPathBuilder
{
    /// <summary>
    /// Set by each CalculatePath call and invoked at the end of TunnelSplineRealignment, so it runs
    /// after the junctions and splines of that calculation are in place; a newer calculation
    /// replaces it.
    /// </summary>
    Action OnTunnelFinished;
    /// <summary>
    /// Assigned by CompletePath and invoked once, then cleared, when the asynchronous nav mesh
    /// update started by DelayedCalculateNav completes.
    /// </summary>
    public Action PathCompleteCallback;
    PathbuilderModule pathbuilder;
    PathController pathController;

    [Header("Spline")]
    public GameObject tunnelSplinePrefab;

    /// <summary>
    /// True from the start of CalculatePath until TunnelSplineRealignment finishes; CompletePath
    /// returns immediately while it is set, so a commit cannot use half-built geometry.
    /// </summary>
    bool calculating = false;
    /// <summary>
    /// Connection on the origin building where the tunnel leaves; it is marked occupied while
    /// previewing and released on cancel or when EstimateStartTC picks another.
    /// </summary>
    [SerializeField] public TunnelConnection pathStartTunnelConnection;
    /// <summary>
    /// Connection on the hovered building chosen as the tunnel end; set to null when nothing is
    /// hovered, which keeps OnTunnelPathComplete from marking the path valid.
    /// </summary>
    [SerializeField] TunnelConnection pathEndTunnelConnection;
    [HideInInspector] public TunnelModule currentTunnelModule;

    [Header("Astar")]

    private GridNode storedTargetNode;
    /// <summary>
    /// The graph nodes nearest the path start and target have their tags overwritten while
    /// previewing; these fields keep the node and its original tag so ResetStoredStartNode and
    /// ResetStoredTargetNode can put the tag back.
    /// </summary>
    private GridNode storedStartNode;
    private uint storedTargetTag;
    private uint storedStartTag;


    /// <summary>
    /// Three parallel per-preview lists: junction objects, the ordered segment chain (junctions and
    /// splines), and the junction components. They are filled during spline generation and cleared
    /// at the start of each recalculation, on commit and on cancel.
    /// </summary>
    [HideInInspector] public List<GameObject> tunnelConnectionObjs;
    [HideInInspector] public List<Segment> tunnelSegments;
    [HideInInspector] public List<TunnelConnectionPrefab> tunnelConnectionPrefabs;
    [SerializeField] private float limitSlopeAngle = 60f;
    [SerializeField, Header("Validation")] private Material tunnelValidMaterial;
    [SerializeField] private Material tunnelInvalidMaterial;
    /// <summary>
    /// Applied only when isPathLimitActive is set; the summed length of the A* vector path is
    /// compared against it in IsPathLimitExceeded.
    /// </summary>
    [SerializeField] private float pathDistanceLimit = 10f;
    /// <summary>
    /// Tolerance used by AreHeightsInRange when comparing the first and last segment heights with
    /// the path ends.
    /// </summary>
    [SerializeField] private float heightRangeMargin;

    public LayerMask buildingVolumeLayerMask;
    public LayerMask terrainLayer;
    public bool isPathLimitActive = false;
    /// <summary>
    /// Junction meshes chosen by how many connections of a connecting-tunnel piece are occupied:
    /// one uses the end cap, two to seven search the matching list by orientation string, eight
    /// uses the single eight-point junction.
    /// </summary>
    [Header("Tunnel Junction list")]
    [SerializeField] TunnelJunctionPrefab partialEndCap;
    [SerializeField] List<TunnelJunctionPrefab> twoPointJunctions;
    [SerializeField] List<TunnelJunctionPrefab> threePointJunctions;
    [SerializeField] List<TunnelJunctionPrefab> fourPointJunctions;
    [SerializeField] List<TunnelJunctionPrefab> fivePointJunctions;
    [SerializeField] List<TunnelJunctionPrefab> sixPointJunctions;
    [SerializeField] List<TunnelJunctionPrefab> sevenPointJunctions;
    [SerializeField] TunnelJunctionPrefab eightPointJunction;
    /// <summary>
    /// Total path length (start, turn points, end) at or below which no splines are built and
    /// SingleSplineGeneration places one prefab instead.
    /// </summary>
    [SerializeField] float shortTunnelDist;
    /// <summary>
    /// Minimum number of path nodes required before a tunnel ending in open ground may be
    /// committed; checked in CompletePath and Validate.
    /// </summary>
    [SerializeField] int partialTunnelBuffer = 3;
    /// <summary>
    /// Length kept clear around each junction. A segment gets a spline only if its horizontal
    /// length exceeds channelDist + 0.1, and its recorded spline length is the segment length minus
    /// channelDist.
    /// </summary>
    [SerializeField] float channelDist = 8.5f;
    /// <summary>
    /// Divisor for the spline UV V-scale: a 40 unit segment with the default 8 gives a V-scale of
    /// 5.
    /// </summary>
    [SerializeField] float uvModifier = 8f;
    /// <summary>
    /// Repeat count applied to mesh channel 0 of every tunnel spline.
    /// </summary>
    [SerializeField] int splineMeshCount;

    /// <summary>
    /// Scales the end-side control point offset of the spline built by CreateDiagonalConnection.
    /// </summary>
    public float diagonalConnectionLengthMultiplier = 1.5f;
    private List<BuildingModule> buildingModulesAwaitingNavConnectionUpdate = new List<BuildingModule>();
    /// <summary>
    /// Number of spline objects StartPath pre-spawns; GenerateTunnelSplines stops placing splines
    /// once this pool is used up.
    /// </summary>
    private int maxNumberOfTunnelSplines = 20;
    /// <summary>
    /// Reused scratch list holding the distinct oxygen grids touched by a committed tunnel; two or
    /// more entries get merged.
    /// </summary>
    private List<OxygenGrid> newlyConnectedOxygenGrids = new List<OxygenGrid>();
    public Action OnStartBuildingTunnel;
    public Action OnFinishBuildingTunnel;
    bool isBuildingTunnel = false;
    /// <summary>
    /// The setter raises OnStartBuildingTunnel or OnFinishBuildingTunnel only when the value
    /// actually changes, so repeated assignments of the same value fire nothing.
    /// </summary>
    public bool IsBuildingTunnel
    {
        get { return isBuildingTunnel; }
        set
        {
            if (isBuildingTunnel != value)
            {
                isBuildingTunnel = value;
                if (isBuildingTunnel) { OnStartBuildingTunnel?.Invoke(); }
                else { OnFinishBuildingTunnel?.Invoke(); }
            }
        }
    }

    /// <summary>
    /// Prefab list index of the elevator building, resolved once in Start and used by the G key in
    /// KeyPress.
    /// </summary>
    int elevatorIndex;

    /// <summary>
    /// The start, end and node-position properties read and write the PathbuilderModule directly,
    /// so they are valid only after Start has run.
    /// </summary>
    public Transform PathStartTransform
    {
        get { return pathbuilder.pathStartTransform; }
    }
    public Transform PathEndTransform
    {
        get { return pathbuilder.pathEndTransform; }
    }
    public Vector3[] NodePositions
    {
        get { return pathbuilder.nodePositions; }
        set { pathbuilder.nodePositions = value; }
    }

    /// <summary>
    /// Last connection offset for which a path recalculation was requested; OnBuildingHit compares
    /// against it so hovering the same connection does not request a new path every frame.
    /// </summary>
    Vector3 storeHoveredMousePosition = Vector3.zero;

    // Start is called before the first frame update
    void Start()
    {
        // Caches the path builder, the scene path controller and the elevator index; StartPath and
        // everything after it depend on these being set.
        pathbuilder = GetComponent<PathbuilderModule>();
        pathController = SceneReferenceController.SR.pathController;
        PrefabManagerScriptableObject pm = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject;
        elevatorIndex = pm.GetBuildingListIndex(BuildingTypesEnum.Elevator);
    }

    /// <summary>
    /// Starts a FishStick style path from a given start pos. Used to manually controll the markers when starting from a existing connection. Other version uses mouse to manipulate markers
    /// </summary>
    /// <param name="startPos"></param>
    public void StartPath(Vector3 startPos)
    {
        // Flags drawing and tunnel building first so listeners see the new state before any spline
        // objects exist.
        pathController.isDrawingPath = true;
        IsBuildingTunnel = true;
        PathStartTransform.position = startPos;
        PathEndTransform.position = startPos;
        SceneReferenceController.SR.clickController.raycastHitBuildingModule = null;

        //create array of all 20 possible splines

        pathbuilder.currentSplinesGameObjects = new List<GameObject>();
        // Fresh lists replace those of any earlier preview, so indices 0 to
        // maxNumberOfTunnelSplines-1 in all five lists refer to the same spawned object.
        pathbuilder.currentSplineMeshRenderers = new List<MeshRenderer>();
        pathbuilder.currentSplineComputers = new List<SplineComputer>();
        pathbuilder.currentSplineMeshs = new List<SplineMesh>();

        pathbuilder.currentSplineMeshColliders = new List<MeshCollider>();
        for (int i = 0; i < maxNumberOfTunnelSplines; i++)
        {
            // Each spline is spawned out of sight at y = -20 until GenerateTunnelSplines gives it
            // points, and is parented under the tunnel module's building assets.
            GameObject newTunnelObj = Instantiate(tunnelSplinePrefab, new Vector3(0f, -20f, 0f), Quaternion.identity);

            newTunnelObj.GetComponent<TunnelSplineModule>().parentBuildingModule = pathController.currentTunnelModule.buildingModule;

            pathbuilder.currentSplinesGameObjects.Add(newTunnelObj);
            pathbuilder.currentSplinesGameObjects[i].transform.SetParent(pathController.currentTunnelModule.buildingModule.buildingAssets.transform);
            pathbuilder.currentSplinesGameObjects[i].name = "Tunnel Spline: " + i;
            pathbuilder.currentSplineMeshRenderers.Add(pathbuilder.currentSplinesGameObjects[i].GetComponent<MeshRenderer>());
            pathbuilder.currentSplineComputers.Add(pathbuilder.currentSplinesGameObjects[i].GetComponent<SplineComputer>());
            pathbuilder.currentSplineMeshs.Add(pathbuilder.currentSplinesGameObjects[i].GetComponent<SplineMesh>());
            pathbuilder.currentSplineMeshColliders.Add(pathbuilder.currentSplinesGameObjects[i].GetComponent<MeshCollider>());
            // Preview splines have colliders off; ResetSplinesAfterTunnelPlacement turns them on
            // only for splines kept on commit.
            pathbuilder.currentSplineMeshColliders[i].enabled = false;
        }

        // SetPathStart must run before CalculatePath, since the calculation reads
        // PathStartTransform and relies on the start node tag set there.
        SetPathStart(pathController.connectionOriginBuilding, pathController.startingOctFace);
        CalculatePath(pathController.connectionOriginBuilding);

        //reset
        pathController.originalMousePosition = startPos;
        // The start point is recorded as the original mouse position so later mouse movement is
        // measured from the connection, then the initial connection sound plays.
        pathController.objectPlacement.soundEffectController.tunnelInitialConnectionAudio.Play();
    }

    /// <summary>
    /// Entry point when the player clicks a connection: it stores the tunnel module, origin
    /// building and connection index on the path controller, sets the path type to Tunnel, and
    /// begins the preview from the origin building's position.
    /// </summary>
    public void OnClickConnectingTunnel(BuildingModule connectingTunnelOriginBuildingModule, TunnelModule tunnelModule, int tunnelConnectionIndex)
    {
        pathController.currentTunnelModule = tunnelModule;
        currentTunnelModule = tunnelModule;
        pathController.connectionOriginBuilding = connectingTunnelOriginBuildingModule;
        pathController.startingOctFace = tunnelConnectionIndex;
        pathController.pathType = PathType.Tunnel;

        StartPath(pathController.connectionOriginBuilding.gameObject.transform.position);
    }

    /// <summary>
    /// Places the path start on the origin building and reserves the grid around it. A normal
    /// building starts at its footprint centre plus the chosen connection's offset and has that
    /// connection marked occupied. A connecting-tunnel piece starts at its footprint centre and has
    /// the grid links of its parent tunnel's saved nodes switched off so the new path can leave it.
    /// </summary>
    public void SetPathStart(BuildingModule connectionOriginBuilding, int tunnelConnectionIndex)
    {

        MeshCollider meshcollider = connectionOriginBuilding.buildingFootprintCollider;
        PathStartTransform.position = meshcollider.bounds.center;
        SceneReferenceController.SR.objectPlacement.SetTerrainGrid(true);
        //get TunnelConnection to deduce where on the object this starts on
        Vector2 colliderPos = new Vector2(meshcollider.bounds.center.x, meshcollider.bounds.center.z);

        if (connectionOriginBuilding.buildingType != BuildingTypesEnum.ConnectingTunnel)
        {
            Vector3 posOffset = (Vector3)connectionOriginBuilding.tunnelConnections[tunnelConnectionIndex].pos;

            PathStartTransform.position = new Vector3(colliderPos.x, connectionOriginBuilding.buildingFootprintAreaObj.transform.position.y, colliderPos.y) + posOffset;
            //store height diff between terrain height at click position and calculated starting position for use in calculating tunnel heights absed on terrain
            pathController.initialHeightDiff = PathStartTransform.position.y - pathController.terrainNoiseMachine.SampleTerrainHeight(PathStartTransform.position);

            pathStartTunnelConnection = connectionOriginBuilding.tunnelConnections[tunnelConnectionIndex];
            pathController.startingConnection = connectionOriginBuilding.tunnelConnections[tunnelConnectionIndex];
            pathStartTunnelConnection.occupied = true;
        }
        else
        {
            PathStartTransform.position = new Vector3(colliderPos.x, connectionOriginBuilding.buildingFootprintAreaObj.transform.position.y, colliderPos.y);
            pathController.objectPlacement.terrainGridHandler.SetTunnelGridConnections(connectionOriginBuilding.tunnelConnectionModule.parentTunnelModule.nodesToSave, false);
        }

        // The nearest grid node has its tag replaced for the duration of the preview; its original
        // tag is saved for ResetStoredStartNode. If the nearest node is not a GridNode nothing is
        // changed.
        GraphNode startNode = AstarPath.active.GetNearest(PathStartTransform.position).node;
        storedStartNode = startNode as GridNode;

        if (storedStartNode != null)
        {
            storedStartTag = storedStartNode.Tag;
            storedStartNode.Tag = 6u;
        }

        // Lets the path builder claim the graph nodes it edits, released again through
        // ReleaseEditedGraphNodes on commit.
        pathbuilder.ClaimGraphNodes();
    }

    /// <summary>
    /// Recalculates from the current origin building; the optional callback runs once
    /// TunnelSplineRealignment has rebuilt the preview.
    /// </summary>
    public void UpdatePath(Action callback = null)
    {
        CalculatePath(pathController.connectionOriginBuilding, callback);
    }
    /// <summary>
    /// Calculate the path using Astar. Updates the path start/end GO and gets the vectorpath result
    /// </summary>
    /// <param name="connectionOriginBuilding"></param>
    /// <param name="callback"></param>
    private void CalculatePath(BuildingModule connectionOriginBuilding, Action callback = null)
    {
        // Marks a calculation in flight until TunnelSplineRealignment clears it, and stores the
        // callback that realignment will invoke.
        calculating = true;
        OnTunnelFinished = callback;

        BuildingModule hoveredModule = null;

        // The previous target node gets its original tag back before a new target is chosen, so at
        // most one target node is retagged at a time.
        ResetStoredTargetNode();

        if (connectionOriginBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            // A connecting-tunnel origin is re-anchored to its footprint object on every
            // calculation, which overrides the start position set by EstimateStartTC.
            PathStartTransform.position = new Vector3(connectionOriginBuilding.buildingFootprintAreaObj.transform.position.x, connectionOriginBuilding.buildingFootprintAreaObj.transform.position.y, connectionOriginBuilding.buildingFootprintAreaObj.transform.position.z);
        }

        if (pathController.clickController.hoveredBuildingModule)
        {
            // Only hovered buildings with a footprint collider that accept tunnels become the path
            // end; anything else leaves the end transform where it was.
            if (pathController.clickController.hoveredBuildingModule.buildingFootprintCollider && pathController.clickController.hoveredBuildingModule.canConnectTunnels)
            {

                hoveredModule = pathController.clickController.hoveredBuildingModule;

                MeshCollider meshCollider = hoveredModule.buildingFootprintCollider;
                Vector2 endColliderPos = new Vector2(meshCollider.bounds.center.x, meshCollider.bounds.center.z);

                if (pathController.pathType == PathType.Tunnel)
                {

                    if (hoveredModule.tunnelConnections.Count > 0)
                    {
                        if (hoveredModule.buildingType != BuildingTypesEnum.ConnectingTunnel)
                        {
                            // With updateProps true this also writes hitOctFace and hitConnection,
                            // so the index read in the try block below refers to the connection
                            // just chosen.
                            Vector3 posOffset = GetHitTunnelConnectionPosition(hoveredModule, true);
                            PathEndTransform.position = new Vector3(endColliderPos.x, hoveredModule.buildingFootprintAreaObj.transform.position.y, endColliderPos.y) + posOffset;
                            try
                            {
                                // If hitOctFace does not index into the hovered building's
                                // connections the error is logged and the method returns without
                                // requesting a path.
                                pathEndTunnelConnection = hoveredModule.tunnelConnections[pathController.hitOctFace];
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e, connectionOriginBuilding.gameObject);
                                return;
                            }

                        }
                        else
                        {
                            // A connecting-tunnel target ends at its footprint centre; its exact
                            // connection is picked later by EstimateHitTC from the returned path.
                            PathEndTransform.position = new Vector3(endColliderPos.x, hoveredModule.buildingFootprintAreaObj.transform.position.y, endColliderPos.y);
                        }

                        // The node at the end position is retagged with a fixed tag and its
                        // original is kept for ResetStoredTargetNode.
                        GraphNode node = AstarPath.active.GetNearest(PathEndTransform.position).node;
                        storedTargetNode = node as GridNode;
                        if (storedTargetNode != null)
                        {
                            storedTargetTag = storedTargetNode.Tag;
                            storedTargetNode.Tag = 0u;
                        }
                    }
                }
                else
                {
                    // For non-tunnel path types the end is the hovered building's footprint
                    // position with no connection offset.
                    PathEndTransform.position = new Vector3(hoveredModule.buildingFootprintAreaObj.transform.position.x, hoveredModule.buildingFootprintAreaObj.transform.position.y, hoveredModule.buildingFootprintAreaObj.transform.position.z);
                }

            }
        }
        else
        {
            pathEndTunnelConnection = null;
        }

        // Passes the end point to the terrain grid material as the _ObjPos vector.
        SceneReferenceController.SR.objectPlacement.terrainGridHandler.SetGridMaterialVector("_ObjPos", PathEndTransform.position);

        SceneReferenceController.SR.gameAudioController.PlayTunnelMovementAudio();
        // The path request is asynchronous; OnTunnelPathComplete receives the result.
        pathbuilder.StartPath(PathStartTransform.position, PathEndTransform.position, OnTunnelPathComplete);
    }

    /// <summary>
    /// Builds one fixed spline directly between two building connections with no pathfinding. The
    /// pathbuilder lists are replaced with fresh ones holding a single new spline, so index 0 is
    /// the only valid index. The spline object is handed to both buildings before the lists are
    /// cleared, and both connections are marked occupied before the nav mesh is refreshed.
    /// </summary>
    public void CreateDiagonalConnection(BuildingModule origBuilding, BuildingModule targetBuilding, TunnelConnection orig, TunnelConnection target)
    {
        MeshCollider startMeshCollider = origBuilding.buildingFootprintCollider;
        MeshCollider endMeshCollider = targetBuilding.buildingFootprintCollider;

        Vector2 startColliderPos = new Vector2(startMeshCollider.bounds.center.x, startMeshCollider.bounds.center.z);
        Vector2 endColliderPos = new Vector2(endMeshCollider.bounds.center.x, endMeshCollider.bounds.center.z);

        // Each end point is the footprint centre at the footprint object's height plus the
        // connection's offset, the same rule SetPathStart uses.
        Vector3 startPos = new Vector3(startColliderPos.x, origBuilding.buildingFootprintAreaObj.transform.position.y, startColliderPos.y) + (Vector3)orig.pos;
        Vector3 endPos = new Vector3(endColliderPos.x, targetBuilding.buildingFootprintAreaObj.transform.position.y, endColliderPos.y) + (Vector3)target.pos;

        pathbuilder.currentSplinesGameObjects = new List<GameObject>();
        pathbuilder.currentSplineMeshRenderers = new List<MeshRenderer>();
        pathbuilder.currentSplineComputers = new List<SplineComputer>();
        pathbuilder.currentSplineMeshs = new List<SplineMesh>();

        pathbuilder.currentSplineMeshColliders = new List<MeshCollider>();
        if (pathbuilder.currentSplinesGameObjects.Count < 1)
        {
            pathbuilder.currentSplinesGameObjects.Add(Instantiate(tunnelSplinePrefab, new Vector3(0f, -20f, 0f), Quaternion.identity));
        }
        pathbuilder.currentSplineMeshRenderers.Add(pathbuilder.currentSplinesGameObjects[0].GetComponent<MeshRenderer>());
        pathbuilder.currentSplineComputers.Add(pathbuilder.currentSplinesGameObjects[0].GetComponent<SplineComputer>());
        pathbuilder.currentSplineMeshs.Add(pathbuilder.currentSplinesGameObjects[0].GetComponent<SplineMesh>());
        pathbuilder.currentSplineMeshColliders.Add(pathbuilder.currentSplinesGameObjects[0].GetComponent<MeshCollider>());

        // The four control points are: start pushed out by the origin direction, start, end, then
        // end pushed out by the target direction times diagonalConnectionLengthMultiplier; the
        // index is Count - 1, which is 0 here.
        GameObject tunnelObj = CreateSingleTunnelSpline(origBuilding, startPos + (Vector3)orig.dirVector, startPos, endPos, endPos + target.dirVector * diagonalConnectionLengthMultiplier, pathbuilder.currentSplinesGameObjects.Count - 1, "diagonal");
        targetBuilding.AddAdditionalTunnelPiece(tunnelObj);
        origBuilding.AddAdditionalTunnelPiece(tunnelObj);

        orig.occupied = true;
        target.occupied = true;

        // Only the list references are cleared; the spline object lives on through the
        // AddAdditionalTunnelPiece calls above.
        pathbuilder.currentSplinesGameObjects.Clear();
        pathbuilder.currentSplineMeshRenderers.Clear();
        pathbuilder.currentSplineComputers.Clear();
        pathbuilder.currentSplineMeshs.Clear();
        pathbuilder.currentSplineMeshColliders.Clear();

        this.StartCoroutine(DelayedCalculateNav());
        tunnelObj.GetComponent<SavableEntity>().isReadyToSave = true;
    }

    /// <summary>
    /// Handles the asynchronous A* result. The path builder processes it first, then the method
    /// stops if the path exceeds the length limit or drawing has ended. pathValid is consumed and
    /// set again only when both start and end connections are known. For connecting-tunnel ends the
    /// connection is estimated from the path before node positions are computed.
    /// </summary>
    private void OnTunnelPathComplete(Path p)
    {
        pathbuilder.OnPathCompleteCallback(p);

        bool pathLimitExceeded = IsPathLimitExceeded(p.vectorPath);

        if (pathLimitExceeded) { return; }
        if (!pathController.isDrawingPath) { return; }

        if (pathbuilder.pathValid)
        {
            pathbuilder.pathValid = false;

            if (pathController.clickController.hoveredBuildingModule && pathController.clickController.hoveredBuildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel)
            {
                // Picking the hit connection here may remove the last vector path point, so it
                // must happen before node positions are calculated below.
                EstimateHitTC(pathController.clickController.hoveredBuildingModule, p);
            }
            if (pathController.connectionOriginBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
            {
                EstimateStartTC(pathController.connectionOriginBuilding, p);
            }

            if (pathStartTunnelConnection != null && pathEndTunnelConnection != null)
            {
                pathbuilder.pathValid = true;
            }
            if (pathStartTunnelConnection == null)
            {
                Debug.LogError("Start connection is null", pathController.connectionOriginBuilding.gameObject);
                // When no start connection is set, one is estimated from the path as a fallback.
                EstimateStartTC(pathController.connectionOriginBuilding, p);
            }

            if (pathController.clickController.hoveredBuildingModule)
            {
                // hasHitBuilding decides whether the last node's outgoing heading is taken from
                // the end connection; without a hovered building the final node keeps its sentinel
                // angle.
                CalculatePathNodePositionsTunnels(p, pathController.currentTunnelModule, PathStartTransform.position, PathEndTransform.position, pathStartTunnelConnection, pathEndTunnelConnection, true);

            }
            else
            {
                CalculatePathNodePositionsTunnels(p, pathController.currentTunnelModule, PathStartTransform.position, PathEndTransform.position, pathStartTunnelConnection, pathEndTunnelConnection, false);
            }
        }
    }

    /// <summary>
    /// Converts the A* vector path into turn points and junction codes. Every node is flattened to
    /// the start height. For each node the incoming heading is snapped to 45° and compared with the
    /// outgoing heading rounded to whole degrees; the first node, the last node and any node where
    /// the two differ become spline end points. The angle difference is then mapped to a direction
    /// code, and the results go to GenerateTunnelSplines.
    /// </summary>
    public void CalculatePathNodePositionsTunnels(Path p, TunnelModule tm, Vector3 pathStartPos, Vector3 pathEndPos, TunnelConnection startTC, TunnelConnection endTC, bool hasHitBuilding)
    {
        // An impossible path or one with no points marks the current path invalid and leaves the
        // previous preview untouched.
        if (!PathUtilities.IsPathPossible(p.path) || p.vectorPath.Count < 1)
        {
            pathController.currentPathValid = false;
            return;
        }

        NodePositions = new Vector3[p.vectorPath.Count];
        // Pooled junctions from the previous calculation are returned before new ones are placed.
        ClearAndDestroyTunnelConnections();
        List<Vector3> splineEndPoints = new List<Vector3>();
        List<float> calculatedYRotationAngles = new List<float>();
        List<float> triggeredYRotationAngles = new List<float>();
        List<int> directionList = new List<int>();

        pathController.terrainNoiseMachine.SampleTerrainHeight(p.vectorPath[0]);

        for (int i = 0; i < NodePositions.Length; i++)
        {
            // All nodes take the path start's height, so turn detection works only in the
            // horizontal plane.
            Vector3 lastPathPos = new Vector3(p.vectorPath[i].x, pathStartPos.y, p.vectorPath[i].z);
            NodePositions[i] = lastPathPos;
        }

        for (int i = 0; i < NodePositions.Length; i++)
        {
            // -1 and -2 are sentinels: -2 remains when a node has no outgoing direction, which
            // makes the final node differ from any real heading.
            float yAngle = -1;
            float thisYAngle = -2;

            Vector3 lookRotationToPrev = Vector3.zero;

            if (i == 0)
            {
                // The first node's incoming heading comes from the start connection's direction;
                // only the Y rotation of this vector is used afterwards.
                lookRotationToPrev = new Vector3(startTC.dirVector.x, NodePositions[i].y, startTC.dirVector.z);
            }
            else if (i > 0)
            {
                lookRotationToPrev = NodePositions[i] - NodePositions[i - 1];
            }

            Quaternion lookRotation = lookRotationToPrev == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(lookRotationToPrev);
            // Incoming heading snapped to 45°: a raw 68° gives Round(1.51) = 2, so 90°.
            yAngle = Mathf.Round(lookRotation.eulerAngles.y / 45) * 45;

            if (NodePositions.Length > (i + 1))
            {
                //find the angle to the next segment
                Vector3 relativePosToNext = NodePositions[i + 1] - NodePositions[i];
                Quaternion lookRotationToNext = relativePosToNext == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(relativePosToNext);

                // Outgoing heading is rounded only to whole degrees, so it equals the snapped
                // incoming angle only when the next step runs along a 45° grid direction.
                thisYAngle = Mathf.Round(lookRotationToNext.eulerAngles.y);
            }
            else if (i == NodePositions.Length - 1)
            {
                if (hasHitBuilding && endTC != null)
                {

                    // The last node's outgoing heading points into the end connection (its
                    // direction reversed), so the final junction turns toward the building.
                    lookRotationToPrev = new Vector3(-endTC.dirVector.x, NodePositions[i].y, -endTC.dirVector.z);
                    Quaternion lookRotation2 = lookRotationToPrev == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(lookRotationToPrev);
                    thisYAngle = Mathf.Round(lookRotation2.eulerAngles.y);
                }
            }

            if ((yAngle != thisYAngle) || i == 0 || i == NodePositions.Length - 1)
            {
                // The recorded point, snapped incoming angle and raw outgoing angle share one
                // index; directionList gains an entry only when a case below matches.
                splineEndPoints.Add(NodePositions[i]);
                calculatedYRotationAngles.Add(yAngle);
                triggeredYRotationAngles.Add(thisYAngle); ;


                //fix for catching weird exceptions here
                if (thisYAngle == -2)
                {
                    // Sentinels are turned into 0 after being stored, so the stored angles keep -1
                    // or -2 while the direction mapping uses 0.
                    thisYAngle = 0;
                }


                if (yAngle == -1)
                {
                    yAngle = 0;
                }
                //Left and Right are in terms of when youre at the spline end pos, facing the next spline end pos

                //direction = 45, 135, 180, 225, 270, 315
                if ((yAngle - thisYAngle == 1f) || (yAngle - thisYAngle == 0f) || (thisYAngle - yAngle == 180f) || (thisYAngle - yAngle == -180f))
                {
                    // Direction codes from thisYAngle - yAngle: 0 or ±180 (or a 1° rounding gap)
                    // is straight (2); +90/-270 is 1; -90/+270 is 0; -45 is 3; +45 is 4; +135/-225
                    // is 7; -135/+225 is 8; +315 is 5; -315 is 6. For example, incoming 315° and
                    // outgoing 0° give -315, so code 6. Differences not in this list add no entry.
                    directionList.Add(2);
                }
                else if ((thisYAngle - yAngle == 90f) || (thisYAngle - yAngle == -270f))
                {
                    directionList.Add(1);
                }
                else if ((thisYAngle - yAngle == 270f) || (thisYAngle - yAngle == -90f))
                {
                    directionList.Add(0);
                }
                else if (thisYAngle - yAngle == -45f)
                {
                    directionList.Add(3);
                }
                else if (thisYAngle - yAngle == 45f)
                {
                    directionList.Add(4);
                }
                else if (thisYAngle - yAngle == 135f)
                {
                    directionList.Add(7);
                }
                else if (thisYAngle - yAngle == -135f)
                {
                    directionList.Add(8);
                }
                else if (thisYAngle - yAngle == -225f)
                {
                    directionList.Add(7);
                }
                else if (thisYAngle - yAngle == 225f)
                {
                    directionList.Add(8);
                }
                else if (thisYAngle - yAngle == 315f)
                {
                    directionList.Add(5);
                }
                else if (thisYAngle - yAngle == -315f)
                {
                    directionList.Add(6);
                }
            }
        }

        // The start and end connections travel on so the generator can add diagonal joints and
        // realign heights.
        GenerateTunnelSplines(tm, splineEndPoints, directionList, calculatedYRotationAngles, pathStartPos, pathEndPos, startTC, endTC);

    }

    /// <summary>
    /// Rebuilds the preview geometry from the turn points. For longer paths each turn point gets a
    /// junction, and the stretch to the next turn point gets a four-point spline inset by half a
    /// channel from each end. Short stretches get no spline and copy heights from the previous one.
    /// Very short or single-point paths fall back to one prefab, and diagonal connections gain an
    /// extra joint spline. Segments are appended junction then spline for each turn point, which
    /// TunnelSplineRealignment relies on.
    /// </summary>
    private void GenerateTunnelSplines(TunnelModule tm, List<Vector3> splineEndPoints, List<int> directionList, List<float> yRotationAngles, Vector3 pathStartPos, Vector3 pathEndPos, TunnelConnection startTC, TunnelConnection endTC)
    {
        // -1 means no spline used yet; it becomes the index of the last spline given points and
        // decides which pooled splines are hidden at the end.
        pathbuilder.splineComputerIndex = -1;
        pathbuilder.numberOfUsedSplines = 0;

        Vector3 previousSegmentEnd = pathStartPos;
        Vector3 previousSegmentStart = pathStartPos;
        float previousSegmentDist = 0f;

        List<Vector3> fullPathPoints = new List<Vector3>(splineEndPoints);
        fullPathPoints.Insert(0, pathStartPos);
        fullPathPoints.Add(pathEndPos);
        // The length covers start, every turn point and end, so the single-prefab threshold
        // applies to the whole route.
        float totalDist = BTBUtilities.GetTotalDistance(fullPathPoints);

        if (splineEndPoints.Count > 1 && totalDist > shortTunnelDist)
        {
            for (int i = 0; i < splineEndPoints.Count; i++)
            {
                // Turn points beyond the pooled spline count get neither spline nor junction.
                if (i >= pathbuilder.currentSplineComputers.Count) { break; }

                if (!pathbuilder.currentSplineComputers[i].gameObject.activeSelf) { pathbuilder.currentSplineComputers[i].gameObject.SetActive(true); }
                // Points are cleared before reuse so a spline shortened since the last preview
                // keeps no old control points.
                pathbuilder.currentSplineComputers[i].SetPoints(new SplinePoint[0], SplineComputer.Space.World);

                List<SplinePoint> points = new List<SplinePoint>();
                Vector3 segmentStart;
                Vector3 segmentEnd;

                if (i == 0)
                {
                    // The first segment starts above the first turn point but at the path start's
                    // height.
                    segmentStart = new Vector3(splineEndPoints[0].x, pathStartPos.y, splineEndPoints[0].z);
                    segmentEnd = splineEndPoints[1];
                }
                else if (i < splineEndPoints.Count - 1)
                {
                    segmentStart = previousSegmentEnd;
                    segmentEnd = splineEndPoints[i + 1];
                }
                else
                {
                    segmentStart = previousSegmentEnd;
                    segmentEnd = pathEndPos;
                }

                // Horizontal length only; height changes do not count toward the channel threshold
                // or mesh counts.
                float dist = Vector3.Distance(new Vector3(segmentStart.x, 0, segmentStart.z), new Vector3(segmentEnd.x, 0, segmentEnd.z));

                //short segments keep the height of the previous one
                if (previousSegmentDist < channelDist && i > 0)
                {
                    // If the previous segment was shorter than channelDist (and so had no spline),
                    // this segment starts at the previous start height, and a short segment also
                    // ends there, keeping runs of tight turns level.
                    segmentStart.y = previousSegmentStart.y;
                    if (dist < channelDist)
                    {
                        segmentEnd.y = previousSegmentStart.y;
                    }
                }

                if (dist > channelDist + 0.1f)
                {
                    // Direction signs are taken per axis and normalised, so diagonal runs use
                    // (0.707, 0, 0.707) rather than the exact delta. With channelDist 8.5, the
                    // points sit 4.25 and 5.3125 from the start and 5.3125 and 4.25 from the end.
                    Vector3 delta = segmentEnd - segmentStart;
                    float dirX = delta.x > 0f ? 2f : (delta.x < 0f ? -2f : 0f);
                    float dirZ = delta.z > 0f ? 2f : (delta.z < 0f ? -2f : 0f);
                    Vector3 dir = new Vector3(dirX, 0f, dirZ).normalized;
                    float halfChannel = channelDist / 2f;

                    points.Add(pathbuilder.CreateSplinePoint(segmentStart + dir * halfChannel));
                    points.Add(pathbuilder.CreateSplinePoint(segmentStart + dir * 1.25f * halfChannel));
                    points.Add(pathbuilder.CreateSplinePoint(segmentEnd - dir * 1.25f * halfChannel));
                    points.Add(pathbuilder.CreateSplinePoint(segmentEnd - dir * halfChannel));
                    pathbuilder.currentSplineComputers[i].SetPoints(points.ToArray(), SplineComputer.Space.World);

                    pathbuilder.currentSplineMeshs[i].GetChannel(0).count = splineMeshCount;
                    // Integer division: a 40.7 unit segment truncates to 40, and 40 / 16 gives a
                    // channel 1 count of 2.
                    pathbuilder.currentSplineMeshs[i].GetChannel(1).count = (int)dist / 16;
                    pathbuilder.currentSplineMeshs[i].uvScale = new Vector2(1, dist / uvModifier);
                    pathbuilder.splineComputerIndex = i;
                }
                else
                {
                    // Segments not longer than channelDist + 0.1 are hidden; the junctions at
                    // either end cover the gap.
                    pathbuilder.currentSplineComputers[i].gameObject.SetActive(false);
                }

                // A junction goes at every segment start whether or not a spline was built, keyed
                // by the same index into directionList and the angle list.
                GenerateTunnelConnectionPoint(segmentStart, tm.buildingModule.buildingAssets.transform, i, directionList, yRotationAngles);

                if (pathbuilder.splineComputerIndex >= 0 && pathbuilder.splineComputerIndex == i)
                {
                    // Recorded spline length is the horizontal length minus channelDist, e.g. 20 -
                    // 8.5 = 11.5.
                    tunnelSegments.Add(new Segment(1, pathbuilder.currentSplineComputers[i].gameObject, pathbuilder.currentSplineComputers[pathbuilder.splineComputerIndex], dist - channelDist, pathbuilder.splineComputerIndex));
                    pathbuilder.numberOfUsedSplines++;
                }

                previousSegmentStart = segmentStart;
                previousSegmentEnd = segmentEnd;
                previousSegmentDist = dist;
            }

            // A start connection with both X and Z nonzero is diagonal, and unless overridden it
            // needs an extra joint spline, inserted at the front of the segment chain.
            if (startTC.dirVector.x != 0 && startTC.dirVector.z != 0 && !startTC.overrideDiagonal)
            {
                CreateFirstTunnelJoint(tm.buildingModule, pathStartPos, pathEndPos, startTC);
            }
            if (endTC != null && endTC.dirVector.x != 0 && endTC.dirVector.z != 0 && !endTC.overrideDiagonal)
            {
                CreateFinalTunnelJoint(tm.buildingModule, pathStartPos, pathEndPos, endTC);
            }
            TunnelSplineRealignment(pathStartPos, pathEndPos, startTC, endTC);
        }
        else
        {
            // Short or single-point paths use one prefab instead of splines; the diagonal joints
            // are still added.
            SingleSplineGeneration(splineEndPoints, tm.buildingModule.buildingAssets.transform, pathStartPos, pathEndPos, startTC, endTC);
            if (startTC.dirVector.x != 0 && startTC.dirVector.z != 0 && !startTC.overrideDiagonal)
            {
                CreateFirstTunnelJoint(tm.buildingModule, pathStartPos, pathEndPos, startTC);
            }
            if (endTC != null && endTC.dirVector.x != 0 && endTC.dirVector.z != 0 && !endTC.overrideDiagonal)
            {
                CreateFinalTunnelJoint(tm.buildingModule, pathStartPos, pathEndPos, endTC);
            }
        }

        TunnelSplineRealignment(pathStartPos, pathEndPos, startTC, endTC);

        //hide the splines that are not used by this path
        if (splineEndPoints.Count > 0)
        {
            // Pooled splines after the last one used are emptied and hidden, so a shorter path
            // does not leave splines from a longer earlier preview. With no spline used the index
            // is -1 and the loop hides every pooled spline.
            for (int i = pathbuilder.splineComputerIndex + 1; i < pathbuilder.currentSplineComputers.Count; i++)
            {
                pathbuilder.currentSplineComputers[i].SetPoints(new SplinePoint[0], SplineComputer.Space.World);
                pathbuilder.currentSplineComputers[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Groups consecutive junctions too close for a spline between them. The gap to the next
    /// junction is the horizontal distance minus channelDist, or minus half a channel against the
    /// end point when it is the last junction. A gap of zero or less pulls the next junction in and
    /// recurses. For example, with channelDist 8.5 two junctions 6 apart give -2.5 and are grouped.
    /// distFromPrevious uses the start point for index 0. An index past the list returns an empty
    /// group.
    /// </summary>
    private Partner RecurseCheck(int index, Vector3 pathStartPos, Vector3 pathEndPos, TunnelConnection startTC, TunnelConnection endTC)
    {
        Partner returnedPartner = new Partner();
        List<GameObject> tunnelConnections = new List<GameObject>();
        float distToNext = 0;
        if (index < tunnelConnectionObjs.Count)
        {
            if (index == tunnelConnectionObjs.Count - 1)
            {
                if (endTC != null)
                {
                    Vector3 onTunnelPos = new Vector3(tunnelConnectionObjs[index].transform.position.x, 0, tunnelConnectionObjs[index].transform.position.z);
                    Vector3 onEndPos = pathEndPos - endTC.offset;
                    distToNext = Vector3.Distance(onTunnelPos, new Vector3(onEndPos.x, 0, onEndPos.z)) - (channelDist / 2);
                }
                else
                {
                    // Without an end connection the last junction gets a positive gap, so the
                    // chain always stops at it.
                    distToNext = channelDist + 1;
                }
            }
            else
            {
                distToNext = Vector3.Distance(new Vector3(tunnelConnectionObjs[index].transform.position.x, 0, tunnelConnectionObjs[index].transform.position.z), new Vector3(tunnelConnectionObjs[index + 1].transform.position.x, 0, tunnelConnectionObjs[index + 1].transform.position.z)) - channelDist;
            }
            if (index == 0)
            {
                Vector3 onTunnelPos = new Vector3(tunnelConnectionObjs[index].transform.position.x, 0, tunnelConnectionObjs[index].transform.position.z);
                Vector3 onStartPos = pathStartPos - startTC.offset;
                returnedPartner.distFromPrevious = Vector3.Distance(onTunnelPos, new Vector3(onStartPos.x, 0, onStartPos.z)) - (channelDist / 2);
            }
            else
            {
                returnedPartner.distFromPrevious = Vector3.Distance(new Vector3(tunnelConnectionObjs[index].transform.position.x, 0, tunnelConnectionObjs[index].transform.position.z), new Vector3(tunnelConnectionObjs[index - 1].transform.position.x, 0, tunnelConnectionObjs[index - 1].transform.position.z)) - channelDist;
            }

            if (distToNext <= 0)
            {
                tunnelConnections.Add(tunnelConnectionObjs[index]);
                if (index != tunnelConnectionObjs.Count - 1)
                {
                    tunnelConnections.Add(tunnelConnectionObjs[index + 1]);
                }
                Partner partner = RecurseCheck(index + 1, pathStartPos, pathEndPos, startTC, endTC);
                tunnelConnections.AddRange(partner.gameObjects);
                // The group reports the first positive gap found along the chain; if none was
                // positive, its own gap is kept.
                if (partner.distToNext > 0)
                {
                    returnedPartner.distToNext = partner.distToNext;
                }
                else
                {
                    returnedPartner.distToNext = distToNext;
                }
            }
            else
            {
                returnedPartner.distToNext = distToNext;
            }
        }
        returnedPartner.gameObjects = tunnelConnections;
        return returnedPartner;
    }

    private void CreateSlope(Vector3 startPoint, Vector3 endPoint, List<Partner> partners, float heightDiff, int direction, Vector3 pathStartPos, Vector3 pathEndPos, TunnelConnection startTC, TunnelConnection endTC)
    {

        float totalDist = 0;
        for (int i = 0; i < tunnelSegments.Count; i++)
        {
            if (tunnelSegments[i].Type == 1)
            {
                totalDist += tunnelSegments[i].SplineLength;
            }
        }

        float lastPartnerHeight = startPoint.y;
        int workingPartnerIndex = 1;
        float homogenizedDist = 0;

        for (int i = 0; i < partners.Count; i++)
        {
            bool hasDiagonal = false;

            if (i == 0 && startTC.dirVector.x != 0 && startTC.dirVector.z != 0 && !startTC.overrideDiagonal) { hasDiagonal = true; }
            if (endTC != null && i == partners.Count - 1 && endTC.dirVector.x != 0 && endTC.dirVector.z != 0 && !endTC.overrideDiagonal) { hasDiagonal = true; }

            if (i == 0 && !hasDiagonal)
            {
                for (int j = 0; j < partners[i].gameObjects.Count; j++)
                {
                    partners[i].gameObjects[j].transform.position = new Vector3(partners[i].gameObjects[j].transform.position.x, pathStartPos.y, partners[i].gameObjects[j].transform.position.z);
                }
                homogenizedDist++;
            }
            else if (i == partners.Count - 1 && !hasDiagonal)
            {
                for (int j = 0; j < partners[i].gameObjects.Count; j++)
                {
                    partners[i].gameObjects[j].transform.position = new Vector3(partners[i].gameObjects[j].transform.position.x, pathEndPos.y, partners[i].gameObjects[j].transform.position.z);
                }
                homogenizedDist++;
            }
            else
            {
                float thisHeightDiff = 0f;
                if (i == partners.Count - 1)
                {
                    totalDist -= partners[i].distToNext / 2;
                }
                for (int j = 0; j < partners[i].gameObjects.Count; j++)
                {
                    Vector3 originalPos = partners[i].gameObjects[j].transform.position;
                    partners[i].gameObjects[j].transform.position = new Vector3(originalPos.x, endPoint.y, originalPos.z);
                    thisHeightDiff = ((partners[i].distFromPrevious / totalDist) * heightDiff);
                    float newHeight = lastPartnerHeight + (direction * thisHeightDiff);
                    partners[i].gameObjects[j].transform.position = new Vector3(originalPos.x, newHeight, originalPos.z);
                }
                lastPartnerHeight = lastPartnerHeight + (direction * thisHeightDiff);
                heightDiff -= thisHeightDiff;
                totalDist -= partners[i].distFromPrevious;
                workingPartnerIndex++;
            }
        }
    }

    /// <summary>
    /// Aligns the preview in height and then signals completion. Junctions are grouped with
    /// RecurseCheck, each junction entering one group, and all junctions are set to the end height
    /// when start and end share a height. Each spline's first two control points take the height of
    /// the piece before it and its last two the height of the piece after it, so spline ends meet
    /// the junctions. Finally the calculating flag is cleared and OnTunnelFinished is invoked.
    /// </summary>
    private void TunnelSplineRealignment(Vector3 pathStartPos, Vector3 pathEndPos, TunnelConnection startTC, TunnelConnection endTC)
    {
        List<GameObject> gameObjs = new List<GameObject>();
        List<Partner> partners = new List<Partner>();
        for (int i = 0; i < tunnelConnectionObjs.Count; i++)
        {
            if (!gameObjs.Contains(tunnelConnectionObjs[i]))
            {
                // Junctions already taken into an earlier group are skipped; a junction with no
                // close neighbours becomes a group on its own.
                Partner returnedPartner = RecurseCheck(i, pathStartPos, pathEndPos, startTC, endTC);
                if (returnedPartner.gameObjects.Count > 0)
                {
                    gameObjs.AddRange(returnedPartner.gameObjects);
                    partners.Add(returnedPartner);
                }
                else
                {
                    gameObjs.Add(tunnelConnectionObjs[i]);
                    returnedPartner.gameObjects.Add(tunnelConnectionObjs[i]);
                    partners.Add(returnedPartner);
                }
            }
            if (pathEndPos.y == pathStartPos.y)
            {
                // Level tunnels pin every junction to the end height, overriding any earlier
                // height change.
                tunnelConnectionObjs[i].transform.position = new Vector3(tunnelConnectionObjs[i].transform.position.x, pathEndPos.y, tunnelConnectionObjs[i].transform.position.z);
            }
        }

        //do spline stuff
        if (pathbuilder.splineComputerIndex != -1)
        {

            for (int i = 0; i < tunnelSegments.Count; i++)
            {
                if (tunnelSegments[i].Type == 1)
                {
                    // Segment chains alternate junction then spline, so index i-1 is the junction
                    // at the spline's start and i+1 the next junction; the joint spline inserted
                    // at index 0 has no predecessor and keeps its start points.
                    int compIndex = tunnelSegments[i].SplineIndex;
                    SplinePoint sp = pathbuilder.currentSplineComputers[compIndex].GetPoint(0);
                    if (i != 0)
                    {
                        sp.position = new Vector3(sp.position.x, tunnelSegments[i - 1].Piece.transform.position.y, sp.position.z);
                        pathbuilder.currentSplineComputers[compIndex].SetPoint(0, sp);
                        sp = pathbuilder.currentSplineComputers[compIndex].GetPoint(1);
                        sp.position = new Vector3(sp.position.x, tunnelSegments[i - 1].Piece.transform.position.y, sp.position.z);
                        pathbuilder.currentSplineComputers[compIndex].SetPoint(1, sp);
                    }
                    if (i != tunnelSegments.Count - 1)
                    {
                        sp = pathbuilder.currentSplineComputers[compIndex].GetPoint(2);
                        sp.position = new Vector3(sp.position.x, tunnelSegments[i + 1].Piece.transform.position.y, sp.position.z);
                        pathbuilder.currentSplineComputers[compIndex].SetPoint(2, sp);
                        sp = pathbuilder.currentSplineComputers[compIndex].GetPoint(3);
                        sp.position = new Vector3(sp.position.x, tunnelSegments[i + 1].Piece.transform.position.y, sp.position.z);
                        pathbuilder.currentSplineComputers[compIndex].SetPoint(3, sp);
                    }
                    SplinePoint tempSplinePointZero = pathbuilder.currentSplineComputers[compIndex].GetPoint(0);
                    SplinePoint tempSplinePointThree = pathbuilder.currentSplineComputers[compIndex].GetPoint(3);
                    // UV scale is recomputed from the 3D distance between the first and last
                    // control points, so sloped splines stretch their texture less than the
                    // horizontal length alone would.
                    float tempDist = Vector3.Distance(tempSplinePointZero.position, tempSplinePointThree.position);
                    pathbuilder.currentSplineMeshs[compIndex].uvScale = new Vector2(1, tempDist / uvModifier);
                }
            }
        }


        calculating = false;

        OnTunnelFinished?.Invoke();
    }

    /// <summary>
    /// Places one pooled junction at the first turn point, set to the end height and rotated to
    /// face along the start connection. The prefab is chosen from the signed yaw between the start
    /// and end connection directions, e.g. start (1,0,0) and end (0,0,1) give -90, so "90". Without
    /// an end connection the angle is 0, which gives the straight piece.
    /// </summary>
    private void SingleSplineGeneration(List<Vector3> splineEndPoints, Transform parentTransform, Vector3 pathStartPos, Vector3 pathEndPos, TunnelConnection startTC, TunnelConnection endTC)
    {

        Vector3 startPosition = splineEndPoints[0];
        startPosition.y = pathEndPos.y;
        Quaternion rotationUsed = (Vector3)startTC.dirVector == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation((Vector3)startTC.dirVector);
        float angle;
        if (endTC != null)
        {
            angle = Vector3.SignedAngle(startTC.dirVector, endTC.dirVector, Vector3.up);
        }
        else
        {
            angle = Vector3.SignedAngle(startTC.dirVector, startTC.dirVector, Vector3.up);
        }

        string prefabToUse = "";

        if (angle == 0 || angle == 180)
        {
            if (Vector3.Distance(pathEndPos, pathStartPos) > 3)
            {
                prefabToUse = "180";
            }
            else
            {
                prefabToUse = "180";
            }
        }
        else if (angle == -90)
        {
            prefabToUse = "90";
        }
        else if (angle == 90)
        {
            prefabToUse = "90B";
        }
        else if (angle == 135)
        {
            prefabToUse = "45";
        }
        else if (angle == -135)
        {
            prefabToUse = "45B";
        }
        else if (angle == 45)
        {
            prefabToUse = "-45B";
        }
        else if (angle == -45)
        {
            prefabToUse = "-45";
        }
        else
        {
            prefabToUse = "180";
        }

        if (prefabToUse != "")
        {
            // The pooled object is reparented under the tunnel and registered in the junction
            // lists as a type 0 segment, with its layers switched to the preview state.
            GameObject tunnelConnection = pathController.tunnelObjectPooler.GetPooledObject(prefabToUse, startPosition, rotationUsed);
            tunnelConnection.transform.SetParent(parentTransform);
            tunnelConnectionObjs.Add(tunnelConnection);
            tunnelConnection.GetComponent<TunnelConnectionPrefab>().ToggleLayers(false);
            tunnelConnectionPrefabs.Add(tunnelConnection.GetComponent<TunnelConnectionPrefab>());

            Segment tempSeg = new Segment(0, tunnelConnection);
            tunnelSegments.Add(tempSeg);
        }
    }

    /// <summary>
    /// Adds a short spline leaving a diagonal start connection. It runs from the start point minus
    /// the connection offset along the normalised direction for channelDist·(√2 − 1), about 3.52
    /// with channelDist 8.5, with inner points one unit in from each end. It uses the next free
    /// pooled spline and is inserted as the first segment.
    /// </summary>
    public void CreateFirstTunnelJoint(BuildingModule parentBuildingModule, Vector3 pathStartPos, Vector3 endPos, TunnelConnection startTC)
    {
        Vector3 dirVec = startTC.dirVector.normalized;

        float scaleFactor = -channelDist + (channelDist * Mathf.Sqrt(2));

        Vector3 startPos = pathStartPos - (Vector3)startTC.offset;
        Vector3 middle1Pos = startPos + dirVec;
        Vector3 endP = startPos + (dirVec * scaleFactor);
        Vector3 middle2Pos = endP - dirVec;

        GameObject tunnelObj = CreateSingleTunnelSpline(parentBuildingModule, startPos, middle1Pos, middle2Pos, endP, pathbuilder.splineComputerIndex + 1, "start");
        Vector3 tempV3 = startPos - endP;
        tempV3.y = 0;
        // CreateSingleTunnelSpline has already moved splineComputerIndex to the new spline, so the
        // segment refers to the joint just built; the length is horizontal only.
        tunnelSegments.Insert(0, new Segment(1, tunnelObj, pathbuilder.currentSplineComputers[pathbuilder.splineComputerIndex], tempV3.magnitude, pathbuilder.splineComputerIndex));
        pathbuilder.numberOfUsedSplines++;
    }

    /// <summary>
    /// Mirror of CreateFirstTunnelJoint for a diagonal end connection: the joint runs from
    /// channelDist·(√2 − 1) out along the end direction back to the end point minus its offset, and
    /// is appended as the last segment. Nothing is built when endTC is null.
    /// </summary>
    public void CreateFinalTunnelJoint(BuildingModule parentBuildingModule, Vector3 startPos, Vector3 pathEndPos, TunnelConnection endTC)
    {
        if (endTC != null)
        {
            Vector3 dirVec = endTC.dirVector.normalized;
            float scaleFactor = -(channelDist) + ((channelDist) * Mathf.Sqrt(2));

            Vector3 endP = pathEndPos - (Vector3)endTC.offset;
            Vector3 middle1Pos = endP + (dirVec * scaleFactor);
            Vector3 middle2Pos = middle1Pos - dirVec;
            Vector3 startPos2 = endP + dirVec;
            GameObject tunnelObj = CreateSingleTunnelSpline(parentBuildingModule, middle1Pos, middle2Pos, startPos2, endP, pathbuilder.splineComputerIndex + 1, "end");
            Vector3 tempV3 = middle1Pos - endP;
            tempV3.y = 0;
            tunnelSegments.Add(new Segment(1, tunnelObj, pathbuilder.currentSplineComputers[pathbuilder.splineComputerIndex], tempV3.magnitude, pathbuilder.splineComputerIndex));
            pathbuilder.numberOfUsedSplines++;
        }
    }

    /// <summary>
    /// Fills the pooled spline at splineIndex with four world-space points and makes it the latest
    /// used spline. splineIndex must be below the pool size (maxNumberOfTunnelSplines after
    /// StartPath, 1 after CreateDiagonalConnection). The spline is reparented and renamed, its mesh
    /// counts and UV scale are set from the horizontal start-to-end distance, and the mesh is
    /// rebuilt at once so the returned object is complete.
    /// </summary>
    public GameObject CreateSingleTunnelSpline(BuildingModule parentBuildingModule, Vector3 start, Vector3 middle1, Vector3 middle2, Vector3 end, int splineIndex, string name)
    {
        pathbuilder.currentSplinesGameObjects[splineIndex].transform.SetParent(parentBuildingModule.transform);
        pathbuilder.currentSplinesGameObjects[splineIndex].name = "Tunnel Spline " + name + ": " + splineIndex;
        pathbuilder.currentSplineMeshColliders[splineIndex].enabled = false;
        if (!pathbuilder.currentSplineComputers[splineIndex].gameObject.activeSelf) { pathbuilder.currentSplineComputers[splineIndex].gameObject.SetActive(true); }

        pathbuilder.currentSplineComputers[splineIndex].SetPoints(new SplinePoint[0], SplineComputer.Space.World);
        List<SplinePoint> points = new List<SplinePoint>();
        points.Add(pathbuilder.CreateSplinePoint(start));
        points.Add(pathbuilder.CreateSplinePoint(middle1));
        points.Add(pathbuilder.CreateSplinePoint(middle2));
        points.Add(pathbuilder.CreateSplinePoint(end));
        pathbuilder.currentSplineComputers[splineIndex].SetPoints(points.ToArray(), SplineComputer.Space.World);
        pathbuilder.currentSplineComputers[splineIndex].GetComponent<TunnelSplineModule>().parentBuildingModule = parentBuildingModule;

        float dist = Vector3.Distance(new Vector3(start.x, 0, start.z), new Vector3(end.x, 0, end.z));
        pathbuilder.currentSplineMeshs[splineIndex].GetChannel(0).count = splineMeshCount;
        pathbuilder.currentSplineMeshs[splineIndex].GetChannel(1).count = (int)dist / 16;
        pathbuilder.currentSplineMeshs[splineIndex].uvScale = new Vector2(1, dist / uvModifier);
        pathbuilder.currentSplineMeshs[splineIndex].RebuildImmediate();
        pathbuilder.splineComputerIndex = splineIndex;
        return pathbuilder.currentSplineComputers[splineIndex].gameObject;
    }

    /// <summary>
    /// Places the junction prefab for turn point index using its direction code: 0 → "90B", 1 →
    /// "90", 2 → "180", 3 and 5 → "45", 4 and 6 → "45B", 7 → "-45", anything else (including 8) →
    /// "-45B". Indices beyond directionList get no junction.
    /// </summary>
    private void GenerateTunnelConnectionPoint(Vector3 startPoint, Transform parent, int index, List<int> directionList, List<float> yRotationAngles)
    {

        if (index < directionList.Count)
        {
            string prefabToUse;
            //Left and Right are in terms of when youre at the spline end pos, facing the next spline end pos
            if (directionList[index] == 0f)
            {
                prefabToUse = "90B";
            }
            else if (directionList[index] == 1f)
            {
                prefabToUse = "90";
            }
            else if (directionList[index] == 2f)
            {
                prefabToUse = "180";
            }
            else if (directionList[index] == 3f)
            {
                prefabToUse = "45";
            }
            else if (directionList[index] == 4f)
            {
                prefabToUse = "45B";
            }
            else if (directionList[index] == 5)
            {
                prefabToUse = "45";
            }
            else if (directionList[index] == 6)
            {
                prefabToUse = "45B";
            }
            else if (directionList[index] == 7)
            {
                prefabToUse = "-45";
            }
            else
            {
                prefabToUse = "-45B";
            }

            // The junction's Y rotation is the snapped incoming heading, and it is linked to the
            // spline renderer with the same index.
            TunnelConnectionPrefab tcm = CreateTunnelConnection(prefabToUse, parent, startPoint, yRotationAngles[index], true);
            tcm.currentSplineMeshRenderer = pathbuilder.currentSplineMeshRenderers[index];
            tcm.directionIndex = directionList[index];
            tcm.ToggleLayers(false);
            Segment tempSeg = new Segment(0, tcm.gameObject);
            tunnelSegments.Add(tempSeg);
        }
    }

    /// <summary>
    /// Takes a pooled junction, positions and yaws it, and parents it. While previewing, its
    /// building volume collider is disabled and its footprint collider object hidden so it does not
    /// block the path it belongs to; commit turns both back on.
    /// </summary>
    private TunnelConnectionPrefab CreateTunnelConnection(string tunnelObject, Transform parent, Vector3 position, float rotation, bool addToLists)
    {
        GameObject tunnelConnection = pathController.tunnelObjectPooler.GetPooledObject(tunnelObject, position, Quaternion.Euler(new Vector3(0, rotation, 0)));
        tunnelConnection.transform.SetParent(parent);

        if (addToLists) { tunnelConnectionObjs.Add(tunnelConnection); }

        TunnelConnectionPrefab tcp = tunnelConnection.GetComponent<TunnelConnectionPrefab>();
        if (addToLists)
        {
            tunnelConnectionPrefabs.Add(tcp);
        }
        //this is for colliders
        tcp.tunnelConnectionBuildingModule.objectPlacement = pathController.objectPlacement;
        if (tcp.tunnelConnectionBuildingModule.buildingVolumeCollider != null)
        {
            tcp.tunnelConnectionBuildingModule.buildingVolumeCollider.enabled = false;
        }

        tcp.tunnelConnectionBuildingModule.buildingFootprintCollider.gameObject.SetActive(false);
        return tcp;
    }

    /// <summary>
    /// For a connecting-tunnel origin, picks the free, unblocked connection whose direction points
    /// from the building toward the second path node. For example, a node due east gives an offset
    /// of (-1,0,0), which a (1,0,0) connection cancels within 0.1. On a match the start moves to
    /// that connection, it is marked occupied, the duplicate first path point is removed and the
    /// junction mesh is updated. Without a match the last free connection becomes the start but is
    /// neither marked nor moved to.
    /// </summary>
    private void EstimateStartTC(BuildingModule bm, Path p)
    {
        if (p.vectorPath.Count < 2)
        {
            return;
        }

        Vector3 offsetMeshDiff = bm.transform.position - p.vectorPath[1];
        offsetMeshDiff.y = 0;
        TunnelConnection lastTCInEmptyArray = null;
        for (int i = 0; i < bm.tunnelConnections.Count; i++)
        {
            if (pathStartTunnelConnection != null)
            {
                // The current start connection is released before searching, so it can be chosen
                // again.
                pathStartTunnelConnection.occupied = false;
            }
            if (!bm.tunnelConnections[i].occupied && !bm.tunnelConnections[i].blocked)
            {
                lastTCInEmptyArray = bm.tunnelConnections[i];
                if (BTBUtilities.EqualsWithErrorMargin(offsetMeshDiff.normalized + bm.tunnelConnections[i].dirVector.normalized, Vector3.zero, 0.1f))
                {
                    PathStartTransform.position = bm.transform.position + (Vector3)bm.tunnelConnections[i].pos;
                    pathStartTunnelConnection = bm.tunnelConnections[i];
                    pathController.startingConnection = bm.tunnelConnections[i];
                    pathController.startingOctFace = bm.tunnelConnections[i].indexInList;
                    pathStartTunnelConnection.occupied = true;
                    //get rid of dupe Node position at the start of the array
                    p.vectorPath.RemoveAt(0);
                    UpdateTunnelBasedOnConnections(bm);
                    return;
                }
            }
        }
        if (lastTCInEmptyArray != null)
        {
            pathStartTunnelConnection = lastTCInEmptyArray;
        }
    }

    /// <summary>
    /// Same matching as EstimateStartTC at the far end, using the second-to-last node. A match
    /// moves the end onto the connection, records it as the hit connection and drops the last path
    /// point; without a match nothing changes.
    /// </summary>
    private void EstimateHitTC(BuildingModule bm, Path p)
    {
        if (p.vectorPath.Count < 2)
        {
            return;
        }
        Vector3 offsetMeshDiff = bm.transform.position - p.vectorPath[p.vectorPath.Count - 2];
        offsetMeshDiff.y = 0;
        for (int i = 0; i < bm.tunnelConnections.Count; i++)
        {
            if (!bm.tunnelConnections[i].occupied && !bm.tunnelConnections[i].blocked)
            {
                if (BTBUtilities.EqualsWithErrorMargin(offsetMeshDiff.normalized + bm.tunnelConnections[i].dirVector.normalized, Vector3.zero, 0.1f))
                {
                    PathEndTransform.position = bm.transform.position + (Vector3)bm.tunnelConnections[i].pos;
                    pathEndTunnelConnection = bm.tunnelConnections[i];
                    pathController.hitConnection = bm.tunnelConnections[i];
                    p.vectorPath.RemoveAt(p.vectorPath.Count - 1);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Commits the previewed tunnel to a target building. Nothing happens while a calculation is
    /// running. A null target or missing hit connection turns into a partial completion, provided
    /// there are enough nodes. Otherwise the path must validate, then the graph tags are restored,
    /// pooled junctions are released to the tunnel, and connections and tunnel links are recorded.
    /// Splines are frozen, the grid, oxygen and lighting are updated, and crew assignment stays off
    /// until the nav mesh rebuild completes.
    /// </summary>
    public void CompletePath(object pathTarget)
    {
        if (calculating) { return; }
        if (pathTarget == null || pathController.hitConnection == null)
        {
            if (pathbuilder.nodePositions.Length < partialTunnelBuffer) { return; }
            pathbuilder.pathValid = true;
            // The end of a partial tunnel is treated as a hit building so the last node's angle is
            // resolved before committing.
            CalculatePathNodePositionsTunnels(pathbuilder.Path, pathController.currentTunnelModule, PathStartTransform.position, PathEndTransform.position, pathStartTunnelConnection, pathEndTunnelConnection, true);
            PartialComplete();
            return;
        }

        BuildingModule targetBuildingModule = (BuildingModule)pathTarget;
        if (!targetBuildingModule.canConnectTunnels)
        {
            return;
        }
        if (!Validate(true, pathbuilder.pathValid, pathController.connectionOriginBuilding)) { return; }

        pathController.activePathBuilder = null;

        TunnelModule thisTunnel = pathController.currentTunnelModule;

        // Edited graph nodes and both retagged nodes get their original values back before the
        // tunnel nodes are written into the terrain grid below.
        pathbuilder.ReleaseEditedGraphNodes();
        ResetStoredTargetNode();
        ResetStoredStartNode();

        pathController.tunnelObjectPooler.ReleaseActiveObjectsFromPool();
        pathController.objectPlacement.soundEffectController.tunnelConnectionAudio.Play();

        //store node positions then return them to the node pool
        ResetStoredStartNode();
        ResetStoredTargetNode();
        //this stops the agents from reacting to the new path
        pathController.pathType = PathType.None;
        SceneReferenceController.SR.objectPlacement.SetTerrainGrid(false);
        pathController.isDrawingPath = false;
        IsBuildingTunnel = false;
        pathController.connectionOriginBuilding.hasTunnelConnected = true;
        targetBuildingModule.hasTunnelConnected = true;
        // Requires both startingConnection and hitConnection to be set, which the checks above
        // ensure for the hit connection.
        SetConnectionsToOccupied();

        // A connecting-tunnel target gets a new junction mesh matching its newly occupied
        // connection set.
        if (targetBuildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            UpdateTunnelBasedOnConnections(targetBuildingModule);
        }
        thisTunnel.connectedBuildingModules = new List<BuildingModule>();
        if (pathController.connectionOriginBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            TunnelModule originTunnel = pathController.connectionOriginBuilding.tunnelConnectionModule.parentTunnelModule;
            thisTunnel.connectedTunnelModules.Add(originTunnel);
            originTunnel.connectedTunnelModules.Add(thisTunnel);
            // The section index is the position of the clicked junction within the origin tunnel's
            // junction list, -1 if it is not found there.
            thisTunnel.startingConnectionSectionIndex = originTunnel.tunnelConnectionPrefabs.IndexOf(pathController.connectionOriginBuilding.tunnelConnectionModule);
            // Grid links for the origin tunnel's nodes are turned back on now that the new tunnel
            // is attached.
            pathController.objectPlacement.terrainGridHandler.SetTunnelGridConnections(pathController.connectionOriginBuilding.tunnelConnectionModule.parentTunnelModule.nodesToSave, true);
        }
        else
        {
            thisTunnel.AddConnectedBuilding(pathController.connectionOriginBuilding);
        }

        if (targetBuildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            TunnelModule targetTunnel = targetBuildingModule.tunnelConnectionModule.parentTunnelModule;
            thisTunnel.connectedTunnelModules.Add(targetTunnel);
            targetTunnel.connectedTunnelModules.Add(thisTunnel);
            thisTunnel.endConnectionSectionIndex = targetTunnel.tunnelConnectionPrefabs.IndexOf(targetBuildingModule.tunnelConnectionModule);
        }
        else
        {
            thisTunnel.AddConnectedBuilding(targetBuildingModule);
        }

        thisTunnel.tunnelConnectionPrefabs = new List<TunnelConnectionPrefab>();
        thisTunnel.tunnelConnectionPrefabs.AddRange(tunnelConnectionPrefabs);
        pathController.buildingManager.tunnels.Add(thisTunnel);
        targetBuildingModule.AddToConnectedTunnelsList(thisTunnel);
        pathController.connectionOriginBuilding.AddToConnectedTunnelsList(thisTunnel);

        // Must run before the spline lists are copied, so only splines still in use end up on the
        // tunnel.
        ResetSplinesAfterTunnelPlacement();

        thisTunnel.currentSplines = new List<GameObject>();
        for (int i = 0; i < pathbuilder.currentSplinesGameObjects.Count; i++)
        {
            thisTunnel.currentSplines.Add(pathbuilder.currentSplinesGameObjects[i]);
            thisTunnel.currentSplineMeshRenderers.Add(pathbuilder.currentSplineMeshRenderers[i]);
        }

        thisTunnel.tunnelSegments = new List<Segment>();
        for (int i = 0; i < tunnelSegments.Count; i++)
        {
            thisTunnel.tunnelSegments.Add(tunnelSegments[i]);
        }
        // Joint splines at either end of the chain are also registered on the building they touch.
        if (thisTunnel.tunnelSegments[0].Type == 1)
        {
            pathController.connectionOriginBuilding.AddAdditionalTunnelPiece(thisTunnel.tunnelSegments[0].Piece);
        }
        if (thisTunnel.tunnelSegments[thisTunnel.tunnelSegments.Count - 1].Type == 1)
        {
            targetBuildingModule.AddAdditionalTunnelPiece(thisTunnel.tunnelSegments[thisTunnel.tunnelSegments.Count - 1].Piece);
        }

        thisTunnel.nodesToSave = new List<Vector3>();
        for (int i = 0; i < NodePositions.Length; i++)
        {
            thisTunnel.nodesToSave.Add(NodePositions[i]);
        }

        thisTunnel.pathStartPosition = PathStartTransform.position;
        // The stored end is the target footprint position plus the hit connection's offset, not
        // the end transform.
        thisTunnel.pathEndPosition = targetBuildingModule.buildingFootprintAreaObj.transform.position + (Vector3)pathController.hitConnection.pos;

        Vector3[] prefabPositions = new Vector3[tunnelConnectionPrefabs.Count];
        for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
        {
            tunnelConnectionPrefabs[i].ToggleLayers(true);
            //update the material to the main tunnel material
            Material[] mats = tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials;
            // Slot 0 of each junction's materials array becomes the final tunnel material,
            // replacing the valid/invalid preview material.
            mats[0] = pathController.tunnelMaterial;
            tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials = mats;

            tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.staticShadowCaster = true;
            tunnelConnectionPrefabs[i].parentTunnelModule = thisTunnel;
            if (tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.buildingVolumeCollider != null)
            {
                tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.buildingVolumeCollider.enabled = true;
            }

            tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.buildingFootprintCollider.gameObject.SetActive(true);
            pathController.buildingManager.tunnelConnectionPointModules.Add(tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule);
            thisTunnel.tunnelConnectionBuildingModules.Add(tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule);

            prefabPositions[i] = tunnelConnectionPrefabs[i].transform.position;

        }

        //present the nodes to the terrain grid for updating
        List<Vector3> nodesToSet = new List<Vector3>(thisTunnel.nodesToSave);

        if (targetBuildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            nodesToSet.Add(targetBuildingModule.buildingFootprintAreaObj.transform.position);
        }
        if (pathController.connectionOriginBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            nodesToSet.Add(pathController.connectionOriginBuilding.buildingFootprintAreaObj.transform.position);
        }


        // Tunnel nodes, plus the centres of any connecting-tunnel end pieces, are written into the
        // terrain grid with the tunnel tag; the neighbouring connections are refreshed from the
        // junction positions only after that update finishes.
        pathController.objectPlacement.terrainGridHandler.SetTerrainGridSquares(nodesToSet, SeekerTag.Tunnel, false, () =>
        {
            thisTunnel.UpdateSurroundingBMConnections(prefabPositions);
        });

        //Unsubscribes all connectors
        ClearSplineLists();

        // The lists are cleared before CompleteTunnelPlacement, since the tunnel now holds its own
        // copies.
        thisTunnel.CompleteTunnelPlacement(false, pathController.startingConnection, false, pathController.hitConnection);

        foreach (var connection in thisTunnel.tunnelConnectionBuildingModules)
        {
            pathController.objectPlacement.terrainGridHandler.SetBlockedConnections(connection);
        }

        pathController.startingConnection = null;
        pathController.hitConnection = null;
        pathStartTunnelConnection = null;

        // Both buildings are kept from crew assignment until PathCompleteCallback runs after the
        // nav mesh update; that callback also spawns the next placement object and re-checks crew
        // needs.
        targetBuildingModule.crewCanAssign = false;
        pathController.connectionOriginBuilding.crewCanAssign = false;

        PathCompleteCallback = () =>
        {
            targetBuildingModule.crewCanAssign = true;
            pathController.connectionOriginBuilding.crewCanAssign = true;

            SceneReferenceController.SR.objectPlacement.instantiatedObject = null;
            SceneReferenceController.SR.objectPlacement.SpawnGameObject(SceneReferenceController.SR.objectPlacement.indexOfSelectedObjectInPrefabManagerList);

            targetBuildingModule.CheckIfBuildingRequiresCrew();
            pathController.connectionOriginBuilding.CheckIfBuildingRequiresCrew();
        };

        newlyConnectedOxygenGrids.Clear();

        // Gathers distinct oxygen grids from connected buildings and connected tunnels; a single
        // grid needs no merging.
        for (int i = 0; i < thisTunnel.connectedBuildingModules.Count; i++)
        {
            if (thisTunnel.connectedBuildingModules[i].oxygenGridRef != null && !newlyConnectedOxygenGrids.Contains(thisTunnel.connectedBuildingModules[i].oxygenGridRef))
            {
                newlyConnectedOxygenGrids.Add(thisTunnel.connectedBuildingModules[i].oxygenGridRef);
            }
        }
        for (int i = 0; i < thisTunnel.connectedTunnelModules.Count; i++)
        {
            if (thisTunnel.connectedTunnelModules[i].buildingModule.oxygenGridRef != null && !newlyConnectedOxygenGrids.Contains(thisTunnel.connectedTunnelModules[i].buildingModule.oxygenGridRef))
            {
                newlyConnectedOxygenGrids.Add(thisTunnel.connectedTunnelModules[i].buildingModule.oxygenGridRef);
            }
        }

        AreaLightManager areaLightManager = SceneReferenceController.SR.areaLightManager;

        if (newlyConnectedOxygenGrids.Count > 1)
        {
            SceneReferenceController.SR.oxygenGridManager.CombineGrids(newlyConnectedOxygenGrids);
        }


        // The light nearest this builder's transform refreshes its shadow map so the new geometry
        // casts shadows.
        LightModule possibleConnectedLight = areaLightManager.FindNearestLight(transform.position);

        if (possibleConnectedLight != null)
        {
            possibleConnectedLight.UpdateShadowMap();
        }
        thisTunnel.buildingModule.BuildingStage = BuildingModule.BuildingConstructionStage.ConstructionComplete;

        this.StartCoroutine(DelayedCalculateNav());

    }

    /// <summary>
    /// Waits one frame so the frame's changes are in place, then starts an asynchronous nav mesh
    /// update whose completion is handled by NavMeshUpdateOperationComplete.
    /// </summary>
    public IEnumerator DelayedCalculateNav()
    {

        yield return null;

        pathController.clickController.navMeshSurface.UpdateNavMesh(pathController.clickController.navMeshSurface.navMeshData).
            completed += NavMeshUpdateOperationComplete;
    }

    void NavMeshUpdateOperationComplete(AsyncOperation asyncOperation)
    {
        // The callback is cleared after running so a later nav update, such as one from
        // CreateDiagonalConnection, does not repeat it.
        PathCompleteCallback?.Invoke();
        PathCompleteCallback = null;

        SceneReferenceController.SR.oxygenManager.DelayedUpdateOxygenSystem();
    }

    /// <summary>
    /// Clears the builder's references only; the objects now belong to the committed tunnel.
    /// </summary>
    public void ClearSplineLists()
    {
        pathbuilder.currentSplineComputers.Clear();
        tunnelConnectionObjs.Clear();
        tunnelSegments.Clear();
        tunnelConnectionPrefabs.Clear();
        pathbuilder.currentSplineMeshColliders.Clear();
    }

    /// <summary>
    /// Both the starting and hit connections must be non-null.
    /// </summary>
    public void SetConnectionsToOccupied()
    {
        pathController.startingConnection.occupied = true;
        pathController.hitConnection.occupied = true;
    }

    /// <summary>
    /// Walks backwards so RemoveAt on the renderer and object lists does not shift indices not yet
    /// visited. This keeps index i matching across the computer, mesh and collider lists, which are
    /// not trimmed. Hidden splines are destroyed. Kept splines stop auto-updating, take the final
    /// material, gain a collider and become static shadow casters.
    /// </summary>
    public void ResetSplinesAfterTunnelPlacement()
    {
        //Removes the surplus spline pieces that arent used
        for (int i = pathbuilder.currentSplineMeshRenderers.Count - 1; i >= 0; i--)
        {
            if (!pathbuilder.currentSplinesGameObjects[i].activeSelf)
            {
                GameObject.Destroy(pathbuilder.currentSplinesGameObjects[i]);
                pathbuilder.currentSplineMeshRenderers.RemoveAt(i);
                pathbuilder.currentSplinesGameObjects.RemoveAt(i);
            }
            else
            {
                pathbuilder.currentSplineComputers[i].enabled = false;
                pathbuilder.currentSplineMeshs[i].autoUpdate = false;
                pathbuilder.currentSplineMeshRenderers[i].material = pathController.tunnelMaterial;
                pathbuilder.currentSplineMeshColliders[i].enabled = true;
                pathbuilder.currentSplineMeshRenderers[i].staticShadowCaster = true;
            }
        }
    }

    /// <summary>
    /// Abandons the preview. The start connection is released, pooled junctions go back to the
    /// pool, and the tunnel module object and spline objects are destroyed. A connecting-tunnel
    /// origin gets its junction mesh and grid links back, power lines and graph tags are restored,
    /// and all drawing state is cleared before the optional callback runs.
    /// </summary>
    public void CancelPath(Action callback = null)
    {
        pathController.clickController.SetCursorNormal();
        if (pathStartTunnelConnection != null)
        {
            pathStartTunnelConnection.occupied = false;
        }

        pathController.tunnelObjectPooler.ResetAllPooledObjects();
        pathController.tunnelObjectPooler.ResetAllObjectsToParent();
        GameObject.Destroy(currentTunnelModule.gameObject.gameObject);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleDraggableObjectCostingUI(BuildingTypesEnum.ConnectingTunnel, false);
        ResetSplineObjects();
        if (pathController.connectionOriginBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            UpdateTunnelBasedOnConnections(pathController.connectionOriginBuilding);
            pathController.objectPlacement.terrainGridHandler.SetTunnelGridConnections(pathController.connectionOriginBuilding.tunnelConnectionModule.parentTunnelModule.nodesToSave, true);
        }

        SceneReferenceController.SR.powerManager.PowerLinesOff();

        ResetStoredStartNode();
        ResetStoredTargetNode();

        pathController.pathType = PathType.None;
        pathController.activePathBuilder = null;
        pathController.isDrawingPath = false;
        IsBuildingTunnel = false;
        pathController.objectPlacement.SetTerrainGrid(false);

        if (callback != null) {callback();}
    }

    /// <summary>
    /// Destroys every pooled spline object, returns pooled junctions and clears the lists. It also
    /// releases the start connection, so a repeated call does not leave it occupied.
    /// </summary>
    public void ResetSplineObjects()
    {
        //destroy all spline objects
        if (pathbuilder.currentSplineComputers != null)
        {
            for (int i = 0; i < pathbuilder.currentSplineComputers.Count; i++)
            {
                GameObject.Destroy(pathbuilder.currentSplineComputers[i].gameObject);
            }
            pathController.tunnelObjectPooler.ResetAllPooledObjects();
            pathController.tunnelObjectPooler.ResetAllObjectsToParent();
        }

        pathbuilder.currentSplineComputers.Clear();
        tunnelConnectionObjs.Clear();
        tunnelSegments.Clear();
        tunnelConnectionPrefabs.Clear();
        pathbuilder.currentSplineMeshColliders.Clear();

        if (pathStartTunnelConnection != null)
        {
            pathStartTunnelConnection.occupied = false;
        }
    }

    /// <summary>
    /// Decides whether the current preview can be placed and colours it. A collision or a node in
    /// darkness fails at once with its own message. Otherwise the hover target, node count,
    /// junction count, same-height rule, depth band, resources and light range are checked in turn,
    /// with the later checks able to turn status false. Splines and junctions then get the valid or
    /// invalid material, the cost UI is refreshed, and an alert is shown if requested.
    /// </summary>
    public bool Validate(bool displayErrorMessage, bool currentPathValid, BuildingModule connectionOriginBuilding)
    {
        bool status = true;
        BuildingTypesEnum currentBuilding = pathController.objectPlacement.currentBuildingType;
        // Cost scales with the number of junction pieces.
        bool hasEnoughResources = SceneReferenceController.SR.objectPlacement.CheckPlayerResourcesForBuilding((int)currentBuilding, tunnelConnectionPrefabs.Count);
        string noticeText = "";

        if (TunnelCollision(pathbuilder.currentSplineComputers, tunnelConnectionPrefabs))
        {
            status = false;
            for (int i = 0; i < pathbuilder.currentSplineMeshRenderers.Count; i++)
            {
                pathbuilder.currentSplineMeshRenderers[i].material = tunnelInvalidMaterial;
            }
            for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
            {
                Material[] mats2 = tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials;
                mats2[0] = tunnelInvalidMaterial;
                tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials = mats2;
            }
            noticeText = "_AlertTunnelCollisionDetectedText";
        }
        else if (pathbuilder.NodeInDarkness(NodePositions))
        {
            status = false;
            for (int i = 0; i < pathbuilder.currentSplineMeshRenderers.Count; i++)
            {
                pathbuilder.currentSplineMeshRenderers[i].material = tunnelInvalidMaterial;
            }
            for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
            {
                Material[] mats2 = tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials;
                mats2[0] = tunnelInvalidMaterial;
                tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials = mats2;
            }
            noticeText = "_AlertInvalidTunnelPlacementDarknessText";
        }
        else
        {
            if (currentPathValid && pathController.clickController.hoveredBuildingModule)
            {
                if (pathController.clickController.hoveredBuildingModule.canConnectTunnels)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            else if (pathbuilder.nodePositions.Length < partialTunnelBuffer)
            {
                status = false;
            }
            if (tunnelConnectionPrefabs.Count <= 0)
            {
                status = false;
            }
            // When no spline was generated (the single-prefab case) and a building was hit, both
            // buildings must share the same asset height unless either one is an elevator.
            if (status == true && pathbuilder.splineComputerIndex == -1 && pathController.clickController.raycastHitBuildingModule)
            {
                if (pathController.clickController.raycastHitBuildingModule.buildingAssets.transform.position.y == connectionOriginBuilding.buildingAssets.transform.position.y)
                {
                    status = true;
                }
                else
                {
                    if (connectionOriginBuilding.buildingType == BuildingTypesEnum.Elevator || pathController.clickController.raycastHitBuildingModule.buildingType == BuildingTypesEnum.Elevator)
                    {
                        status = true;
                    }
                    else
                    {
                        status = false;
                    }
                }
            }
            // Start and end heights are rounded to 16-unit steps, with the end shifted by ±8, and
            // must agree; otherwise the depth warning is shown and the cursor marked invalid.
            if ((int)(BTBUtilities.RoundUpToNearest(PathStartTransform.position.y, 16)) != (int)(BTBUtilities.RoundUpToNearest(PathEndTransform.position.y + 8, 16)) ||
                (int)(BTBUtilities.RoundDownToNearest(PathStartTransform.position.y, 16)) != (int)(BTBUtilities.RoundUpToNearest(PathEndTransform.position.y - 8, 16)))
            {
                status = false;
                pathController.clickController.SetCursorInvalid();
                SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleDraggableObjectCostingUI(BuildingTypesEnum.ConnectingTunnel, true, LocalizationManager.Localize("_DepthWarningText"));
            }
            else
            {
                pathController.clickController.SetCursorNormal();
                SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleDraggableObjectCostingUI(BuildingTypesEnum.ConnectingTunnel, false, null);
            }
            if (!status)
            {
                noticeText = "_AlertInvalidTunnelPlacementText";
            }
            // Resource shortage is not checked while a save file is loading.
            if (!SceneReferenceController.SR.gameController.loadingSaveFile)
            {
                if (!hasEnoughResources)
                {
                    noticeText = "_AlertNotEnoughResourcesForBuildingText";
                    status = false;
                }
            }

            if (tunnelConnectionPrefabs.Count > 0)
            {
                // The last junction must lie within a light's range unless the developer darkness
                // override is on.
                if (!SceneReferenceController.SR.areaLightManager.CheckRangeForBuilding(tunnelConnectionPrefabs[tunnelConnectionPrefabs.Count - 1].tunnelConnectionBuildingModule) && !DeveloperMode.DM.placeInDarkness)
                {
                    status = false;
                }
            }

            for (int i = 0; i < pathbuilder.currentSplineMeshRenderers.Count; i++)
            {
                if (status == true)
                {
                    pathbuilder.currentSplineMeshRenderers[i].material = tunnelValidMaterial;
                }
                else
                {
                    pathbuilder.currentSplineMeshRenderers[i].material = tunnelInvalidMaterial;
                }
            }
            if (status == true)
            {
                for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
                {
                    Material[] mats2 = tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials;
                    mats2[0] = tunnelValidMaterial;
                    tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials = mats2;
                }
            }
            else
            {
                for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
                {
                    Material[] mats2 = tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials;
                    mats2[0] = tunnelInvalidMaterial;
                    tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials = mats2;
                }
            }
        }
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateDraggableCostingUI(BuildingTypesEnum.ConnectingTunnel, PathEndTransform.position);
        if (displayErrorMessage && !status && noticeText != "")
        {
            // A resource failure formats the localised building name into the message and uses the
            // Negative panel; other failures use the Invalid panel.
            if (!hasEnoughResources)
            {
                string currentBuildingTypeAsString = LocalizationManager.Localize("_" + pathController.objectPlacement.currentBuildingType.ToString() + "NameText");
                string buildingString = LocalizationManager.Localize(noticeText, currentBuildingTypeAsString);
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(buildingString, OutcomePanels.Negative);
            }
            else
            {
                string buildingString = LocalizationManager.Localize(noticeText);
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(buildingString, OutcomePanels.Invalid);
            }
        }

        return status;
    }
    private bool CheckForExtremeSlopes(List<Segment> tunnelSegments, float limitAngle)
    {
        bool status = true;
        for (int i = 0; i < tunnelSegments.Count; i++)
        {
            if (tunnelSegments[i].Type == 1)
            {
                if (tunnelSegments[i].GetSlopeAngle() > limitAngle)
                {
                    status = false;
                    break;
                }
            }
        }
        return status;
    }

    private bool AreHeightsInRange(List<Segment> tunnelSegments, Vector3 start, Vector3 end)
    {
        if (tunnelSegments.Count < 1)
        {
            return false;
        }

        if (!BTBUtilities.EqualsWithErrorMargin(tunnelSegments[0].Position().y, start.y, heightRangeMargin))
        {
            return false;
        }

        if (!BTBUtilities.EqualsWithErrorMargin(tunnelSegments[tunnelSegments.Count - 1].Position().y, end.y, heightRangeMargin))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reports whether the preview overlaps a building volume. The origin's volume collider is
    /// moved to the Ignore Raycast layer for the duration so the start building is not counted.
    /// Each node gets a small box cast upward from 10 units below over 20 units, and each junction
    /// gets an overlap box. The origin's layer is restored on both return paths.
    /// </summary>
    public bool TunnelCollision(List<SplineComputer> currentSplineComputers, List<TunnelConnectionPrefab> tunnelConnectionPrefabs)
    {
        RaycastHit hit;
        bool status = false;

        int previousLayer = 0;

        if (pathController.connectionOriginBuilding.buildingVolumeCollider != null)
        {
            previousLayer = pathController.connectionOriginBuilding.buildingVolumeCollider.gameObject.layer;
            pathController.connectionOriginBuilding.buildingVolumeCollider.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }

        for (int i = 0; i < NodePositions.Length; i++)
        {
            if (Physics.BoxCast(NodePositions[i] - new Vector3(0f, 10f, 0f), new Vector3(0.25f, 0.25f, 0.25f), Vector3.up, out hit, Quaternion.identity, 20f, buildingVolumeLayerMask))
            {
                if (pathController.connectionOriginBuilding.buildingVolumeCollider != null)
                {
                    pathController.connectionOriginBuilding.buildingVolumeCollider.gameObject.layer = previousLayer;
                }
                return true;
            }
        }

        //Check the colliders under the tunnels
        for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
        {
            if (Physics.OverlapBox(tunnelConnectionPrefabs[i].transform.position, new Vector3(0.5f, 4, 0.5f), Quaternion.identity, buildingVolumeLayerMask).Length != 0)
            {
                status = true;
                break;
            }
        }

        if (pathController.connectionOriginBuilding.buildingVolumeCollider != null)
        {
            pathController.connectionOriginBuilding.buildingVolumeCollider.gameObject.layer = previousLayer;
        }

        return status;
    }

    /// <summary>
    /// Called while hovering a building during drawing. A normal building that accepts tunnels
    /// resolves its nearest free connection and moves the end onto it. A connecting-tunnel piece is
    /// highlighted and the end goes to its footprint. In both cases a recalculation, followed by a
    /// silent validation, is requested only when the chosen offset differs from the last one.
    /// </summary>
    public void OnBuildingHit(BuildingModule building)
    {

        if (building.buildingType != BuildingTypesEnum.ConnectingTunnel && building.canConnectTunnels)
        {
            Vector3 posOffset = GetHitTunnelConnectionPosition(building, true);
            if (!storeHoveredMousePosition.Equals(posOffset))
            {
                UpdatePath(() =>
                {
                    Validate(false, pathController.currentPathValid, pathController.connectionOriginBuilding);
                });
                storeHoveredMousePosition = posOffset;
            }
            PathEndTransform.position = posOffset + building.buildingFootprintCollider.transform.position;

        }
        else
        {
            if (building.tunnelConnectionModule)
            {
                building.tunnelConnectionModule.SelectionHighlight(true);
                PathEndTransform.position = building.buildingFootprintCollider.transform.position;
                // updateProps is false here, so hitConnection and hitOctFace are not changed for a
                // connecting-tunnel target.
                Vector3 posOffset2 = GetHitTunnelConnectionPosition(building, false);

                if (!storeHoveredMousePosition.Equals(posOffset2))
                {
                    UpdatePath(() =>
                    {
                        Validate(false, pathController.currentPathValid, pathController.connectionOriginBuilding);
                    });
                    storeHoveredMousePosition = posOffset2;

                }

            }
        }

    }

    /// <summary>
    /// Picks the free, unblocked connection of an allowed octagon type that lies nearest a 10-unit
    /// segment running from the click ray's hit point along the ray direction. It returns that
    /// connection's offset, or Vector3.zero when none qualifies. With updateProps the chosen index
    /// and connection are also written to the path controller.
    /// </summary>
    public Vector3 GetHitTunnelConnectionPosition(BuildingModule hitBuilding, bool updateProps)
    {
        Vector3 camForward = SceneReferenceController.SR.clickController.ray.direction;

        Vector3 camPos = SceneReferenceController.SR.clickController.raycastHitAll.point;
        Vector3 closestPos = Vector3.zero;
        float currentMinDist = 9999f;
        int closestIndex = -1;
        if (hitBuilding.tunnelConnections.Count > 0)
        {
            for (int i = 0; i < hitBuilding.tunnelConnections.Count; i++)
            {
                if (!hitBuilding.tunnelConnections[i].occupied && !hitBuilding.tunnelConnections[i].blocked && SceneReferenceController.SR.objectPlacement.tunnelOctagonConnection.HasFlag(hitBuilding.tunnelConnections[i].octagonConnectionType))
                {

                    Vector3 farPoint = camPos + (10f * camForward);
                    float dist = BTBUtilities.DistanceLineSegmentPoint(camPos, farPoint, hitBuilding.tunnelConnections[i].pos + hitBuilding.buildingFootprintCollider.transform.position);

                    if (dist < currentMinDist)
                    {
                        currentMinDist = dist;
                        closestIndex = i;
                    }
                }
            }

            if (closestIndex != -1)
            {
                Vector3 offsetPos = (Vector3)hitBuilding.tunnelConnections[closestIndex].pos;
                if (updateProps)
                {
                    pathController.hitOctFace = closestIndex;
                    pathController.hitConnection = hitBuilding.tunnelConnections[closestIndex];
                }

                return offsetPos;
            }

        }
        return closestPos;
    }

    /// <summary>
    /// Picks a junction mesh for a connecting-tunnel piece from its occupied connections. The dir
    /// values are sorted and concatenated, e.g. occupied dirs 4 and 0 give "04", which is matched
    /// against the orientation strings of the junction list for that count. Every match is applied
    /// in turn, so the last match wins. No occupied connections, or more than eight, changes
    /// nothing.
    /// </summary>
    public void UpdateTunnelBasedOnConnections(BuildingModule building)
    {
        List<int> occupiedConnections = new List<int>();
        for (int i = 0; i < building.tunnelConnections.Count; i++)
        {
            if (building.tunnelConnections[i].occupied) { occupiedConnections.Add(building.tunnelConnections[i].dir); }
        }
        occupiedConnections.Sort();
        string occupiedConnectionsAsString = String.Join("", occupiedConnections);

        switch (occupiedConnections.Count)
        {
            case 1:
                for (int i = 0; i < partialEndCap.info.Count; i++)
                {
                    //change the last in the array spline
                    if (partialEndCap.info[i].orientation.Equals(occupiedConnectionsAsString))
                    {
                        UpdatePreviousTunnelConnection(building.tunnelConnectionModule, partialEndCap, partialEndCap.info[i]);
                    }
                }
                break;
            case 2:
                for (int i = 0; i < twoPointJunctions.Count; i++)
                {
                    for (int j = 0; j < twoPointJunctions[i].info.Count; j++)
                    {
                        //change the last in the array spline
                        if (twoPointJunctions[i].info[j].orientation.Equals(occupiedConnectionsAsString))
                        {
                            UpdatePreviousTunnelConnection(building.tunnelConnectionModule, twoPointJunctions[i], twoPointJunctions[i].info[j]);
                        }
                    }
                }
                break;
            case 3:
                for (int i = 0; i < threePointJunctions.Count; i++)
                {
                    for (int j = 0; j < threePointJunctions[i].info.Count; j++)
                    {
                        //change the last in the array spline
                        if (threePointJunctions[i].info[j].orientation.Equals(occupiedConnectionsAsString))
                        {
                            UpdatePreviousTunnelConnection(building.tunnelConnectionModule, threePointJunctions[i], threePointJunctions[i].info[j]);
                        }
                    }
                }
                break;
            case 4:
                for (int i = 0; i < fourPointJunctions.Count; i++)
                {
                    for (int j = 0; j < fourPointJunctions[i].info.Count; j++)
                    {
                        //change the last in the array spline
                        if (fourPointJunctions[i].info[j].orientation.Equals(occupiedConnectionsAsString))
                        {
                            UpdatePreviousTunnelConnection(building.tunnelConnectionModule, fourPointJunctions[i], fourPointJunctions[i].info[j]);
                        }
                    }
                }
                break;
            case 5:
                for (int i = 0; i < fivePointJunctions.Count; i++)
                {
                    for (int j = 0; j < fivePointJunctions[i].info.Count; j++)
                    {
                        //change the last in the array spline
                        if (fivePointJunctions[i].info[j].orientation.Equals(occupiedConnectionsAsString))
                        {
                            UpdatePreviousTunnelConnection(building.tunnelConnectionModule, fivePointJunctions[i], fivePointJunctions[i].info[j]);
                        }
                    }
                }
                break;
            case 6:
                for (int i = 0; i < sixPointJunctions.Count; i++)
                {
                    for (int j = 0; j < sixPointJunctions[i].info.Count; j++)
                    {
                        //change the last in the array spline
                        if (sixPointJunctions[i].info[j].orientation.Equals(occupiedConnectionsAsString))
                        {
                            UpdatePreviousTunnelConnection(building.tunnelConnectionModule, sixPointJunctions[i], sixPointJunctions[i].info[j]);
                        }
                    }
                }
                break;
            case 7:
                for (int i = 0; i < sevenPointJunctions.Count; i++)
                {
                    for (int j = 0; j < sevenPointJunctions[i].info.Count; j++)
                    {
                        //change the last in the array spline
                        if (sevenPointJunctions[i].info[j].orientation.Equals(occupiedConnectionsAsString))
                        {
                            UpdatePreviousTunnelConnection(building.tunnelConnectionModule, sevenPointJunctions[i], sevenPointJunctions[i].info[j]);
                        }
                    }
                }
                break;
            case 8:
                // Eight occupied connections need no orientation match; the first info entry is
                // used.
                UpdatePreviousTunnelConnection(building.tunnelConnectionModule, eightPointJunction, eightPointJunction.info[0]);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Swaps the mesh and floor of an existing junction to a junction prefab. A zero newScale means
    /// no override: scale is one and only the yaw offset applies. Otherwise the scale and extra
    /// rotation are applied to both mesh and floor. The old floor is destroyed and replaced by an
    /// instance of the junction prefab's floor. If the junction has no mesh, the floor's renderer
    /// becomes the one later material changes target. A null target does nothing.
    /// </summary>
    public void UpdatePreviousTunnelConnection(TunnelConnectionPrefab tunnelConnectionPrefabToUpdate, TunnelJunctionPrefab junction, TunnelJunctionPrefab.PrefabInfo prefabInfo)
    {
        if (tunnelConnectionPrefabToUpdate)
        {

            Quaternion rotationOffset = Quaternion.Euler(0f, prefabInfo.rotationOffset, 0f);
            if (prefabInfo.newScale != Vector3.zero)
            {
                tunnelConnectionPrefabToUpdate.tunnelConnectionMeshFilter.gameObject.transform.localScale = prefabInfo.newScale;
                rotationOffset = Quaternion.Euler(prefabInfo.newRotation.x, prefabInfo.rotationOffset + prefabInfo.newRotation.y, prefabInfo.newRotation.z);
            }
            else
            {
                tunnelConnectionPrefabToUpdate.tunnelConnectionMeshFilter.gameObject.transform.localScale = Vector3.one;
            }

            tunnelConnectionPrefabToUpdate.tunnelConnectionMeshFilter.mesh = junction.prefabMesh;
            tunnelConnectionPrefabToUpdate.tunnelConnectionMeshFilter.gameObject.transform.localRotation = rotationOffset;

            GameObject.Destroy(tunnelConnectionPrefabToUpdate.floorPrefab);
            TunnelConnectionPrefab origTcp = junction.prefab.GetComponent<TunnelConnectionPrefab>();
            tunnelConnectionPrefabToUpdate.floorPrefab = Instantiate(origTcp.floorPrefab, tunnelConnectionPrefabToUpdate.transform);
            tunnelConnectionPrefabToUpdate.floorPrefab.gameObject.transform.localRotation = rotationOffset;
            if (tunnelConnectionPrefabToUpdate.TunnelConnectionMeshRenderer == null)
            {
                tunnelConnectionPrefabToUpdate.TunnelConnectionMeshRenderer = tunnelConnectionPrefabToUpdate.tunnelConnectionMeshFilter.GetComponent<MeshRenderer>();
            }
            if (junction.prefabMesh == null)
            {
                tunnelConnectionPrefabToUpdate.TunnelConnectionMeshRenderer = tunnelConnectionPrefabToUpdate.floorPrefab.GetComponent<MeshRenderer>();
            }

            if (prefabInfo.newScale != Vector3.zero)
            {
                tunnelConnectionPrefabToUpdate.floorPrefab.gameObject.transform.localScale = prefabInfo.newScale;
            }
            else
            {
                tunnelConnectionPrefabToUpdate.floorPrefab.gameObject.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Restores the target node's saved tag and forgets it; a second call does nothing further.
    /// </summary>
    public void ResetStoredTargetNode()
    {
        if (storedTargetNode != null)
        {
            storedTargetNode.Tag = storedTargetTag;
        }
        storedTargetNode = null;
    }

    /// <summary>
    /// Same as ResetStoredTargetNode for the start node.
    /// </summary>
    public void ResetStoredStartNode()
    {
        if (storedStartNode != null)
        {
            storedStartNode.Tag = storedStartTag;
        }
        storedStartNode = null;
    }

    /// <summary>
    /// Returns every pooled junction to its pool and parent and empties the three preview lists;
    /// spline objects are kept for reuse.
    /// </summary>
    private void ClearAndDestroyTunnelConnections()
    {
        pathController.tunnelObjectPooler.ResetAllPooledObjects();
        pathController.tunnelObjectPooler.ResetAllObjectsToParent();

        tunnelConnectionObjs.Clear();
        tunnelSegments.Clear();
        tunnelConnectionPrefabs.Clear();
    }

    /// <summary>
    /// Always false when the limit is inactive; otherwise compares the summed segment length of the
    /// points with pathDistanceLimit.
    /// </summary>
    public bool IsPathLimitExceeded(List<Vector3> points)
    {
        if (!isPathLimitActive) { return false; }

        float currentPathArcLength = BTBUtilities.GetTotalDistance(points);

        if (currentPathArcLength > pathDistanceLimit)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hotkey placement: with at least three path nodes, G spawns an elevator at the path end,
    /// snaps the end to its matching connection, recomputes the geometry and commits to it. Other
    /// keys are logged and ignored.
    /// </summary>
    public void KeyPress(KeyCode key)
    {
        if (pathbuilder.nodePositions.Length < 3) { return; }

        int building = -1;
        switch (key)
        {
            case KeyCode.G:
                building = elevatorIndex;
                break;
            default:
                Debug.LogError("TunnelBuilder.KeyPress: Invalid keycode " + key);
                return;
        }

        if (building < 0) { Debug.LogError("TunnelBuilder.KeyPress:\n\tNo building index for keycode " + key); return; }

        BuildingModule endingBuilding = pathController.objectPlacement.SpawnBuildingAndPlaceAtLocation(building, PathEndTransform.position, true);

        // If the spawn fails nothing is committed and the preview stays active.
        if (endingBuilding == null) { return; }

        pathbuilder.pathValid = true;
        EstimateHitTC(endingBuilding, pathbuilder.Path);
        CalculatePathNodePositionsTunnels(pathbuilder.Path, pathController.currentTunnelModule, PathStartTransform.position, PathEndTransform.position, pathStartTunnelConnection, pathEndTunnelConnection, true);

        CompletePath(endingBuilding);
    }

    /// <summary>
    /// Commits a tunnel that ends in open ground, then starts a new tunnel from its last junction
    /// so drawing continues. It requires a passing validation and at least two committed junctions,
    /// since the next start is derived from the last two. The steps mirror CompletePath for the
    /// origin side only; the origin for the next tunnel becomes the last junction's building
    /// module.
    /// </summary>
    public void PartialComplete()
    {

        bool status = Validate(true, pathbuilder.pathValid, pathController.connectionOriginBuilding);

        if (!status) { return; }

        // Heights are realigned with the controller's connections before anything is committed.
        TunnelSplineRealignment(pathbuilder.pathStartTransform.position, pathbuilder.pathEndTransform.position, pathController.startingConnection, pathController.hitConnection);

        TunnelModule thisTunnel = pathController.currentTunnelModule;

        pathbuilder.ReleaseEditedGraphNodes();
        ResetStoredTargetNode();
        ResetStoredStartNode();

        pathController.tunnelObjectPooler.ReleaseActiveObjectsFromPool();
        pathController.objectPlacement.soundEffectController.tunnelConnectionAudio.Play();

        //this stops the agents from reacting to the new path
        pathController.pathType = PathType.None;

        SceneReferenceController.SR.objectPlacement.SetTerrainGrid(false);

        pathController.connectionOriginBuilding.hasTunnelConnected = true;
        thisTunnel.connectedBuildingModules = new List<BuildingModule>();
        if (pathController.connectionOriginBuilding.buildingType == BuildingTypesEnum.ConnectingTunnel)
        {
            TunnelModule originTunnel = pathController.connectionOriginBuilding.tunnelConnectionModule.parentTunnelModule;
            thisTunnel.connectedTunnelModules.Add(originTunnel);
            originTunnel.connectedTunnelModules.Add(thisTunnel);
            thisTunnel.startingConnectionSectionIndex = originTunnel.tunnelConnectionPrefabs.IndexOf(pathController.connectionOriginBuilding.tunnelConnectionModule);
        }
        else
        {
            thisTunnel.AddConnectedBuilding(pathController.connectionOriginBuilding);
        }

        thisTunnel.tunnelConnectionPrefabs = new List<TunnelConnectionPrefab>();
        thisTunnel.tunnelConnectionPrefabs.AddRange(tunnelConnectionPrefabs);
        pathController.buildingManager.tunnels.Add(thisTunnel);
        pathController.connectionOriginBuilding.AddToConnectedTunnelsList(thisTunnel);

        ResetSplinesAfterTunnelPlacement();

        thisTunnel.currentSplines = new List<GameObject>();
        for (int i = 0; i < pathbuilder.currentSplinesGameObjects.Count; i++)
        {
            thisTunnel.currentSplines.Add(pathbuilder.currentSplinesGameObjects[i]);
            thisTunnel.currentSplineMeshRenderers.Add(pathbuilder.currentSplineMeshRenderers[i]);

        }

        thisTunnel.tunnelSegments = new List<Segment>();
        for (int i = 0; i < tunnelSegments.Count; i++)
        {
            thisTunnel.tunnelSegments.Add(tunnelSegments[i]);
        }
        if (thisTunnel.tunnelSegments[0].Type == 1)
        {
            pathController.connectionOriginBuilding.AddAdditionalTunnelPiece(thisTunnel.tunnelSegments[0].Piece);
        }

        thisTunnel.nodesToSave = new List<Vector3>();
        for (int i = 0; i < NodePositions.Length; i++)
        {
            thisTunnel.nodesToSave.Add(NodePositions[i]);
        }

        thisTunnel.pathStartPosition = PathStartTransform.position;
        Vector3[] prefabPositions = new Vector3[tunnelConnectionPrefabs.Count];
        for (int i = 0; i < tunnelConnectionPrefabs.Count; i++)
        {
            tunnelConnectionPrefabs[i].ToggleLayers(true);
            //update the material to the main tunnel material
            Material[] mats = tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials;
            mats[0] = pathController.tunnelMaterial;
            tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.materials = mats;

            tunnelConnectionPrefabs[i].parentTunnelModule = thisTunnel;
            if (tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.buildingVolumeCollider != null)
            {
                tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.buildingVolumeCollider.enabled = true;
            }

            tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule.buildingFootprintCollider.gameObject.SetActive(true);
            pathController.buildingManager.tunnelConnectionPointModules.Add(tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule);
            thisTunnel.tunnelConnectionBuildingModules.Add(tunnelConnectionPrefabs[i].tunnelConnectionBuildingModule);

            prefabPositions[i] = tunnelConnectionPrefabs[i].transform.position;

        }

        //present the nodes to the terrain grid for updating
        Action partialTunnelTerminusCallback = () =>
        {
            // Runs after the terrain grid update. It refreshes surrounding connections, spawns a
            // new tunnel object wired to this builder and controller, and starts its placement
            // from the last junction using the connection chosen by GetTCForNextStartTC.
            thisTunnel.UpdateSurroundingBMConnections(prefabPositions);
            SceneReferenceController.SR.objectPlacement.instantiatedObject = null;

            BuildingModule newTunnelTC = SceneReferenceController.SR.objectPlacement.SpawnGameObject(SceneReferenceController.SR.objectPlacement.indexOfSelectedObjectInPrefabManagerList).GetComponent<BuildingModule>();

            newTunnelTC.tunnelModule.pathController = this.pathController;
            newTunnelTC.tunnelModule.tunnelBuilder = this;

            SceneReferenceController.SR.objectPlacement.ObjectToPlaceState = ObjectToPlaceState.NoPlacement;

            newTunnelTC.tunnelModule.StartTunnelPlacement(pathController.currentTunnelModule.tunnelConnectionBuildingModules[pathController.currentTunnelModule.tunnelConnectionBuildingModules.Count - 1], 
                GetTCForNextStartTC(pathController.currentTunnelModule.tunnelConnectionBuildingModules[pathController.currentTunnelModule.tunnelConnectionBuildingModules.Count - 1], 
                pathController.currentTunnelModule.tunnelConnectionBuildingModules[pathController.currentTunnelModule.tunnelConnectionBuildingModules.Count - 2].transform.position));
        };

        pathController.objectPlacement.terrainGridHandler.SetTerrainGridSquares(thisTunnel.nodesToSave, SeekerTag.Tunnel, false, partialTunnelTerminusCallback);

        //Unsubscribes all connectors
        thisTunnel.CompleteTunnelPlacement(false, pathController.startingConnection, true, null);

        foreach (var connection in thisTunnel.tunnelConnectionBuildingModules)
        {
            pathController.objectPlacement.terrainGridHandler.SetBlockedConnections(connection);
        }

        pathController.startingConnection = null;
        pathStartTunnelConnection = null;

        // Read before the new tunnel spawns in the grid callback; the next tunnel grows from this
        // junction.
        pathController.connectionOriginBuilding = pathController.currentTunnelModule.tunnelConnectionBuildingModules[pathController.currentTunnelModule.tunnelConnectionBuildingModules.Count - 1];

        newlyConnectedOxygenGrids.Clear();
        for (int i = 0; i < thisTunnel.connectedBuildingModules.Count; i++)
        {
            if (thisTunnel.connectedBuildingModules[i].oxygenGridRef != null && !newlyConnectedOxygenGrids.Contains(thisTunnel.connectedBuildingModules[i].oxygenGridRef))
            {
                newlyConnectedOxygenGrids.Add(thisTunnel.connectedBuildingModules[i].oxygenGridRef);
            }
        }
        for (int i = 0; i < thisTunnel.connectedTunnelModules.Count; i++)
        {
            if (thisTunnel.connectedTunnelModules[i].buildingModule.oxygenGridRef != null && !newlyConnectedOxygenGrids.Contains(thisTunnel.connectedTunnelModules[i].buildingModule.oxygenGridRef))
            {
                newlyConnectedOxygenGrids.Add(thisTunnel.connectedTunnelModules[i].buildingModule.oxygenGridRef);
            }
        }



        if (newlyConnectedOxygenGrids.Count > 1)
        {
            SceneReferenceController.SR.oxygenGridManager.CombineGrids(newlyConnectedOxygenGrids);
        }

        LightModule possibleConnectedLight = SceneReferenceController.SR.areaLightManager.FindNearestLight(transform.position);

        if (possibleConnectedLight != null)
        {
            possibleConnectedLight.UpdateShadowMap();
        }

        SceneReferenceController.SR.clickController.raycastHitBuildingModule = null;

        this.StartCoroutine(DelayedCalculateNav());
    }

    /// <summary>
    /// Finds the first occupied connection on the last junction that does not point back toward the
    /// previous junction; pointing back is detected when the connection direction cancels the
    /// forward vector within 0.1. It becomes the new start connection and its index is returned, or
    /// -1 if none qualifies.
    /// </summary>
    private int GetTCForNextStartTC(BuildingModule lastBM, Vector3 secondLastBMPos)
    {
        Vector3 offsetMeshDiff = lastBM.transform.position - secondLastBMPos;

        for (int i = 0; i < lastBM.tunnelConnections.Count; i++)
        {

            if (lastBM.tunnelConnections[i].occupied && !BTBUtilities.EqualsWithErrorMargin(offsetMeshDiff.normalized + lastBM.tunnelConnections[i].dirVector.normalized, Vector3.zero, 0.1f))
            {
                pathStartTunnelConnection = lastBM.tunnelConnections[i];
                return i;
            }
        }
        return -1;
    }
}
