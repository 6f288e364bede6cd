using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using Pathfinding;
using UnityEngine;

/// <summary>
/// The path-finding half of a path builder (tunnels, power lines): it asks the seeker for a path between the start and
/// end markers, keeps the result (nodes, validity) and the spline pieces the builder lays along it, and frees the grid
/// nodes under the markers for the search while a path is being drawn.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class PathbuilderModule : MonoBehaviour
{
    public Transform pathStartTransform;
    public Transform pathEndTransform;

    public List<GameObject> currentSplinesGameObjects = new List<GameObject>();
    public List<SplineComputer> currentSplineComputers = new List<SplineComputer>();
    public List<Dreamteck.Splines.SplineMesh> currentSplineMeshs = new List<Dreamteck.Splines.SplineMesh>();
    public List<MeshRenderer> currentSplineMeshRenderers = new List<MeshRenderer>();
    public List<MeshCollider> currentSplineMeshColliders = new List<MeshCollider>();
    public int splineComputerIndex = -1;
    public int numberOfUsedSplines;

    public Vector3[] nodePositions = new Vector3[0];
    public bool pathValid;
    public Path Path { get; private set; }

    private readonly List<(GraphNode node, uint tag)> editedGraphNodes = new List<(GraphNode, uint)>();

    public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        Seeker seeker = GetComponent<Seeker>();
        if (seeker == null) seeker = gameObject.AddComponent<Seeker>();
        seeker.StartPath(start, end, callback);
    }

    public void OnPathCompleteCallback(Path p)
    {
        Path = p;
        pathValid = p != null && !p.error && p.vectorPath.Count > 1;
        nodePositions = p == null || p.error ? new Vector3[0] : p.vectorPath.ToArray();
    }

    /// <summary>Frees the grid nodes under the start and end markers (which stand on the buildings being joined) for the path
    /// search; a node the builder has already marked Stored is left to it.</summary>
    public void ClaimGraphNodes()
    {
        ReleaseEditedGraphNodes();
        if (AstarPath.active == null) return;
        foreach (Transform marker in new[] { pathStartTransform, pathEndTransform })
        {
            if (marker == null) continue;
            GraphNode node = AstarPath.active.GetNearest(marker.position).node;
            if (node == null || node.Tag == (uint)SeekerTag.Stored || editedGraphNodes.Any(e => e.node == node)) continue;
            editedGraphNodes.Add((node, node.Tag));
            node.Tag = (uint)SeekerTag.Default;
        }
    }

    /// <summary>Gives the claimed nodes back their own tags.</summary>
    public void ReleaseEditedGraphNodes()
    {
        foreach ((GraphNode node, uint tag) in editedGraphNodes) node.Tag = tag;
        editedGraphNodes.Clear();
    }

    public SplinePoint CreateSplinePoint(Vector3 position) => new SplinePoint { position = position, normal = Vector3.up, size = 1f, color = Color.white };

    /// <summary>Is any of the points out of reach of every working area light?</summary>
    public bool NodeInDarkness(Vector3[] nodes)
    {
        SceneReferenceController sr = SceneReferenceController.SR;
        List<BuildingModule> lights = sr.areaLightManager.areaLightBuildingModules.Where(x => x != null && x.FullyFunctional).ToList();
        List<float> ranges = lights.Select(x => x.lightModule.GetLightRange()).ToList();
        List<Vector3> positions = lights.Select(x => x.transform.position).ToList();
        return nodes.Any(node => !sr.objectPlacement.IsPlaceableObjectInRangeOfOthers(node, 0f, positions, ranges, null));
    }
}
