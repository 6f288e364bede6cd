// Stand-in for A* Pathfinding Project (movement): VersionedMonoBehaviour, AIBase/AIPath (move along the path at maxSpeed each Update, report arrival), AIDestinationSetter, RVO, BatchedEvents, Draw.
using System;
using System.Collections.Generic;
using Pathfinding.RVO;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Moves an agent along the path it asks for, with fewer features than A* Pathfinding Project.
    /// The stub goes in straight segments at a constant maxSpeed, with no acceleration, no slowdown
    /// near the end, no gravity and no local avoidance. It asks for a new path only when it has
    /// none or the destination has changed, where A* also repaths on the timing its
    /// AutoRepathPolicy sets.
    /// </summary>
    public enum OrientationMode { ZAxisForward, YAxisForward }
    public enum CloseToDestinationMode { Stop, ContinueToExactDestination }

    public abstract class VersionedMonoBehaviour : MonoBehaviour
    {
        public virtual void DrawGizmos() { }
    }

    public class AutoRepathPolicy
    {
        public void Reset() { }
        public void DrawGizmos(Vector3 position, float radius) { }
    }

    public class PathInterpolator { public int segmentIndex { get; internal set; } }

    public abstract class AIBase : VersionedMonoBehaviour
    {
        public float radius = 0.5f, height = 2f, maxSpeed = 1f, rotationSpeed = 360f, endReachedDistance = 0.2f;
        public bool canMove = true, canSearch = true, enableRotation = true;
        public OrientationMode orientation;
        public CloseToDestinationMode whenCloseToDestination;
        public AutoRepathPolicy autoRepath = new AutoRepathPolicy();
        public RVOController rvoController;
        public RVODestinationCrowdedBehavior rvoDensityBehavior;
        [NonSerialized] public Transform tr;
        [NonSerialized] protected Seeker seeker;
        [NonSerialized] protected Path path;
        [NonSerialized] protected PathInterpolator interpolator = new PathInterpolator();
        [NonSerialized] Vector3 searchedDestination = new Vector3(float.NaN, 0, 0);
        protected static readonly Color ShapeGizmoColor = new Color(240 / 255f, 213 / 255f, 30 / 255f);

        public Vector3 destination { get; set; } = Vector3.positiveInfinity;
        public float speed { get => maxSpeed; set => maxSpeed = value; }
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;
        public bool reachedEndOfPath { get; protected set; }
        public Vector3 steeringTarget { get; protected set; }
        public Vector3 endOfPath => path != null && path.vectorPath.Count > 0 ? path.vectorPath[path.vectorPath.Count - 1] : destination;
        protected virtual bool shouldRecalculatePath => canSearch && !float.IsPositiveInfinity(destination.x) && (path == null || destination != searchedDestination);

        protected virtual void FindComponents() { tr = transform; seeker = GetComponent<Seeker>(); if (rvoController == null) rvoController = GetComponent<RVOController>(); }
        protected virtual void Start() { FindComponents(); Teleport(position, false); autoRepath.Reset(); if (shouldRecalculatePath) SearchPath(); }
        void Update() => OnUpdate(Time.deltaTime);
        protected virtual void OnUpdate(float dt)
        {
            if (tr == null) FindComponents();
            if (shouldRecalculatePath) SearchPath();
            if (!canMove) return;
            MovementUpdate(dt, out var nextPosition, out var nextRotation);
            FinalizeMovement(nextPosition, nextRotation);
        }

        public virtual void SearchPath()
        {
            if (float.IsPositiveInfinity(destination.x)) return;
            if (tr == null) FindComponents();
            searchedDestination = destination;
            if (seeker != null) seeker.StartPath(position, destination);
            else { var p = ABPath.Construct(position, destination); p.Calculate(); OnPathComplete(p); }
        }
        public void SetPath(Path p)
        {
            if (p == null) { path = null; interpolator.segmentIndex = 0; reachedEndOfPath = false; return; }
            if (!p.calculated) p.Calculate();
            OnPathComplete(p);
        }
        internal protected virtual void OnPathComplete(Path p)
        {
            if (p.error) return;
            path = p; interpolator.segmentIndex = 0; reachedEndOfPath = false;
            steeringTarget = p.vectorPath.Count > 1 ? p.vectorPath[1] : endOfPath;
        }
        public void Teleport(Vector3 newPosition, bool clearPath = true)
        {
            transform.position = newPosition;
            if (clearPath) SetPath(null);
        }
        public void GetRemainingPath(List<Vector3> buffer, out bool stale)
        {
            buffer.Clear(); buffer.Add(position);
            stale = path == null;
            if (path != null) for (int i = interpolator.segmentIndex + 1; i < path.vectorPath.Count; i++) buffer.Add(path.vectorPath[i]);
        }

        // Straight along the path's points at maxSpeed in the movement plane (XZ; the height follows the path's points, and
        // another script may hold it); within endReachedDistance of the end it is reached (and stops, unless told to go on to the exact point).
        public void MovementUpdate(float deltaTime, out Vector3 nextPosition, out Quaternion nextRotation)
        {
            var pos = position; nextRotation = rotation;
            if (path == null || reachedEndOfPath && (whenCloseToDestination == CloseToDestinationMode.Stop || interpolator.segmentIndex >= path.vectorPath.Count - 1)) { nextPosition = pos; return; }
            var pts = path.vectorPath; float step = maxSpeed * deltaTime;
            static float Planar(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;
            while (interpolator.segmentIndex < pts.Count - 1 && step > 0f)
            {
                var target = pts[interpolator.segmentIndex + 1]; float d = Planar(pos, target);
                if (d <= step) { pos = target; step -= d; interpolator.segmentIndex++; }
                else { pos = Vector3.Lerp(pos, target, step / d); step = 0f; }
            }
            nextPosition = pos;
            steeringTarget = interpolator.segmentIndex + 1 < pts.Count ? pts[interpolator.segmentIndex + 1] : endOfPath;
            var dir = steeringTarget - pos; dir.y = 0f;
            if (enableRotation && dir.sqrMagnitude > 1e-6f) nextRotation = Quaternion.RotateTowards(nextRotation, Quaternion.LookRotation(dir), rotationSpeed * deltaTime);
            if (!reachedEndOfPath && (interpolator.segmentIndex >= pts.Count - 1 || Planar(pos, endOfPath) <= endReachedDistance)) { reachedEndOfPath = true; OnTargetReached(); }
        }
        public virtual void FinalizeMovement(Vector3 nextPosition, Quaternion nextRotation)
        {
            transform.position = nextPosition;
            if (enableRotation) transform.rotation = nextRotation;
        }
        public virtual void OnTargetReached() { }
    }

    public class AIPath : AIBase { }

    public class AIDestinationSetter : VersionedMonoBehaviour
    {
        public Transform target;
        void Update() { var ai = GetComponent<AIBase>(); if (target != null && ai != null) ai.destination = target.position; }
    }
}

namespace Pathfinding.RVO
{
    public interface IAgent { int AgentIndex { get; } }

    public class RVOController : VersionedMonoBehaviour
    {
        public bool locked;
        [NonSerialized] public IAgent rvoAgent;
    }

    public class RVOSimulator : VersionedMonoBehaviour { public static RVOSimulator active; }

    public struct RVODestinationCrowdedBehavior
    {
        public float densityThreshold, progressAverage;
        /// <summary>
        /// Does nothing in this stub, so agents are never stopped at a crowded destination as A*'s
        /// RVO density behaviour stops them.
        /// </summary>
        public void ReadJobResult(ref JobDensityCheck job, int index) { }
        public struct JobDensityCheck : IDisposable
        {
            public JobDensityCheck(int size, float deltaTime) { }
            public void Set(int index, int agentIndex, Vector3 endOfPath, float densityThreshold, float progressAverage) { }
            /// <summary>
            /// Returns a default handle without running any check, where A* schedules the density
            /// job.
            /// </summary>
            public JobHandle ScheduleBatch(int arrayLength, int innerloopBatchCount) => default;
            public void Dispose() { }
        }
    }
}

namespace Pathfinding.RVO.DestinationBehavior { internal static class Placeholder { } }
namespace Pathfinding.Jobs { internal static class Placeholder { } }

namespace Pathfinding.Util
{
    public static class BatchedEvents { public enum Event { None = 0, Update = 1, LateUpdate = 2, FixedUpdate = 4 } }
}

namespace Pathfinding.Drawing
{
    public static class Draw
    {
        /// <summary>
        /// These methods draw nothing in this stub, while A*'s Draw renders the shapes as gizmos.
        /// </summary>
        public static void WireCylinder(Vector3 bottom, Vector3 direction, float height, float radius, Color color) { }
        public static void WireCylinder(float3 bottom, Vector3 direction, float height, float radius, Color color) { }
        public static void CircleXZ(Vector3 center, float radius, Color color) { }
    }
}
