/*
 * Writes a randomly chosen crew member's first and last name into the message's header values,
 * then activates the outcome.
 */
using Assets.SimpleLocalization;
using Random = UnityEngine.Random;

public class ThreatHintMessageEvent : MessageEventBase
{
    public override void ActivateEvent()
    {
        Crew selectedCrew = SceneReferenceController.SR.crewManager.allCrew[Random.Range(0, SceneReferenceController.SR.crewManager.allCrew.Count)];
        message.messageHeaderTextValuesForInjection = new[] { selectedCrew.crewFirstName, selectedCrew.crewLastName };
        ActivateOutcome();
    }
}
