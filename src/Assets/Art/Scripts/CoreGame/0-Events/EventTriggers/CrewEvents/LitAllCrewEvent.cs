/*
 * EmergentEvent subtype with no members, made creatable as an editor asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LitAllCrewEvent", menuName = "ScriptableObjects/Events/Emergent_Events/LitAllCrewEvent")]
public class LitAllCrewEvent : EmergentEvent
{

}
