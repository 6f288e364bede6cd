/*
 * Runs a cloning lab's genome batch: animals are queued with their genome data in two parallel
 * lists, then StartCloning hands those animals to the wildlife manager and marks the lab as
 * creating clones. Signals from elsewhere end or pause a run through shared flags. Losing a queued
 * animal cancels the run, a batch larger than the unlocked slots pauses it, and crew deaths update
 * the set of managed clones. Crew roles, tech upgrades and attachments feed the slot count, clone
 * time and bonus values. Save and load keep the batch as animal IDs, the pending clone and the
 * managed crew as crew reference IDs.
 */
using System;
using Achievements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CloningLabModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    /// <summary>
    /// Saved form of the lab; SaveData writes numOfClonesToCreate, clonesCreated, remainingUses and
    /// numberOfUses as zero, and LoadData reads only the batch IDs, the first entry of
    /// clonesToCreate, the managed crew, the timing fields and the repeat flag.
    /// </summary>
    [System.Serializable]
    public struct SaveEntityData
    {
        public int numOfCloningVats;
        public List<object> animalsInBatch;
        public List<string> animalIdsInBatch;
        public List<string> managedCrew;
        public bool creatingBatch;
        public int numOfClonesToCreate;
        public List<object> clonesToCreate;
        public int clonesCreated;
        public int remainingUses;
        public int currentCloneTime;
        public int numberOfUses;
        public float tempTimeToClone;
        public float chanceOfSuccess;
        public bool cloneBatchingActive;
        public bool repairedDestroyedLab;
    }

    [Header("Generic References")]
    public BuildingModule buildingModule;

    public CloningManager cloningManager;
    /// <summary>
    /// Parallel to animalsInBatch: every add and remove touches both lists, so index-free removal
    /// by genome keeps their counts equal.
    /// </summary>
    public List<GenomeData> genomesInBatch = new List<GenomeData>();
    public List<AnimalInstance> animalsInBatch = new List<AnimalInstance>();

    public int numOfGenomeSlots;
    public int maxNumOfSlots = 8;
    public bool cloneProcessCanceled;
    public bool cloneProcessPaused;

    [NonSerialized] public HashSet<Crew> managedClones = new();
    public CloneInfo previousClone;
    public CloneInfo cloneToCreate;

    public int currentCloneTime;
    public float tempTimeToClone;
    public float chanceOfSuccess;

    public bool creatingClone { get; private set; }
    /// <summary>
    /// A paused run still has creatingClone set, so operational means both running and not paused.
    /// </summary>
    public bool IsOperational => creatingClone && !cloneProcessPaused;
    private bool alertDisplayed;

    private bool _repeatCloning = true;

    public bool repeatCloning
    {
        get => _repeatCloning;
        // Listeners hear about the new setting only while a run is active; StartCloning reports
        // the current value when a run begins.
        set
        {
            _repeatCloning = value;
            if (creatingClone)
            {
                IsRepeating?.Invoke(this, repeatCloning);
            }
        }
    }

    public event EventHandler<bool> IsRepeating;
    public event EventHandler<int> HasPresetGenomeCount;

    // Clone attachment related properties
    [NonSerialized] public int additionalGenomeSlots = 0;

    [NonSerialized] public int additionalSuccessRate = 0;
    [NonSerialized] public int additionalPotency = 0;
    [NonSerialized] public HashSet<IncreaseCloneLifespanAttachmentModule> additionalLifespanModules = new();

    public int additionalLifespan
    {
        get
        {
            // The bonus is flat: one or several lifespan modules all give
            // LifespanModuleAdditionalLifespan, 15 by default.
            if (!hasLifeSpanModule)
            {
                return 0;
            }

            return LifespanModuleAdditionalLifespan;
        }
    }

    public static int LifespanModuleAdditionalLifespan = 15;
    [NonSerialized] public List<ICloneLabAttachment> attachedModules = new();

    public bool hasSuccessModule => additionalSuccessRate > 0;
    public bool hasLifeSpanModule => additionalLifespanModules.Count > 0;
    public bool hasCloneTimeModule => false;

    public CloningLabCancelReason cancelReason { get; private set; }

    public enum CloningLabCancelReason
    {
        FaunaUnavailable,
        NotEnoughSlots
    }

    public interface ICloneLabAttachment
    {
        CloneBonusSettings.BonusType BonusType { get; }
        int BonusAmount { get; }
    }

    /// <summary>
    /// Returns a 100 percent bonus once at least two roles are filled, whatever their type, and
    /// zero otherwise; CalculateCloneTime adds it into its speed modifier.
    /// </summary>
    public float GetBuildingEfficiencyBonus()
    {
        var crewCounter = 0;
        for (int i = 0; i < buildingModule.buildingRoles.Count; i++)
        {
            if (buildingModule.buildingRoles[i].crewMemberInRole != null)
            {
                crewCounter++;
            }
        }

        if (crewCounter >= 2)
        {
            return 100.0f;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// numbOfRoles counts every role slot, filled or empty, while engineers counts only filled
    /// engineer slots; with four slots and two filled engineers the result is 20, but a lab with
    /// fewer than three slots always gets 0.
    /// </summary>
    public int GetEngineerSpeedBonus()
    {
        int numbOfRoles = 0;
        int engineers = 0;
        int timePercent = 10;

        for (int i = 0; i < buildingModule.buildingRoles.Count; i++)
        {
            numbOfRoles++;
            if (buildingModule.buildingRoles[i].crewMemberInRole != null &&
                buildingModule.buildingRoles[i].specialistTypeRequired == CrewSpecialistType.Engineer)
            {
                engineers++;
            }
        }

        if (numbOfRoles < 3)
        {
            return 0;
        }

        return engineers * timePercent;
    }

    /// <summary>
    /// Counts only filled roles; 15 is returned when more than two of them are non-engineers, so
    /// three filled non-engineer roles give 15 and two give 0.
    /// </summary>
    public float GetBuildingMutationReduction()
    {
        int numberOfRoles = 0;
        int engineers = 0;
        for (int i = 0; i < buildingModule.buildingRoles.Count; i++)
        {
            if (buildingModule.buildingRoles[i].crewMemberInRole != null)
            {
                numberOfRoles++;

                if (buildingModule.buildingRoles[i].specialistTypeRequired == CrewSpecialistType.Engineer)
                {
                    engineers++;
                }
            }
        }

        if ((numberOfRoles - engineers) <= 2)
        {
            return 0;
        }
        else
        {
            return 15f;
        }
    }

    public void CheckAttachedModules()
    {
        // Three or more attachments unlock the achievement; calling this again afterwards simply
        // repeats the unlock call.
        if (attachedModules.Count >= 3)
        {
            // unlock achievement: 'Engineering marvel'
            AchievementManager.UnlockAchievement(Achievement.Id10_EngineeringMarvel);
        }
    }

    /// <summary>
    /// Base slots plus attachment slots plus the tech-tree upgrade, clamped to the range 0 to
    /// CloningManager.MaxCloneSlots; ValidateCloneProcess compares the batch size against this.
    /// </summary>
    public int CurrentUnlockedSlots => Mathf.Clamp(numOfGenomeSlots +
                                                   additionalGenomeSlots +
                                                   SceneReferenceController.SR.techTreeController.upgradeController
                                                       .additionalSlotUpgrade, 0, CloningManager.MaxCloneSlots);

    private void Start()
    {
        cloningManager = SceneReferenceController.SR.cloningManager;
    }

    private void OnEnable()
    {
        // Subscriptions are paired with OnDisable so a disabled lab stops reacting to lost animals
        // and crew deaths.
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnAssignedAnimalNoLongerProduced +=
            OnGenomeNoLongerProduced;
        SceneReferenceController.SR.crewManager.crewDeathManager.OnCrewDeath += HandleCrewDeath;
    }

    private void OnDisable()
    {
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnAssignedAnimalNoLongerProduced -=
            OnGenomeNoLongerProduced;
        SceneReferenceController.SR.crewManager.crewDeathManager.OnCrewDeath -= HandleCrewDeath;
    }

    private void OnGenomeNoLongerProduced(BuildingModule assignedbuilding, AnimalInstance animalinstance)
    {
        // The event is raised for every building, so only animals assigned to this lab are
        // handled.
        if (assignedbuilding != buildingModule)
        {
            return;
        }

        for (int i = 0; i < animalsInBatch.Count; i++)
        {
            // Matching is by uniqueId; the first genome entry equal to the animal's genome is
            // removed alongside it, and an active run is flagged as canceled with the fauna
            // reason.
            if (animalsInBatch[i].uniqueId.Equals(animalinstance.uniqueId))
            {
                genomesInBatch.Remove(animalsInBatch[i].animalDefinition.genomeData);
                animalsInBatch.RemoveAt(i);
                if (creatingClone)
                {
                    cloneProcessCanceled = true;
                    cancelReason = CloningLabCancelReason.FaunaUnavailable;
                }

                creatingClone = false;
            }
        }
    }

    public void ValidateCloneProcess()
    {
        if (!creatingClone)
        {
            return;
        }

        // Over-capacity pauses rather than cancels, so the batch is kept; once slots suffice again
        // the run resumes and alertDisplayed is reset so a later pause can raise a new alert.
        if (genomesInBatch.Count > CurrentUnlockedSlots)
        {
            cancelReason = CloningLabCancelReason.NotEnoughSlots;
            cloneProcessPaused = true;
        }
        else
        {
            if (cloneProcessPaused)
            {
                cloneProcessPaused = false;
                alertDisplayed = false;
            }
        }
    }

    public void ShowCloningStoppedAlert()
    {
        // Guard so the stopped alert appears once per pause or run; StartCloning, StopCloning and
        // resuming clear the flag.
        if (alertDisplayed)
        {
            return;
        }

        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(buildingModule,
            OutcomePanels.CloningStopped);
        alertDisplayed = true;
    }

    public void AddManagedCrew(Crew crew)
    {
        managedClones.Add(crew);
        SceneReferenceController.SR.cloningManager.ClonePopulationUpdated?.Invoke();
    }

    private void HandleCrewDeath(Crew deadCrew)
    {
        if (managedClones.Contains(deadCrew))
        {
            managedClones.Remove(deadCrew);
            SceneReferenceController.SR.cloningManager.ClonePopulationUpdated?.Invoke();
        }
    }

    public void StartCloning()
    {
        // A second call during a run would assign the same animals again, so it returns early.
        if (creatingClone)
        {
            return;
        }

        AssignAllAnimals();
        creatingClone = true;
        cloneProcessCanceled = false;
        cloneProcessPaused = false;
        alertDisplayed = false;
        // Reports the repeat setting and batch size to listeners at the start of each run.
        IsRepeating?.Invoke(this, repeatCloning);
        HasPresetGenomeCount?.Invoke(this, genomesInBatch.Count);
    }

    public void StopCloning()
    {
        // Animals must be unassigned before EmptyBatch clears animalsInBatch, since
        // UnassignAllAnimals walks that list and would find nothing afterwards.
        UnassignAllAnimals();
        EmptyBatch();
        creatingClone = false;
        cloneProcessCanceled = false;
        cloneProcessPaused = false;
        alertDisplayed = false;
    }

    public string GetCloneStopReason()
    {
        var res = string.Empty;

        switch (cancelReason)
        {
            case CloningLabCancelReason.FaunaUnavailable:
                res = "_CloningStoppedFaunaUnavailable";
                break;
            case CloningLabCancelReason.NotEnoughSlots:
                res = "_CloningStoppedSlotUnavailable";
                break;
        }

        return res;
    }

    public void EmptyBatchIfNotCloning()
    {
        if (!creatingClone)
        {
            EmptyBatch();
        }
    }

    public void EmptyBatch()
    {
        // Runs backwards because each call removes the current entry from animalsInBatch.
        for (int i = animalsInBatch.Count - 1; i >= 0; i--)
        {
            RemoveAnimalFromCurrentGenomeSequence(animalsInBatch[i]);
        }

        SceneReferenceController.SR.menuController.menuControllerCloning.GetNumberOfGenomesPerCategory();
    }

    public float CalculateCloneTime()
    {
        float cloningTimeModifier = 0;
        // The percent bonuses are summed and divided by 100 into a speed factor; for example two
        // filled roles including one engineer in a three-slot lab with a 20 percent upgrade give
        // (100 + 20 + 10) / 100 = 1.3, so time is DefaultTimeToClone / 1.3.
        cloningTimeModifier = (GetBuildingEfficiencyBonus() +
                               SceneReferenceController.SR.techTreeController.upgradeController.cloningSpeedBonus +
                               GetEngineerSpeedBonus()) / 100;
        // The factor never drops below 0.5, so an unstaffed lab with no upgrades takes at most
        // twice the default time and never divides by zero.
        if (cloningTimeModifier < 0.5f)
        {
            cloningTimeModifier = 0.5f;
        }

        tempTimeToClone = SceneReferenceController.SR.cloningManager.DefaultTimeToClone / cloningTimeModifier;
        return tempTimeToClone;
    }

    public void AssignAnimalToCurrentGenomeSequence(AnimalInstance animal)
    {
        // Queues without assigning the animal; assignment to the building happens only when
        // StartCloning runs.
        genomesInBatch.Add(animal.animalDefinition.genomeData);
        animalsInBatch.Add(animal);
        SceneReferenceController.SR.menuController.menuControllerCloning.UpdateOpenGroup(animal.animalDefinition
            .genomeData.genomeSpecialistType);
    }

    public void RemoveAnimalFromCurrentGenomeSequence(AnimalInstance animal)
    {
        // List.Remove drops only the first equal genome, so two animals of the same genome leave
        // one entry behind when one is removed.
        genomesInBatch.Remove(animal.animalDefinition.genomeData);
        animalsInBatch.Remove(animal);
    }

    private void AssignAllAnimals()
    {
        foreach (AnimalInstance animal in animalsInBatch)
        {
            SceneReferenceController.SR.wildlifeAcquisitionManager.AssignAnimal(animal, buildingModule);
        }
    }

    private void UnassignAllAnimals()
    {
        foreach (AnimalInstance animal in animalsInBatch)
        {
            SceneReferenceController.SR.wildlifeAcquisitionManager.UnassignAnimal(animal);
        }
    }

    #region ISaveable and Loadable

    public object SaveData()
    {
        // Animals and crew are stored by ID, and the single pending clone is wrapped in a list
        // whose first element is all LoadData reads.
        List<string> animalBatchIds = new List<string>();
        List<object> clonesToCreate = new List<object>();
        List<string> managedCrewSaveList = new List<string>();

        for (int i = 0; i < animalsInBatch.Count; i++)
        {
            animalBatchIds.Add(animalsInBatch[i].uniqueId);
        }

        if (cloneToCreate != null)
        {
            clonesToCreate.Add(cloneToCreate.SaveData());
        }

        foreach (Crew crew in managedClones)
        {
            managedCrewSaveList.Add(crew.crewRefUID);
        }

        return new SaveEntityData
        {
            creatingBatch = creatingClone,

            animalIdsInBatch = animalBatchIds,

            numOfClonesToCreate = 0,

            clonesToCreate = clonesToCreate,

            clonesCreated = 0,

            remainingUses = 0,

            currentCloneTime = currentCloneTime,

            numberOfUses = 0,

            tempTimeToClone = tempTimeToClone,

            chanceOfSuccess = chanceOfSuccess,

            cloneBatchingActive = repeatCloning,
            managedCrew = managedCrewSaveList
        };
    }

    public void LoadData(object loadData)
    {
        SaveEntityData sed = (SaveEntityData)loadData;

        // Assigning through the repeatCloning property raises IsRepeating if a run is already
        // active when loading.
        currentCloneTime = sed.currentCloneTime;
        tempTimeToClone = sed.tempTimeToClone;
        chanceOfSuccess = sed.chanceOfSuccess;
        repeatCloning = sed.cloneBatchingActive;

        // Restored animals are appended to the current lists, and IDs that no longer resolve are
        // logged and skipped, so a batch can come back smaller than it was saved.
        if (sed.animalIdsInBatch != null)
        {
            for (int i = 0; i < sed.animalIdsInBatch.Count; i++)
            {
                if (!string.IsNullOrEmpty(sed.animalIdsInBatch[i]))
                {
                    AnimalInstance animal =
                        SceneReferenceController.SR.wildlifeAcquisitionManager.GetAnimalFromId(
                            sed.animalIdsInBatch[i]);
                    if (animal != null)
                    {
                        animalsInBatch.Add(animal);
                        genomesInBatch.Add(animal.animalDefinition.genomeData);
                    }
                    else
                    {
                        Debug.Log("AnimalInstance NULL");
                    }
                }
            }
        }

        if (sed.clonesToCreate != null && sed.clonesToCreate.Count > 0)
        {
            cloneToCreate = new CloneInfo();
            cloneToCreate.LoadData(sed.clonesToCreate[0]);
        }

        // Without a pending clone or any restored animal the lab is marked as not cloning.
        if (cloneToCreate == null || animalsInBatch.Count < 1)
        {
            creatingClone = false;
        }

        if (sed.managedCrew != null)
        {
            // Crew may not exist yet when the lab loads, so matching is deferred to a coroutine.
            StartCoroutine(FindManagedCrewAfterDelay(sed.managedCrew));
        }

        // Restarting through StartCloning reassigns the restored animals to this building and
        // resends the repeat and batch-size events.
        if (sed.creatingBatch)
        {
            StartCloning();
        }
    }

    private IEnumerator FindManagedCrewAfterDelay(List<string> managedCrew)
    {
        // Waits one frame at a time until the crew list has at least one entry; saved IDs with no
        // matching crew member are dropped.
        while (SceneReferenceController.SR.crewManager.allCrew.Count <= 0)
        {
            yield return null;
        }

        foreach (var crewId in managedCrew)
        {
            var crew = SceneReferenceController.SR.crewManager.allCrew
                .FirstOrDefault(x => x.crewRefUID == crewId);
            if (crew != null)
            {
                managedClones.Add(crew);
            }
        }
    }

    #endregion

    #region Interface methods

    public void OnPrePlacement()
    {
    }

    public void OnCancelPrePlacement()
    {
    }

    public void OnPlacementComplete()
    {
    }

    public void OnConstructionComplete()
    {
        // The flag lives on the shared camera manager, so the construction cinematic plays for the
        // first lab built while it is unset, not for each lab.
        if (!SceneReferenceController.SR.cineMachineManager.firstCloningLabEventTriggered)
        {
            SceneReferenceController.SR.cineMachineManager.firstCloningLabEventTriggered = true;
            StartCoroutine(SceneReferenceController.SR.cineMachineManager.BuildingConstructedCinematic(
                transform,
                new Vector3(-20, 20, -20),
                0, "_CloningLabConstructed"));
        }
    }

    public void OnFunctional()
    {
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

    public void OnDestroyBuilding()
    {
        // Destroying the lab stops any run, which also releases its queued animals.
        StopCloning();
    }

    public void OnNoEnergy()
    {
    }

    public void OnNoOxygen()
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    #endregion
}
