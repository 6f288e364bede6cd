/*
 * Event base type that adds a threat message to the inherited event data.
 */
using UnityEngine;

public class ThreatEventBase : EventBase
{
    [Header("Threat Event")]
    public MessageObject threatMessage;
}
