/*
 * Emergent event asset type that adds one serialized food count, requestedNumberOfFood, to
 * EmergentEvent.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ExtraMotivationDecisionEvent", menuName = "ScriptableObjects/Events/Emergent_Events/MiscEvents/ExtraMotivationDecisionEvent")]
public class ExtraMotivationDecisionEvent : EmergentEvent
{
    [Header("Event Specific Properties")]
    [SerializeField] int requestedNumberOfFood;
}
