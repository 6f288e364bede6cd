// Stand-in for UnityEngine (core): Mathf, including a deterministic PerlinNoise.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI, Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;
        public static float Sin(float f) => MathF.Sin(f); public static float Cos(float f) => MathF.Cos(f); public static float Tan(float f) => MathF.Tan(f);
        public static float Asin(float f) => MathF.Asin(f); public static float Acos(float f) => MathF.Acos(f); public static float Atan(float f) => MathF.Atan(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Sqrt(float f) => MathF.Sqrt(f); public static float Pow(float f, float p) => MathF.Pow(f, p); public static float Exp(float p) => MathF.Exp(p);
        public static float Log(float f) => MathF.Log(f); public static float Log(float f, float p) => MathF.Log(f, p); public static float Log10(float f) => MathF.Log10(f);
        public static float Abs(float f) => Math.Abs(f); public static int Abs(int v) => Math.Abs(v);
        public static float Min(float a, float b) => a < b ? a : b; public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b; public static int Max(int a, int b) => a > b ? a : b;
        public static float Min(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var x in v) if (x < m) m = x; return m; }
        public static int Min(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var x in v) if (x < m) m = x; return m; }
        public static float Max(params float[] v) { if (v.Length == 0) return 0; float m = v[0]; foreach (var x in v) if (x > m) m = x; return m; }
        public static int Max(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (var x in v) if (x > m) m = x; return m; }
        public static float Sign(float f) => f >= 0 ? 1f : -1f;
        public static float Ceil(float f) => MathF.Ceiling(f); public static float Floor(float f) => MathF.Floor(f); public static float Round(float f) => MathF.Round(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f); public static int FloorToInt(float f) => (int)MathF.Floor(f); public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static float MoveTowards(float c, float t, float d) => Math.Abs(t - c) <= d ? t : c + Sign(t - c) * d;
        public static float MoveTowardsAngle(float c, float t, float d) { float da = DeltaAngle(c, t); return -d < da && da < d ? t : MoveTowards(c, c + da, d); }
        public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2f * t * t * t + 3f * t * t; return to * t + from * (1f - t); }
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Math.Abs(t - length); }
        public static float DeltaAngle(float c, float t) { float d = Repeat(t - c, 360f); if (d > 180f) d -= 360f; return d; }
        public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;
        public static int NextPowerOfTwo(int v) { int p = 1; while (p < v) p <<= 1; return p; }
        public static int ClosestPowerOfTwo(int v) { int n = NextPowerOfTwo(v), p = n >> 1; return n - v <= v - p ? n : p; }
        public static float SmoothDamp(float c, float target, ref float vel, float smoothTime, float maxSpeed = Infinity) => SmoothDamp(c, target, ref vel, smoothTime, maxSpeed, Time.deltaTime);
        public static float SmoothDamp(float c, float target, ref float vel, float smoothTime, float maxSpeed, float dt)
        {
            smoothTime = Max(0.0001f, smoothTime); float omega = 2f / smoothTime, x = omega * dt, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = c - target, orig = target, maxChange = maxSpeed * smoothTime;
            change = Clamp(change, -maxChange, maxChange); target = c - change;
            float temp = (vel + omega * change) * dt; vel = (vel - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (orig - c > 0f == output > orig) { output = orig; vel = (output - orig) / dt; }
            return output;
        }
        public static float SmoothDampAngle(float c, float target, ref float vel, float smoothTime, float maxSpeed = Infinity) => SmoothDamp(c, c + DeltaAngle(c, target), ref vel, smoothTime, maxSpeed, Time.deltaTime);

        // Classic gradient noise on a fixed permutation, mapped to about [0, 1] (0.5 at integer points) like Unity's.
        static readonly int[] Perm = MakePerm();
        static int[] MakePerm()
        {
            var p = new int[512]; for (int i = 0; i < 256; i++) p[i] = i;
            uint s = 0x9E3779B9u;
            for (int i = 255; i > 0; i--) { s = s * 1664525u + 1013904223u; int j = (int)((s >> 8) % (uint)(i + 1)); (p[i], p[j]) = (p[j], p[i]); }
            for (int i = 0; i < 256; i++) p[256 + i] = p[i];
            return p;
        }
        static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
        static float Grad(int h, float x, float y) => ((h & 1) == 0 ? x : -x) + ((h & 2) == 0 ? y : -y);
        /// <summary>
        /// The permutation comes from a fixed seeded shuffle rather than Unity's table. So the same
        /// x and y give a different value than Unity does, though the value is repeatable from run
        /// to run. The lattice indices are masked to 255, so the pattern repeats every 256 units on
        /// each axis.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            float fx = MathF.Floor(x), fy = MathF.Floor(y); int X = (int)((long)fx & 255), Y = (int)((long)fy & 255);
            x -= fx; y -= fy; float u = Fade(x), v = Fade(y);
            int a = Perm[X] + Y, b = Perm[X + 1] + Y;
            float n = LerpUnclamped(LerpUnclamped(Grad(Perm[a], x, y), Grad(Perm[b], x - 1, y), u), LerpUnclamped(Grad(Perm[a + 1], x, y - 1), Grad(Perm[b + 1], x - 1, y - 1), u), v);
            return (n + 1f) * 0.5f;
        }
    }
}
