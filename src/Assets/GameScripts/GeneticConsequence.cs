/*
 * Asset describing a genetic consequence: an instability range, a chance and an abstract crew
 * action.
 */
using UnityEngine;

public abstract class GeneticConsequence : ScriptableObject
{
    public float minInstability;
    public float maxInstability;
    public float percentageChance;

    public abstract bool DoConsequence(Crew crew, BuildingModule buildingModule);
}
