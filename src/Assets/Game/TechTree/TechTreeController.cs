/*
 * Keeps a colony's research points and the live state of every tech tree item, and answers whether
 * buildings and upgrades are unlocked. On a new game, Initialise builds items from
 * techTreeSCManager templates through CreateTechTreeItems, PopulateTechTreeLists and
 * CreateTechTree. On a loaded game, LoadData must already have rebuilt allTechTreeItems, because
 * Initialise then only runs CreateTechTree to link UI. ResearchTechnology marks an item Unlocked,
 * runs its unlock actions and TechnologyUnlockedEffect, then UpdateTechTree promotes items whose
 * prerequisites are now met and syncs building selection locks. Tiers open when the discovered
 * biome count reaches tierBiomeRequirements, both at start and on each biome discovery event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Implements ISaveable through SaveData/LoadData and IInitialise through Initialise; most UI and
/// audio work goes through SceneReferenceController.SR, so those references must exist before any
/// method here runs.
/// </summary>
public class TechTreeController : MonoBehaviour, ISaveable, IInitialise
{
    [Header("General References")] public ResourceManager resourceManager;
    public CrewManager crewManager;
    public PrefabManager prefabManager;
    public UpgradeController upgradeController;
    public SubmarineUpgradeController submarineUpgradeManager;

    #region Delegates and Notify

    /// <summary>
    /// Raised with the per-day research truncated to int; the ResearchDataEarnedPerDay setter
    /// raises it and then calls UpdateResearchDataUI, which raises it again, so subscribers see two
    /// calls per assignment.
    /// </summary>
    public System.EventHandler<int> CalculateSciencePerDay;

    #endregion

    /// <summary>
    /// Backing store for TotalResearchData and the value SaveData writes; assigning it directly
    /// skips the zero clamp and the UI refresh.
    /// </summary>
    public float totalSciencePoints;

    [Header("Science Points")] [SerializeField]
    private float startingSciencePoints = 30;
    private float researchDataEarnedPerDay;

    /// <summary>
    /// The setter clamps negatives to zero and refreshes the UI on every write, e.g. at 10 points,
    /// TotalResearchData += -15 stores 0, not -5.
    /// </summary>
    public float TotalResearchData
    {
        get => totalSciencePoints;
        set
        {
            if (value <= 0)
                totalSciencePoints = 0;
            else
                totalSciencePoints = value;
            UpdateResearchDataUI();
        }
    }

    /// <summary>
    /// Clamped like TotalResearchData; a sum of 7.8 is stored as 7.8 but reported to
    /// CalculateSciencePerDay as 7.
    /// </summary>
    public float ResearchDataEarnedPerDay
    {
        get => researchDataEarnedPerDay;
        set
        {
            if (value <= 0)
                researchDataEarnedPerDay = 0;
            else
                researchDataEarnedPerDay = value;
            CalculateSciencePerDay?.Invoke(this, (int)ResearchDataEarnedPerDay);
            UpdateResearchDataUI();
        }
    }

    [Header("Tech Tree Settings")] public bool isTechTreeAvailable = false;
    public int currentItemInResearchProgressID;

    #region Public

    /// <summary>
    /// The order matters: items must exist before the tier and category lists are filtered from
    /// them, and before CreateTechTree links their UI.
    /// </summary>
    public void TechTreeSetup()
    {
        CreateTechTreeItems();
        PopulateTechTreeLists();
        CreateTechTree();
    }

    public void CreateTechTreeItems()
    {
        allTechTreeItems = new List<TechTreeItem>();
        allTechTreeUnlockItems = new List<TechTreeUnlockItem>();

        for (int i = 0; i < techTreeSCManager.techTreeItems.Count; i++)
        {
            // Empty template slots are skipped, so allTechTreeItems can be shorter than the
            // template list.
            if (techTreeSCManager.techTreeItems[i] == null)
                continue;

            CreateTechTreeItem(techTreeSCManager.techTreeItems[i]);
        }
    }

    private void CreateTechTreeItem(TechTreeItem techTreeItem)
    {
        // The casts need each template's runtime class to match its type tag, or they throw
        // InvalidCastException; a template whose type is none of the three values is not added at
        // all.
        if (techTreeItem.techTreeItemType == TechTreeItemType.Unlock)
        {
            {
                TechTreeUnlockItem newItem = (TechTreeUnlockItem)BTBUtilities.CreateCopyScriptableObject(techTreeItem);
                AddTechTreeItemToLists(newItem);
            }
        }

        else if (techTreeItem.techTreeItemType == TechTreeItemType.Upgrade)
        {
            TechTreeUpgradeItem newItem = (TechTreeUpgradeItem)BTBUtilities.CreateCopyScriptableObject(techTreeItem);
            AddTechTreeItemToLists(newItem);
        }

        else if (techTreeItem.techTreeItemType == TechTreeItemType.Default)
        {
            TechTreeItem newItem = BTBUtilities.CreateCopyScriptableObject(techTreeItem);
            AddTechTreeItemToLists(newItem);
        }
    }

    /// <summary>
    /// Appends the item's state as it is at this moment, so allTechTreeItemStates lines up with
    /// allTechTreeItems only in the order items were added.
    /// </summary>
    public void AddTechTreeItemToLists(TechTreeItem item)
    {
        allTechTreeItems.Add(item);
        allTechTreeItemStates.Add(item.itemState);

        // Unlock items are also listed separately, because isBuildingUnlocked searches them by
        // building type.
        if (item.techTreeItemType == TechTreeItemType.Unlock)
        {
            TechTreeUnlockItem unlockItem = (TechTreeUnlockItem)item;
            allTechTreeUnlockItems.Add(unlockItem);
        }
    }

    public void Initialise(bool isLoaded)
    {
        if (SceneReferenceController.SR.gameController.loadedFromSaveFile == false)
        {
            // Assigned through the property, so a negative scenario value starts the game at 0.
            TotalResearchData = Game.current.scenarioSettings.researchData;
        }

        #region Start Tech Tree System

        if (SceneReferenceController.SR.gameController.loadedFromSaveFile == true)
        {
            // LoadData has already filled the item lists from the save, so only the UI links and
            // the state refresh remain.
            CreateTechTree();
        }

        else
        {
            StartNewGame();
        }

        #endregion

        if (unlockAllBuildings)
        {
            UnlockAllTechTreeItems();
        }

        // After this, each biome discovery tries to open at most one further tier.
        SceneReferenceController.SR.biomeController.OnDiscoverNewBiome += CheckNewTierUnlock;

        // Catches up on tiers whose biome requirement is already met; each success raises
        // currentUnlockedTier, and the loop stops at the first failure. With tierBiomeRequirements
        // {0, 2, 4}, four discovered biomes and tier 0, the first pass opens tier 1 and the second
        // opens tier 2.
        for (int i = currentUnlockedTier; i < allTiers.Count() - 1; i++)
        {
            bool isNewTierUnlocked = CheckNewTierUnlock();
            if (!isNewTierUnlocked) break;
        }
    }

    /// <summary>
    /// Event handler overload; it discards the sender and biome and runs the same check.
    /// </summary>
    private void CheckNewTierUnlock(object sender, Biome biome)
    {
        CheckNewTierUnlock();
    }

    /// <summary>
    /// Looks only at the single next tier. With a requirements array of length 3 and
    /// currentUnlockedTier 2, the check 3 &gt; 2 ends it; at tier 1 it compares DiscoveredBiomes
    /// against tierBiomeRequirements[2].
    /// </summary>
    private bool CheckNewTierUnlock()
    {
        if (currentUnlockedTier + 1 > tierBiomeRequirements.Length - 1)
        {
            // no more tiers.
            return false;
        }

        if (SceneReferenceController.SR.biomeController.DiscoveredBiomes >=
            tierBiomeRequirements[currentUnlockedTier + 1])
        {
            UnlockTechTreeTier(currentUnlockedTier + 1);
            return true;
        }

        return false;
    }

    private void StartNewGame()
    {
        TechTreeSetup();
    }

    /// <summary>
    /// Runs after every research total change; besides the text, it makes the tech tree menu
    /// re-evaluate its tier display.
    /// </summary>
    public void UpdateResearchDataUI()
    {
        CalculateSciencePerDay?.Invoke(this, (int)ResearchDataEarnedPerDay);
        SceneReferenceController.SR.menuController.menuControllerTechTree.currentSciencePointCountText.text =
            TotalResearchData.ToString();
        SceneReferenceController.SR.menuController.menuControllerTechTree.CheckTechTreeTiers();
    }

    //sums the current science output of every building module that has a research module
    public void CalculateResearchDataEarnedPerDay()
    {
        var totalSciencePerDay = 0.0f;

        // The filter relies on the research module type's implicit bool conversion, keeping only
        // modules that have one.
        List<BuildingModule> allScienceBuildings = SceneReferenceController.SR.buildingManager.buildingModules
            .Where(x => x.researchModule).ToList();


        for (int i = 0; i < allScienceBuildings.Count; i++)
        {
            totalSciencePerDay += allScienceBuildings[i].researchModule.CurrentScienceOutput;
        }

        // Assigned through the property so the clamp, the event and the UI refresh all happen.
        ResearchDataEarnedPerDay = totalSciencePerDay;
    }

    /// <summary>
    /// Same sum as CalculateResearchDataEarnedPerDay, but it is returned without storing it or
    /// raising events.
    /// </summary>
    public float CalculateSciencePointsPerDay()
    {
        var totalSciencePerDay = 0.0f;

        List<BuildingModule> allScienceBuildings = SceneReferenceController.SR.buildingManager.buildingModules
            .Where(x => x.researchModule).ToList();


        for (int i = 0; i < allScienceBuildings.Count; i++)
        {
            totalSciencePerDay += allScienceBuildings[i].researchModule.CurrentScienceOutput;
        }

        return totalSciencePerDay;
    }

    public void GenerateDailyScience()
    {
        var sciencePerDay = CalculateSciencePointsPerDay();

        // The cast truncates, e.g. 12.9 adds 12; a daily output below 1 becomes 0 and
        // AddResearchData does nothing.
        AddResearchData((int)sciencePerDay);
    }

    /// <summary>
    /// A zero value returns early, so no floating number is shown; negative values go through and
    /// are clamped at 0 by the property, while the floating number still shows the raw value.
    /// </summary>
    public void AddResearchData(int value)
    {
        if (value == 0) return;

        TotalResearchData += value;
        SceneReferenceController.SR.menuController.menuControllerTechTree.currentSciencePointCountText.text =
            TotalResearchData.ToString();

        SceneReferenceController.SR.menuController.menuControllerHUD.sciencePointsUIItem.RequestFloatingNumber(value);
        SceneReferenceController.SR.menuController.menuControllerHUD.sciencePointsUIItem.ActivateFloatingNumber(value);
    }

    public void PopulateTechTreeLists()
    {
        // Get Tiers
        tier1Items = allTechTreeItems.Where(x => x.techTreeTierNum == 1).ToList();
        // Items are grouped by techTreeTierNum 1 to 3 only; an item with any other tier number is
        // in no tier list.
        tier2Items = allTechTreeItems.Where(x => x.techTreeTierNum == 2).ToList();
        tier3Items = allTechTreeItems.Where(x => x.techTreeTierNum == 3).ToList();

        // allTiers index 0 holds tier 1; Initialise uses its count to bound the tier catch-up
        // loop.
        allTiers.Add(tier1Items);
        allTiers.Add(tier2Items);
        allTiers.Add(tier3Items);

        // Index i of tierRequiredResearchList holds the requirement for tier i + 1, six entries
        // against three item tiers.
        tierRequiredResearchList.Add(tier1RequiredResearch);
        tierRequiredResearchList.Add(tier2RequiredResearch);
        tierRequiredResearchList.Add(tier3RequiredResearch);
        tierRequiredResearchList.Add(tier4RequiredResearch);
        tierRequiredResearchList.Add(tier5RequiredResearch);
        tierRequiredResearchList.Add(tier6RequiredResearch);


        // Get Categories
        category1Items = allTechTreeItems.Where(x => x.techTreeCategory == TechTreeCategory.Population).ToList();
        // allCategories follows this fixed order: Population, ResearchGenetics, LifeSupport,
        // Power, Exploration, Resources.
        category2Items = allTechTreeItems.Where(x => x.techTreeCategory == TechTreeCategory.ResearchGenetics).ToList();
        category3Items = allTechTreeItems.Where(x => x.techTreeCategory == TechTreeCategory.LifeSupport).ToList();
        category4Items = allTechTreeItems.Where(x => x.techTreeCategory == TechTreeCategory.Power).ToList();
        category5Items = allTechTreeItems.Where(x => x.techTreeCategory == TechTreeCategory.Exploration).ToList();
        category6Items = allTechTreeItems.Where(x => x.techTreeCategory == TechTreeCategory.Resources).ToList();

        allCategories.Add(category1Items);
        allCategories.Add(category2Items);
        allCategories.Add(category3Items);
        allCategories.Add(category4Items);
        allCategories.Add(category5Items);
        allCategories.Add(category6Items);
    }

    /// <summary>
    /// Links each Unlock item, and each BuildingUnlock inside other items, to the generated
    /// building selection entry with the same buildingType; FirstOrDefault leaves null when there
    /// is none, which UpdateBuildingSelectionLockState later logs as an error.
    /// </summary>
    public void CreateTechTree()
    {
        SceneReferenceController.SR.menuController.menuControllerTechTree.SpawnUIItems(TechTreeCategory
            .LifeSupport);

        for (int i = 0; i < allTechTreeItems.Count; i++)
        {
            if (allTechTreeItems[i].techTreeItemType == TechTreeItemType.Unlock)
            {
                TechTreeUnlockItem item = (TechTreeUnlockItem)allTechTreeItems[i];
                item.buildingSelectionUIObject =
                    SceneReferenceController.SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList
                        .FirstOrDefault(x => x.buildingType == item.buildingType);
            }

            else
            {
                for (int j = 0; j < allTechTreeItems[i].techTreeUnlock.Length; j++)
                {
                    // Other unlock kinds give null here and are left as they are.
                    BuildingUnlock buildingUnlock = allTechTreeItems[i].techTreeUnlock[j] as BuildingUnlock;
                    if (buildingUnlock != null)
                    {
                        buildingUnlock.buildingSelectionUIObject =
                            SceneReferenceController.SR.menuController.menuGenerator
                                .generatedBuildingSelectionBehaviourList.FirstOrDefault(x =>
                                    x.buildingType == buildingUnlock.buildingType);
                    }
                }
            }
        }

        // Unlock first tier
        SceneReferenceController.SR.menuController.menuControllerTechTree.tierGroupInfos[0].TierUnlocked = true;

        // Must follow the tier 0 flag, because ItemIsAvailable reads it; before that no item can
        // become Available.
        UpdateTechTree();
    }

    public void LoadLuaTechTreeItems()
    {
    }

    /// <summary>
    /// For each prerequisite, in prerequisite order, collects every live item with that itemID; a
    /// missing ID adds nothing, and repeated IDs add repeated entries.
    /// </summary>
    public List<TechTreeItem> GetPreviousItems(TechTreeItem currentItem)
    {
        List<TechTreeItem> listTechTreeItems = new List<TechTreeItem>();
        int i = 0;
        while (i < currentItem.prerequisiteTechTreeItems.Count)
        {
            listTechTreeItems.AddRange(allTechTreeItems.Where(x =>
                x.itemID == currentItem.prerequisiteTechTreeItems[i].itemID).ToList());
            i++;
        }

        return listTechTreeItems;
    }

    /// <summary>
    /// Only promotes Unavailable to Available and never demotes. Promotion needs prerequisites that
    /// are Unlocked, not just Available, so one pass in list order is enough. For B requiring A:
    /// while A is Available, B stays hidden; after ResearchTechnology(A), this pass makes B
    /// Available. Items without a UI object still change state, but their UI and building locks are
    /// not touched.
    /// </summary>
    public void UpdateTechTree()
    {
        for (int i = 0; i < allTechTreeItems.Count; i++)
        {
            if (allTechTreeItems[i].itemState == ItemState.Unavailable)
            {
                if (ItemIsAvailable(i) == true && ItemPreRequisitesComplete(allTechTreeItems[i]) == true)
                {
                    allTechTreeItems[i].itemState = ItemState.Available;

                    if (allTechTreeItems[i].techTreeUIObjectRef != null)
                    {
                        allTechTreeItems[i].techTreeUIObjectRef.ActivateAvailableUI();
                        UpdateBuildingSelectionLockState(allTechTreeItems[i]);
                    }
                }

                else
                {
                    if (allTechTreeItems[i].techTreeUIObjectRef != null)
                    {
                        allTechTreeItems[i].techTreeUIObjectRef.ActivateHiddenUI();
                        UpdateBuildingSelectionLockState(allTechTreeItems[i]);
                    }
                }
            }

            else if (allTechTreeItems[i].itemState == ItemState.Unlocked)
            {
                // activate unlocked UI

                if (allTechTreeItems[i].techTreeUIObjectRef != null)
                {
                    allTechTreeItems[i].techTreeUIObjectRef.ActivateUnlockedUI();
                    UpdateBuildingSelectionLockState(allTechTreeItems[i]);
                }
            }

            else if (allTechTreeItems[i].itemState == ItemState.Available)
            {
                if (allTechTreeItems[i].techTreeUIObjectRef != null)
                {
                    allTechTreeItems[i].techTreeUIObjectRef.ActivateAvailableUI();
                    UpdateBuildingSelectionLockState(allTechTreeItems[i]);
                }
            }
        }
    }

    /// <summary>
    /// Only Unlock items affect building selection; any state other than Unlocked locks the
    /// building, and Unlocked unlocks it and registers its building type with the building menu.
    /// </summary>
    private void UpdateBuildingSelectionLockState(TechTreeItem item)
    {
        // Building selection locks need to match the tech tree item STATE, all unavailable tech tree items become LOCKED.

        if (item.techTreeItemType == TechTreeItemType.Unlock)
        {
            TechTreeUnlockItem unlockCheck = (TechTreeUnlockItem)item;

            if (item.itemState == ItemState.Unavailable && unlockCheck.buildingSelectionUIObject != null)
            {
                unlockCheck.buildingSelectionUIObject.ActivateLocked();
            }

            // --- lock unless the item is UNLOCKED
            if (item.itemState != ItemState.Unlocked)
            {
                if (unlockCheck.buildingSelectionUIObject != null)
                {
                    unlockCheck.buildingSelectionUIObject.ActivateLocked();
                }
                else
                {
                    Debug.LogError("No buildingSelectionUIObject found for: " + unlockCheck + "Tech Tree Item");
                }
            }

            else
            {
                if (unlockCheck.buildingSelectionUIObject != null)
                {
                    unlockCheck.buildingSelectionUIObject.ActivateUnLocked();

                    // The Contains check keeps each building type in the menu list once, however
                    // often the tree refreshes.
                    if (!SceneReferenceController.SR.menuController.menuControllerBuilding.buildingTypes.Contains(
                            unlockCheck.buildingSelectionUIObject.buildingType))
                    {
                        SceneReferenceController.SR.menuController.menuControllerBuilding.buildingTypes.Add(
                            unlockCheck.buildingSelectionUIObject.buildingType);
                    }
                }
                else
                {
                    Debug.LogError("No buildingSelectionUIObject found for: " + unlockCheck + "Tech Tree Item");
                }
            }
        }
    }

    #endregion

    #region Private

    /// <summary>
    /// The result depends only on whether tier group 0 is unlocked, so it is the same for every
    /// index.
    /// </summary>
    private bool ItemIsAvailable(int index)
    {
        if (SceneReferenceController.SR.menuController.menuControllerTechTree.tierGroupInfos[0].TierUnlocked == true) // 1st tier for all
            return true;

        return false;
    }

    /// <summary>
    /// Each prerequisite is looked up by itemID in the live list, so its state is read from the
    /// item this controller holds and not from the referenced object. A missing ID or any
    /// prerequisite not yet Unlocked fails the check, and an empty prerequisite list passes.
    /// </summary>
    private bool ItemPreRequisitesComplete(TechTreeItem currentItem)
    {
        int i = 0;

        while (i < currentItem.prerequisiteTechTreeItems.Count)
        {
            TechTreeItem tempItem = allTechTreeItems.FirstOrDefault(x =>
                x.itemID == currentItem.prerequisiteTechTreeItems[i].itemID);

            if (tempItem == null)
            {
                return false;
            }

            if (tempItem.itemState != ItemState.Unlocked)
            {
                return false;
            }

            i++;
        }

        return true;
    }


    #endregion

    #region Public UI Functions

    /// <summary>
    /// Unknown IDs are ignored. The steps run in order: state, achievement stat, each unlock
    /// action's OnUnlock, upgrade effects, description panel, audio, the unlockedNewItem event,
    /// then the refresh.
    /// </summary>
    public void ResearchTechnology(int techTreeItemID)
    {
        TechTreeItem item = allTechTreeItems.FirstOrDefault(x => x.itemID == techTreeItemID);
        if (item == null) { return; }

        item.itemState = ItemState.Unlocked;

        // HashSet.Add returns false for an ID already counted, so the stat only moves on a first
        // unlock, and the matching check in TechnologyUnlockedEffect cannot count the same item
        // twice.
        if (item.unlockRequiredForAchievement && unlockedTechIds.Add(techTreeItemID)) {
            Achievements.AchievementManager.UpdateStat(Achievements.StatTypes.TechTreeUnlocks, unlockedTechIds.Count);
        }

        if (item.techTreeUnlock.Length != 0)
        {
            for (int i = 0; i < item.techTreeUnlock.Length; i++)
            {
                item.techTreeUnlock[i].OnUnlock();
            }
        }

        TechnologyUnlockedEffect(item);

        SceneReferenceController.SR.menuController.menuControllerTechTree.SetDescriptionPanel(item);

        SceneReferenceController.SR.gameAudioController.completeResearchAudio.Play();

        // Subscribers get the ID after the effects are applied but before UpdateTechTree promotes
        // dependent items.
        unlockedNewItem?.Invoke(this, techTreeItemID);

        UpdateTechTree();
    }

    /// <summary>
    /// Applies an unlocked item's gameplay effect by type: Unlock items update the selection wheel
    /// on console only, and Upgrade items push their multiplier to placed buildings through
    /// upgradeController. An upgrade type outside the three handled values changes nothing, and
    /// Default items only get the state change and the refresh.
    /// </summary>
    public void TechnologyUnlockedEffect(TechTreeItem currentItem)
    {
        currentItem.itemState = ItemState.Unlocked; // now update the item item state with the new breakthrough

        if (currentItem.unlockRequiredForAchievement && unlockedTechIds.Add(currentItem.itemID)) {
            Achievements.AchievementManager.UpdateStat(Achievements.StatTypes.TechTreeUnlocks, unlockedTechIds.Count);
        }

        if (currentItem.techTreeItemType == TechTreeItemType.Unlock)
        {
            // add item to building selection

            TechTreeUnlockItem item = (TechTreeUnlockItem)currentItem;

            if (VersionController.VC.isConsoleVersion)
            {
                SceneReferenceController.SR.menuController.menuControllerWheelSelection
                    .ConsoleUpdateBuildingSelectionWheel(
                        item);
            }
        }

        else if (currentItem.techTreeItemType == TechTreeItemType.Upgrade)
        {
            TechTreeUpgradeItem item = (TechTreeUpgradeItem)currentItem;

            if (item.techTreeUpgradeType == TechTreeUpgradeType.Standard)
            {
                upgradeController.SetAllCurrentPlacedBuildingUpgrades(item.buildingToUpgrade,
                    item.upgradeMultiplier, item.itemID);
            }

            else if (item.techTreeUpgradeType == TechTreeUpgradeType.Cloning)
            {
                upgradeController.SetAllPlacedCloningLabUpgrades(item.itemID, item.upgradeMultiplier);
            }
            else if (item.techTreeUpgradeType == TechTreeUpgradeType.Production)
            {
                upgradeController.SetAllPlacedProductionBuildingUpgrades(item.buildingToUpgrade,
                    item.upgradeMultiplier);
            }
        }

        // ResearchTechnology calls UpdateTechTree again after this, so the tree is refreshed twice
        // per research.
        UpdateTechTree();
    }

    /// <summary>
    /// Matches by itemID in the live list; First throws InvalidOperationException when no item
    /// matches. The flag is restored from saves in LoadData.
    /// </summary>
    public void ApplyBreakthroughToTechTreeItem(TechTreeItem techTreeItem)
    {
        TechTreeItem item = allTechTreeItems.Where(x => x.itemID == techTreeItem.itemID).First();
        item.breakthroughApplied = true;
    }

    public bool isBuildingUnlocked(GameObject prefabToCheck)
    {
        // The prefab must be listed in prefabManager's buildings; when none matches, prefab is
        // null and the next line throws.
        BuildingPrefab prefab = prefabManager.prefabManagerScriptableObject.buildings.FirstOrDefault(x =>
            System.Object.Equals(x.gameObject, prefabToCheck));

        return isBuildingUnlocked(prefab.buildingModule.buildingType);
    }

    /// <summary>
    /// Order of precedence: the first BuildingUnlock for this type, scanning items in list order,
    /// decides alone; failing that, the Unlock item for this type decides; with neither, the
    /// building counts as unlocked. For example, if item 4 holds a BuildingUnlock for type X and is
    /// only Available, the result is false even when an Unlock item for X is Unlocked.
    /// </summary>
    public bool isBuildingUnlocked(BuildingTypesEnum buildingType)
    {
        TechTreeItem currentItem =
            allTechTreeUnlockItems.FirstOrDefault(x =>
                x.techTreeItemType == TechTreeItemType.Unlock && x.buildingType == buildingType);

        for (int i = 0; i < allTechTreeItems.Count; i++)
        {
            //Is there a tech tree item for this building?
            for (int j = 0; j < allTechTreeItems[i].techTreeUnlock.Length; j++)
            {
                BuildingUnlock buildingUnlock = allTechTreeItems[i].techTreeUnlock[j] as BuildingUnlock;

                if (buildingUnlock != null && buildingUnlock.buildingType == buildingType)
                {
                    if (allTechTreeItems[i].itemState == ItemState.Unlocked)
                    {
                        return true;
                    }

                    else
                    {
                        return false;
                    }
                }
            }
        }

        //There is no tech tree item for this building, reference the building directly
        if (currentItem == null)
        {
            return true;
        }

        //the tech item has been found, check if unlock
        if (currentItem.itemState == ItemState.Unlocked)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// An ID that matches no Upgrade item gives false.
    /// </summary>
    public bool isUpgradeUnlocked(int upgradeID)
    {
        TechTreeItem currentItem =
            allTechTreeItems.FirstOrDefault(x =>
                x.techTreeItemType == TechTreeItemType.Upgrade && x.itemID == upgradeID);

        if (currentItem == null)
        {
            return false;
        }

        if (currentItem.itemState == ItemState.Unlocked)
        {
            return true;
        }

        return false;
    }

    public bool isVehicleUnlocked(int vehicleID)
    {
        return true;
    }

    /// <summary>
    /// Returns the neutral multiplier 1 when no Upgrade item matches; otherwise returns the item's
    /// multiplier whatever its state.
    /// </summary>
    public float GetUpgradeMultiplier(int upgradeID)
    {
        TechTreeUpgradeItem currentItem =
            (TechTreeUpgradeItem)allTechTreeItems.FirstOrDefault(x =>
                x.techTreeItemType == TechTreeItemType.Upgrade && x.itemID == upgradeID);

        if (currentItem == null)
        {
            return 1;
        }

        return currentItem.upgradeMultiplier;
    }

    #endregion

    #region Dev Settings

    /// <summary>
    /// Read in Initialise after the tree is built, so every tier and item opens at game start.
    /// </summary>
    [Header("Dev Settings")] public bool unlockAllBuildings;

    /// <summary>
    /// Opens all tier groups, then unlocks and applies each item directly, without
    /// ResearchTechnology's audio, description panel or unlockedNewItem event; UI is spawned once
    /// per item for its category, so a category with several items is spawned several times.
    /// </summary>
    public void UnlockAllTechTreeItems()
    {
        // Unlock all tiers
        foreach (TierGroupInfo tier in SceneReferenceController.SR.menuController.menuControllerTechTree
                     .tierGroupInfos)
        {
            tier.TierUnlocked = true;
        }

        for (int i = 0; i < allTechTreeItems.Count; i++)
        {
            allTechTreeItems[i].itemState = ItemState.Unlocked;

            TechnologyUnlockedEffect(allTechTreeItems[i]);
            SceneReferenceController.SR.menuController.menuControllerTechTree.SpawnUIItems(
                allTechTreeItems[i].techTreeCategory);

            for (int j = 0; j < allTechTreeItems[i].techTreeUnlock.Length; j++)
            {
                allTechTreeItems[i].techTreeUnlock[j].OnUnlock();
            }
        }

        UpdateTechTree();
    }

    #endregion

    #region Items

    /// <summary>
    /// Source of the templates; LoadData also rebuilds items from it by itemID.
    /// </summary>
    [Header("Items")] public TechTreeSCManager techTreeSCManager;

    /// <summary>
    /// The live items; every ID lookup in this class takes the first item with a matching itemID.
    /// </summary>
    [SerializeField] public List<TechTreeItem> allTechTreeItems;
    [SerializeField] public List<TechTreeUnlockItem> allTechTreeUnlockItems;

    #endregion

    #region Tiers

    [Header("Tiers")] public List<List<TechTreeItem>> allTiers = new List<List<TechTreeItem>>();

    /// <summary>
    /// Range limits the inspector sliders to 0 to 5.
    /// </summary>
    [Range(0, 5)] public int tier1RequiredResearch;
    [Range(0, 5)] public int tier2RequiredResearch;
    [Range(0, 5)] public int tier3RequiredResearch;
    [Range(0, 5)] public int tier4RequiredResearch;
    [Range(0, 5)] public int tier5RequiredResearch;
    [Range(0, 5)] public int tier6RequiredResearch;

    public List<TechTreeItem> tier1Items = new List<TechTreeItem>();
    public List<TechTreeItem> tier2Items = new List<TechTreeItem>();
    public List<TechTreeItem> tier3Items = new List<TechTreeItem>();
    /// <summary>
    /// Zero-based index into tierGroupInfos and tierBiomeRequirements; 0 means only the first tier
    /// is open. It is written by UnlockTechTreeTier and saved and loaded.
    /// </summary>
    public int currentUnlockedTier = 0;
    public System.EventHandler<int> unlockedNewTier;
    public System.EventHandler<int> unlockedNewItem;

    /// <summary>
    /// An index at or beyond the tier group count returns silently, without recording the tier or
    /// raising unlockedNewTier.
    /// </summary>
    public void UnlockTechTreeTier(int index)
    {
        List<TierGroupInfo> tiers = SceneReferenceController.SR.menuController.menuControllerTechTree.tierGroupInfos;
        if (index >= tiers.Count)
        {
            return;
        }
        tiers[index].TierUnlocked = true;
        tiers[index].UnlockTier();
        SceneReferenceController.SR.gameAudioController.completeResearchTierAudio.Play();
        // Records the given index as it stands, so the caller decides the order in which tiers
        // open.
        currentUnlockedTier = index;
        unlockedNewTier?.Invoke(this, index);
    }

    /// <summary>
    /// Marks groups 0 to currentUnlockedTier inclusive, e.g. 2 opens groups 0, 1 and 2, without
    /// UnlockTier, audio or events. tierGroupInfos must have at least currentUnlockedTier + 1
    /// entries, or indexing throws.
    /// </summary>
    public void CheckTiersUnlocked(int currentUnlockedTier)
    {
        List<TierGroupInfo> tiers = SceneReferenceController.SR.menuController.menuControllerTechTree.tierGroupInfos;

        for (int i = 0; i < currentUnlockedTier + 1; i++)
        {
            tiers[i].TierUnlocked = true;
        }
    }

    #endregion

    #region Categories

    [Header("Categories")] public List<List<TechTreeItem>> allCategories = new List<List<TechTreeItem>>();

    private List<TechTreeItem> allLuaTechTreeItems = new List<TechTreeItem>();

    private List<TechTreeItem> category1Items = new List<TechTreeItem>();
    private List<TechTreeItem> category2Items = new List<TechTreeItem>();
    private List<TechTreeItem> category3Items = new List<TechTreeItem>();
    private List<TechTreeItem> category4Items = new List<TechTreeItem>();
    private List<TechTreeItem> category5Items = new List<TechTreeItem>();
    private List<TechTreeItem> category6Items = new List<TechTreeItem>();

    #endregion

    #region Research Buildings

    [Header("Research Buildings")] public List<BuildingModule> allResearchAndDevelopmentBuildingModules =
        new List<BuildingModule>();

    public List<Crew> researcherCrew = new List<Crew>();

    #endregion

    #region Researched Tech Items

    /// <summary>
    /// Filled by AddTechTreeItemToLists and written to saves as this list.
    /// </summary>
    [Header("Tech Tree Settings")] public List<ItemState> allTechTreeItemStates = new List<ItemState>();

    /// <summary>
    /// Distinct IDs of unlocked items that count toward the achievement; its Count is the value
    /// sent as the TechTreeUnlocks stat.
    /// </summary>
    private HashSet<int> unlockedTechIds = new HashSet<int>();

    #endregion

    [Header("Messages")] [SerializeField] private MessageObject researchBreakthrough;
    [SerializeField] private MessageObject researchCompleteMessage;

    #region Tech Tree Tier Unlock requirements

    [Header("Tech Tree Tier Unlock requirements")] public List<int> tierRequiredResearchList = new List<int>();

    /// <summary>
    /// Index n is the minimum DiscoveredBiomes needed to open tier n; CheckNewTierUnlock never
    /// reads index 0, since it always checks currentUnlockedTier + 1.
    /// </summary>
    public int[] tierBiomeRequirements;
    public int tierResearchCost = 0;

    #endregion

    #region Save/Load

    /// <summary>
    /// Serializable snapshot that SaveData returns and LoadData casts back; a different type passed
    /// to LoadData throws InvalidCastException.
    /// </summary>
    [System.Serializable]
    public struct SavableEntityData
    {
        public float totalSciencePoints;
        public int currentUnlockedTier;
        public List<TechTreeItem.SavableEntityData> allTechTreeItems;
        public List<ItemState> allTechTreeItemStates;
    }

    public object SaveData()
    {
        var allTechTreeItemsData = new List<TechTreeItem.SavableEntityData>();

        for (int i = 0; i < allTechTreeItems.Count; i++)
        {
            // Each item supplies its own snapshot; the cast assumes TechTreeItem.SaveData returns
            // that struct.
            allTechTreeItemsData.Add((TechTreeItem.SavableEntityData)allTechTreeItems[i].SaveData());
        }

        SavableEntityData data = new SavableEntityData()
        {
            totalSciencePoints = this.totalSciencePoints,
            currentUnlockedTier = this.currentUnlockedTier,
            allTechTreeItemStates = this.allTechTreeItemStates,
            allTechTreeItems = allTechTreeItemsData
            
        };

        return data;
    }

    /// <summary>
    /// Rebuilds items from the current templates, not from saved objects: each saved entry with a
    /// matching template gets a new item carrying the saved state, hidden flag, ID and breakthrough
    /// flag. Saved IDs with no template are logged and dropped, and templates missing from the save
    /// are added fresh with their template state.
    /// </summary>
    public void LoadData(object loadData)
    {
        allTechTreeItems.Clear();
        allTechTreeItemStates.Clear();

        SavableEntityData currentData = (SavableEntityData)loadData;

        // Goes through the property, so the value is clamped and the research UI is refreshed
        // during load.
        TotalResearchData = currentData.totalSciencePoints;
        currentUnlockedTier = currentData.currentUnlockedTier;

        // ToDictionary throws ArgumentException if two templates share an itemID, so template IDs
        // must be unique.
        Dictionary<int, TechTreeItem> currentItemLookup = techTreeSCManager.techTreeItems
            .Where(item => item != null)
            .ToDictionary(item => item.itemID, item => item);

        HashSet<int> restoredItemIds = new HashSet<int>();

        // Assign item states 
        foreach (TechTreeItem.SavableEntityData savedItem in currentData.allTechTreeItems)
        {
            if (currentItemLookup.TryGetValue(savedItem.itemID, out TechTreeItem itemReference))
            {
                // Rebuilds the achievement set from saved states so the stat count matches the
                // loaded game.
                if (savedItem.itemState == ItemState.Unlocked && itemReference.unlockRequiredForAchievement) {
                    unlockedTechIds.Add(itemReference.itemID);
                }
                if (itemReference.techTreeItemType == TechTreeItemType.Unlock)
                {
                    TechTreeUnlockItem unlockitem =
                        (TechTreeUnlockItem)BTBUtilities.CreateCopyScriptableObject(itemReference);

                    unlockitem.itemState = savedItem.itemState;
                    unlockitem.HiddenInTechTree = savedItem.hiddenInTechTree;
                    unlockitem.itemID = savedItem.itemID;
                    unlockitem.breakthroughApplied = savedItem.breakthroughApplied;

                    // Linked here as well, since LoadData builds the item itself; null when no
                    // generated entry has this building type.
                    unlockitem.buildingSelectionUIObject =
                        SceneReferenceController.SR.menuController.menuGenerator.generatedBuildingSelectionBehaviourList
                        .FirstOrDefault(x => x.buildingType == unlockitem.buildingType);

                    AddTechTreeItemToLists(unlockitem);
                }

                if (itemReference.techTreeItemType == TechTreeItemType.Upgrade)
                {
                    TechTreeUpgradeItem upgradeitem =
                        (TechTreeUpgradeItem)BTBUtilities.CreateCopyScriptableObject(itemReference);

                    upgradeitem.itemState = savedItem.itemState;
                    upgradeitem.HiddenInTechTree = savedItem.hiddenInTechTree;
                    upgradeitem.itemID = savedItem.itemID;
                    upgradeitem.breakthroughApplied = savedItem.breakthroughApplied;

                    AddTechTreeItemToLists(upgradeitem);
                }

                if (itemReference.techTreeItemType == TechTreeItemType.Default)
                {
                    TechTreeItem defaultitem = BTBUtilities.CreateCopyScriptableObject(itemReference);

                    defaultitem.itemState = savedItem.itemState;
                    defaultitem.HiddenInTechTree = savedItem.hiddenInTechTree;
                    defaultitem.itemID = savedItem.itemID;
                    defaultitem.breakthroughApplied = savedItem.breakthroughApplied;

                    AddTechTreeItemToLists(defaultitem);
                }

                restoredItemIds.Add(savedItem.itemID);
            }
            else
            {
                Debug.LogWarning($"No current tech tree item matches saved itemID {savedItem.itemID}.");
            }
        }

        // Sent once after all saved items are read, even when the count is zero.
        Achievements.AchievementManager.UpdateStat(Achievements.StatTypes.TechTreeUnlocks, unlockedTechIds.Count);

        // Templates not found in the save are built with their template state and placed after the
        // restored items.
        foreach (var item in currentItemLookup.Values)
        {
            if (!restoredItemIds.Contains(item.itemID))
            {
                CreateTechTreeItem(item);
            }
        }

        // Tier and category lists are filtered from the rebuilt items.
        PopulateTechTreeLists();

        // Reopens tier groups up to the saved tier without replaying unlock audio or events;
        // CheckNewTierUnlock in Initialise can then open further tiers.
        CheckTiersUnlocked(currentUnlockedTier);
        
    }

    #endregion
}
