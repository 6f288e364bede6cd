/*
 * Moves a clickable living object along paths from MovingObjectPathfinding. SetDestinationPos
 * sends a path request, and movement begins in the OnPathComplete callback, or at once when the
 * object is already near the destination. RotateTowardsTarget turns the object in place toward the
 * steering target and starts movement once it is aligned. StartMovement is the shared step that
 * enables moving and resets targetReached.
 */
using Pathfinding;
using UnityEngine;

public class MoveableObject : LivingObject
{
    public MovingObjectPathfinding movingObjectPathfinding;
    public AIPath aIPath;
    public bool requiresRotation;
    public Vector3 targetDirection;

    public void SetDestinationTransform(Transform destinationTransform)
    {
        SetDestinationPos(destinationTransform.position);
    }

    public void SetDestinationPos(Vector3 destinationPosition)
    {
        //already at the destination, so just start moving
        if (BTBUtilities.EqualsWithErrorMargin(transform.position, destinationPosition, 1f))
        {
            // StartMovement turns canSearch off, and the path is then requested once with
            // SearchPath.
            StartMovement();
            movingObjectPathfinding.destination = destinationPosition;
            movingObjectPathfinding.SearchPath();
            return;
        }

        movingObjectPathfinding.destination = destinationPosition;
        // targetReached is cleared before the request, so an earlier arrival is not read while the
        // new path is computed.
        movingObjectPathfinding.targetReached = false;
        movingObjectPathfinding.StartPath(transform.position, destinationPosition, OnPathComplete);
    }

    public virtual void OnPathComplete(Path p)
    {
        StartMovement();
    }

    public void RotateTowardsTarget()
    {
        // RotateTowards takes radians, so rotationSpeed is converted from degrees; 180 at a 0.02 s
        // frame gives 3.6 degrees, about 0.063 radians.
        float step = movingObjectPathfinding.rotationSpeed * Mathf.Deg2Rad * Time.deltaTime;
        Vector3 newDirection = Vector3.RotateTowards(transform.forward, targetDirection, step, 0f);
        Vector3 directionToSteeringTarget = movingObjectPathfinding.steeringTarget - transform.position;
        // Flattening the vector keeps turning around the vertical axis only.
        directionToSteeringTarget.y = 0f;

        transform.rotation = Quaternion.LookRotation(newDirection);

        // A zero vector leaves no direction to look along, so the last direction is kept.
        if (directionToSteeringTarget.magnitude != 0f)
        {
            targetDirection = directionToSteeringTarget;
        }

        // Movement starts once the horizontal angle to the target is within the 1-degree margin.
        if (BTBUtilities.EqualsWithErrorMargin(Mathf.Abs(Vector3.SignedAngle(targetDirection, transform.forward, Vector3.up)), 0f, 1f))
        {
            StartMovement();
        }
    }

    public virtual void StartMovement()
    {
        requiresRotation = false;
        movingObjectPathfinding.canMove = true;
        movingObjectPathfinding.canSearch = false;
        movingObjectPathfinding.targetReached = false;
    }
}
