// Stand-in for UnityEngine (AnimationModule): Animator (keeps parameters and the played state; plays its controller's clips and
// fires their events), controllers, clips with their events, curves and gradients.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public class AnimationClip : Object
    {
        [SerializeField] float m_Length;
        public float length { get => m_Length; set => m_Length = value; }
        public float frameRate { get; set; } = 60;
        public bool isLooping { get; set; }
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];
        /// <summary>
        /// The getter hands out the stored array itself, unlike Unity, which returns a copy, so
        /// writing into it changes the clip's events here.
        /// </summary>
        public AnimationEvent[] events { get => m_Events; set => m_Events = (value ?? new AnimationEvent[0]).OrderBy(e => e.time).ToArray(); }
        public void AddEvent(AnimationEvent evt) => events = m_Events.Append(evt).ToArray();
    }

    // At its time in the clip, the function of that name is called with the parameter its argument's type takes.
    [Serializable]
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        internal object Parameter(Type t) => t == typeof(int) ? intParameter : t == typeof(float) ? floatParameter : t == typeof(string) ? stringParameter
            : typeof(Object).IsAssignableFrom(t) ? objectReferenceParameter : this;
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];
        public AnimationClip[] animationClips { get => m_Clips; set => m_Clips = value ?? new AnimationClip[0]; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash; internal float len, norm, spd;
        /// <summary>
        /// All three name hashes are the one hash given to Play, unlike Unity, where fullPathHash
        /// hashes the layer-qualified path and shortNameHash the bare state name.
        /// </summary>
        public int fullPathHash => hash;
        public int shortNameHash => hash;
        public int nameHash => hash;
        public float normalizedTime => norm;
        public float length => len;
        public float speed => spd;
        public float speedMultiplier => 1f;
        /// <summary>
        /// loop is always false, speedMultiplier always 1 and IsTag always false here, unlike
        /// Unity, which reports them from the state.
        /// </summary>
        public bool loop => false;
        public int tagHash => 0;
        public bool IsName(string name) => Animator.StringToHash(name) == hash || (name.Contains('.') && Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == hash);
        public bool IsTag(string tag) => false;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // A Behaviour in Unity; a MonoBehaviour here so that the frame loop sends it Update. Keeps parameter values by hash (name or
    // StringToHash), and the state last played per layer. Enabled, it plays its controller's first clip from the start (a trigger
    // of a clip's name plays that clip), moved on each frame by deltaTime × speed; each event the clip passes calls its function
    // on the MonoBehaviours of the Animator's GameObject. With no controller or no clips nothing plays.
    public class Animator : MonoBehaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1;
        [NonSerialized] readonly Dictionary<int, object> values = new();
        [NonSerialized] readonly Dictionary<int, (int hash, float time)> states = new();
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;
        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool applyRootMotion { get; set; }
        public bool isInitialized => m_Controller != null;

        // CRC-32 of the name, as Unity's hashes are.
        static readonly uint[] Crc = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();
        public static int StringToHash(string name)
        {
            uint c = 0xFFFFFFFFu; foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) c = Crc[(c ^ b) & 0xFF] ^ (c >> 8);
            return (int)(c ^ 0xFFFFFFFFu);
        }
        T Get<T>(int id) => values.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool v) => values[StringToHash(name)] = v;
        public void SetBool(int id, bool v) => values[id] = v;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float v) => values[StringToHash(name)] = v;
        public void SetFloat(int id, float v) => values[id] = v;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int v) => values[StringToHash(name)] = v;
        public void SetInteger(int id, int v) => values[id] = v;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        // A trigger stays set until reset (no state machine consumes it here).
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { values[id] = true; if (m_Controller?.animationClips.FirstOrDefault(c => StringToHash(c.name) == id) is { } c) PlayClip(c); }
        public void ResetTrigger(string name) => values[StringToHash(name)] = false;
        public void ResetTrigger(int id) => values[id] = false;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// Only records the state hash and normalized time for the layer (-1 goes to layer 0);
        /// unlike Unity, no clip starts and the recorded time never advances.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => states[Math.Max(0, layer)] = (stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime);
        /// <summary>
        /// duration is ignored: the state changes at once and IsInTransition stays false, unlike
        /// Unity's blended transition.
        /// </summary>
        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);
        /// <summary>
        /// length is always 1 and normalizedTime is whatever Play was given, unlike Unity, where
        /// both come from the playing clip.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => states.TryGetValue(layer, out var s) ? new AnimatorStateInfo { hash = s.hash, norm = s.time, len = 1, spd = m_Speed } : new AnimatorStateInfo { len = 1, spd = m_Speed };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;
        public bool IsInTransition(int layer) => false;
        public void Rebind() { values.Clear(); states.Clear(); }
        void OnEnable() => PlayClip(m_Controller?.animationClips.FirstOrDefault());
        void PlayClip(AnimationClip c) { clip = c; clipTime = 0; }
        void Update() => Update(Time.deltaTime);
        public void Update(float deltaTime)
        {
            if (clip == null) return;
            // clipTime grows without bound and the clip's length and isLooping are unused, so each
            // event fires at most once after PlayClip, unlike Unity, which fires a looping clip's
            // events on every loop; a negative speed fires none.
            float from = clipTime; clipTime += deltaTime * m_Speed;
            foreach (var e in clip.events.Where(e => e.time >= from && e.time < clipTime).ToArray())
                foreach (var mb in GetComponents<MonoBehaviour>())
                    if ((Messages.Find(mb.GetType(), e.functionName, 1) ?? Messages.Find(mb.GetType(), e.functionName)) is { } m)
                        Messages.Send(mb, m, m.GetParameters().Select(p => e.Parameter(p.ParameterType)).ToArray());
        }
    }


    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;
        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = m_OutTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    // Keys sorted by time; Hermite between keys, clamped outside them.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToList(); }
        public Keyframe[] keys { get => m_Keys.ToArray(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }
        public Keyframe this[int i] => m_Keys[i];
        public int length => m_Keys.Count;
        public static AnimationCurve Constant(float t0, float t1, float v) => new(new Keyframe(t0, v), new Keyframe(t1, v));
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        { float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0); return new(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0)); }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public int AddKey(float time, float value)
        {
            if (m_Keys.Any(k => k.time == time)) return -1;
            int i = AddKey(new Keyframe(time, value));
            for (int j = Math.Max(0, i - 1); j <= Math.Min(m_Keys.Count - 1, i + 1); j++) SmoothTangents(j, 0);
            return i;
        }
        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            int i = m_Keys.FindIndex(k => k.time > key.time); if (i < 0) i = m_Keys.Count;
            m_Keys.Insert(i, key); return i;
        }
        public int MoveKey(int index, Keyframe key) { m_Keys.RemoveAt(index); return AddKey(key); }
        public void RemoveKey(int index) => m_Keys.RemoveAt(index);
        public void ClearKeys() => m_Keys.Clear();
        public void SmoothTangents(int index, float weight)
        {
            var k = m_Keys[index];
            // weight is ignored here, unlike Unity, which uses it; the tangent is the slope
            // between the neighbouring keys, or to the single adjacent key at an end, or 0 for a
            // lone key.
            float s = index > 0 && index < m_Keys.Count - 1 ? Slope(index - 1, index + 1) : m_Keys.Count > 1 ? (index == 0 ? Slope(0, 1) : Slope(index - 1, index)) : 0;
            k.inTangent = k.outTangent = s; m_Keys[index] = k;
        }
        float Slope(int a, int b) { float dt = m_Keys[b].time - m_Keys[a].time; return dt == 0 ? 0 : (m_Keys[b].value - m_Keys[a].value) / dt; }
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[^1].time) return m_Keys[^1].value;
            int i = m_Keys.FindIndex(k => k.time > time) - 1;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1]; float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    public enum GradientMode { Blend = 0, Fixed = 1 }
    [Serializable] public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable] public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_Color = { new(Color.white, 0), new(Color.white, 1) };
        [SerializeField] GradientAlphaKey[] m_Alpha = { new(1, 0), new(1, 1) };
        /// <summary>
        /// Both key getters return the stored arrays, unlike Unity, which returns copies, so edits
        /// to them change this gradient without SetKeys.
        /// </summary>
        public GradientColorKey[] colorKeys { get => m_Color; set => m_Color = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => m_Alpha; set => m_Alpha = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray(); }
        public GradientMode mode { get; set; }
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        static T Sample<T>(IList<float> times, IList<T> vals, float t, Func<T, T, float, T> lerp, bool fixedMode)
        {
            if (vals.Count == 0) return default;
            if (t <= times[0]) return vals[0];
            for (int i = 1; i < vals.Count; i++)
                if (t <= times[i]) return fixedMode ? vals[i] : lerp(vals[i - 1], vals[i], (t - times[i - 1]) / Math.Max(1e-6f, times[i] - times[i - 1]));
            return vals[vals.Count - 1];
        }
        public Color Evaluate(float time)
        {
            var c = Sample(m_Color.Select(k => k.time).ToList(), m_Color.Select(k => k.color).ToList(), time, Color.Lerp, mode == GradientMode.Fixed);
            c.a = Sample(m_Alpha.Select(k => k.time).ToList(), m_Alpha.Select(k => k.alpha).ToList(), time, Mathf.Lerp, mode == GradientMode.Fixed);
            return c;
        }
    }
}
