/*
 * Recalculates a 0–100 crew relations score on a repeating timer and turns it into a relation
 * state, UI feedback and lose or last-ditch triggers. Each tick, timed affectors count down and
 * per-tick affectors are cleared. Affectors are then rebuilt from the current crew, from death,
 * hunger and starvation counts, and from the recreation share once the threat is revealed. All
 * active affectors are added to a base value to give the score. Separately, a display value eases
 * toward the score every frame. Active affectors are runtime copies keyed by id, and they
 * round-trip through the save and load structs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrewRelationsManager : MonoBehaviour, ISaveable, IInitialise
{
    /// <summary>
    /// Five localisation keys ordered from the critical state up to excellent; nothing in this
    /// class reads them.
    /// </summary>
    public string[] crewRelationsLocalisationKeys = new string[] { "_CrewRelationsStateCriticalText", "_CrewRelationsStatePoorText", "_CrewRelationsStateNormalText", "_CrewRelationsStatePositiveText", "_CrewRelationsStateExcellentText" };

    [Header("Affectors: Values")]
    public float verylowThresold;
    public float lowThresold;
    public float mediumThresold;
    public float highThresold;
    public float veryHighThresold;

    [Header("Crew Relations: Values")]
    public float currentCrewRelationValue;
    /// <summary>
    /// Starting point of every recalculation before affectors are added; AddCrewRelationsValue caps
    /// it at 100 but sets no lower bound.
    /// </summary>
    public float baseCrewRelationValue;
    /// <summary>
    /// Seconds between recalculations, and also the amount subtracted from each timed affector's
    /// timeRemaining per tick.
    /// </summary>
    public float crewRelationTick;
    public float currentDisplayCrewRelationValue;
    /// <summary>
    /// Display units per real (unscaled) second that the shown value moves toward the actual score.
    /// </summary>
    public float moveTowardsSpeed;

    [Header("Affectors: Other")]

    public CrewRelationStates crewRelationState = CrewRelationStates.Normal;
    /// <summary>
    /// Runtime copies, at most one per id, because AddAffector merges by id; their
    /// totalAffectAmount values are summed into the score.
    /// </summary>
    public List<Affector> allActiveAffectors = new List<Affector>();
    /// <summary>
    /// Scratch list filled and emptied within UpdateCrewAffectors, so removal never mutates the
    /// list being iterated.
    /// </summary>
    public List<Affector> affectorsToRemove = new List<Affector>();

    [Header("Negative Affectors")]
    public Affector individualCrewDeathAffector;
    public Affector individualCrewUnhousedAffector;
    public Affector individualCrewNoLightAffector;
    public Affector individualCrewUnemployedAffector;
    public Affector individualCrewHungryAffector;
    public Affector individualCrewStarvingAffector;
    /// <summary>
    /// Scratch result of the id lookup in AddAffector.
    /// </summary>
    Affector currentAffector;

    [Header("Crew Relations Event Affector")]
    [SerializeField] Affector crewRelationsEventAffector;
    [SerializeField] Affector persistantRecreationAffector;

    /// <summary>
    /// Clamps on write, e.g. 130 becomes 100 and -5 becomes 0.
    /// </summary>
    public float CurrentCrewRelationValue
    {
        get
        {
            return currentCrewRelationValue;
        }
        set
        {
            if (value >= 100)
            {
                value = 100;
            }
            else if (value <= 0)
            {
                value = 0;
            }
            currentCrewRelationValue = value;
        }
    }

    public void Initialise(bool isLoaded)
    {
        // First recalculation happens one tick after initialisation, then every crewRelationTick
        // seconds until CrewRelationsGameOver cancels it.
        InvokeRepeating("UpdateCrewRelation", crewRelationTick, crewRelationTick);
    }

    /// <summary>
    /// Runs at the start of each recalculation: expires timed affectors and drops every cumulative
    /// or persistent one, so those are rebuilt from scratch by CalculateIndividualCrewAffectors and
    /// do not stack across ticks.
    /// </summary>
    public void UpdateCrewAffectors()
    {
        for (int i = 0; i < allActiveAffectors.Count; i++)
        {
            if (allActiveAffectors[i].isTimed)
            {
                allActiveAffectors[i].timeRemaining -= crewRelationTick;
                if (allActiveAffectors[i].timeRemaining <= 0)
                {
                    affectorsToRemove.Add(allActiveAffectors[i]);
                }
            }
            // This check is separate from the timer check above, so a timed affector of these
            // types is removed every tick regardless of time left.
            if (allActiveAffectors[i].type == AffectorType.Cumulative || allActiveAffectors[i].type == AffectorType.Persistent)
            {
                affectorsToRemove.Add(allActiveAffectors[i]);
            }
        }
        for (int i = 0; i < affectorsToRemove.Count; i++)
        {
            RemoveAffector(affectorsToRemove[i]);
        }
        affectorsToRemove.Clear();
    }

    /// <summary>
    /// One AddAffector call per affected crew member or per counted death, hungry or starving crew
    /// member; repeated calls with the same id merge into one entry.
    /// </summary>
    private void CalculateIndividualCrewAffectors()
    {
        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            if (SceneReferenceController.SR.crewManager.allCrew[i].crewResidentialRole == null)
            {
                AddAffector(individualCrewUnhousedAffector);
            }

            if (SceneReferenceController.SR.crewManager.allCrew[i].currentBuildingModule != null)
            {
                if (SceneReferenceController.SR.crewManager.allCrew[i].currentBuildingModule.buildingType != BuildingTypesEnum.CentralHub)
                {
                    if (!SceneReferenceController.SR.crewManager.allCrew[i].currentBuildingModule.Lit)
                    {
                        AddAffector(individualCrewNoLightAffector);
                    }
                }
            }

            // Crew with no workplace, no submarine role and no hospital module count as
            // unemployed, except during the prologue.
            if (SceneReferenceController.SR.crewManager.allCrew[i].crewWorkplaceRole == null && SceneReferenceController.SR.crewManager.allCrew[i].crewSubmarineRole == null && SceneReferenceController.SR.crewManager.allCrew[i].hospitalBuildingModule == null)
            {
                if (Game.current.gameTimeState != GameTimeState.Prologue)
                {
                    AddAffector(individualCrewUnemployedAffector);
                }
            }
        }
        // These counts come from criticalCrewController and add one stacking call each, e.g. three
        // recent deaths calls AddAffector three times.
        for (int i = 0; i < SceneReferenceController.SR.criticalCrewController.NumberOfRecentDeaths; i++)
        {
            AddAffector(individualCrewDeathAffector);
        }
        for (int i = 0; i < SceneReferenceController.SR.criticalCrewController.NumberOfHungryCrew; i++)
        {
            AddAffector(individualCrewHungryAffector);
        }
        for (int i = 0; i < SceneReferenceController.SR.criticalCrewController.NumberOfStarvingCrew; i++)
        {
            AddAffector(individualCrewStarvingAffector);
        }

        // Recreation is only considered after the threat is revealed, and a zero amount is skipped
        // so no empty entry is added.
        if(SceneReferenceController.SR.threatManager.threatRevealed)
        {
            CalculateRecreationAffectorAmount();
            if(persistantRecreationAffector.totalAffectAmount!=0)
            {
                AddAffector(persistantRecreationAffector);
            }
        }
    }

    /// <summary>
    /// Maps the recreation crew percentage to a fixed amount, e.g. 30% gives -10, 60% gives 0 and
    /// 100% or more gives 20.
    /// </summary>
    private void CalculateRecreationAffectorAmount()
    {
        int percentage = SceneReferenceController.SR.crewManager.GetPercentageRecreationCrew();
        if (percentage < 25)
        {
            persistantRecreationAffector.totalAffectAmount = -15;
        }
        else if (percentage < 50)
        {
            persistantRecreationAffector.totalAffectAmount = -10;
        }
        else if (percentage < 75)
        {
            persistantRecreationAffector.totalAffectAmount = 0;
        }
        else if (percentage < 100)
        {
            persistantRecreationAffector.totalAffectAmount = 10;
        }
        else
        {
            persistantRecreationAffector.totalAffectAmount = 20;
        }
        // AddAffector seeds a new copy's total from baseAffectAmount, so both are kept equal here.
        persistantRecreationAffector.baseAffectAmount = persistantRecreationAffector.totalAffectAmount;

    }

    public void UpdateCrewRelation()
    {
        CalculateCrewRelations();
    }

    /// <summary>
    /// Changes the base directly and recalculates immediately instead of waiting for the next tick.
    /// </summary>
    public void AddCrewRelationsValue(float diff)
    {
        baseCrewRelationValue += diff;
        if (baseCrewRelationValue > 100)
        {
            baseCrewRelationValue = 100;
        }
        UpdateCrewRelation();
    }

    /// <summary>
    /// Order matters: expiring and clearing must happen before per-crew affectors are re-added, or
    /// per-tick affectors would stack each tick.
    /// </summary>
    public void CalculateCrewRelations()
    {
        float newCrewRelationValue = baseCrewRelationValue;
        UpdateCrewAffectors();
        CalculateIndividualCrewAffectors();
        for (int i = 0; i < allActiveAffectors.Count; i++)
        {
            newCrewRelationValue += allActiveAffectors[i].totalAffectAmount;
        }
        // A sum of exactly 0 becomes 1, keeping it above the game-over check; a negative sum is
        // clamped to 0 by the property and does start the timer.
        if (newCrewRelationValue == 0)
        {
            newCrewRelationValue = 1;
        }
        if (newCrewRelationValue > 100)
        {
            newCrewRelationValue = 100;
        }
        CurrentCrewRelationValue = newCrewRelationValue;

        SetRelationState();
        // The value must still be 0 after the coroutine's wait for the loss to happen.
        if (CurrentCrewRelationValue <= 0 && !DeveloperMode.DM.godMode)
        {
            StartCoroutine(CrewRelationsGameOverTimer());
        }

        UpdateDisplayValue();
        // Fires on every tick while the score is 10 or below.
        if (CurrentCrewRelationValue <= 10)
        {
            SceneReferenceController.SR.eventTriggerManager.ActivateLastDitchEvent();
        }
    }
    /// <summary>
    /// WaitForSeconds uses scaled time, so the 300-second grace period pauses with the game clock.
    /// </summary>
    IEnumerator CrewRelationsGameOverTimer()
    {
        yield return new WaitForSeconds(300);
        if (CurrentCrewRelationValue <= 0 && !DeveloperMode.DM.godMode)
        {
            CrewRelationsGameOver();
        }
    }
    /// <summary>
    /// New ids get a copied instance with a count of 1; an existing id grows only when the incoming
    /// affector is cumulative, otherwise the call does nothing.
    /// </summary>
    public void AddAffector(Affector affector)
    {
        currentAffector = null;
        for (int i = 0; i < allActiveAffectors.Count; i++)
        {
            if (allActiveAffectors[i].id == affector.id)
            {
                currentAffector = allActiveAffectors[i];
                break;
            }
            else
            {
                currentAffector = null;
            }
        }
        if (currentAffector == null)
        {
            // Copying keeps the shared template asset unchanged when totals and counts are
            // modified.
            Affector newAffector = BTBUtilities.CreateCopyScriptableObject<Affector>(affector);
            newAffector.totalAffectAmount = affector.baseAffectAmount;
            newAffector.numberOfCrewAffected = 1;
            allActiveAffectors.Add(newAffector);
        }
        else if (currentAffector != null)
        {
            if (affector.type == AffectorType.Cumulative)
            {
                // Integer-truncated ratio of current total to base, scaled by 0.01, as curve
                // input: base -5 and total -12.5 give ratio 2.5, then 2, then 0.02; the total then
                // grows by -5 times the curve value at 0.02.
                float floatValue = (int)(currentAffector.totalAffectAmount / affector.baseAffectAmount) * 0.01f;
                currentAffector.totalAffectAmount += affector.baseAffectAmount * MathUtilities.GetCurveValue(affector.affectorCurve, floatValue);
                currentAffector.numberOfCrewAffected++;
            }
        }
    }
    void RemoveAffector(Affector affector)
    {
        allActiveAffectors.Remove(affector);
    }

    /// <summary>
    /// If no active affector has that id, FirstOrDefault yields null and List.Remove removes
    /// nothing.
    /// </summary>
    public void RemoveAffector(int affectorID)
    {
        allActiveAffectors.Remove(allActiveAffectors.FirstOrDefault(x => x.id == affectorID));
    }

    public void SetUpCrewRelationsAffector(float amount, float duration, string description, int ID)
    {
        Affector newAffector = BTBUtilities.CreateCopyScriptableObject<Affector>(crewRelationsEventAffector);
        newAffector.isTimed = true;
        newAffector.timeRemaining = duration;
        newAffector.baseAffectAmount = amount;
        newAffector.name = description;
        // Event ids are encoded as ID*100+1, e.g. 7 becomes 701, so removing one by id needs the
        // same encoding.
        newAffector.id = ID*100+1;
        AddAffector(newAffector);
    }

    #region Save and Load
    [System.Serializable]
    public struct SavableEntityData
    {
        public float currentCrewRelationValue;
        public float baseCrewRelationValue;
        public float crewRelationTick;
        public float currentDisplayCrewRelationValue;
        public CrewRelationStates crewRelationState;
        public List<Affector.SavableEntityData> allActiveAfectors;
        public List<Affector.SavableEntityData> afectorsToRemove;
    }


    /// <summary>
    /// Each affector is converted to its own SavableEntityData, keeping list order.
    /// </summary>
    public object SaveData()
    {
        List<Affector.SavableEntityData> allActiveAfectors = new List<Affector.SavableEntityData>();
        for (int i = 0; i < this.allActiveAffectors.Count; i++)
        {
            allActiveAfectors.Add((Affector.SavableEntityData)this.allActiveAffectors[i].SaveData());
        }
        List<Affector.SavableEntityData> afectorsToRemove = new List<Affector.SavableEntityData>();
        for (int i = 0; i < this.affectorsToRemove.Count; i++)
        {
            afectorsToRemove.Add((Affector.SavableEntityData)this.affectorsToRemove[i].SaveData());
        }

        SavableEntityData sData = new SavableEntityData()
        {
            currentCrewRelationValue = this.currentCrewRelationValue,
            baseCrewRelationValue = this.baseCrewRelationValue,
            crewRelationTick = this.crewRelationTick,
            currentDisplayCrewRelationValue = this.currentDisplayCrewRelationValue,
            crewRelationState = this.crewRelationState,
            allActiveAfectors = allActiveAfectors,
            afectorsToRemove = afectorsToRemove
        };
        return sData;
    }

    /// <summary>
    /// Loaded affectors are appended to the existing lists.
    /// </summary>
    public void LoadData(object loadData)
    {
        SavableEntityData sData = (SavableEntityData)loadData;
        this.currentCrewRelationValue = sData.currentCrewRelationValue;
        this.baseCrewRelationValue = sData.baseCrewRelationValue;
        this.crewRelationTick = sData.crewRelationTick;
        this.currentDisplayCrewRelationValue = sData.currentDisplayCrewRelationValue;
        this.crewRelationState = sData.crewRelationState;
        for (int i = 0; i < sData.allActiveAfectors.Count; i++)
        {
            Affector affector = ScriptableObject.CreateInstance<Affector>();
            affector.LoadData(sData.allActiveAfectors[i]);
            // The curve is rebuilt key by key from curveTimes and curveTimeValues, paired by
            // index.
            affector.affectorCurve = new AnimationCurve();
            for (int j = 0; j < affector.curveTimes.Count; j++)
            {
                affector.affectorCurve.AddKey(affector.curveTimes[j], affector.curveTimeValues[j]);
            }
            this.allActiveAffectors.Add(affector);
        }
        for (int i = 0; i < sData.afectorsToRemove.Count; i++)
        {
            Affector affector = new Affector();
            affector.LoadData(sData.afectorsToRemove[i]);
            affector.affectorCurve = new AnimationCurve();
            for (int j = 0; j < affector.curveTimes.Count; j++)
            {
                affector.affectorCurve.AddKey(affector.curveTimes[j], affector.curveTimeValues[j]);
            }
            this.affectorsToRemove.Add(affector);
        }
    }
    #endregion

    /// <summary>
    /// Runs only once the scene references and game loop are ready, and stops calling the UI once
    /// the display value has caught up.
    /// </summary>
    private void Update()
    {
        if (SceneReferenceController.SR == null)
        {
            return;
        }
        if (!SceneReferenceController.SR.gameController.isGameLoopReady)
        {
            return;
        }
        if (currentDisplayCrewRelationValue == CurrentCrewRelationValue)
        {
            return;
        }
        UpdateDisplayValue();
    }

    public void UpdateDisplayValue()
    {
        // Uses unscaled delta time so the displayed value keeps moving while the game is paused;
        // it is passed to the UI together with the real score.
        currentDisplayCrewRelationValue = Mathf.MoveTowards(currentDisplayCrewRelationValue, CurrentCrewRelationValue, moveTowardsSpeed * Time.unscaledDeltaTime);
        SceneReferenceController.SR.menuController.menuControllerCrewRelations.SetCrewRelationsUI(currentDisplayCrewRelationValue, currentCrewRelationValue);
    }

    /// <summary>
    /// Below verylowThresold no branch matches and the previous state is kept.
    /// </summary>
    public void SetRelationState()
    {
        if (CurrentCrewRelationValue >= veryHighThresold)
        {
            crewRelationState = CrewRelationStates.Excellent;
        }
        else if (CurrentCrewRelationValue >= highThresold)
        {
            crewRelationState = CrewRelationStates.Positive;
        }
        else if (CurrentCrewRelationValue >= mediumThresold)
        {
            crewRelationState = CrewRelationStates.Normal;
        }
        else if (CurrentCrewRelationValue >= lowThresold)
        {
            crewRelationState = CrewRelationStates.Poor;
        }
        else if (CurrentCrewRelationValue >= verylowThresold)
        {
            crewRelationState = CrewRelationStates.Critical;
        }
    }
    public void CrewRelationsGameOver()
    {
        // Stopping the repeating tick first prevents further recalculations after the loss.
        CancelInvoke("UpdateCrewRelation");
        SceneReferenceController.SR.objectiveController.ObjectiveLose();
    }
}
