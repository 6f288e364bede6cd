/*
 * Picks a random crew member and a random message from the anytime crew-relations bucket, fills
 * the message's sender text with that crew member's names, delivers it to the menu messaging
 * system, then runs the event outcome.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BasicMessageEvent : MessageEventBase
{
    [Header("Petty Message Event Properties")]
    private int rnd;
    public MessageBucketManager messageBucketManager;
    private MessageBucket selectedMessageBucket;

    public override void ActivateEvent()
    {
        selectedMessageBucket = messageBucketManager.anytimeCrewRelationsMessages;
        // The integer Random.Range excludes its upper bound, so the index stays within 0 to
        // Count-1.
        Crew selectedCrew = SceneReferenceController.SR.crewManager.allCrew[Random.Range(0, SceneReferenceController.SR.crewManager.allCrew.Count)];
        rnd = Random.Range(0, selectedMessageBucket.messages.Count);
        // First and last name are supplied in that order for injection into the sender text.
        selectedMessageBucket.messages[rnd].messageSenderTextValuesForInjection = new[]{ selectedCrew.crewFirstName, selectedCrew.crewLastName };
        SceneReferenceController.SR.menuController.menuControllerMessagingSystem.RecieveMessage(selectedMessageBucket.messages[rnd], null);
        ActivateOutcome();
    }

}
