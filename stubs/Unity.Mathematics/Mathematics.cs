// Stand-in for Unity.Mathematics: float3, math (length, normalize, cross) and noise.snoise (deterministic 3D simplex noise).
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static readonly float3 zero = default;
        public static float3 operator +(float3 a, float3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator -(float3 a) => new(-a.x, -a.y, -a.z);
        public static float3 operator *(float3 a, float3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float3 operator *(float3 a, float s) => new(a.x * s, a.y * s, a.z * s);
        public static float3 operator *(float s, float3 a) => a * s;
        public static float3 operator /(float3 a, float3 b) => new(a.x / b.x, a.y / b.y, a.z / b.z);
        public static float3 operator /(float3 a, float s) => new(a.x / s, a.y / s, a.z / s);
        public static implicit operator float3(float v) => new(v, v, v);
        public static implicit operator float3(Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new(v.x, v.y, v.z);
        public bool Equals(float3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is float3 f && Equals(f);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    public static class math
    {
        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float3 normalize(float3 v) => v / length(v);
        public static float3 cross(float3 a, float3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static class noise
    {
        static readonly int[] perm = MakePerm();
        static int[] MakePerm()
        {
            var p = new int[512]; for (int i = 0; i < 256; i++) p[i] = i;
            uint s = 2463534242; // fixed seed: the same table every run
            for (int i = 255; i > 0; i--) { s ^= s << 13; s ^= s >> 17; s ^= s << 5; int j = (int)(s % (uint)(i + 1)); (p[i], p[j]) = (p[j], p[i]); }
            for (int i = 0; i < 256; i++) p[i + 256] = p[i];
            return p;
        }
        static readonly int[,] grad = { { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 }, { 1, 0, 1 }, { -1, 0, 1 }, { 1, 0, -1 }, { -1, 0, -1 }, { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 } };
        static float Corner(int g, float x, float y, float z)
        {
            float t = 0.6f - x * x - y * y - z * z;
            if (t < 0) return 0;
            g %= 12; t *= t;
            return t * t * (grad[g, 0] * x + grad[g, 1] * y + grad[g, 2] * z);
        }

        // 3D simplex noise in about [-1, 1].
        public static float snoise(float3 v)
        {
            const float F3 = 1f / 3f, G3 = 1f / 6f;
            float s = (v.x + v.y + v.z) * F3;
            int i = (int)MathF.Floor(v.x + s), j = (int)MathF.Floor(v.y + s), k = (int)MathF.Floor(v.z + s);
            float t = (i + j + k) * G3;
            float x0 = v.x - (i - t), y0 = v.y - (j - t), z0 = v.z - (k - t);
            int i1, j1, k1, i2, j2, k2;
            if (x0 >= y0)
            {
                if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
                else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
                else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
            }
            else
            {
                if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
                else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
                else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            }
            int ii = i & 255, jj = j & 255, kk = k & 255;
            float n = Corner(perm[ii + perm[jj + perm[kk]]], x0, y0, z0)
                + Corner(perm[ii + i1 + perm[jj + j1 + perm[kk + k1]]], x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3)
                + Corner(perm[ii + i2 + perm[jj + j2 + perm[kk + k2]]], x0 - i2 + 2 * G3, y0 - j2 + 2 * G3, z0 - k2 + 2 * G3)
                + Corner(perm[ii + 1 + perm[jj + 1 + perm[kk + 1]]], x0 - 1 + 3 * G3, y0 - 1 + 3 * G3, z0 - 1 + 3 * G3);
            // The shuffled table and this scale give values that differ from Unity.Mathematics'
            // snoise at the same point, since that one uses a permutation polynomial instead; only
            // the rough range is shared.
            return 32f * n;
        }
    }
}
