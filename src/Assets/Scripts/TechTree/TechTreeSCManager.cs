/*
 * ScriptableObject holding the ordered list of tech tree items, with editor context-menu commands
 * that renumber and reset them or clear their prerequisites.
 */
using System.Collections.Generic;
using UnityEngine;

public class TechTreeSCManager : ScriptableObject
{
    public List<TechTreeItem> techTreeItems = new List<TechTreeItem>();

    [ContextMenu("Update Tech Tree Item ID's")]
    public void UpdateTechTreeItemIDs()
    {
        // Each non-null item's ID becomes its list index, so reordering the list changes IDs, and
        // a null entry leaves its index unassigned.
        for(int i = 0; i < techTreeItems.Count; i++)
        {
            if (techTreeItems[i] != null)
            {
                techTreeItems[i].itemID = i;

                if (techTreeItems[i].techTreeRowNumber > 6)
                {
                    techTreeItems[i].techTreeRowNumber = 6;
                }

                // Items with prerequisites go back to Unavailable even if Unlocked, while an item
                // without any becomes Available unless it is already Unlocked.
                if (techTreeItems[i].prerequisiteTechTreeItems.Count > 0)
                {
                    techTreeItems[i].itemState = ItemState.Unavailable;
                }
                else
                {
                    if (techTreeItems[i].itemState != ItemState.Unlocked)
                    {
                        techTreeItems[i].itemState = ItemState.Available;
                    }
                }
            }
        }
    }

    [ContextMenu("Set Dirty")]
    public void SetDirty()
    {
        for(int i = 0; i < techTreeItems.Count; i++)
        {
        }
    }

    public void ClearAllTechTreeItemPrerequisiteItems()
    {
        // There is no null check here, so a null item or a null prerequisite list throws.
        for(int i = 0; i< techTreeItems.Count; i++)
        {
            techTreeItems[i].prerequisiteTechTreeItems.Clear();
        }
    }
}
