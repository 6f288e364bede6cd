/*
 * Adds nothing to EmergentEvent beyond its own asset menu entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NoDeathsCrewEvent", menuName = "ScriptableObjects/Events/Emergent_Events/NoDeathsCrewEvent")]
public class NoDeathsCrewEvent : EmergentEvent
{

}
