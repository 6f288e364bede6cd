/*
 * Tracks hospital buildings and puts a crew member into the first free patient role.
 * FindAvailableTreatmentSlot scans buildings in list order and skips those not fully functional.
 * It tries each empty secondary role until the assignment manager accepts one, then sets the crew
 * member's workplace and has that building's medical bay recheck its patients. If no role accepts,
 * nothing changes. Saving stores each building's unique ID, and loading resolves those IDs back to
 * buildings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HospitalManager : MonoBehaviour, ISaveable
{
    public List<BuildingModule> hospitalBuildings = new List<BuildingModule>();

    public void FindAvailableTreatmentSlot(Crew crewToAssign)
    {
        for (int i = 0; i < hospitalBuildings.Count; i++)
        {
            if (!hospitalBuildings[i].FullyFunctional)
                continue;

            for (int j = 0; j < hospitalBuildings[i].secondaryBuildingRoles.Count; j++)
            {
                if (hospitalBuildings[i].secondaryBuildingRoles[j].crewMemberInRole != null)
                    continue;

                // The assignment manager can refuse a role, in which case the search moves on to
                // the next empty role.
                if (SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignPatientToHospital(crewToAssign, hospitalBuildings[i].secondaryBuildingRoles[j]))
                {
                    crewToAssign.SetWorkplaceBuildingModule(hospitalBuildings[i], searchForNextRole: true);
                    hospitalBuildings[i].medicalBayModule.CheckTreatableCrew();
                    // Returns after the first success, so one call places the crew member in at
                    // most one role.
                    return;
                }
            }
        }
    }

    #region Save Logic

    [Serializable]
    public struct SaveEntityData
    {
        public List<string> hospitalUIDs;
    }

    public object SaveData()
    {
        List<string> _hBuildingUIDs = new List<string>();
        for (int i = 0; i < hospitalBuildings.Count; i++)
        {
            _hBuildingUIDs.Add(hospitalBuildings[i].savableEntity.uniqueID);
        }

        return new SaveEntityData()
        {
            hospitalUIDs = _hBuildingUIDs
        };
    }

    public void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;
        for (int i = 0; i < data.hospitalUIDs.Count; i++)
        {
            // Appends to the existing list without clearing it first.
            hospitalBuildings.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.hospitalUIDs[i]));
        }
    }

    #endregion
}
