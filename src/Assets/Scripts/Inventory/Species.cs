using System;
using System.Collections.Generic;
using System.Linq;
using static Habitat;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Groups animals into listings keyed by animal ID and availability. The same ID can have two
/// listings, one available and one not.
/// </summary>
public class AnimalTypeList
{
    public readonly List<AnimalTypeListing> animalListings = new();

    public int Count => animalListings.Count;

    public void Clear() => animalListings.Clear();

    public AnimalTypeListing this[int index] => animalListings[index];

    /// <summary>
    /// Returns the first listing with a matching ID, whatever its isAvailable flag is. Returns null
    /// if there is none.
    /// </summary>
    public AnimalTypeListing GetAnimalListing(int ID)
    {
        for (int i = 0; i < animalListings.Count; i++)
        {
            if (ID == animalListings[i].animalID)
            {
                return animalListings[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Adds the animal to it's respective group of animals.
    /// </summary>
    /// <param name="animal">The animal you want to add.</param>
    public void Add(AnimalInstance animal, bool isAvailable)
    {
        for (int i = 0; i < animalListings.Count; i++)
        {
            // Both availability and ID must match, otherwise a new listing is created.
            if (isAvailable == animalListings[i].isAvailable && animal.animalDefinition.animalID == animalListings[i].animalID)
            {
                animalListings[i].AddAnimalToList(animal);
                return;
            }
        }

        // If we can't find a listing, create a new one.
        CreateAnimalListing(animal, isAvailable);
    }

    /// <summary>
    /// Attempts to remove the animal from the list.
    /// </summary>
    /// <param name="animal">The animal you want to remove.</param>
    public void Remove(AnimalInstance animal)
    {
        // The listing is found by membership, not by ID, so the animal leaves whichever
        // availability group holds it.
        AnimalTypeListing listing = animalListings.FirstOrDefault(x => x.animals.Contains(animal));

        if (listing == null)
        {
            return;
        }

        listing.RemoveAnimalFromList(animal);

        // If this listing is empty, disregard it.
        if (listing.animals.Count == 0)
        {
            // Empty listings are dropped, so Count covers only non-empty groups. The next Add for
            // that ID creates a fresh listing.
            animalListings.Remove(listing);
        }
    }

    private void CreateAnimalListing(AnimalInstance animalInstance, bool isAvailable)
    {
        AnimalTypeListing newAnimalListing = new();
        // AddAnimalToList fills in ID and definition from this first animal.
        newAnimalListing.isAvailable = isAvailable;
        newAnimalListing.AddAnimalToList(animalInstance);
        animalListings.Add(newAnimalListing);
    }
}

/// <summary>
/// A listing that holds a group of animals that share an animal type (ID).
/// </summary>
public class AnimalTypeListing : ISaveable
{
    /// <summary>
    /// Only the ID and each animal's own save data are stored. isAvailable is not part of this
    /// struct, so after LoadData it stays false unless the caller sets it.
    /// </summary>
    [Serializable]
    public struct SaveEntityData
    {
        public int animalID;
        public List<object> animals;
    }

    /// <summary>
    /// A HashSet ignores adding the same instance twice. Its enumeration order is unspecified, so
    /// "first" below means first in that order.
    /// </summary>
    public readonly HashSet<AnimalInstance> animals = new();
    public AnimalDefinition animalDefinition;
    public int animalID;
    public bool isAvailable;
    public void SetListingType(AnimalInstance animal)
    {
        animalDefinition = animal.animalDefinition;
        animalID = animal.animalDefinition.animalID;
    }

    public void AddAnimalToList(AnimalInstance animal)
    {
        // The listing type comes from the first animal added. Later animals are not checked
        // against it.
        if (animals.Count == 0)
        {
            SetListingType(animal);
        }

        animals.Add(animal);
    }

    /// <summary>
    /// Get's an animal from the list - attempts to get the first <b>unstabilized</b> animal.
    /// If not <b>otherwise specified</b> will attempt to get the first <b>stabilized</b> animal.
    /// </summary>
    /// <param name="firstDepleting">If set to true, will attempt to get the first unstabilized animal otherwise will instead
    /// get the stabilized animal.</param>
    /// <returns>A found animal from the list or the first animal of the list if it fails to do so.</returns>
    public AnimalInstance GetAnimal(bool firstDepleting = false)
    {
        // Falls back to any animal when none matches. Returns null only when the listing is empty.
        AnimalInstance animal = firstDepleting ? GetFirstUnStabilized() : GetFirstStabilized();
        return animal ?? animals.FirstOrDefault();
    }

    /// <summary>
    /// Attempts to find an unstabilized animal in the list.
    /// </summary>
    /// <returns>The first unstabilized animal or null if it can't find one.</returns>
    private AnimalInstance GetFirstUnStabilized()
    {
        foreach (AnimalInstance animal in animals)
        {
            // Any exception along this reference chain, such as a null capturedFrom or habitat,
            // skips that animal instead of ending the search.
            try
            {
                if (animal.capturedFrom.genomeHuntingModule.targetHabitat.habitant.CurrentPopulationStatus ==
                    Habitant.PopulationStatus.Depleting)
                {
                    return animal;
                }
            }
            catch (Exception) { }
        }

        return null;
    }

    /// <summary>
    /// Attempts to find a stabilized animal in the list.
    /// </summary>
    /// <returns>The first stabilized animal or null if it can't find one.</returns>
    private AnimalInstance GetFirstStabilized()
    {
        foreach (AnimalInstance animal in animals)
        {
            try
            {
                // The same chain and skip rule as GetFirstUnStabilized, but matching Stabilized.
                if (animal.capturedFrom.genomeHuntingModule.targetHabitat.habitant.CurrentPopulationStatus ==
                    Habitant.PopulationStatus.Stabilized)
                {
                    return animal;
                }
            }
            catch (Exception) { }
        }

        return null;
    }

    public void RemoveAnimalFromList(AnimalInstance animal)
    {
        animals.Remove(animal);
    }

    public object SaveData()
    {
        List<object> anims = new();

        foreach (AnimalInstance animal in animals)
        {
            anims.Add(animal.SaveData());
        }

        return new SaveEntityData { animalID = animalID, animals = anims };
    }

    public void LoadData(object loadData)
    {
        // Throws if the data is not a SaveEntityData. Loaded animals are appended to any already
        // present. animalID comes from the first loaded animal's definition, not from the saved
        // field.
        SaveEntityData animalTypeListing = (SaveEntityData)loadData;

        for (int i = 0; i < animalTypeListing.animals.Count; i++)
        {
            AnimalInstance instance = new();
            instance.LoadData(animalTypeListing.animals[i]);
            AddAnimalToList(instance);
        }
    }
}
