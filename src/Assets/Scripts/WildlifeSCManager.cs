/*
 * A data asset listing animal definitions; a lookup by ID returns the first non-null match, or
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WildlifeSCManager : ScriptableObject
{
    public List<AnimalDefinition> animalDefinitions = new List<AnimalDefinition>();

    public AnimalDefinition GetAnimalDefinition(int animalID) => animalDefinitions.FirstOrDefault(x => x != null && x.animalID == animalID);
}
