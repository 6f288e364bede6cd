/*
 * Clone consequence that only posts its message to the messaging system and returns false; it
 * leaves the crew member and the building untouched.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ReducedVisionConsequence", menuName = "CloneConsequences/ReducedVisionConsequence")]
public class ConsequenceReducedVision : GeneticConsequence
{
    [SerializeField] private MessageObject consequenceMessage;
    public override bool DoConsequence(Crew crew, BuildingModule buildingModule)
    {
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(consequenceMessage, null);
        
        return false;
    }
}
