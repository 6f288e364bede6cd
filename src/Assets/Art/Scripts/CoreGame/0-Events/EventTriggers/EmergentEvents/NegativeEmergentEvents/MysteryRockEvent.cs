/*
 * Emergent event eligible while at least one fully functional alloy furnace exists, and the first
 * one found becomes associatedBuilding. Activation hands that building to
 * damageAlloyFurnaceOutcome, whose TriggerOutcome sets its integrity to zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "MysteryRockEvent", menuName = "ScriptableObjects/Events/Emergent_Events/NegativeEmergentEvents/MysteryRockEvent")]
public class MysteryRockEvent : EmergentEvent
{
    [SerializeField]
    [Header("Event Specific Properties")]
    DamageBuildingOutcome damageAlloyFurnaceOutcome;
   
    public override bool EventSpecificConditionsMet()
    {
        List<BuildingModule> tempFurnaces = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.AlloyFurnace && x.FullyFunctional).ToList();

        if (tempFurnaces.Count > 0)
        {
            associatedBuilding = tempFurnaces[0];
            return true;
        }
        return false;
    }

    public override void ActivateEvent()
    {
        // If associatedBuilding is null here, DamageBuildingOutcome.TriggerOutcome returns without
        // doing anything.
        damageAlloyFurnaceOutcome.targetBuilding = associatedBuilding;
    }
}
