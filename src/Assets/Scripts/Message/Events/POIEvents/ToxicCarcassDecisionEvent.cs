using UnityEngine;

public class ToxicCarcassDecisionEvent : POIEvent
{
}
