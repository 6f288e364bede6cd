/*
 * Builds the research tree from a fixed list of buildings, each with a cost in science points, and
 * collects the items in call order into the tree manager asset. It then links every building
 * prefab to its item. The local Unlock helper derives each item's id, row and starting state from
 * the items made before it. The order of the calls therefore fixes ids and rows, and the building
 * prefabs must exist before this runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The tech tree: one unlock item per building the colony can research, in tiers and categories, with its cost in research data.
public static partial class GameData
{
    public static TechTreeSCManager TechTree;
    public static readonly int[] TierBiomeRequirements = { 0, 1, 3 };

    static void BuildTechTree()
    {
        var items = new List<TechTreeItem>();
        // Returns the new item so that a later call can pass it as a prerequisite, as the research
        // lab does with the generator.
        TechTreeUnlockItem Unlock(BuildingTypesEnum building, TechTreeCategory category, int tier, float cost, params TechTreeItem[] prerequisites)
        {
            // First throws when no prefab has this building type, so every building unlocked here
            // needs a prefab.
            var module = Prefabs.buildings.First(b => b.buildingModule.buildingType == building).buildingModule;
            return Asset<TechTreeUnlockItem>("TechTree" + building, i =>
            {
                i.techTreeItemType = TechTreeItemType.Unlock; i.techTreeCategory = category; i.techTreeTierNum = tier;
                // The id is the count before this item is added, so the calls below get ids 0 to
                // 11 in call order.
                i.itemID = items.Count; i.sciencePointCostToUnlock = cost;
                // The row is the number of earlier items in the same category and tier: in Power
                // tier 0 the power line gets row 0, the light row 1 and the generator row 2.
                i.techTreeRowNumber = items.Count(x => x.techTreeCategory == category && x.techTreeTierNum == tier); i.techTreeColumnNumber = 0;
                // Cost 0 starts unlocked; otherwise any prerequisite makes the item unavailable,
                // so the lab (cost 30, after the generator) starts unavailable and the oxygen
                // generator (cost 20, none) available.
                i.itemState = cost == 0 ? ItemState.Unlocked : prerequisites.Length > 0 ? ItemState.Unavailable : ItemState.Available;
                i.itemName = "_TechTree" + building + "Name"; i.itemShortDescription = "_TechTree" + building + "Short"; i.itemDetailedDescription = "_TechTree" + building + "Description";
                i.buildingType = building; i.buildingCategoryType = module.buildingCategory; i.buildingLocalisationKey = "_Building" + building;
                i.prerequisiteTechTreeItems = prerequisites.ToList();
                i.techTreeUnlock = new TechTreeUnlock[0];
                items.Add(i);
            });
        }
        Unlock(BuildingTypesEnum.LivingQuarters, TechTreeCategory.Population, 0, 0);
        Unlock(BuildingTypesEnum.ConnectingTunnel, TechTreeCategory.LifeSupport, 0, 0);
        Unlock(BuildingTypesEnum.PowerLine, TechTreeCategory.Power, 0, 0);
        Unlock(BuildingTypesEnum.IncandescentLight, TechTreeCategory.Power, 0, 0);
        var generator = Unlock(BuildingTypesEnum.FuelBurningGenerator, TechTreeCategory.Power, 0, 20);
        Unlock(BuildingTypesEnum.OxygenGenerator, TechTreeCategory.LifeSupport, 0, 20);
        Unlock(BuildingTypesEnum.LowQualityFarm, TechTreeCategory.LifeSupport, 0, 20);
        Unlock(BuildingTypesEnum.FoodStockpile, TechTreeCategory.Resources, 0, 15);
        Unlock(BuildingTypesEnum.BasicResearchLab, TechTreeCategory.ResearchGenetics, 1, 30, generator);
        Unlock(BuildingTypesEnum.RatePerDayAttachmentModule, TechTreeCategory.ResearchGenetics, 0, 0);
        Unlock(BuildingTypesEnum.CoolingBuilding, TechTreeCategory.LifeSupport, 0, 20);
        Unlock(BuildingTypesEnum.Elevator, TechTreeCategory.LifeSupport, 0, 0); // unlocked from the start, as the tunnels it ends
        TechTree = Asset<TechTreeSCManager>("TechTreeSCManager", m => m.techTreeItems = items);
        // Every item built above is an unlock item, so the cast holds; a prefab whose type has no
        // item gets null.
        foreach (var p in Prefabs.buildings) p.techTreeItem = items.FirstOrDefault(i => ((TechTreeUnlockItem)i).buildingType == p.buildingModule.buildingType);
    }
}
