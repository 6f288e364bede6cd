/*
 * Emergent event whose conditions always pass and whose ActivateEvent does nothing, leaving its
 * behaviour to EmergentEvent and the asset's data.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GenericEmergentEvent", menuName = "ScriptableObjects/Events/Emergent_Events/MiscEvents/GenericEmergentEvent")]
public class GenericEmergentEvent : EmergentEvent
{
    [SerializeField] EventOutcome killOutcome;
    [SerializeField] EventOutcome cloneOutcome;

    public override bool EventSpecificConditionsMet()
    {
        return true;
    }

    public override void ActivateEvent()
    {
        
    }
}
