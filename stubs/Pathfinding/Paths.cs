// Stand-in for A* Pathfinding Project (paths): Path, ABPath, OnPathDelegate and Seeker; a path is the straight line from start to end over the grid's nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<GraphNode> path = new List<GraphNode>();
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
        public OnPathDelegate callback;
        public NNConstraint nnConstraint = new NNConstraint();
        internal bool calculated;
        public void BlockUntilCalculated() { if (!calculated) Calculate(); }
        internal virtual void Calculate() => calculated = true;
    }

    public class ABPath : Path
    {
        public Vector3 startPoint, endPoint;
        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
            => new ABPath { startPoint = start, endPoint = end, callback = callback };

        // The grid nodes met walking the straight line from the start node to the end node (8-connected), and their
        // centres with the exact start and end points at the ends, the height interpolated between them.
        internal override void Calculate()
        {
            calculated = true; error = false; path.Clear(); vectorPath.Clear();
            var grid = AstarPath.active != null ? AstarPath.active.data.gridGraph : null;
            var a = grid?.Nearest(startPoint) as GridNodeBase;
            var b = grid?.Nearest(endPoint) as GridNodeBase;
            if (a == null || b == null) { path.Add(new PointNode(startPoint)); path.Add(new PointNode(endPoint)); vectorPath.Add(startPoint); vectorPath.Add(endPoint); return; }
            int n = Math.Max(Math.Abs(b.x - a.x), Math.Abs(b.z - a.z));
            for (int i = 0; i <= n; i++)
            {
                float t = n == 0 ? 0f : i / (float)n;
                path.Add(grid.NodeAt(a.x + (int)Math.Round((b.x - a.x) * t), a.z + (int)Math.Round((b.z - a.z) * t)));
                var p = (Vector3)path[i].position;
                vectorPath.Add(new Vector3(p.x, Mathf.Lerp(startPoint.y, endPoint.y, t), p.z));
            }
            vectorPath[0] = startPoint;
            if (n == 0) vectorPath.Add(endPoint); else vectorPath[n] = endPoint;
        }
    }

    public class Seeker : VersionedMonoBehaviour
    {
        [NonSerialized] public OnPathDelegate pathCallback;

        public Path StartPath(Vector3 start, Vector3 end) => StartPath(start, end, null);
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) => StartPath(ABPath.Construct(start, end, null), callback);
        // Calculated at once; then, as A* does, the call's callback, the path's own, the seeker's, and the movement script on this object.
        public Path StartPath(Path p, OnPathDelegate callback = null)
        {
            p.Calculate();
            callback?.Invoke(p);
            p.callback?.Invoke(p);
            pathCallback?.Invoke(p);
            foreach (var ai in GetComponents<AIBase>()) ai.OnPathComplete(p);
            return p;
        }
    }
}
