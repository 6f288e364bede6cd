/*
 * Emergent event eligible when the resource controller holds requiredResources (20 aluminium) and
 * at least one oxygen generator or advanced oxygen generator is fully functional. The first such
 * generator becomes associatedBuilding.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "O2ImprovementEvent", menuName = "ScriptableObjects/Events/Emergent_Events/NegativeEmergentEvents/O2ImprovementEvent")]
public class O2ImprovementEvent : EmergentEvent
{
    List<ResourceCapacity> requiredResources = new List<ResourceCapacity>() {
        new ResourceCapacity(){ resourceType = ResourceType.Aluminium, amount = 20 }
    };

    public override bool EventSpecificConditionsMet()
    {
        // The resource check comes first, so the building scan is skipped whenever stock is short.
        if (!SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources)) { return false; }
        List<BuildingModule> tempDests = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.OxygenGenerator || x.buildingType == BuildingTypesEnum.AdvancedOxygenGenerator).ToList();
        tempDests = tempDests.Where(x => x.FullyFunctional).ToList();

        if (tempDests.Count > 0)
        {
            associatedBuilding = tempDests[0];
            return true;
        }
        return false;
    }
}
