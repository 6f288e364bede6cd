using System.Collections.Generic;

/// <summary>The objective event strands that one step of a strand unlocks.</summary>
[System.Serializable]
public class UnlockedStrandsPerStep
{
    public List<ObjectiveEventStrand> objectiveEventStrands = new List<ObjectiveEventStrand>();
}
