// Stand-in for UnityEngine.Rendering (SRP core): Volume, VolumeProfile, VolumeComponent, VolumeParameter, RenderPipelineAsset, LightShadowResolution, DebugUI.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering
{
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public abstract class RenderPipelineAsset : ScriptableObject { }

    public class DebugUI { public class Table { } }

    public abstract class VolumeParameter
    {
        public bool overrideState;
        internal VolumeParameter Copy() => (VolumeParameter)MemberwiseClone();
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;
        public VolumeParameter() { }
        public VolumeParameter(T value, bool overrideState = false) { m_Value = value; this.overrideState = overrideState; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        public void Override(T x) { overrideState = true; value = x; }
        public override string ToString() => $"{value} ({overrideState})";
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
        public virtual bool IsActive() => active;

        // What instantiating the profile does to each override: a copy named "<Type>(Clone)" with its own parameters.
        internal VolumeComponent Copy()
        {
            var c = (VolumeComponent)CreateInstance(GetType());
            for (var t = GetType(); t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    f.SetValue(c, f.GetValue(this) is VolumeParameter p ? p.Copy() : f.GetValue(this));
            c.name = name + "(Clone)";
            return c;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// overrides is ignored here; in Unity, Add sets every parameter's overrideState of the new
        /// component to that value.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (components.Exists(c => c.GetType() == typeof(T))) throw new InvalidOperationException("Component already exists in the volume");
            var comp = CreateInstance<T>();
            comp.name = typeof(T).Name;
            components.Add(comp);
            return comp;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.Find(c => c.GetType() == typeof(T));
            return component != null;
        }
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public float weight = 1f, priority;
        public VolumeProfile sharedProfile;
        VolumeProfile instance;

        // As in Unity: reading profile makes (once) this volume's own copy of the shared profile.
        public VolumeProfile profile
        {
            get
            {
                if (instance == null)
                {
                    instance = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null) { instance.name = sharedProfile.name + "(Clone)"; foreach (var c in sharedProfile.components) instance.components.Add(c.Copy()); }
                }
                return instance;
            }
            set => instance = value;
        }
    }
}
