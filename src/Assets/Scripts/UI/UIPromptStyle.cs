/*
 * Recolours an InventoryItem: every image gets entry 0 of the chosen palette and the first text
 * item gets entry 1, so each array needs at least two colours.
 */
using UnityEngine;

public class UIPromptStyle : MonoBehaviour
{
    public Color[] defaultColours;
    public Color[] negativeColours;
    public void SetToDefaultStyle(InventoryItem item)
    {
       for(int i=0;i<item.imagesItems.Count;i++)
        {
            item.imagesItems[i].color = defaultColours[0];
        }
        item.textItems[0].color = defaultColours[1];
    }
    public void SetToNegativeStyle(InventoryItem item)
    {
        for (int i = 0; i < item.imagesItems.Count; i++)
        {
            item.imagesItems[i].color = negativeColours[0];
        }
        item.textItems[0].color = negativeColours[1];
    }
}
