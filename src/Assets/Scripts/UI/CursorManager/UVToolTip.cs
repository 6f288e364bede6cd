using System.Collections.Generic;
using UnityEngine;

/// <summary>The tooltips shown in UV mode: one panel per tooltip, shown by index.</summary>
public class UVToolTip : MonoBehaviour
{
    public List<GameObject> toolTips = new List<GameObject>();

    public void ActivateToolTip(int index)
    {
        for (int i = 0; i < toolTips.Count; i++)
            if (toolTips[i] != null) toolTips[i].SetActive(i == index);
    }

    public void DeactivateToolTip()
    {
        foreach (GameObject toolTip in toolTips)
            if (toolTip != null) toolTip.SetActive(false);
    }
}
