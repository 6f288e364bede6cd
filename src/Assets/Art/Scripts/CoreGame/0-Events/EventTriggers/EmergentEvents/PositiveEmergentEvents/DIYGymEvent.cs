/*
 * Emergent event eligible when 20 steel and 20 iron are available and at least one physical
 * maintenance centre exists. The first centre found becomes associatedBuilding.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "DIYGymEvent", menuName = "ScriptableObjects/Events/Emergent_Events/PositiveEmergentEvents/DIYGymEvent")]
public class DIYGymEvent : EmergentEvent
{
    List<ResourceCapacity> requiredResources = new List<ResourceCapacity>() { 
        new ResourceCapacity() { resourceType = ResourceType.Steel, amount = 20 },
        new ResourceCapacity() { resourceType = ResourceType.Iron, amount = 20 }
    };

    public override bool EventSpecificConditionsMet()
    {
        if (!SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources)) { return false; }
        // Unlike the sibling events, there is no FullyFunctional filter, so a centre that is not
        // fully functional still qualifies.
        List<BuildingModule> tempGyms = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.PhysicalMaintenanceCentre).ToList();

        if (tempGyms.Count > 0)
        {
            associatedBuilding = tempGyms[0];
            return true;
        }
        return false;
    }
}
