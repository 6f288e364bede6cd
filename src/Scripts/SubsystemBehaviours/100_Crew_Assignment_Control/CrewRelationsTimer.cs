using System;
using UnityEngine;

/// <summary>
/// This class is used to create timers between crew and check the status of their relations
/// currently only used to count down on non colonist game sessions however may be used for more complex behaviour
/// </summary>
public class CrewRelationsTimer
{

    public float currentCoolDownTime;
    public float coolDownThresholdTime;

    // constructor 
    // call at each part - e.g. to start a generic timer 
    public CrewRelationsTimer(float coolDownTime)
    {
        // A new timer always starts from zero; only the threshold comes from the caller.
        currentCoolDownTime = 0;
        this.coolDownThresholdTime = coolDownTime;
    }

    public void LoadData(object loadData)
    {
        // The unboxing cast throws if loadData is null or not a SavableEntityData, so pass only
        // what SaveData returned.
        SavableEntityData data = (SavableEntityData)loadData;
        currentCoolDownTime = data.currentCoolDownTime;
        coolDownThresholdTime = data.coolDownThresholdTime;
    }

    public object SaveData()
    {
        // The struct is boxed as a copy, so later changes to this timer do not alter a saved
        // snapshot.
        return new SavableEntityData()
        {
            currentCoolDownTime = this.currentCoolDownTime,
            coolDownThresholdTime = this.coolDownThresholdTime,
        };
    }

    [Serializable]
    public struct SavableEntityData
    {
        public float currentCoolDownTime;
        public float coolDownThresholdTime;
    }
}
