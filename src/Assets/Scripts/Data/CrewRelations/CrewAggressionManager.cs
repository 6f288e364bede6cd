/*
 * Turns calm crew aggressive and has aggressive crew injure colleagues, using two coroutine loops
 * whose delays are set fractions of the game day. Initialise builds those delays from the day
 * length, subscribes to day changes and starts both loops through ToggleCoroutines. On each injury
 * check, a free aggressive crew member is picked. A victim who is not incapacitated is then
 * searched for in the aggressor's workplace, then their residence, then the workplace crew of
 * every occupied building. A successful injury raises an event and sets EventActive, and while
 * that flag is true the injury loop does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CrewAggressionManager : MonoBehaviour, ISaveable, IInitialise
{
    public CrewManager crewManager;
    private bool coroutinesStarted;
    /// <summary>
    /// The loop flags are read only at the top of each while iteration, so clearing them ends a
    /// loop after its current wait rather than at once.
    /// </summary>
    private bool checkingForNewAggressives;
    private bool checkingForAggressiveInjuries;
    /// <summary>
    /// Set when an injury event fires; CheckForAggressiveInjury returns early while it is true.
    /// </summary>
    public bool EventActive;

    /// <summary>
    /// Cached in Initialise so each loop iteration reuses the same wait object instead of
    /// allocating one.
    /// </summary>
    private WaitForSeconds newAggressiveCheckDelay;
    private WaitForSeconds aggressiveInjuryCheckDelay;

    [Header("Configurations")]
    public int AggressiveBufferTime = 45;
    /// <summary>
    /// Subtracted from a crew member's aggression chance each time they fail the roll in
    /// CheckForNewAggressive.
    /// </summary>
    [SerializeField] private int aggressionReductionPerTick = 1;
    
    // Aggressive Injury Data
    private int aggressionInjuriesCausedToday = 0;

    /// <summary>
    /// The daily injury cap is the larger of this and 5% of the crew, e.g. 60 crew gives (int)(5 *
    /// 0.01 * 60) = 3, so the cap is 3; 20 crew gives 1, so the cap is 2.
    /// </summary>
    private const int MaxAgressionInjuriesPerDay = 2;
    private const float MaxPercentageOfCrewInjuredPerDay = 5f;
    /// <summary>
    /// Lower bound for the relations multiplier, so even perfect relations (which would give 0)
    /// still leave a quarter of each crew member's chance.
    /// </summary>
    private const float MaxCrewRelationsReduction = 0.25f;
    /// <summary>
    /// With a 240 second day these give a new-aggressive check every 30 seconds and an injury check
    /// every 48 seconds.
    /// </summary>
    private const int NewAggressiveChecksPerDay = 8;
    private const int AggressiveInjuryChecksPerDay = 5;

    public struct AggressionResultData
    {
        public Crew CrewToBeInjured;
        public BuildingModule BuildingToBeDamaged;
    }

    public void Initialise(bool isLoaded)
    {
        coroutinesStarted = false;
        // The day length is divided as a double, so a fractional interval is kept before the cast
        // to float.
        newAggressiveCheckDelay = new WaitForSeconds((float)(SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / (double)NewAggressiveChecksPerDay));
        aggressiveInjuryCheckDelay = new WaitForSeconds((float)(SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / (double)AggressiveInjuryChecksPerDay));
        // The day-change handler only resets the daily injury counter.
        SceneReferenceController.SR.dayCycleController.OnDayChange += DayChanged;
        ToggleCoroutines(true);
    }

    public void ToggleCoroutines(bool toggle)
    {
        checkingForNewAggressives = toggle;
        checkingForAggressiveInjuries = toggle;
        // Coroutines are only started when enabling; disabling just clears the flags the loops
        // poll.
        if (toggle && !coroutinesStarted)
        {
            StartCoroutine(RepeatedNewAggressiveCheck());
            StartCoroutine(RepeatedAgressiveInjuryCheck());
        }
    }

    private void CauseAggressionInjury()
    {
        if (!GetCrewResponsibleForInjury(out Crew crewResponsible))
        {
            Debug.LogError("Couldn't Find an Aggressive CrewMember to cause injury");
            return;
        }

        if (!GetAggressionResult(crewResponsible, out AggressionResultData aggressionResult))
        {
            Debug.LogError("Couldn't Find Appriate Building to cause injury");
            return;
        }

        // Damage location falls back in order: the building where the victim was found, the
        // victim's workplace, their residence, then the central hub.
        BuildingModule destructionLocation = aggressionResult.BuildingToBeDamaged != null ? aggressionResult.BuildingToBeDamaged : (aggressionResult.CrewToBeInjured.workplaceBuildingModule != null ? aggressionResult.CrewToBeInjured.workplaceBuildingModule : (aggressionResult.CrewToBeInjured.crewResidentialRole.buildingModule != null ? aggressionResult.CrewToBeInjured.crewResidentialRole.buildingModule : SceneReferenceController.SR.buildingManager.centralHubModule));
        
        EventActive = true;
        SceneReferenceController.SR.eventTriggerManager.ActivateAggresionInjuryEvent(crewResponsible, aggressionResult.CrewToBeInjured, destructionLocation);
        // The victim is moved to the central hub straight after the event is raised.
        crewManager.crewNavigationManager.WarpCrewToDestination(SceneReferenceController.SR.buildingManager.centralHubModule, aggressionResult.CrewToBeInjured.crewObject);
    }

    /// <summary>
    /// Get a Random crew That is aggressive and not jailed
    /// </summary>
    private bool GetCrewResponsibleForInjury(out Crew crewResponsible)
    {
        crewResponsible = null;
        // A crew member counts as jailed when they hold a prison role.
        List<Crew> aggressiveCrewMembers = crewManager.allCrew.Where(x => x.IsCrewAggressive && x.crewPrisonRole == null).ToList();
        if (aggressiveCrewMembers.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Count - 1
            // can be picked.
            crewResponsible = aggressiveCrewMembers[Random.Range(0, aggressiveCrewMembers.Count)];
        }
        return crewResponsible != null;
    }

    private bool GetAggressionResult(Crew crewResponsible, out AggressionResultData resultData)
    {
        resultData = new AggressionResultData();

        if (crewResponsible.crewWorkplaceRole != null)
        {
            if (CheckBuildingForValidTarget(crewResponsible, crewResponsible.workplaceBuildingModule.allWorkplaceCrew, crewResponsible.workplaceBuildingModule, out resultData)) { return true; }
        }

        if(crewResponsible.crewResidentialRole != null)
        {
            if(CheckBuildingForValidTarget(crewResponsible, crewResponsible.crewResidentialRole.buildingModule.allResidentialCrew, crewResponsible.crewResidentialRole.buildingModule, out resultData)) { return true; }
        }

        // Only each building's workplace crew is searched in this fallback, so a building with
        // residents only yields no victim here.
        List<BuildingModule> allOccupiedBuildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.allWorkplaceCrew.Count >= 1 || x.allResidentialCrew.Count >= 1).ToList();

        for (int i = 0; i < allOccupiedBuildings.Count; i++)
        {
            if (CheckBuildingForValidTarget(crewResponsible, allOccupiedBuildings[i].allWorkplaceCrew, allOccupiedBuildings[i], out resultData))
            {
                return true;
            }
        }

        Debug.LogWarning("Couldn't Find Anyone To Injure In Aggression Check!");
        return false;
    }

    private bool CheckBuildingForValidTarget(Crew crewResponsible, System.Collections.ObjectModel.ObservableCollection<Crew> crewToCheck, BuildingModule currentBuilding, out AggressionResultData outData)
    {
        outData = new AggressionResultData();
        // Sorting by Random.value shuffles the candidates, so the first one who is not the
        // aggressor is a random pick.
        List<Crew> checkedCrew = crewToCheck.Where(x => !x.IsCrewMemberIncapacitated).OrderBy(x => Random.value).ToList();

        for (int i = 0; i < checkedCrew.Count; i++)
        {
            // The aggressor is matched by UID so they are never chosen as their own victim.
            if (checkedCrew[i].crewRefUID != crewResponsible.crewRefUID)
            {
                outData.CrewToBeInjured = checkedCrew[i];
                outData.BuildingToBeDamaged = currentBuilding;
                return true;
            }
        }

        return false; //This building doesn't have someone to be injured
    }

    private IEnumerator RepeatedNewAggressiveCheck()
    {
        // The first wait comes before any check, so nothing happens at the moment the loop starts.
        yield return newAggressiveCheckDelay;

        while (checkingForNewAggressives)
        {
            CheckForNewAggressive();
            yield return newAggressiveCheckDelay;
        }
    }

    private IEnumerator RepeatedAgressiveInjuryCheck()
    {
        yield return aggressiveInjuryCheckDelay;

        while (checkingForAggressiveInjuries)
        {
            CheckForAggressiveInjury();
            yield return aggressiveInjuryCheckDelay;
        }
    }

    public bool AggressiveBufferComplete()
    {
        // Aggression only begins once the game has run longer than AggressiveBufferTime minutes
        // and no tutorial is active.
        if ((Game.current.timeSpan.TotalMinutes > AggressiveBufferTime) && SceneReferenceController.SR.tutorialManager.currentTutorial == null)
        {
            return true;
        }
        return false;
    }

    private void CheckForNewAggressive()
    {
        if (!AggressiveBufferComplete())
        {
            return;
        }

        // Better relations shrink the chance: relations 40 gives 1 - 0.4 = 0.6; relations 90 gives
        // 0.1, which is raised to 0.25.
        float crewRelationsHappinessMod = Mathf.Max(1f - (SceneReferenceController.SR.crewRelationsManager.currentCrewRelationValue / 100f), MaxCrewRelationsReduction);

        // The shuffle keeps the same crew member from always being rolled first, which matters
        // because the loop stops at the first success.
        List<Crew> crewNotAggressive = crewManager.allCrew.Where(x => !x.IsCrewAggressive && x.hasAggressionChance && x.crewPrisonRole == null && x.crewSubmarineRole == null).OrderBy(x => Random.value).ToList();
        for (int i = 0; i < crewNotAggressive.Count; i++)
        {
            // Rolls 0 to 100 inclusive; with chance 20 and multiplier 0.6 the threshold is 12, so
            // rolls 0 to 11 make the crew member aggressive.
            int aggressionRoll = Random.Range(0, 101);

            if (aggressionRoll < (crewNotAggressive[i].crewAggressionChance * crewRelationsHappinessMod))
            {
                Debug.LogError("Crew Member Has Become Aggressive!!");
                crewNotAggressive[i].IsCrewAggressive = true;
                return;
            }
            else
            {
                    // A failed roll lowers the chance; once it reaches zero the crew member is
                    // dropped from all later checks.
                    crewNotAggressive[i].crewAggressionChance -= aggressionReductionPerTick;
                if (crewNotAggressive[i].crewAggressionChance <= 0)
                {
                    crewNotAggressive[i].crewAggressionChance = 0;
                    crewNotAggressive[i].hasAggressionChance = false;
                }
            }
        }
    }

    private void CheckForAggressiveInjury()
    {
        // Skipped while an event is running or when there is no room for another pinned objective.
        if(EventActive || !SceneReferenceController.SR.menuController.menuControllerObjective.CheckSpaceForNewPinnedObjective())
        {
            return;
        }

        if (aggressionInjuriesCausedToday < Mathf.Max(MaxAgressionInjuriesPerDay, (int)(MaxPercentageOfCrewInjuredPerDay * 0.01f * crewManager.allCrew.Count)))
        {
            int aggressionRoll = UnityEngine.Random.Range(0, 100);
            // Aggressive crew as a percentage, e.g. 6 of 40 gives 15; the integer division by 4
            // gives 3, so rolls 0 to 2 (a 3% chance) trigger an injury.
            int aggressionFactor = (int)(100 * ((float)SceneReferenceController.SR.criticalCrewController.numberOfAggressiveCrew / (float)crewManager.allCrew.Count));
            if (aggressionRoll < (aggressionFactor / 4))
            {
                // The counter goes up before the injury is attempted, so an attempt that finds no
                // aggressor or victim still uses up one of the day's allowed injuries.
                aggressionInjuriesCausedToday++;
                //Cause The Aggression Injury Event To Happen
                CauseAggressionInjury();
            }
        }
    }

    private void DayChanged(object o, int value)
    {
        // Resets the daily cap at the start of each new day.
        aggressionInjuriesCausedToday = 0;
    }

    public object SaveData()
    {
        // The save entry carries no fields.
        SaveEntityData data = new();

        return data;
    }

    public void LoadData(object loadData)
    {

    }

    [System.Serializable] public struct SaveEntityData { }
}
