/*
 * Treats crew members listed as hospital patients by lowering their health affectors on a timed
 * coroutine. CheckTreatableCrew starts TreatCrew only when none is running, guarded by
 * checkingCrewForTreatment. Each pass subtracts AffectorDecrease, which scales with building
 * efficiency, from every affector and discharges patients whose health is full and whose affectors
 * are all zero. Passes repeat one day divided by the number of treatments per day apart until no
 * patients remain, and patients are removed from their role whenever the building is not fully
 * functional or is destroyed. TimeRemainingUntilDischarge estimates the whole days left from the
 * same rate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class HospitalModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    /// <summary>
    /// Patients currently under treatment; the coroutine ends once this list is empty.
    /// </summary>
    public List<Crew> patientsInHospital = new List<Crew>();

    public BuildingModule buildingModule;
    
    [Header("Hospital Variables.")]
    public float affectorDecreaseRate;
    public int numberOfTreatmentsPerDay;
    private WaitForSeconds treatmentDelay;
    /// <summary>
    /// True while a TreatCrew coroutine is running, which prevents a second one from starting.
    /// </summary>
    public bool checkingCrewForTreatment = false;

    #region Inherited Save Data

    [Serializable]
    public struct SaveableData
    {
        public float affectorDecrease;
        public int treatmentCapacity;
        public int numberOfTreatmentsPerDay;
        public bool checkingCrewForTreatment;
    }

    #endregion

    /// <summary>
    /// Zero when efficiency is zero or negative; otherwise the rate scaled by the efficiency
    /// percentage, so a rate of 4 at efficiency 50 gives 2 per treatment.
    /// </summary>
    public float AffectorDecrease 
    {  get 
        {
            if ((buildingModule.buildingEfficiencyScore / 100f) <= 0)
            {
                return 0;
            }

            return (affectorDecreaseRate * (buildingModule.buildingEfficiencyScore / 100f));
        }    
    }

    private void Start()
    {
        // Example: a 600-second day with 4 treatments per day waits 150 seconds between passes.
        treatmentDelay = new WaitForSeconds((float)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / numberOfTreatmentsPerDay);
    }

    public void CheckTreatableCrew()
    {
        if (!checkingCrewForTreatment)
        {
            checkingCrewForTreatment = true;
            StartCoroutine(TreatCrew());
        }
    }

    public string TimeRemainingUntilDischarge(Crew crew)
    {
        // When the building is not fully functional, all patients are removed before the estimate
        // is made.
        if (!buildingModule.FullyFunctional)
        {
            RemoveAllPatients();
        }

        if(AffectorDecrease <= 0) {
            return "N/A";
        }

        // Find remaining healthD
        var currentHealth = crew.ReturnVitalInstance(VitalsList.Health).currentValue;
        // Example: max 100, current 70 and decrease 4 give ceil(30 / 4) = 8, plus 1 makes 9
        // treatments, and at 4 per day that is 2.25 days.
        var numberOfDays = ((Mathf.Ceil((crew.ReturnVitalInstance(VitalsList.Health).maxValue - currentHealth) / AffectorDecrease)) + 1) / numberOfTreatmentsPerDay;

        // Convert current health to number of treatments
        var timeSpan = TimeSpan.FromSeconds(numberOfDays * 24d * 60d * 60d);

        // "%d" keeps only whole days, so 2.25 days shows "2", and anything under a day shows "0",
        // which is replaced by "<1".
        var timeFormat = timeSpan.ToString(@"%d");
        if (timeFormat.Equals("0"))
        {
            timeFormat = "<1";
        }

        return timeFormat;
    }

    private IEnumerator TreatCrew()
    {
        // The first pass waits one real-time second regardless of time scale.
        yield return new WaitForSecondsRealtime(1);

        while (patientsInHospital.Count > 0 && checkingCrewForTreatment)
        {
            if (!buildingModule.FullyFunctional)
            {
                RemoveAllPatients();
            }

            // Walks from the end so that an entry leaving the list during the pass does not shift
            // the entries still to be visited.
            for (var i = patientsInHospital.Count - 1; i >= 0; i--)
            {
                patientsInHospital[i].SetInjuryHealthAffector(
                    patientsInHospital[i].InjuryHealthAffector - AffectorDecrease, CrewHealthAffector.None);
                patientsInHospital[i].LowQualityAirHealthAffector -= AffectorDecrease;
                patientsInHospital[i].LowQualityFoodHealthAffector -= AffectorDecrease;
                patientsInHospital[i].NoFoodHealthAffector -= AffectorDecrease;
                patientsInHospital[i].NoOxygenHealthAffector -= AffectorDecrease;
                patientsInHospital[i].InsomniaHealthAffector -= AffectorDecrease;

                // If all health affectors are at 0, set crew to healed and stop treatments.
                if ((patientsInHospital[i].vitalValues[VitalsList.Health].currentValue >= 100) && 
                    (patientsInHospital[i].InjuryHealthAffector == 0 && 
                     patientsInHospital[i].LowQualityAirHealthAffector == 0 && 
                     patientsInHospital[i].LowQualityFoodHealthAffector == 0 && 
                     patientsInHospital[i].NoFoodHealthAffector == 0 && 
                     patientsInHospital[i].NoOxygenHealthAffector == 0 && 
                     patientsInHospital[i].InsomniaHealthAffector == 0))
                {
                    DischargeCrew(patientsInHospital[i], true);
                }
            }

            // The loop stops once no patients remain or the flag has been cleared.
            yield return treatmentDelay;
        }

        // Reset so that a later CheckTreatableCrew call can start a new coroutine.
        checkingCrewForTreatment = false;
    }

    /// <summary>
    /// Healed crew lose their incapacitation and leave the patient role; unhealed crew are marked
    /// incapacitated by sickness and stay in the role, and isPatient is cleared in both cases.
    /// </summary>
    private void DischargeCrew(Crew crew, bool successfullyHealed)
    {
        if (successfullyHealed)
        {
            crew.SetCrewMemberIncapacitated(false, CrewHealthAffector.None);
        }
        else
        {
            // Below will be called with an injury that cannot be healed with this process, i.e. death, broken limbs, etc.
            crew.SetCrewMemberIncapacitated(true, CrewHealthAffector.Sickness);
        }

        crew.isPatient = false;

        // Patients may also be removed when oxygen runs out, see RemoveAllPatients()
        if (successfullyHealed) {
            crew.crewPatientRole.RemoveCrewFromRole();
        }       
    }

    private void RemoveAllPatients()
    {
        // Iterates backwards so that role removal can drop entries from the list during the loop.
        for (var j = patientsInHospital.Count() - 1; j >= 0; j--)
        {
            patientsInHospital[j].crewPatientRole.RemoveCrewFromRole();
        }
    }

    public void OnPrePlacement() { }
    public void OnCancelPrePlacement() { }
    public void OnPlacementComplete() { }
    public void OnConstructionComplete() { }
    public void OnFunctional() { }
    public void OnNonFunctional() { }
    public void OnSelect() { }
    public void OnDeselect() { }

    public void OnDestroyBuilding()
    {
        // Unregisters from the hospital manager before releasing the patients.
        SceneReferenceController.SR.hospitalManager.hospitalBuildings.Remove(buildingModule);

        RemoveAllPatients();
    }

    public void OnNoEnergy() { }
    public void OnNoOxygen() { }
    public void OnManualPowerToggle(bool toggle) { }
    public void OnConnectionCompleteMale(BuildingModule buildingModule) { }
    public void OnConnectionCompleteFemale(BuildingModule buildingModule) { }

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    #region Inherited Save

    public object SaveData()
    {
        return new SaveableData
        {
            affectorDecrease = AffectorDecrease,
            numberOfTreatmentsPerDay = numberOfTreatmentsPerDay,
            checkingCrewForTreatment = checkingCrewForTreatment
        };
    }

    public void LoadData(object o)
    {
        // Of the saved fields, only the per-day treatment count is read back.
        var data = (SaveableData)o;

        numberOfTreatmentsPerDay = data.numberOfTreatmentsPerDay;
    }

    #endregion
}
