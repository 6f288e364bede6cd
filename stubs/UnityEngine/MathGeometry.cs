// Stand-in for UnityEngine (core): Bounds, Rect, Ray, Plane and LayerMask.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct Bounds : IEquatable<Bounds>
    {
        [JsonProperty("center")] Vector3 m_Center; [JsonProperty("extent")] Vector3 m_Extents;
        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 extents { get => m_Extents; set => m_Extents = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
        public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 mn, Vector3 mx) { m_Extents = (mx - mn) * 0.5f; m_Center = mn + m_Extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
        public void Expand(float a) => m_Extents += new Vector3(a, a, a) * 0.5f;
        public void Expand(Vector3 a) => m_Extents += a * 0.5f;
        public bool Contains(Vector3 p) { Vector3 mn = min, mx = max; return p.x >= mn.x && p.x <= mx.x && p.y >= mn.y && p.y <= mx.y && p.z >= mn.z && p.z <= mx.z; }
        public bool Intersects(Bounds b) { Vector3 mn = min, mx = max, bn = b.min, bx = b.max; return mn.x <= bx.x && mx.x >= bn.x && mn.y <= bx.y && mx.y >= bn.y && mn.z <= bx.z && mx.z >= bn.z; }
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
        public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
        public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; Vector3 mn = min, mx = max; distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-12f) { if (o < mn[i] || o > mx[i]) return false; continue; }
                float t1 = (mn[i] - o) / d, t2 = (mx[i] - o) / d; if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2); if (tmin > tmax) return false;
            }
            if (tmax < 0) return false; distance = Math.Max(0, tmin); return true;
        }
        public static bool operator ==(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;
        public static bool operator !=(Bounds a, Bounds b) => !(a == b);
        public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(m_Center, m_Extents);
        public override string ToString() => $"Center: {m_Center}, Extents: {m_Extents}";
    }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct Rect : IEquatable<Rect>
    {
        [JsonProperty("x")] float m_XMin; [JsonProperty("y")] float m_YMin; [JsonProperty("width")] float m_Width; [JsonProperty("height")] float m_Height;
        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
        public Rect(Rect r) : this(r.x, r.y, r.width, r.height) { }
        public static Rect zero => default;
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new(xmin, ymin, xmax - xmin, ymax - ymin);
        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public Vector2 position { get => new(x, y); set { x = value.x; y = value.y; } }
        public Vector2 size { get => new(width, height); set { width = value.x; height = value.y; } }
        public Vector2 center { get => new(x + width / 2f, y + height / 2f); set { x = value.x - width / 2f; y = value.y - height / 2f; } }
        public float xMin { get => x; set { float mx = xMax; x = value; width = mx - x; } }
        public float yMin { get => y; set { float my = yMax; y = value; height = my - y; } }
        public float xMax { get => x + width; set => width = value - x; }
        public float yMax { get => y + height; set => height = value - y; }
        public Vector2 min { get => new(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get => new(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
        public void Set(float nx, float ny, float w, float h) { x = nx; y = ny; width = w; height = h; }
        /// <summary>
        /// Taking the smaller and larger edge on each axis accepts rects with a negative width or
        /// height. Unity's Contains(Vector2) tests from xMin to xMax as stored and needs its
        /// allowInverse overload for that case. The max edges are excluded here, as they are in
        /// Unity.
        /// </summary>
        public bool Contains(Vector2 p) => p.x >= Math.Min(xMin, xMax) && p.x < Math.Max(xMin, xMax) && p.y >= Math.Min(yMin, yMax) && p.y < Math.Max(yMin, yMax);
        public bool Contains(Vector3 p) => Contains((Vector2)p);
        public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
        public static bool operator ==(Rect a, Rect b) => a.Equals(b);
        public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
        public bool Equals(Rect o) => x == o.x && y == o.y && width == o.width && height == o.height;
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(x, y, width, height);
        public override string ToString() => $"(x:{Fmt.F(x, null, null)}, y:{Fmt.F(y, null, null)}, width:{Fmt.F(width, null, null)}, height:{Fmt.F(height, null, null)})";
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float d) => m_Origin + m_Direction * d;
        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }

    public struct Plane
    {
        Vector3 m_Normal; float m_Distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }
        public Plane(Vector3 a, Vector3 b, Vector3 c) { m_Normal = Vector3.Cross(b - a, c - a).normalized; m_Distance = -Vector3.Dot(m_Normal, a); }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(m_Normal, p) + m_Distance;
        public bool GetSide(Vector3 p) => GetDistanceToPoint(p) > 0f;
        public Vector3 ClosestPointOnPlane(Vector3 p) => p - m_Normal * GetDistanceToPoint(p);
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal), ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot; return enter > 0f;
        }
    }

    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct LayerMask
    {
        [JsonProperty("value")] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        // Unity's built-in layers; any other name asked for gets the next free user layer (the project's tag manager would list it).
        static readonly List<string> Names = new() { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        /// <summary>
        /// Unity returns -1 for any name its tag manager does not define. Here an unknown name is
        /// appended to a static list, so NameToLayer("Enemy") gives 8 the first time and 8 again
        /// after that. Once 32 names exist, further unknown names give -1. Layers added this way
        /// last for the rest of the process.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = Names.IndexOf(name); if (i >= 0) return i;
            if (Names.Count >= 32) return -1;
            Names.Add(name); return Names.Count - 1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < Names.Count ? Names[layer] ?? "" : "";
        /// <summary>
        /// Unknown names go through NameToLayer, so each one claims a new layer and sets its bit
        /// here. Unity leaves such names out of the mask. A null or empty name gives -1 and adds no
        /// bit.
        /// </summary>
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }
}
