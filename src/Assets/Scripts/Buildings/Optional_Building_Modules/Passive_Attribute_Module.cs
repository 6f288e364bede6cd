/*
 * Keeps a countdown and an active flag for a building, switching on when its BuildingModule
 * reports that it is fully functional, and saves and restores both values. On enable it subscribes
 * to OnBuildingFullyFunctional and applies the current state at once, so a building that is
 * already functional starts without waiting for the event. A negative counter means gathering has
 * not started yet: the first activation sets counter to gatheringTime and caches the biomes within
 * rangeOfGathering of the building. Loading restores both values and queries the biomes again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PassiveAttributeModule : MonoBehaviour, ISaveable
{

    [Serializable]
    public struct SavableEntityData
    {
        public int counter;
        public bool active;
    }

    public int gatheringTime = 60;
    public float rangeOfGathering = 200f;
    /// <summary>
    /// Stays -1 until the first activation. Re-enabling keeps a running value, for example 30, and
    /// does not reset it to gatheringTime.
    /// </summary>
    int counter = -1;
    public int level;

    BuildingModule buildingModule;

    List<Biome> biomesInRange;
    private void Awake()
    {
        // Awake runs before OnEnable on the same object, so buildingModule is set before OnEnable
        // subscribes through it.
        buildingModule = GetComponent<BuildingModule>();
    }

    private void OnEnable()
    {
        buildingModule.OnBuildingFullyFunctional += ToggleGathering;
        ToggleGathering(this, buildingModule.FullyFunctional);
    }

    private void OnDisable()
    {
        buildingModule.OnBuildingFullyFunctional -= ToggleGathering;
        // After unsubscribing, the building's current state is applied once more through the same
        // handler.
        ToggleGathering(this, buildingModule.FullyFunctional);
    }

    void ToggleGathering(object sender, bool value)
    {
        if (value == true)
        {
            if (counter < 0)
            {
                counter = gatheringTime;
                // Biomes are resolved only once here, from the building's position at first
                // activation.
                biomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(transform.position, rangeOfGathering);
            }
            active = true;
        }
        else if (GatheringCoroutine != null)
        {
            active = false;
        }
    }

    bool active;
    System.Collections.IEnumerator GatheringCoroutine;
    WaitForSeconds waitFor = new WaitForSeconds(1);

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        counter = data.counter;
        active = data.active;

        // The biome list is not part of the saved data, so it is rebuilt from the current position
        // on every load.
        biomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(transform.position, rangeOfGathering);
    }

    public object SaveData()
    {
        SavableEntityData data = new SavableEntityData()
        {
            counter = this.counter,
            active = this.active
        };

        return data;
    }
}
