using UnityEngine;

/// <summary>
/// Holds the timing settings for one crew relations trigger; Reset reuses the same instance instead
/// of cloning it.
/// </summary>
[CreateAssetMenu(fileName = "CrewRelationsEventTrigger", menuName = "ScriptableObjects/Events/Emergent_Events/CrewRelations/CrewRelationsEvent")]
public class CrewRelationsEventTrigger : ScriptableObject
{
    [System.Serializable]
    public struct data
    {
        public CrewRelationsTriggerType triggerType;

        [Header("Activation Conditions")]
        public int percentageCrewAffectedThreshold; //Percentage of crew affected over which the event will trigger
        [Tooltip("1 day, 2 days etc")]
        public int numberOfDaysUntilEffect; //how many days do we need to wait before triggering an event if criteria met.

        /// <summary>
        /// Runtime timer state, hidden from the inspector.
        /// </summary>
        [HideInInspector] public bool isTimerActive; //Is the timer running?
        [HideInInspector] public float currentTime;
        [HideInInspector] public float thresholdTime;

        [Tooltip("1 day, 2 days etc")]
        [Header("Cooldown")]
        public int coolDownTimeInDays;
        [HideInInspector] public float currentCoolDownTime; //used to temporarily suppress the ui from appearing if threshold isnt reached
        [HideInInspector] public float coolDownThresholdTime;

        [HideInInspector] public bool buffAwarded; //Has the buff been awarded?

        /// <summary>
        /// Set in the inspector; nothing here checks that it is unique.
        /// </summary>
        public int ID; //unique ID of the struct
    }

    public data dataInfo;
    public EventBase refEvent;
    public Affector crewRelationsAffector;
    public string alertText;

    /// <summary>
    /// This is a util function to reset the CR SC. 
    /// Use this instead of cloning to achieve the same result for performance.
    /// </summary>
    public void Reset()
    {
        // Days are converted to seconds, e.g. 2 days with a 300-second day gives 600.
        dataInfo.thresholdTime = dataInfo.numberOfDaysUntilEffect * SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;
        dataInfo.coolDownThresholdTime = dataInfo.coolDownTimeInDays * SceneReferenceController.SR.dayCycleController.lengthOfDayInSeconds;

        // Reset clears the running timer and the buff flag.
        dataInfo.currentTime = 0;
        dataInfo.isTimerActive = false;
        dataInfo.buffAwarded = false;
    }
}
