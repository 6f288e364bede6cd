// Stand-in for UnityEngine.InputSystem (devices and controls): Keyboard/Mouse fed by the keys the player presses (Engine.KeyPressed), no gamepads; InputSystem, PlayerInput, InputSystemUIInputModule.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;
        public ReadOnlyArray(TValue[] array) { m_Array = array; }
        public int Count => m_Array?.Length ?? 0;
        public TValue this[int index] => m_Array[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? Array.Empty<TValue>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        public ButtonControl(string name, InputDevice device) : base(name, device) { }
        public bool isPressed => InputSystem.IsHeld(device?.name, name);
        public override float ReadValue() => isPressed ? 1f : 0f;
    }

    public class Vector2Control : InputControl<Vector2>
    {
        readonly Func<Vector2> m_Read;
        public Vector2Control(string name, InputDevice device, Func<Vector2> read) : base(name, device) { m_Read = read; }
        public override Vector2 ReadValue() => m_Read();
    }
}

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        protected InputControl(string name, InputDevice device) { this.name = name; this.device = device ?? this as InputDevice; }
        public string name { get; }
        public InputDevice device { get; }
        public string path => device == this ? "/" + name : device.path + "/" + name;
        public override string ToString() => path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        protected InputControl(string name, InputDevice device) : base(name, device) { }
        public abstract TValue ReadValue();
    }

    public class InputDevice : InputControl
    {
        static int s_NextId;
        public InputDevice(string name) : base(name, null) { deviceId = ++s_NextId; }
        public int deviceId { get; }
        public bool enabled { get; internal set; } = true;
    }

    public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected, Enabled, Disabled }

    public class Keyboard : InputDevice
    {
        static readonly Keyboard s_Current = new Keyboard();
        Keyboard() : base("Keyboard") { }
        public static Keyboard current { get { InputSystem.Hook(); return s_Current; } }
    }

    public class Pointer : InputDevice
    {
        protected Pointer(string name) : base(name)
        {
            position = new Vector2Control("position", this, () => (Vector2)Input.mousePosition);
            delta = new Vector2Control("delta", this, () => Input.mouseDelta);
        }
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
    }

    public class Mouse : Pointer
    {
        static readonly Mouse s_Current = new Mouse();
        Mouse() : base("Mouse") { rightButton = new ButtonControl("rightButton", this); }
        public static Mouse current { get { InputSystem.Hook(); return s_Current; } }
        public ButtonControl rightButton { get; }
    }

    public class Gamepad : InputDevice
    {
        Gamepad() : base("Gamepad") { }
        /// <summary>
        /// Unlike Unity's Gamepad.all, which lists the connected gamepads, this is always empty,
        /// and Gamepad.current is not defined.
        /// </summary>
        public static ReadOnlyArray<Gamepad> all => new ReadOnlyArray<Gamepad>(Array.Empty<Gamepad>());
    }

    public static class InputSystem
    {
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(new InputDevice[] { Keyboard.current, Mouse.current });
        /// <summary>
        /// keepSendingEvents is ignored here; this only flips enabled and raises Disabled once, and
        /// OnKey then drops that device's keys.
        /// </summary>
        public static void DisableDevice(InputDevice device, bool keepSendingEvents = false)
        { if (!device.enabled) return; device.enabled = false; onDeviceChange?.Invoke(device, InputDeviceChange.Disabled); }
        public static void EnableDevice(InputDevice device)
        { if (device.enabled) return; device.enabled = true; onDeviceChange?.Invoke(device, InputDeviceChange.Enabled); }

        // The stand-in's key feed: a key pressed through Engine.PressKey is down for that frame (through Engine.HoldKey, for
        // the frames it is held); enabled actions bound to it get started+performed then, and canceled in the frame after.
        static readonly Dictionary<string, int> s_Down = new Dictionary<string, int>();
        internal static readonly List<InputAction> s_Enabled = new List<InputAction>();
        internal static readonly List<(InputAction action, int frame)> s_Pending = new List<(InputAction, int)>();
        static Runner s_Runner;

        internal static void Hook()
        {
            Engine.KeyPressed -= OnKey; Engine.KeyPressed += OnKey;
            if ((object)s_Runner != null && s_Runner == null) { s_Runner = null; s_Down.Clear(); s_Pending.Clear(); s_Enabled.RemoveAll(a => !a.live); } // after Engine.Reset
        }
        internal static bool IsHeld(string device, string control) =>
            device != null && s_Down.TryGetValue((device + "/" + control).ToLowerInvariant(), out int f) && f >= Time.frameCount;

        static void OnKey(string keyName)
        {
            Hook();
            if (s_Runner == null)
            {
                var go = new GameObject("InputSystem (stand-in)") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<Runner>();
            }
            Release();
            var (device, control) = PathOf(keyName);
            if (device == "keyboard" && !Keyboard.current.enabled || device == "mouse" && !Mouse.current.enabled) return;
            s_Down[device + "/" + control] = Input.raisingUntil;
            foreach (var action in s_Enabled.ToArray()) action.Press(device, control);
        }

        internal static void Release()
        {
            int frame = Time.frameCount;
            foreach (var p in s_Pending.ToArray())
                if (p.frame < frame) { s_Pending.Remove(p); p.action.Release(); }
        }

        // KeyCode name ("Escape", "A", "Alpha1", "Mouse1", "F1"…) to the Input System's control path ("keyboard", "escape").
        internal static (string device, string control) PathOf(string key)
        {
            switch (key)
            {
                case "Mouse0": return ("mouse", "leftbutton");
                case "Mouse1": return ("mouse", "rightbutton");
                case "Mouse2": return ("mouse", "middlebutton");
                case "Return": return ("keyboard", "enter");
                case "LeftControl": return ("keyboard", "leftctrl");
                case "RightControl": return ("keyboard", "rightctrl");
                case "LeftCommand": case "LeftWindows": case "LeftApple": return ("keyboard", "leftmeta");
                case "Print": return ("keyboard", "printscreen");
            }
            // Examples: "Alpha1" gives ("keyboard", "1"), "Keypad5" gives ("keyboard", "numpad5"),
            // "Space" gives ("keyboard", "space").
            if (key.StartsWith("Alpha") && key.Length == 6) return ("keyboard", key.Substring(5));
            if (key.StartsWith("Keypad")) return ("keyboard", "numpad" + key.Substring(6).ToLowerInvariant());
            return ("keyboard", key.ToLowerInvariant());
        }

        sealed class Runner : MonoBehaviour { void Update() => Release(); }
    }

    public class PlayerInput : MonoBehaviour
    {
        public UI.InputSystemUIInputModule uiInputModule { get; set; }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        /// <summary>
        /// Always returns an empty RaycastResult, unlike Unity, which returns the last raycast hit
        /// for that pointer or touch.
        /// </summary>
        public RaycastResult GetLastRaycastResult(int pointerOrTouchId) => default;
    }
}
