/*
 * Memberless EmergentEvent subtype; all behaviour is inherited from EmergentEvent.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HousedAllCrewEvent", menuName = "ScriptableObjects/Events/Emergent_Events/HousedAllCrewEvent")]
public class HousedAllCrewEvent : EmergentEvent
{

}
