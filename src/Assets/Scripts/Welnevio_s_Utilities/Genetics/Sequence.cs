/*
 * A serializable holder whose constructor stores the given multiplier list itself, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Sequence
{
    public List<int> sequenceSkillMultipliers = new List<int>();

    public Sequence(List<int> p_sequenceSkillMultipliers)
    {
        sequenceSkillMultipliers = p_sequenceSkillMultipliers;
    }
}
