/*
 * Empty EmergentEvent subtype that can be created as an asset from the editor menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FedAllCrewEvent", menuName = "ScriptableObjects/Events/Emergent_Events/FedAllCrewEvent")]
public class FedAllCrewEvent : EmergentEvent
{

}
