// Stand-in for UnityEngine.AI (+ NavMeshSurface of the AI Navigation components). A surface's bake (BuildNavMesh, UpdateNavMesh)
// keeps the world bounds of the active meshes on its layerMask as walkable pieces; pieces whose bounds touch are joined. A point
// samples onto the nearest piece within maxDistance, and a path is complete between joined pieces, partial to the edge of the
// source's pieces otherwise, invalid off them; it runs straight from door to door (the middle of where two pieces meet). Before
// any surface is baked every point is on the navmesh and every path is a complete straight line. An agent walks its path at
// `speed` (straight to its destination when it stands off the navmesh).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        const float OnMesh = 1f; // how far off a piece a path's ends may lie

        // The live surface's baked data, null when none is baked.
        static NavMeshData Baked() => NavMeshSurface.live.Where(s => s != null && s.isActiveAndEnabled && s.navMeshData != null && s.navMeshData.pieces != null).Select(s => s.navMeshData).FirstOrDefault();
        static int Nearest(NavMeshData data, Vector3 p, out float distance)
        {
            int best = -1; distance = float.PositiveInfinity;
            for (int i = 0; i < data.pieces.Length; i++) { float d = Mathf.Sqrt(data.pieces[i].SqrDistance(p)); if (d < distance) { best = i; distance = d; } }
            return best;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var data = Baked();
            if (data == null) { hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, mask = 1, hit = true }; return true; }
            int piece = Nearest(data, sourcePosition, out float distance);
            if (distance > maxDistance) { hit = new NavMeshHit { position = Vector3.positiveInfinity, distance = float.PositiveInfinity }; return false; }
            hit = new NavMeshHit { position = data.pieces[piece].ClosestPoint(sourcePosition), normal = Vector3.up, distance = distance, mask = 1, hit = true };
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            var data = Baked();
            if (data == null) { path.corners = new[] { sourcePosition, targetPosition }; path.status = NavMeshPathStatus.PathComplete; return true; }
            int from = Nearest(data, sourcePosition, out float off), to = Nearest(data, targetPosition, out float targetOff);
            if (off > OnMesh) { path.ClearCorners(); return false; }
            // Breadth first over the joined pieces: to the target's piece, else to the reached piece nearest the target.
            var came = new Dictionary<int, int> { [from] = -1 };
            var queue = new Queue<int>(new[] { from });
            while (queue.Count > 0) { int at = queue.Dequeue(); foreach (var next in data.links[at]) if (came.TryAdd(next, at)) queue.Enqueue(next); }
            bool complete = targetOff <= OnMesh && came.ContainsKey(to);
            int end = complete ? to : came.Keys.OrderBy(i => data.pieces[i].SqrDistance(targetPosition)).First();
            var corners = new List<Vector3> { complete ? targetPosition : data.pieces[end].ClosestPoint(targetPosition) };
            for (int i = end; came[i] >= 0; i = came[i]) corners.Insert(0, data.Door(came[i], i));
            corners.Insert(0, sourcePosition);
            path.corners = corners.ToArray(); path.status = complete ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            return true;
        }
    }

    public class NavMeshData : Object
    {
        internal const float Join = 1f; // pieces less than half a metre apart are joined
        internal Bounds[] pieces; // the walkable pieces' world bounds, null until baked
        internal int[][] links; // each piece's joined pieces
        // The middle of where two joined pieces meet.
        internal Vector3 Door(int a, int b)
        {
            Bounds x = pieces[a], y = pieces[b]; x.Expand(Join); y.Expand(Join);
            return (Vector3.Max(x.min, y.min) + Vector3.Min(x.max, y.max)) / 2;
        }
    }

    // A Behaviour in Unity; a MonoBehaviour here so that the frame loop sends it Update.
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public bool isStopped, updatePosition = true, updateRotation = true;
        Vector3? dest;
        readonly List<Vector3> turns = new(); // the path's corners on the way to dest
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => dest ?? transform.position; set => SetDestination(value); }
        public float remainingDistance => hasPath ? turns.Append(dest.Value).Aggregate((at: transform.position, sum: 0f), (a, c) => (c, a.sum + Vector3.Distance(a.at, c))).sum : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            var path = new NavMeshPath(); turns.Clear();
            if (CalculatePath(target, path)) { turns.AddRange(path.corners.Skip(1).SkipLast(1)); target = path.corners.Last(); } // off the navmesh it goes straight
            dest = target; hasPath = true;
            return true;
        }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; turns.Clear(); }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);

        void OnDisable() => ResetPath();
        void Update()
        {
            if (!hasPath || isStopped) { velocity = Vector3.zero; return; }
            Vector3 pos = transform.position, to = (turns.Count > 0 ? turns[0] : dest.Value) - pos;
            float step = speed * Time.deltaTime, left = to.magnitude;
            if (turns.Count > 0 && left <= step) { transform.position = turns[0]; turns.RemoveAt(0); return; }
            float stoppingDistance = turns.Count > 0 ? 0f : this.stoppingDistance;
            if (left <= Math.Max(stoppingDistance, 1e-4f)) { hasPath = false; velocity = Vector3.zero; return; }
            velocity = to / left * speed;
            if (updatePosition) transform.position = left - step <= stoppingDistance ? pos + to / left * Math.Max(0f, left - stoppingDistance) : pos + to / left * step;
            var flat = new Vector3(to.x, 0, to.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshSurface : MonoBehaviour
    {
        internal static readonly List<NavMeshSurface> live = new();
        public LayerMask layerMask = ~0;
        public NavMeshData navMeshData { get; set; }
        public void BuildNavMesh() { var data = new NavMeshData { name = gameObject.name }; Bake(data); navMeshData = data; }
        public AsyncOperation UpdateNavMesh(NavMeshData data) { if (data != null) Bake(data); var op = new AsyncOperation(); op.Complete(); return op; }

        void OnEnable() { live.RemoveAll(s => s == null); live.Add(this); }
        void OnDisable() => live.Remove(this);

        void Bake(NavMeshData data)
        {
            var pieces = FindObjectsOfType<MeshFilter>().Where(f => f.sharedMesh != null && (layerMask & (1 << f.gameObject.layer)) != 0)
                .Select(f => Physics.TransformBounds(f.transform, f.sharedMesh.bounds)).ToArray();
            data.links = pieces.Select((p, i) => { p.Expand(NavMeshData.Join); return Enumerable.Range(0, pieces.Length).Where(j => j != i && p.Intersects(pieces[j])).ToArray(); }).ToArray();
            data.pieces = pieces;
        }
    }
}
