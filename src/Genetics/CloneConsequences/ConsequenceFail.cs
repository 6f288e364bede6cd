/*
 * Clone consequence that posts its message to the messaging system, then kills the crew member
 * with the Decision death type and returns true.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FailConsequence", menuName = "CloneConsequences/FailConsequence")]
public class ConsequenceFail : GeneticConsequence
{
    [SerializeField] private MessageObject consequenceMessage;
    public override bool DoConsequence(Crew crew, BuildingModule buildingModule)
    {
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(consequenceMessage, null);
        
        SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(crew, CrewDeathType.Decision, true, false);
        
        return true;
    }
}
