/*
 * Describes a serializable event decision: its text, success chance, result messages, requirement
 * checks, outcomes and tasks. DecisionRequirements is an abstract ScriptableObject whose
 * subclasses answer whether a requirement holds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic; 
[System.Serializable]
public class Decision
{   
    public string decisionText;
   
    public int chanceOfSuccess;

    public string successMessageText;
    public string failureMessageText;

    public List<DecisionRequirements> decisionRequirements;

    public List<EventOutcome> outcomes;

    public List<EventTaskBase> tasks;

    [Tooltip("Only add this to events where you want an outcome screen to appear after a decision is made. NOT ALL EVENTS")]
    public MessageObject successMessage;
    [Tooltip("Only add this to events where you want an outcome screen to appear after a decision is made AND that outcome can result in failure. NOT ALL EVENTS")]
    public MessageObject failureMessage;

    [HideInInspector]
    public bool hasFailedByChance; //must set it back to false (override by new decision)

    /// <summary>
    /// Being internal and unmarked, this flag is neither shown in the inspector nor serialized by
    /// Unity.
    /// </summary>
    internal bool hasIgnored;

    /// <summary>
    /// Every parameter is optional; the chance defaults to 100 and the three lists default to null
    /// rather than empty, so code reading them must handle null.
    /// </summary>
    public Decision(string decisionText = null, int chanceOfSuccess = 100, string successMessageText = null, string failureMessageText = null, List<DecisionRequirements> decisionRequirements = null, List<EventOutcome> outcomes = null, List<EventTaskBase> tasks = null)
    {
        this.decisionText = decisionText;
        this.chanceOfSuccess = chanceOfSuccess;
        this.successMessageText = successMessageText;
        this.failureMessageText = failureMessageText;
        this.decisionRequirements = decisionRequirements;
        this.outcomes = outcomes;
        this.tasks = tasks;
    }
}

public abstract class DecisionRequirements : ScriptableObject
{
    public abstract bool CheckRequirement();
}
