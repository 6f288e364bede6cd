/*
 * Base ScriptableObject for event outcomes, holding the text, amount, sprite and flags that
 * subclasses fill in. Callers use Setup with the parent event, IsRequirementsMet to gate the
 * option and TriggerOutcome to apply it.
 */
using UnityEngine;

public class EventOutcome : ScriptableObject
{
    public bool DisplayOutcome = true;

    [HideInInspector]
    public bool isResearchOutcome = false;

    public bool isInputResource = false;

    [TextArea]
    public string outcomeDescription = "NO DESCRIPTION";

    [HideInInspector]
    [TextArea]
    public string optionAvailabilityText = "OPTION AVAILABLE";

    /// <summary>
    /// Signed amount: the resource and research subclasses treat a negative value as a cost.
    /// </summary>
    public int outcomeAmount = 0;

    public Sprite defaultSpriteForMissionRewards;

    public bool hasPlayerIgnored = false;

    public EventDecisionEffect eventDecisionEffect;

    public bool hasFailedRequirements;

    public virtual bool IsRequirementsMet()
    {
        return true;
    }

    public virtual void TriggerOutcome(string eventName)
    {
    }

    public virtual void Setup(EventBase parentEvent)
    {

    }
}
