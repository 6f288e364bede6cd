/*
 * Ties a building to the nearest habitat and turns that habitat's generated animals into animal
 * resources through the wildlife acquisition manager. On placement or load, SetTargetHabitat picks
 * the habitat inside an overlap box and subscribes to its population status. Bait changes,
 * functional changes, power toggles and Tick all lead into UpdateAnimalCount, which grows or
 * shrinks producedAnimals to match what the habitat currently allows. Non-abundant habitats need
 * bait exactly one rarity step below them, and status tags on the building report missing bait or
 * a depleted habitat. Saved state is the bait id and the produced animals' unique ids, which are
 * resolved back through the manager on load.
 */
using Drawing;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using GameResources;

public class GenomeHuntingModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    #region Inherited Save Data

    /// <summary>
    /// Serialized form returned by SaveData and read by LoadData; animals are stored by unique id
    /// rather than by reference.
    /// </summary>
    [Serializable]
    public struct SavableEntityData
    {
        public int captureSpeed;
        public int currentBaitID;
        public string baitId;
        public List<string> producedAnimals;
    }

    #endregion

    /// <summary>
    /// Categories for how captured animals are being used, as reported by GetUsage.
    /// </summary>
    public enum CapturedFaunaUsage
    {
        Idle,
        CloningLab,
        Bait,
        ResearchLab,
    }
    
    [Header("General References")]
    public BuildingModule buildingModule;
    /// <summary>
    /// Half-extent of the horizontal sides of the overlap box in SetTargetHabitat; the vertical
    /// half-extent is this value plus 50.
    /// </summary>
    public float habitatRadius;
    public LayerMask habitatLayer;

    [SerializeField]
    [Header("Capture")]
    private int captureSpeed = 1;
 
    [Header("Habitat Info")]
    [HideInInspector]
    public Habitat.Habitant trapableHabitant;
    [HideInInspector]
    public Habitat targetHabitat;
    private Biome targetBiome;
    /// <summary>
    /// Bit mask of habitat rarities this building may snap to, tested in SnapValidationCheck with
    /// one bit per rarity value.
    /// </summary>
    [SerializeField]
    private AnimalRarityMask capturableRarities;

    [Header("Bait")]
    public AnimalInstance bait;
    /// <summary>
    /// Animal resources this module has created; UpdateAnimalCount adds to and removes from its
    /// end, and GetUsage inspects its first entry.
    /// </summary>
    private List<AnimalInstance> producedAnimals = new List<AnimalInstance>();
    // genomeHunting module fields do not always match the target species habitat type. dynamically retrieve list when required here instead
    private List<AnimalTypeListing> _availableBaitList = new List<AnimalTypeListing>();
    
    public event EventHandler<BuildingModule> OnFishProductionUpdated;
    public event EventHandler<BuildingModule> OnCounterValueChanged;
    
    /// <summary>
    /// Set by OnFunctional and cleared by OnNonFunctional; while it is false, UpdateAnimalCount
    /// drives production to zero and does not show the missing-bait tag.
    /// </summary>
    private bool isFullyFunctional;

    /// <summary>
    /// LoadData performs the same registration and habitat lookup for loaded buildings.
    /// </summary>
    public void DelayedStart()
    {
        SceneReferenceController.SR.wildlifeAcquisitionManager.genomeHuntingModules.Add(this);
        SetTargetHabitat();
    }

    /// <summary>
    /// Listens for the manager reporting that an assigned animal is no longer produced, so that a
    /// vanished bait is dropped.
    /// </summary>
    private void OnEnable() {
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnAssignedAnimalNoLongerProduced += OnBaitNoLongerProduced;
    }

    private void OnDisable()
    {
        SceneReferenceController.SR.wildlifeAcquisitionManager.OnAssignedAnimalNoLongerProduced -= OnBaitNoLongerProduced;

        // null check is needed to prevent the haul flow from crashing when a building is constructed, structurally moved to another room, then unloaded
        if (targetHabitat != null) {
            targetHabitat.habitant.OnPopulationStatusChanged -= SetPopulationDepletedStatusTag;
        }
    }

    /// <summary>
    /// Unassigns the bait, clears the habitat's snapped flag and unregisters this module from the
    /// manager.
    /// </summary>
    private void OnDestroy()
    {
        if (bait != null)
        {
            SceneReferenceController.SR.wildlifeAcquisitionManager.UnassignAnimal(bait);
        }   
        if (targetHabitat != null)
        {
            targetHabitat.hasSnappedBuilding = false;
        }
        
        SceneReferenceController.SR.wildlifeAcquisitionManager.genomeHuntingModules.Remove(this);
    }

    /// <summary>
    /// True as soon as any produced animal is assigned elsewhere; an empty list gives false.
    /// </summary>
    public bool InUse()
    {
        foreach (AnimalInstance p in this.producedAnimals) {
            if(p.isAssigned) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Index 0 is safe because InUse is true only when at least one produced animal exists; the
    /// first animal's assignment decides the result, with cloning lab checked before genome hunting
    /// module, and anything else falls back to Idle.
    /// </summary>
    public CapturedFaunaUsage GetUsage()
    {
        if (InUse())
        {
            if (this.producedAnimals[0].assignedTo.cloningLabModule != null)
            {
                return CapturedFaunaUsage.CloningLab;
            }
            if (this.producedAnimals[0].assignedTo.genomeHuntingModule != null)
            {
                return CapturedFaunaUsage.Bait;
            }
        }
        return CapturedFaunaUsage.Idle;
    }

    /// <summary>
    /// Mirrors the in-use state onto the habitant every tick, and while in use resyncs the produced
    /// count whenever the habitant's population has fallen below one.
    /// </summary>
    public void Tick(float deltaTime)
    {
        trapableHabitant.InUse = InUse();

        if (!InUse())
            return;
        
        if(trapableHabitant.Population < 1) {
            UpdateAnimalCount();
        }
    }

    /// <summary>
    /// The event is raised for every building, so it is filtered down to this module's building
    /// before the bait is removed.
    /// </summary>
    private void OnBaitNoLongerProduced(BuildingModule assignedbuilding, AnimalInstance animalinstance) {
        if(assignedbuilding != buildingModule)
        {
            return;
        }
        RemoveBait(animalinstance);
    }

    private void SetTargetHabitat()
    {
        // OverlapBox takes half-extents, so with habitatRadius 10 the box is 20 by 120 by 20 units
        // centred on the building; only the first collider hit is used, and if nothing overlaps
        // the target and habitant keep their previous values.
        Collider[] habitatColliders = Physics.OverlapBox(transform.position, new Vector3(habitatRadius, habitatRadius + 50f, habitatRadius), Quaternion.identity, habitatLayer);

        if (habitatColliders.Length != 0)
        {
            targetHabitat = habitatColliders[0].GetComponentInParent<Habitat>();
            
            if (targetHabitat != null)
            {
                targetBiome = SceneReferenceController.SR.biomeController.generatedBiomes[targetHabitat.biomeIndex];
                
                targetHabitat.habitant.AnimalDefinition.SetDiscovered(true);
                targetHabitat.HabitatTargeted();
            }
            else
            {
                // On this path the habitant is not set and no population subscription is made.
                Debug.LogError("GenomeHuntingModule: Couldn't find a habitat. This shouldn't happen.");
                return;
            }
            
            trapableHabitant = targetHabitat.habitant;
            // This subscription is undone in OnDisable and OnDestroyBuilding.
            targetHabitat.habitant.OnPopulationStatusChanged += SetPopulationDepletedStatusTag;
        }
    }

    /// <summary>
    /// Passing the current bait again skips the removal but still reassigns it and recounts.
    /// </summary>
    public void SetBait(AnimalInstance animal)
    {
        // Clear production first, as cloning lab order cancellation relies on it.
        if(bait != null && !bait.Equals(animal))
        {
            RemoveBait(bait);
        }

        SceneReferenceController.SR.wildlifeAcquisitionManager.AssignAnimal(animal, buildingModule);
        this.bait = animal;

        // Recount so that production starts or stops according to the new bait's validity.
        UpdateAnimalCount();
    }
    /// <summary>
    /// Clears the bait field whichever animal is passed, then recounts; on a non-abundant habitat
    /// this drops the required count to zero.
    /// </summary>
    public void RemoveBait(AnimalInstance animal)
    {
        SceneReferenceController.SR.wildlifeAcquisitionManager.UnassignAnimal(animal);
        this.bait = null;

        UpdateAnimalCount();
    }

    /// <summary>
    /// Abundant habitats need no bait; otherwise the bait's rarity must be exactly one enum step
    /// below the habitat's, so habitat value 3 with bait 2 gives 1 and passes, while bait 1
    /// (difference 2) or bait 3 (difference 0) fails.
    /// </summary>
    public bool IsBaitValid() {
        if (targetHabitat == null || targetHabitat.habitant.AnimalDefinition == null) {
            return false;
        }
        if (targetHabitat.habitant.AnimalDefinition.animalRarity == AnimalRarity.Abundant) {
            return true;
        }

        if (bait == null) {
            return false;
        }

        return (int)targetHabitat.habitant.AnimalDefinition.animalRarity - (int)bait.animalDefinition.animalRarity == 1;
    }

    /// <summary>
    /// Manages the production count of NF to synchronise with the habitant's pop.
    /// </summary>
    private void UpdateAnimalCount()
    {
        int requiredProducedCount = 0;
        int difference = 0;
        // The missing-bait tag is only shown while the building is functional.
        if(!IsBaitValid() && isFullyFunctional) {
            buildingModule.AddStatusTag(TagType.Building, ((int)InformationalTags.habitationGenomeHunting_requiredBaitMissing).ToString(), 5, SubTagTypes.NoBait, 
            buildingModule.gameObject, transform.position, -1, "-1");
        } else {
            buildingModule.RemoveObjectStatusTag(((int)InformationalTags.habitationGenomeHunting_requiredBaitMissing).ToString());
        }

        // Any of these conditions sets the target to zero, which removes every produced animal
        // below.
        if (!isFullyFunctional || trapableHabitant == null || trapableHabitant.IsDepleted() || !IsBaitValid())
        {
            // genome hunting production requirements not met hence production should be halted
            requiredProducedCount = 0;
        }
        else
        {
            requiredProducedCount = trapableHabitant.AnimalsGenerated;
        }

        // early out
        if(requiredProducedCount == producedAnimals.Count) {
            return;
        }

        // Example: a target of 3 with 1 produced gives +2 and creates two resources; a target of 0
        // with 2 produced gives −2 and removes the last two.
        difference = requiredProducedCount - producedAnimals.Count;
        if (difference > 0)
        {
            // add
            for (int i = 0; i < difference; i++)
            {
                AnimalInstance animal = SceneReferenceController.SR.wildlifeAcquisitionManager.AddAnimalResource(trapableHabitant.AnimalDefinition, buildingModule, "");
                producedAnimals.Add(animal);
            }
        }
        else
        {
            // remove
            int numToRemove = Mathf.Abs(difference);

            for (int i = 0; i < numToRemove; i++)
            {
                // Removing from the end keeps earlier entries in place, including the one GetUsage
                // reads.
                var animalInstance = producedAnimals[producedAnimals.Count - 1];

                // This will try and unassign again if assigned, shown by helpful warning message. They should already be unnassigned by now
                SceneReferenceController.SR.wildlifeAcquisitionManager.RemoveAnimalResource(animalInstance);
                producedAnimals.RemoveAt(producedAnimals.Count - 1);
            }
        }
    }

    /// <summary>
    /// Adapter matching the habitant's OnPopulationStatusChanged event signature.
    /// </summary>
    private void SetPopulationDepletedStatusTag(object sender, Habitat.Habitant.PopulationStatus value) {
        SetPopulationDepletedStatusTag(value);
    }

    /// <summary>
    /// Adds the depleted tag for the Depleted status and removes it for any other status.
    /// </summary>
    private void SetPopulationDepletedStatusTag(Habitat.Habitant.PopulationStatus population) {
        if (population == Habitat.Habitant.PopulationStatus.Depleted) {
            buildingModule.AddStatusTag(TagType.Building, ((int)InformationalTags.habitationGenomeHunting_habitatDepleted).ToString(), 14, SubTagTypes.FaunaPopulationEmpty, 
            buildingModule.gameObject, transform.position, -1, "-1", false);
        } else {
            buildingModule.RemoveObjectStatusTag(((int)InformationalTags.habitationGenomeHunting_habitatDepleted).ToString());
        }
    }

    public List<AnimalTypeListing> GetAvailableBait()
    {
        // The same list instance is cleared and refilled on every call, so a list returned earlier
        // changes with the next call; targetHabitat must already be set.
        _availableBaitList.Clear();

        AnimalTypeList animalList = SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings;
        // Only listings of exactly the rarity that the habitat species' definition requires are
        // returned.
        AnimalRarity requiredRarity = targetHabitat.habitant.AnimalDefinition.GetRequiredBaitRarity();

        for (int i = 0; i < animalList.animalListings.Count; i++)
        {
            if(animalList.animalListings[i].animalDefinition.animalRarity == requiredRarity)
            {
                _availableBaitList.Add(animalList.animalListings[i]);
            }
        }

        return _availableBaitList;
    }
    public List<FaunaTrapInventory.InventoryInfo> GetUIInventoryInfo()
    {
        // Capacity is sized to all available listings, the most that can match.
        List<FaunaTrapInventory.InventoryInfo> infoList = new List<FaunaTrapInventory.InventoryInfo>(SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings.Count);
        AnimalTypeList availableAnimals = SceneReferenceController.SR.wildlifeAcquisitionManager.availableAnimalTypeListings;
        // Example: a habitat rarity value of 3 lists rarity-2 animals plus any Abundant ones, each
        // with the count of animals in its listing.
        var requiredRarity = (AnimalRarity)((int) targetHabitat.habitant.AnimalDefinition.animalRarity - 1);
        for (int i = 0; i < availableAnimals.Count; i++)
        {
            if(availableAnimals[i].animalDefinition.animalRarity == requiredRarity || availableAnimals[i].animalDefinition.animalRarity == AnimalRarity.Abundant)
            {
               infoList.Add(new FaunaTrapInventory.InventoryInfo()
                {
                    animalID = availableAnimals[i].animalID,
                    rarity = availableAnimals[i].animalDefinition.animalRarity,
                    genomeType = availableAnimals[i].animalDefinition.genomeData.genomeSpecialistType,
                    availableAnimals = availableAnimals[i].animals.Count
                });
            }
        }
        return infoList;
    }
    public void OnPrePlacement() { }
    public void OnCancelPrePlacement() { }
    public void OnPlacementComplete() { }

    public void OnConstructionComplete()
    {
        // Here the missing-bait tag depends only on whether a habitant was found, and the tag is
        // added even before the building is functional.
        if (trapableHabitant == null)
        {
            buildingModule.AddStatusTag(TagType.Building, ((int)InformationalTags.habitationGenomeHunting_requiredBaitMissing).ToString(), 14, SubTagTypes.NoBait, 
            buildingModule.gameObject, transform.position, -1, "-1");
        }
        else
        {
            buildingModule.RemoveObjectStatusTag(((int)InformationalTags.habitationGenomeHunting_requiredBaitMissing).ToString());
        }

        // early out
        if (targetHabitat == null || targetHabitat.habitant.AnimalDefinition == null) {
            return;
        }
        // Non-abundant habitats need bait, so the manager is told about this building.
        if(targetHabitat.habitant.AnimalDefinition.animalRarity != AnimalRarity.Abundant) {
            SceneReferenceController.SR.wildlifeAcquisitionManager.BuildGenomeHuntingModuleRequiringBait();
        }
    }
    public void OnFunctional()
    {
        isFullyFunctional = true;
        UpdateAnimalCount();
    }
    public void OnNonFunctional()
    {
        isFullyFunctional = false;
        // When the building's activity toggle is off, the bait is released; either way the recount
        // runs with isFullyFunctional false and removes all produced animals.
        if (!buildingModule.BuildingActivityToggle)
        {
            if (bait != null)
            {
                RemoveBait(bait);
            }
        }
        UpdateAnimalCount();
    }

    public void OnSelect() { }
    public void OnDeselect() {
        UnsubscribeEventListeners();
    }

    public void UnsubscribeEventListeners() {

    }

    /// <summary>
    /// Removes every produced animal through the manager directly rather than through
    /// UpdateAnimalCount.
    /// </summary>
    public void OnDestroyBuilding() {
        if (targetHabitat != null) {
            targetHabitat.habitant.OnPopulationStatusChanged -= SetPopulationDepletedStatusTag;
        }
        foreach (AnimalInstance p in this.producedAnimals) {
            SceneReferenceController.SR.wildlifeAcquisitionManager.RemoveAnimalResource(p);
        }
        this.producedAnimals.Clear();
    }
    
    public void OnNoEnergy() { }
    public void OnNoOxygen() { }
    
    public void OnManualPowerToggle(bool toggle)
    {
        UpdateAnimalCount();
    }
    
    public void OnConnectionCompleteMale(BuildingModule buildingModule) { }
    public void OnConnectionCompleteFemale(BuildingModule buildingModule) { }
    
    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    /// <summary>
    /// Builds a one-bit mask from the habitat's rarity value, so rarity 2 becomes 1 &lt;&lt; 2 = 4;
    /// the snap passes only if that bit is set in capturableRarities.
    /// </summary>
    public bool SnapValidationCheck(Habitat habitat)
    {
        AnimalRarityMask habitatRarity = (AnimalRarityMask)(1 << (int)habitat.habitant.AnimalDefinition.animalRarity);
        if((capturableRarities).HasFlag(habitatRarity))
            return true;

        return false;
    }

    #region Inherited Save

    public object SaveData()
    {
        List<string> innerProducedAnimals = new List<string>();
        foreach (var animal in producedAnimals)
        {
            innerProducedAnimals.Add(animal.uniqueId);
        }

        // A missing bait is saved as an empty string, which LoadData reads as no bait.
        var currentBaitId = string.Empty;
        if(bait != null)
        {
            currentBaitId = bait.uniqueId;
        }

        return new SavableEntityData()
        {
            captureSpeed = 0,
            baitId = currentBaitId,
            producedAnimals = innerProducedAnimals
        };
    }

    /// <summary>
    /// Produced animals are restored before the habitat and bait are set, so the final
    /// UpdateAnimalCount reconciles the loaded list instead of building a new one.
    /// </summary>
    public void LoadData(object loadData)
    {
        var data = (SavableEntityData)loadData;

        // Reapplies biome effects for the nearest biome within 200 units of the building's assets.
        var biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(buildingModule.buildingAssets.transform.position, 200f);
        SceneReferenceController.SR.biomeController.SetBuildingBiomeEffects(buildingModule, biomeIndex);

        SceneReferenceController.SR.wildlifeAcquisitionManager.genomeHuntingModules.Add(this);

        if(data.producedAnimals != null)
        {
            foreach (var producedAnimal in data.producedAnimals)
            {
                producedAnimals.Add(SceneReferenceController.SR.wildlifeAcquisitionManager.GetAnimalFromId(producedAnimal));
            }
        }

        SetTargetHabitat();

        var baitId = data.baitId;
        // An empty id and an id the manager no longer knows both load with no bait.
        if(string.IsNullOrEmpty(baitId)) {
            SetBaitAndFinishLoad(null);
        } else if(SceneReferenceController.SR.wildlifeAcquisitionManager.HasAnimalId(baitId)) {
            SetBaitAndFinishLoad(SceneReferenceController.SR.wildlifeAcquisitionManager.GetAnimalFromId(baitId));
        } else {
            // invalid selected bait
            SetBaitAndFinishLoad(null);
        }
    }

    /// <summary>
    /// SetBait runs only for a real animal; the construction, functional-check and recount steps
    /// run in every case, which rebuilds status tags and production against the loaded state.
    /// </summary>
    private void SetBaitAndFinishLoad(AnimalInstance animal) {
        if(animal != null) {
            SetBait(animal);
        }

        OnConstructionComplete();
        buildingModule.BuildingFullyFunctionalCheck();
        UpdateAnimalCount();
    }

    #endregion
}
