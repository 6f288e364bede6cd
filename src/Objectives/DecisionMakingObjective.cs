/*
 * Objective holding a list of event outcomes indexed by decision number. DecisionMaking reads the
 * outcome at that index, which throws for an index outside the list. The copy method shares the
 * source's list object instead of duplicating it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Create Decision Making Objective", menuName = "ScriptableObjects/Decision Making Objective")]
public class DecisionMakingObjective : ObjectiveEventBase
{
    [Header("Decision Making Objective")]
    public List<EventOutcome> objectiveOutcomes = new List<EventOutcome>();

    public void InitialiseObjectiveSubscriptions()
    {
    }

    public void DecisionMaking(int decision)
    {
        EventOutcome outcome = objectiveOutcomes[decision];
    }

    public void CopyDecisionMakingObjectiveInfo(object obj)
    {
        DecisionMakingObjective decisionMakingObjective = (DecisionMakingObjective)obj;
        objectiveOutcomes = decisionMakingObjective.objectiveOutcomes;
    }
}
