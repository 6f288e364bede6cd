using Assets.Scripts.Models;
using System.Collections;
using System.Linq;
using UnityEngine;
using static Crew;

public partial class CrewSicknessManager : MonoBehaviour, ISaveable, IInitialise
{
    public CrewManager crewManager;

    private bool coroutinesStarted;

    private bool checkingForNewSickCases;

    public int SicknessBufferTime = 45;

    [Header("Configurations")]
    private const int MaxSickCasesDaily = 2;
    private const float SicknessOccuranceChance = 1.5f;

    /// <summary>
    /// 4 => One Check every 6hours
    /// </summary>
    private const int NewSicknewChecksPerDay = 4;

    /// <summary>
    /// Crew Health becomes more likely to become sick below this health threshold
    /// (This should remain consistent with whatever CrewMorale uses for their morale status threshold. Currently both are using 80 as a ceiling)
    /// </summary>
    public const float SicknessHealthThreshold = 80;

    /// <summary>Chance of sickness (out of 100) based on Crew Health. This curve is evaluated with the crews current health * 100, so input this as a 0-1 value  </summary>
    [SerializeField] AnimationCurve crewHealthSicknessChanceCurve;

    private WaitForSeconds SicknessCheckDelay;

    private int SicknessesCausedToday;

    public void Initialise(bool isLoaded)
    {
        coroutinesStarted = false;
        // Splits one in-game day into NewSicknewChecksPerDay waits. A 1440 s day gives a check
        // every 360 s. Cached so every loop iteration reuses one WaitForSeconds.
        SicknessCheckDelay = new WaitForSeconds((float)((double)SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds / (double)NewSicknewChecksPerDay));

        SceneReferenceController.SR.dayCycleController.OnDayChange += DayChanged;

        ToggleCoroutines(true);
    }

    /// <summary>
    /// Passing false only clears the flag. The running loop sees it after its current wait and then
    /// resets coroutinesStarted. Re-enabling before that keeps the one loop and never starts a
    /// second.
    /// </summary>
    public void ToggleCoroutines(bool toggle)
    {
        this.checkingForNewSickCases = toggle;

        if (toggle)
        {
            if (!coroutinesStarted)
            {
                coroutinesStarted = true;
                StartCoroutine(RepeatedSicknesssCheck());
            }
        }
    }

    private IEnumerator RepeatedSicknesssCheck()
    {
        // The first check happens one interval after start, not immediately.
        yield return SicknessCheckDelay;

        while (checkingForNewSickCases)
        {
            try
            {
                // Exceptions are swallowed so one failing check does not end the loop.
                CheckForNewSickCase();
            }
            catch
            {
                Debug.Log("Sick Loop Broke");
            }

            yield return SicknessCheckDelay;
        }

        coroutinesStarted = false;
    }

    /// <summary>
    /// Sickness will not occur and all newly spawned crew will not be marked sick while in the buffer.
    /// </summary>
    public bool SicknessBufferComplete()
    {
        // Both conditions must hold. The buffer is measured in elapsed game minutes.
        return Game.current.timeSpan.TotalMinutes > SicknessBufferTime 
            && SceneReferenceController.SR.tutorialManager.currentTutorial == null; // don't allow the player sickness until the tutorial is complete, so they can have a clean run at the worm interactions etc. (also deals with a scare crow possibly testing out the holding cells room and getting sick off the bat).
    }

    private void CheckForNewSickCase()
    {
        if (!SicknessBufferComplete())
        {
            return;
        }

        // Crew at 99 health or above, and crew holding a prison or submarine role, are excluded.
        // Shuffling stops list order from deciding who gets sick.
        var crewPotentiallyAtRisk = crewManager.allCrew
            .Where(x => 
            x.Health < 99 && // all crew should have a chance of getting ill in some way, the chance is increased as their health becomes worse
            x.crewPrisonRole == null && x.crewSubmarineRole == null
            )
            .OrderBy(x => Random.value)
            .ToList();

        for (int i = 0; i < crewPotentiallyAtRisk.Count; i++)
        {
            // Random.Range(0, 100) returns an int from 0 to 99, and the threshold is at most 1.5,
            // because the chance is clamped to 0-1. A chance of 0.6 gives 0.9, so only a roll of 0
            // passes (1%). A chance of 1 gives 1.5, so rolls 0 and 1 pass (2%).
            if (!crewPotentiallyAtRisk[i].IsCrewMemberIncapacitated
                && Random.Range(0, 100) < (SicknessOccuranceChance * GetSicknessChance(crewPotentiallyAtRisk[i].Health)))
            {
                // An existing health cause is kept. Only None is replaced with Sickness.
                var healthAffector = crewPotentiallyAtRisk[i].mostRecentHealthAffecter;

                if (healthAffector == CrewHealthAffector.None)
                {
                    healthAffector = CrewHealthAffector.Sickness;
                }

                crewPotentiallyAtRisk[i].SetCrewMemberIncapacitated(true, healthAffector);

                // At most one crew member becomes sick per check.
                break;
            }
        }
    }

    private float GetSicknessChance(float crewHealth)
    {
        // Above 80 the chance is zero, so crew between 80 and 99 pass the filter but are never
        // made sick.
        if (crewHealth > SicknessHealthThreshold)
        {
            return 0;
        }

        // The curve is sampled with health scaled to 0-1, so 60 health reads the curve at 0.6.
        var chance = crewHealthSicknessChanceCurve.Evaluate(crewHealth / 100);
        return Mathf.Clamp01(chance);
    }

    private void DayChanged(object o, int Value)
    {
        SicknessesCausedToday = 0;
    }

    public object SaveData()
    {
        return new SaveEntityData { };
    }

    public void LoadData(object loadData)
    {

    }

    [System.Serializable] public struct SaveEntityData { }
}
