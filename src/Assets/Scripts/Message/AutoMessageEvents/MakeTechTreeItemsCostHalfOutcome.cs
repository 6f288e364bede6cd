/*
 * For each configured item, looks up the live tech tree entry with the same itemID and sets its
 * breakthroughApplied flag; configured items with no matching entry are skipped.
 */
using System.Collections.Generic;
using System.Linq;

public class MakeTechTreeItemsCostHalfOutcome : EventOutcome
{
    public List<TechTreeItem> toMakeFree = new List<TechTreeItem>();

    public override void TriggerOutcome(string eventName)
    {
        foreach (TechTreeItem techTreeItem in toMakeFree)
        {
            TechTreeItem itemToUpdate = SceneReferenceController.SR.techTreeController.allTechTreeItems.FirstOrDefault(x=>x.itemID == techTreeItem.itemID);
            if (itemToUpdate == null) continue;
            itemToUpdate.breakthroughApplied = true;
        }
    }
}
