/*
 * Outcome that marks the destroyed lab's research goal as known when triggered.
 */
using UnityEngine;

public class RevealResearchGoalOutcome : EventOutcome
{
    public override void TriggerOutcome(string eventName)
    {
        SceneReferenceController.SR.buildingManager.destroyedLab.destroyedLab.ResearchGoalKnown = true;
    }
}
