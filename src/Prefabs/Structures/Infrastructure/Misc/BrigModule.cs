/*
 * Runs a brig building, where prisoner roles on the attached BuildingModule are matched by
 * position to entries in CrewInBrig, each one the sentence record for that slot. SentenceCrew
 * assigns crew to a prisoner slot and rolls the outcome straight away; each powered day change
 * advances active sentences, and a finished sentence releases the crew and applies the outcome.
 * Losing energy starts a 50-second delayed release of all prisoners that OnFunctional cancels,
 * while switching power off or destroying the building releases everyone at once as aborted.
 * OnPlacementComplete or LoadData must run first, since they size CrewInBrig and subscribe to day
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using UnityEngine;

public class BrigModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    [Header("Brig Module")]
    public BuildingModule buildingModule;
    /// <summary>
    /// Number of prisoner roles, recounted on placement and load and used as the bound of the
    /// day-change loop.
    /// </summary>
    private int PrisonerHousingSpaces = 1;
    public Crew CurrentSelectedCrew;

    /// <summary>
    /// Entry i describes the i-th prisoner role in buildingRoles order, so both must keep the same
    /// length and order.
    /// </summary>
    public SentenceDetails[] CrewInBrig;

    /// <summary>
    /// Non-null while a delayed release is pending; saved as a flag so the wait restarts after
    /// loading.
    /// </summary>
    private Coroutine delayedAbortCoroutine;

    public enum BrigResult
    {
        Success,
        Injury,
        Critical,
        Aborted,
        UnKnown
    }

    /// <summary>
    /// A slot is in use only while IsActive is true; an idle slot holds the defaults of a five-day
    /// sentence with no result.
    /// </summary>
    [Serializable]
    public class SentenceDetails
    {
        public int DaysToServe;
        public int DaysCompleted;

        public BrigResult Result;

        public bool IsActive;

        public void SetToDefault()
        {
            DaysToServe = 5;
            DaysCompleted = 0;
            Result = BrigResult.UnKnown;
            IsActive = false;
        }

        public SentenceDetails(int daysToServe, BrigResult result)

        {
            DaysToServe = daysToServe;
            DaysCompleted = 0;
            Result = result;
            IsActive = false;
        }

        public SentenceDetails()
        {
            SetToDefault();
        }
    }

    /// <summary>
    /// index picks both the prisoner role and its matching slot; days of -1 keeps the slot's
    /// current DaysToServe, five after a reset, and a passed crew replaces CurrentSelectedCrew.
    /// </summary>
    public void SentenceCrew(int index, int days = -1, Crew crew = null)
    {
        if (crew != null) CurrentSelectedCrew = crew;
        // Refuses when no crew is selected or when this slot's role already holds the selected
        // crew; by operator precedence the two role checks are joined by && and that pair is then
        // joined to the null check by ||.
        if (CurrentSelectedCrew == null ||
            buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index)
                .crewMemberInRole != null && buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner)
                .ElementAt(index).crewMemberInRole == CurrentSelectedCrew)
        {
            Debug.LogWarning("Error trying to sentence crew, slot filled or no crew object present to sentence");
            return;
        }

        if (days != -1)
        {
            CrewInBrig[index].DaysToServe = days;
        }

        //assign them to the brig
        SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(CurrentSelectedCrew,
            buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index), true);

        //Add them to list of prisoners
        SceneReferenceController.SR.crewManager.allPrisonedCrew.Add(CurrentSelectedCrew);

        //Remove from role
        if (CurrentSelectedCrew.crewWorkplaceRole != null)
            CurrentSelectedCrew.crewWorkplaceRole.RemoveCrewFromRole();

        // The outcome is rolled now from the full sentence length and only applied when the
        // prisoner is released.
        CrewInBrig[index].Result = DetermineBrigResult(CurrentSelectedCrew, CrewInBrig[index].DaysToServe);
        CrewInBrig[index].IsActive = true;
    }

    /// <summary>
    /// An empty role still resets the slot so it reads as free again.
    /// </summary>
    private void ReleasePrisoner(int index)
    {
        var PrisonerRole = buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index);
        Crew crew = PrisonerRole.crewMemberInRole;
        if (crew == null)

        {
            Debug.LogError("Error: Trying to release a prisoner that is null");
            CrewInBrig[index].SetToDefault();
            return;
        }

        // Only Success and Injury clear the crew's aggression and unlock the achievement; Injury
        // also sets an injury health affector of 100 minus the incapacitation threshold and shows
        // a negative alert, while other results leave aggression untouched.
        switch (CrewInBrig[index].Result)
        {
            case BrigResult.Success:
            case BrigResult.Injury:
                crew.IsCrewAggressive = false;
                crew.hasAggressionChance = false;
                crew.crewAggressionChance = 0;
                AchievementManager.UnlockAchievement(Achievement.Id12_AngerManagement);
                if (CrewInBrig[index].Result == BrigResult.Injury)
                {
                    crew.SetInjuryHealthAffector((100f - SceneReferenceController.SR.crewManager.crewIncapacitatedHealthThreshold));
                    SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(
                        Assets.SimpleLocalization.LocalizationManager.Localize("_AlertBrigResultInjury",
                            new[] { crew.crewFirstName, crew.crewLastName }), OutcomePanels.Negative);
                }
                else SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(
                    Assets.SimpleLocalization.LocalizationManager.Localize("_AlertBrigResultSuccess",
                        new[] { crew.crewFirstName, crew.crewLastName }), OutcomePanels.Positive);

                break;
            case BrigResult.Critical:
                break;
            case BrigResult.Aborted:
                break;
            case BrigResult.UnKnown:
                break;
        }

        // Whatever the outcome, the crew is barred from re-entering this building, unassigned from
        // it, dropped from the prisoner list, and the slot reset.
        crew.SetDoNotEnterBuildingModule(buildingModule);

        SceneReferenceController.SR.crewManager.crewAssignmentManager.RemoveCrewFromBuilding(crew,
            buildingModule);

        SceneReferenceController.SR.crewManager.allPrisonedCrew.Remove(crew);

        CrewInBrig[index].SetToDefault();
    }

    /// <summary>
    /// Compares one uniform roll in [0, 1] against the success chance; only Success or Injury can
    /// come out of it.
    /// </summary>
    public BrigResult DetermineBrigResult(Crew crew, int lengthOfSentence)
    {
        if (UnityEngine.Random.Range(0f, 1f) < CalculateSuccessChance(crew, lengthOfSentence)) return BrigResult.Success;
        return BrigResult.Injury;
    }

    /// <summary>
    /// Chance is sentence days times a factor, divided by lifespan. Example: a 5-day sentence for a
    /// non-specialist with lifespan 100 gives 5 × 5 / 100 = 0.25, and a specialist uses factor 3,
    /// giving 0.15. Crew without a lifespan, or a missing crew, use 100, and a chance above 1
    /// always succeeds.
    /// </summary>
    public float CalculateSuccessChance(Crew crew, int lengthOfSentence)
    {
        float crewDeathTime;
        if (crew != null) crewDeathTime = crew.hasLifespan ? crew.crewLifespan : 100;
        else
        {
            Debug.LogError("Called brig outcome result without crew, using default value");
            crewDeathTime = 100;
        }

        var hardMode = 5;
        if (crew != null && crew.crewSpecialistType != CrewSpecialists.None)
        {
            hardMode = 3;
        }

        // The integer product is divided by a float, so the result keeps its fraction.
        return ((lengthOfSentence * hardMode) / crewDeathTime);
    }

    public void ResetInActiveSlots()
    {
        CrewInBrig = ResetInActiveSlots(CrewInBrig);
    }

    /// <summary>
    /// Works in place: the passed array is changed and the same reference returned, so the call in
    /// SaveData also resets the live slots.
    /// </summary>
    public SentenceDetails[] ResetInActiveSlots(SentenceDetails[] oldList)
    {
        for (var i = 0; i < oldList.Length; i++)
        {
            if (oldList[i].IsActive) continue;
            oldList[i].SetToDefault();
        }

        return oldList;
    }

    /// <summary>
    /// Without full power the whole day is skipped, so sentences pause rather than advance.
    /// </summary>
    private void OnDayChange(object o, int value)
    {
        if (buildingModule.CurrentPower < buildingModule.RequiredPower)
        {
            return;
        }

        for (var i = 0; i < PrisonerHousingSpaces; i++)
        {
            if (!CrewInBrig[i].IsActive) continue;
            // Release comes when the count reaches DaysToServe; a 5-day sentence frees the
            // prisoner on the fifth powered day change after sentencing.
            CrewInBrig[i].DaysCompleted++;
            if (CrewInBrig[i].DaysToServe <= CrewInBrig[i].DaysCompleted)
                ReleasePrisoner(i);
        }
    }

    /// <summary>
    /// Idle slots are ignored; an active slot whose role is empty is only reset, otherwise the
    /// result becomes Aborted so the release applies no outcome.
    /// </summary>
    public void AbortCrew(int index)
    {
        if (!CrewInBrig[index].IsActive) return;
        if (buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).ElementAt(index)
                .crewMemberInRole == null)
        {
            CrewInBrig[index].SetToDefault();
            return;
        }

        CrewInBrig[index].Result = BrigResult.Aborted;
        ReleasePrisoner(index);
    }

    //Release all crew on the Station is deconstructed/destroyed
    private void AbortAll()
    {
        for (var index = 0; index < CrewInBrig.Length; index++)
        {
            AbortCrew(index);
        }
    }

    /// <summary>
    /// Returns the first slot that is not active, or -1 when every slot is in use or there are
    /// none.
    /// </summary>
    public int GetOpenSlot()
    {
        for (var i = 0; i < CrewInBrig.Length; i++)
        {
            if (!CrewInBrig[i].IsActive) return i;
        }

        return -1;
    }

    //Save data

    #region ISaveable

    [Serializable]
    public struct SaveEntityData
    {
        public SentenceDetails[] SavedCrewInBrig;
        public bool currentlyAborting;
    }

    /// <summary>
    /// Inactive slots are reset before saving, and a pending delayed release is stored only as a
    /// flag.
    /// </summary>
    public object SaveData()
    {
        SaveEntityData data = new SaveEntityData();
        data.SavedCrewInBrig = ResetInActiveSlots(CrewInBrig);
        data.currentlyAborting = delayedAbortCoroutine != null;
        return data;
    }

    public void LoadData(object loadData)
    {
        SaveEntityData entityData = (SaveEntityData)loadData;
        // Does for a loaded building the sizing and day-change subscription that
        // OnPlacementComplete does for a new one, taking the slot array from the save.
        PrisonerHousingSpaces = buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).Count();
        CrewInBrig = entityData.SavedCrewInBrig;
        SceneReferenceController.SR.dayCycleController.OnDayChange += OnDayChange;

        if (entityData.currentlyAborting)
        {
            // A pending release restarts with the full 50-second wait, not the time that was left
            // when saved.
            delayedAbortCoroutine = StartCoroutine(ReleaseCrewAfterDelay());
        }
        else
        {
            delayedAbortCoroutine = null;
        }
    }

    #endregion

    #region IBuilding

    public void OnPrePlacement()
    {
    }

    public void OnCancelPrePlacement()
    {
    }

    /// <summary>
    /// Gives each prisoner role a fresh default slot, then starts listening for day changes.
    /// </summary>
    public void OnPlacementComplete()
    {
        PrisonerHousingSpaces = buildingModule.buildingRoles.Where(x => x.roleType == RoleType.Prisoner).Count();
        CrewInBrig = new SentenceDetails[PrisonerHousingSpaces];
        for (var i = 0; i < PrisonerHousingSpaces; i++)
        {
            CrewInBrig[i] = new SentenceDetails();
        }

        //Subscribe to the day change
        SceneReferenceController.SR.dayCycleController.OnDayChange += OnDayChange;
    }

    public void OnConstructionComplete()
    {
    }

    public void OnFunctional()
    {
        // Power restored before the delay ran out cancels the pending release.
        if (delayedAbortCoroutine != null)
        {
            StopCoroutine(delayedAbortCoroutine);
            delayedAbortCoroutine = null;
        }
    }

    public void OnNonFunctional()
    {
    }

    public void OnSelect()
    {
    }

    public void OnDeselect()
    {
    }

    /// <summary>
    /// Stops listening for day changes first, then releases every prisoner as aborted.
    /// </summary>
    public void OnDestroyBuilding()
    {
        //Unsubscribe from day change
        SceneReferenceController.SR.dayCycleController.OnDayChange -= OnDayChange;
        AbortAll();
    }


    /// <summary>
    /// Cached and reused for each delayed release; WaitForSeconds follows scaled game time.
    /// </summary>
    WaitForSeconds noPowerReleaseDelay = new WaitForSeconds(50);
    public void OnNoEnergy()
    {
        // Starts the delay only when none is pending and the building holds prisoners.
        if (delayedAbortCoroutine == null && buildingModule.allPrisonerCrew.Count > 0) delayedAbortCoroutine = StartCoroutine(ReleaseCrewAfterDelay());
    }

    public IEnumerator ReleaseCrewAfterDelay()
    {
        yield return noPowerReleaseDelay;
        AbortAll();
    }

    public void OnNoOxygen()
    {
    }

    /// <summary>
    /// Switching power off releases everyone at once, without the delay used when energy runs out.
    /// </summary>
    public void OnManualPowerToggle(bool toggle)
    {
        if (toggle == false)
        {
            AbortAll();
        }
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }


    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true);
    }

    #endregion
}
