/*
 * Holds a crew member in the low-sanity state and fires its animator trigger on entry or when its
 * pooled object activates; updates keep returning this same state, so the state never changes by
 * itself.
 */
using UnityEngine;
public class CrewLowSanityState : ICrewState
{
    public void OnActiveObject(CrewManager crewManager, Crew currentCrew, ObjectToPool currentObject)
    {
        ActivateAnimator(currentCrew, crewManager);
    }
    public void OnEnterState(CrewManager crewManager, Crew currentCrew)
    {
        if(currentCrew.crewObject != null)
        {
            ActivateAnimator(currentCrew, crewManager);
        }
    }
    public void OnExitState(CrewManager crewManager, Crew currentCrew)
    {
    }
    public ICrewState OnUpdateState(CrewManager crewManager, Crew currentCrew)
    {
        return  crewManager.crewStateManager.crewLowSanityState;
    }

    public void ActivateAnimator(Crew currentCrew, CrewManager crewManager)
    {
        // Needs crewObject to be set; OnEnterState checks for it before calling here.
        currentCrew.crewObject.crewClickableObject.animator.SetTrigger(crewManager.crewStateManager.crewLowSanityHash);
    }
}
