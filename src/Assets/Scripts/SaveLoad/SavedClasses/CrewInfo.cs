/*
 * Stores one crew member's saved data. This covers their name, role, status, age and sprite index,
 * vitals keyed by int, skill values and multipliers, and the save IDs of the building modules they
 * live in, work in, are in and are heading to. It also keeps an optional last viewed position,
 * plus their current and previous state with a wait time.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CrewInfo
{
    public SerializableVector3 savedCrewTransform;
    public SerializableVector3 savedCrewRotation;
    public int savedCrewId;
    public int savedCrewSpriteIndex;
    public string savedCrewFirstName;
    public string savedCrewLastName;
    public string crewRole;
    public string crewStatus;
    public string crewDescription;
    public int crewAge;
    public Dictionary<int, VitalInstance> vitalInstances;
    public float[] crewSkills;
    public float[] crewSkillMultipliers;
    public string livingQuartersBuildingModuleUID;
    public string destinationBuildingModuleUID;
    public string currentBuildingModuleUID;
    public string workplaceBuildingModuleUID;
    public bool hasLastViewedPosition;
    public SerializableVector3 lastViewedPosition;
    public int previousStateIndex;
    public int currentStateIndex;
    public CrewState previousState;
    public CrewState currentState;
    public float stateWaitTime;

    /// <summary>
    /// The parameters pass the current state before the previous one, which is the reverse of the
    /// field order, so callers must keep to this order. The arrays and the dictionary are kept by
    /// reference, so later changes made by the caller show up here. Position, rotation and id are
    /// not parameters and have to be assigned separately.
    /// </summary>
    public CrewInfo(int pSavedCrewSpriteIndex, string pSavedCrewFirstName, string pSavedCrewLastName, string pcrewRole, string pcrewStatus, string pcrewDescription, int pcrewAge, Dictionary<int, VitalInstance> pVitalInstances, float[] pcrewSkills, float[] pcrewSkillMultipliers, string plivingQuartersBuildingModule, string pdestinationBuildingModule, string pcurrentBuildingModule, string pworkplaceBuildingModule, bool pHasLastViewedPosition, SerializableVector3 pLastViewedPosition, int pPreviousStateIndex, int pCurrentStateIndex, CrewState pCurrentState, CrewState pPreviousState, float pStateWaitTime)
    {
        savedCrewSpriteIndex = pSavedCrewSpriteIndex;
        savedCrewFirstName = pSavedCrewFirstName;
        savedCrewLastName = pSavedCrewLastName;
        crewRole = pcrewRole;
        crewStatus = pcrewStatus;
        crewDescription = pcrewDescription;
        crewAge = pcrewAge;
        vitalInstances = pVitalInstances;
        crewSkills = pcrewSkills;
        crewSkillMultipliers = pcrewSkillMultipliers;
        livingQuartersBuildingModuleUID = plivingQuartersBuildingModule;
        destinationBuildingModuleUID = pdestinationBuildingModule;
        currentBuildingModuleUID = pcurrentBuildingModule;
        workplaceBuildingModuleUID = pworkplaceBuildingModule;
        hasLastViewedPosition = pHasLastViewedPosition;
        lastViewedPosition = pLastViewedPosition;
        currentState = pCurrentState;
        previousState = pPreviousState;
        stateWaitTime = pStateWaitTime;
    }
}
