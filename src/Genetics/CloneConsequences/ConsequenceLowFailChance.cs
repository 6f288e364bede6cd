/*
 * Clone consequence with the same steps as the fail consequence: it posts its message, kills the
 * crew member with the Decision death type and returns true. It does not read the building
 * argument.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LowFailChanceConsequence", menuName = "CloneConsequences/LowFailChanceConsequence")]
public class ConsequenceLowFailChance : GeneticConsequence
{
    [SerializeField] private MessageObject consequenceMessage;
    public override bool DoConsequence(Crew crew, BuildingModule buildingModule)
    {
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(consequenceMessage, null);
        
        SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(crew, CrewDeathType.Decision, true, false);
        
        return true;
    }
}
