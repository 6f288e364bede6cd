using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>The game's shared helpers: grid and world sizes, vector maths, copies of data assets.</summary>
public static class BTBUtilities
{
    /// <summary>An inclusive range of whole numbers, e.g. of distances from a centre.</summary>
    [Serializable]
    public struct Range
    {
        public int min, max;
        public Range(int min, int max) { this.min = min; this.max = max; }
    }

    /// <summary>The world is 4096 x 4096 units, laid out in 8-unit grid squares (512 x 512).</summary>
    public const float WorldSize = 4096f;
    public static float GridSpaceSize { get; private set; } = 8f;
    /// <summary>Seconds between the ticks of the game's slow coroutines.</summary>
    public const float coroutineTick = 0.1f;

    public static void SetGridSpaceSize(float size) => GridSpaceSize = size;
    public static Vector3 GetCenterOfWorld() => new Vector3(WorldSize / 2f, 0f, WorldSize / 2f);

    /// <summary>A copy of a data asset, so changes at run time don't touch the shared original.</summary>
    public static T CreateCopyScriptableObject<T>(T original) where T : UnityEngine.Object => original == null ? null : UnityEngine.Object.Instantiate(original);

    public static bool EqualsWithErrorMargin(this float a, float b, float errorMargin = 0.1f) => Mathf.Abs(a - b) <= errorMargin;
    public static bool EqualsWithErrorMargin(this Vector3 a, Vector3 b, float errorMargin = 0.1f) =>
        a.x.EqualsWithErrorMargin(b.x, errorMargin) && a.y.EqualsWithErrorMargin(b.y, errorMargin) && a.z.EqualsWithErrorMargin(b.z, errorMargin);
    public static bool EqualsWithErrorMargin(this Color a, Color b, float errorMargin = 0.1f) =>
        a.r.EqualsWithErrorMargin(b.r, errorMargin) && a.g.EqualsWithErrorMargin(b.g, errorMargin) && a.b.EqualsWithErrorMargin(b.b, errorMargin) && a.a.EqualsWithErrorMargin(b.a, errorMargin);

    public static float RoundUpToNearest(this float value, float nearest) => Mathf.Ceil(value / nearest) * nearest;
    public static float RoundDownToNearest(this float value, float nearest) => Mathf.Floor(value / nearest) * nearest;

    /// <summary>Turns a vector about the vertical axis by the given degrees.</summary>
    public static SerializableVector3 RotateVector(SerializableVector3 vector, float degrees) => (SerializableVector3)(Quaternion.Euler(0f, degrees, 0f) * (Vector3)vector);
    /// <summary>Turns a point about a pivot.</summary>
    public static Vector3 RotateVector3(Vector3 point, Quaternion rotation, Vector3 pivot) => rotation * (point - pivot) + pivot;

    /// <summary>The building type of an entry of the prefab manager's building list.</summary>
    public static BuildingTypesEnum ConvertToBTE(int buildingListIndex) =>
        SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[buildingListIndex].buildingModule.buildingType;

    public static T First<T>(IEnumerable<T> source, Func<T, bool> predicate) => source == null ? default : source.FirstOrDefault(predicate);

    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }

    /// <summary>A point spread evenly over the surface of a mesh, in the mesh's own space.</summary>
    public static Vector3 RandomPointOnMesh(Mesh mesh)
    {
        if (mesh == null) return Vector3.zero;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        if (triangles.Length < 3) return vertices.Length > 0 ? vertices[Random.Range(0, vertices.Length)] : mesh.bounds.center;
        var areas = new float[triangles.Length / 3];
        float total = 0f;
        for (int i = 0; i < areas.Length; i++)
        {
            Vector3 a = vertices[triangles[i * 3]], b = vertices[triangles[i * 3 + 1]], c = vertices[triangles[i * 3 + 2]];
            total += areas[i] = Vector3.Cross(b - a, c - a).magnitude / 2f;
        }
        float pick = Random.Range(0f, total);
        int t = 0;
        while (t < areas.Length - 1 && pick > areas[t]) pick -= areas[t++];
        float u = Random.value, v = Random.value;
        if (u + v > 1f) { u = 1f - u; v = 1f - v; }
        Vector3 p0 = vertices[triangles[t * 3]];
        return p0 + (vertices[triangles[t * 3 + 1]] - p0) * u + (vertices[triangles[t * 3 + 2]] - p0) * v;
    }

    public static void DeserializeTransform(Transform transform, SerializedTransform serialized)
    {
        if (transform == null || serialized == null) return;
        transform.position = serialized.position;
        transform.rotation = Quaternion.Euler(serialized.rotation);
        transform.localScale = serialized.scale;
    }

    /// <summary>Distance from a point to the segment between two points.</summary>
    public static float DistanceLineSegmentPoint(Vector3 start, Vector3 end, Vector3 point)
    {
        Vector3 segment = end - start;
        float lengthSqr = segment.sqrMagnitude;
        if (lengthSqr < 1e-6f) return Vector3.Distance(point, start);
        float t = Mathf.Clamp01(Vector3.Dot(point - start, segment) / lengthSqr);
        return Vector3.Distance(point, start + segment * t);
    }

    public static float GetTotalDistance(List<Vector3> points)
    {
        float total = 0f;
        for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
        return total;
    }

    public static bool[,] RotateMatrixCounterClockwise(bool[,] matrix)
    {
        int rows = matrix.GetLength(0), columns = matrix.GetLength(1);
        var rotated = new bool[columns, rows];
        for (int r = 0; r < rows; r++)
            for (int c = 0; c < columns; c++)
                rotated[columns - 1 - c, r] = matrix[r, c];
        return rotated;
    }

    /// <summary>A random point (on the plane of the bounds' centre) inside the bounds but outside the exclusion bounds.</summary>
    public static Vector3 GetPointUsingExclusionBounds(Bounds bounds, Bounds exclusionBounds)
    {
        Vector3 point = bounds.center;
        for (int attempt = 0; attempt < 100; attempt++)
        {
            point = new Vector3(Random.Range(bounds.min.x, bounds.max.x), bounds.center.y, Random.Range(bounds.min.z, bounds.max.z));
            bool inExclusion = point.x >= exclusionBounds.min.x && point.x <= exclusionBounds.max.x && point.z >= exclusionBounds.min.z && point.z <= exclusionBounds.max.z;
            if (!inExclusion) break;
        }
        return point;
    }
}
