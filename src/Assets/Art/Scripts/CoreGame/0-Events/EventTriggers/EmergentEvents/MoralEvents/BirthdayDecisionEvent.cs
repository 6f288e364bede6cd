/*
 * Emergent event that is eligible only while the crew count is at least minNumberOfCrewForEvent.
 * On activation it picks a random crew member and fills the message body with their first name,
 * last name and requestedNumberOfFood.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BirthdayDecisionEvent", menuName = "ScriptableObjects/Events/Emergent_Events/MiscEvents/BirthdayDecisionEvent")]
public class BirthdayDecisionEvent : EmergentEvent
{
    [Header("Event Specific Properties")]
    [SerializeField] int requestedNumberOfFood;

    [SerializeField] int minNumberOfCrewForEvent = 12;

    public override bool EventSpecificConditionsMet()
    {
        if (SceneReferenceController.SR.crewManager.allCrew.Count >= minNumberOfCrewForEvent) { return true; }
        return false;
    }

    public override void ActivateEvent()
    {
        // The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
        // Count-1; with 12 crew it is 0 to 11.
        Crew birthdayChild = SceneReferenceController.SR.crewManager.allCrew[Random.Range(0, SceneReferenceController.SR.crewManager.allCrew.Count)];
        
        //Inject dynamic text into the event
        eventActivateMessage.messageBodyTextValuesForInjection = new string[] {birthdayChild.crewFirstName, birthdayChild.crewLastName, requestedNumberOfFood.ToString() };
    }
}
