/*
 * Crew state for wandering inside the current building. Entering it enables the navmesh agent,
 * sends the agent to a random point on the building's navmesh filter mesh and starts the walk
 * animation. Each update checks whether the agent has reached its own destination; if so it
 * triggers idle and returns the idle state, otherwise it stays in wander. A crew with no current
 * building is instead warped to its residential building or to the central hub.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CrewWanderState : ICrewState
{
    public void OnActiveObject(CrewManager crewManager, Crew currentCrew, ObjectToPool currentObject)
    {
    }

    public void OnEnterState(CrewManager crewManager, Crew currentCrew)
    {
        if (currentCrew.crewObject != null)
        {
            GetNewWanderPosition(crewManager, currentCrew);
            ActivateAnimator(currentCrew, crewManager);
        }
    }

    public void OnExitState(CrewManager crewManager, Crew currentCrew)
    {
    }

    public ICrewState OnUpdateState(CrewManager crewManager, Crew currentCrew)
    {
        // ReferenceEquals tests for a plain null reference and bypasses any overloaded == on the
        // crew object's type.
        if (!ReferenceEquals(currentCrew.crewObject, null))
        {
            // ReachedDestination counts arrival as being within 3 units on the XZ plane.
            if (crewManager.crewNavigationManager.ReachedDestination(currentCrew.crewObject, currentCrew.crewObject.crewClickableObject.navMeshAgent.destination))
            {
                currentCrew.crewObject.crewClickableObject.animator.SetTrigger(crewManager.crewStateManager.crewIdleHash);
                currentCrew.crewObject.crewClickableObject.animator.ResetTrigger(crewManager.crewStateManager.crewWalkHash);
                return crewManager.crewStateManager.crewIdleState;
            }
            else
            {
                currentCrew.crewObject.crewClickableObject.animator.SetTrigger(crewManager.crewStateManager.crewWalkHash);
                return crewManager.crewStateManager.crewWanderState;
            }
        }

        return crewManager.crewStateManager.crewWanderState;
    }

    /// <summary>
    /// (EXPERIMENT) Crew wander to a random point within their current building
    /// </summary>
    /// <param name="crewManager">Crew manager</param>
    /// <param name="currentCrew">Crew to wander!</param>
    private void GetNewWanderPosition(CrewManager crewManager, Crew currentCrew)
    {
        // Any exception here is logged and swallowed, so the crew stays in this state with
        // whatever destination its agent already had.
        try
        {
            if (currentCrew.currentBuildingModule)
            {
                if (currentCrew.currentBuildingModule.childBuildingPrefab)
                {
                    crewManager.crewStateManager.crewNavigationManager.EnableNavMeshAgent(currentCrew.crewObject.crewClickableObject.navMeshAgent);

                    // The random point comes from the navmesh filter mesh and is rotated with the
                    // building assets' rotation, then offset by the module position below, so mesh
                    // points are treated as local to the module.
                    Vector3 movePose = BTBUtilities.RotateVector3(BTBUtilities.RandomPointOnMesh(currentCrew.currentBuildingModule.childBuildingPrefab.navMeshFilter.mesh),
                           currentCrew.currentBuildingModule.buildingAssets.transform.rotation, new Vector3(0, 0, 0));

                    movePose += currentCrew.currentBuildingModule.transform.position;

                    currentCrew.crewObject.crewClickableObject.navMeshAgent.SetDestination(movePose);

                    // The last viewed position records the chosen wander target, not where the
                    // crew currently stands.
                    currentCrew.crewLastViewedPosition = movePose;
                    currentCrew.crewLastViewedRotation = currentCrew.crewObject.crewClickableObject.transform.rotation;
                }
                else
                {
                    Debug.LogError("Crew are trying to wander in a building with no building child prefab");
                }
            }
            else
            {
                Debug.LogError("Crew are trying to wander in a building which is null, moving them to habitation module");

                BuildingModule moduleToMoveTo;

                if (currentCrew.crewResidentialRole != null)
                {
                    moduleToMoveTo = currentCrew.crewResidentialRole.buildingModule;
                }
                else
                {
                    moduleToMoveTo = SceneReferenceController.SR.buildingManager.centralHubModule;
                }

                // On success, WarpCrewToDestination sets the current building and re-applies the
                // wander state, which re-enters this method with a building to wander in.
                SceneReferenceController.SR.crewManager.crewNavigationManager.WarpCrewToDestination(moduleToMoveTo, currentCrew.crewObject);
            }
        }
        catch (Exception err)
        {
            Debug.LogError("Error in crew wander state: " + err);
        }
    }

    private void ActivateAnimator(Crew currentCrew, CrewManager crewManager)
    {
        currentCrew.crewObject.crewClickableObject.animator.SetTrigger(crewManager.crewStateManager.crewWalkHash);
        currentCrew.crewObject.crewClickableObject.animator.speed = UnityEngine.Random.Range(0.8f, 1.2f);
    }
}
