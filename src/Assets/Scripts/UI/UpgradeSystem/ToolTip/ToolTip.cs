/*
 * Holds the data for one tooltip: its id, header, description, icon, optional header amount and a
 * list of ToolTipInfo rows. When an int event arrives, the header amount is refreshed and the
 * change is passed on through an optional callback.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ToolTip
{
    public ToolTipManager.ToolTipID id;
    public string header;
    public string description;
    public List<ToolTipInfo> toolTipinfos;
    public string headerAmount;
    public Action<ToolTip> callback; //When the headers change 

    /// <summary>
    /// This initializer runs before either constructor, so the default sprite stays unless a
    /// non-null icon is passed.
    /// </summary>
    public Sprite icon = UIStyle.Instance.GetSprite(UISprites.Resource);

    public ToolTip(ToolTipManager.ToolTipID _id, string _header, string _description, Sprite _icon = null)
    {
        id = _id;
        header = _header;
        description = _description;
        toolTipinfos = new List<ToolTipInfo>();
        if (_icon != null)
        {
            icon = _icon;
        }
    }

    public ToolTip(ToolTipManager.ToolTipID _id, string _header, string _description, string _headerAmount, Action<ToolTip> _callback = null, Sprite _icon = null)
    {
        id = _id;
        header = _header;
        description = _description;
        headerAmount = _headerAmount;
        toolTipinfos = new List<ToolTipInfo>();


        if (_callback != null)
        {
            callback = _callback;
        }

        if (_icon != null)
        {
            icon = _icon;
        }
    }

    /// <summary>
    /// The signature matches EventHandler&lt;int&gt;, so this can subscribe to an int event. It
    /// stores the value as text and notifies the callback only if one is set.
    /// </summary>
    public void UpdateHeaderAmountText(object sender, int value)
    {
        headerAmount = value.ToString();
        callback?.Invoke(this);
    }

    /// <summary>
    /// Each row drops its own handler subscriptions; the tooltip's own fields are left as they are.
    /// </summary>
    public void DeactivateToolTip()
    {
        for (int i = 0; i < toolTipinfos.Count; i++)
        {
            toolTipinfos[i].Deactivate();
        }
    }
}
