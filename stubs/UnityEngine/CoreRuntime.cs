// Stand-in for UnityEngine (core): Application, Debug, Resources, TextAsset, JsonUtility, Random, Input and KeyCode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime services. Application and Debug report fixed values and write to
    /// standard output. Resources loads files from a folder as TextAssets and caches them by path,
    /// and JsonUtility serializes fields through Newtonsoft.Json. Random is a seedable xorshift
    /// generator. Input replays queued key names one frame at a time: NextFrame turns them into the
    /// held, down and up sets that the query methods read.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public class Application
    {
        public static string persistentDataPath { get { var p = Engine.PersistentDataPath; Directory.CreateDirectory(p); return p; } }
        public static string streamingAssetsPath { get { var p = Engine.StreamingAssetsPath; Directory.CreateDirectory(p); return p; } }
        /// <summary>
        /// This is the process's working directory here, not Unity's game data folder.
        /// </summary>
        public static string dataPath => Directory.GetCurrentDirectory();
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// The platform, version and product name are fixed in this stub, whereas Unity reports the
        /// real platform and the Player Settings values.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0.0";
        public static string productName => "Game";
        public static int targetFrameRate { get; set; } = -1;
        public static event Action quitting;
        internal static void RaiseQuitting() { if (quitting != null) Messages.Safe(quitting); }
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// The exit code is ignored here; Unity passes it to the process on platforms that support
        /// it.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        /// <summary>
        /// This only logs the URL here, while Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
    }

    public class Debug
    {
        /// <summary>
        /// Every Debug method writes to standard output, and all context arguments are ignored, so
        /// nothing links a message to an object as the Unity console does.
        /// </summary>
        static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message?.ToString() ?? "Null"));
        public static bool isDebugBuild => true;
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarning(object message, Object context) => Write("[Warning] ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("[Warning] ", string.Format(format, args));
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogError(object message, Object context) => Write("[Error] ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("[Error] ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("[Error] ", exception);
        public static void LogException(Exception exception, Object context) => Write("[Error] ", exception);
        public static void Assert(bool condition) { if (!condition) Write("[Error] ", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("[Error] ", message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
        public static void Break() { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text ?? "");
        internal TextAsset(byte[] bytes, string name) { data = bytes; objName = name; }
        public string text { get { var s = Encoding.UTF8.GetString(data); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
        public byte[] bytes => data;
        public long dataSize => data.Length;
        public override string ToString() => text;
    }

    public sealed class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new();
        internal static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');
        static IEnumerable<string> Files(string path, bool all)
        {
            var root = Engine.ResourcesFolder;
            if (string.IsNullOrEmpty(root)) return Array.Empty<string>();
            var full = Path.Combine(root, path);
            if (all) return Directory.Exists(full) ? Directory.GetFiles(full).OrderBy(f => f, StringComparer.Ordinal) : Array.Empty<string>();
            var dir = Path.GetDirectoryName(full);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal) : Array.Empty<string>();
        }
        static TextAsset FromFile(string f) => new(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            if (registered.TryGetValue(path, out var o) && type.IsInstanceOfType(o) && Object.Alive(o)) return o;
            // Only TextAssets can come from disk here, read from the first file, in ordinal order,
            // named path plus any extension. Any other type gives null unless it was registered,
            // whereas Unity loads every asset type from Resources folders.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var f = Files(path, false).FirstOrDefault();
            return f == null ? null : registered[path] = FromFile(f);
        }
        /// <summary>
        /// This loads synchronously and returns an already completed request, whereas Unity's
        /// request finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { var r = new ResourceRequest { asset = Load<T>(path) }; r.Complete(); return r; }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            var found = registered.Where(kv => (path == "" || kv.Key.StartsWith(path + "/") || kv.Key == path) && type.IsInstanceOfType(kv.Value) && Object.Alive(kv.Value)).Select(kv => kv.Value).ToList();
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var f in Files(path, true)) { var key = Norm(path + "/" + Path.GetFileNameWithoutExtension(f)); if (!registered.ContainsKey(key)) found.Add(registered[key] = FromFile(f)); }
            return found.ToArray();
        }
        /// <summary>
        /// This does nothing here, and the asset stays cached in registered, whereas Unity unloads
        /// it from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// This frees nothing and returns an operation that is already complete.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public static class JsonUtility
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms) =>
                Core.SerializedFields(type).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).Select(f =>
                {
                    var p = CreateProperty(f, ms);
                    p.Readable = p.Writable = true; p.Ignored = false;
                    if (typeof(Object).IsAssignableFrom(f.FieldType)) p.Converter = Ref;
                    else if ((f.FieldType.IsArray ? f.FieldType.GetElementType() : Core.IsList(f.FieldType) ? f.FieldType.GetGenericArguments()[0] : null) is Type e && typeof(Object).IsAssignableFrom(e)) p.ItemConverter = Ref;
                    return p;
                }).ToList();
        }
        sealed class RefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) { w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue(v is Object o && o ? o.GetInstanceID() : 0); w.WriteEndObject(); }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) { Newtonsoft.Json.Linq.JToken.Load(r); return existing; }
        }
        static readonly RefConverter Ref = new();
        static readonly JsonSerializerSettings settings = new()
        {
            ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, ReferenceLoopHandling = ReferenceLoopHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore,
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringWriter();
            using (var w = new JsonTextWriter(sb) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(w, obj);
            return sb.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, settings);
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
    }

    public static class Random
    {
        [Serializable] public struct State { [SerializeField] int s0, s1, s2, s3; internal State(uint a, uint b, uint c, uint d) { s0 = (int)a; s1 = (int)b; s2 = (int)c; s3 = (int)d; } internal uint this[int i] => (uint)(i == 0 ? s0 : i == 1 ? s1 : i == 2 ? s2 : s3); }
        static uint x, y, z, w;
        static Random() => InitState(0);
        public static void InitState(int seed) { x = (uint)seed; y = x * 1812433253u + 1; z = y * 1812433253u + 1; w = z * 1812433253u + 1; }
        public static State state { get => new(x, y, z, w); set { x = value[0]; y = value[1]; z = value[2]; w = value[3]; } }
        static uint Next() { uint t = x ^ (x << 11); x = y; y = z; z = w; return w = w ^ (w >> 19) ^ t ^ (t >> 8); }
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long lo = Math.Min(minInclusive, maxExclusive), span = Math.Abs((long)maxExclusive - minInclusive);
            return (int)(minInclusive < maxExclusive ? lo + Next() % span : lo + 1 + Next() % span);
        }
        public static Vector3 insideUnitSphere { get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } } }
        public static Vector3 onUnitSphere { get { while (true) { var v = insideUnitSphere; if (v.sqrMagnitude > 1e-6f) return v.normalized; } } }
        public static Vector2 insideUnitCircle { get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } } }
        public static Quaternion rotation { get { while (true) { var q = new Vector4(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); float m = q.sqrMagnitude; if (m > 1e-6f && m <= 1f) { q /= Mathf.Sqrt(m); return new Quaternion(q.x, q.y, q.z, q.w); } } } }
        public static Quaternion rotationUniform => rotation;
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        LeftCommand = 310, LeftWindows = 311, RightCommand = 309, RightWindows = 312, Print = 316,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public class Input
    {
        internal static readonly List<(string name, int frames)> pending = new();
        static readonly Dictionary<KeyCode, int> held = new(); // a key that is down, and the last frame it stays down
        static HashSet<KeyCode> down = new(), up = new();
        static Vector3 pointer = new(960, 540, 0), lastPointer = pointer, glideTo;
        static int glideFrames;
        internal static Vector2 mouseDelta;
        internal static int raisingUntil;
        internal static void Clear() { pending.Clear(); held.Clear(); down.Clear(); up.Clear(); pointer = lastPointer = new(960, 540, 0); glideFrames = 0; mouseDelta = Vector2.zero; }
        internal static void MovePointer(Vector3 to, int frames) { if (frames > 0) { glideTo = to; glideFrames = frames; } else { pointer = to; glideFrames = 0; } }
        internal static void NextFrame()
        {
            int frame = Time.frameCount;
            down = new HashSet<KeyCode>(); up = new HashSet<KeyCode>();
            foreach (var k in held.Where(h => h.Value < frame).Select(h => h.Key).ToArray()) { held.Remove(k); up.Add(k); }
            if (glideFrames > 0) { pointer += (glideTo - pointer) / glideFrames; glideFrames--; }
            mouseDelta = pointer - lastPointer; lastPointer = pointer;
            var keys = pending.ToArray(); pending.Clear();
            foreach (var (n, frames) in keys)
            {
                raisingUntil = frame + Math.Max(frames, 1) - 1;
                if (Parse(n) is KeyCode k) { if (!held.ContainsKey(k)) down.Add(k); held[k] = raisingUntil; }
                Engine.RaiseKey(n);
            }
        }
        static KeyCode? Parse(string n)
        {
            n = (n ?? "").Replace(" ", "").Trim();
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            var alias = n.ToLowerInvariant() switch { "up" => "UpArrow", "down" => "DownArrow", "left" => "LeftArrow", "right" => "RightArrow", "enter" => "Return", "esc" => "Escape", "ctrl" or "leftctrl" => "LeftControl", "shift" => "LeftShift", _ => n };
            return Enum.TryParse<KeyCode>(alias, true, out var k) ? k : null;
        }
        public static bool GetKey(KeyCode key) => held.ContainsKey(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// An unknown key name gives false here, whereas Unity throws an ArgumentException.
        /// </summary>
        public static bool GetKey(string name) => Parse(name) is KeyCode k && GetKey(k);
        public static bool GetKeyDown(string name) => Parse(name) is KeyCode k && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Parse(name) is KeyCode k && GetKeyUp(k);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// The three button queries always give false here, whereas Unity reads the buttons defined
        /// in the Input Manager and throws for names it does not know.
        /// </summary>
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        // The default Input Manager axes: Horizontal A/D and arrows, Vertical W/S and arrows, Mouse X/Y the pointer's delta (sensitivity 0.1); unsmoothed.
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f),
            "Vertical" => (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f),
            "Mouse X" => mouseDelta.x * 0.1f,
            "Mouse Y" => mouseDelta.y * 0.1f,
            _ => 0f
        };
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        /// <summary>
        /// This stub has no text input, scroll wheel or touches, so these values are fixed at empty
        /// and zero.
        /// </summary>
        public static string inputString => "";
        public static Vector3 mousePosition => pointer;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static int touchCount => 0;
    }
}
