using UnityEngine;

public class ShipWreckDecisionEvent : POIEvent
{
}
