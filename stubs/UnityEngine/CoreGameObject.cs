// Stand-in for UnityEngine (core): GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal readonly Transform tr;
        internal bool activeSelfFlag = true, isAsset;
        internal SceneInfo sceneInfo;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            objName = name ?? "";
            // Every new object gets a RectTransform here, so a lookup for RectTransform finds one
            // on every object, while Unity gives a plain Transform unless a RectTransform is
            // added.
            tr = new RectTransform { go = this };
            components.Add(tr);
            Core.RegisterGameObject(this);
        }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy { get { for (var t = tr; t is not null; t = t.par) if (!t.go.activeSelfFlag) return false; return !destroyed; } }
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value) => Core.SetActive(this, value);
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene => new(tr.root.go.sceneInfo?.handle ?? 0);
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)Core.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Core.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) { foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component is not null; }
        public T[] GetComponents<T>() => Core.Own(this, typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => Core.Own(this, type).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Core.Own(this, typeof(T)).Cast<T>()); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => Core.InChildren(this, type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Core.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Core.InChildren(this, typeof(T), includeInactive).Cast<T>()); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Core.InChildren(this, type, includeInactive).ToArray();
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive) => Core.InParent(this, type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Core.InParent(this, typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Core.InParent(this, typeof(T), includeInactive).Cast<T>()); }

        public static GameObject Find(string name) => Core.objects.FirstOrDefault(g => Alive(g) && g.activeInHierarchy && Core.PathMatches(g, name));
        public static GameObject[] FindGameObjectsWithTag(string tag) => Core.objects.Where(g => Alive(g) && g.activeInHierarchy && g.tag == tag).ToArray();
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => Core.objects.FirstOrDefault(g => Alive(g) && g.activeInHierarchy && g.tag == tag);
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // The MeshFilter gets no mesh here, while Unity assigns the built-in shape. A Cylinder
            // gets a MeshCollider here, while Unity gives it a CapsuleCollider. Any component type
            // that the UnityEngine assembly lacks is skipped without notice.
            foreach (var n in new[] { "MeshFilter", "MeshRenderer", type == PrimitiveType.Sphere ? "SphereCollider" : type == PrimitiveType.Capsule ? "CapsuleCollider" : type == PrimitiveType.Cube ? "BoxCollider" : "MeshCollider" })
                if (typeof(Object).Assembly.GetType("UnityEngine." + n) is Type t) go.AddComponent(t);
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => go.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => go.GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive) => go.GetComponentInParent(type, includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => go.GetComponentsInParent(includeInactive, results);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => Core.SetEnabled(this, value); }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy && (this is not MonoBehaviour mb || mb.onEnabled);
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled, held;
        internal Messages msgs;
        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            return Scheduler.Start(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, c => c == routine);
        public void StopCoroutine(string methodName) => Scheduler.Stop(this, c => c.method == methodName);
        public void StopAllCoroutines() => Scheduler.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Scheduler.Invoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Scheduler.Invoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Scheduler.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName ?? "");
        public bool IsInvoking() => Scheduler.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Scheduler.IsInvoking(this, methodName ?? "");
    }

    public class ScriptableObject : Object
    {
        internal Messages msgs;
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => Core.CreateScriptable(type);
        public static ScriptableObject CreateInstance(string className) => CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null));
        /// <summary>
        /// Empty in this stub, while Unity marks the asset as changed so the editor saves it.
        /// </summary>
        public void SetDirty() { }
    }
}
