/*
 * Emergent event eligible when a building with a research module has exactly as many workplace
 * crew as it has roles. Activation points killCrewOutcome at that building and sets the kill count
 * to its current workplace crew count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "O2SabotageEvent", menuName = "ScriptableObjects/Events/Emergent_Events/NegativeEmergentEvents/O2SabotageEvent")]
public class O2SabotageEvent : EmergentEvent
{
    [Header("Event Specific Properties")]
    [SerializeField] KillCrewInTargetBuildingOutcome killCrewOutcome;

    public override bool EventSpecificConditionsMet()
    {
        List<BuildingModule> tempScanners = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.researchModule).ToList();

        // Example: a building with 3 roles and 3 assigned crew qualifies, but one with 2 of 3 does
        // not.
        tempScanners = tempScanners.Where(x => x.allWorkplaceCrew.Count == x.buildingRoles.Count).ToList();

        if (tempScanners.Count > 0)
        {
            associatedBuilding = tempScanners[0];
            return true;
        }

        return false;
    }

    public override void ActivateEvent()
    {
        killCrewOutcome.targetBuilding = associatedBuilding;
        killCrewOutcome.numberOfCrewToKill = associatedBuilding.allWorkplaceCrew.Count;
    }
}
