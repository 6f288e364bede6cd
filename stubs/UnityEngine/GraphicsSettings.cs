// Stand-in for UnityEngine (core): Screen, Resolution, QualitySettings, Cursor, Gizmos, GeometryUtility and AssetBundle (plain: values kept).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public struct Resolution : IEquatable<Resolution>
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public bool Equals(Resolution o) => width == o.width && height == o.height && refreshRate == o.refreshRate;
        public override bool Equals(object o) => o is Resolution r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(width, height, refreshRate);
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    // One 1920x1080 display at 60 Hz; SetResolution changes the window size.
    public static class Screen
    {
        static readonly Resolution[] All = { R(1280, 720), R(1600, 900), R(1920, 1080) };
        static Resolution R(int w, int h) => new() { width = w, height = h, refreshRate = 60 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get => fullScreenMode != FullScreenMode.Windowed; set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution { get; private set; } = R(1920, 1080);
        public static Resolution[] resolutions => (Resolution[])All.Clone();
        public static void SetResolution(int w, int h, bool fullscreen) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, currentResolution.refreshRate);
        public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) => SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        /// <summary>
        /// Applies the new size, mode and refresh rate at once, whereas Unity switches resolution
        /// only after the current frame ends. A refresh rate of zero or less is stored here as 60.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode, int preferredRefreshRate = 0)
        {
            width = w; height = h; fullScreenMode = mode;
            currentResolution = new Resolution { width = w, height = h, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
        }
    }

    public static class QualitySettings
    {
        static readonly string[] Levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = 5;
        public static string[] names => (string[])Levels.Clone();
        public static int count => Levels.Length;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        /// <summary>
        /// The applyExpensiveChanges flag is ignored, whereas Unity uses it to decide whether
        /// expensive settings such as anti-aliasing change now. Here only the stored index moves,
        /// clamped into the six levels, and no rendering setting follows it.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = Math.Clamp(index, 0, Levels.Length - 1);
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        // The quality level's pipeline asset; whoever builds the scene sets it (null: the default pipeline).
        public static Rendering.RenderPipelineAsset renderPipeline { get; set; }
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        public static Texture2D texture { get; private set; }
        /// <summary>
        /// Only the texture is kept, and the hotspot and mode are ignored. Unity uses the hotspot
        /// as the click point and the mode to choose a hardware or software cursor.
        /// </summary>
        public static void SetCursor(Texture2D t, Vector2 hotspot, CursorMode mode) => texture = t;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// These draw methods have empty bodies and render nothing, unlike Unity, which draws the
        /// shapes in the Scene view during gizmo callbacks.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
        {
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            return new[] { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 }.Select(p =>
            {
                var n = new Vector3(p.x, p.y, p.z); float len = n.magnitude; return new Plane(n / len, p.w / len);
            }).ToArray();
        }
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
                float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0) return false;
            }
            return true;
        }
    }

    public class AssetBundle : Object
    {
        [SerializeField] List<Object> m_Assets = new();
        public AssetBundle() { }
        public AssetBundle(IEnumerable<Object> assets) { m_Assets.AddRange(assets); }
        public Object[] LoadAllAssets() => m_Assets.ToArray();
        public void Unload(bool unloadAllLoadedObjects) { if (unloadAllLoadedObjects) m_Assets.Clear(); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
