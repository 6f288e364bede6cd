/*
 * Kills workers assigned to targetBuilding with death type Decision, taken from the start of
 * allWorkplaceCrew. A missing building makes the outcome do nothing, not even set its text.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Serialization;

public class KillCrewInTargetBuildingOutcome : EventOutcome
{
    public BuildingModule targetBuilding;
    [FormerlySerializedAs("ammountToInjure")] public int numberOfCrewToKill;
    public override void TriggerOutcome(string eventName)
    {
        if (targetBuilding == null)
            return;

        outcomeDescription = Assets.SimpleLocalization.LocalizationManager.Localize("_KilledCrewReward");

        // The limit is the smaller of the requested count and the current crew count, e.g. 3
        // requested with 2 workers gives 2.
        var deathLoopLimit = numberOfCrewToKill <= targetBuilding.allWorkplaceCrew.Count
            ? numberOfCrewToKill
            : targetBuilding.allWorkplaceCrew.Count;

        for (int i = 0; i < deathLoopLimit; i++)
        {

            if (numberOfCrewToKill >
                targetBuilding.allWorkplaceCrew
                    .Count) // Ensure enough crew are assigned to kill (as workplace crew may not update after previous death)
                continue;

            SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(targetBuilding.allWorkplaceCrew[i],
                CrewDeathType.Decision, true);
        }
    }
}
