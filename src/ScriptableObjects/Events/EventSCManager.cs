/*
 * Asset that groups event definitions into lists. When a save is loaded, EventManager searches
 * allEvents by eventID or eventIndex to find the template an event is rebuilt from.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Event Organiser", menuName = "ScriptableObjects/Event Organiser", order = 1)]
public class EventSCManager : ScriptableObject
{
    public List<EventBase> allEvents;
    public List<EventTaskBase> allEventTasks;
    public List<MessageEventBase> messageEvents;
    public List<EventBase> objectiveEvents;
    public List<CrewRelationsEventTrigger> criticalEventTriggers;
    public List<EventOutcome> eventOutcomes;
}
