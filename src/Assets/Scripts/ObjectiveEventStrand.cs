/*
 * Holds one objective strand: an ordered list of events plus runtime progress, namely the current
 * step index, whether that step is complete and whether the strand is halted. SaveData copies that
 * progress and the ID into a boxed SavableEntityData, and LoadData copies it back. ResetStrand
 * rewinds progress to the first step and clears the halt.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Events;


public class ObjectiveEventStrand : ScriptableObject
{

    [Header("Main Objective Type")]
    [Tooltip("Sets the type of objective this is. Used to Filter out objectives)")]
    public ObjectiveType objectiveType = ObjectiveType.Unassigned;
    
    public int eventStrandUniqueID;
    
    public string eventStrandNameKey;

    public string eventStrandDescriptionKey;

    public List<EventBase> objectiveEvents;

    /// <summary>
    /// The runtime progress fields are NonSerialized, so they are not stored in the asset and carry
    /// over only through SaveData and LoadData.
    /// </summary>
    [System.NonSerialized]
    public int currentStepInObjectiveStrand;
    
    [System.NonSerialized]
    public bool currentEventStepComplete = true;

    [System.NonSerialized]
    public bool strandHalted;

    [System.NonSerialized]
    public float coolDownTime;

    [Header("Developer")]
    public bool resetEventStrandOnStart = true;

    public List<UnlockedStrandsPerStep> unlockedStrandsPerStep;

    public List<float> delayTimeBeforeEventStep;

    public void LoadData(object loadData)
    {
        // The cast unboxes, so it throws InvalidCastException unless loadData is a boxed
        // SavableEntityData. The unique ID is also overwritten from the save.
        SavableEntityData entityData = (SavableEntityData) loadData;
        eventStrandUniqueID = entityData.eventStrandUniqueID;
        currentStepInObjectiveStrand = entityData.currentStepInObjectiveStrand;
        currentEventStepComplete = entityData.currentEventStepComplete;
        strandHalted = entityData.strandHalted;

    }

    public object SaveData()
    {
        var saveData = new SavableEntityData()
        {
            eventStrandUniqueID = eventStrandUniqueID,
            currentStepInObjectiveStrand = currentStepInObjectiveStrand,
            currentEventStepComplete = currentEventStepComplete,
            strandHalted = strandHalted
        };
        return saveData;
    }

    public void ResetStrand()
    {
        currentStepInObjectiveStrand = 0;
        strandHalted = false;
    }
    public enum ObjectiveType
    {
        Main,
        Threat,
        Unassigned,
        Introduction
        
    }

    [Serializable]
    public struct SavableEntityData
    {
        public int eventStrandUniqueID;
        public int currentStepInObjectiveStrand;
        public bool currentEventStepComplete;
        public bool strandHalted;
    }

    
}
