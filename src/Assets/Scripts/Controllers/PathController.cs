/*
 * Tracks one path being drawn and feeds pointer input to the active IPathBuilder. Start fills any
 * unset reference from the scene hub. Each frame, Update hands the builder one of three inputs: a
 * tunnel G key press, a hovered building, or a moved mouse point. CancelDrawingPath resets the
 * builder, flags, modules and connections so the next path starts from nothing.
 */
using System;
using UnityEngine;

// Holds the path being drawn (a tunnel or a power line) and drives its builder: ObjectPlacement sets activePathBuilder and the
// builder's StartPath sets isDrawingPath; each frame the path end follows the hovered building or the mouse on the terrain;
// ClickController completes it with a left click; CancelDrawingPath drops it.
public class PathController : MonoBehaviour
{
    [Header("References")]
    public ObjectPlacement objectPlacement;
    public ClickController clickController;
    public BuildingManager buildingManager;
    public AreaLightManager areaLightManager;
    public LensController lensController;
    public TerrainUtilities terrainNoiseMachine;
    public SimpleObjectPooler tunnelObjectPooler;
    public Material tunnelMaterial;
    public LayerMask buildingVolumeLayerMask;
    public LayerMask buildingVolumeAndTunnelLayerMask;

    [Header("Current path")]
    public IPathBuilder activePathBuilder;
    public PathType pathType;
    public bool isDrawingPath;
    public bool currentPathValid;
    public BuildingModule connectionOriginBuilding;
    public TunnelModule currentTunnelModule;
    public PowerLineModule currentPowerLineModule;
    public TunnelConnection startingConnection;
    public TunnelConnection hitConnection;
    public int startingOctFace;
    public int hitOctFace;
    public Vector3 originalMousePosition;
    public float initialHeightDiff;

    /// <summary>
    /// Last mouse point handed to the builder. Update skips rebuilding while the point is
    /// unchanged, and CancelDrawingPath zeroes it so the next path's first point is not skipped
    /// unless it is exactly the origin.
    /// </summary>
    Vector3 lastPathEnd;

    void Start()
    {
        SceneReferenceController sr = SceneReferenceController.SR;
        // With no scene hub, only the references set in the inspector are used; those are never
        // overwritten here.
        if (sr == null) return;
        if (objectPlacement == null) objectPlacement = sr.objectPlacement;
        if (clickController == null) clickController = sr.clickController;
        if (buildingManager == null) buildingManager = sr.buildingManager;
        if (areaLightManager == null) areaLightManager = sr.areaLightManager;
        if (lensController == null) lensController = sr.lensController;
        if (terrainNoiseMachine == null) terrainNoiseMachine = sr.terrainUtilities;
    }

    void Update()
    {
        IPathBuilder builder = activePathBuilder;
        // Nothing to do unless a path is being drawn and there is both a builder and a click
        // controller to read the mouse from.
        if (!isDrawingPath || builder == null || clickController == null) return;
        // Only tunnels take the G key, and it uses up the whole frame: the path end does not move
        // on that frame.
        if (pathType == PathType.Tunnel && Input.GetKeyDown(KeyCode.G))
        {
            builder.KeyPress(KeyCode.G);
            return;
        }
        BuildingModule hovered = clickController.hoveredBuildingModule;
        // Hovering the origin building is ignored, so the end keeps following the mouse instead of
        // connecting back to where the path started.
        if (hovered != null && hovered != connectionOriginBuilding)
        {
            builder.OnBuildingHit(hovered);
            return;
        }
        Vector3 mousePosition = clickController.WorldMousePosition;
        // For example, if the mouse sits on the same world point as last frame, the method returns
        // and the builder does no work.
        if (mousePosition == lastPathEnd) return;
        lastPathEnd = mousePosition;
        if (builder.PathEndTransform != null) builder.PathEndTransform.position = mousePosition;
        // After rebuilding, the builder calls back; the callback stores Validate's result, passing
        // in the previous validity and the origin building.
        builder.UpdatePath(() => currentPathValid = builder.Validate(false, currentPathValid, connectionOriginBuilding));
    }

    // playerCancelled: the player dropped the path (right click) rather than another action replacing it.
    public void CancelDrawingPath(bool playerCancelled = false)
    {
        // Any exception from CancelPath is logged, not rethrown, so the fields below are always
        // cleared.
        IPathBuilder builder = activePathBuilder;
        if (builder != null)
        {
            try { builder.CancelPath(); }
            catch (Exception e) { Debug.LogException(e); }
        }
        activePathBuilder = null;
        isDrawingPath = false;
        currentPathValid = false;
        pathType = PathType.None;
        connectionOriginBuilding = null;
        currentTunnelModule = null;
        currentPowerLineModule = null;
        startingConnection = null;
        hitConnection = null;
        lastPathEnd = Vector3.zero;
    }
}
