// Stand-in for UnityEngine (core): the object registry, activation and messages, Instantiate's deep clone, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The engine messages a MonoBehaviour or ScriptableObject type answers, found by reflection (any access, inherited).
    internal sealed class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Messages> cache = new();
        public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        public static Messages Of(Type t)
        {
            if (cache.TryGetValue(t, out var m)) return m;
            return cache[t] = new Messages { Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), FixedUpdate = Find(t, "FixedUpdate"),
                Update = Find(t, "Update"), LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"), OnApplicationQuit = Find(t, "OnApplicationQuit") };
        }
        static readonly Dictionary<(Type, string, int), MethodInfo> found = new();
        public static MethodInfo Find(Type type, string name, int args = 0)
        {
            if (!found.TryGetValue((type, name, args), out var r)) found[(type, name, args)] = r = Search(type, name, args);
            return r;
        }
        static MethodInfo Search(Type t, string name, int args)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags)) if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) return m;
            return null;
        }
        public static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        public static object Send(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e, target); return null; }
        }
    }

    internal static class Core
    {
        internal static readonly Assembly StandIns = typeof(Object).Assembly;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<MonoBehaviour> behaviours = new();
        internal static readonly List<ScriptableObject> scriptables = new();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new();
        internal static List<MonoBehaviour> hold;              // components whose messages are held back (scene builder, clone)
        internal static int assetDepth;
        internal static readonly List<ScriptableObject> deferredAssets = new();
        internal static SceneInfo building;                    // scene whose builder is running
        internal static double time, unscaledTime, fixedAccum, levelLoadTime, timeScale = 1, fixedDt = 0.02;
        internal static int frameCount;
        internal static bool inFixed;

        internal static void RegisterGameObject(GameObject go)
        {
            if (assetDepth > 0) { go.isAsset = true; return; }
            go.sceneInfo = building ?? SceneInfo.Active;
            objects.Add(go);
        }

        static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                mb.msgs = Messages.Of(mb.GetType());
                if (go.isAsset) return;
                behaviours.Add(mb);
                if (hold != null) { mb.held = true; hold.Add(mb); }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            { Debug.LogError($"AddComponent asking for invalid type '{type}'"); return null; }
            if (typeof(Transform).IsAssignableFrom(type)) return go.tr;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && !t.IsAbstract && go.GetComponent(t) is null) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(go, c);
            if (type.Assembly != StandIns) Fill(c, type, hold != null || go.isAsset, 0);
            if (c is MonoBehaviour mb && !mb.held && !go.isAsset && go.activeInHierarchy) Wake(mb);
            return c;
        }

        internal static ScriptableObject CreateScriptable(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            { Debug.LogError($"Instance of {type} couldn't be created."); return null; }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            if (type.Assembly != StandIns) Fill(so, type, false, 0);
            RegisterScriptable(so);
            return so;
        }
        static void RegisterScriptable(ScriptableObject so)
        {
            so.msgs = Messages.Of(so.GetType());
            scriptables.Add(so);
            if (assetDepth > 0) deferredAssets.Add(so);
            else { Messages.Send(so, so.msgs.Awake); Messages.Send(so, so.msgs.OnEnable); }
        }
        internal static void ReleaseAssets()
        {
            var list = deferredAssets.ToArray(); deferredAssets.Clear();
            foreach (var so in list) if (Object.Alive(so)) { Messages.Send(so, so.msgs.Awake); Messages.Send(so, so.msgs.OnEnable); }
        }

        // ---- activation and messages ----
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, mb.msgs.Awake); }
            if (Object.Alive(mb) && mb.enabledFlag && !mb.onEnabled && mb.go.activeInHierarchy) { mb.onEnabled = true; Messages.Send(mb, mb.msgs.OnEnable); }
        }
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.held && !mb.destroyed) Wake(mb);
            if (!go.activeInHierarchy) return;
            foreach (var k in go.tr.kids.ToArray()) if (k.go.activeSelfFlag && !k.destroyed) Activate(k.go);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Scheduler.Stop(mb, _ => true);
                    if (mb.onEnabled) { mb.onEnabled = false; Messages.Send(mb, mb.msgs.OnDisable); }
                }
            foreach (var k in go.tr.kids.ToArray()) if (k.go.activeSelfFlag && !k.destroyed) Deactivate(k.go);
        }
        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            bool now = go.activeInHierarchy;
            if (go.isAsset || was == now) return;
            if (now) Activate(go); else Deactivate(go);
        }
        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value) return;
            b.enabledFlag = value;
            if (b is not MonoBehaviour mb || mb.held || mb.go == null || mb.go.isAsset || mb.destroyed) return;
            if (value) Wake(mb);
            else if (mb.onEnabled) { mb.onEnabled = false; Messages.Send(mb, mb.msgs.OnDisable); }
        }
        internal static void SetParent(Transform t, Transform p, bool stays)
        {
            if (p is not null && p.IsChildOf(t)) { Debug.LogError($"Can't parent '{t.name}' under its own child."); return; }
            if (ReferenceEquals(t.par, p)) return;
            Vector3 wp = t.position, ws = t.lossyScale; Quaternion wr = t.rotation;
            bool was = t.go.activeInHierarchy;
            if (t.par is { } old) { t.go.sceneInfo = old.root.go.sceneInfo; old.kids.Remove(t); }
            t.par = p;
            p?.kids.Add(t);
            if (stays) { t.position = wp; t.rotation = wr; t.localScale = p is null ? ws : Transform.Div(ws, p.lossyScale); }
            t.hasChanged = true;
            bool now = t.go.activeInHierarchy;
            if (!t.go.isAsset && was != now) { if (now) Activate(t.go); else Deactivate(t.go); }
        }
        internal static void Release(List<MonoBehaviour> held)
        {
            foreach (var mb in held) mb.held = false;
            foreach (var mb in held) if (!mb.destroyed && !mb.go.destroyed) Wake(mb);
        }

        // ---- queries ----
        internal static IEnumerable<Component> Own(GameObject go, Type t) => go.components.Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray();
        internal static IEnumerable<Component> InChildren(GameObject go, Type t, bool inactive)
        {
            var res = new List<Component>();
            void Walk(GameObject g) { if (g.destroyed || !inactive && !g.activeInHierarchy) return; res.AddRange(Own(g, t)); foreach (var k in g.tr.kids) Walk(k.go); }
            Walk(go);
            return res;
        }
        internal static IEnumerable<Component> InParent(GameObject go, Type t, bool inactive)
        {
            var res = new List<Component>();
            for (var tr = go.tr; tr is not null; tr = tr.par) if (inactive || tr.go.activeInHierarchy) res.AddRange(Own(tr.go, t));
            return res;
        }
        internal static IEnumerable<Object> Find(Type t, bool inactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(t)) return scriptables.Where(s => Object.Alive(s) && t.IsInstanceOfType(s)).ToArray();
            var live = objects.Where(g => Object.Alive(g) && (inactive || g.activeInHierarchy));
            if (t == typeof(GameObject)) return live.ToArray();
            return live.SelectMany(g => Own(g, t)).Concat<Object>(t.IsInterface || t == typeof(Object) ? scriptables.Where(s => Object.Alive(s) && t.IsInstanceOfType(s)) : Array.Empty<Object>()).ToArray();
        }
        internal static bool PathMatches(GameObject g, string path)
        {
            var parts = path.Trim('/').Split('/');
            var t = g.tr;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.par) if (t is null || t.name != parts[i]) return false;
            return !path.StartsWith("/") || t is null;
        }

        // ---- destroy ----
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy && !go.isAsset) Deactivate(go);
                    Kill(go);
                    go.tr.par?.kids.Remove(go.tr);
                    break;
                case Transform t: Debug.LogError($"Destroying the transform component is not permitted. Destroy the GameObject '{t.name}' instead."); break;
                case Component c:
                    if (c is MonoBehaviour mb) { if (mb.onEnabled) { mb.onEnabled = false; Messages.Send(mb, mb.msgs.OnDisable); } KillBehaviour(mb); }
                    c.destroyed = true;
                    c.go.components.Remove(c);
                    break;
                case ScriptableObject so: Messages.Send(so, so.msgs?.OnDisable); Messages.Send(so, so.msgs?.OnDestroy); so.destroyed = true; break;
                default: obj.destroyed = true; break;
            }
        }
        static void KillBehaviour(MonoBehaviour mb)
        {
            Scheduler.Stop(mb, _ => true);
            Scheduler.CancelInvoke(mb, null);
            if (mb.awoken && !mb.go.isAsset) Messages.Send(mb, mb.msgs.OnDestroy);
            mb.destroyed = true;
        }
        static void Kill(GameObject go)
        {
            foreach (var c in go.components.ToArray()) { if (c is MonoBehaviour mb && !mb.destroyed) KillBehaviour(mb); c.destroyed = true; }
            foreach (var k in go.tr.kids.ToArray()) Kill(k.go);
            go.destroyed = true;
        }
        internal static void RunDestroys()
        {
            var due = pendingDestroys.Where(p => p.due <= time + 1e-6).ToArray();
            pendingDestroys.RemoveAll(p => p.due <= time + 1e-6);
            foreach (var (o, _) in due) DestroyNow(o);
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            scriptables.RemoveAll(s => s.destroyed);
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool stays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)New(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>(), 0);
                copy.objName = so.objName + "(Clone)";
                RegisterScriptable(copy);
                return copy;
            }
            if (original is not GameObject && original is not Component)
            { var c = original.CloneShallow(); c.objName = original.objName + "(Clone)"; return c; }
            var src = original as GameObject ?? ((Component)original).go;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var outer = hold; var local = new List<MonoBehaviour>(); hold = local;
            GameObject root;
            try { root = CloneTree(src, map, pairs); }
            finally { hold = outer; }
            root.objName = src.objName + "(Clone)";
            var rt = root.tr;
            if (parent is null && pos == null) { rt.lp = src.tr.position; rt.lr = src.tr.rotation; }
            else if (parent is not null && pos == null && stays) { rt.lp = src.tr.position; rt.lr = src.tr.rotation; rt.ls = src.tr.lossyScale; }
            if (parent is not null) { root.sceneInfo = parent.root.go.sceneInfo; SetParent(rt, parent, stays && pos == null); }
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            foreach (var (s, d) in pairs) { if (s is Behaviour sb) ((Behaviour)d).enabledFlag = sb.enabledFlag; CopyFields(s, d, map, 0); }
            if (outer != null) outer.AddRange(local);
            else { foreach (var mb in local) mb.held = false; if (!root.isAsset && root.activeInHierarchy) Activate(root); }
            return original is GameObject ? root : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.objName) { tag = src.tag, layer = src.layer, isStatic = src.isStatic, activeSelfFlag = src.activeSelfFlag, hideFlags = src.hideFlags };
            map[src] = go; map[src.tr] = go.tr;
            var (a, b) = (src.tr, go.tr);
            b.lp = a.lp; b.lr = a.lr; b.ls = a.ls;
            if (a is RectTransform ra && b is RectTransform rb) { rb.anchorMin = ra.anchorMin; rb.anchorMax = ra.anchorMax; rb.pivot = ra.pivot; rb.sizeDelta = ra.sizeDelta; }
            foreach (var c in src.components.Skip(1).Where(c => !c.destroyed).ToArray())
            {
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, d);
                map[c] = d; pairs.Add((c, d));
            }
            foreach (var k in src.tr.kids.Where(k => !k.destroyed).ToArray())
            { var kg = CloneTree(k.go, map, pairs); kg.tr.par = go.tr; go.tr.kids.Add(kg.tr); }
            return go;
        }

        // ---- Unity's serialization rules: which fields are copied, filled and written ----
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
        static readonly Dictionary<Type, bool> plainCache = new();
        static readonly HashSet<Type> coreTypes = new() { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(object), typeof(ValueType) };

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !coreTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool standIn = t.Assembly == StandIns, byRef = f.IsDefined(typeof(SerializeReference));
                    if (!standIn && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) && !byRef)) continue;
                    if (byRef ? !f.FieldType.IsValueType : IsSerializable(f.FieldType)) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }
        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsByRef) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t)) return IsElement(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == StandIns) return t.Namespace != "TriLibCore"; // TriLib's loader types are plain classes, which Unity leaves null
            if (t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
        static bool IsElement(Type e) => !e.IsArray && !IsList(e) && IsSerializable(e);
        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsPlain(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return true;
            if (!t.IsValueType) return false;
            if (plainCache.TryGetValue(t, out var p)) return p;
            plainCache[t] = false;
            return plainCache[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => IsPlain(f.FieldType));
        }
        internal static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
            ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        { foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, depth)); }
        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string: return v;
                case Array a:
                    var et = a.GetType().GetElementType();
                    if (et == typeof(string) || IsPlain(et)) return a.Clone();
                    var ra = Array.CreateInstance(et, a.Length);
                    for (int i = 0; i < a.Length; i++) ra.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return ra;
                case IList l when IsList(v.GetType()):
                    var rl = (IList)Activator.CreateInstance(v.GetType(), l.Count);
                    foreach (var x in l) rl.Add(Copy(x, map, depth + 1));
                    return rl;
            }
            var t = v.GetType();
            if (IsPlain(t) || !IsSerializable(t) || depth > 10) return t.IsValueType || !IsSerializable(t) ? v : null;
            var r = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
            CopyFields(v, r, map, depth + 1);
            return r;
        }

        // Unity leaves no serialized list, array, string or [Serializable] object null; in a scene or prefab a null
        // reference to an engine leaf component (Text, Image, Transform…) is filled with a blank child holding it.
        static void Fill(object target, Type type, bool leafRefs, int depth)
        {
            foreach (var f in SerializedFields(type))
            {
                var t = f.FieldType; var cur = f.GetValue(target);
                if (cur != null)
                {
                    if (!t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !IsList(t) && depth < 6 && cur.GetType().Assembly != StandIns) Fill(cur, cur.GetType(), false, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                else if (typeof(Object).IsAssignableFrom(t))
                {
                    if (leafRefs && target is Component owner && IsLeaf(t) && !f.IsDefined(typeof(HideInInspector)))
                    {
                        // Unity never creates a GameObject for a serialized field; an unassigned
                        // component reference there simply stays null. This stub instead builds a
                        // child named after the field, parented directly to the owner's transform,
                        // and assigns that child, its transform or a component newly added to it.
                        var child = new GameObject(f.Name);
                        child.tr.par = owner.go.tr; owner.go.tr.kids.Add(child.tr);
                        f.SetValue(target, t == typeof(GameObject) ? child : typeof(Transform).IsAssignableFrom(t) ? child.tr : AddComponent(child, t));
                    }
                }
                else if (!t.IsValueType && !f.IsDefined(typeof(SerializeReference)) && depth < 6)
                {
                    var o = New(t);
                    if (t.Assembly != StandIns) Fill(o, t, false, depth + 1);
                    f.SetValue(target, o);
                }
            }
        }
        static bool IsLeaf(Type t) => t.Assembly == StandIns && !t.IsAbstract && !t.IsGenericTypeDefinition && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
    }
}
