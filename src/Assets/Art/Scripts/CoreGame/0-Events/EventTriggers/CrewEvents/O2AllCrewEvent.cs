/*
 * An EmergentEvent subtype whose only addition is an asset menu entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "O2AllCrewEvent", menuName = "ScriptableObjects/Events/Emergent_Events/O2AllCrewEvent")]
public class O2AllCrewEvent : EmergentEvent
{

}
