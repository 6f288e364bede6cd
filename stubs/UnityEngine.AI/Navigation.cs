// Stand-in for UnityEngine.AI (+ NavMeshSurface of the AI Navigation components): no navmesh here, so every point is on it,
// every path is a complete straight line, and an agent walks straight to its destination at `speed`.
using System;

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
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, mask = 1, hit = true };
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshData : Object { }

    // A Behaviour in Unity; a MonoBehaviour here so that the frame loop sends it Update.
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public bool isStopped, updatePosition = true, updateRotation = true;
        Vector3? dest;
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get => dest ?? transform.position; set => SetDestination(value); }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, dest.Value) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            dest = target; hasPath = true;
            return true;
        }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasPath = false; velocity = Vector3.zero; return true; }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);

        void OnDisable() => ResetPath();
        void Update()
        {
            if (!hasPath || isStopped) { velocity = Vector3.zero; return; }
            Vector3 pos = transform.position, to = dest.Value - pos;
            float step = speed * Time.deltaTime, left = to.magnitude;
            if (left <= Math.Max(stoppingDistance, 1e-4f)) { hasPath = false; velocity = Vector3.zero; return; }
            velocity = to / left * speed;
            if (updatePosition) transform.position = left - step <= stoppingDistance ? pos + to / left * Math.Max(0f, left - stoppingDistance) : pos + to / left * step;
            var flat = new Vector3(to.x, 0, to.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData { get; set; }
        public void BuildNavMesh() => navMeshData = new NavMeshData { name = gameObject.name };
        public AsyncOperation UpdateNavMesh(NavMeshData data) { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
