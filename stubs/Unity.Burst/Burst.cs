// Stand-in for Unity.Burst: the [BurstCompile] attribute (no compiler here; jobs run as plain C#).
using System;

namespace Unity.Burst
{
    public enum FloatMode { Default = 0, Strict = 1, Deterministic = 2, Fast = 3 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Assembly)]
    public class BurstCompileAttribute : Attribute
    {
        public FloatMode FloatMode { get; set; }
    }
}
