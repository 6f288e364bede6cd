using UnityEngine;

//Placeholder for new event type
public class CaveSystemDecisionEvent : POIEvent
{

}
