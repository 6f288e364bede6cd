/*
 * Defines an affector as an editor-created ScriptableObject and converts it to and from a
 * serializable snapshot for saving. SaveData copies the plain fields into a SavableEntityData
 * struct and flattens affectorCurve into two parallel lists, one of key times and one of key
 * values. LoadData unboxes such a struct and writes every field back, placing the saved key lists
 * into curveTimes and curveTimeValues rather than rebuilding affectorCurve.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values mostly just set in inspector
/// </summary>
[CreateAssetMenu(fileName = "Affectors", menuName = "ScriptableObjects/Affectors", order = 21)]
public class Affector : ScriptableObject
{
    public AffectorType type;
    public int id = -1;
    public bool isActive = false;
    public bool isTimed = false;
    public bool isIndividual;
    public float timeRemaining = 30f;
    public string name;
    public float numberOfCrewAffected;
    /// <summary>
    /// From where the affector is running this base affect amount is the base amount 
    /// that is used to calculate the final affect amount. This may change from a building 
    /// multiplications etc etc
    /// </summary>
    public float baseAffectAmount = 2f;
    public AnimationCurve affectorCurve;

    /// <summary>
    /// Filled by LoadData from a save; index i here pairs with index i in curveTimeValues, both
    /// taken from key i of affectorCurve when saved.
    /// </summary>
    [HideInInspector] public List<float> curveTimes;
    [HideInInspector] public List<float> curveTimeValues;
    [HideInInspector] public float totalAffectAmount = 0f;

    /// <summary>
    /// Value-type snapshot that SaveData hands out boxed as object and LoadData expects back.
    /// </summary>
    [Serializable]
    public struct SavableEntityData
    {
        public AffectorType type;
        public int id;
        public bool isActive;
        public bool isTimed;
        public bool isIndividual;
        public float timeRemaining;
        public string name;
        public float numberOfCrewAffected;
        public float baseAffectAmount;
        public float totalAffectAmount;
        public List<float> curveTimes;
        public List<float> curveTimeValues;
    }

    public void LoadData(object loadData)
    {
        // Unboxing cast: anything other than a boxed SavableEntityData throws InvalidCastException
        // before any field changes.
        SavableEntityData data = (SavableEntityData)loadData;

        type = data.type;
        id = data.id;
        isActive = data.isActive;
        isTimed = data.isTimed;
        isIndividual = data.isIndividual;
        timeRemaining = data.timeRemaining;
        name = data.name;
        numberOfCrewAffected = data.numberOfCrewAffected;
        baseAffectAmount = data.baseAffectAmount;
        totalAffectAmount = data.totalAffectAmount;
        // The list references are assigned as they are, so the affector shares these lists with
        // the passed-in struct.
        curveTimes = data.curveTimes;
        curveTimeValues = data.curveTimeValues;
    }

    public object SaveData()
    {
        List<float> timeFrame = new List<float>();

        // Walks the curve keys in order, so a curve with keys at times 0 and 5 yields times [0,
        // 5]; a curve with no keys yields two empty lists.
        for (int i = 0; i < affectorCurve.length; i++)
        {
            timeFrame.Add(affectorCurve[i].time);
        }
        
        List<float> affectValue = new List<float>();
        for (int i = 0; i < affectorCurve.length; i++)
        {
            affectValue.Add(affectorCurve[i].value);
        }
       
        SavableEntityData returnObject = new SavableEntityData
        {
            type = type,
            id = id,
            isActive = isActive,
            isTimed = isTimed,
            isIndividual = isIndividual,
            timeRemaining = timeRemaining,
            name = name,
            numberOfCrewAffected = numberOfCrewAffected,
            baseAffectAmount = baseAffectAmount,
            totalAffectAmount = totalAffectAmount,
            curveTimes = timeFrame,
            curveTimeValues = affectValue,
        };

        return returnObject;
    }

}
