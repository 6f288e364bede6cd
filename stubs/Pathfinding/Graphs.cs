// Stand-in for A* Pathfinding Project (core): AstarPath, AstarData, a grid graph with nodes (tags, penalties, walkability, connections), GetNearest, work items, graph serialization.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pathfinding;
using Pathfinding.Serialization;
using UnityEngine;

/// <summary>
/// Scanning here lays out a flat grid of walkable nodes with no collision or height checks, unlike
/// A*'s scan. Graphs serialize to a plain binary layout, not the zip archive A* reads and writes.
/// </summary>
public class AstarPath : VersionedMonoBehaviour
{
    public static AstarPath active;
    public AstarData data = new AstarData();
    public bool scanOnStartup = true;
    [NonSerialized] readonly Queue<Action<IWorkItemContext>> workItems = new Queue<Action<IWorkItemContext>>();
    sealed class Context : IWorkItemContext { }

    void Awake() { active = this; if (scanOnStartup) Scan(); }
    void OnDestroy() { if (active == this) active = null; }
    void Update() => FlushWorkItems();
    public void Scan() { foreach (var g in data.graphs) g.Scan(); FlushWorkItems(); }
    public void AddWorkItem(Action<IWorkItemContext> callback) => workItems.Enqueue(callback);
    public void FlushWorkItems() { var ctx = new Context(); while (workItems.Count > 0) workItems.Dequeue()(ctx); }
    public NNInfo GetNearest(Vector3 position)
    {
        var node = data.gridGraph?.Nearest(position);
        // The position here is the centre of the grid cell containing the point (clamped to the
        // grid), and walkability is ignored; A* returns the closest point on the nearest node its
        // constraint allows.
        return new NNInfo(node, node == null ? position : (Vector3)node.position);
    }
}

namespace Pathfinding
{
    public interface IWorkItemContext { }

    public struct Int3
    {
        public int x, y, z;
        public const int Precision = 1000;
        public Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public static explicit operator Vector3(Int3 p) => new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision);
        public static explicit operator Int3(Vector3 p) => new Int3((int)Math.Round(p.x * Precision), (int)Math.Round(p.y * Precision), (int)Math.Round(p.z * Precision));
    }

    public struct NNInfo
    {
        public readonly GraphNode node;
        public readonly Vector3 position;
        public NNInfo(GraphNode node, Vector3 position) { this.node = node; this.position = position; }
    }

    public class NNConstraint
    {
        public bool constrainDistance = true, constrainWalkability = true;
        public static NNConstraint None => new NNConstraint { constrainDistance = false, constrainWalkability = false };
    }

    public struct GraphMask { public uint value; }

    public abstract class GraphNode
    {
        public Int3 position;
        public uint Tag, Penalty;
        public bool Walkable = true;
    }

    // A node with no graph: the ends of a path when no grid has been scanned.
    internal sealed class PointNode : GraphNode { public PointNode(Vector3 p) => position = (Int3)p; }

    public abstract class GridNodeBase : GraphNode
    {
        internal GridGraph graph;
        internal int x, z;
    }

    public class GridNode : GridNodeBase
    {
        internal static readonly int[] dx = { 0, 1, 0, -1, 1, 1, -1, -1 }, dz = { -1, 0, 1, 0, -1, 1, 1, -1 };
        internal byte connections = 0xFF;
        public bool HasConnectionInDirection(int dir) => (connections >> dir & 1) != 0;
        public void SetConnectionInternal(int dir, bool value) => connections = (byte)(value ? connections | 1 << dir : connections & ~(1 << dir));
        public GridNodeBase GetNeighbourAlongDirection(int direction) => HasConnectionInDirection(direction) ? graph.NodeAt(x + dx[direction], z + dz[direction]) : null;
    }

    public abstract class NavGraph
    {
        internal abstract void Scan();
        internal abstract GraphNode Nearest(Vector3 position);
    }

    // The grid: width x depth square nodes of nodeSize, centred on center; node (x, z) is nodes[z * width + x].
    public class GridGraph : NavGraph
    {
        public int width = 256, depth = 256;
        public float nodeSize = 8f;
        public Vector3 center = new Vector3(1024f, 0f, 1024f);
        [NonSerialized] public GridNodeBase[] nodes;

        Vector3 Origin => center - new Vector3(width * nodeSize, 0f, depth * nodeSize) * 0.5f;
        internal override void Scan()
        {
            nodes = new GridNodeBase[width * depth];
            for (int z = 0; z < depth; z++)
                for (int x = 0; x < width; x++)
                    nodes[z * width + x] = new GridNode { graph = this, x = x, z = z, position = (Int3)(Origin + new Vector3((x + 0.5f) * nodeSize, 0f, (z + 0.5f) * nodeSize)) };
        }
        internal GridNodeBase NodeAt(int x, int z) => nodes != null && x >= 0 && z >= 0 && x < width && z < depth ? nodes[z * width + x] : null;
        internal override GraphNode Nearest(Vector3 p)
        {
            if (nodes == null) return null;
            var o = p - Origin;
            return NodeAt(Mathf.Clamp(Mathf.FloorToInt(o.x / nodeSize), 0, width - 1), Mathf.Clamp(Mathf.FloorToInt(o.z / nodeSize), 0, depth - 1));
        }
    }

    public class AstarData
    {
        public NavGraph[] graphs = { new GridGraph() };
        public GridGraph gridGraph => graphs.OfType<GridGraph>().FirstOrDefault();

        // The graph settings, and with settings.nodes each node's tag, penalty, walkability and connections.
        public byte[] SerializeGraphs(SerializeSettings settings)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms))
            {
                var grids = graphs.OfType<GridGraph>().ToArray();
                w.Write(grids.Length);
                foreach (var g in grids)
                {
                    w.Write(g.width); w.Write(g.depth); w.Write(g.nodeSize); w.Write(g.center.x); w.Write(g.center.y); w.Write(g.center.z);
                    var nodes = settings.nodes && g.nodes != null;
                    w.Write(nodes);
                    if (nodes) foreach (GridNode n in g.nodes) { w.Write(n.Tag); w.Write(n.Penalty); w.Write(n.Walkable); w.Write(n.connections); }
                }
            }
            return ms.ToArray();
        }
        public void DeserializeGraphs(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) { Debug.LogWarning("AstarData.DeserializeGraphs: no graph data"); return; }
            using var r = new BinaryReader(new MemoryStream(bytes));
            var grids = new NavGraph[r.ReadInt32()];
            for (int i = 0; i < grids.Length; i++)
            {
                var g = new GridGraph { width = r.ReadInt32(), depth = r.ReadInt32(), nodeSize = r.ReadSingle(), center = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()) };
                g.Scan();
                if (r.ReadBoolean()) foreach (GridNode n in g.nodes) { n.Tag = r.ReadUInt32(); n.Penalty = r.ReadUInt32(); n.Walkable = r.ReadBoolean(); n.connections = r.ReadByte(); }
                grids[i] = g;
            }
            graphs = grids;
        }
    }

    public static class PathUtilities
    {
        /// <summary>
        /// Only walkability is checked here; A* also requires all the nodes to lie in one connected
        /// area.
        /// </summary>
        public static bool IsPathPossible(List<GraphNode> nodes) => nodes.All(n => n != null && n.Walkable);
    }
}

namespace Pathfinding.Serialization
{
    public class SerializeSettings { public bool nodes = true; }
}
