// Stand-in for Dreamteck Splines: SplineComputer (points, Catmull-Rom evaluation, Project), SplinePoint, SplineSample, SplineMesh with its
// channels (its mesh is a line of vertices along the spline: the channels' pieces have no shape here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dreamteck.Splines
{
    [Serializable]
    public struct SplinePoint
    {
        public Vector3 position, normal;
        public Color color;
        public float size;
        public SplinePoint(Vector3 p) { position = p; normal = Vector3.up; color = Color.white; size = 1f; }
    }

    public class SplineSample
    {
        public Vector3 position, forward;
        public double percent;
    }

    // Points are kept in world space; the curve passes through them (Catmull-Rom), each segment an equal share of percent 0..1.
    public class SplineComputer : MonoBehaviour
    {
        public enum Space { World, Local }
        [SerializeField] SplinePoint[] points = new SplinePoint[0];

        public int pointCount => points.Length;
        SplinePoint To(SplinePoint p, Space space)
        {
            if (space == Space.Local) p.position = transform.InverseTransformPoint(p.position);
            return p;
        }
        SplinePoint From(SplinePoint p, Space space)
        {
            if (space == Space.Local) p.position = transform.TransformPoint(p.position);
            return p;
        }
        internal int version; // counts changes of the points, for the users that rebuild on them
        public void SetPoints(SplinePoint[] points, Space space = Space.World) { this.points = Array.ConvertAll(points ?? new SplinePoint[0], p => From(p, space)); version++; }
        public SplinePoint[] GetPoints(Space space = Space.World) => Array.ConvertAll(points, p => To(p, space));
        public SplinePoint GetPoint(int index, Space space = Space.World) => To(points[index], space);
        public void SetPoint(int index, SplinePoint point, Space space = Space.World)
        {
            if (index >= points.Length) Array.Resize(ref points, index + 1);
            points[index] = From(point, space); version++;
        }
        public Vector3 GetPointPosition(int index, Space space = Space.World) => GetPoint(index, space).position;
        /// <summary>
        /// Both rebuild methods do nothing in this stub, since evaluation reads the points
        /// directly. In Dreamteck Splines they recompute the spline's samples.
        /// </summary>
        public void Rebuild(bool forceUpdateAll = false) { }
        public void RebuildImmediate(bool calculateSamples = true, bool forceUpdateAll = false) { }

        public Vector3 EvaluatePosition(double percent)
        {
            int n = points.Length;
            if (n == 0) return transform.position;
            if (n == 1) return points[0].position;
            double f = Math.Clamp(percent, 0.0, 1.0) * (n - 1);
            int i = Math.Min((int)f, n - 2); float t = (float)(f - i);
            Vector3 p0 = points[Math.Max(i - 1, 0)].position, p1 = points[i].position, p2 = points[i + 1].position, p3 = points[Math.Min(i + 2, n - 1)].position;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
        }
        public SplineSample Evaluate(double percent)
        {
            var pos = EvaluatePosition(percent);
            var ahead = EvaluatePosition(Math.Min(percent + 1e-4, 1.0)) - EvaluatePosition(Math.Max(percent - 1e-4, 0.0));
            return new SplineSample { position = pos, forward = ahead.sqrMagnitude > 0f ? ahead.normalized : Vector3.forward, percent = percent };
        }
        int Steps => Math.Max(1, (points.Length - 1) * 32);
        // The sample on the spline (between from and to) closest to position.
        public SplineSample Project(Vector3 position, double from = 0.0, double to = 1.0)
        {
            double best = from; float bestDistance = float.MaxValue;
            for (int s = 0; s <= Steps; s++)
            {
                double pc = from + (to - from) * s / Steps; float d = (EvaluatePosition(pc) - position).sqrMagnitude;
                if (d < bestDistance) { bestDistance = d; best = pc; }
            }
            double step = (to - from) / Steps;
            for (int k = 0; k < 20; k++, step *= 0.5)
                foreach (var pc in new[] { Math.Max(from, best - step), Math.Min(to, best + step) })
                { float d = (EvaluatePosition(pc) - position).sqrMagnitude; if (d < bestDistance) { bestDistance = d; best = pc; } }
            return Evaluate(best);
        }
    }

    public class SplineMesh : MonoBehaviour
    {
        [Serializable] public class Channel { public int count = 1; }
        public bool autoUpdate = true;
        public Vector2 uvScale = Vector2.one;
        [SerializeField] List<Channel> channels = new List<Channel>();
        public Channel GetChannel(int index) { while (channels.Count <= index) channels.Add(new Channel()); return channels[index]; }
        int built = -1;
        // The MeshFilter's mesh along the spline's curve, in the object's space.
        public void RebuildImmediate()
        {
            var spline = GetComponent<SplineComputer>(); var filter = GetComponent<MeshFilter>();
            if (spline == null || filter == null) return;
            built = spline.version;
            // The mesh here has vertices only, with no triangles or UVs, and it ignores uvScale
            // and the channels. In Dreamteck Splines, SplineMesh builds the channels' meshes along
            // the spline and applies uvScale to them.
            filter.sharedMesh = spline.pointCount == 0 ? null : new Mesh { name = name, vertices = Enumerable.Range(0, 17).Select(i => transform.InverseTransformPoint(spline.EvaluatePosition(i / 16.0))).ToArray() };
        }
        void LateUpdate() { if (autoUpdate && GetComponent<SplineComputer>() is { } spline && spline.version != built) RebuildImmediate(); }
    }
}
