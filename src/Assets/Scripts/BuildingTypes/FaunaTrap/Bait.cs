/*
 * Holds one bait option for a fauna trap: an animal id, a rarity, a genome type and a list of
 * animals that can be offered. SetBait marks it in use and hands the first listed animal to the
 * wildlife acquisition manager for the trap's building module. ResetBait clears the flag and
 * unassigns that animal again.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleLocalization;

[System.Serializable]
public class Bait
{
    public int animalID;
    public AnimalRarity rarity;
    public CrewSpecialistType genomeType;

    public List<AnimalInstance> availableAnimals;

    public AnimalInstance animalInUse;

    public bool currentlyInUse;

    public BuildingModule buildingModule;
    public Bait()
    {
        // The default bait uses id -1, which lets SetBait stay silent when no animal is listed.
        animalID = -1;
        genomeType = CrewSpecialistType.Generalist;
        rarity = AnimalRarity.Bait;
        availableAnimals = new List<AnimalInstance>(0);
    }

    public Bait(int id, AnimalRarity animalRarity, CrewSpecialistType _genomeType, BuildingModule faunaTrap)
    {
        animalID = id;
        genomeType = _genomeType;
        rarity = animalRarity;
        availableAnimals = new List<AnimalInstance>(0);
        buildingModule = faunaTrap;
    }

    public void SetBait()
    {
        currentlyInUse = true;
        if (availableAnimals.Count > 0)
        {
            animalInUse = availableAnimals[0];
            SceneReferenceController.SR.wildlifeAcquisitionManager.AssignAnimal(availableAnimals[0], buildingModule);

            return;
        }
        
        // An empty list is only logged as an error for a real animal id (0 or more); the bait
        // stays marked in use either way.
        if(animalID >= 0)
        {
            Debug.LogError("No available animals for use as bait");
        }
    }

    /// <summary>
    /// Valid when the target rarity's enum value is exactly one above the bait's (bait value 2
    /// against target 3 passes, against 4 fails), or whenever any animal is listed, whatever the
    /// rarity.
    /// </summary>
    public bool IsBaitValid(AnimalRarity animalRarity)
    {
        bool result = false;
        //if rarity is up one compared to bait then bait is valid
        if((int)animalRarity - (int)rarity == 1)
        {
            result = true;
        }
        
        //if any animals in list then always valid
        if(availableAnimals.Count > 0)
        {
            result = true;
        }

        return result;
    }

    public void ResetBait()
    {
        currentlyInUse = false;
        if (animalInUse != null)
        {
            SceneReferenceController.SR.wildlifeAcquisitionManager.UnassignAnimal(animalInUse);
        }
        animalInUse = null;
    }
}
