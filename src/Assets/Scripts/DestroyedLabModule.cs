/*
 * Handles a damaged lab building that crew first repair and then use to research animal samples,
 * one at a time. Update drives both phases each frame at a rate set by how many building roles are
 * filled: nothing below two crew, half speed with two, full speed with three or more. Finishing
 * repair sets IsRepaired, which fires OnFinishRepairs, completes the point of interest and swaps
 * the glass models. Research then advances the assigned sample until it completes; each finished
 * sample is recorded, and after three distinct samples research is marked complete. A signal flag
 * pair controls the lab's audio source, and all of this state round-trips through SaveData and
 * LoadData, with the current sample stored by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DestroyedLabModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    /// <summary>
    /// Progress counts seconds at full rate, so repair takes 120 s with three crew and 240 s with
    /// two.
    /// </summary>
    const float RepairTime = 120.0f;

    /// <summary>
    /// Each frame adds speed / 900 to progress, and speed is at most deltaTime. A sample therefore
    /// takes 900 s at full rate and 1800 s at half rate.
    /// </summary>
    const float ResearchTime = 900.0f;

    public GameObject brokenGlass;
    public GameObject fixedGlass;
    public BuildingModule buildingModule;
    public AudioSource destroyedLabAudio;

    public PointOfInterest poi;

    bool signalReceived = false;
    bool signalDisabled = false;

    /// <summary>
    /// Unity skips this field when serializing; it is persisted only through SaveData and LoadData.
    /// </summary>
    [NonSerialized]
    public bool isRepaired = false;

    [NonSerialized]
    public float repairProgress = 0f;

    public Action OnFinishRepairs;

    bool isResearchComplete = false;
    float researchProgress = 0f;
    float researchTarget = 0.0f;

    public Action OnFinishResearch;

    /// <summary>
    /// Each entry holds a sample id and a localisation key. AssignSample refuses ids already
    /// present, so the entries stay distinct.
    /// </summary>
    private List<SampleData> completedSamples = new List<SampleData>();
    
    private const int SamplesRequired = 3;

    private AnimalInstance currentSample;

    public bool HasSample => (currentSample != null);

    public AnimalInstance CurrentSample => currentSample;

    public bool ResearchGoalKnown { get; set; }

    public float ResearchTarget => researchTarget;

    public float ResearchProgress => researchProgress;

    public bool SignalReceived
    {
        get => signalReceived;
        // Any assignment plays the lab audio, unless the signal is disabled or no source is set.
        set
        {
            signalReceived = value;

            if (signalDisabled) { return; }
            if (destroyedLabAudio == null) { return; }
            destroyedLabAudio.Play();
        }
    }

    public bool SignalDisabled
    {
        get => signalDisabled;
        // Assigning either value stops the audio source and disables it.
        set
        {
            signalDisabled = value;

            if (destroyedLabAudio == null) { return; }
            destroyedLabAudio.Stop();
            destroyedLabAudio.enabled = false;
        }
    }

    public bool IsRepaired
    {
        get => isRepaired;
        set
        {
            isRepaired = value;
            // Side effects run only when true is assigned; assigning false does not restore the
            // broken glass.
            if (isRepaired)
            {
                OnFinishRepairs?.Invoke();
                this.poi.poiCompleted = true;
                this.brokenGlass.SetActive(false);
                this.fixedGlass.SetActive(true);
            }
        }
    }

    public bool ResearchComplete
    {
        get => isResearchComplete;
        set => isResearchComplete = value;
    }

    public int SamplesComplete => completedSamples.Count;

    public string GetCompletedSampleDisplayName(int id)
    {
        // An id at or beyond the count returns the fallback text.
        if (id < SamplesComplete)
        {
            return completedSamples[id].displayText;
        }

        return "UNKNOWN SAMPLE";
    }
    
    public void ContinueResearch(float speed)
    {
        if (currentSample != null)
        {
            researchProgress += (speed / ResearchTime);

            // Progress is clamped to the target, which AssignSample sets to 1, before the sample
            // is completed.
            if (researchProgress >= researchTarget)
            {
                researchProgress = researchTarget;
                CompleteSample();
            }
        }
    }

    public void AssignSample(AnimalInstance sample)
    {
        // Only one sample can be assigned at a time, and a sample that is already researched is
        // ignored without notice.
        if (currentSample != null) { return; }

        if (HasResearchedSample(sample))
        {
            return;
        }

        currentSample = sample;
        currentSample.SetAssignedBuilding(buildingModule);
        researchProgress = 0f;
        // A fixed target of 1 makes research progress a fraction from 0 to 1 for each sample.
        researchTarget = 1f;
    }

    public bool HasResearchedSample(AnimalInstance sample)
    {
        foreach (SampleData sampleData in completedSamples)
        {
            if (sampleData.id.Equals(sample.uniqueId))
            { 
                return true;
            }
        }

        return false;
    }

    void CompleteSample()
    {
        // A localisation key is stored rather than translated text, and it is returned later by
        // GetCompletedSampleDisplayName.
        completedSamples.Add(new SampleData { id = currentSample.uniqueId, displayText = currentSample.animalDefinition.GetNameLocalisationKey() });

        currentSample.ClearAssignedBuilding();
      
        currentSample = null;
        
        researchProgress = 0f;

        // Once three samples are recorded, ResearchComplete becomes true, and Update then stops
        // calling ContinueResearch.
        if (completedSamples.Count >= SamplesRequired)
        {
            ResearchComplete = true;
        }
        
        // This event fires after every sample, not only the last.
        OnFinishResearch?.Invoke();
    }

    public float GetBuildingEfficiencyBonus()
    {
        int numberOfCrewWorkingInBuilding = 0;
        for (int i = 0; i < buildingModule.buildingRoles.Count; i++)
        {
            if (buildingModule.buildingRoles[i].crewMemberInRole != null)
            {
                numberOfCrewWorkingInBuilding++;
            }
        }

        // One crew gives 0, two give 50, and three or more give 100, whatever the number of roles.
        if (numberOfCrewWorkingInBuilding >= 2)
        {
            if (numberOfCrewWorkingInBuilding >= 3)
            {
                return 100f;
            }
            else
            {
                return 50f;
            }
        }
        else
        {
            return 0f;
        }
    }

    private void Update()
    {
        if (!isRepaired)
        {
            // Dividing by 100 yields 0, 0.5 or 1 times deltaTime, so with fewer than two crew
            // nothing advances.
            float performance = Mathf.Clamp01(GetBuildingEfficiencyBonus() / 100.0f) * Time.deltaTime;
            if (performance > 0.0f)
            {
                repairProgress += performance;
                if (repairProgress >= RepairTime)
                {
                    IsRepaired = true;
                }

                // This writes the field directly, not the property, so the audio is not stopped
                // here; it only marks the signal disabled once repair work is under way.
                if (signalReceived)
                {
                    signalDisabled = true;
                }
            }
        }
        else if(!isResearchComplete)
        {
            float performance = Mathf.Clamp01(GetBuildingEfficiencyBonus() / 100.0f) * Time.deltaTime;
            if (performance > 0.0f)
            {
                ContinueResearch(performance);
            }
        }
    }

    [Serializable]
    public struct SaveEntityData
    {
        public bool signalReceived;
        public bool signalDisabled;
        public bool repaired;
        public float repairProgress;
        public bool isResearchComplete;
        public float researchProgress;
        public string currentAnimalId;
        public List<SampleData> completedSamples;
        public bool goalKnown;
    }

    public object SaveData()
    {
        string saveSample = currentSample == null ? string.Empty : currentSample.uniqueId;

        // The entries are copied into a new list so the saved struct does not share the live list.
        List<SampleData> saveSampleIdHeld = new List<SampleData>();
        foreach (SampleData id in completedSamples)
        {
            saveSampleIdHeld.Add(id);
        }

        SaveEntityData saveData = new SaveEntityData
        {
            signalReceived = this.SignalReceived,
            signalDisabled = this.SignalDisabled,
            repaired = this.IsRepaired,
            repairProgress = this.repairProgress,
            isResearchComplete = this.ResearchComplete,
            researchProgress = this.researchProgress,
            currentAnimalId = saveSample,
            completedSamples = saveSampleIdHeld,
            goalKnown = ResearchGoalKnown
        };

        return saveData;
    }

    public void LoadData(object loadData)
    {
        SaveEntityData saveData = (SaveEntityData)loadData;
        // SignalDisabled goes through the property, which stops the audio, but signalReceived is
        // set on the field so loading does not start playback.
        this.SignalDisabled = saveData.signalDisabled;
        this.signalReceived = saveData.signalReceived;
        // Going through the property fires OnFinishRepairs and completes the point of interest
        // when the saved value is true.
        this.IsRepaired = saveData.repaired;
        this.repairProgress = saveData.repairProgress;
        this.ResearchComplete = saveData.isResearchComplete;
        this.researchProgress = saveData.researchProgress;
        this.ResearchGoalKnown = saveData.goalKnown;

        // Entries with an empty id are skipped, and the rest are appended to the existing list.
        if (saveData.completedSamples != null)
        {
            foreach (SampleData sample in saveData.completedSamples)
            {
                if (!string.IsNullOrEmpty(sample.id))
                {
                    completedSamples.Add(sample);
                }
            }
        }

        if (!string.IsNullOrEmpty(saveData.currentAnimalId))
        {
            AnimalInstance sample = SceneReferenceController.SR.wildlifeAcquisitionManager.GetAnimalFromId(saveData.currentAnimalId);
            // AssignSample resets progress to 0, so the saved progress is applied again
            // afterwards.
            AssignSample(sample);
            this.researchProgress = saveData.researchProgress;
        }

        // The glass state is applied here as well, after the samples are restored.
        if (isRepaired)
        {
            this.brokenGlass.SetActive(false);
            this.fixedGlass.SetActive(true);
        }
    }

    public void OnPrePlacement()
    { }

    public void OnCancelPrePlacement()
    { }

    public void OnPlacementComplete()
    { }

    public void OnConstructionComplete()
    { }

    /// <summary>
    /// Once the building is functional, the point-of-interest icon is removed.
    /// </summary>
    public void OnFunctional()
    {
        this.poi.RemoveIcon();
    }

    public void OnNonFunctional()
    { }

    public void OnSelect()
    { }

    public void OnDeselect()
    { }

    public void OnDestroyBuilding()
    { }

    public void OnNoEnergy()
    { }

    public void OnNoOxygen()
    { }

    public void OnManualPowerToggle(bool toggle)
    { }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    { }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    { }

    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }
}
