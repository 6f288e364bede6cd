// Stand-in for Unity.Collections: NativeArray<T> and NativeList<T> over managed storage, Allocator, [ReadOnly]/[WriteOnly].
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    /// <summary>
    /// Backed by managed arrays and lists: the allocator is ignored, and there are no safety or
    /// leak checks.
    /// </summary>
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)] public sealed class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)] public sealed class WriteOnlyAttribute : Attribute { }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] items;
        public NativeArray(int length, Allocator allocator) { items = new T[length]; }
        public int Length => items?.Length ?? 0;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Dispose() => items = null;
    }

    public struct NativeList<T> : IDisposable where T : struct
    {
        List<T> items;
        public NativeList(int initialCapacity, Allocator allocator) { items = new List<T>(initialCapacity); }
        public int Length => items.Count;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Add(T value) => items.Add(value);
        public void Clear() => items.Clear();
        public void RemoveAtSwapBack(int i) { items[i] = items[^1]; items.RemoveAt(items.Count - 1); }
        public void Dispose() => items = null;
    }
}
