using System;
using UnityEngine;

/// <summary>
/// One slot for a crew member: a job, a bed, a patient's bed, a recreation place, a cell, a holding place or a seat on a
/// submarine. Assigning and removing crew keeps both sides in step: the crew member's role and building fields, and the
/// building's crew lists (whose change events drive the building's checks).
/// </summary>
[Serializable]
public class BuildingRole
{
    [Serializable]
    public struct SaveEntityData
    {
        public string uniqueID;
        public RoleType roleType;
        public CrewSpecialistType specialistTypeRequired;
        public bool autoAssignmentLocked;
        public bool isAutomated;
        public string submarineUID;
    }

    public RoleType roleType;
    public CrewSpecialistType specialistTypeRequired;
    /// <summary>Locked roles are left alone by the automatic crew assignment.</summary>
    public bool autoAssignmentLocked;
    public BuildingModule buildingModule;
    [NonSerialized] public ControllableUnit submarineModule;
    [NonSerialized] public Crew crewMemberInRole;
    public string uniqueID = "";
    [SerializeField] private bool isAutomated;

    /// <summary>An automated role (filled by an automation attachment) counts as staffed without crew.</summary>
    public bool IsAutomated { get => isAutomated; set => isAutomated = value; }

    public void GenerateUniqueID() => uniqueID = Guid.NewGuid().ToString();

    /// <summary>Can crew of this type take the role? Any crew may, unless an exact match is asked for, or a specialist
    /// (or genius) for a specialist's role; Basic crew only count as a match for Basic roles.</summary>
    public bool CrewEliegableForRole(CrewSpecialistType crewType, bool requireExactMatch, bool requireSpecialist)
    {
        if (specialistTypeRequired == CrewSpecialistType.Any || crewType == specialistTypeRequired) return true;
        if (requireExactMatch) return false;
        if (requireSpecialist && specialistTypeRequired != CrewSpecialistType.Generalist && specialistTypeRequired != CrewSpecialistType.Basic)
            return crewType == CrewSpecialistType.Genius;
        return true;
    }

    /// <summary>Weight of the role in the building's efficiency: a Basic role counts once, any other twice.</summary>
    public int GetRoleEfficiencyContribution() => specialistTypeRequired == CrewSpecialistType.Basic ? 1 : 2;

    public void AssignCrewToRole(Crew crew, bool fromLoad)
    {
        if (crew == null) return;
        if (crewMemberInRole != null && crewMemberInRole != crew) RemoveCrewFromRole(false, false);
        crewMemberInRole = crew;

        switch (roleType)
        {
            case RoleType.Workplace:
                crew.crewWorkplaceRole = this;
                AddTo(buildingModule?.allWorkplaceCrew, crew);
                crew.SetWorkplaceBuildingModule(buildingModule, !fromLoad);
                break;
            case RoleType.Residential:
                crew.crewResidentialRole = this;
                AddTo(buildingModule?.allResidentialCrew, crew);
                crew.SetResidentialBuildingModule(buildingModule);
                break;
            case RoleType.HoldingArea:
                crew.crewHoldingRole = this;
                break;
            case RoleType.Patient:
                crew.crewPatientRole = this;
                crew.SetHospitalBuildingModule(buildingModule);
                if (buildingModule?.medicalBayModule != null && !buildingModule.medicalBayModule.patientsInHospital.Contains(crew)) buildingModule.medicalBayModule.patientsInHospital.Add(crew);
                break;
            case RoleType.Recreation:
                crew.crewRecreationRole = this;
                AddTo(buildingModule?.allRecreationCrew, crew);
                crew.SetRecreationBuildingModule(buildingModule);
                break;
            case RoleType.Submarine:
                crew.crewSubmarineRole = this;
                break;
            case RoleType.Prisoner:
                crew.crewPrisonRole = this;
                AddTo(buildingModule?.allPrisonerCrew, crew);
                break;
        }
    }

    /// <param name="manuallyRemoved">Removed by the player: the role is then locked against automatic reassignment.</param>
    /// <param name="searchForNextRole">The crew member looks for what to do next (e.g. becomes unemployed); false when they are moving straight to another role.</param>
    public void RemoveCrewFromRole(bool manuallyRemoved = false, bool searchForNextRole = true)
    {
        Crew crew = crewMemberInRole;
        if (crew == null) return;
        crewMemberInRole = null;
        if (manuallyRemoved) autoAssignmentLocked = true;

        switch (roleType)
        {
            case RoleType.Workplace:
                if (crew.crewWorkplaceRole == this) crew.crewWorkplaceRole = null;
                buildingModule?.allWorkplaceCrew.Remove(crew);
                if (crew.crewWorkplaceRole == null) crew.SetWorkplaceBuildingModule(null, searchForNextRole);
                break;
            case RoleType.Residential:
                if (crew.crewResidentialRole == this) crew.crewResidentialRole = null;
                buildingModule?.allResidentialCrew.Remove(crew);
                if (crew.crewResidentialRole == null) crew.SetResidentialBuildingModule(null);
                break;
            case RoleType.HoldingArea:
                if (crew.crewHoldingRole == this) crew.crewHoldingRole = null;
                break;
            case RoleType.Patient:
                if (crew.crewPatientRole == this) { crew.crewPatientRole = null; crew.SetHospitalBuildingModule(null); }
                buildingModule?.medicalBayModule?.patientsInHospital.Remove(crew);
                break;
            case RoleType.Recreation:
                if (crew.crewRecreationRole == this) { crew.crewRecreationRole = null; crew.SetRecreationBuildingModule(null); }
                buildingModule?.allRecreationCrew.Remove(crew);
                break;
            case RoleType.Submarine:
                if (crew.crewSubmarineRole == this) crew.crewSubmarineRole = null;
                break;
            case RoleType.Prisoner:
                if (crew.crewPrisonRole == this) crew.crewPrisonRole = null;
                buildingModule?.allPrisonerCrew.Remove(crew);
                break;
        }
    }

    private static void AddTo(System.Collections.ObjectModel.ObservableCollection<Crew> crewList, Crew crew)
    {
        if (crewList != null && !crewList.Contains(crew)) crewList.Add(crew);
    }

    public object SaveData() => new SaveEntityData
    {
        uniqueID = uniqueID,
        roleType = roleType,
        specialistTypeRequired = specialistTypeRequired,
        autoAssignmentLocked = autoAssignmentLocked,
        isAutomated = isAutomated,
        submarineUID = submarineModule != null && submarineModule.savableEntity != null ? submarineModule.savableEntity.uniqueID : "-1",
    };

    public void LoadData(object saveData)
    {
        var data = (SaveEntityData)saveData;
        uniqueID = data.uniqueID;
        roleType = data.roleType;
        specialistTypeRequired = data.specialistTypeRequired;
        autoAssignmentLocked = data.autoAssignmentLocked;
        isAutomated = data.isAutomated;
        if (!string.IsNullOrEmpty(data.submarineUID) && data.submarineUID != "-1")
            submarineModule = SceneReferenceController.SR.prefabManager.GetControllableUnit(data.submarineUID);
    }
}
