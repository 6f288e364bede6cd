/*
 * Runs every cloning lab registered in cloningLabModules. A one-second coroutine started by
 * Initialise advances each lab's clone timer. When the timer reaches the lab's clone time,
 * CreateClone rolls for success and builds the crew member through crewManager, and CompleteClone
 * then either restarts the batch or clears it. The genomes in a lab's batch are turned into three
 * results: specialist chances (which also set the lab's chanceOfSuccess), a lifespan percentage,
 * and per-trait mutation chances. StartCloning must create the lab's CloneInfo before the timer
 * will progress it. SaveData and LoadData persist counters and lab IDs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Implements ISaveable through SaveData/LoadData and IInitialise through Initialise. Nothing
/// advances until Initialise has started the timer coroutine.
/// </summary>
public class CloningManager : MonoBehaviour, ISaveable, IInitialise
{
    [Header("General References")]
    public CrewManager crewManager;


    [SerializeField] BuildingManager buildingManager;
    [SerializeField] WildlifeManager wildlifeManager;

    [Header("Tech Tree Genetics Upgrades")]
    public int additionalCloningVatsPerLab = 0; // value comes from tech tree

    /// <summary>
    /// Only saved and loaded here; no code in this class increments it.
    /// </summary>
    [HideInInspector] public int clonesCreated = 0;

    /// <summary>
    /// Incremented once for each clone whose success roll passes in CreateClone; failed clones
    /// leave it unchanged.
    /// </summary>
    [HideInInspector] public int sucessfulClones = 0;
    [SerializeField] int cloneSpeedModifier = 4;
    [SerializeField] int slotAdditionModifier = 2;
    public float removeGenomeCost = 30.0f;
    public float geneticInstabilityMultiplier = 1;
    public int numOfClonesToCreate = 4;
    public int maxInstability = 100;
    public List<GenomeEffect> genomeEffectsToAdd = new List<GenomeEffect>();


    [SerializeField] int batchNum = 0;
    public bool creatingBatch;
    [HideInInspector] public float tempTimeToClone = 0;
    int currentCloneTime;

    public Crew cloneToCreate = new Crew();
    List<Crew> cloningLabWorkers = new List<Crew>();


    public List<CloneInfo> clonesToCreate = new List<CloneInfo>();

    public List<BuildingModule> listOfCloningLabs;
    public List<BuildingModule> cloningLabModules = new List<BuildingModule>();
    public BuildingModule selectedCloningLabModule;

    public BuildingModule previouslySelectedCloningLabModule;

    /// <summary>
    /// Cache rebuilt by FunctionalCloningLabs each time CanAccessCloningLab runs; it is not kept in
    /// sync when labs are added or removed.
    /// </summary>
    [SerializeField] List<BuildingModule> functionalCloningLabs;
    public System.Action ClonePopulationUpdated;

    // Tutorial Variables
    public int CloningTutorialStep;
    public bool CloningTutorialFinished;

    /// <summary>
    /// While true, the timer loop still wakes each second but skips every lab, so no timer advances
    /// and no alerts are raised.
    /// </summary>
    public bool PauseCloning = false;

    /// <summary>
    /// Read by GetShouldShowCriticalAlert and restored by LoadData; this class never sets it to
    /// true.
    /// </summary>
    public bool firstClonesPrinted;
    /// <summary>
    /// Set in CreateClone when a successful clone has a negative lifespan. Once true,
    /// GetShouldShowCriticalAlert returns false for good.
    /// </summary>
    public bool fullLifespanClonePrinted;

    /// <summary>
    /// One instance is reused on every pass of the timer loop, so each pass waits one second of
    /// scaled game time without allocating a new wait object.
    /// </summary>
    WaitForSeconds cloningCheckDelay = new WaitForSeconds(1);

    [Header("Cloning Parameters")]
    public int successInflation;

    public int remainingUses;
    public int numberOfUses;
    public float lifespanPercentage;
    public float mutation;

    /// <summary>
    /// Set by MakeNextCloneSucceed and cleared by the next successful CreateClone, so it bypasses
    /// exactly one roll.
    /// </summary>
    private bool nextCloneAlwaysSucceeds;

    /// <summary>
    /// These four constants are the breakpoints and output values of the piecewise mapping in
    /// CalculateActualMutationChance.
    /// </summary>
    public const float HighRiskMutationThreshold = 20;
    public const float DangerousMutationThreshold = 60;
    public const float LowRiskMutationChance = 5;
    public const float HighRiskMutationChance = 30;


    [Header("For Testing")]
    [SerializeField] bool hasSpecialistsOnStart = true;

    [SerializeField] int debugNumberOfEachSpecialistOnStart = 1;

    /// <summary>
    /// Returns true only when clones have been printed but no full-lifespan clone has been, and no
    /// lab is both operational and fully functional. An empty lab list counts as having no such
    /// lab.
    /// </summary>
    public bool GetShouldShowCriticalAlert()
    {
        if (!firstClonesPrinted)
        {
            return false;
        }

        if (fullLifespanClonePrinted)
        {
            return false;
        }

        if (cloningLabModules.Count == 0)
        {
            return true;
        }

        foreach (var cloningLab in cloningLabModules)
        {
            if (cloningLab.cloningLabModule.IsOperational && cloningLab.FullyFunctional)
            {
                return false;
            }
        }
        return true;
    }

    public static int MaxCloneSlots = 8;
    public int maxSlots = 6;
    int currentUnlockedSlots = 4;
    /// <summary>
    /// Base of 4 plus the tech-tree slot upgrade. For example, an upgrade value of 2 gives 6 slots.
    /// Neither maxSlots nor MaxCloneSlots limits this sum here.
    /// </summary>
    public int CurrentUnlockedSlots
    {
        get
        {
            return currentUnlockedSlots + SceneReferenceController.SR.techTreeController.upgradeController.additionalSlotUpgrade;
        }
    }

    [SerializeField] float defaultTimeToClone = 100;
    public float DefaultTimeToClone
    {
        get
        {
            return defaultTimeToClone;
        }
    }

    public List<AnimalInstance> selectedAnimalList = new List<AnimalInstance>();


    public void MakeNextCloneSucceed() => nextCloneAlwaysSucceeds = true;


    /// <summary>
    /// The isLoaded flag is ignored. Each call starts its own timer loop, so calling it twice would
    /// advance every lab twice per second.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        StartCoroutine(CreateCloneBatchTimer());
    }

    public void AddCloningLabToList(BuildingModule cloningLabModule)
    {
        // No duplicate check: a lab added twice is ticked twice per second and saved twice.
        cloningLabModules.Add(cloningLabModule);
    }

    public void RemoveCloningLabFromList(BuildingModule cloningLabModule)
    {
        // Removes only the first matching entry.
        cloningLabModules.Remove(cloningLabModule);
    }

    /// <summary>
    /// Refreshes the functionalCloningLabs cache as a side effect, then reports whether any
    /// registered lab is fully functional.
    /// </summary>
    public bool CanAccessCloningLab()
    {

        FunctionalCloningLabs();
        if (functionalCloningLabs.Count > 0)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Adds successInflation to the lab's stored chance. For example, 70 + 10 gives 80, and the
    /// roll in CreateClone (an int from 0 to 99) then succeeds for 80 of its 100 values.
    /// </summary>
    public float GetRealCloningLabSuccessChance(CloningLabModule cloningLabModule)
    {
        return cloningLabModule.chanceOfSuccess + successInflation;
    }

    /// <summary>
    /// Requires the lab's cloneToCreate to be non-null, since its spawn building is read first. If
    /// that building isn't functional, the method returns with no roll and no state change. The
    /// coroutine still calls CompleteClone afterwards.
    /// </summary>
    public void CreateClone(CloningLabModule cloningLabModule, Crew selectedCrewForModification, List<GenomeData> selectedGenomesList)
    {
        if (!buildingManager.isBuildingFunctional(cloningLabModule.cloneToCreate.cloningLabToSpawnIn)) return;

        // The int overload excludes its upper bound, so chance runs from 0 to 99.
        int chance = Random.Range(0, 100);

        if (nextCloneAlwaysSucceeds || chance < GetRealCloningLabSuccessChance(cloningLabModule))
        {
            nextCloneAlwaysSucceeds = false;

            Crew newCrew = new Crew();


            // Create Clone with Modified Genes


            newCrew = crewManager.AddedGeneticallyModifiedCrew(
                selectedCrewForModification,
                GenomeSpecialistEffect(cloningLabModule),
                cloningLabModule.cloneToCreate.cloningLabToSpawnIn, true);

            // The result is copied into the lab's CloneInfo so the outcome stays readable after
            // the crew object is handed off. CompleteClone later moves this info to previousClone.
            cloningLabModule.cloneToCreate.firstName = newCrew.crewFirstName;
            cloningLabModule.cloneToCreate.surname = newCrew.crewLastName;
            cloningLabModule.cloneToCreate.specialistType = newCrew.crewSpecialistType;

            cloningLabModule.cloneToCreate.cloneState = CloneStates.Complete;
            cloningLabModule.cloneToCreate.cloneLifespan = newCrew.crewLifespan;
            cloningLabModule.cloneToCreate.cloneAggressionChance = newCrew.crewAggressionChance;
            cloningLabModule.cloneToCreate.trait = newCrew.trait;


            // The crew count is checked after the new clone has been added by crewManager.
            if (crewManager.allCrew.Count >= 30)
            {
                AchievementManager.UnlockAchievement(Achievements.Achievement.Id11_SustainableGrowth);
            }

            if (cloningLabModule.genomesInBatch.Count >= 8)
                AchievementManager.UnlockAchievement(Achievements.Achievement.Id09_GeneticMastery); ;

            // A non-negative lifespan means a limited life, and the clone is handed to the lab's
            // managed crew. A negative one, such as the -1 that CalculateCrewLifeSpan gives at
            // 100% or more, is treated as a full-lifespan clone instead.
            if (newCrew.crewLifespan >= 0)
            {
                cloningLabModule.AddManagedCrew(newCrew);
            }
            else
            {
                fullLifespanClonePrinted = true;
                AchievementManager.UnlockAchievement(Achievements.Achievement.Id07_Undying);

                if (newCrew.trait == ECATrait.None
                    && (newCrew.crewSpecialistType == CrewSpecialistType.Engineer || newCrew.crewSpecialistType == CrewSpecialistType.Scientist || newCrew.crewSpecialistType == CrewSpecialistType.Explorer))
                    AchievementManager.UnlockAchievement(Achievements.Achievement.Id08_PerfectSpecimen);
            }

            // Each of these five specialist types unlocks one achievement; any other type unlocks
            // none here.
            switch (newCrew.crewSpecialistType)
            {
                case CrewSpecialistType.Basic: AchievementManager.UnlockAchievement(Achievements.Achievement.Id01_FirstSteps); break;
                case CrewSpecialistType.Generalist: AchievementManager.UnlockAchievement(Achievements.Achievement.Id02_ScientificBreakthrough); break;
                case CrewSpecialistType.Engineer: AchievementManager.UnlockAchievement(Achievements.Achievement.Id04_TechnicalExpertise); break;
                case CrewSpecialistType.Scientist: AchievementManager.UnlockAchievement(Achievements.Achievement.Id03_YeahScience); break;
                case CrewSpecialistType.Explorer: AchievementManager.UnlockAchievement(Achievements.Achievement.Id05_Trailblazer); break;
            }

            sucessfulClones += 1;
        }
        else
        {
            // On a failed roll, no crew is created and no counter changes; the Failed state is
            // shown in the outcome alert.
            cloningLabModule.cloneToCreate.cloneState = CloneStates.Failed;
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(cloningLabModule.cloneToCreate, OutcomePanels.Cloning);
        }
    }
    #region Queue
    /// <summary>
    /// Filters by FullyFunctional alone, unlike GetShouldShowCriticalAlert, which also requires
    /// IsOperational.
    /// </summary>
    private List<BuildingModule> FunctionalCloningLabs()
    {
        functionalCloningLabs = cloningLabModules.Where(x => x.FullyFunctional).ToList();
        return functionalCloningLabs;
    }

    /// <summary>
    /// Passing clearPrevious as false, as the repeat path in CompleteClone does, keeps the last
    /// finished clone in previousClone.
    /// </summary>
    public void StartCloning(CloningLabModule cloningLabModule, bool clearPrevious)
    {
        if (clearPrevious)
        {
            cloningLabModule.previousClone = null;
        }

        // CanCreateBatch runs first, so it resets the lab's currentCloneTime even when the lab
        // turns out not to be fully functional.
        if (CanCreateBatch(cloningLabModule) && cloningLabModule.buildingModule.FullyFunctional)
        {
            // The CloneInfo must exist before the lab starts, because the timer loop skips a
            // creating lab whose cloneToCreate is null.
            SetUpCloneInfos(cloningLabModule);
            cloningLabModule.StartCloning();

            SceneReferenceController.SR.menuController.menuControllerCloning.SetCloningStartedUI();
            SceneReferenceController.SR.gameAudioController.beginCloningAudio.Play();
        } else
        {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
        }

    }

    /// <summary>
    /// Clears previousClone, stops the lab and empties its genomes, then refreshes the shared
    /// genome UI.
    /// </summary>
    public void CancelBatch(CloningLabModule cloningLabModule)
    {
        cloningLabModule.previousClone = null;
        cloningLabModule.StopCloning();
        EmptyBatch(cloningLabModule);
        SceneReferenceController.SR.menuController.menuControllerCloning.AddRemoveGenomeSharedFunctions();
    }

    /// <summary>
    /// Runs after every CreateClone from the timer loop, on success and failure alike.
    /// </summary>
    public void CompleteClone(CloningLabModule cloningLabModule)
    {
        // previousClone is stored before cloneToCreate is nulled, so the finished info survives
        // the reset.
        cloningLabModule.previousClone = cloningLabModule.cloneToCreate;
        cloningLabModule.cloneToCreate = null;

        // A repeating lab restarts at once with the same batch. Its genomes are not emptied, and
        // the completion UI is skipped.
        if (cloningLabModule.repeatCloning)
        {
            StartCloning(cloningLabModule, false);
            return;
        }


        ResetCloning(cloningLabModule);
        EmptyBatch(cloningLabModule);

        SceneReferenceController.SR.menuController.menuControllerCloning.CompleteBatching(cloningLabModule);
    }

    /// <summary>
    /// Resets the lab's timer as a side effect. It passes only if chanceOfSuccess, as last written
    /// by GenomeSpecialistEffect, is above 0 and the batch holds at least one genome, so an empty
    /// batch always fails.
    /// </summary>
    public bool CanCreateBatch(CloningLabModule cloningLabModule)
    {
        cloningLabModule.currentCloneTime = 0;

        if (
            cloningLabModule.chanceOfSuccess > 0 &&
            cloningLabModule.genomesInBatch.Count > 0)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region Coroutines
    /// <summary>
    /// Each pass handles labs in list order. Any exception from one lab is logged and the loop
    /// moves on, so one lab's error does not stop the others or end the coroutine.
    /// </summary>
    IEnumerator CreateCloneBatchTimer()
    {
        while (true)
        {
            yield return cloningCheckDelay;

            if (!PauseCloning)
            {
                for (int i = 0; i < cloningLabModules.Count; i++)
                {
                    try
                    {

                        // Entries that have no cloning lab component are skipped.
                        if (cloningLabModules[i].cloningLabModule == null)
                            continue;


                        cloningLabModules[i].cloningLabModule.ValidateCloneProcess();


                        // A process canceled during validation is stopped here. The cloning screen
                        // is reset only while it is open.
                        if (cloningLabModules[i].cloningLabModule.cloneProcessCanceled)
                        {
                            cloningLabModules[i].cloningLabModule.StopCloning();

                            if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningPanel.activeSelf)
                                SceneReferenceController.SR.menuController.menuControllerCloning.ResetCloningScreen();
                        }

                        // A canceled or paused lab shows the stopped alert on every pass and makes
                        // no progress.
                        if (cloningLabModules[i].cloningLabModule.cloneProcessCanceled
                            || cloningLabModules[i].cloningLabModule.cloneProcessPaused)
                        {
                            cloningLabModules[i].cloningLabModule.ShowCloningStoppedAlert();
                            continue;
                        }

                        if (cloningLabModules[i].FullyFunctional
                        && cloningLabModules[i].cloningLabModule.creatingClone)
                        {

                            if (cloningLabModules[i].cloningLabModule.cloneToCreate == null)
                            {
                                continue;
                            }

                            // The state moves from Queued, set in SetUpCloneInfos, to InProgress
                            // on the first ticking pass.
                            cloningLabModules[i].cloningLabModule.cloneToCreate.cloneState = CloneStates.InProgress;

                            // The timer gains 1 per pass until it equals CalculateCloneTime, and
                            // the clone is made on the next pass. For example, with a clone time
                            // of 100 and a timer starting at 0, the clone is created on the 101st
                            // pass.
                            if (cloningLabModules[i].cloningLabModule.currentCloneTime <
                                cloningLabModules[i].cloningLabModule.CalculateCloneTime())
                            {
                                if (cloningLabModules[i] == selectedCloningLabModule)
                                {
                                    SceneReferenceController.SR.menuController.menuControllerCloning.ShowBatchingStatus();
                                }

                                cloningLabModules[i].cloningLabModule.currentCloneTime += 1;
                            }
                            else
                            {
                                // The manager's own cloneToCreate crew is passed as the crew to
                                // modify, not a crew chosen per lab.
                                CreateClone(cloningLabModules[i].cloningLabModule, cloneToCreate, cloningLabModules[i].cloningLabModule.genomesInBatch);
                                CompleteClone(cloningLabModules[i].cloningLabModule);
                            }

                            // This runs after CompleteClone too, so a repeating lab's fresh batch
                            // shows up in the UI on the same pass.
                            if (selectedCloningLabModule == cloningLabModules[i])
                            {
                                SceneReferenceController.SR.menuController.menuControllerCloning.UpdateCloneBatch(cloningLabModules[i].cloningLabModule);
                            }

                        }

                    }
                    catch (System.Exception)
                    {
                        Debug.LogError("Caught exception while processing cloning progress");

                        continue;
                    }



                }
            }
        }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Clears the pending clone before stopping the lab, so the timer loop will skip it even if
    /// creatingClone stays set.
    /// </summary>
    public void ResetCloning(CloningLabModule cloningLabModule)
    {
        cloningLabModule.cloneToCreate = null;

        cloningLabModule.StopCloning();
    }

    /// <summary>
    /// Shows an alert and returns false when cloning can't start. On success, it may also choose
    /// selectedCloningLabModule.
    /// </summary>
    public bool CanUseCloning()
    {
        bool hasFunctional = false;
        BuildingModule functionalModule = null;
        // Any non-null lab counts here, whatever its state; the first one found becomes the
        // fallback module.
        foreach (var c in cloningLabModules)
        {
            if (c != null)
            {
                hasFunctional = true;
                functionalModule = c;
                break;
            }
        }

        if (!hasFunctional)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_CloningNeedsFunctionalBuildingText", OutcomePanels.Invalid);
            return false;
        }


        // When a lab is already selected, only its power and workers are checked, with power
        // first, and the selection is kept.
        if (selectedCloningLabModule != null)
        {
            if (selectedCloningLabModule.CurrentPower < selectedCloningLabModule.RequiredPower)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertCloningPowerRequired", OutcomePanels.Invalid);
                return false;
            }

            if (selectedCloningLabModule.allWorkplaceCrew.Count <= 0)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertCloningWorkersRequired", OutcomePanels.Invalid);
                return false;
            }

            return true;
        }


        // With no fully functional lab, the fallback's power and workers are checked. If both
        // pass, the fallback is still selected even though it isn't fully functional.
        if (!CanAccessCloningLab())
        {
            if (functionalModule.CurrentPower < functionalModule.RequiredPower)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertCloningPowerRequired", OutcomePanels.Invalid);
                return false;
            }
            if (functionalModule.allWorkplaceCrew.Count <= 0)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertCloningWorkersRequired", OutcomePanels.Invalid);
                return false;
            }
        }


        selectedCloningLabModule = functionalModule;
        return true;


    }

    /// <summary>
    /// Adds up the specialist bonus from genomes
    /// </summary>
    public List<SpecialistEffect> GenomeSpecialistEffect(CloningLabModule cloningLabModule)
    {
        List<SpecialistEffect> specialistEffects = new List<SpecialistEffect>();
        List<SpecialistEffect> tempEffects = new List<SpecialistEffect>();

        SpecialistEffect currentGenomeEffectToAdd = new SpecialistEffect();

        float additionalChance = cloningLabModule.additionalPotency;

        for (int i = 0; i < cloningLabModule.genomesInBatch.Count; i++)
        {
            // Potency is truncated to an int first, so 12.7 counts as 12. The lab's
            // additionalPotency is added only to potencies of zero or more.
            float chanceToAdd = (int)cloningLabModule.genomesInBatch[i].GenomePotency;
            CrewSpecialistType type = cloningLabModule.genomesInBatch[i].genomeSpecialistType;

            if (chanceToAdd >= 0)
                chanceToAdd += additionalChance;

            currentGenomeEffectToAdd = tempEffects.FirstOrDefault(x => x.crewSpecialistType == type);

            if (currentGenomeEffectToAdd == null)
            {
                currentGenomeEffectToAdd = new SpecialistEffect();
                currentGenomeEffectToAdd.crewSpecialistType = type;
                currentGenomeEffectToAdd.specialistChance = chanceToAdd;
                tempEffects.Add(currentGenomeEffectToAdd);
            }
            else
            {
                currentGenomeEffectToAdd.specialistChance += chanceToAdd;
                
            }

            // A type whose running total drops to zero or below is removed. A later genome of that
            // type then starts a new entry from its own chance alone, so every effect returned has
            // a positive chance.
            if (currentGenomeEffectToAdd.specialistChance <= 0)
                tempEffects.Remove(currentGenomeEffectToAdd);
        }

        specialistEffects = tempEffects;

        float totalPercentage = 0f;
        cloningLabModule.chanceOfSuccess = 0;

        foreach (var spec in specialistEffects)
        {
            totalPercentage += spec.specialistChance;
        }


        // Above 100, the chances are redistributed by priority instead of scaled evenly.
        if (totalPercentage >= 100)
        {
            totalPercentage = 100;
            UseStrongestGenomes(specialistEffects);
        }

        cloningLabModule.chanceOfSuccess = totalPercentage;

        return specialistEffects;
    }

    /// <summary>
    /// Used when total percentage is 100
    /// </summary>
    /// <param name="currentGenomeEffectsToAdd"></param>
    private void UseStrongestGenomes(List<SpecialistEffect> currentGenomeEffectsToAdd)
    {
        float baseValue = 100;
        float engineerScienceValue = 0;
        float generalistValue = 0;
        float basicValue = 0;

        foreach (SpecialistEffect effect in currentGenomeEffectsToAdd)
        {
            if (effect.crewSpecialistType == CrewSpecialistType.Explorer)
                baseValue -= effect.specialistChance;

            if (effect.crewSpecialistType == CrewSpecialistType.Engineer ||
                effect.crewSpecialistType == CrewSpecialistType.Scientist)
                engineerScienceValue += effect.specialistChance;

            if (effect.crewSpecialistType == CrewSpecialistType.Generalist)
                generalistValue += effect.specialistChance;

            if (effect.crewSpecialistType == CrewSpecialistType.Basic)
                basicValue += effect.specialistChance;
        }

        float temp_EngineerScience = Mathf.Clamp(engineerScienceValue, 0, baseValue);
        baseValue -= temp_EngineerScience;

        generalistValue = Mathf.Clamp(generalistValue, 0, baseValue);
        baseValue -= generalistValue;

        basicValue = Mathf.Clamp(basicValue, 0, baseValue);


        foreach (SpecialistEffect effect in currentGenomeEffectsToAdd)
        {
            if (effect.crewSpecialistType == CrewSpecialistType.Engineer ||
               effect.crewSpecialistType == CrewSpecialistType.Scientist)
                effect.specialistChance = effect.specialistChance / engineerScienceValue * temp_EngineerScience;

            if (effect.crewSpecialistType == CrewSpecialistType.Generalist)
                effect.specialistChance = generalistValue;

            if (effect.crewSpecialistType == CrewSpecialistType.Basic)
                effect.specialistChance = basicValue;
        }
    }

    /// <summary>
    /// Sums the genomes' lifespans and the lab's additionalLifespan, multiplies by the tech-tree
    /// upgrade, and floors the result at 0. For example, 30 + 40 + 10 = 80, and 80 × 1.25 = 100.
    /// The result is also kept in the lifespanPercentage field.
    /// </summary>
    public float CalculateLifeSpanPercentage(CloningLabModule cloningLabModule)
    {
        lifespanPercentage = 0;

        for (int i = 0; i < cloningLabModule.genomesInBatch.Count; i++)
        {
            lifespanPercentage += cloningLabModule.genomesInBatch[i].lifespan;
        }

        lifespanPercentage += cloningLabModule.additionalLifespan;
        lifespanPercentage *= SceneReferenceController.SR.techTreeController.upgradeController.maxLifeSpanIncreaseUpgrade;


        if (lifespanPercentage <= 0)
        {
            lifespanPercentage = 0;
        }

        return lifespanPercentage;
    }

    ///<summary>
    ///This maps out the contributions to mutations for cloning labs
    ///</summary>
    public (float mutation, List<TraitEffect> totalTraitEffects) CalculateMutations(CloningLabModule cloningLabModule)
    {
        List<TraitEffect> totalTraitEffects = new List<TraitEffect>();

        

        ECATrait cureECATrait;
        for (int i = 0; i < cloningLabModule.genomesInBatch.Count; i++)
        {
            cureECATrait = cloningLabModule.genomesInBatch[i].Trait;
            // A negative genome with None or ReduceMutations reduces only the contributions
            // already gathered. Its effect therefore depends on its place in the batch. Negative
            // genomes with any other trait are summed into their own trait instead.
            if (cureECATrait == ECATrait.ReduceMutations || cureECATrait == ECATrait.None)
            {
                if (cloningLabModule.genomesInBatch[i].MutationChance < 0)
                {
                    ApplyMutationReduction(totalTraitEffects, Mathf.Abs(cloningLabModule.genomesInBatch[i].MutationChance));
                    continue;
                }
            }

            TraitEffect genomeTraitEffect = totalTraitEffects.FirstOrDefault(x => x.traitType == cloningLabModule.genomesInBatch[i].Trait);

            if (genomeTraitEffect == null)
            {
                genomeTraitEffect = new TraitEffect();
                genomeTraitEffect.traitType = cloningLabModule.genomesInBatch[i].Trait;
                genomeTraitEffect.mutationContribution = cloningLabModule.genomesInBatch[i].MutationChance;
                totalTraitEffects.Add(genomeTraitEffect);
            }
            else
            {
                genomeTraitEffect.mutationContribution += cloningLabModule.genomesInBatch[i].MutationChance;
            }

            // Clamped to 0 rather than removed, so zero-valued entries can remain in the list.
            if(genomeTraitEffect.mutationContribution <= 0)
            {
                genomeTraitEffect.mutationContribution = 0;
            }
        }
        float totalMutation = CalculateMutation(totalTraitEffects);

        if(totalMutation < 0)
        {
            totalMutation = 0;
        }    
        // The building reduction applies to the returned value and the mapped chance. Trait
        // shares, however, are still divided by the unreduced total.
        float modifiedMutation = totalMutation - cloningLabModule.GetBuildingMutationReduction();

        if (modifiedMutation < 0)
        {
            modifiedMutation = 0;
        }

        float chanceOfMutation = CalculateActualMutationChance(modifiedMutation);

        // None's contribution still counts in totalMutation. Removing its entry means the
        // remaining trait chances sum to less than chanceOfMutation whenever None contributed.
        var noneTraitEffect = totalTraitEffects.FirstOrDefault(x => x.traitType == ECATrait.None);
        if (noneTraitEffect != null)
        {
            totalTraitEffects.Remove(noneTraitEffect);
        }
        
        foreach (var effect in totalTraitEffects)
        {
            if(totalMutation <= 0)
            {
                effect.traitChance = 0;
                continue;
            }
            effect.traitChance = (effect.mutationContribution * chanceOfMutation) / totalMutation;
        }
        return (modifiedMutation, totalTraitEffects);
    }

    /// <summary>
    /// Sums the contributions, keeping the running total at 0 or more, and stores the result in the
    /// mutation field.
    /// </summary>
    private float CalculateMutation(List<TraitEffect> traitEffects)
    {
        mutation = 0;

        for (int i = 0; i < traitEffects.Count; i++)
        {
            mutation += traitEffects[i].mutationContribution;
            if (mutation < 0)
            {
                mutation = 0;
            }
        }

        return mutation;
    }





    #region Mutation Reduction Logic

    /// <summary>
    /// Spends the reduction on the None entry first, then spreads any remainder evenly across the
    /// other traits. Each step takes at most the smallest contribution, and the method recurses
    /// until the reduction is used up. For example, 12 against A=10 and B=3 removes B, leaves A at
    /// 7, then recurses with 6 and leaves A at 1.
    /// </summary>
    private void ApplyMutationReduction(List<TraitEffect> traits, float reduction)
    {
        float positiveSum = 0;
        // Starts above any expected contribution, so the first positive one replaces it.
        float findLowestRow = 2147483647;

        // The loop walks backwards so RemoveAt doesn't skip the next entry.
        for (int i = traits.Count - 1; i >= 0; i--)
        {
            if (traits[i].mutationContribution <= 0)
                continue;

            if (traits[i].traitType == ECATrait.None)
            {
                // If None alone covers the reduction, the other traits are left untouched.
                if (traits[i].mutationContribution > reduction)
                {
                    traits[i].mutationContribution -= reduction;
                    return;
                }

                // subtract the value of none from the total mutation contribution.
                reduction -= traits[i].mutationContribution;
                // then remove NONE from the collection
                traits.RemoveAt(i);
                continue;
            }

            positiveSum += traits[i].mutationContribution;
            findLowestRow = Mathf.Min(findLowestRow, traits[i].mutationContribution);
        }

        // Reached when None was the only entry and was used up.
        if(traits.Count == 0)
        {
            return;
           
        }


        // A reduction at least as large as every positive contribution clears the list, leaving no
        // trait to pick.
        if (positiveSum <= reduction)
        {
            traits.Clear();
            // if the reduction is big enough, remove them all.
            return;
        }

        // Capping at the smallest contribution lets one pass remove the smallest rows exactly.
        // Entries at or below the cap are dropped, and the recursion spends what is left.
        float reductionPerRow = Mathf.Min((reduction / traits.Count), findLowestRow);

        // remove from all contributors
        for (int i = traits.Count - 1; i >= 0; i--)
        {
            if (traits[i].mutationContribution <= reductionPerRow)
            {
                reduction -= traits[i].mutationContribution;
                traits.RemoveAt(i);
                continue;
            }
            traits[i].mutationContribution -= reductionPerRow;
            reduction -= reductionPerRow;
        }


        if (reduction > 0)
            ApplyMutationReduction(traits, reduction);
    }

    #endregion

    /// <summary>
    /// Maps total mutation piecewise and linearly: 0 to 20 maps to 0 to 5, 20 to 60 maps to 5 to
    /// 30, and 60 to 100 maps to 30 to 100. For example, 10 gives 2.5 and 80 gives 65. InverseLerp
    /// clamps, so anything above 100 gives 100.
    /// </summary>
    public float CalculateActualMutationChance(float totalMutation)
    {
        float actualMutation = totalMutation;

        if (actualMutation < HighRiskMutationThreshold)
        {
            actualMutation = Mathf.Lerp(0, LowRiskMutationChance, Mathf.InverseLerp(0, HighRiskMutationThreshold, totalMutation));
        }
        else if (totalMutation < DangerousMutationThreshold)
        {
            actualMutation = Mathf.Lerp(LowRiskMutationChance, HighRiskMutationChance, Mathf.InverseLerp(HighRiskMutationThreshold, DangerousMutationThreshold, totalMutation));
        }
        else
        {
            actualMutation = Mathf.Lerp(HighRiskMutationChance, 100, Mathf.InverseLerp(DangerousMutationThreshold, 100, totalMutation));
        }

        return actualMutation;
    }

    public void EmptyBatch(CloningLabModule cloningLabModule)
    {
        cloningLabModule.EmptyBatch();
    }

    /// <summary>
    /// Resets the manager-level counter, which is saved and loaded; the per-lab timers the
    /// coroutine reads are not touched.
    /// </summary>
    public void RestartCloning()
    {
        currentCloneTime = 0;
    }

    /// <summary>
    /// Replaces any previous CloneInfo with a fresh Queued one that spawns in this lab's building.
    /// </summary>
    public void SetUpCloneInfos(CloningLabModule cloningLabModule)
    {
        cloningLabModule.cloneToCreate = new CloneInfo();
        cloningLabModule.cloneToCreate.cloningLabToSpawnIn = cloningLabModule.buildingModule;
        cloningLabModule.cloneToCreate.cloneState = CloneStates.Queued;

    }

    #endregion

    /// <summary>
    /// Returns -1 when the lifespan percentage is 100 or more; otherwise it returns that share of
    /// MaxMutatedLifespan, truncated. For example, 50% of 200 gives 100.
    /// </summary>
    public int CalculateCrewLifeSpan(CloningLabModule cloningLabModule)
    {
        int maxLifespan = -1;
        float lifeSpanPercentage = SceneReferenceController.SR.cloningManager.CalculateLifeSpanPercentage(cloningLabModule);
        if (lifeSpanPercentage < 100)
        {
            maxLifespan = (int)(SceneReferenceController.SR.crewManager.MaxMutatedLifespan * (lifeSpanPercentage / 100));
        }

        return maxLifespan;
    }

    public ECATrait PickCrewTrait(CloningLabModule cloningLabModule)
    {
        // The int overload is chosen, so roll is a whole number from 0 to 99.
        float roll = Random.Range(0, 100);
        float chanceWindow = 0.0f;

        var traitList = CalculateMutations(cloningLabModule);

        // Trait chances form consecutive windows in list order. For example, with Aggressive at
        // 13.125, rolls 0 to 13 pick Aggressive, and any roll past the last window gives None.
        foreach (var traitEffect in traitList.totalTraitEffects)
        {
            chanceWindow += traitEffect.traitChance;
            if (roll < chanceWindow)
                return traitEffect.traitType;
        }
        return ECATrait.None;
    }

    #region Save & Load

    /// <summary>
    /// SaveData fills only some of these fields; the rest keep their defaults, such as null lists
    /// and zeros.
    /// </summary>
    [System.Serializable]
    public struct SaveEntityData
    {
        public int additionalCloningVatsPerLab;

        public float defaultTimeToClone;

        public int numOfClonesToCreate;
        public int slotAdditionModifier;

        public float geneticInstabilityMultiplier;
        public int batchNum;
        public bool creatingBatch;
        public List<string> capturedAnimalListID;
        public int numberOfUses;
        public int remainingUses;
        public float tempTimeToClone;
        public List<string> genomeEffectsToAddID;
        public int currentCloneTime;
        public List<string> listOfCloningLabsID;

        public int clonesCreated;
        public int sucessfulClones;
        public bool firstClonesPrinted;
        public bool fullLifespanClonePrinted;

        public List<string> createdClonesID;
        public List<string> inProgressAndCreatedClonesID;
        public List<string> functionalCloningLabsID;

        public List<object> capturedAnimalList;
        public List<object> selectedAnimalList;
        public List<object> sortedAnimalList;
        public List<object> clonesToCreate;

        public List<object> animalTypeListing;
        public int tutorialStep;
        public bool tutorialFinished;
    }

    /// <summary>
    /// Labs are stored by their saveable unique ID. The clonesToCreate written here is a new local
    /// list, so it is saved empty.
    /// </summary>
    public object SaveData()
    {
        var clonesToCreate = new List<object>();
        var cloningList = new List<string>();

        for (int i = 0; i < cloningLabModules.Count; i++)
        {
            cloningList.Add(cloningLabModules[i].savableEntity.uniqueID);
        }

        SaveEntityData sd = new SaveEntityData
        {
            additionalCloningVatsPerLab = additionalCloningVatsPerLab,
            defaultTimeToClone = DefaultTimeToClone,
            numOfClonesToCreate = numOfClonesToCreate,
            slotAdditionModifier = slotAdditionModifier,
            batchNum = batchNum,
            creatingBatch = creatingBatch,
            numberOfUses = numberOfUses,
            remainingUses = remainingUses,
            tempTimeToClone = tempTimeToClone,
            currentCloneTime = currentCloneTime,
            listOfCloningLabsID = cloningList,
            geneticInstabilityMultiplier = geneticInstabilityMultiplier,
            clonesToCreate = clonesToCreate,

            clonesCreated = clonesCreated,
            sucessfulClones = sucessfulClones,
            firstClonesPrinted = firstClonesPrinted,
            fullLifespanClonePrinted = fullLifespanClonePrinted,
            tutorialStep = CloningTutorialStep,
            tutorialFinished = CloningTutorialFinished,
        };
        return sd;
    }

    public void LoadData(object loadData)
    {
        // The cast throws if the object isn't a SaveEntityData.
        SaveEntityData sd = (SaveEntityData)loadData;

        additionalCloningVatsPerLab = sd.additionalCloningVatsPerLab;

        numOfClonesToCreate = sd.numOfClonesToCreate;
        slotAdditionModifier = sd.slotAdditionModifier;
        batchNum = sd.batchNum;
        creatingBatch = sd.creatingBatch;

        numberOfUses = sd.numberOfUses;
        remainingUses = sd.remainingUses;
        tempTimeToClone = sd.tempTimeToClone;
        currentCloneTime = sd.currentCloneTime;

        geneticInstabilityMultiplier = sd.geneticInstabilityMultiplier;



        clonesCreated = sd.clonesCreated;
        sucessfulClones = sd.sucessfulClones;
        firstClonesPrinted = sd.firstClonesPrinted;
        fullLifespanClonePrinted = sd.fullLifespanClonePrinted;
        CloningTutorialStep = sd.tutorialStep;
        CloningTutorialFinished = sd.tutorialFinished;


        // Getting the List of Cloning labs with their unique IDs
        for (int i = 0; i < sd.listOfCloningLabsID.Count; i++)
        {
            // Labs are resolved by ID and appended without clearing the list, so loading into a
            // list that already holds labs keeps them as well.
            AddCloningLabToList(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(sd.listOfCloningLabsID[i]));
        }

        // Each saved entry is rebuilt as a CloneInfo and appended to the manager's clonesToCreate.
        if (sd.clonesToCreate != null && sd.clonesToCreate.Count > 0)
        {
            for (int i = 0; i < sd.clonesToCreate.Count; i++)
            {
                CloneInfo info = new CloneInfo();
                info.LoadData(sd.clonesToCreate[i]);
                clonesToCreate.Add(info);
            }
        }

    }

    #endregion
}

[System.Serializable]
public class GenomeEffect
{
    public ResourceEffect resourceEffect;
    public float effectMultiplier;

}

/// <summary>
/// One accumulated chance per specialist type. GenomeSpecialistEffect builds these, and
/// UseStrongestGenomes may rewrite them.
/// </summary>
public class SpecialistEffect
{
    public CrewSpecialistType crewSpecialistType;
    public float specialistChance;
}

/// <summary>
/// Sorts ascending by priority: Any and unlisted types first, then Basic, Generalist, Engineer and
/// Scientist (tied), Explorer and Genius. A null item sorts before any non-null one.
/// </summary>
public class SpecialistEffectComparer : IComparer<SpecialistEffect>
{
    public int Compare(SpecialistEffect x, SpecialistEffect y)
    {
        if (ReferenceEquals(x, y)) return 0;
        if (y == null) return 1;
        if (x == null) return -1;

        return GetSpecialistPriority(x.crewSpecialistType)
            .CompareTo(GetSpecialistPriority(y.crewSpecialistType));
    }

    private int GetSpecialistPriority(CrewSpecialistType type)
    {
        switch (type)
        {
            case CrewSpecialistType.Any: return 0; //priority is first.
            case CrewSpecialistType.Basic: return 1;
            case CrewSpecialistType.Generalist: return 2;
            case CrewSpecialistType.Engineer: return 3;
            case CrewSpecialistType.Scientist: return 3;
            case CrewSpecialistType.Explorer: return 4;
            case CrewSpecialistType.Genius: return 5;
            default: return 0;
        }
    }
}

/// <summary>
/// mutationContribution holds the raw summed mutation from genomes. traitChance is the share, out
/// of 100, that PickCrewTrait rolls against.
/// </summary>
public class TraitEffect
{
    public ECATrait traitType;
    public float mutationContribution;
    public float traitChance;
}

/// <summary>
/// Sorts None and unlisted traits before Aggressive. A null item sorts before any non-null one.
/// </summary>
public class TraitEffectComparer : IComparer<TraitEffect>
{
    public int Compare(TraitEffect x, TraitEffect y)
    {
        if (ReferenceEquals(x, y)) return 0;
        if (y == null) return 1;
        if (x == null) return -1;

        return GetTraitPriority(x.traitType)
            .CompareTo(GetTraitPriority(y.traitType));
    }

    private int GetTraitPriority(ECATrait type)
    {
        switch (type)
        {
            case ECATrait.None: return 0; //priority is first.
            case ECATrait.Aggressive: return 1;
            default: return 0;
        }
    }
}
