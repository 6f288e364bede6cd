/*
 * Holds the details of a clone to be spawned: its cloning lab, specialist type, names, state,
 * lifespan, aggression chance and trait. A save struct replaces the lab reference with its unique
 * ID, and loading turns that ID back into the lab.
 */
using UnityEngine;

public class CloneInfo
{
    public BuildingModule cloningLabToSpawnIn;
    public CrewSpecialistType specialistType;
    public string firstName;
    public string surname;
    public CloneStates cloneState;
    public int cloneLifespan;
    public int cloneAggressionChance;
    public ECATrait trait;

    [System.Serializable]
    public struct SaveEntityData
    {
        public string cloningLabID;
        public CrewSpecialistType crewSpecialistType;
        public string firstName;
        public string surname;
        public CloneStates cloneState;
        public int cloneLifespan;
        public int cloneAggressionChance;
        public ECATrait trait;
    }

    public object SaveData()
    {
        // A null lab throws here, because the lab is stored only by its unique ID.
        var cloningLabID = cloningLabToSpawnIn.savableEntity.uniqueID;

        var data = new SaveEntityData()
        {
            cloningLabID = cloningLabID,
            crewSpecialistType = specialistType,
            firstName = firstName,
            surname = surname,
            cloneState = cloneState,
            cloneLifespan = cloneLifespan,
            cloneAggressionChance = cloneAggressionChance,
            trait = trait
        };

        return data;
    }

    public void LoadData(object loadData)
    {
        var data = (SaveEntityData)loadData;
        // The lab reference is rebuilt by looking up the saved ID through the prefab manager.
        cloningLabToSpawnIn = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.cloningLabID);
        specialistType = data.crewSpecialistType;
        firstName = data.firstName;
        surname = data.surname;
        cloneState = data.cloneState;
        cloneLifespan = data.cloneLifespan;
        cloneAggressionChance = data.cloneAggressionChance;
        trait = data.trait;
    }


}
