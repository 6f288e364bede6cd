/*
 * Builds and drives the tech tree menu: it spawns one UI object for each item in the chosen
 * category, links prerequisites by marking paths through grid slots, and fills a description panel
 * for the hovered or clicked item. Start, ToggleTechTreeCanvas and OnClickCategory all lead to
 * SpawnUIItems. That method tears down the previous objects, places each new one in a tier slot
 * and routes a connection for every prerequisite through CreateTechTreeNodeConnection. Hover,
 * select and click all end in SetDescriptionPanel, which resets every sub-panel and then re-shows
 * what the item's state and type call for. StartResearch acts on the item remembered by the last
 * OnClickButton. Slot placement reads tierGroupInfos, while slot generation and connection routing
 * read allTierGroupInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Initialise, from IInitialise, only forwards the loaded flag to each tier group. Everything else
/// is driven by Unity callbacks and UI events calling the public methods.
/// </summary>
public class MenuControllerTechTree : MonoBehaviour, IInitialise
{
	public MenuController menuController;

	[Header("Building Information Panel")]
	public GameObject descriptionAreaGameObject;

	[SerializeField] private TextMeshProUGUI itemTitleText;
    
    [SerializeField] private TextMeshProUGUI itemDescription;

    [SerializeField] private TextMeshProUGUI powerRequirementText;

    [SerializeField] private TextMeshProUGUI oxygenRequirementText;
    
    /// <summary>
    /// Holds one cost entry per resource, indexed by the resource's position in ResourceType.
    /// ShowBuildingCost overwrites it each time a building's costs are shown.
    /// </summary>
    [SerializeField] private List<int>  shownCosts;

    [SerializeField] private Sprite[] itemSprite;

    /// <summary>
    /// A fixed pool of cost rows, filled in order with only the nonzero costs. It needs at least as
    /// many entries as a building has nonzero costs.
    /// </summary>
    [SerializeField] private List<ResourceListingBehaviour> buildingCostBehaviours;

    /// <summary>
    /// Needs at least as many slots as any building has roles, since ShowCrewRequirement indexes it
    /// by role position.
    /// </summary>
    [SerializeField] private List<InternalCrewAssignment> internalCrewSlots = new List<InternalCrewAssignment>(0);

    /// <summary>
    /// Needs at least as many entries as any building has function items, since
    /// ShowBuildingFunctions indexes it directly.
    /// </summary>
    public List<BuildingFunctionUIItem> buildingFunctionUIItems;

    [SerializeField]
    [Header("Description Box Panels")]
    private GameObject buildingFunctionPanel;

    [SerializeField]
    private GameObject buildingCostsPanel;

    [SerializeField]
    private GameObject buildingRequirementsPanel;

    [SerializeField]
    [Header("Unlock Button Related UI")]
    private GameObject lockedItemStatus;

    [SerializeField]
    private GameObject researchCostPanel;

    [SerializeField]
    private GameObject insufficientResearchDataToolTip;

    [SerializeField]
    private TextMeshProUGUI lockedItemStatusTMP;

    [SerializeField]
    [Header("Building Icon and BG")]
    private Image buildingIconBG;

    [SerializeField]
    private Image buildingIcon;

	/// <summary>
	/// Layouts forced to rebuild at the end of SetDescriptionPanel, so their sizes match the new
	/// text and panel visibility in the same frame.
	/// </summary>
	[SerializeField]
	private List<RectTransform> rebuildUI = new List<RectTransform>(0);

	[Header("Prefabs")] public TechTreeUIObject TechTreeItemPrefab;
	public GameObject TechTreeConnectionPrefab;
	public GameObject techTreeCanvas;
	public GameObject worshipCategoryButton;
	[SerializeField]
	private GameObject openTechTreeButton;

	[Header("UI Elements")]
	public List<GameObject> allActiveTechTreeItems = new List<GameObject>();
	/// <summary>
	/// Cleared and refilled by SpawnUIItems, so it only ever holds the current category's objects.
	/// The connection pass and DrawConnectionImages both walk it.
	/// </summary>
	public List<TechTreeUIObject> allTechTreeUIObjects = new List<TechTreeUIObject>();

	[Header("Tier Spacing")]
	public float techTreeItemXOffset = new float();
	/// <summary>
	/// Indexed by an item's techTreeTierNum. Each entry's slotPositions is indexed by row + column
	/// * 7 in SpawnUIItems.
	/// </summary>
	public List<TierGroupInfo> tierGroupInfos = new List<TierGroupInfo>(0);

	[Header("Tech Tree Description")]
	[SerializeField, Tooltip("UI Panel for the description box.")] private GameObject descriptionUIPanel;
	[SerializeField, Tooltip("UI Panel for the requirements.")] private GameObject requirementsUIPanel;
	[SerializeField, Tooltip("UI Panel for the cost.")] private GameObject costUIPanel;
	[SerializeField, Tooltip("UI Panel for the breakthrough achived.")] private GameObject breakthroughUIPanel;
	[SerializeField, Tooltip("UI Panel for the activate research.")] private GameObject activateResearchUIPanel;

	[Header("Tech Tree Costings")]
	[SerializeField, Tooltip("UI Text element for the science point cost.")] private Text costText;
	[SerializeField, Tooltip("UI Panel for when there is not enough points to unlock.")] private GameObject costLockedUIPanel;
	[Tooltip("UI Panel for when there is enough points to unlock.")][SerializeField]
	private GameObject costUnockedUIPanel;

	[Header("Research Breakthrough")]
	[SerializeField, Tooltip("UI Text element for the breakthrough not yet achieved.")] private Text breakthroughText;
	[SerializeField, Tooltip("UI Text element for the breakthrough has been achieved.")] private Text breakthroughAcheivedText;
	[Tooltip("UI Panel for the breakthrough not yet achieved.")][SerializeField]
	private GameObject breakthroughLockedUIPanel;
	[Tooltip("UI Panel for the breakthrough has been achieved.")][SerializeField]
	private GameObject breakthroughUnockedUIPanel;

	[SerializeField] private GameObject techTreeUnlockTierPanel;
	[SerializeField] private Text unlockTechTreeTierCostText;
	[SerializeField] private Text unlockTierHeaderText;
	[SerializeField] private Text unlockTierButtonText;


	[Header("Messages")]
	[SerializeField] private MessageObject researchUnderway;

	/// <summary>
	/// Set only by OnClickButton and null until the first click. StartResearch and OnPointerExit
	/// both read it.
	/// </summary>
	private TechTreeItem currentTechTreeItem;

	/// <summary>
	/// Once set, OnPointerExit restores the clicked item's details instead of hiding the panel.
	/// ToggleTechTreeCanvas clears it.
	/// </summary>
	private bool clickedTechTreeItem;

	public Text currentSciencePointCountText;

	public int selectedTierToUnlock;

	/// <summary>
	/// Used both as an index into localisedHeaders and allCategoryHighlightImages, and cast to
	/// TechTreeCategory when respawning.
	/// </summary>
	private int currentCategory;

	public Image techTreeLineImage;

	[Tooltip("Header Category")]
	public Text headerText;

	public string[] localisedHeaders;

	public void Start()
	{
		// Header and highlight use index 2, while the items spawned come from the LifeSupport
		// category named directly.
		currentCategory = 2;

		ResetHeaderText();

		SpawnUIItems(TechTreeCategory.LifeSupport);

		ActivateTechTreeCategoryHighlight(2);
	}

	public void Initialise(bool isLoaded)
	{
		for (int i = 0; i < tierGroupInfos.Count(); i++)
		{
			tierGroupInfos[i].Initialise(isLoaded);
		}
	}

	public void ToggleTechTreeCanvas()
	{
		// The canvas is only switched on here. Items are respawned for whichever category was last
		// chosen.
		techTreeCanvas.SetActive(true);
		SpawnUIItems((TechTreeCategory)currentCategory);

		// Clearing the flag makes the next pointer exit hide the panel rather than restore a stale
		// selection.
		clickedTechTreeItem = false;

		descriptionUIPanel.SetActive(false);

		// Runs after SpawnUIItems, so each item in the category already holds its new
		// techTreeUIObjectRef.
		SceneReferenceController.SR.techTreeController.UpdateTechTree();

		// Gives the event system a starting selection for controller navigation and switches input
		// to the player control map.
		SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.techTreeStartingButton);
		SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
	}

	public void CheckTechTreeTiers()
	{
		for (int i = 0; i < tierGroupInfos.Count; i++)
		{
		}
	}
    
    /// <summary>
    /// Rebuilds the grid for one category in two passes. First it instantiates and places a UI
    /// object per item. Then it resets every slot's lines and routes one connection per
    /// prerequisite. The second pass needs the first complete, because connections look up slots by
    /// the item IDs assigned during placement.
    /// </summary>
    public void SpawnUIItems(TechTreeCategory currentTechTreeCategory)
    {
        descriptionUIPanel.SetActive(false);

		CheckTechTreeTiers();

        //Cleanup previous list
        for (int i = allActiveTechTreeItems.Count - 1; i >= 0; i--)
        {
			Destroy(allActiveTechTreeItems[i]);
        }

        // Cleared here so the connection pass below only sees objects of this category.
        allTechTreeUIObjects.Clear();

		for (int i = 0; i < SceneReferenceController.SR.techTreeController.allCategories[(int)currentTechTreeCategory].Count; i++)
        {
            TechTreeItem currentItem = SceneReferenceController.SR.techTreeController.allCategories[(int)currentTechTreeCategory][i];
			TechTreeUIObject techTreeUIObject = Instantiate(TechTreeItemPrefab, techTreeCanvas.transform);

            //This is the UI object which will be spawned
            techTreeUIObject.currentItem = currentItem;
			// Holds the prerequisite items themselves. The connection pass reads their itemID and
			// itemState.
			techTreeUIObject.previousItemID = currentItem.prerequisiteTechTreeItems;
            allTechTreeUIObjects.Add(techTreeUIObject);

			// Slot index is row + column * 7. For example, column 2, row 3 gives slot 17 of that
			// tier. GenerateTierSlots adds numberOfRows slots per column, so this lookup lines up
			// with it when numberOfRows is 7.
			TechTreeSlot thisSlot = tierGroupInfos[currentItem.techTreeTierNum].slotPositions[currentItem.techTreeRowNumber + (currentItem.techTreeColumnNumber * 7)];

			// Names the slot and its centre image after their grid position, e.g. "TechTreeSlot c4
			// r2".
			thisSlot.name = "TechTreeSlot c" + thisSlot.columnNumber.ToString() + " r" + thisSlot.rowNumber.ToString();
			thisSlot.centerImage.name = "CenterImage c" + thisSlot.columnNumber.ToString() + " r" + thisSlot.rowNumber.ToString();

			//The current script controller for the UI object

			thisSlot.techTreeUIObject = techTreeUIObject;

			// Assigning transform.parent keeps world position, rotation and scale. The anchored
			// position, rotation and scale are reset below so the object sits centred on its slot.
			techTreeUIObject.transform.parent = thisSlot.transform;
			techTreeUIObject.transform.position = Vector3.zero;

			// Back-reference from the data item to its UI object. The sprite lines below and later
			// lookups go through it.
			currentItem.techTreeUIObjectRef = techTreeUIObject;

			// Unlock items show their building's selection sprite, and Upgrade and Default items
			// use the prefab's upgrade sprite. Any other type keeps the prefab's own image.
			if (currentItem.techTreeItemType == TechTreeItemType.Unlock)
			{
				TechTreeUnlockItem unlockItem = (TechTreeUnlockItem)currentItem;
                // GetBuildingListIndex turns the building type into an index into the buildings
                // list. The same lookup recurs throughout this class.
                currentItem.techTreeUIObjectRef.itemImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem.buildingType)].buildingSelectionSprite;
			}
			else if(currentItem.techTreeItemType == TechTreeItemType.Upgrade || currentItem.techTreeItemType == TechTreeItemType.Default)
            {
                currentItem.techTreeUIObjectRef.itemImage.sprite = currentItem.techTreeUIObjectRef.upgradeItemSprite;
            }

			techTreeUIObject.rectTransform.anchoredPosition3D = Vector3.zero;

			techTreeUIObject.rectTransform.localRotation = Quaternion.Euler(Vector3.zero);

			techTreeUIObject.rectTransform.localScale = new Vector3(1f, 1f, 1f);

			techTreeUIObject.itemID = currentItem.itemID;

			techTreeUIObject.ItemNameString = LocalizationManager.Localize(currentItem.itemName);

			// cost

			if (currentItem.SciencePointCostToUnlock > 0)
			{
				// A positive cost shows its number. Zero or less shows "FREE".
				techTreeUIObject.costText.text = currentItem.SciencePointCostToUnlock.ToString();
			}
			else
			{
				techTreeUIObject.costText.text = "FREE";
			}

			// status

			techTreeUIObject.statusText.text = currentItem.itemState.ToString();


            //Adds to the cache list of all TechTreeItems
            allActiveTechTreeItems.Add(techTreeUIObject.gameObject);
        }

		//RECONNECTION LOGIC

		//Reset connection elements
		ResetConnectionLines();

		for (int i = 0; i < allTechTreeUIObjects.Count; i++)
		{
			for (int j = 0; j < allTechTreeUIObjects[i].previousItemID.Count; j++)
			{
				// The line state comes from the prerequisite. Unlocked gives available, while
				// Locked and every other state leave it Hidden.
				TechTreeSlotStates startState = TechTreeSlotStates.Hidden;

				if (allTechTreeUIObjects[i].previousItemID[j].itemState == ItemState.Locked)
				{
					startState = TechTreeSlotStates.Hidden;
				}
				else if (allTechTreeUIObjects[i].previousItemID[j].itemState == ItemState.Unlocked)
				{
					startState = TechTreeSlotStates.available;
				}

				// Routes from the prerequisite's slot to this item's slot. Nothing is drawn if
				// either item has no slot in the current category.
				CreateTechTreeNodeConnection(allTechTreeUIObjects[i].previousItemID[j].itemID, allTechTreeUIObjects[i].itemID, startState);
			}
		}


		// Both calls run last, once every item in the category has its UI object and connections.
		SceneReferenceController.SR.menuController.menuControllerBuilding.CompareToActivateLock();

        SceneReferenceController.SR.menuController.menuControllerTutorial.SetupTechTreeHighlights();
    }

    /// <summary>
    /// Shows another category's header, for example while hovering its button, without changing
    /// currentCategory. ResetHeaderText puts the current one back.
    /// </summary>
    public void SetHeaderHoverText(int index)
    {
        headerText.text = LocalizationManager.Localize(localisedHeaders[index]);
    }

    public void ResetHeaderText()
    {
        headerText.text = LocalizationManager.Localize( localisedHeaders[currentCategory]);
    }

    #region Connecting Lines
    /// <summary>
    /// Draws a straight line image from each prerequisite's output point to the item's input point.
    /// Every prerequisite must be among the spawned objects, since its outputRectTransform is read
    /// from the FirstOrDefault result.
    /// </summary>
    public void DrawConnectionImages() 
    {
        for (int i = 0; i < allTechTreeUIObjects.Count; i++)
        {
            for (int j = 0; j < allTechTreeUIObjects[i].previousItemID.Count; j++)
            {
                DrawConnectionImage(allTechTreeUIObjects.FirstOrDefault(x => x.itemID == allTechTreeUIObjects[i].previousItemID[j].itemID).outputRectTransform.position, allTechTreeUIObjects[i].inputRectTransform.position);
            }
        }
    }
    #endregion

    /// <summary>
    /// Remembers the item as the research target and pins the description panel to it. On console
    /// builds, focus moves to the start research button so the player can confirm directly.
    /// </summary>
    public void OnClickButton(TechTreeItem techTreeItem)
    {
        currentTechTreeItem = techTreeItem;

        clickedTechTreeItem = true;
        OnSelect(techTreeItem);

        if (VersionController.VC.isConsoleVersion)
        {
            SceneReferenceController.SR.persistantController.persistentEventSystem.SetSelectedUIElement(SceneReferenceController.SR.menuController.menuControllerConsole.startResearchButton);
        }
    }

    /// <summary>
    /// The checks run in a fixed order. An item that is already unlocked gives an alert, any state
    /// other than Locked returns silently, and only a Locked item gets the cost check and research.
    /// </summary>
    public void StartResearch()
    {
        if (currentTechTreeItem.itemState == ItemState.Unlocked)
        {
            menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_TechTreeAlreadyUnlockedText"), OutcomePanels.Invalid);
			return;
        }

		if (currentTechTreeItem.itemState != ItemState.Locked)
		{
			return;
		}

		// God mode skips both the cost check and the deduction, but still researches the item.
		if (!DeveloperMode.DM.godMode)
        {
			// Example: with 50 research data and a cost of 30, the balance becomes 20 and the
			// label shows "20". With a cost of 60 an alert shows and nothing is deducted.
			if (SceneReferenceController.SR.techTreeController.TotalResearchData >= currentTechTreeItem.SciencePointCostToUnlock)
			{
				SceneReferenceController.SR.techTreeController.TotalResearchData = SceneReferenceController.SR.techTreeController.TotalResearchData - currentTechTreeItem.SciencePointCostToUnlock;
				currentSciencePointCountText.text = SceneReferenceController.SR.techTreeController.TotalResearchData.ToString();
			}
			else
			{
				menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_TechTreeNotEnoughResourcesText"), OutcomePanels.Negative);
				return;
			}
		}

		// Reached only after payment succeeded or god mode was on.
		SceneReferenceController.SR.techTreeController.ResearchTechnology(currentTechTreeItem.itemID);
    }

    public void OnPointerEnter(TechTreeItem techTreeItem)
    {
		this.SetDescriptionPanel(techTreeItem);
	}

	/// <summary>
	/// Resets every sub-panel to a neutral state, then branches on item state: Unavailable,
	/// Unlocked, or anything else. Within the last two branches it branches again on item type.
	/// Cost text, layout rebuild and the insufficient-data tooltip are handled after the branch for
	/// every state.
	/// </summary>
	public void SetDescriptionPanel(TechTreeItem techTreeItem)
	{
		this.descriptionAreaGameObject.SetActive(value: true);
		// The "-" placeholders stay for Upgrade and Default items, which never set requirement
		// values.
		powerRequirementText.text = "-";
		oxygenRequirementText.text = "-";
		lockedItemStatus.SetActive(value: false);
		researchCostPanel.SetActive(value: true);
		for (int i = 0; i < buildingFunctionUIItems.Count; i++)
		{
			buildingFunctionUIItems[i].gameObject.SetActive(value: false);
		}

		// Hides all cost rows and crew slots so that only the building-specific branches below
		// turn them back on.
		ResetBuildingCostItems();
		ResetCrewRequirement();
		UIStyle instance = UIStyle.Instance;

		// The item's title is replaced by a generic locked title. The icon becomes the generic
		// resource sprite, and the description names the first prerequisite if there is one.
		if (techTreeItem.itemState == ItemState.Unavailable) 
		{

			// locked
			itemTitleText.text = LocalizationManager.Localize("_LockedText");
			itemDescription.text = LocalizationManager.Localize("_TierIsCurrentlyLockedText");
			lockedItemStatus.SetActive(value: true);

			lockedItemStatusTMP.text = LocalizationManager.Localize("_TechTreeItemLocked");

			buildingCostsPanel.SetActive(value: false);
			buildingRequirementsPanel.SetActive(value: false);
			buildingFunctionPanel.SetActive(value: false);
			insufficientResearchDataToolTip.SetActive(value: false);
			buildingIcon.sprite = instance.GetSprite(UISprites.Resource);
			buildingIconBG.color = instance.GetColour(UIColours.DAFFEA);

			if (techTreeItem.prerequisiteTechTreeItems.Count > 0)
			{
				// Only the first prerequisite's name is used, even when several are listed.
				string neededResearchLocalisedText = LocalizationManager.Localize(techTreeItem.prerequisiteTechTreeItems[0].itemName);
				itemDescription.text = LocalizationManager.Localize("_AmountOfResearchToCompleteText", neededResearchLocalisedText);
			}
			else
			{
				itemDescription.text = LocalizationManager.Localize("_TierIsCurrentlyLockedText");
			}
		}
		else if (techTreeItem.itemState == ItemState.Unlocked) 
		{
			// unlocked
			itemTitleText.text = LocalizationManager.Localize(techTreeItem.itemName);
			// For unlocked items the status label reads as complete and the research cost panel is
			// hidden.
			lockedItemStatus.SetActive(value: true);

			lockedItemStatusTMP.text = LocalizationManager.Localize("_ResearchCompleteText");
			researchCostPanel.SetActive(value: false);
			insufficientResearchDataToolTip.SetActive(value: false);

			// Upgrade descriptions get multiplierDescriptionValue as a format argument, so the
			// localised text can show the multiplier.
			if (techTreeItem.techTreeItemType == TechTreeItemType.Upgrade)
			{
				TechTreeUpgradeItem item2 = (TechTreeUpgradeItem)(object)techTreeItem;
				itemDescription.text = LocalizationManager.Localize(item2.itemDetailedDescription, item2.multiplierDescriptionValue);
			}
			else if (techTreeItem.techTreeItemType == TechTreeItemType.Default)
			{
				TechTreeItem upgradeItem = techTreeItem;

				itemDescription.text = LocalizationManager.Localize(upgradeItem.itemDetailedDescription);
			}
			else
			{
				// Any type other than Upgrade or Default is cast to TechTreeUnlockItem. The cast
				// throws InvalidCastException if the item is not one.
				TechTreeUnlockItem unlockItem = (TechTreeUnlockItem)techTreeItem;
				itemDescription.text = LocalizationManager.Localize(techTreeItem.itemDetailedDescription);

				ShowBuildingCost(unlockItem);
				ShowBuildingImage(unlockItem);
				ShowCrewRequirement(unlockItem);
				ShowBuildingFunctions(unlockItem);

				BuildingModule module = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem.buildingType)].buildingModule;

				// Attachment modules show their power and oxygen increase values rather than the
				// base building's requirements.
				if (module.attachmentModuleBuilding != null)
				{
					powerRequirementText.text = module.attachmentModuleBuilding.powerRequirementIncrease.ToString();
					oxygenRequirementText.text = module.attachmentModuleBuilding.oxygenRequirementIncrease.ToString();
				}
				else
				{
					powerRequirementText.text = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem.buildingType)].buildingModule.RequiredPower.ToString();
					oxygenRequirementText.text = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem.buildingType)].buildingModule.RequiredOxygen.ToString();
				}

				buildingIcon.sprite = SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(module.buildingType));
				buildingIconBG.color = instance.GetRelatedBuildingColour(module);
			}
		}
		else 
		{
			// available/selectable/in progress
			itemTitleText.text = LocalizationManager.Localize(techTreeItem.itemName);
			// building name
			lockedItemStatus.SetActive(value: false);
			// Generic icon and colour first. Unlock items replace them with their building's
			// sprite and colour further down.
			buildingIcon.sprite = instance.GetSprite(UISprites.Resource);
			buildingIconBG.color = instance.GetColour(UIColours.DAFFEA);

			if (techTreeItem.techTreeItemType == TechTreeItemType.Upgrade)
			{
				TechTreeUpgradeItem item4 = (TechTreeUpgradeItem)(object)techTreeItem;
				itemDescription.text = LocalizationManager.Localize(item4.itemDetailedDescription, item4.multiplierDescriptionValue);
				buildingCostsPanel.SetActive(value: false);
				buildingFunctionPanel.SetActive(value: false);
				buildingRequirementsPanel.SetActive(value: false);
			}
			else if (techTreeItem.techTreeItemType == TechTreeItemType.Default)
			{
				TechTreeItem item5 = techTreeItem;
				// Unlike the unlocked branch, Default items here pass itemMultiplierValue as a
				// format argument.
				itemDescription.text = LocalizationManager.Localize(item5.itemDetailedDescription, item5.itemMultiplierValue);
				buildingCostsPanel.SetActive(value: false);
				buildingFunctionPanel.SetActive(value: false);
				buildingRequirementsPanel.SetActive(value: false);
			}
			else
			{
				TechTreeUnlockItem unlockItem2 = (TechTreeUnlockItem)(object)techTreeItem;
				BuildingModule item3 = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem2.buildingType)].buildingModule;
				itemDescription.text = LocalizationManager.Localize(techTreeItem.itemDetailedDescription);
				buildingRequirementsPanel.SetActive(value: true);

				// Attachment modules skip ShowCrewRequirement, so their crew slots stay hidden
				// from the reset above.
				if (item3.attachmentModuleBuilding != null)
				{
					powerRequirementText.text = item3.attachmentModuleBuilding.powerRequirementIncrease.ToString();
					oxygenRequirementText.text = item3.attachmentModuleBuilding.oxygenRequirementIncrease.ToString();
					ShowBuildingFunctions(unlockItem2);
					ShowBuildingCost(unlockItem2);
				}
				else
				{
					powerRequirementText.text = item3.RequiredPower.ToString();
					oxygenRequirementText.text = item3.RequiredOxygen.ToString();
					SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem2.buildingType);
					ShowBuildingFunctions(unlockItem2);
					ShowBuildingCost(unlockItem2);
					ShowCrewRequirement(unlockItem2);
				}

				buildingIcon.sprite = SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(item3.buildingType));
				buildingIconBG.color = instance.GetRelatedBuildingColour(item3);
			}
			// Cost and activate panels are switched on only in this branch, for items that can
			// still be researched.
			costUIPanel.SetActive(value: true);
			activateResearchUIPanel.SetActive(value: true);
		}

		// science point cost

		if (costText.gameObject.activeSelf)
		{
			// If the cost is fractional, the int cast truncates toward zero, so a cost below 1
			// shows "FREE".
			costText.text = ((int)techTreeItem.SciencePointCostToUnlock).ToString();

			if ((int)techTreeItem.SciencePointCostToUnlock > 0)
			{
				costText.text = ((int)techTreeItem.SciencePointCostToUnlock).ToString();
			}
			else
			{
				costText.text = "FREE";
			}
		}

		CheckUpgradeRequirements(techTreeItem);
		// Rebuilt after all text and visibility changes, so layout groups resize immediately
		// rather than a frame later.
		RebuildUI();

		// Compares against totalSciencePoints, which is a different member from the
		// TotalResearchData that StartResearch deducts. Example: a cost of 40 with 25 points shows
		// the tooltip. Unavailable items never show it.
		if (techTreeItem.SciencePointCostToUnlock > SceneReferenceController.SR.techTreeController.totalSciencePoints && techTreeItem.itemState != ItemState.Unavailable)
		{
			insufficientResearchDataToolTip.SetActive(value: true);
		}
		else
		{
			insufficientResearchDataToolTip.SetActive(value: false);
		}
	}

    /// <summary>
    /// Turns on one function UI item per function entry of the building and hides the panel when
    /// the building has none.
    /// </summary>
    private void ShowBuildingFunctions(TechTreeUnlockItem unlockItem)
	{
        BuildingModule currentSelectModule = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[
                SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.
                    GetBuildingListIndex(unlockItem.buildingType)].buildingModule;

		int buildingProductIDIndex = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(unlockItem.buildingType);

		List<BuildingFunctionItem> currentBuildingFunctionItems = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[buildingProductIDIndex].buildingFunctionItems;
        if (currentBuildingFunctionItems.Count > 0)
        {
            buildingFunctionPanel.SetActive(true);
            for (int i = 0; i < currentBuildingFunctionItems.Count; i++)
            {
                buildingFunctionUIItems[i].gameObject.SetActive(true);

                buildingFunctionUIItems[i].SetUpBuildingFunctionUIITem(currentBuildingFunctionItems[i], currentSelectModule);
            }
        }

        else
        {
            buildingFunctionPanel.SetActive(false);
        }
    }

	/// <summary>
	/// Forces an immediate layout pass on each listed RectTransform in list order.
	/// </summary>
	private void RebuildUI()
    {
		for(int i = 0; i < rebuildUI.Count; i++)
        {
			LayoutRebuilder.ForceRebuildLayoutImmediate(rebuildUI[i]);
		}
    }

	private void ShowBuildingImage(TechTreeUnlockItem unlockItem)
    {
		
    }

	/// <summary>
	/// Hides every cost row. ShowBuildingCost re-enables only the rows it fills.
	/// </summary>
	private void ResetBuildingCostItems()
	{
		for (int i = 0; i < buildingCostBehaviours.Count; i++)
		{
			buildingCostBehaviours[i].gameObject.SetActive(value: false);
		}
	}

    /// <summary>
    /// Fills consecutive cost rows with the building's nonzero resource costs. A row turns red when
    /// current stock is below the cost.
    /// </summary>
    private void ShowBuildingCost(TechTreeUnlockItem unlockItem)
    {
        shownCosts = SceneReferenceController.SR.buildingManager.GetBuildingCostList((int)unlockItem.buildingType);

        // All returns true for an empty list as well, so a building with no cost entries also
        // hides the panel.
        if(shownCosts.All(x => x <= 0))
        {
            buildingCostsPanel.SetActive(false);
            return;
		}
        else
        {
            buildingCostsPanel.SetActive(true);
        }

        // counter packs nonzero costs into rows without gaps. Costs [0, 5, 0, 12] fill row 0 with
        // resource 1 (amount 5) and row 1 with resource 3 (amount 12).
        int counter = 0;

        for (int i = 0; i < shownCosts.Count; i++)
        {
            if(shownCosts[i] > 0)
            {
                buildingCostsPanel.SetActive(true);
                // The cost list order must match ResourceType, because the index is cast straight
                // to it.
                ResourceType resourceType = (ResourceType)i;

                buildingCostBehaviours[counter].resourceIcon.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[
                    SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.
                        GetIndex(resourceType, false)].resourceSprite;
                buildingCostBehaviours[counter].resourceAmountText.text = shownCosts[i].ToString();

                buildingCostBehaviours[counter].gameObject.SetActive(true);

                // Colours are reset every time because rows are reused. Example: holding 3 of a
                // resource that costs 5 turns both icon and amount red.
                buildingCostBehaviours[counter].resourceIcon.color = UIStyle.Instance.GetColour(UIColours.ResourceOrange);
                buildingCostBehaviours[counter].resourceAmountText.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);

                // allResources is indexed by the same resource index as the cost list.
                if (SceneReferenceController.SR.resourceController.allResources[i] < shownCosts[i])
                {
                    buildingCostBehaviours[counter].resourceIcon.color = UIStyle.Instance.GetColour(UIColours.Red);
                    buildingCostBehaviours[counter].resourceAmountText.color = UIStyle.Instance.GetColour(UIColours.Red);
                }
                counter++;
            }
        }


    }

    /// <summary>
    /// Hides every crew slot, so a building with no roles shows none.
    /// </summary>
    private void ResetCrewRequirement()
    {
        for (int i = 0; i < internalCrewSlots.Count; i++)
        {
            internalCrewSlots[i].DeactivateCrewSlots();
        }
    }


    /// <summary>
    /// Fills one crew slot per building role, passing the whole role list and the role index. Slots
    /// beyond the role count are deactivated.
    /// </summary>
    private void ShowCrewRequirement(TechTreeUnlockItem unlockItem)
    {
        List<BuildingRole> buildingProductRoles =
            SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.buildings[
                SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.
                    GetBuildingListIndex(unlockItem.buildingType)].buildingModule.buildingRoles;


        for (int i = 0; i < buildingProductRoles.Count; i++)
        {
            internalCrewSlots[i].DisplayCrewOnPanels(ref buildingProductRoles, i);
        }

        for (int i = buildingProductRoles.Count; i < internalCrewSlots.Count; i++)
        {
            internalCrewSlots[i].DeactivateCrewSlots();
        }
    }

	/// <summary>
	/// Without a clicked item the panel hides on exit. With one, the panel is rebuilt for the
	/// clicked item, so moving off another item doesn't leave that item's details showing.
	/// </summary>
	public void OnPointerExit()
	{
		if (!clickedTechTreeItem)
		{
			descriptionAreaGameObject.SetActive(value: false);
		}
		else
		{
			SetDescriptionPanel(currentTechTreeItem);
		}
	}


	/// <summary>
	/// Navigation selection takes the same path as mouse hover.
	/// </summary>
	public void OnSelect(TechTreeItem techTreeItem)
	{
		OnPointerEnter(techTreeItem);
	}

	public void OnDeselect()
	{

	}

	/// <summary>
	/// Draws one line image per call. The line's length is the distance between the points, its
	/// pivot is at its left middle so it extends from the start point, and it is rotated by atan2
	/// of the direction. Example: from (0,0) to (100,100) gives a length of about 141.4, a height
	/// of 3 and a rotation of 45 degrees.
	/// </summary>
	public void DrawConnectionImage(Vector3 initialPosition, Vector3 finalPosition)
	{
		RectTransform newTechTreeConnection = Instantiate(techTreeLineImage, techTreeCanvas.transform).GetComponent<RectTransform>();

		Vector3 directionalVector3 = finalPosition - initialPosition;
		newTechTreeConnection.sizeDelta = new Vector2(directionalVector3.magnitude, 3f);
		newTechTreeConnection.pivot = new Vector2(0.0f, 0.5f);
		newTechTreeConnection.position = initialPosition;
		float rotationZ = Mathf.Atan2(directionalVector3.y, directionalVector3.x) * Mathf.Rad2Deg;
		newTechTreeConnection.rotation = Quaternion.Euler(0, 0, rotationZ);
	}

	/// <summary>
	/// Updates the current category first, because both the header and the respawn depend on it.
	/// </summary>
	public void OnClickCategory(int techTreeCategory)
	{
        currentCategory = techTreeCategory;
		ResetHeaderText();
		SpawnUIItems((TechTreeCategory)techTreeCategory);

		SceneReferenceController.SR.techTreeController.UpdateTechTree();

		ActivateTechTreeCategoryHighlight(techTreeCategory);
    }

	[Header("Tech Tree Category Highlight Images")]
	public List<Image> allCategoryHighlightImages = new List<Image>();

	/// <summary>
	/// Hides every highlight, then shows the one at the category index. The index must be within
	/// allCategoryHighlightImages.
	/// </summary>
	public void ActivateTechTreeCategoryHighlight(int techTreeCategory)
	{
		for (int i = 0; i < allCategoryHighlightImages.Count; i++)
		{
			allCategoryHighlightImages[i].gameObject.SetActive(false);
		}
		allCategoryHighlightImages[techTreeCategory].gameObject.SetActive(true);

	}

	private void SetDescriptionPanelPosition(RectTransform techTreeItemRectTransform)
	{
	}

	private void CheckUpgradeRequirements(TechTreeItem item)
    {

    }



    #region Unlock Tech Tree Tier

    /// <summary>
    /// Stores the tier index that a later UnlockTechTreeTier call will act on. The cost text uses
    /// the discovered biome count and that tier's biome requirement. Header and button share one
    /// localised template.
    /// </summary>
    public void OpenUnlockTierPanel(int index)
    {
        selectedTierToUnlock = index;

        techTreeUnlockTierPanel.SetActive(true);

        unlockTechTreeTierCostText.text =
            LocalizationManager.Localize("_UnlockBiomeCostText",
                SceneReferenceController.SR.biomeController.DiscoveredBiomes,
                SceneReferenceController.SR.techTreeController.tierBiomeRequirements[selectedTierToUnlock].ToString());

        unlockTierHeaderText.text =
            LocalizationManager.Localize("_UnlockTierPanelText",
                LocalizationManager.Localize(tierGroupInfos[selectedTierToUnlock].tierGroupLocalisationKey));

        unlockTierButtonText.text =
            LocalizationManager.Localize("_UnlockTierPanelText",
                LocalizationManager.Localize(tierGroupInfos[selectedTierToUnlock].tierGroupLocalisationKey));
    }

    public void CloseUnlockTierPanel()
    {
        techTreeUnlockTierPanel.SetActive(false);
    }

    /// <summary>
    /// Acts on selectedTierToUnlock as set by the last OpenUnlockTierPanel.
    /// </summary>
    public void UnlockTechTreeTier()
    {
        SceneReferenceController.SR.techTreeController.UnlockTechTreeTier(selectedTierToUnlock);

        techTreeUnlockTierPanel.SetActive(false);
    }

    public void CancelTierUnlock()
    {
        techTreeUnlockTierPanel.SetActive(false);
    }
    #endregion

    public void ActivateWorshipCategory()
    {
        worshipCategoryButton.SetActive(true);
    }


    #region Generating Tech Tree Connections

    /// <summary>
    /// Number of slots per column in GenerateTierSlots. Each tier has three columns.
    /// </summary>
    public int numberOfRows;
    [Header("TechTreeConnections")]
    public GameObject techTreeSlotPrefab;

    /// <summary>
    /// Regenerates every tier's slots, then routes one connection between the inspector test
    /// coordinates.
    /// </summary>
    public void TestCreateConnection()
    {
        GenerateTierSlots();

        CreateTechTreeNodeConnection(testSlot1row, testSlot1column, testSlot2row, testSlot2column, TechTreeSlotStates.available);
    }

    /// <summary>
    /// Resets the lines on every slot of every tier, not just those holding items, so no route from
    /// an earlier category remains.
    /// </summary>
    public void ResetConnectionLines()
    {
        for (int i = 0; i < allTierGroupInfos.Count; i++)
        {
            for (int j = 0; j < allTierGroupInfos[i].slotPositions.Count; j++)
            {
                allTierGroupInfos[i].slotPositions[j].ResetLines();
            }
        }
    }

    /// <summary>
    /// Looks up the slots holding the two item IDs across all tiers and routes between their grid
    /// coordinates. It does nothing if either ID has no occupied slot.
    /// </summary>
    public void CreateTechTreeNodeConnection(int startTechTreeItemID, int endTechTreeItemID, TechTreeSlotStates currentState)
    {
        List<TechTreeSlot> allTechTreeSlots = new List<TechTreeSlot>();

        for (int i = 0; i < allTierGroupInfos.Count; i++)
        {
            allTechTreeSlots.AddRange(allTierGroupInfos[i].slotPositions);
        }

        // Only occupied slots are kept, because the ID lookups below dereference techTreeUIObject.
        List<TechTreeSlot> usedTechTreeSlots = allTechTreeSlots.Where(x => x.techTreeUIObject != null).ToList();


        TechTreeSlot techTreeSlotStart = usedTechTreeSlots.FirstOrDefault(x => x.techTreeUIObject.itemID == startTechTreeItemID);
        TechTreeSlot techTreeSlotEnd = usedTechTreeSlots.FirstOrDefault(x => x.techTreeUIObject.itemID == endTechTreeItemID);

        if (techTreeSlotStart != null && techTreeSlotEnd != null)
        {
            CreateTechTreeNodeConnection(techTreeSlotStart.rowNumber, techTreeSlotStart.columnNumber, techTreeSlotEnd.rowNumber, techTreeSlotEnd.columnNumber, currentState);
        }
    }

    /// <summary>
    /// Routes a connection first along the start row toward the end column, then along that column
    /// to the end row. Each slot on the way gets a direction and the line state, and each is
    /// recorded in a new TechTreeConnection on the start item. Both coordinates must exist among
    /// the slots, since the lookups are dereferenced without a check.
    /// </summary>
    public void CreateTechTreeNodeConnection(int startRow, int startColumn, int endRow, int endColumn, TechTreeSlotStates currentState)
    {
        List<TechTreeSlot> allTechTreeSlots = new List<TechTreeSlot>();

        for (int i = 0; i < allTierGroupInfos.Count; i++)
        {
            allTechTreeSlots.AddRange(allTierGroupInfos[i].slotPositions);
        }

        TechTreeSlot techTreeSlotStart = allTechTreeSlots.FirstOrDefault(x => x.rowNumber == startRow && x.columnNumber == startColumn);
        TechTreeSlot techTreeSlotEnd = allTechTreeSlots.FirstOrDefault(x => x.rowNumber == endRow && x.columnNumber == endColumn);


        // Example: start (row 1, col 0) to end (row 3, col 2). The route marks (1,0) and (1,1)
        // right, then (1,2) down and (2,2) downup, and stops on reaching (3,2). All five slots are
        // recorded.
        int differenceInColumns = techTreeSlotEnd.columnNumber - techTreeSlotStart.columnNumber;
        int differenceInRows = techTreeSlotEnd.rowNumber - techTreeSlotStart.rowNumber;

        TechTreeSlot currentInterateSlot = allTechTreeSlots.FirstOrDefault(x => x.rowNumber == techTreeSlotStart.rowNumber && x.columnNumber == techTreeSlotStart.columnNumber);

        currentInterateSlot.TechTreeSlotState = currentState;

        //Create the new Tech Tree Connection for the list
        TechTreeConnection newTechTreeConenctionVairable = new TechTreeConnection();
        // The connection is added to the start item before being filled. The slots added below
        // still appear in it because it is the same object.
        techTreeSlotStart.techTreeUIObject.techTreeConnections.Add(newTechTreeConenctionVairable);


        newTechTreeConenctionVairable.startingTechTreeSlot = techTreeSlotStart;
        newTechTreeConenctionVairable.endingTechTreeSlot = techTreeSlotEnd;
        newTechTreeConenctionVairable.connectionTechTreeSlots.Add(currentInterateSlot);


        if (differenceInColumns > 0)
        {
            // Horizontal steps are taken only when the end column is greater than the start
            // column.
            for (int i = 0; i < differenceInColumns; i++)
            {
                currentInterateSlot.SelectedDirection = TechTreeSlotDirection.right;
                currentInterateSlot.TechTreeSlotState = currentState;

                currentInterateSlot = allTechTreeSlots.FirstOrDefault(x => x.rowNumber == currentInterateSlot.rowNumber && x.columnNumber == currentInterateSlot.columnNumber + 1);

                newTechTreeConenctionVairable.connectionTechTreeSlots.Add(currentInterateSlot);

                if(i == differenceInColumns && differenceInRows == 0)
                {
                    currentInterateSlot.SelectedDirection = TechTreeSlotDirection.leftright;
                    return;
                }
 
            }
        }

        // A purely horizontal link ends here.
        if(differenceInRows == 0)
        {
            return;
        }

        else if(differenceInRows > 0)
        {
            // The bound allows one step past the row difference, but the loop returns as soon as
            // the current slot is the end slot. The first slot is marked down and the rest downup.
            for (int i = 0; i < (differenceInRows) + 1; i++)
            {
                if (currentInterateSlot.rowNumber == techTreeSlotStart.rowNumber)
                {
                    currentInterateSlot.SelectedDirection = TechTreeSlotDirection.down;
                }
                else
                {
                    currentInterateSlot.SelectedDirection = TechTreeSlotDirection.downup;
                }

                currentInterateSlot.TechTreeSlotState = currentState;

                currentInterateSlot = allTechTreeSlots.FirstOrDefault(x => x.rowNumber == currentInterateSlot.rowNumber + 1 && x.columnNumber == currentInterateSlot.columnNumber);

                newTechTreeConenctionVairable.connectionTechTreeSlots.Add(currentInterateSlot);

                if(currentInterateSlot == techTreeSlotEnd)
                {
                    return;
                }
            }
        }
        else if(differenceInRows < 0)
        {
            // Mirrors the downward case. The loop counts i down from 0, the first slot is marked
            // up and the rest downup, and it returns on reaching the end slot.
            for (int i = 0; i > differenceInRows - 1; i--)
            {
                if (currentInterateSlot.rowNumber == techTreeSlotStart.rowNumber)
                {
                    currentInterateSlot.SelectedDirection = TechTreeSlotDirection.up;
                }
                else
                {
                    currentInterateSlot.SelectedDirection = TechTreeSlotDirection.downup;
                }

                currentInterateSlot.TechTreeSlotState = currentState;

                currentInterateSlot = allTechTreeSlots.FirstOrDefault(x => x.rowNumber == currentInterateSlot.rowNumber - 1 && x.columnNumber == currentInterateSlot.columnNumber);

                newTechTreeConenctionVairable.connectionTechTreeSlots.Add(currentInterateSlot);

                if (currentInterateSlot == techTreeSlotEnd)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Editor action that rebuilds every tier's slot grid. Each tier gets numberOfRows * 3 slots
    /// added column by column. With numberOfRows 7, tier 1 gets j 0–6 in column 3, j 7–13 in column
    /// 4 and j 14–20 in column 5, each with rows 0–6. Because j then equals row + localColumn * 7,
    /// SpawnUIItems can index slotPositions directly.
    /// </summary>
    [ContextMenu("Generate Tier Slots")]
    public void GenerateTierSlots()
    {
        for (int i = 0; i < allTierGroupInfos.Count; i++)
        {
            allTierGroupInfos[i].tierNumber = i;

            allTierGroupInfos[i].slotPositions.Clear();

            for (int j = 0; j < numberOfRows * 3; j++)
            {
                TechTreeSlot newTechTreeSlot = Instantiate(techTreeSlotPrefab, allTierGroupInfos[i].tierContentParent.transform).GetComponent<TechTreeSlot>();
                newTechTreeSlot.tierNumber = i;

                // Slots from numberOfRows * 2 onward form the third column of the tier. Those from
                // numberOfRows onward form the second, and the rest the first.
                if (j >= numberOfRows * 2)
                {
                    newTechTreeSlot.columnNumber = 2 + (3 * i);
                    newTechTreeSlot.rowNumber = j - (numberOfRows * 2);
                }
                else if (j > (numberOfRows - 1))
                {
                    newTechTreeSlot.columnNumber = 1 + (3 * i);
                    newTechTreeSlot.rowNumber = j - (numberOfRows);
                }
                else
                {
                    newTechTreeSlot.columnNumber = 0 + (3 * i);
                    newTechTreeSlot.rowNumber = j;
                }

                newTechTreeSlot.tierNumber = i;
                // New slots start with their lines reset.
                newTechTreeSlot.ResetLines();

                allTierGroupInfos[i].slotPositions.Add(newTechTreeSlot);
            }
        }
    }

    public int testSlot1row;
    public int testSlot1column;
    public int testSlot2row;
    public int testSlot2column;

    /// <summary>
    /// Editor action that moves each slot's centre image under its tier's lines parent. The true
    /// argument keeps each image where it sits in world space.
    /// </summary>
    [ContextMenu("ParentLines")]
    public void ParentLines()
    {
        for (int i = 0; i < tierGroupInfos.Count; i++)
        {
            for (int j = 0; j < tierGroupInfos[i].slotPositions.Count; j++)
            {
                tierGroupInfos[i].slotPositions[j].centerImage.transform.SetParent(tierGroupInfos[i].linesParentGameObject.transform, true);
            }
        }
    }

    #endregion
    /// <summary>
    /// Separate from tierGroupInfos. Slot generation and connection routing use this list.
    /// </summary>
    public List<TierGroupInfo> allTierGroupInfos = new List<TierGroupInfo>();

    /// <summary>
    /// Hides the panel but keeps clickedTechTreeItem, so the next pointer exit reopens the clicked
    /// item's details.
    /// </summary>
    public void CloseDescriptionPanel()
    {
        descriptionAreaGameObject.SetActive(value: false);
    }

}
