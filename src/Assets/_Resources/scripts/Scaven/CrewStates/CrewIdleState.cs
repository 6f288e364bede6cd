/*
 * Idle crew stand still for a random number of updates and then switch to wandering.
 */
using UnityEngine;

public class CrewIdleState : ICrewState
{
    public void OnActiveObject(CrewManager crewManager, Crew currentCrew, ObjectToPool currentObject)
    {
        // Binds the pooled scene object to the crew when it becomes active.
        currentCrew.crewObject = currentObject;
        ActivateAnimator(currentCrew);
    }
    public void OnEnterState(CrewManager crewManager, Crew currentCrew)
    {
        currentCrew.stateWaitTime = Random.Range(0f, 10f);
        if(currentCrew.crewObject != null)
        {
            // Setting the agent's destination to its own position stops it where it stands.
            currentCrew.crewObject.crewClickableObject.navMeshAgent.SetDestination(currentCrew.crewObject.transform.position);
            ActivateAnimator(currentCrew);
        }
    }
    public void OnExitState(CrewManager crewManager, Crew currentCrew)
    {
    }
    public ICrewState OnUpdateState(CrewManager crewManager, Crew currentCrew)
    {
        // The wait counts down by one per update call. A wait of 3.4 goes to 2.4, 1.4, 0.4 and
        // -0.6, and the fifth call returns the wander state.
        if (currentCrew.stateWaitTime <= 0)
        {
            return crewManager.crewStateManager.crewWanderState;
        }
        else
        {
            currentCrew.stateWaitTime--;
        }
        return crewManager.crewStateManager.crewIdleState;
    }
    private void ActivateAnimator(Crew currentCrew)
    {
    }
}
