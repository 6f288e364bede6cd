/*
 * Outcome that unhides a tech tree item, or grants research data instead when the item is already
 * visible. The configured item is matched to the live tech tree entry by itemID, and with no match
 * nothing happens. The fallback runs only when giveResearchPointsAsBackup is set, and it also
 * relabels this outcome as a research reward.
 */
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;

public class RevealTechTreeItemOutcome : EventOutcome
{
    public TechTreeItem techTreeItem;
    public bool giveResearchPointsAsBackup;
    public int researchPoints;

    public override void TriggerOutcome(string eventName)
    {
        TechTreeItem foundTechTreeItem = SceneReferenceController.SR.techTreeController.allTechTreeItems.FirstOrDefault(x => x.itemID == techTreeItem.itemID);
        if (foundTechTreeItem != null)
        {
            if (foundTechTreeItem.HiddenInTechTree)
            {
                foundTechTreeItem.HiddenInTechTree = false;
            }
            else
            {
                if (giveResearchPointsAsBackup)
                {
                    isResearchOutcome = true;
                    defaultSpriteForMissionRewards = UIStyle.Instance.GetSprite(UISprites.Research);
                    // Zero counts as a reward: 0 uses the positive text, and only negative amounts
                    // such as -5 use the negative one.
                    if (researchPoints >= 0)
                    {
                        outcomeDescription = LocalizationManager.Localize("_ResearchDataMissionReward");
                    }
                    else
                    {
                        outcomeDescription = LocalizationManager.Localize("_ResearchDataNegativeMissionReward");
                    }

                    SceneReferenceController.SR.techTreeController.AddResearchData(researchPoints);
                }
            }
        }
    }
}
