/*
 * This event type adds nothing to POIEvent and behaves exactly as its base class.
 */
using UnityEngine;

public class MysteriousFleshDecisionEvent : POIEvent
{

}
