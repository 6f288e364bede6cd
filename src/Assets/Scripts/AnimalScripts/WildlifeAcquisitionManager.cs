using Assets.SimpleLocalization;
using PrimeTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// Tracks the world's observation and genome hunting modules, their habitats and every captured
/// animal. It ticks them once per second and saves the tracked habitat IDs and captured animals.
/// </summary>
public class WildlifeAcquisitionManager : MonoBehaviour, ISaveable
{
    public List<ObservationModule> observationModules = new List<ObservationModule>(0);
    public List<GenomeHuntingModule> genomeHuntingModules = new List<GenomeHuntingModule>(0);
    /// <summary>
    /// Observation modules in this list have had their habitats initialised.
    /// </summary>
    public List<Habitat> allHabitats = new List<Habitat>();

    public ObservableCollection<Habitat> trackedHabitats = new ObservableCollection<Habitat>();
    public ObservableCollection<AnimalInstance> capturedAnimalList = new ObservableCollection<AnimalInstance>();
    public Dictionary<string, AnimalInstance> animalLookup = new Dictionary<string, AnimalInstance>();
    public AnimalTypeList availableAnimalTypeListings = new AnimalTypeList();
    public AnimalTypeList usedAnimalTypeListings = new AnimalTypeList();

    //Buffers to avoid creating a new Waitforseconds every update.
    private WaitForSeconds seconds = new WaitForSeconds(1f);

    private IEnumerator updateRoutine;

    public delegate void AssignedAnimalNoLongerProduced(BuildingModule assignedBuilding, AnimalInstance animalInstance);
    public event AssignedAnimalNoLongerProduced OnAssignedAnimalNoLongerProduced;

    public delegate void AvailableAnimalsChanged();
    public event AvailableAnimalsChanged OnAvailableAnimalsChanged;

    public delegate void GenomeHuntingModuleRequiringBaitFinishedConstruction();
    public event GenomeHuntingModuleRequiringBaitFinishedConstruction OnGenomeHuntingModuleRequiringBaitFinishedConstruction;
    public event EventHandler<AnimalInstance> CaptureNotification;
    private void Start()
    {
        updateRoutine = UpdateModules();
        StartCoroutine(updateRoutine);
    }


    //Coroutine for ticking structural modules in the world
    public IEnumerator UpdateModules()
    {
        // Elapsed time is measured from Time.time instead of assumed to be one second.
        // WaitForSeconds resumes on the first frame after the delay, so a pass usually sees
        // slightly more, e.g. 1.02s.
        float lastUpdateTime = Time.time;
        while (true)
        {

            float elapsed = Time.time - lastUpdateTime;
            lastUpdateTime = Time.time;
            // An exception from any tick ends this pass early, so later modules miss this second.
            // The coroutine itself keeps running and retries next second.
            try
            {
                //Tick ObservationModules
                for (int i = 0; i < observationModules.Count; i++)
                {
                    // Observation modules tick without the elapsed time; habitats and genome
                    // hunting modules receive it.
                    observationModules[i].Tick();
                }


                for (int i = 0; i < allHabitats.Count; i++)
                {
                    allHabitats[i].Tick(elapsed);
                }

                //Tick GenomeHuntingModules
                for (int i = 0; i < genomeHuntingModules.Count; i++)
                {
                    genomeHuntingModules[i].Tick(elapsed);
                }

                //Updates UI when being watched
                if (SceneReferenceController.SR.menuController.menuControllerClickableObject != null)
                {
                    SceneReferenceController.SR.menuController.menuControllerClickableObject.SetUpTrapUI();
                }
            }
            catch (Exception)
            {
            }
            // The one cached WaitForSeconds is reused every pass. It runs on scaled time, so with
            // a time scale of zero no ticks happen.
            yield return seconds;

        }

    }

    //Notify this manager that a GenomeHuntingModule has been constructed
    public void BuildGenomeHuntingModuleRequiringBait()
    {
        OnGenomeHuntingModuleRequiringBaitFinishedConstruction?.Invoke();
    }



    //Get references to all loaded habitats (Hence all active observation modules) that are in the specified biome, optional filter parameter.

    public List<Habitat> GetAllHabitatsInBiome(Biome b, Func<Habitat, bool> filter = null)
    {
        List<Habitat> output = new List<Habitat>(0);
        //Check Biome
        int biomeIndex = SceneReferenceController.SR.biomeController.generatedBiomes.IndexOf(b);
        for (int i = 0; i < allHabitats.Count; i++)
        {
            //Check Filter

            if (filter == null || filter.Invoke(allHabitats[i]))
            {
                if (allHabitats[i].biomeIndex.Equals(biomeIndex))
                {
                    output.Add(allHabitats[i]);
                }
            }
        }
        return output;
    }

    //Same as above, but it gets the habitants :)
    public List<Habitat.Habitant> GetAllHabitantsInBiome(Biome b, Func<Habitat.Habitant, bool> filter = null)
    {
        List<Habitat.Habitant> output = new List<Habitat.Habitant>(0);
        //Check Biome
        List<Habitat> habitatsInBiome = GetAllHabitatsInBiome(b);
        for (int i = 0; i < habitatsInBiome.Count; i++)
        {
            //Check Filter
            if (filter == null || filter.Invoke(habitatsInBiome[i].habitant))
            {
                output.Add(habitatsInBiome[i].habitant);
            }
        }
        return output;
    }

    /// <summary>
    /// Add one of each sample type per faction
    /// </summary>
    /// <param name="numOfGenomes"></param>
    public void DebugAddSpecialistSamples(int numOfGenomes)
    {
        // Enum values are assumed to run from 0 to Length-1. A specialist type with a value
        // outside that range is never sampled.
        for (int i = 0; i < Enum.GetValues(typeof(CrewSpecialistType)).Length; i++)
        {
            for (int j = 0; j < numOfGenomes; j++)
            {
                // Find a random genome of the specifed faction
                var selectedSpecialists = SceneReferenceController.SR.wildlifeManager.wildlifeSCManager.animalDefinitions.Where(x => (int)x.genomeData.genomeSpecialistType == i).ToList();

                // If there are no samples available skip
                if (selectedSpecialists.Count <= 0)
                    continue;

                // Randomly select genome to add
                int selectIndex = UnityEngine.Random.Range(0, selectedSpecialists.Count);

                // Add the resource
                AddAnimalResource(selectedSpecialists[selectIndex], null);

            }
        }
    }


    #region Animal/Fauna Resource Tracking
    /// <summary>
    /// Check if a tracked animal is known.
    /// </summary>
    public bool HasAnimalId(string uniqueId)
    {
        return animalLookup.ContainsKey(uniqueId);
    }

    /// <returns>The tracked <seealso cref="AnimalInstance"/>, or null if the unique ID is not valid.</returns>
    public AnimalInstance GetAnimalFromId(string uniqueId)
    {
        if (animalLookup.ContainsKey(uniqueId))
            return animalLookup[uniqueId];
        else
            return null;
    }


    /// <param name="animalId">An ID to use for this AnimalInstance, if null or empty ID will be generated.</param>
    public AnimalInstance AddAnimalResource(AnimalDefinition animalDefinition, BuildingModule capturedFrom, string animalId = "")
    {
        // A null or empty ID generates a new one. A supplied ID must not already be tracked, or
        // the Dictionary.Add in AddFaunaResource throws.
        var animalInstance = string.IsNullOrEmpty(animalId) ? new AnimalInstance() : new AnimalInstance(animalId);
        animalInstance.capturedFrom = capturedFrom;

        // The returned instance replaces the local one. The definition must be set before
        // DiscoverFauna, which reads it.
        animalInstance = SceneReferenceController.SR.wildlifeManager.SetAnimalDefinition(animalInstance, animalDefinition);
        DiscoverFauna(animalInstance);
        AddFaunaResource(animalInstance);
        // Subscribers are notified only after the animal is in the captured list and the lookup.
        CaptureNotification?.Invoke(this, animalInstance);

        // Uncommon always unlocks the first achievement. Rare unlocks the second only when the
        // genome cannot be used by the restored lab.
        if (animalInstance.animalDefinition.animalRarity == AnimalRarity.Uncommon)
        {
            Achievements.AchievementManager.UnlockAchievement(Achievements.Achievement.Id13_RareFind);
        }
        else if (animalInstance.animalDefinition.animalRarity == AnimalRarity.Rare && !animalInstance.animalDefinition.genomeData.CanBeUsedByRestoredLab)
        {
            Achievements.AchievementManager.UnlockAchievement(Achievements.Achievement.Id14_LegendaryCatch);
        }
        return animalInstance;
    }

    /// <summary>
    /// Add this animal to the discovered records, if its not already.
    /// </summary>
    /// <param name="animalInstance"></param>
    private void DiscoverFauna(AnimalInstance animalInstance)
    {
        // The discovered flag is set on every call. The alert and the captured flag are set only
        // the first time an animal ID is captured.
        animalInstance.animalDefinition.SetDiscovered(true);
        //Check if animal is known
        if (!SceneReferenceController.SR.wildlifeManager.GetFaunaEntry(animalInstance.animalDefinition.animalID).hasBeenCaptured)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(animalInstance.animalDefinition, OutcomePanels.Fauna);
            animalInstance.animalDefinition.SetHasBeenCaptured(true);
            LocalizationManager.Localize("_GenomeHuntingNotification", new object[] { LocalizationManager.Localize(animalInstance.animalDefinition.GetNameLocalisationKey()) });
        }
    }


    /// <summary>
    /// Add fauna sample to tracked inventory.
    /// </summary>
    /// <param name="animalInstance"></param>
    private void AddFaunaResource(AnimalInstance animalInstance)
    {
        // The captured list is updated before the lookup. A duplicate uniqueId makes
        // animalLookup.Add throw after the list and listings have already changed.
        capturedAnimalList.Add(animalInstance);
        AddAnimalToAvailableList(animalInstance);
        // The cloning group is refreshed here only while the lab panel is open.
        // RemoveAnimalFromAvailableList refreshes it unconditionally.
        if (SceneReferenceController.SR.menuController.menuControllerCloning.cloningLabPanel.activeSelf)
            SceneReferenceController.SR.menuController.menuControllerCloning.UpdateOpenGroup(animalInstance.animalDefinition.genomeData.genomeSpecialistType);
        animalLookup.Add(animalInstance.uniqueId, animalInstance);
    }

    /// <summary>
    /// Remove this fauna from all known fauna lists.
    /// </summary>
    public void RemoveAnimalResource(AnimalInstance animalInstance)
    {
        // Untracked animals are ignored, so removing the same animal twice does nothing.
        if (!animalLookup.ContainsKey(animalInstance.uniqueId))
            return;

        // Raised before removal, so handlers still find the animal in the lists and the lookup.
        if (animalInstance.isAssigned)
            OnAssignedAnimalNoLongerProduced?.Invoke(animalInstance.assignedTo, animalInstance);

        // False keeps a removed animal out of the used listings.
        RemoveAnimalFromAvailableList(animalInstance, false);
        capturedAnimalList.Remove(animalInstance);
        animalLookup.Remove(animalInstance.uniqueId);
    }

    /// <summary>
    /// Assign this animal to a producing module, removing it from the available animals list.
    /// </summary>
    /// <param name="animalInstance"></param>
    /// <param name="assignedTo"></param>
    public void AssignAnimal(AnimalInstance animalInstance, BuildingModule assignedTo)
    {
        // The building is set before the listings change, so OnAvailableAnimalsChanged handlers
        // already see the assignment.
        animalInstance.SetAssignedBuilding(assignedTo);
        RemoveAnimalFromAvailableList(animalInstance, true);
    }

    /// <summary>
    /// Unassign this animal, adding it back to the available animals list.
    /// </summary>
    /// <param name="animalInstance"></param>
    public void UnassignAnimal(AnimalInstance animalInstance)
    {
        animalInstance.ClearAssignedBuilding();
        AddAnimalToAvailableList(animalInstance);
    }

    /// <summary>
    /// Add this animal to the available animals list, usually triggered by <seealso cref="UnassignAnimal"/>.
    /// </summary>
    /// <param name="animal"></param>
    private void AddAnimalToAvailableList(AnimalInstance animal)
    {
        //Add to available, it is ok if its already present
        availableAnimalTypeListings.Add(animal, true);
        //Remove from unavailable, it is ok if its absent.
        usedAnimalTypeListings.Remove(animal);
        // Raised after both listings are updated, so handlers see a consistent state.
        OnAvailableAnimalsChanged?.Invoke();
    }
    
    /// <summary>
    /// Removes this animal from the available animals list (usually used when the animal is producing).
    /// <para>This does not remove the animal from the known resources list (Use <seealso cref="RemoveAnimalResource(AnimalInstance)"/>).</para>
    /// </summary>
    /// <param name="animal"></param>
    /// <param name="addToUnavailableList">If true, add the animal to the external unavailable list</param>
    private void RemoveAnimalFromAvailableList(AnimalInstance animal, bool addToUnavailableList)
    {
        //Remove from available, it is ok if its already absent
        availableAnimalTypeListings.Remove(animal);
        //Add to unavailable, it is ok if its already present
        if (addToUnavailableList)
            usedAnimalTypeListings.Add(animal, false);
        
        //Notify External Things
        OnAvailableAnimalsChanged?.Invoke();
        SceneReferenceController.SR.menuController.menuControllerCloning.UpdateOpenGroup(animal.animalDefinition.genomeData.genomeSpecialistType);
    }

    #endregion Animal/Fauna Resource Tracking

    /// <summary>
    /// Get a listing of a specific type of Animal from the available animal listings.
    /// </summary>
    /// <param name="ID"></param>
    /// <returns>The Animal Type Listing of the animal specified, or null if the animal is not in the available list.</returns>
    public AnimalTypeListing GetAnimalListing(int ID)
    {
        // Only the available listings are searched; animals that are only in use give null.
        return availableAnimalTypeListings.GetAnimalListing(ID);
    }

    #region Serialisation
    public object SaveData()
    {
        // Every tracked habitat must carry a SavableEntity component, or GetComponent returns null
        // and saving throws.
        List<string> habitatGuids = new List<string>();
        for (int i = 0; i < trackedHabitats.Count; i++)
        {
            habitatGuids.Add(trackedHabitats[i].GetComponent<SavableEntity>().uniqueId);
        }

        List<object> animalInstances = new List<object>();
        foreach (AnimalInstance animal in capturedAnimalList)
        {
            animalInstances.Add(animal.SaveData());
        }

        return new SavableEntityData()
        {
            trackedHabitatIDs = habitatGuids,
            capturedAnimals = animalInstances
        };
    }

    /// <summary>
    /// Loaded entries are appended to the current lists, so this expects empty state.
    /// trackedHabitatIDs must be non-null, while a null capturedAnimals is tolerated.
    /// </summary>
    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        for (int i = 0; i < data.trackedHabitatIDs.Count; i++)
        {
            trackedHabitats.Add(SceneReferenceController.SR.prefabManager.GetUniqueHabitat(data.trackedHabitatIDs[i]));
        }
        if (data.capturedAnimals != null)
        {
            for (int i = 0; i < data.capturedAnimals.Count; i++)
            {
                AnimalInstance animal = new AnimalInstance();
                animal.LoadData(data.capturedAnimals[i]);
                // Loading skips SetAnimalDefinition, CaptureNotification and the achievements.
                // DiscoverFauna dereferences animalDefinition, so animal.LoadData must have set
                // it.
                AddAnimalResourceLoad(animal);
            }
        }
    }


    private void AddAnimalResourceLoad(AnimalInstance animalInstance)
    {
        DiscoverFauna(animalInstance);
        AddFaunaResource(animalInstance);
    }

    /// <summary>
    /// SaveData returns this struct boxed, and LoadData casts it back. Any other object type makes
    /// that cast throw InvalidCastException.
    /// </summary>
    [Serializable]
    public struct SavableEntityData
    {
        public List<string> trackedHabitatIDs;
        public List<object> capturedAnimals;
    }
    #endregion Serialisation
}
