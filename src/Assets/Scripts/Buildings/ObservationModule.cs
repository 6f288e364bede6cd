/*
 * Gives a building that, while its building module is fully functional, observes nearby wildlife
 * habitats one at a time on a randomised tick delay. When it is placed or loaded, it finds the
 * habitats that lie inside biomes within its radius and sorts them nearest first. Each Tick
 * advances a counter. When the counter reaches the current threshold, the nearest unobserved
 * habitat moves to the observed list and listeners on observationAction are notified. Progress and
 * observed habitats are saved by unique ID and rebuilt through the same setup path on load.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class ObservationModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    /// <summary>
    /// Invoked after every successful observation. OnDeselect clears it, so any panel that wants
    /// updates has to subscribe again each time the building is selected.
    /// </summary>
    public UnityAction observationAction;

    [Header("General References")]
    public BuildingModule buildingModule;

    private List<Biome> biomesInRange;
    /// <summary>
    /// Habitats not yet observed, kept nearest first so index 0 is always the next one to observe.
    /// </summary>
    private List<Habitat> habitatsInRange;

    public List<Habitat> observedHabitats;

    [Header("Variables")]
    public float radius;

    /// <summary>
    /// Ticks counted since the last observation, compared against triggerObservation in Tick.
    /// </summary>
    private int counter;
    private int triggerObservation;
    /// <summary>
    /// Mirrors the building module's fully functional state. Tick does nothing while this is false.
    /// </summary>
    private bool active;

    [SerializeField]
    private int minWaitTime;

    [SerializeField]
    private int maxWaitTime;

    /// <summary>
    /// Rebuilds both habitat lists from scratch, which wipes any earlier progress. LoadData depends
    /// on this reset, and so must call it before restoring saved state.
    /// </summary>
    public void DelayedStart()
    {
        biomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(transform.position, radius);
        habitatsInRange = new List<Habitat>(0);
        observedHabitats = new List<Habitat>(0);

        // The integer overload of Random.Range excludes its maximum, so with min 3 and max 6 the
        // threshold is 3, 4 or 5 ticks.
        triggerObservation = Random.Range(minWaitTime, maxWaitTime);

        for (int i = 0; i < SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Count; i++)
        {
            for (int b = 0; b < biomesInRange.Count; b++)
            {
                // Tests each habitat against every biome in range. A habitat inside the bounds of
                // two overlapping biomes is therefore added once per biome.
                if (biomesInRange[b].bounds.Contains(SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i].transform.position))
                {
                    habitatsInRange.Add(SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats[i]);
                }
            }
        }
        SortHabitats();
    }

    private void OnEnable()
    {
        buildingModule.OnBuildingFullyFunctional += SetModuleActive;
        // Subscribing only catches later changes, so the current state is applied straight away as
        // well.
        SetModuleActive(buildingModule, buildingModule.FullyFunctional);
    }

    private void OnDisable()
    {
        buildingModule.OnBuildingFullyFunctional -= SetModuleActive;
        SetModuleActive(buildingModule, buildingModule.FullyFunctional);
    }

    public void SetModuleActive(object sender, bool value)
    {
        active = value;
    }

    private void SortHabitats()
    {
        // Converting to Vector2 drops z, so distance is measured on x and y only.
        habitatsInRange = habitatsInRange.OrderBy(x => Vector2.Distance(transform.position, x.transform.position)).ToList();
    }

    public void Tick()
    {
        if (active)
        {
            counter++;
            // Uses an exact equality check. The reset below only runs when a habitat is available
            // to observe.
            if (counter == triggerObservation && habitatsInRange.Count > 0)
            {
                // Moves the nearest habitat across, so each observation takes the closest
                // remaining one.
                observedHabitats.Add(habitatsInRange[0]);
                habitatsInRange.RemoveAt(0);
                counter = 0;
                triggerObservation = Random.Range(minWaitTime, maxWaitTime);
                observationAction?.Invoke();
            }
        }
    }

    #region Save/Load
    [System.Serializable]
    public struct SavableEntityData
    {
        public int counter;
        public int triggerObservation;
        public bool active;

        public List<string> observedHabitatsIDs;
    }

    /// <summary>
    /// Only unique IDs are written, taken from each habitat's SavableEntity component, so every
    /// observed habitat needs one.
    /// </summary>
    public object SaveData()
    {
        List<string> observedHabitatIDs = new List<string>(observedHabitats.Count);
        for (int i = 0; i < observedHabitats.Count; i++)
        {
            observedHabitatIDs.Add(observedHabitats[i].GetComponent<SavableEntity>().uniqueId);
        }

        return new SavableEntityData
        {
            counter = this.counter,
            triggerObservation = this.triggerObservation,
            active = this.active,
            observedHabitatsIDs = observedHabitatIDs
        };
    }

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        // Called first to recompute the in-range habitats. The saved counter, threshold and active
        // flag then overwrite the fresh random threshold it picked.
        DelayedStart();
        this.counter = data.counter;
        this.triggerObservation = data.triggerObservation;
        this.active = data.active;

        SceneReferenceController.SR.wildlifeAcquisitionManager.observationModules.Add(this);

        for (int i = 0; i < data.observedHabitatsIDs.Count; i++)
        {
            observedHabitats.Add(SceneReferenceController.SR.prefabManager.GetUniqueHabitat(data.observedHabitatsIDs[i]));
        }

        for (int i = 0; i < observedHabitats.Count; i++)
        {
            // Takes already observed habitats out of the candidate list so they are not observed a
            // second time.
            habitatsInRange.Remove(observedHabitats[i]);
        }
    }
    #endregion


    public void OnPrePlacement()
    {
    }

    public void OnCancelPrePlacement()
    {
    }

    /// <summary>
    /// Registers with the wildlife acquisition manager and then builds the habitat lists for the
    /// final position.
    /// </summary>
    public void OnPlacementComplete()
    {
        SceneReferenceController.SR.wildlifeAcquisitionManager.observationModules.Add(this);
        DelayedStart();
    }

    public void OnConstructionComplete()
    {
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
        observationAction = null;
    }

    public void OnDestroyBuilding()
    {
        if (observedHabitats != null)
        {
            for (int i = 0; i < observedHabitats.Count; i++)
            {
            }
        }
    }
    
    public void OnNoEnergy()
    {
return;
    }

    public void OnNoOxygen()
    {
return;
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
}
