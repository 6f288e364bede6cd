/*
 * POIEvent subtype adding no members; all its behaviour comes from POIEvent.
 */
using UnityEngine;

public class DestoryedCentralHubDecisionEvent : POIEvent
{
}
