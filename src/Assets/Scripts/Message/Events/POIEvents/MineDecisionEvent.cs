using UnityEngine;

//Placeholder for new event type
public class MineDecisionEvent : POIEvent
{

}
