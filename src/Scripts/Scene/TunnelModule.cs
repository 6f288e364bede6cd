/*
 * Represents a placed connecting tunnel, which owns its connection pieces, their building modules,
 * its spline objects and segments, and links to neighbouring buildings and tunnels. Hover and
 * selection switch layers on every connection piece and spline, pruning destroyed entries as they
 * go; lockObjectHighlight freezes that state while the tunnel is selected. Placement runs
 * StartTunnelPlacement, which hands control to TunnelBuilder, and then CompleteTunnelPlacement.
 * Completion rotates connection data to match each piece, joins an oxygen grid, marks everything
 * ready to save, searches for automatic connections and links the first and last pieces to the
 * connections the tunnel was built between. SaveData and LoadData persist paths, neighbour IDs,
 * connections and segment data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using UnityEngine.InputSystem;
using UnityProjectBOI.SaveValidation;

public class TunnelModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    [HideInInspector]
    public PathController pathController;
    public TunnelBuilder tunnelBuilder;
    public BuildingModule buildingModule;
    public List<TunnelConnectionPrefab> tunnelConnectionPrefabs;
    public List<BuildingModule> tunnelConnectionBuildingModules;
    [HideInInspector] public List<GameObject> currentSplines;
    [HideInInspector] public List<MeshRenderer> currentSplineMeshRenderers;
    [HideInInspector] public List<GraphNode> nodePositions;
    [HideInInspector] public List<Vector3> nodesToSave;
    [HideInInspector] public Vector3 pathStartPosition;
    [HideInInspector] public Vector3 pathEndPosition;
    public List<BuildingModule> connectedBuildingModules;
    public List<TunnelModule> connectedTunnelModules;
    public List<List<TunnelConnection>> junctionTunnelConnections;
    public List<Segment> tunnelSegments;
    public TunnelConnection connectedStartConnection;
    public TunnelConnection connectedEndConnection;
    [HideInInspector] public int startingConnectionSectionIndex = -1;
    [HideInInspector] public int endConnectionSectionIndex = -1;
    [HideInInspector] public bool placedWithRightAngles;
    public GameObject tunnelVisualRepresentationObject;
    public MeshRenderer tunnelVisualRepresentationMeshRenderer;
    /// <summary>
    /// Scratch rotation counts passed from UpdateTunnelConnections to
    /// UpdateTunnelConnectionsRotation; both are reset to zero after each piece is rotated.
    /// </summary>
    private int clockwiseRotations, antiClockwiseRotations;

    public void HoverEnter()
    {
        // While the tunnel is selected, lockObjectHighlight keeps hover events from changing its
        // layers.
        if (!buildingModule.lockObjectHighlight)
        {
            // Iterates backwards so RemoveAt does not shift entries not yet visited. Destroyed
            // Unity objects compare equal to null and are pruned here.
            for (int i = tunnelConnectionPrefabs.Count - 1; i >= 0; i--)
            {
                if (tunnelConnectionPrefabs[i] != null)
                {
                    tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.gameObject.layer = ClickableObject.HIGHLIGHT_ON_TUNNEL_VISIBLE_LAYER;
                }
                else
                {
                    tunnelConnectionPrefabs.RemoveAt(i);
                }
            }
            for (int i = currentSplines.Count - 1; i >= 0; i--)
            {
                if (currentSplines[i] != null)
                {
                    currentSplines[i].gameObject.layer = ClickableObject.HIGHLIGHT_ON_NAVMESH_TUNNEL_LAYER;
                }
                else
                {
                    currentSplines.RemoveAt(i);
                }
            }
        }
    }

    public void HoverExit()
    {
        if (!buildingModule.lockObjectHighlight)
        {
            for (int i = tunnelConnectionPrefabs.Count - 1; i >= 0; i--)
            {
                if (tunnelConnectionPrefabs[i] != null)
                {
                    tunnelConnectionPrefabs[i].TunnelConnectionMeshRenderer.gameObject.layer = ClickableObject.HIGHLIGHT_OFF_TUNNEL_VISIBLE_LAYER;
                }
                else
                {
                    tunnelConnectionPrefabs.RemoveAt(i);
                }
            }
            for (int i = currentSplines.Count - 1; i >= 0; i--)
            {
                if (currentSplines[i] != null)
                {
                    currentSplines[i].gameObject.layer = ClickableObject.HIGHLIGHT_OFF_NAVMESH_TUNNEL_LAYER;
                }
                else
                {
                    currentSplines.RemoveAt(i);
                }
            }
        }
    }

    public void OnSelect()
    {
        // HoverEnter has to run before the lock is set; otherwise its lockObjectHighlight check
        // would skip the highlight.
        HoverEnter();
        buildingModule.lockObjectHighlight = true;
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[0]);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SetActivePanel(0);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SetActivePanelButton(0);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.SetUpClickedBuildingUI(BuildingTypesEnum.ConnectingTunnel);
        // Stores UpdateClickedBuildingUI as the panel's refresh callback and invokes it once, so
        // the panel fills immediately.
        SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = new MenuControllerClickableObject.UpdatePanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateClickedBuildingUI);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate.Invoke();
    }

    public void OnDeselect()
    {
        // The lock is cleared first so that the following HoverExit actually resets the layers.
        buildingModule.lockObjectHighlight = false;
        HoverExit();
    }

    public void StartTunnelPlacement(BuildingModule tunnelStartBuildingModule, int tunnelConnectionIndex)
    {
        // Control passes to the tunnel builder, then the footprint collider and the placeholder
        // visual are hidden.
        tunnelBuilder.OnClickConnectingTunnel(tunnelStartBuildingModule, this, tunnelConnectionIndex);
        buildingModule.buildingFootprintCollider.gameObject.SetActive(false);
        tunnelVisualRepresentationObject.gameObject.SetActive(false);
    }

    public void CompleteTunnelPlacement(bool canConnectTunnels, TunnelConnection startConnection, bool partialComplete, TunnelConnection endConnection = null)
    {
        startConnection.occupied = true;
        connectedStartConnection = startConnection;
        // endConnection defaults to null, in which case only the start side is linked below.
        connectedEndConnection = endConnection;

        SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleDraggableObjectCostingUI(BuildingTypesEnum.ConnectingTunnel, false, null);
        // The base completion runs before the auto-connection search, so each piece's connection
        // directions have already been rotated when neighbours are matched.
        CompleteTunnelPlacement(canConnectTunnels);

        SearchForAutoConnections(pathController.buildingVolumeLayerMask, partialComplete);

        if(endConnection != null)
        {
            endConnection.occupied = true;
            // Links the last connection piece to endConnection through every one of its
            // connections whose normalized direction, added to endConnection's, comes within 0.1
            // of Vector3.zero. For example, (1,0,0) plus (-1,0,0) gives (0,0,0), which qualifies.
            for (int i = 0; i < tunnelConnectionBuildingModules[tunnelConnectionBuildingModules.Count - 1].tunnelConnections.Count; i++)
            {
                if (BTBUtilities.EqualsWithErrorMargin(tunnelConnectionBuildingModules[tunnelConnectionBuildingModules.Count - 1].tunnelConnections[i].dirVector.normalized + endConnection.dirVector.normalized, Vector3.zero, 0.1f))
                {
                    tunnelConnectionBuildingModules[tunnelConnectionBuildingModules.Count - 1].tunnelConnections[i].CreateConnection(endConnection);
                }
            }
        }

        if(startConnection != null)
        {
            // Same matching, this time for the first connection piece against startConnection.
            for (int i = 0; i < tunnelConnectionBuildingModules[0].tunnelConnections.Count; i++)
            {
                if (BTBUtilities.EqualsWithErrorMargin(tunnelConnectionBuildingModules[0].tunnelConnections[i].dirVector.normalized + startConnection.dirVector.normalized, Vector3.zero, 0.1f))
                {
                    tunnelConnectionBuildingModules[0].tunnelConnections[i].CreateConnection(startConnection);
                }
            }
        }
    }

    public void CompleteTunnelPlacement(bool canConnectTunnels)
    {
        buildingModule.buildingVolumeCollider.gameObject.SetActive(true);
        buildingModule.canConnectTunnels = canConnectTunnels;
        buildingModule.snapToBuilding = false;
        buildingModule.buildingFootprintCollider.gameObject.SetActive(false);
        // The oxygen cost is shown on the HUD as a negative floating number.
        SceneReferenceController.SR.menuController.menuControllerHUD.oxygenStatUIItem.RequestFloatingNumber(-buildingModule.RequiredOxygen);
        // Only exterior mesh 0 is destroyed. LoadData destroys the same mesh, so loaded tunnels
        // match placed ones.
        Destroy(buildingModule.childBuildingPrefab.exteriorMeshes[0].gameObject);
        UpdateTunnelConnections();

        // Neighbouring tunnels are tried before neighbouring buildings. The second loop runs only
        // if the module still has no grid after the first.
        if (buildingModule.oxygenGridRef == null)
        {
            for (int i = 0; i < connectedTunnelModules.Count; i++)
            {
                if (connectedTunnelModules[i].buildingModule.oxygenGridRef != null)
                {
                    SceneReferenceController.SR.oxygenGridManager.AddBuildingToGrid(connectedTunnelModules[i].buildingModule.oxygenGridRef, buildingModule);
                }
            }
        }

        if (buildingModule.oxygenGridRef == null)
        {
            for (int i = 0; i < connectedBuildingModules.Count; i++)
            {
                if (connectedBuildingModules[i].oxygenGridRef != null)
                {
                    SceneReferenceController.SR.oxygenGridManager.AddBuildingToGrid(connectedBuildingModules[i].oxygenGridRef, buildingModule);
                }
            }
        }

        SetReadyToSave();
    }

    public void SetReadyToSave()
    {
        // Flags the tunnel, every connection piece's building module, and the active
        // TunnelSplineModule components under this object; GetComponentsInChildren without
        // arguments skips inactive ones.
        buildingModule.savableEntity.isReadyToSave = true;

        for (int i = 0; i < tunnelConnectionBuildingModules.Count; i++)
        {
            tunnelConnectionBuildingModules[i].savableEntity.isReadyToSave = true;
        }

        TunnelSplineModule[] tsms = GetComponentsInChildren<TunnelSplineModule>();
        foreach(TunnelSplineModule tsm in tsms)
        {
            tsm.savableEntity.isReadyToSave = true;
        }
    }

    public void SearchForAutoConnections(LayerMask layerMask, bool partialComplete)
    {
        // With partialComplete, the last connection piece is skipped. For example, four pieces
        // means indices 0 to 2 are checked.
        int numberToCheck = partialComplete ? tunnelConnectionBuildingModules.Count - 1 : tunnelConnectionBuildingModules.Count;
        for (int i = 0; i < numberToCheck; i++)
        {
            // Each piece's own connections are passed to CheckForAutoConnections with the fixed
            // 5.0 value and the given mask. Every match returned is wired up below.
            List<BuildingModule.AutoConnectionArgs> autoConnectionArgs = tunnelConnectionBuildingModules[i].CheckForAutoConnections(
                tunnelConnectionBuildingModules[i].tunnelConnections, false, 5.0f, layerMask);
            if (autoConnectionArgs.Count > 0)
            {
                for (int j = 0; j < autoConnectionArgs.Count; j++)
                {
                    // An odd dir on either side goes through CreateDiagonalConnection first. Every
                    // match is then joined with AutoConnectToAdjacentTunnel, and the piece's
                    // tunnel is rebuilt once per match.
                    if(autoConnectionArgs[j].origTc.dir % 2 != 0 || autoConnectionArgs[j].targetTc.dir % 2 != 0)
                    {
                        tunnelBuilder.CreateDiagonalConnection(autoConnectionArgs[j].targetBuilding,
                            tunnelConnectionBuildingModules[i], autoConnectionArgs[j].targetTc, autoConnectionArgs[j].origTc);
                    }
                    autoConnectionArgs[j].targetBuilding.AutoConnectToAdjacentTunnel(tunnelConnectionBuildingModules[i],
                        autoConnectionArgs[j].targetTc, autoConnectionArgs[j].origTc);
                    tunnelBuilder.UpdateTunnelBasedOnConnections(tunnelConnectionBuildingModules[i]);
                }
            }
        }
    }

    public void UpdateJunction()
    {
        tunnelBuilder.UpdateTunnelBasedOnConnections(buildingModule);
    }

    void UpdateTunnelConnections()
    {
        for(int i = 0; i < tunnelConnectionBuildingModules.Count; i++)
        {
            if (tunnelConnectionBuildingModules[i].tunnelConnections.Count > 0)
            {
                // Converts the piece's Y rotation to a count of 45-degree steps. For example, y =
                // 100 gives 360 - 100 = 260, and RoundToInt(260 / 45 = 5.78) = 6 clockwise steps;
                // y = 0 gives 360, which is 8 steps.
                float rotInDegrees = tunnelConnectionBuildingModules[i].gameObject.transform.rotation.eulerAngles.y;
                if(rotInDegrees < 0)
                {
                    rotInDegrees = rotInDegrees * -1;
                }
                else //is positive
                {
                    rotInDegrees = 360 - rotInDegrees;
                }
                int numberOf45s = Mathf.RoundToInt(rotInDegrees / 45);
                if(numberOf45s < 0)
                {
                    antiClockwiseRotations = numberOf45s * -1;
                }
                else
                {
                    clockwiseRotations = numberOf45s;
                }

                // Each piece is rotated using the counts just computed for it. The counts are
                // cleared inside, so nothing carries over to the next piece.
                UpdateTunnelConnectionsRotation(tunnelConnectionBuildingModules[i]);
            }
        }
    }

    void UpdateTunnelConnectionsRotation(BuildingModule building)
    {
        // Position, direction and offset of every connection are rotated by 45 degrees once per
        // step: positive for clockwise steps, negative for anticlockwise. The TunnelConnection
        // objects are modified in place.
        for (int j = 0; j < building.tunnelConnections.Count; j++)
        {
            TunnelConnection tc = building.tunnelConnections[j];
            if (clockwiseRotations > 0)
            {
                for (int i = 0; i < clockwiseRotations; i++)
                {
                    tc.pos = BTBUtilities.RotateVector(tc.pos, 45);
                    tc.dirVector = BTBUtilities.RotateVector(tc.dirVector, 45);
                    tc.offset = BTBUtilities.RotateVector(tc.offset, 45);
                }
            }
            if (antiClockwiseRotations > 0)
            {
                for (int i = 0; i < antiClockwiseRotations; i++)
                {
                    tc.pos = BTBUtilities.RotateVector(tc.pos, -45);
                    tc.dirVector = BTBUtilities.RotateVector(tc.dirVector, -45);
                    tc.offset = BTBUtilities.RotateVector(tc.offset, -45);
                }
            }
        }
        clockwiseRotations = 0;
        antiClockwiseRotations = 0;
    }

    public void UpdateSurroundingBMConnections(Vector3[] positions)
    {
        // BoxCastAll takes half extents, so this box is twice GridSpaceSize along each axis.
        Vector3 boxSize = new Vector3(BTBUtilities.GridSpaceSize, BTBUtilities.GridSpaceSize, BTBUtilities.GridSpaceSize);
        Vector3 dir = Vector3.zero;
        // Sweeps the box along each consecutive pair of positions, with each sweep as long as its
        // segment. For example, three positions give two sweeps.
        for (int i = 0; i < positions.Length - 1; i++)
        {
            dir = positions[i + 1] - positions[i];
            RaycastHit[] hits = Physics.BoxCastAll(positions[i], boxSize, dir, Quaternion.identity, dir.magnitude,
                (int)SceneReferenceController.SR.buildingManager.tunnelConnectionBlockingLayer);
            if (hits.Length > 0)
            {
                List<BuildingModule> hitModules = new List<BuildingModule>(0);
                foreach (RaycastHit hit in hits)
                {
                    BuildingModule bm = hit.collider.GetComponentInParent<BuildingModule>();
                    // Every building module hit, apart from this tunnel's own connection pieces,
                    // has its blocked connections recalculated. hitModules is rebuilt for each
                    // sweep, so a module hit in two sweeps is processed twice.
                    if (!hitModules.Contains(bm) && (tunnelConnectionBuildingModules == null || !tunnelConnectionBuildingModules.Contains(bm)))
                    {
                        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetBlockedConnections(bm);
                        hitModules.Add(bm);
                    }
                }
            }
        }
        // A single position has no segment, so the box is swept upward by one grid space instead.
        // An empty array casts nothing.
        if (positions.Length == 1)
        {
            RaycastHit[] hits = Physics.BoxCastAll(positions[0], boxSize, Vector3.up, Quaternion.identity, BTBUtilities.GridSpaceSize,
                (int)SceneReferenceController.SR.buildingManager.tunnelConnectionBlockingLayer);
            if (hits.Length > 0)
            {
                List<BuildingModule> hitModules = new List<BuildingModule>(0);
                foreach (RaycastHit hit in hits)
                {
                    BuildingModule bm = hit.collider.GetComponentInParent<BuildingModule>();
                    if (!hitModules.Contains(bm) && (tunnelConnectionBuildingModules == null || !tunnelConnectionBuildingModules.Contains(bm)))
                    {
                        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetBlockedConnections(bm);
                        hitModules.Add(bm);
                    }
                }
            }
        }
    }

    public void SetMaterial(Material mat)
    {
        for(int i = 0; i < tunnelConnectionPrefabs.Count; i++)
        {
            // Each entry is wrapped separately, so one failing piece or renderer is logged and the
            // rest still receive the material.
            try
            {
                tunnelConnectionPrefabs[i].SetMaterial(mat);
            }
            catch(Exception e)
            {
                Debug.LogError("tunnelConnectionPrefabs[i] is null: " + e);
            }
        }

        for (int i = 0; i < currentSplineMeshRenderers.Count; i++)
        {
            try
            {
                currentSplineMeshRenderers[i].material = mat;
            } catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
                if (currentSplineMeshRenderers[i] != null)
                {
                    Debug.LogError(currentSplineMeshRenderers[i]);
                }
                else
                {
                    Debug.LogError("currentSplineMeshRenderers[i] is null");
                }
            }
        }
    }

    [Serializable]
    public struct SavableEntityData
    {
        public List<SerializableVector3> nodesToSave;
        public SerializableVector3 pathStartPosition;
        public SerializableVector3 pathEndPosition;
        public List<string> connectedBuildingModuleUIDs;
        public List<string> connectedTunnelModuleUIDs;
        public TunnelConnection connectedStartConnection;
        public TunnelConnection connectedEndConnection;
        public List<List<TunnelConnection>> junctionTunnelConnections;
        /// <summary>
        /// Holds the opaque objects returned by each Segment.SaveData, which Segment.LoadData
        /// accepts back.
        /// </summary>
        public List<object> tunnelSegmentsSaveData;
    }

    public object SaveData()
    {
        List<string> connectedBuildingModulesUIDs = new List<string>();
        for (int i = 0; i < connectedBuildingModules.Count; i++)
        {
            connectedBuildingModulesUIDs.Add(connectedBuildingModules[i].savableEntity.uniqueID);
        }
        List<string> connectedTunnelModuleUIDs = new List<string>();
        for (int i = 0; i < connectedTunnelModules.Count; i++)
        {
            connectedTunnelModuleUIDs.Add(connectedTunnelModules[i].buildingModule.savableEntity.uniqueID);
        }

        List<SerializableVector3> nodesToSaveSerializedV3 = new List<SerializableVector3>();
        for (int i = 0; i < nodesToSave.Count; i++)
        {
            nodesToSaveSerializedV3.Add(nodesToSave[i]);
        }

        List<List<TunnelConnection>> junctionTCs = new List<List<TunnelConnection>>();
        for(int i = 0; i < tunnelConnectionBuildingModules.Count; i++)
        {
            // Adds each piece's own connection list object rather than a new list, so the saved
            // data refers to the live lists.
            junctionTCs.Add(tunnelConnectionBuildingModules[i].tunnelConnections);
        }

        List<object> tunnelSegmentsSaveData = new List<object>();
        for(int i = 0; i < tunnelSegments.Count; i++)
        {
            tunnelSegmentsSaveData.Add(tunnelSegments[i].SaveData());
        }

        SavableEntityData data = new SavableEntityData()
        {
            nodesToSave = nodesToSaveSerializedV3,
            pathStartPosition = pathStartPosition,
            pathEndPosition = pathEndPosition,
            connectedBuildingModuleUIDs = connectedBuildingModulesUIDs,
            connectedTunnelModuleUIDs = connectedTunnelModuleUIDs,
            connectedStartConnection = connectedStartConnection,
            connectedEndConnection = connectedEndConnection,
            junctionTunnelConnections = junctionTCs,
            tunnelSegmentsSaveData = tunnelSegmentsSaveData
        };
        return data;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;

        List<Vector3> loadedNodesToSave = new List<Vector3>();
        for (int i = 0; i < data.nodesToSave.Count; i++)
        {
            loadedNodesToSave.Add(data.nodesToSave[i]);
        }

        nodesToSave = loadedNodesToSave;
        pathStartPosition = data.pathStartPosition;
        pathEndPosition = data.pathEndPosition;

        for (int i = 0; i < data.connectedBuildingModuleUIDs.Count; i++)
        {
            // Buildings go through AddConnectedBuilding, which skips duplicates. Tunnel IDs are
            // resolved to the referenced module's tunnelModule and added directly, without that
            // check.
            AddConnectedBuilding(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.connectedBuildingModuleUIDs[i]));
        }
        for (int i = 0; i < data.connectedTunnelModuleUIDs.Count; i++)
        {
            connectedTunnelModules.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.connectedTunnelModuleUIDs[i]).tunnelModule);
        }
        for(int i = 0; i < data.tunnelSegmentsSaveData.Count; i++)
        {
            // Segments whose Piece is null after loading are dropped.
            Segment s = new Segment();
            s.LoadData(data.tunnelSegmentsSaveData[i]);
            if(s.Piece != null)
            {
                tunnelSegments.Add(s);
            }
        }

        connectedStartConnection = data.connectedStartConnection;
        connectedEndConnection = data.connectedEndConnection;

        // Unlike CompleteTunnelPlacement, loading leaves the volume collider disabled.
        buildingModule.buildingVolumeCollider.gameObject.SetActive(false);
        Destroy(buildingModule.childBuildingPrefab.exteriorMeshes[0].gameObject);
        buildingModule.buildingFootprintCollider.gameObject.SetActive(false);
    }

    public void AddConnectedBuilding(BuildingModule buildingModule)
    {
        // Duplicate references are ignored, so each neighbour is listed once.
        if (connectedBuildingModules.Contains(buildingModule))
        {
            return;
        }

        connectedBuildingModules.Add(buildingModule);
    }

    public void OnPrePlacement()
    {
    }

    public void OnCancelPrePlacement()
    {
    }

    public void OnPlacementComplete()
    {
    }

    public void OnConstructionComplete()
    {
        buildingModule.FullyFunctional = true;
    }

    public void OnFunctional()
    {
    }

    public void OnNonFunctional()
    {
    }

    public void OnDestroyBuilding()
    {
        // Each connection piece refreshes the shadow map of the light nearest to it.
        for(int i=0; i < tunnelConnectionPrefabs.Count; i++)
        {
            tunnelConnectionPrefabs[i].OnDestroyBuilding();
        }
    }

    public void OnNoEnergy()
    {
    }

    public void OnNoOxygen()
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }

    public ValidityResponse OnValidityCheck()
    {
        // A tunnel always passes the validity check, with an empty message.
        return new ValidityResponse(true, "");
    }
}
