// Stand-in for UnityEngine.InputSystem (actions): InputActionAsset read from .inputactions JSON, maps, actions with started/performed/canceled, bindings and overrides.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public struct InputBinding
    {
        [Flags] public enum DisplayStringOptions { DontUseShortDisplayNames = 1, DontOmitDevice = 2, DontIncludeInteractions = 4, IgnoreBindingOverrides = 8 }
        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        { this.path = path; this.action = action; this.groups = groups; this.processors = processors; this.interactions = interactions; this.name = name; id = Guid.NewGuid(); overridePath = null; isComposite = isPartOfComposite = false; }
        public Guid id { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string processors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }
        public string effectivePath => overridePath ?? path;
        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };
        internal bool Matches(InputBinding b) =>
            (path == null || string.Equals(path, b.effectivePath, StringComparison.OrdinalIgnoreCase))
            && (action == null || string.Equals(action, b.action, StringComparison.OrdinalIgnoreCase))
            && (name == null || string.Equals(name, b.name, StringComparison.OrdinalIgnoreCase))
            && (id == Guid.Empty || id == b.id)
            && (groups == null || (b.groups ?? "").Split(';').Contains(groups, StringComparer.OrdinalIgnoreCase));
        public override string ToString() => $"{action}:{effectivePath}";
    }

    public struct InputControlScheme
    {
        public InputControlScheme(string name, string bindingGroup = null) { this.name = name; this.bindingGroup = bindingGroup ?? name; }
        public string name { get; }
        public string bindingGroup { get; }
    }

    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        ReadOnlyArray<InputDevice>? devices { get; set; }
        ReadOnlyArray<InputControlScheme> controlSchemes { get; }
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
        int FindBinding(InputBinding mask, out InputAction action);
    }

    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction m_Action; internal InputActionPhase m_Phase; internal object m_Value; internal InputControl m_Control;
            public InputAction action => m_Action;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;
            public InputControl control => m_Control;
            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
            public bool ReadValueAsButton() => m_Value is float f ? f >= 0.5f : m_Value is bool b && b;
        }

        object m_Value; InputControl m_Control; int m_PerformedFrame = -1;

        internal InputAction(InputActionMap map, string name, InputActionType type, Guid id, string expectedControlType)
        { actionMap = map; this.name = name; this.type = type; this.id = id; this.expectedControlType = expectedControlType; }

        public string name { get; }
        public InputActionType type { get; }
        public Guid id { get; }
        public string expectedControlType { get; }
        public InputActionMap actionMap { get; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; }
        public bool triggered => WasPressedThisFrame();
        public event Action<CallbackContext> started, performed, canceled;

        internal List<InputBinding> bindingList => actionMap.m_Bindings;
        internal bool Owns(InputBinding b) => string.Equals(b.action, name, StringComparison.OrdinalIgnoreCase) || b.action == id.ToString() || b.action == id.ToString("B");
        internal IEnumerable<int> bindingIndices => Enumerable.Range(0, bindingList.Count).Where(i => Owns(bindingList[i]));
        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(bindingIndices.Select(i => bindingList[i]).ToArray());
        internal bool live => actionMap.asset is null || actionMap.asset != null;

        public void Enable()
        {
            InputSystem.Hook();
            if (enabled) return;
            enabled = true; phase = InputActionPhase.Waiting;
            InputSystem.s_Enabled.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Release();
            enabled = false; phase = InputActionPhase.Disabled;
            InputSystem.s_Enabled.Remove(this);
            InputSystem.s_Pending.RemoveAll(p => p.action == this);
        }

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(m_Value);
        public bool IsPressed() => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public bool WasPressedThisFrame() => m_PerformedFrame == Time.frameCount;
        public override string ToString() => $"{actionMap.name}/{name}";

        // In Unity these are InputActionRebindingExtensions methods; here on the action, as a caller without that namespace's using expects.
        public string GetBindingDisplayString(InputBinding.DisplayStringOptions options = default, string group = null)
        {
            var list = bindingList; var shown = new List<string>();
            foreach (int i in bindingIndices)
                if (!list[i].isPartOfComposite && (group == null || InputBinding.MaskByGroup(group).Matches(list[i]))) shown.Add(GetBindingDisplayString(bindingIndices.TakeWhile(j => j != i).Count(), options));
            return string.Join(" | ", shown.Where(s => s.Length > 0));
        }

        public string GetBindingDisplayString(int bindingIndex, InputBinding.DisplayStringOptions options = default)
        {
            var list = bindingList; int i = bindingIndices.ElementAt(bindingIndex);
            var b = list[i];
            string Path(InputBinding x) => (options & InputBinding.DisplayStringOptions.IgnoreBindingOverrides) != 0 ? x.path : x.effectivePath;
            if (!b.isComposite) return ControlDisplayName(Path(b));
            var parts = new List<InputBinding>();
            for (int j = i + 1; j < list.Count && list[j].isPartOfComposite; j++) parts.Add(list[j]);
            string Part(string n) => string.Join("/", parts.Where(p => string.Equals(p.name, n, StringComparison.OrdinalIgnoreCase)).Select(p => ControlDisplayName(Path(p))));
            var kind = (b.path ?? "").Split('(')[0].ToLowerInvariant();
            if (kind == "2dvector" || kind == "dpad") return string.Join("/", new[] { Part("up"), Part("left"), Part("down"), Part("right") }.Where(x => x.Length > 0));
            if (kind.Contains("modifier")) return string.Join("+", parts.Where(p => (p.name ?? "").StartsWith("modifier", StringComparison.OrdinalIgnoreCase)).Concat(parts.Where(p => !(p.name ?? "").StartsWith("modifier", StringComparison.OrdinalIgnoreCase))).Select(p => ControlDisplayName(Path(p))));
            return string.Join("/", parts.Select(p => ControlDisplayName(Path(p))));
        }

        // "<Keyboard>/m" → "M", "<Keyboard>/leftShift" → "Left Shift", "<Mouse>/rightButton" → "RMB".
        static string ControlDisplayName(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            var c = path.Substring(path.LastIndexOf('/') + 1);
            // These short names are returned even when DontUseShortDisplayNames is set, which in
            // Unity gives long names such as Right Button; all names here come from the path text,
            // not from the device layout's display names.
            switch (c) { case "leftButton": return "LMB"; case "rightButton": return "RMB"; case "middleButton": return "MMB"; }
            if (c.Length == 1) return c.ToUpperInvariant();
            var words = System.Text.RegularExpressions.Regex.Replace(c, "(?<=[a-z0-9])(?=[A-Z])", " ");
            return string.Join(" ", words.Split(' ').Select(w => w.Length > 0 ? char.ToUpperInvariant(w[0]) + w.Substring(1) : w));
        }

        /// <summary>
        /// A value of another type goes through Convert.ChangeType when both types are
        /// IConvertible, else default is returned, so ReadValue&lt;Vector2&gt;() on a plain
        /// button's 1f gives Vector2.zero; Unity instead throws InvalidOperationException when
        /// TValue does not fit the control's value type.
        /// </summary>
        internal static TValue Convert<TValue>(object value) where TValue : struct =>
            value is TValue t ? t : value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(TValue)) ? (TValue)System.Convert.ChangeType(value, typeof(TValue)) : default;

        static string Strip(string p) { int i = p.IndexOf('('); return (i < 0 ? p : p.Substring(0, i)).Trim().ToLowerInvariant(); }

        // Does this control path ("<Keyboard>/escape", "/Mouse/rightButton") name the pressed control?
        internal static bool PathMatches(string path, string device, string control)
        {
            if (string.IsNullOrEmpty(path)) return false;
            var p = path.Trim().ToLowerInvariant();
            int slash = p.IndexOf('/', 1);
            if (slash < 0) return false;
            string dev = p.Substring(0, slash).Trim('<', '>', '/'), ctl = p.Substring(slash + 1);
            // Pointer press maps only to the mouse's left button here, where Unity's Pointer
            // layout also covers pen and touchscreen presses.
            if (dev == "pointer" && ctl == "press") { dev = "mouse"; ctl = "leftbutton"; }
            return (dev == device || dev == "*") && (ctl == control || dev == "keyboard" && ctl == "anykey" && device == "keyboard");
        }

        static bool Held(string path)
        {
            var p = (path ?? "").Trim().ToLowerInvariant(); int slash = p.IndexOf('/', 1);
            if (slash < 0) return false;
            var ctl = p.Substring(slash + 1);
            return PathMatches(path, "keyboard", ctl) && InputSystem.IsHeld("keyboard", ctl) || PathMatches(path, "mouse", ctl) && InputSystem.IsHeld("mouse", ctl);
        }

        // The value this binding gives for the pressed control, or null when it does not respond to it.
        object ValueFor(List<InputBinding> list, int index, string device, string control)
        {
            var b = list[index];
            // The binding's processors and interactions are ignored: the value is the raw part
            // value, and a Hold or Tap interaction does not delay or change performed as it would
            // in Unity.
            if (b.isComposite || !PathMatches(b.effectivePath, device, control)) return null;
            if (!b.isPartOfComposite) return 1f;
            int c = index; while (c > 0 && !list[c].isComposite) c--;
            var parts = new List<InputBinding>();
            for (int i = c + 1; i < list.Count && list[i].isPartOfComposite; i++) parts.Add(list[i]);
            string part = (b.name ?? "").ToLowerInvariant();
            switch (Strip(list[c].path ?? ""))
            {
                case "2dvector": case "dpad":
                    return part switch { "up" => Vector2.up, "down" => Vector2.down, "left" => Vector2.left, "right" => Vector2.right, _ => (object)Vector2.zero };
                case "3dvector":
                    return part switch { "up" => Vector3.up, "down" => Vector3.down, "left" => Vector3.left, "right" => Vector3.right, "forward" => Vector3.forward, "backward" => Vector3.back, _ => (object)Vector3.zero };
                case "1daxis": case "axis":
                    return part == "negative" ? -1f : part == "positive" ? 1f : (object)0f;
                default: // button/binding with one or two modifiers: every other part must be down this frame too
                    return parts.All(x => x.name == b.name && x.effectivePath == b.effectivePath || Held(x.effectivePath)) ? 1f : null;
            }
        }

        internal void Press(string device, string control)
        {
            // Once pressed, the action takes no new value until it is released, and each composite
            // part gives only its own direction. Holding the up and right parts therefore reads
            // Vector2.up or Vector2.right alone, not the combined, normalized diagonal a Unity 2D
            // vector composite returns.
            if (!enabled || !live || IsPressed()) return;
            var list = bindingList;
            foreach (int i in bindingIndices)
            {
                var value = ValueFor(list, i, device, control);
                if (value == null) continue;
                m_Value = value;
                m_Control = new ButtonControl(control, device == "mouse" ? Mouse.current : Keyboard.current);
                if (type != InputActionType.PassThrough) Fire(started, InputActionPhase.Started);
                if (!enabled) return;
                m_PerformedFrame = Time.frameCount;
                Fire(performed, InputActionPhase.Performed);
                if (enabled) InputSystem.s_Pending.Add((this, Input.raisingUntil));
                return;
            }
        }

        internal void Release()
        {
            if (!IsPressed()) return;
            m_Value = null;
            if (type == InputActionType.PassThrough) Fire(performed, InputActionPhase.Performed); else Fire(canceled, InputActionPhase.Canceled);
            if (enabled) phase = InputActionPhase.Waiting;
        }

        void Fire(Action<CallbackContext> handlers, InputActionPhase newPhase)
        {
            phase = newPhase;
            if (handlers == null) return;
            var ctx = new CallbackContext { m_Action = this, m_Phase = newPhase, m_Value = m_Value, m_Control = m_Control };
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
                try { h(ctx); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        public InputActionMap(string name = null) { this.name = name; id = Guid.NewGuid(); }
        public string name { get; }
        public Guid id { get; internal set; }
        public InputActionAsset asset { get; internal set; }
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions.ToArray());
        public bool enabled => m_Actions.Any(a => a.enabled);
        /// <summary>
        /// The mask and device list are only stored: Press still looks at every binding of the
        /// action, where Unity uses only the bindings the mask and devices allow.
        /// </summary>
        public InputBinding? bindingMask { get; set; }
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        public ReadOnlyArray<InputControlScheme> controlSchemes => asset != null ? asset.controlSchemes : default;
        public IEnumerable<InputBinding> bindings => m_Bindings;
        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }
        public bool Contains(InputAction action) => action != null && action.actionMap == this;
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var found = m_Actions.FirstOrDefault(a => IdOrName(actionNameOrId, a.name, a.id));
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }
        public int FindBinding(InputBinding mask, out InputAction action)
        {
            for (int i = 0; i < m_Bindings.Count; i++)
                if (mask.Matches(m_Bindings[i])) { var b = m_Bindings[i]; action = m_Actions.FirstOrDefault(a => a.Owns(b)); return i; }
            action = null; return -1;
        }
        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => asset != null ? $"{asset.name}:{name}" : name;
        internal static bool IdOrName(string key, string name, Guid id) =>
            string.Equals(key, name, StringComparison.OrdinalIgnoreCase) || Guid.TryParse(key, out var g) && g == id;
    }

    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        readonly List<InputActionMap> m_Maps = new List<InputActionMap>();
        readonly List<InputControlScheme> m_Schemes = new List<InputControlScheme>();
        public ReadOnlyArray<InputActionMap> actionMaps => new ReadOnlyArray<InputActionMap>(m_Maps.ToArray());
        public ReadOnlyArray<InputControlScheme> controlSchemes => new ReadOnlyArray<InputControlScheme>(m_Schemes.ToArray());
        /// <summary>
        /// As on the map, these are only stored and never narrow which bindings respond, unlike
        /// Unity.
        /// </summary>
        public InputBinding? bindingMask { get; set; }
        public ReadOnlyArray<InputDevice>? devices { get; set; }
        public bool enabled => m_Maps.Any(m => m.enabled);
        public IEnumerable<InputBinding> bindings => m_Maps.SelectMany(m => m.m_Bindings);

        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            foreach (JObject m in root["maps"] ?? new JArray())
            {
                var map = new InputActionMap((string)m["name"]) { asset = asset };
                if (Guid.TryParse((string)m["id"], out var mapId)) map.id = mapId;
                foreach (JObject a in m["actions"] ?? new JArray())
                {
                    Enum.TryParse((string)a["type"] ?? "Value", true, out InputActionType type);
                    Guid.TryParse((string)a["id"], out var id);
                    map.m_Actions.Add(new InputAction(map, (string)a["name"], type, id == Guid.Empty ? Guid.NewGuid() : id, (string)a["expectedControlType"]));
                }
                foreach (JObject b in m["bindings"] ?? new JArray())
                {
                    Guid.TryParse((string)b["id"], out var id);
                    map.m_Bindings.Add(new InputBinding((string)b["path"], (string)b["action"], (string)b["groups"], (string)b["processors"], (string)b["interactions"], (string)b["name"])
                    { id = id == Guid.Empty ? Guid.NewGuid() : id, isComposite = (bool?)b["isComposite"] ?? false, isPartOfComposite = (bool?)b["isPartOfComposite"] ?? false });
                }
                asset.m_Maps.Add(map);
            }
            foreach (JObject s in root["controlSchemes"] ?? new JArray())
                asset.m_Schemes.Add(new InputControlScheme((string)s["name"], (string)s["bindingGroup"]));
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var found = m_Maps.FirstOrDefault(m => InputActionMap.IdOrName(nameOrId, m.name, m.id));
            if (found == null && throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            return found;
        }
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            int slash = actionNameOrId.IndexOf('/');
            var found = slash > 0 ? FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1))
                : m_Maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(a => a != null);
            if (found == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            return found;
        }
        public int FindBinding(InputBinding mask, out InputAction action)
        {
            int offset = 0;
            foreach (var m in m_Maps) { int i = m.FindBinding(mask, out action); if (i >= 0) return offset + i; offset += m.m_Bindings.Count; }
            action = null; return -1;
        }
        public int FindControlSchemeIndex(string name) => m_Schemes.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
        public bool Contains(InputAction action) => action?.actionMap?.asset == this;
        public void Enable() { foreach (var m in m_Maps) m.Enable(); }
        public void Disable() { foreach (var m in m_Maps) m.Disable(); }
        public IEnumerator<InputAction> GetEnumerator() => m_Maps.SelectMany(m => m.m_Actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class InputActionRebindingExtensions
    {
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        { var list = action.bindingList; int i = action.bindingIndices.ElementAt(bindingIndex); var b = list[i]; b.overridePath = path; list[i] = b; }
        public static void RemoveAllBindingOverrides(this InputAction action)
        { var list = action.bindingList; foreach (int i in action.bindingIndices.ToList()) { var b = list[i]; b.overridePath = null; list[i] = b; } }
        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions) { foreach (var a in actions) a.RemoveAllBindingOverrides(); }

        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var entries = new JArray();
            foreach (var a in actions)
                foreach (var b in a.bindings)
                    if (b.overridePath != null)
                        entries.Add(new JObject { ["action"] = a.ToString(), ["id"] = b.id.ToString(), ["path"] = b.overridePath, ["interactions"] = "", ["processors"] = "" });
            return new JObject { ["bindings"] = entries }.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting) actions.RemoveAllBindingOverrides();
            if (string.IsNullOrEmpty(json)) return;
            foreach (JObject e in JObject.Parse(json)["bindings"] ?? new JArray())
            {
                Guid.TryParse((string)e["id"], out var id);
                foreach (var a in actions)
                {
                    var list = a.bindingList;
                    foreach (int i in a.bindingIndices.ToList())
                        if (list[i].id == id) { var b = list[i]; b.overridePath = (string)e["path"]; list[i] = b; }
                }
            }
        }
    }
}
