// Stand-in for UnityEngine.Events: UnityEvent and UnityAction; runtime listeners, and persistent ones (target and method, as a scene or prefab holds them).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> calls;
        internal List<Delegate> Calls => calls ??= new List<Delegate>();
        protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
        protected void Remove(Delegate d) => Calls.Remove(d);
        protected Delegate[] Snapshot() => Calls.ToArray();
        public void RemoveAllListeners() => Calls.Clear();
        // Persistent listeners are serialized: a clone's point at the clone's components.
        [SerializeField] List<Object> persistentTargets = new(); [SerializeField] List<string> persistentMethods = new();
        /// <summary>What the inspector's "+" adds: a listener the scene or prefab file holds.</summary>
        public void AddPersistentListener(Object target, string method) { persistentTargets.Add(target); persistentMethods.Add(method); }
        public int GetPersistentEventCount() => persistentTargets?.Count ?? 0;
        public string GetPersistentMethodName(int index) => persistentMethods[index];
        public Object GetPersistentTarget(int index) => persistentTargets[index];
        protected void InvokePersistent(params object[] args)
        {
            for (int i = 0; i < GetPersistentEventCount(); i++)
                if (persistentTargets[i] != null) persistentTargets[i].GetType().GetMethod(persistentMethods[i])?.Invoke(persistentTargets[i], args);
        }
    }
    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call); public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>
        /// Runtime listeners run before persistent ones here; Unity runs the persistent (inspector)
        /// listeners first.
        /// </summary>
        public void Invoke() { foreach (UnityAction d in Snapshot()) d(); InvokePersistent(); }
    }
    [Serializable] public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call); public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> d in Snapshot()) d(arg0); InvokePersistent(arg0); }
    }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call); public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        /// <summary>
        /// This arity and the larger ones skip persistent listeners, which Unity invokes for every
        /// UnityEvent arity.
        /// </summary>
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> d in Snapshot()) d(arg0, arg1); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call); public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> d in Snapshot()) d(arg0, arg1, arg2); }
    }
    [Serializable] public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => Add(call); public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { foreach (UnityAction<T0, T1, T2, T3> d in Snapshot()) d(arg0, arg1, arg2, arg3); }
    }
}
