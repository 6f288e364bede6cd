/*
 * This emergent event qualifies only when the resource controller reports that the required
 * resources listed below are available.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperConductorEvent : EmergentEvent
{
    /// <summary>
    /// The requirement is 30 copper and 30 iron, and the same list is used by every conditions
    /// check.
    /// </summary>
    List<ResourceCapacity> requiredResources = new List<ResourceCapacity>
    {
        new ResourceCapacity{resourceType = ResourceType.Copper, amount = 30 },
        new ResourceCapacity{resourceType = ResourceType.Iron, amount = 30 }
    };

    public override bool EventSpecificConditionsMet()
    {
        if(!SceneReferenceController.SR.resourceController.HasRequiredResources(requiredResources))
        {
            return false;
        }

        return true;

    }
}
