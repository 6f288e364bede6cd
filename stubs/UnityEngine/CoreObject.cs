// Stand-in for UnityEngine (core): Object, with Unity's null semantics, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine.Object. A destroyed object, or a null reference, compares equal to null
    /// and converts to false. Each object gets a fresh negative instance ID, which is also its
    /// hash. Instantiate, Destroy and the Find methods hand their work to Core, and Destroy queues
    /// the object with a due time.
    /// </summary>
    [Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int lastId;
        [NonSerialized] internal int instanceId = --lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string objName = "";
        public HideFlags hideFlags { get; set; }

        public string name
        {
            get => this is Component c && c.go != null ? c.go.objName : objName;
            set { if (this is Component c && c.go != null) c.go.objName = value; else objName = value; }
        }
        public int GetInstanceID() => instanceId;
        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.instanceId = --lastId; return o; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => Alive(this) ? $"{name} ({GetType().FullName})" : "null";

        public static T Instantiate<T>(T original) where T : Object => (T)Core.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Core.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Core.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Core.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Core.Instantiate(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Core.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Core.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Core.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Core.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Core.Instantiate(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Core.pendingDestroys.Add((obj, Core.time + Math.Max(0f, t))); }
        public static void DestroyImmediate(Object obj) => Core.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is ignored here and the object is always destroyed, whereas Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Core.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            // This marks the root of the target's hierarchy even when the target is a child,
            // whereas Unity only honours root objects and warns otherwise.
            if (Alive(go) && !go.isAsset) go.transform.root.gameObject.sceneInfo = SceneManagement.SceneInfo.DontDestroy;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)Core.Find(typeof(T), false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)Core.Find(typeof(T), includeInactive).FirstOrDefault();
        public static Object FindObjectOfType(Type type) => Core.Find(type, false).FirstOrDefault();
        public static Object FindObjectOfType(Type type, bool includeInactive) => Core.Find(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Core.Find(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Core.Find(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Core.Find(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => Core.Find(type, includeInactive).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
    }
}
