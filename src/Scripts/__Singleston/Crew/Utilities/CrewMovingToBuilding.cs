/*
 * Crew state for walking to a destination building, driven by the state manager's enter, update
 * and exit calls. Entering it starts the walk animation and switches on the crew's lens. Each
 * update tests arrival against the path details' destinationPosition. On arrival it moves the crew
 * into its destination building and hands it to the idle state, and exiting switches the lens back
 * off.
 */
using UnityEngine;
using UnityEngine.AI;

public class CrewMovingToBuilding : ICrewState
{
    // This State will handle going from one building to another, animation will be walking!

    private int isWalkingHash = Animator.StringToHash("isWalking");

    public void OnActiveObject(CrewManager crewManager, Crew currentCrew, ObjectToPool currentObject)
    {
        ActivateAnimator(currentCrew, crewManager);
    }

    public void OnEnterState(CrewManager crewManager, Crew currentCrew)
    {
        if (currentCrew.crewObject != null)
        {
            ActivateAnimator(currentCrew, crewManager);
            SceneReferenceController.SR.lensController.SetCrewLensIndividual(currentCrew, true);
        }
    }

    public void OnExitState(CrewManager crewManager, Crew currentCrew)
    {
        SceneReferenceController.SR.lensController.SetCrewLensIndividual(currentCrew, false);
    }

    public ICrewState OnUpdateState(CrewManager crewManager, Crew currentCrew)
    {
        // With no spawned crew object or no path details, the crew simply stays in this state.
        if (currentCrew.crewObject != null && currentCrew.crewNavMeshPathDetails != null)
        {
            // if the destination building is null OR the crew has reached their destination
            if (currentCrew.crewNavMeshPathDetails.endDestinationBuildingModule == null
                || crewManager.crewNavigationManager.ReachedDestination(currentCrew.crewObject, currentCrew.crewNavMeshPathDetails.destinationPosition))
            {
                currentCrew.crewObject.crewClickableObject.animator.SetBoolParam(isWalkingHash, false);

                // The destination must be copied before it is cleared, or currentBuildingModule
                // would end up null.
                currentCrew.currentBuildingModule = currentCrew.destinationBuildingModule;
                currentCrew.destinationBuildingModule = null;

                crewManager.crewNavigationManager.UpdateCrewLastViewdPosition(currentCrew, currentCrew.crewObject.crewClickableObject.navMeshAgent.destination);
                return crewManager.crewStateManager.crewIdleState;
            }
            else
            {
                // While the crew is walking, the last viewed position follows the agent's current
                // position on each update.
                crewManager.crewNavigationManager.UpdateCrewLastViewdPosition(currentCrew, currentCrew.crewObject.crewClickableObject.navMeshAgent.transform.position);
                return crewManager.crewStateManager.crewMovingToBuilding;
            }
        }

        return crewManager.crewStateManager.crewMovingToBuilding;
    }


    public void ActivateAnimator(Crew currentCrew, CrewManager crewManager)
    {
        currentCrew.crewObject.crewClickableObject.animator.SetTrigger(crewManager.crewStateManager.crewWalkHash);
        // Each activation picks a playback speed between 1 and 1.4, so walkers animate at
        // differing rates.
        currentCrew.crewObject.crewClickableObject.animator.speed = UnityEngine.Random.Range(1f, 1.4f);
        currentCrew.crewObject.crewClickableObject.animator.ResetTrigger(crewManager.crewStateManager.crewIdleHash);
    }
}
