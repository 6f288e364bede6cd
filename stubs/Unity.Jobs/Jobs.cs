// Stand-in for Unity.Jobs and UnityEngine.Jobs: jobs run synchronously when scheduled; JobHandle is always complete.
using UnityEngine;

namespace Unity.Jobs
{
    /// <summary>
    /// Schedule runs the job immediately on the calling thread, ignoring batch counts and
    /// dependencies, so handles are always complete, unlike Unity's worker-thread jobs.
    /// </summary>
    public struct JobHandle
    {
        public bool IsCompleted => true;
        public void Complete() { }
    }

    public interface IJobParallelFor { void Execute(int index); }

    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T job, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default) where T : struct, IJobParallelFor
        {
            for (int i = 0; i < arrayLength; i++) job.Execute(i);
            return default;
        }
    }
}

namespace UnityEngine.Jobs
{
    using Unity.Jobs;

    public struct TransformAccess
    {
        readonly Transform t;
        internal TransformAccess(Transform t) { this.t = t; }
        public Vector3 position { get => t.position; set => t.position = value; }
        public Quaternion rotation { get => t.rotation; set => t.rotation = value; }
    }

    public struct TransformAccessArray : System.IDisposable
    {
        Transform[] items;
        public TransformAccessArray(Transform[] transforms, int desiredJobCount = -1) { items = (Transform[])transforms.Clone(); }
        public bool isCreated => items != null;
        public int length => items?.Length ?? 0;
        public Transform this[int i] { get => items[i]; set => items[i] = value; }
        public void Dispose() => items = null;
    }

    public interface IJobParallelForTransform { void Execute(int index, TransformAccess transform); }

    public static class IJobParallelForTransformExtensions
    {
        public static JobHandle Schedule<T>(this T job, TransformAccessArray transforms, JobHandle dependsOn = default) where T : struct, IJobParallelForTransform
        {
            for (int i = 0; i < transforms.length; i++) if (transforms[i] != null) job.Execute(i, new TransformAccess(transforms[i]));
            return default;
        }
    }
}
