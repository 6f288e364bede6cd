/*
 * Sends crew of the chosen specialist type back to the surface through KillCrew with
 * ReturnToSurface. Null entries and crew with a lifespan are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RemoveCrewOutcome : EventOutcome
{
    public CrewSpecialistType crewTypeToRemove;
    public int toRemove;
    public override void TriggerOutcome(string eventName)
    {
        defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Population);
        // The filtered list is built before any KillCrew call, so the loop walks a fixed snapshot.
        var filteredCrew = new List<Crew>();
        filteredCrew.AddRange(SceneReferenceController.SR.crewManager.allCrew.Where(x => x != null && x.crewSpecialistType == crewTypeToRemove && !x.hasLifespan));
        int i = 0;

        foreach (var crew in filteredCrew)
        {
            SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(crew, CrewDeathType.ReturnToSurface,
                true, false);
            i++;
            
            // Counting happens after each removal, so toRemove 2 stops after the second crew
            // member.
            if (i >= toRemove)
                break;
        }
    }
}
