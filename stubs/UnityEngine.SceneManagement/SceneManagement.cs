// Stand-in for UnityEngine.SceneManagement: scenes built by the builders the player registers, loaded at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int h;
        internal Scene(int handle) => h = handle;
        SceneInfo Info { get { int k = h; return SceneInfo.loaded.FirstOrDefault(s => s.handle == k) ?? (k == SceneInfo.DontDestroy.handle ? SceneInfo.DontDestroy : null); } }
        public int handle => h;
        public string name => Info?.name;
        /// <summary>
        /// The path is made up from the name under Assets/Scenes, unlike Unity, which gives the
        /// scene asset's real location.
        /// </summary>
        public string path => Info == null ? "" : "Assets/Scenes/" + Info.name + ".unity";
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool isLoaded => Info?.isLoaded ?? false;
        public bool IsValid() => Info != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var i = Info; return Core.objects.Where(g => Object.Alive(g) && g.tr.par is null && g.sceneInfo == i && i != null).ToArray(); }
        public bool Equals(Scene o) => h == o.h;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => h;
        public static bool operator ==(Scene a, Scene b) => a.h == b.h;
        public static bool operator !=(Scene a, Scene b) => a.h != b.h;
    }

    internal sealed class SceneInfo
    {
        static int lastHandle;
        public readonly int handle = ++lastHandle;
        public string name; public int buildIndex = -1; public bool isLoaded = true;
        internal static readonly Dictionary<int, (string name, Action build)> registered = new();
        internal static readonly List<SceneInfo> loaded = new();
        internal static readonly SceneInfo DontDestroy = new() { name = "DontDestroyOnLoad" };
        static SceneInfo active;
        static readonly List<(int index, string name, LoadSceneMode mode, AsyncOperation op)> pending = new();
        internal static SceneInfo Active { get { if (active == null) loaded.Add(active = new SceneInfo { name = "Untitled" }); return active; } }
        internal static Scene Wrap(SceneInfo s) => new(s?.handle ?? 0);

        internal static void Clear() { registered.Clear(); loaded.Clear(); pending.Clear(); active = null; SceneManager.ClearEvents(); }
        internal static AsyncOperation Queue(int index, string name, LoadSceneMode mode, bool async)
        {
            // An async load's progress starts at 0.9 here, unlike Unity, where it climbs from 0
            // while the scene loads and holds at 0.9 until activation is allowed.
            var op = async ? new AsyncOperation { progress = 0.9f } : null;
            pending.Add((index, name, mode, op));
            return op;
        }
        internal static void ProcessLoads()
        {
            var batch = pending.ToArray(); pending.Clear();
            foreach (var req in batch)
                if (req.op != null && !req.op.allowSceneActivation) pending.Add(req); else Load(req.index, req.name, req.mode, req.op);
        }
        static void Load(int index, string name, LoadSceneMode mode, AsyncOperation op)
        {
            var reg = registered.FirstOrDefault(r => name == null ? r.Key == index : r.Value.name != null && (r.Value.name == name || r.Value.name.EndsWith("/" + name)));
            if (reg.Value.build == null)
            {
                Debug.LogError(name == null ? $"Cannot load scene: Invalid scene with build index: {index}" : $"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            var old = Active;
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray())
                {
                    foreach (var g in s.Roots()) Core.DestroyNow(g);
                    s.isLoaded = false; loaded.Remove(s);
                    SceneManager.RaiseUnloaded(Wrap(s));
                }
            var info = new SceneInfo { name = reg.Value.name, buildIndex = reg.Key };
            loaded.Add(info);
            if (mode == LoadSceneMode.Single) { active = info; Core.levelLoadTime = Core.time; }
            var (outerHold, outerScene) = (Core.hold, Core.building);
            var held = Core.hold = new List<MonoBehaviour>();
            Core.building = info;
            try { reg.Value.build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Core.hold = outerHold; Core.building = outerScene; }
            Core.Release(held);
            if (mode == LoadSceneMode.Single) SceneManager.RaiseActiveChanged(Wrap(old), Wrap(info));
            SceneManager.RaiseLoaded(Wrap(info), mode);
            op?.Complete();
        }
        GameObject[] Roots() => Core.objects.Where(g => Object.Alive(g) && g.tr.par is null && g.sceneInfo == this).ToArray();
        internal static void SetActive(SceneInfo s) { var old = active; active = s; SceneManager.RaiseActiveChanged(Wrap(old), Wrap(s)); }
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) { if (sceneLoaded != null) Messages.Safe(() => sceneLoaded(s, m)); }
        internal static void RaiseUnloaded(Scene s) { if (sceneUnloaded != null) Messages.Safe(() => sceneUnloaded(s)); }
        internal static void RaiseActiveChanged(Scene a, Scene b) { if (activeSceneChanged != null) Messages.Safe(() => activeSceneChanged(a, b)); }

        public static int sceneCount => SceneInfo.loaded.Count;
        public static int sceneCountInBuildSettings => SceneInfo.registered.Count;
        public static Scene GetActiveScene() => SceneInfo.Wrap(SceneInfo.Active);
        public static bool SetActiveScene(Scene scene) { var s = SceneInfo.loaded.FirstOrDefault(i => i.handle == scene.handle); if (s != null) SceneInfo.SetActive(s); return s != null; }
        public static Scene GetSceneAt(int index) => SceneInfo.Wrap(SceneInfo.loaded[index]);
        public static Scene GetSceneByName(string name) => SceneInfo.Wrap(SceneInfo.loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => SceneInfo.Wrap(SceneInfo.loaded.FirstOrDefault(s => s.buildIndex == buildIndex));
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => SceneInfo.Queue(sceneBuildIndex, null, mode, false);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => SceneInfo.Queue(-1, sceneName, mode, false);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => SceneInfo.Queue(sceneBuildIndex, null, mode, true);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => SceneInfo.Queue(-1, sceneName, mode, true);
    }
}
