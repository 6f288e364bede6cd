/*
 * Crew helpers for picking a random navmesh point near an origin and for clamping a vital value
 * between 0 and a maximum.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CrewManagerUtilities : MonoBehaviour
{
    #region Utilities

    public Vector3 RandomNavSphere(Vector3 origin, float distance, int layermask)
    {
        NavMeshHit navHit;
        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere * distance;

        // The sampled point is origin plus a random offset no longer than distance, and distance
        // also bounds the search for the nearest navmesh point.
        if (NavMesh.SamplePosition(randomDirection + origin, out navHit, distance, 1 << layermask))
        {
            if (navHit.mask == layermask)
            {
                Debug.Log("Hit correct layer");
            }

            if (!navHit.hit)
            {
                Debug.LogError("Could not get new roaming position");
            }
        }

        return navHit.position;
    }

    public float CrewVitalCap(float currentVitalNum, float maxValue)
    {
        // Example with a max of 100: -5 gives 0, 120 gives 100, and 42 is returned unchanged.
        if (currentVitalNum <= 0)
        {
            return 0;
        }
        else if (currentVitalNum >= maxValue)
        {
            return maxValue;
        }
        else
        {
            return currentVitalNum;
        }
    }

    #endregion
}
