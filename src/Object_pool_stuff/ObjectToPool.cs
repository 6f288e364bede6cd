using UnityEngine;

/// <summary>A pooled crew or animal object in the world, with the links between it and the crew member or animal it shows.</summary>
public class ObjectToPool : MonoBehaviour
{
    public CrewClickableObject crewClickableObject;
    public Crew crew;
    public AnimalClickableObject animalClickableObject;
    public AnimalInstance animal;
}
