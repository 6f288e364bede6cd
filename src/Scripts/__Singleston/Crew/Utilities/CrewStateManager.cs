using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using System.Collections.Generic;

public class CrewStateManager : MonoBehaviour
{
    [Header("Crew States")]
    public BuildingManager buildingManager;
    public CrewManager crewManager;
    public CrewNavigationManager crewNavigationManager;
    public CrewObjectPoolManager crewObjectPoolManager;

    #region First Person View States

    [Header("States - References")]
    public CrewIdleState crewIdleState = new CrewIdleState();
    public CrewLowSanityState crewLowSanityState = new CrewLowSanityState();
    public CrewWanderState crewWanderState = new CrewWanderState();
    public CrewMovingToBuilding crewMovingToBuilding = new CrewMovingToBuilding();
    public CrewDeadState crewDeadState = new CrewDeadState();

    #endregion

    [Header("Object Pooling State")]
    public List<ICrewState> allStates = new List<ICrewState>();
    public List<ICrewState> allNonPoolableStates = new List<ICrewState>();

    [Header("Crew Animator Hash")]
    public int crewIdleHash;
    public int crewWalkHash;
    public int crewDyingHash;
    public int crewStarvingHash;
    public int crewSuffocatingHash;
    public int crewLowSanityHash;

    #region Class Setup

    private void Awake()
    {
        PopulateAllStateLists();

        // These names must match the Animator's parameter names.
        crewIdleHash = Animator.StringToHash("isIdle");
        crewWalkHash = Animator.StringToHash("isWalking");
        crewDyingHash = Animator.StringToHash("isDead");
        crewLowSanityHash = Animator.StringToHash("isLowSanity");
    }

    #endregion

    #region Crew State Update

    private bool checkingCrewStates;
    /// <summary>
    /// Every crew member's state is updated once per 0.5 s.
    /// </summary>
    private WaitForSeconds checkCrewStateDelay = new WaitForSeconds(0.5f);

    private void Start()
    {
        UpdateCrewStates(true);
    }

    /// <summary>
    /// Starts the loop only when it is not running. Passing false while it runs does not stop it.
    /// </summary>
    public void UpdateCrewStates(bool toggle)
    {
        if (!checkingCrewStates)
        {
            checkingCrewStates = toggle;
            StartCoroutine(UpdateCrewState());
        }
    }

    /// <summary>
    /// Updates each crew member's current state and last state - This will then perform the relevant action in game Environment.
    /// </summary>
    public IEnumerator UpdateCrewState()
    {
        while (checkingCrewStates)
        {
            for (int j = 0; j < crewManager.allCrew.Count; j++)
            {
                // Enter runs when the current state differs by reference from last tick's. This
                // covers states assigned directly rather than through SetSpecificCrewState.
                if (crewManager.allCrew[j].iCurrentState != crewManager.allCrew[j].iPreviousState)
                {
                    crewManager.allCrew[j].iCurrentState.OnEnterState(crewManager, crewManager.allCrew[j]);
                }

                crewManager.allCrew[j].iPreviousState = crewManager.allCrew[j].iCurrentState;

                // Set New Crew State, Execute
                crewManager.allCrew[j].iCurrentState = crewManager.allCrew[j].iCurrentState.OnUpdateState(crewManager, crewManager.allCrew[j]);

                // Exit runs in the same tick that the update returns a state of a different type.
                // The new state's enter runs on the next tick.
                if (crewManager.allCrew[j].iCurrentState.GetType() != crewManager.allCrew[j].iPreviousState.GetType())
                {
                    crewManager.allCrew[j].iPreviousState.OnExitState(crewManager, crewManager.allCrew[j]);
                }
            }

            yield return checkCrewStateDelay;
        }
    }

    #endregion

    #region Public Util

    /// <summary>
    /// Sets a specific given state for a particular crew member, within the crew manager
    /// </summary>
    /// <param name="currentCrew">Current crew to have their state changed</param>
    /// <param name="newState">State to set the crew to</param>
    public void SetSpecificCrewState(Crew currentCrew, ICrewState newState)
    {
        // Exits the old state and enters the new one immediately, even when both are the same
        // instance.
        currentCrew.iPreviousState = currentCrew.iCurrentState;
        currentCrew.iPreviousState.OnExitState(crewManager, currentCrew);

        // For readability
        currentCrew.iCurrentState = newState;
        currentCrew.iCurrentState.OnEnterState(crewManager, currentCrew);
    }

    public void PopulateAllStateLists()
    {
        allStates.Add(crewIdleState);
        allStates.Add(crewWanderState);
        allStates.Add(crewMovingToBuilding);

        allStates.Add(crewWanderState);

        // States which are not able to be pooled and should assign an item an actual gameobject, rather than a fake one while it does its job.
        allNonPoolableStates.Add(crewMovingToBuilding);
    }

    /// <summary>
    /// Compared by reference. Only states in allNonPoolableStates return false, and an empty list
    /// makes every state poolable.
    /// </summary>
    public bool isPoolableState(ICrewState currentState)
    {
        bool isPoolable = true;

        for (int j = 0; j < allNonPoolableStates.Count; j++)
        {
            if (currentState == allNonPoolableStates[j])
            {
                isPoolable = false;
                break;
            }
        }

        return isPoolable;
    }

    #endregion
}
