/*
 * Holds the game-wide upgrade state that tech tree unlock effects write to: per-building-type
 * ModuleUpgrades multipliers, cloning bonuses, per-specialist potency and mutation arrays, and
 * feature flags. GetBuildingModuleUpgrade finds a building type's entry in allModuleUpgrades, so
 * an entry for each type has to exist before effects run; ResetModuleUpgrades builds one per enum
 * value. SaveData and LoadData round-trip this state, and LoadData grows the specialist arrays to
 * the current enum size. The Set… methods push multipliers into buildings already placed, and
 * CheckUpgradeUnlockedAndApply adjusts a value by an unlocked upgrade's multiplier.
 */
using TorsaRex.MenuControllerFiles;
using Genes.Gene;
using SRDebugger.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpgradeController : MonoBehaviour, ISaveable, IInitialise
{
    public List<TechTreeItem> allUpgradeScriptableObjects;

    public TechTreeController techTreeController;

    public PowerManager powerManager;

    public CloningManager cloningManager;

    public SonarTowerManager sonarTowerManager;

    /// <summary>
    /// Starts at 1 as a neutral multiplier; CloningLifespanUpgrade and LoadData overwrite it.
    /// </summary>
    public float maxLifeSpanIncreaseUpgrade = 1f;

    public Dictionary<BuildingTypesEnum, BuildingModuleUpgrades> buildingModuleUpgrades = new Dictionary<BuildingTypesEnum, BuildingModuleUpgrades>();

    public Dictionary<BuildingTypesEnum, BuildingModuleUpgrades> powerGeneratorUpgrades = new Dictionary<BuildingTypesEnum, BuildingModuleUpgrades>();

    /// <summary>
    /// Looked up by building type through GetBuildingModuleUpgrade, so each type needs one entry,
    /// and only the first match is used.
    /// </summary>
    public List<ModuleUpgrades> allModuleUpgrades = new List<ModuleUpgrades>();

    /// <summary>
    /// Overwritten by CloningSlotUpgrade rather than accumulated.
    /// </summary>
    public int additionalSlotUpgrade;

    public float cloningSpeedBonus;

    public bool isUVModeUnlocked;

    public bool isLongRangeScanUnlocked;

    public bool isFlashBangsUnlocked;

    /// <summary>
    /// Both arrays are indexed by the CrewSpecialistType enum value.
    /// </summary>
    public float[] cloningMutationUpgrades;
    public float[] cloningPotencyUpgrades;

    #region SaveData
    [System.Serializable]
    public struct SavableEntityData
    {
        public int additionalSlotUpgrade;
        public float maxLifespanMultiplierUpgrade;
        public List<ModuleUpgrades> moduleUpgrades;
        public bool _isUVModeUnlocked;
        public bool _isLongRangeScanUnlocked;
        public bool _isFlashBangsUnlocked;
        public float[] cloningMutationUpgrades;
        public float[] cloningPotencyUpgrades;
    }

    public object SaveData()
    {
        // The module list and both arrays are assigned by reference, so the returned struct shares
        // those objects with this controller.
        var data = new SavableEntityData
        {

            additionalSlotUpgrade = additionalSlotUpgrade,
            maxLifespanMultiplierUpgrade = maxLifeSpanIncreaseUpgrade,
            moduleUpgrades = allModuleUpgrades,
            _isUVModeUnlocked = isUVModeUnlocked,
            _isLongRangeScanUnlocked = isLongRangeScanUnlocked,
            _isFlashBangsUnlocked = isFlashBangsUnlocked,
            cloningMutationUpgrades = cloningMutationUpgrades,
            cloningPotencyUpgrades = cloningPotencyUpgrades,
        };
        return data;
    }

    public void LoadData(object loadData)
    {
        // The cast throws InvalidCastException unless loadData is a boxed SavableEntityData.
        var data = (SavableEntityData)loadData;
        additionalSlotUpgrade = data.additionalSlotUpgrade;
        maxLifeSpanIncreaseUpgrade = data.maxLifespanMultiplierUpgrade;
        cloningMutationUpgrades = data.cloningMutationUpgrades;
        cloningPotencyUpgrades = data.cloningPotencyUpgrades;
        // Clear empties the old list object before the field is pointed at the loaded list.
        allModuleUpgrades.Clear();
        allModuleUpgrades = data.moduleUpgrades;
        isUVModeUnlocked = data._isUVModeUnlocked;
        isLongRangeScanUnlocked = data._isLongRangeScanUnlocked;
        isFlashBangsUnlocked = data._isFlashBangsUnlocked;
        // A save with fewer specialist types than the enum now has is padded, for example from
        // length 3 to 5, with the new slots set to 0 and the old values kept.
        if (cloningPotencyUpgrades.Length < Enum.GetNames(typeof(CrewSpecialistType)).Length)
        {
            Array.Resize(ref cloningPotencyUpgrades, Enum.GetNames(typeof(CrewSpecialistType)).Length);
        }
        if (cloningMutationUpgrades.Length < Enum.GetNames(typeof(CrewSpecialistType)).Length)
        {
            Array.Resize(ref cloningMutationUpgrades, Enum.GetNames(typeof(CrewSpecialistType)).Length);
        }
    }
    #endregion

    public void Initialise(bool isLoaded)
    {

        return;
    }
    #region Upgrade Management
    [ContextMenu("Reset Module Upgrades")]
    public void ResetModuleUpgrades()
    {
        allModuleUpgrades.Clear();
        // Casting the loop index to the enum gives one entry per value only when the enum's values
        // run 0 to count-1 without gaps.
        for (int i = 0; i < Enum.GetNames(typeof(BuildingTypesEnum)).Length; i++)
        {
            var temp = new ModuleUpgrades();
            temp.BuildingTypesEnum = (BuildingTypesEnum)i;
            allModuleUpgrades.Add(temp);
        }
    }
    #endregion

    /// <summary>
    /// An index past the end returns 0: with 5 slots, index 2 returns its stored value and index 7
    /// returns 0.
    /// </summary>
    public float GetPotencyUpgradeValue(CrewSpecialistType type)
    {
        int typeIndex = (int)type;
        if (typeIndex < cloningPotencyUpgrades.Length)
        {
            return cloningPotencyUpgrades[typeIndex];
        }
        else
        {
            return 0;
        }
    }



    public void ExampleUpgrade()
    {
        // Sets the steam generator's max power output multiplier to 2, replacing any earlier
        // value.
        GetBuildingModuleUpgrade(BuildingTypesEnum.SteamGenerator).PowerGeneratorUpgrades.maxPowerOutputMult = 2;
    }

    public ModuleUpgrades GetBuildingModuleUpgrade(BuildingTypesEnum buildingTypesEnum)
    {
        // Returns null when no entry matches, and the unlock effects dereference the result
        // directly, so a missing type throws NullReferenceException.
        return allModuleUpgrades.FirstOrDefault(x => x.BuildingTypesEnum == buildingTypesEnum);
    }

    #region Module Upgrades
    /// <summary>
    /// One building type's multiplier groups; each group's fields start at a neutral 1 apart from
    /// the depleted production multiplier.
    /// </summary>
    [Serializable]
    public class ModuleUpgrades
    {
        public BuildingTypesEnum BuildingTypesEnum;
        public BuildingModuleUpgrades BuildingModuleUpgrades;
        public PowerGeneratorUpgrades PowerGeneratorUpgrades;
        public OxygenGeneratorUpgrades oxygenGeneratorUpgrades;
        public ResourceProductionUpgrades resourceProductionUpgrades;

    }


    /// <summary>
    /// Requirement multipliers that OxygenRequirementUpgrade and PowerRequirementUpgrade overwrite.
    /// </summary>
    [Serializable]
    public class BuildingModuleUpgrades
    {
        public float powerRequiredMult = 1f;
        public float oxygenMult = 1f;
    }

    /// <summary>
    /// Output and fuel multipliers that MaxPowerOutputUpgrade and FuelUsageUpgrade add to.
    /// </summary>
    [Serializable]
    public class PowerGeneratorUpgrades
    {
        public float maxPowerOutputMult = 1f;
        public float fuelUsageMult = 1f;
    }

    [Serializable]
    public class OxygenGeneratorUpgrades
    {
        public float oxygenOutputMult = 1f;
    }

    /// <summary>
    /// Production multipliers with the depleted one held in the 2–4 range.
    /// </summary>
    [Serializable]
    public class ResourceProductionUpgrades
    {
        private float resourceProductionOutputMult = 1f;
        /// <summary>
        /// The default of 4 is the top of the range the property enforces.
        /// </summary>
        private float resourceDepletedProductionMult = 4f;

        public float ResourceProductionOutputMult
        {
            get { return resourceProductionOutputMult; }
            set { resourceProductionOutputMult = value; }
        }

        public float ResourceDepletedProductionMult
        {
            get {
                // Clamping on read as well as on write keeps the result in 2–4: setting 1.5 stores
                // 2, and setting 5 stores 4.
                return Mathf.Clamp(resourceDepletedProductionMult, 2, 4); }
            set { resourceDepletedProductionMult = Mathf.Clamp(value, 2, 4); }
        }
    }

    /// <summary>
    /// Applies a multiplier to buildings of one type that are already placed; buildings placed
    /// later are not changed by this call.
    /// </summary>
    public void SetAllCurrentPlacedBuildingUpgrades(BuildingTypesEnum buildingType, float multiplier, int ID)
    {
        List<BuildingModule> allBuildingModulesFromType = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == buildingType).ToList();
        if (buildingType == BuildingTypesEnum.SteamGenerator)
        {
            // Steam generators change the shared type-wide multiplier instead of each building, so
            // it compounds: 1 × 1.5 gives 1.5, and a second call gives 2.25.
            allModuleUpgrades.FirstOrDefault(x => x.BuildingTypesEnum == BuildingTypesEnum.SteamGenerator).PowerGeneratorUpgrades.maxPowerOutputMult *= multiplier;
        }
        else if (buildingType == BuildingTypesEnum.OxygenGenerator)
        {
            for (int i = 0; i < allBuildingModulesFromType.Count; i++)
            {
                // Oxygen generators have each placed module's MaxOxygenOutput scaled directly.
                allBuildingModulesFromType[i].oxygenGeneratorModule.MaxOxygenOutput *= multiplier;
            }
        }
        else if (buildingType == BuildingTypesEnum.BasicResearchLab)
        {
            for (int i = 0; i < allBuildingModulesFromType.Count; i++)
            {
                allBuildingModulesFromType[i].researchModule.maxSciencePerDay *= multiplier;
            }
        }  else if (buildingType == BuildingTypesEnum.SonarTower)
        {
            {
                // For sonar towers only IDs 36 and 37 act, and both make the same
                // UpgradeSonarTowers(100, 1) call; the multiplier is not used.
                if (ID == 36)
                {
                    sonarTowerManager.UpgradeSonarTowers(100, 1);
                }
                else if (ID == 37)
                {
                    sonarTowerManager.UpgradeSonarTowers(100, 1);
                }
            }
        }
    }

    /// <summary>
    /// Only alloy furnaces are changed; any other type leaves every building as it is.
    /// </summary>
    public void SetAllPlacedProductionBuildingUpgrades(BuildingTypesEnum buildingType, float multiplier)
    {
        List<BuildingModule> allBuildingModulesFromType = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == buildingType).ToList();
        if (buildingType == BuildingTypesEnum.AlloyFurnace)
        {
            for (int i = 0; i < allBuildingModulesFromType.Count; i++)
            {
                // The multiplier is truncated before subtracting: 2.7 becomes 2, so an input cost
                // of 10 drops to 8.
                allBuildingModulesFromType[i].productionModule.inputCost -= (int)multiplier;
            }
        }
    }

    /// <summary>
    /// Looks up the upgrade item by ID and changes cloning manager values for IDs 40, 43 and 44,
    /// doing nothing for other IDs.
    /// </summary>
    public void SetAllPlacedCloningLabUpgrades(int ID, float multiplier)
    {
        List<BuildingModule> allBuildingModulesFromType = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.CloningLab).ToList();
        // The cast throws InvalidCastException if the match is not a TechTreeUpgradeItem, and
        // foundItem is null when no item matches, which makes the next line throw.
        TechTreeUpgradeItem foundItem = (TechTreeUpgradeItem)techTreeController.allTechTreeItems.FirstOrDefault(x => x.techTreeItemType == TechTreeItemType.Upgrade && x.itemID == ID);
        {
            if (foundItem.itemID == 40)
            {
                // ID 40 compounds, multiplying the genome removal cost on every call.
                cloningManager.removeGenomeCost *= multiplier;
            }
            else if (foundItem.itemID == 43 || foundItem.itemID == 44)
            {
                // IDs 43 and 44 overwrite the instability multiplier, so the last call wins.
                cloningManager.geneticInstabilityMultiplier = multiplier;
            }
        }
    }

    /// <summary>
    /// Returns value unchanged unless the upgrade with this ID is unlocked.
    /// </summary>
    public float CheckUpgradeUnlockedAndApply(float value, int ID)
    {
        if (techTreeController.isUpgradeUnlocked(ID))
        {
            float t = techTreeController.GetUpgradeMultiplier(ID);
            TechTreeUpgradeItem foundItem = (TechTreeUpgradeItem)techTreeController.allTechTreeItems.FirstOrDefault(x => x.techTreeItemType == TechTreeItemType.Upgrade && x.itemID == ID);
            // Worked example with value 10 and multiplier 2.5: Capacity adds the truncated 2 to
            // give 12, or subtracts it for alloy furnaces to give 8, while Percentage multiplies
            // to give 25.
            if (foundItem.techTreeUpgradeCategory == TechTreeUpgradeCategory.Capacity)
            {
                if (foundItem.buildingToUpgrade == BuildingTypesEnum.AlloyFurnace)
                {
                    value -= (int)t;
                }
                else
                {
                    value += (int)t;
                }
            }
            else if (foundItem.techTreeUpgradeCategory == TechTreeUpgradeCategory.Percentage)
            {
                value *= t;
            }
        }

        // Categories other than Capacity and Percentage also return value unchanged.
        return value;
    }
    #endregion
}
