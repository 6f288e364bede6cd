/*
 * Emergent event eligible only when more than two crew are malnourished and allResources[18] is
 * below 5; for example, 3 malnourished crew with a value of 4 qualifies, 2 crew does not.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FightingForFoodDecisionEvent", menuName = "ScriptableObjects/Events/Emergent_Events/NegativeEmergentEvents/FightingForFoodDecisionEvent")]
public class FightingForFoodDecisionEvent : EmergentEvent
{
    [Header("Event Specific Properties")]
    [SerializeField] int requestedNumberOfFood;

    public override bool EventSpecificConditionsMet()
    {
        if (SceneReferenceController.SR.crewManager.malnourishedCrew > 2 && SceneReferenceController.SR.resourceController.allResources[18] < 5) { return true; }
        return false;
    }
}
