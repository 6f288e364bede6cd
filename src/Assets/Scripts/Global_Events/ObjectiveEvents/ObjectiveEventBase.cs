/*
 * Adds nothing to EventBase; the objective classes shown here derive from it as their shared base.
 */
using UnityEngine;


public class ObjectiveEventBase : EventBase
{
}
