/*
 * Emergent event eligible while a fully functional coal extractor exists, and the first one found
 * becomes associatedBuilding. Activation passes it to damageExtractorOutcome, so that outcome sets
 * that extractor's integrity to zero when triggered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "CoalVeinEvent", menuName = "ScriptableObjects/Events/Emergent_Events/PositiveEmergentEvents/MovingCoalVeinEvent")]
public class CoalVeinEvent : EmergentEvent
{
    [Header("Event Specific Properties")]
    [SerializeField]
    DamageBuildingOutcome damageExtractorOutcome;

    public override bool EventSpecificConditionsMet()
    {
        List<BuildingModule> tempExtractors = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.CoalExtractor && x.FullyFunctional).ToList();

        if (tempExtractors.Count > 0)
        {
            associatedBuilding = tempExtractors[0];
            return true;
        }
        return false;
    }

    public override void ActivateEvent()
    {
        // A null building here makes the outcome's TriggerOutcome return early.
        damageExtractorOutcome.targetBuilding = associatedBuilding;
    }
}
