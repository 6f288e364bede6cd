/*
 * Emergent event eligible while any submarine command building is fully functional. The first one
 * found in buildingModules becomes associatedBuilding, which carries the event's status tag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "CaughtFishEvent", menuName = "ScriptableObjects/Events/Emergent_Events/PositiveEmergentEvents/CaughtFishEvent")]
public class CaughtFishEvent : EmergentEvent
{
    public override bool EventSpecificConditionsMet()
    {
        List<BuildingModule> tempSubs = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.SubmarineCommand).ToList();
        tempSubs = tempSubs.Where(x => x.FullyFunctional).ToList();

        if (tempSubs.Count > 0)
        {
            associatedBuilding = tempSubs[0];
            return true;
        }
        return false;
    }
}
