/*
 * Emergent event eligible once the cloning manager has recorded at least one successful clone.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CloneMemoryEvent", menuName = "ScriptableObjects/Events/Emergent_Events/PositiveEmergentEvents/CloneMemoryEvent")]
public class CloneMemoryEvent : EmergentEvent
{
    public override bool EventSpecificConditionsMet()
    {
        if (SceneReferenceController.SR.cloningManager.sucessfulClones > 0) { return true; }
        return false;
    }
}
