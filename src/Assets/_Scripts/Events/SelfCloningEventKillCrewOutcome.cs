/*
 * An outcome that kills the clone chosen by SelfCloningEvent as a decision death and sets a
 * localized description; with no clone set, it does nothing.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class SelfCloningEventKillCrewOutcome : EventOutcome
{
    [HideInInspector]
    public Crew targetClone;
    public override void TriggerOutcome(string eventName)
    {
        if(targetClone == null) { return; }
        outcomeDescription = LocalizationManager.Localize("_KilledCrewReward");
        SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(targetClone, CrewDeathType.Decision, true, false);
    }
}
