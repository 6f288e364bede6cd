/*
 * Burst job that steps one fish of a flock per index. It adds avoidance, target seeking, a
 * noise-driven circling push, and neighbour alignment, cohesion and separation to the velocity,
 * then clamps the speed and keeps the fish off the floor. Finally it turns the rotation toward the
 * velocity and moves the fish forward. Inputs are read-only snapshots of the whole flock, and
 * results go to separate output arrays, so no index reads values written during this step.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using Unity.Mathematics;

[BurstCompile(FloatMode = FloatMode.Fast)]
public struct FlockUpdatePositionJob : IJobParallelFor
{
    [ReadOnly]
    public float MinSpeed;
    [ReadOnly]
    public float MaxSpeed;
    [ReadOnly]
    public float TerrainHeight;
    [ReadOnly]
    public float Time;
    [ReadOnly]
    public float DeltaTime;


    [ReadOnly]
    public NativeArray<float3> PositionOffsets;
    [ReadOnly]
    public float3 TargetPosition;
    [ReadOnly]
    public NativeArray<float3> FlockPositionInput;
    [ReadOnly]
    public NativeArray<float3> FlockVelocityInput;
    [ReadOnly]
    public NativeArray<Quaternion> FlockRotationInput;
    [ReadOnly]
    public NativeArray<float> Noise;
    [ReadOnly]
    public NativeList<FlockAvoidTargets> AvoidTargets;

    [WriteOnly]
    public NativeArray<float3> FlockPositionOutput;
    [WriteOnly]
    public NativeArray<float3> FlockVelocityOutput;
    [WriteOnly]
    public NativeArray<Quaternion> FlockRotationOutput;

    const float MaxSpeedWhileAvoidingMulti = 3;
    const float RotationSpeed = 245;
    const float MinSeparationRadius = 1;
    const float MaxSeparationRadius = 4;
    const float MaxDistanceToFloor = 4;
    const float AlignmentRadius = 16;
    const float SpeedVariance = 0.5f;
    const float CatchUpSpeedMulti = 2;
    const float CatchUpDistance = 10;
    const float TargetEffector = 3;
    const float RandomEffector = 3;
    const float CohesionEffector = 0.5f;
    const float AlignmentEffector = 4;
    const float SeparationEffector = 10;
    const float AvoidanceEffector = 10;

    public void Execute(int index)
    {
        float3 position = FlockPositionInput[index];
        float3 velocity = FlockVelocityInput[index];
        // Ranges from 0 for the first fish to just under 1 for the last; index 50 of 100 gives
        // 0.5, and so a collision radius of 2.5.
        float velocityDepth = (float)index / FlockVelocityInput.Length;

        bool goToTarget = true;
        float collisionRadius = Mathf.Lerp(MinSeparationRadius, MaxSeparationRadius, velocityDepth);
        for (int i = 0; i < AvoidTargets.Length; i++)
        {
            var targetDirection = position - AvoidTargets[i].Position; //FROM target
            float distance = math.length(targetDirection); //distance BETWEEN this and targetposition

            //prevent impossible division
            if (distance < 0.1f) distance = 0.1f;

            //First check if we are close enough to the target that we need to avoid it - Then multiply force by inverse distance to target
            if (distance < AvoidTargets[i].AvoidRange + collisionRadius)
            {
                //The direction is multiplied by how close it is
                //and then by the strength of the avoidance so it can change based on the sanity level
                var forceMuiltiplier = Mathf.Lerp(AvoidTargets[i].AvoidStrength, 0, Mathf.InverseLerp(AvoidTargets[i].TimeAdded, AvoidTargets[i].TimeAdded + AvoidTargets[i].Duration, Time));
                // The avoidance strength fades linearly to zero over Duration from TimeAdded;
                // halfway through, a strength of 2 gives a multiplier of 1.
                var avoidVector = ((math.normalize(targetDirection) / distance) * forceMuiltiplier) *AvoidanceEffector;

                velocity += avoidVector * DeltaTime;
                // Any avoided target cancels target seeking and raises the later speed cap.
                goToTarget = false;
            }
        }

        float t = Mathf.InverseLerp(-1, 1, Noise[index]);
        // Noise in [-1,1] maps to t in [0,1], so each fish's cap lies within MaxSpeed ± 0.5; a
        // noise value of 0 gives exactly MaxSpeed.
        float curMaxSpeed = Mathf.Lerp(MaxSpeed - SpeedVariance, MaxSpeed + SpeedVariance, t);
        //Some follow on code to not be so zoomy when not trying to flee.
        if (goToTarget)
        {
            var targetVector = (TargetPosition + PositionOffsets[index] - position);
            velocity += targetVector * TargetEffector * DeltaTime;
            // A lagging fish may go faster: 5 units from its slot gives 1.5 times the cap, and
            // Lerp clamps the factor at 2 from 10 units on.
            curMaxSpeed *= Mathf.Lerp(1, CatchUpSpeedMulti, math.length(targetVector) / CatchUpDistance);
        }


        //Circling motion
        var perpVector = math.cross(velocity, new float3(0, 1, 0)) * noise.snoise(position);
        // The push is perpendicular to both the velocity and the up axis, and simplex noise at the
        // fish's position scales it and can flip its sign.
        velocity += perpVector * RandomEffector * DeltaTime;

        //Now do the loop to figure out separation + Cohesion + Allignment
        float3 alignment = float3.zero;
        float3 cohesion = float3.zero;
        float3 seperation = float3.zero;
        int neighbours = 0;

        // Compares this fish with every other one; only those within AlignmentRadius count, and
        // only those within collisionRadius push it apart.
        for (int i = 0; i < FlockVelocityInput.Length; i++)
        {
            if (i == index) continue;
            float3 neighbour = FlockPositionInput[i];
            float distance = math.length(position - neighbour);
            if (distance > AlignmentRadius) continue;

            alignment += FlockVelocityInput[i];
            cohesion += neighbour;
            neighbours += 1;
            if (distance <= collisionRadius)
            {
                if (distance < 0.1f) distance = 0.1f;
                seperation += math.normalize(position - neighbour) / distance;
            }
        }

        if (neighbours > 0)
        {
            alignment /= neighbours;
            cohesion /= neighbours;
            // The averaged neighbour velocity is scaled by CohesionEffector, and the pull toward
            // the neighbours' centre is scaled by AlignmentEffector.
            velocity += alignment * CohesionEffector * DeltaTime;
            velocity += (cohesion - position) * AlignmentEffector * DeltaTime;
            velocity += seperation * SeparationEffector * DeltaTime;
        }

        float speed = math.length(velocity);
        // Near-zero velocity skips normalizing and turning; the position then moves by the
        // velocity itself, not by velocity times DeltaTime.
        if (speed < 0.01f)
        {
            FlockVelocityOutput[index] = velocity;
            FlockPositionOutput[index] = position + velocity;
            FlockRotationOutput[index] = FlockRotationInput[index];
            return;
        }
        if (speed < MinSpeed || speed > curMaxSpeed)
        {
            // While avoiding, the upper bound is three times curMaxSpeed.
            speed = Mathf.Clamp(speed, MinSpeed, goToTarget ? curMaxSpeed : curMaxSpeed * MaxSpeedWhileAvoidingMulti);

            velocity = math.normalize(velocity) * (speed);
        }

        //Prevent fish from doing something weird when they are close to the terrain.
        if (velocity.y < 0 && position.y < TerrainHeight + MaxDistanceToFloor)
        {
            velocity.y = 0;
        }

        //Implemmenting rotation and setting everything up
        Quaternion rot = Quaternion.RotateTowards(FlockRotationInput[index], Quaternion.LookRotation(velocity), RotationSpeed * DeltaTime);
        // The fish moves along its turned facing rather than along the raw velocity, so it arcs at
        // up to 245 degrees per second.
        position += (float3)((rot * Vector3.forward) * (speed) * DeltaTime);

        //Output the things that are processed.
        FlockVelocityOutput[index] = velocity;
        FlockPositionOutput[index] = position;
        FlockRotationOutput[index] = rot;
    }
}
