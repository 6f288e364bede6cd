/*
 * Holds one tooltip row with its text, amount, optional sprite and optional resource attribute.
 * The UpdateAmount overloads take an int or an EventInfo value, store it and pass the parent
 * tooltip and this row to the callback.
 */
using System;
using UnityEngine;

public class ToolTipInfo
{
    public Sprite infoSprite;

    private ToolTip parentToolTip;

    public string text;
    public int amount;

    public EventHandler<int> infoEventHandler;

    public Action<ToolTip, ToolTipInfo> callback;

    /// <summary>
    /// This is null unless the attribute constructor was used.
    /// </summary>
    public ResourceAttributeType? attributeType;

    public ToolTipInfo() { }

    public ToolTipInfo(ToolTip _parentToolTip, string infoText, Action<ToolTip, ToolTipInfo> action)
    {
        parentToolTip = _parentToolTip;
        text = infoText;
        callback = action;
    }

    public ToolTipInfo(ToolTip _parentToolTip, string infoText, ResourceAttributeType attributeType)
    {
        parentToolTip = _parentToolTip;
        text = infoText;
        this.attributeType = attributeType;
    }
    public void SetUpCallback(Action<ToolTip, ToolTipInfo> action)
    {
        callback = action;
    }

    /// <summary>
    /// The callback is invoked without a null check, so it must be set by a constructor or by
    /// SetUpCallback before either overload fires.
    /// </summary>
    public void UpdateAmount(object sender, int value)
    {
        amount = value;
        callback.Invoke(parentToolTip, this);
    }

    public void UpdateAmount(object sender, EventInfo eventInfo)
    {
        amount = eventInfo.valueInt;
        callback.Invoke(parentToolTip, this);
    }

    /// <summary>
    /// Each pass removes one of this row's int UpdateAmount handlers, so repeated subscriptions are
    /// all removed, up to the invocation list's length, and other handlers stay.
    /// </summary>
    public void Deactivate()
    {
        if (infoEventHandler != null)
        {
            foreach (Delegate d in infoEventHandler.GetInvocationList())
            {
                infoEventHandler -= UpdateAmount;
            }
        }
    }
}
