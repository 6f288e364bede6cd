using System.Linq;
using UnityEngine;
using Xunit;

public class ResearchTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    // The research and genetics column of the tech tree, in the order it shows them.
    const int Lab = 0, Trap = 1, Genetics = 4, LabUpgrade = 5;

    static TechTreeItem Item(string name) => SR.techTreeController.allTechTreeItems.First(i => i.name.StartsWith("TechTree" + name));

    [Fact]
    public void TheTechTreeSpendsResearchDataOnAnItemAndUnlocksWhatItHoldsOrRefusesIt()
    {
        Play.Start();
        Play.NewGame();
        var tree = SR.techTreeController;
        Assert.Equal(60, tree.TotalResearchData);
        Assert.False(tree.isBuildingUnlocked(BuildingTypesEnum.GenomeHunter));
        Assert.False(tree.isBuildingUnlocked(BuildingTypesEnum.CloningLab));

        // Research and genetics: the fauna trap (a building unlock), then genetics (its BuildingUnlock opens the cloning lab).
        Play.Type("call MenuControllerFullscreenMenus.OpenFullScreenPanels 1", "wait 0.5", "call MenuControllerTechTree.OnClickCategory 1", "wait 0.5");
        Play.Type($"call TechTreeUIObject[{Trap}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.True(tree.isBuildingUnlocked(BuildingTypesEnum.GenomeHunter));
        Assert.Equal(ItemState.Unlocked, Item("GenomeHunter").itemState);
        Assert.Equal(50, tree.TotalResearchData);
        Play.Type("call MenuControllerTechTree.StartResearch", "wait 0.5"); // already unlocked: refused, nothing spent
        Assert.Equal(50, tree.TotalResearchData);
        Play.Type($"call TechTreeUIObject[{Genetics}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.True(tree.isBuildingUnlocked(BuildingTypesEnum.CloningLab));
        Assert.Equal(20, tree.TotalResearchData);
        // The lab needs the generator first: not researched, nothing spent; the lab upgrade costs more than is left: refused.
        Play.Type($"call TechTreeUIObject[{Lab}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.Equal(ItemState.Unavailable, Item("BasicResearchLab").itemState);
        Play.Type($"call TechTreeUIObject[{LabUpgrade}].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.Equal(ItemState.Available, Item("LabEfficiency").itemState);
        Assert.Equal(20, tree.TotalResearchData);

        // Exploration: flash bangs.
        Play.Type("call MenuControllerTechTree.OnClickCategory 4", "wait 0.5", "call TechTreeUIObject[0].ActivateSelected true", "call MenuControllerTechTree.StartResearch", "wait 0.5");
        Assert.True(SR.upgradeController.isFlashBangsUnlocked);
        Assert.Equal(0, tree.TotalResearchData);

        // The second tier.
        Play.Type("call MenuControllerTechTree.OpenUnlockTierPanel 1", "call MenuControllerTechTree.UnlockTechTreeTier", "wait 0.5");
        Assert.Equal(1, tree.currentUnlockedTier);
        Assert.True(SR.menuController.menuControllerTechTree.tierGroupInfos[1].TierUnlocked);
    }
}
