/*
 * Base for tier unlock conditions: SetUpCondition arms the check and OnComplete reports it met.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ThreatTierActivationRequirement : ScriptableObject
{
    public Action OnComplete = null;

    public abstract void SetUpCondition(BiomeTypes conditionRequirement);
}
