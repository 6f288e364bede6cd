using UnityEngine;

public class SunkenPlaneDecisionEvent : POIEvent
{
}
