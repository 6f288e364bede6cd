/*
 * Copies each flock member's computed position and rotation onto its transform, so transform index
 * i must match index i in the flock arrays.
 */
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;
using Unity.Burst;
using Unity.Collections;

[BurstCompile(FloatMode = FloatMode.Fast)]
public struct FlockUpdateTransformJob : IJobParallelForTransform
{
    [ReadOnly]
    public NativeArray<Unity.Mathematics.float3> FlockPositions;
    [ReadOnly]
    public NativeArray<Quaternion> FlockRotations;

    public void Execute(int index, TransformAccess transform)
    {
        transform.position = FlockPositions[index];
        transform.rotation = FlockRotations[index];
    }
}
