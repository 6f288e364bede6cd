using System.Collections.Generic;
using Pathfinding;
using Pathfinding.Drawing;
using Pathfinding.Jobs;
using Pathfinding.RVO;
using Pathfinding.RVO.DestinationBehavior;
using Pathfinding.Util;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
#if MODULE_ENTITIES
using Unity.Entities;
using Pathfinding.RVO.Data;
#endif
using Event = Pathfinding.Util.BatchedEvents.Event;

public class MovingObjectPathfinding : AIPath
{
    public AIDestinationSetter destinationSetter;
    public ControllableUnit controllableUnit;
    public AnimalClickableObject currentAnimalClickableObject;

    Seeker seekerComp;
    public bool targetReached = false;

    public int currentNodeIndex = 0;

    bool mopStartHasRun = false;

    private void Awake()
    {
        seekerComp = GetComponent<Seeker>();
        controllableUnit = GetComponent<ControllableUnit>();
        currentAnimalClickableObject = GetComponent<AnimalClickableObject>();
    }

    protected override void Start()
    {
        mopStartHasRun = true;
        Init();
    }

    private void Init()
    {
        if (mopStartHasRun)
        {
            if (canMove)
            {
                Teleport(position, false);
            }
            autoRepath.Reset();
            if (shouldRecalculatePath)
            {
                SearchPath();
            }
        }
    }

    public void StartPath(Vector3 start, Vector3 end, OnPathDelegate onPathDelegate)
    {
        var path = ABPath.Construct(start, end, null);
        path.nnConstraint = NNConstraint.None;
        path.nnConstraint.constrainDistance = true;
        seekerComp.StartPath(path, onPathDelegate);
    }

    List<Vector3> remainingPoints = new List<Vector3>(0);
    public override void FinalizeMovement(Vector3 nextPosition, Quaternion nextRotation)
    {
        if (!enableRotation && controllableUnit != null) //controllableUnit is checking if it is an animal and setting align rotation for animals true in some cases
        {
            bool stale;
            GetRemainingPath(remainingPoints, out stale);
            if (path != null)
            {
                int numberOfPointsToAdvanceNodeBy = Mathf.Max(1, Mathf.RoundToInt(
                    path.vectorPath.Count / (float)path.path.Count));
                int curNodeIndex = Mathf.FloorToInt(interpolator.segmentIndex / numberOfPointsToAdvanceNodeBy);
                if (curNodeIndex < path.path.Count)
                {
                    currentNodeIndex = curNodeIndex;
                }
            }
            Vector3 ptdDir = remainingPoints[0] - transform.position;
            if (remainingPoints.Count > controllableUnit.targetPathPoint)
            {
                ptdDir = remainingPoints[controllableUnit.targetPathPoint] - transform.position;
            }
            ptdDir.y = 0;
            float ptdStep = rotationSpeed * Mathf.Deg2Rad * Time.deltaTime;
            Vector3 ptdForward = Vector3.RotateTowards(transform.forward, ptdDir, ptdStep, 0.0f);
            transform.rotation = Quaternion.LookRotation(ptdForward);
        }

        base.FinalizeMovement(nextPosition, nextRotation);
    }

    public override void OnTargetReached()
    {
        if (!targetReached)
        {
            targetReached = true;
            canMove = false;
            canSearch = false;
            if (controllableUnit)
            {
                controllableUnit.OnTargetReached();
            }

            if (currentAnimalClickableObject)
            {
                currentAnimalClickableObject.OnTargetReached();
            }
        }
    }


    private void OnUpdate(MovingObjectPathfinding[] components, int count, Event ev)
    {
        // This call is expensive. Only do it if necessary. Do *not* call it once per character, it must be done before the update.
        Physics.SyncTransforms();
        Physics2D.SyncTransforms();

        var dt = ev == Event.FixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;

        if (RVOSimulator.active != null)
        {
            int numDensityBehaviors = 0;
            for (int i = 0; i < count; i++) numDensityBehaviors += components[i].rvoController != null && components[i].rvoController.enabled ? 1 : 0;
            var jobDensity = new RVODestinationCrowdedBehavior.JobDensityCheck(numDensityBehaviors, dt);
            for (int i = 0, j = 0; i < count; i++)
            {
                var comp = components[i];
                if (comp.rvoController != null && comp.rvoController.enabled)
                {
                    jobDensity.Set(j, comp.rvoController.rvoAgent.AgentIndex, comp.endOfPath, comp.rvoDensityBehavior.densityThreshold, comp.rvoDensityBehavior.progressAverage);
                    j++;
                }
            }

            // Run job to check density behavior reachability
            var jobHandle = jobDensity.ScheduleBatch(numDensityBehaviors, numDensityBehaviors/16);
            jobHandle.Complete();
            for (int i = 0, j = 0; i < count; i++)
            {
                var comp = components[i];
                if (comp.rvoController != null && comp.rvoController.enabled)
                {
                    comp.rvoDensityBehavior.ReadJobResult(ref jobDensity, j);
                    j++;
                }
            }
            jobDensity.Dispose();
        }
        for (int i = 0; i < count; i++)
        {
            var comp = components[i];
            if (comp != null) comp.OnUpdate(dt);
        }
        // This ensures that any colliders that have moved will have their
        // positions updated before the next call to Update.
        // This call is expensive. Only do it if necessary.
        Physics.SyncTransforms();
        Physics2D.SyncTransforms();
    }

    public void TeleportForwards(float distance)
    {
        Teleport(position + rotation*Vector3.forward * distance);
    }
    public override void DrawGizmos()
    {
        if (!Application.isPlaying || !enabled) FindComponents();
        if (tr == null) return;

        var color = ShapeGizmoColor;
        if (rvoController != null && rvoController.locked) color *= 0.5f;
        if (orientation == OrientationMode.YAxisForward) Draw.WireCylinder((float3)position, Vector3.forward, 0, radius * tr.localScale.x, color);
        else Draw.WireCylinder(position, rotation * Vector3.up, tr.localScale.y * height, radius * tr.localScale.x, color);

        if (!float.IsPositiveInfinity(destination.x) && Application.isPlaying)
            Draw.CircleXZ(destination, 0.2f, Color.blue);

        autoRepath.DrawGizmos(position, radius);
    }
}
