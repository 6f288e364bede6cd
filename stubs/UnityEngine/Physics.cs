// Stand-in for UnityEngine (PhysicsModule): colliders and scene queries on simple geometry (oriented boxes, mesh bounds, terrain heightmaps).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public class PhysicMaterial : Object { public float dynamicFriction { get; set; } = 0.6f; public float staticFriction { get; set; } = 0.6f; public float bounciness { get; set; } }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        /// <summary>
        /// Here material and sharedMaterial are two separate properties that never affect each
        /// other. In Unity, reading material returns an instance copied from sharedMaterial.
        /// </summary>
        public PhysicMaterial material { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        // The collider's shape as a box in the transform's space (centre and size).
        internal virtual Bounds LocalBox => new(Vector3.zero, Vector3.zero);
        public virtual Bounds bounds => Physics.TransformBounds(transform, LocalBox);
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        /// <summary>
        /// A MeshCollider here gives the closest point on its mesh's bounding box. Unity measures
        /// against the convex mesh itself.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 p)
        {
            var t = transform; var lb = LocalBox; var lp = t.InverseTransformPoint(p);
            return t.TransformPoint(Vector3.Min(Vector3.Max(lp, lb.min), lb.max));
        }
        // Ray against the oriented box; the normal is the face's.
        internal virtual bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default; var t = transform; var lb = LocalBox;
            var lo = t.InverseTransformPoint(ray.origin); var ld = t.InverseTransformDirection(ray.direction);
            var ls = t.lossyScale; ld = Vector3.Scale(ld, new Vector3(1 / NZ(ls.x), 1 / NZ(ls.y), 1 / NZ(ls.z)));
            float tmin = 0, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-12f) { if (lo[i] < lb.min[i] || lo[i] > lb.max[i]) return false; continue; }
                float a = (lb.min[i] - lo[i]) / ld[i], b = (lb.max[i] - lo[i]) / ld[i], s = -1;
                if (a > b) { (a, b) = (b, a); s = 1; }
                if (a > tmin) { tmin = a; axis = i; sign = s; }
                tmax = Math.Min(tmax, b); if (tmin > tmax) return false;
            }
            var lpHit = lo + ld * tmin; var wp = t.TransformPoint(lpHit); float dist = Vector3.Distance(ray.origin, wp);
            if (dist > maxDistance) return false;
            // A ray that starts inside the box gets a hit at distance 0, with the normal facing
            // against the ray. Unity reports no hit for a collider that contains the ray's origin.
            var ln = Vector3.zero; if (axis >= 0) ln[axis] = sign;
            hit = new RaycastHit { m_Collider = this, point = wp, distance = dist, normal = axis >= 0 ? t.TransformDirection(ln).normalized : -ray.direction };
            return true;
        }
        internal virtual bool Overlaps(Bounds box) => bounds.Intersects(box);
        static float NZ(float v) => Math.Abs(v) < 1e-12f ? 1e-12f : v;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Bounds LocalBox => new(m_Center, m_Size);
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh; [SerializeField] bool m_Convex;
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public bool convex { get => m_Convex; set => m_Convex = value; }
        internal override Bounds LocalBox => m_Mesh != null ? m_Mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    public class TerrainCollider : Collider
    {
        [SerializeField] TerrainData m_TerrainData;
        public TerrainData terrainData { get => m_TerrainData; set => m_TerrainData = value; }
        internal override Bounds LocalBox => m_TerrainData != null ? new Bounds(m_TerrainData.size * 0.5f, m_TerrainData.size) : new Bounds(Vector3.zero, Vector3.zero);
        public override Bounds bounds { get { var b = LocalBox; b.center += transform.position; return b; } }
        public override Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
        // Touches a box reaching below the surface somewhere over the box's footprint.
        internal override bool Overlaps(Bounds box)
        {
            var b = bounds; var td = m_TerrainData; if (td == null || !b.Intersects(box)) return false;
            Vector3 pos = transform.position, s = td.size, mn = Vector3.Max(box.min, b.min), mx = Vector3.Min(box.max, b.max);
            for (int i = 0; i <= 4; i++) for (int j = 0; j <= 4; j++)
            {
                float x = mn.x + (mx.x - mn.x) * i / 4f, z = mn.z + (mx.z - mn.z) * j / 4f;
                if (box.min.y <= pos.y + td.GetInterpolatedHeight((x - pos.x) / s.x, (z - pos.z) / s.z)) return true;
            }
            return false;
        }
        // Marches the ray over the heightmap, then bisects to the surface.
        internal override bool Cast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default; var td = m_TerrainData; if (td == null) return false;
            var b = bounds; if (!b.IntersectRay(ray, out float enter) || enter > maxDistance) return false;
            Vector3 pos = transform.position, size = td.size;
            float step = Math.Max(0.05f, Math.Min(size.x, size.z) / Math.Max(1, td.heightmapResolution - 1) * 0.5f);
            float end = Math.Min(maxDistance, enter + b.size.magnitude + step);
            float Above(float d) { var p = ray.GetPoint(d); return p.y - (pos.y + td.GetInterpolatedHeight((p.x - pos.x) / size.x, (p.z - pos.z) / size.z)); }
            float prev = enter, prevA = Above(enter);
            if (prevA <= 0 && b.Contains(ray.origin)) { prev = 0; prevA = Above(0); if (prevA <= 0) return false; }
            for (float d = prev + step; d <= end + step; d += step)
            {
                float dd = Math.Min(d, end), a = Above(dd);
                var p = ray.GetPoint(dd);
                bool inside = p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z;
                if (a <= 0 && inside)
                {
                    float lo = prev, hi = dd; for (int i = 0; i < 24; i++) { float m = (lo + hi) * 0.5f; if (Above(m) > 0) lo = m; else hi = m; }
                    var hp = ray.GetPoint(hi);
                    hit = new RaycastHit { m_Collider = this, distance = hi, point = new Vector3(hp.x, pos.y + td.GetInterpolatedHeight((hp.x - pos.x) / size.x, (hp.z - pos.z) / size.z), hp.z), normal = td.GetInterpolatedNormal((hp.x - pos.x) / size.x, (hp.z - pos.z) / size.z) };
                    return hi <= maxDistance;
                }
                prev = dd; prevA = a; if (dd >= end) break;
            }
            return false;
        }
    }

    // Queries look at every enabled collider on an active object, in the layers asked for.
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool autoSyncTransforms { get; set; }
        /// <summary>
        /// This does nothing here, because queries read transforms when they run. Unity uses this
        /// call to push Transform changes into its physics scene.
        /// </summary>
        public static void SyncTransforms() { }

        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 mn = local.min, mx = local.max, rmin = Vector3.positiveInfinity, rmax = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                var w = t.TransformPoint(new Vector3((i & 1) == 0 ? mn.x : mx.x, (i & 2) == 0 ? mn.y : mx.y, (i & 4) == 0 ? mn.z : mx.z));
                rmin = Vector3.Min(rmin, w); rmax = Vector3.Max(rmax, w);
            }
            var b = new Bounds(); b.SetMinMax(rmin, rmax); return b;
        }
        static IEnumerable<Collider> Candidates(int mask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }
        static List<RaycastHit> Hits(Ray ray, float maxDistance, int mask, QueryTriggerInteraction q)
        {
            var r = new List<RaycastHit>(); if (ray.direction == Vector3.zero) return r;
            foreach (var c in Candidates(mask, q)) if (c.Cast(ray, maxDistance, out var h)) r.Add(h);
            // Hits are sorted nearest first. Unity does not guarantee any order for RaycastAll
            // results.
            r.Sort((a, b) => a.distance.CompareTo(b.distance)); return r;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        { var h = Hits(ray, maxDistance, layerMask, q); hitInfo = h.FirstOrDefault(); return h.Count > 0; }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(ray, out _, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, q);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Hits(ray, maxDistance, layerMask, q).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, q);

        // Overlaps compare axis-aligned world bounds (the query box's bounds when it is rotated).
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var box = RotatedBox(center, halfExtents, orientation);
            return Candidates(layerMask, q).Where(c => c.Overlaps(box)).ToArray();
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, q).Where(c => c is TerrainCollider ? c.Overlaps(new Bounds(position, Vector3.one * radius * 2f)) : c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        static Bounds RotatedBox(Vector3 center, Vector3 half, Quaternion rot)
        {
            if (rot.x == 0 && rot.y == 0 && rot.z == 0) return new Bounds(center, half * 2f);
            var m = Matrix4x4.Rotate(rot); var e = new Vector3(
                Math.Abs(m.m00) * half.x + Math.Abs(m.m01) * half.y + Math.Abs(m.m02) * half.z,
                Math.Abs(m.m10) * half.x + Math.Abs(m.m11) * half.y + Math.Abs(m.m12) * half.z,
                Math.Abs(m.m20) * half.x + Math.Abs(m.m21) * half.y + Math.Abs(m.m22) * half.z);
            return new Bounds(center, e * 2f);
        }
        // Box sweeps: the box's centre against each collider's bounds grown by the box.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var r = new List<RaycastHit>(); if (direction == Vector3.zero) return r.ToArray();
            var ray = new Ray(center, direction); var grow = RotatedBox(Vector3.zero, halfExtents, orientation).size;
            foreach (var c in Candidates(layerMask, q))
            {
                if (c is TerrainCollider) { if (c.Cast(new Ray(center - new Vector3(0, grow.y * 0.5f, 0), direction), maxDistance, out var th)) r.Add(th); continue; }
                var b = c.bounds; b.Expand(grow);
                // Every hit here gets a normal opposite to the sweep, and a box that overlaps at
                // the start gets its centre as the point. Unity gives later hits the surface
                // normal and returns the zero vector as the point for overlaps at the start.
                if (b.IntersectRay(ray, out float d) && d <= maxDistance)
                    r.Add(new RaycastHit { m_Collider = c, distance = d, point = d == 0 ? center : c.bounds.ClosestPoint(ray.GetPoint(d)), normal = -ray.direction });
            }
            r.Sort((a, b) => a.distance.CompareTo(b.distance)); return r.ToArray();
        }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        { var h = BoxCastAll(center, halfExtents, direction, orientation, maxDistance, layerMask, q); hitInfo = h.FirstOrDefault(); return h.Length > 0; }
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => BoxCast(center, halfExtents, direction, out _, orientation, maxDistance, layerMask, q);
    }

    /// <summary>
    /// Both members do nothing in this stub.
    /// </summary>
    public static class Physics2D { public static void SyncTransforms() { } public static bool autoSyncTransforms { get; set; } }
}
