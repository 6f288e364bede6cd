using UnityEngine;

public class SunkenMissileCruiserDecisionEvent : POIEvent
{
}
