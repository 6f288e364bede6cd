/*
 * Event base carrying a MessageObject; its activation adds nothing to EventBase.
 */
using System;
using UnityEngine;

[Serializable]
public class MessageEventBase : EventBase
{
    [Header("Message Event Properties")]
    public MessageObject message;

    public override void ActivateEvent()
    {
        base.ActivateEvent();
    }
}
