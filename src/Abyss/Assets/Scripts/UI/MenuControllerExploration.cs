/*
 * Drives the submarine command map screen. Opening it restores the last sub tab and expedition
 * filter, and each tab switch clears and rebuilds the submarine lists and map icons. In the
 * exploration tab, manager events are wired so the lists rebuild whenever scanned targets or subs
 * change. Expedition targets are fed in the same order into a map icon inventory and a scrolling
 * list inventory, so hover and selection can be mirrored between them by slot index. World
 * positions on a 4096 by 4096 plane are converted to and from positions on the map rectangle for
 * icons, camera jumps and the placement of the setup panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuControllerExploration : MonoBehaviour
{
    /// <summary>
    /// In the exploration tab BuildExpeditionsList is attached to this delegate, so invoking it
    /// there rebuilds both expedition inventories; ShowSubTypePanel and UnsubscribeFromEvents
    /// detach it again.
    /// </summary>
    public Action<object, EventArgs> OnRebuildSubMapInfo
    {
        get; private set;
    }

    #region General Sub Variables

    [Header("General Sub Variables")]

    [SerializeField]
    private MenuController menuController;
    public GameObject subCommandCanvas;
    [SerializeField]
    private GameObject openSubCommandButton;
    /// <summary>
    /// One highlight object per sub tab, indexed like the tab numbers passed to ShowSubTypePanel;
    /// only the entry at the chosen index is turned on.
    /// </summary>
    [SerializeField]
    private List<GameObject> subTypeButtonHighlights;
    /// <summary>
    /// One highlight object per expedition filter, indexed like the values 0 to 4 handled in
    /// ShowExpeditionType.
    /// </summary>
    [SerializeField]
    private List<GameObject> expeditionTypeButtonHighlights;
    [SerializeField]
    private Text subTypeText;
    [SerializeField]
    private Text expeditionTypeText;

    /// <summary>
    /// Last chosen tab and filter; they are not reset on close, so OpenExplorationCanvas reopens
    /// the screen on the same tab and filter.
    /// </summary>
    private int currentSubCategory;
    private int currentExpeditionCategory;

    #endregion

    #region Map Variables

    [Header("Map Variables")]
    [Space(20)]
    [SerializeField]
    public ExpeditionInventory expeditionsMapIconInventory; // map itself
    [SerializeField]
    private GameObject centralHubImage;
    [SerializeField]
    private GameObject playerIcon;
    /// <summary>
    /// Its rect width and height scale the normalised world position in
    /// GetMapPositionFromWorldPosition and GetWorldPos.
    /// </summary>
    [SerializeField]
    private RectTransform mapRect;
    [SerializeField]
    private SubMapIconInventory subMapIconInventory;
    [SerializeField]
    public UIZoomImage uIZoomImage;

    #endregion

    #region Set-up Expedition UI

    [Header("Set-up Expedition UI")]
    [SerializeField]
    private RectTransform setUpExpeditionUI;
    /// <summary>
    /// UpdateSetUpUILocation reads elements 0 and 1, so at least two anchors must be assigned.
    /// </summary>
    [SerializeField]
    private RectTransform[] anchorPoints;

    #endregion

    #region Expedition Variables

    [Header("Expedition Variables")]
    [Space(20)]
    [SerializeField]
    public ExpeditionInventory expeditionsItemInventory;
    [SerializeField]
    public MenuControllerExpeditionSetup expeditionSetup;


    #endregion

    #region Exploration Sub Variables

    [Header("Exploration Sub Variables")]
    [Space(20)]
    public SubExplorationInventory subExplorationInventory;
    [SerializeField]
    private Canvas explorationPanelCanvas;

    #endregion

    #region Mining Sub Variables

    [Header("Mining Sub Variables")]
    [SerializeField]
    private Canvas miningPanelCanvas;
    [SerializeField]
    private MiningSubInventory miningSubInventory;

    #endregion

    #region Construction Sub Variables

    [Header("Construction Sub Variables")]
    [SerializeField]
    private Canvas constructionPanelCanvas;

    #endregion






    [Header("Auto Repair Variables")]
    [SerializeField]
    private Text autoRepairToggleText;

    [Header("Snap to Expedition in list Variables")]
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform contentPanel;

    /// <summary>
    /// While false, Update returns at once, so the toggle key only closes the screen while it is
    /// open.
    /// </summary>
    public bool isOpen = false;
    public bool canBeClosedWithKeypress;
    /// <summary>
    /// Default key for the old Input API check in Update; UpdateToggleMapKey replaces it when the
    /// Input System binding's display text parses as a KeyCode name.
    /// </summary>
    private KeyCode toggleMapCode = KeyCode.M;
    private InputAction toggleMapAction;

    private void Start()
    {
        UpdateToggleMapKey();
    }

    public void Update()
    {
        // Update does nothing else while the screen is closed, including the arming of
        // canBeClosedWithKeypress below.
        if (!isOpen)
        {
            return;
        }

        // OpenExplorationCanvas clears canBeClosedWithKeypress, so a key press in the frame the
        // screen opened is ignored. The flag is set at the end of the first open frame, and from
        // then on the key closes all fullscreen panels.
        if (canBeClosedWithKeypress && Input.GetKeyDown(toggleMapCode))
        {
            SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.CloseFullScreenPanels();
        }

        canBeClosedWithKeypress = true;
    }

    /// <summary>
    /// Takes the "ToggleMap" action from the Input System and reuses its display string as a legacy
    /// KeyCode name. A string such as "M" parses; if parsing fails, the previous key stays in use.
    /// Call it again after the binding is rebound.
    /// </summary>
    public void UpdateToggleMapKey()
    {
        toggleMapAction = SceneReferenceController.SR.inputController.inputManager.FindAction("ToggleMap");
        if (Enum.TryParse(toggleMapAction.GetBindingDisplayString(), out KeyCode key))
        {
            toggleMapCode = key;
        }
    }

    public void OpenExplorationCanvas()
    {
        // Game input is turned off and emergent events are blocked from popping up while the map
        // is shown; only the input manager is re-enabled in CloseExplorationCanvas.
        SceneReferenceController.SR.inputController.DisableInputManager();
        SceneReferenceController.SR.eventManager.emergentEventIsAllowedToPopUp = false;

        subCommandCanvas.SetActive(true);
        // Re-running both selectors rebuilds the sub list, the expedition lists and the event
        // subscriptions for the stored tab and filter.
        ShowSubTypePanel(currentSubCategory);
        ShowExpeditionType(currentExpeditionCategory);
        OnScaleUpdated();
        isOpen = true;
        // Armed again by Update after the first open frame.
        canBeClosedWithKeypress = false;
    }

    public void CloseExplorationCanvas()
    {
        // The setup panel is closed first so it does not stay open over a map whose events are
        // about to be detached.
        if (expeditionSetup.selectedExpeditionObject != null)
        {
            expeditionSetup.ClosePanel();
        }

        subMapIconInventory.ClearInventoryStopUpdate();

        // Handlers are detached so closed-screen changes in the managers no longer trigger list
        // rebuilds.
        UnsubscribeFromEvents();

        SceneReferenceController.SR.inputController.EnableInputManager();

        uIZoomImage.ResetScale();
        isOpen = false;
        canBeClosedWithKeypress = false;
    }

    /// <summary>
    /// The object's map-local x picks the anchor. For example, world x 3000 with a map 1000 wide
    /// gives (3000/4096 - 0.5) × 1000 ≈ 232, which is not above 260, so anchor 0 is used; world x
    /// 3500 gives ≈ 354 and uses anchor 1.
    /// </summary>
    public void UpdateSetUpUILocation(Vector3 objectWorldPosition)
    {
        if (GetMapPositionFromWorldPosition(objectWorldPosition).x > 260f)
        {
            setUpExpeditionUI.transform.position = anchorPoints[1].position;
        }
        else
        {
            setUpExpeditionUI.transform.position = anchorPoints[0].position;
        }
    }

    /// <summary>
    /// Switches the sub tab: 0 exploration, 1 mining, 2 construction. An index outside 0 to 2
    /// leaves the canvases and title unchanged, but the highlights, subscriptions and lists are
    /// still updated.
    /// </summary>
    public void ShowSubTypePanel(int index)
    {
        currentSubCategory = index;

        for (int i = 0; subTypeButtonHighlights.Count > i; i++)
        {
            if (i != index)
            {
                subTypeButtonHighlights[i].SetActive(false);
            }
            else
            {
                subTypeButtonHighlights[i].SetActive(true);
            }
        }

        // Icons and every handler are cleared before SubscribeToEvents, because adding a handler
        // that is already attached would make it run twice per event.
        subMapIconInventory.ClearInventoryStopUpdate();
        UnsubscribeFromEvents();


        // The canvas switch must come before BuildSubsList, which decides what to list by checking
        // which panel canvas is enabled.
        switch (index)
        {
            case 0: // exploration
                explorationPanelCanvas.enabled = true;
                miningPanelCanvas.enabled = false;
                constructionPanelCanvas.enabled = false;
                subTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ExplorationSubTypeText");

                break;
            case 1: // mining
                explorationPanelCanvas.enabled = false;
                miningPanelCanvas.enabled = true;
                constructionPanelCanvas.enabled = false;
                subTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_MiningSubTypeText");

                break;
            case 2: // construction 
                explorationPanelCanvas.enabled = false;
                miningPanelCanvas.enabled = false;
                constructionPanelCanvas.enabled = true;
                subTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ConstructionSubTypeText");

                // Only the construction tab shows the auto repair toggle, so its label is
                // refreshed when that tab opens.
                SetAutoRepairButtonText();

                break;
        }

        SubscribeToEvents(index);

        BuildSubsList(this, EventArgs.Empty);

        // Zoom is reset before the hub and player icons are positioned, and ShowObjectOnMap
        // reapplies child scale for the new zoom.
        uIZoomImage.ResetScale();

        ShowObjectOnMap(SceneReferenceController.SR.buildingManager.centralHubModule.transform.position, centralHubImage); // centralhub
        UpdatePlayerLocation();
    }

    /// <summary>
    /// Places the player icon at the camera rig and turns it by the rig's negated yaw on the UI z
    /// axis; for example, a yaw of 90 gives an icon rotation of -90.
    /// </summary>
    private void UpdatePlayerLocation()
    {
        ShowObjectOnMap(SceneReferenceController.SR.cameraController.cameraParent.transform.position, playerIcon);
        float yRotation = SceneReferenceController.SR.cameraController.cameraParent.transform.eulerAngles.y;
        playerIcon.transform.eulerAngles = new Vector3(0f, 0f, -yRotation);
    }

    /// <summary>
    /// Sets the expedition filter: 0 all, 1 biomes, 2 resources, 3 points of interest and tumors, 4
    /// habitats. Any other value leaves the title unchanged and produces an empty list in
    /// BuildExpeditionsList.
    /// </summary>
    public void ShowExpeditionType(int type)
    {
        currentExpeditionCategory = type;
        for (int i = 0; expeditionTypeButtonHighlights.Count > i; i++)
        {
            if (i != type)
            {
                expeditionTypeButtonHighlights[i].SetActive(false);
            }
            else
            {
                expeditionTypeButtonHighlights[i].SetActive(true);
            }
        }

        switch (currentExpeditionCategory)
        {
            case 0:
                expeditionTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ExpeditionTypeAllText");
                break;

            case 1:
                expeditionTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ExpeditionTypeBiomeText");
                break;

            case 2:
                expeditionTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ExpeditionTypeResourceText");
                break;

            case 3:
                expeditionTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ExpeditionTypePOIText");
                break;

            case 4:
                expeditionTypeText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_ExpeditionTypeHabitatText");
                break;
        }

        // Any open setup panel is closed before the lists are rebuilt for the new filter.
        if (expeditionSetup.selectedExpeditionObject != null)
        {
            expeditionSetup.ClosePanel();
        }

        BuildExpeditionsList(this, EventArgs.Empty);
    }

    /// <summary>
    /// Only tab 0 wires the expedition inventories, sonar collections, zoom and rebuild delegate.
    /// In tabs 1 and 3 only the controllable unit collection triggers a sub list rebuild, and tab 2
    /// adds nothing, so in those tabs the sub list is not rebuilt by these events.
    /// </summary>
    private void SubscribeToEvents(int index)
    {
        switch (index)
        {
            case 0:
                // A change to the exploration subs rebuilds both lists, since the expedition
                // targets and the sub list can both depend on them.
                SceneReferenceController.SR.explorationManager.explorationSubs.CollectionChanged += BuildSubsList;
                SceneReferenceController.SR.explorationManager.explorationSubs.CollectionChanged += BuildExpeditionsList;
                SceneReferenceController.SR.controllableUnitManager.destroyedSubs.CollectionChanged += BuildSubsList;

                SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.CollectionChanged += BuildExpeditionsList;
                SceneReferenceController.SR.sonarTowerManager.scannedResources.CollectionChanged += BuildExpeditionsList;
                SceneReferenceController.SR.sonarTowerManager.scannedHabitats.CollectionChanged += BuildExpeditionsList;

                SceneReferenceController.SR.explorationManager.onExpeditionTargetReached += BuildSubsList;
                SceneReferenceController.SR.explorationManager.onExpeditionTargetReached += BuildExpeditionsList;

                expeditionSetup.onExpeditionStarted += BuildSubsList;
                expeditionSetup.onExpeditionStarted += BuildExpeditionsList;

                expeditionsMapIconInventory.onSelectedEventHandler += OnExpeditionSelected;
                expeditionsItemInventory.onSelectedEventHandler += OnExpeditionSelected;

                expeditionsMapIconInventory.onUnSelectedEventHandler += OnExpeditionUnSelected;
                expeditionsItemInventory.onUnSelectedEventHandler += OnExpeditionUnSelected;

                expeditionsMapIconInventory.onHoveredEventHandler += OnExpeditionHovered;
                expeditionsItemInventory.onHoveredEventHandler += OnExpeditionHovered;

                expeditionsMapIconInventory.onUnHoveredEventHandler += OnExpeditionUnHovered;
                expeditionsItemInventory.onUnHoveredEventHandler += OnExpeditionUnHovered;

                OnRebuildSubMapInfo += BuildExpeditionsList;
                // Zoom changes rescale the expedition icons through OnScaleUpdated.
                uIZoomImage.OnScaleUpdated += OnScaleUpdated;


                break;
            case 1:
                SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged += BuildSubsList;
                break;
            case 2:
                break;
            case 3:
                SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged += BuildSubsList;
                break;
        }
    }

    /// <summary>
    /// Removes every handler any SubscribeToEvents case can add, whatever tab was active; removing
    /// a handler that is not attached has no effect.
    /// </summary>
    private void UnsubscribeFromEvents()
    {
        SceneReferenceController.SR.explorationManager.explorationSubs.CollectionChanged -= BuildSubsList;
        SceneReferenceController.SR.explorationManager.explorationSubs.CollectionChanged -= BuildExpeditionsList;
        SceneReferenceController.SR.controllableUnitManager.destroyedSubs.CollectionChanged -= BuildSubsList;

        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.CollectionChanged -= BuildExpeditionsList;
        SceneReferenceController.SR.sonarTowerManager.scannedResources.CollectionChanged -= BuildExpeditionsList;
        SceneReferenceController.SR.sonarTowerManager.scannedHabitats.CollectionChanged -= BuildExpeditionsList;

        SceneReferenceController.SR.explorationManager.onExpeditionTargetReached -= BuildSubsList;
        SceneReferenceController.SR.explorationManager.onExpeditionTargetReached -= BuildExpeditionsList;

        expeditionSetup.onExpeditionStarted -= BuildSubsList;
        expeditionSetup.onExpeditionStarted -= BuildExpeditionsList;

        expeditionsMapIconInventory.onSelectedEventHandler -= OnExpeditionSelected;
        expeditionsItemInventory.onSelectedEventHandler -= OnExpeditionSelected;

        expeditionsMapIconInventory.onUnSelectedEventHandler -= OnExpeditionUnSelected;
        expeditionsItemInventory.onUnSelectedEventHandler -= OnExpeditionUnSelected;

        expeditionsMapIconInventory.onHoveredEventHandler -= OnExpeditionHovered;
        expeditionsItemInventory.onHoveredEventHandler -= OnExpeditionHovered;

        expeditionsMapIconInventory.onUnHoveredEventHandler -= OnExpeditionUnHovered;
        expeditionsItemInventory.onUnHoveredEventHandler -= OnExpeditionUnHovered;

        OnRebuildSubMapInfo -= BuildExpeditionsList;
        uIZoomImage.OnScaleUpdated -= OnScaleUpdated;

        SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged -= BuildSubsList;
    }

    /// <summary>
    /// Builds the sub list from whichever panel canvas is enabled, checking mining, then
    /// exploration, then construction. Mining and exploration also fill their own panel inventory;
    /// construction only feeds the map icons. If no canvas is enabled, the map icons are rebuilt
    /// from an empty list.
    /// </summary>
    private void BuildSubsList(object sender, EventArgs args)
    {
        List<object> subsList = new List<object>();
        if (miningPanelCanvas.enabled)
        {
            subsList.AddRange(SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList());
            miningSubInventory.CreateInventory(subsList);
        }
        else if (explorationPanelCanvas.enabled)
        {
            subsList.AddRange(SceneReferenceController.SR.explorationManager.explorationSubs);
            // Destroyed exploration subs are appended after the live ones, so they stay listed in
            // the exploration panel and on the map.
            subsList.AddRange(SceneReferenceController.SR.controllableUnitManager.destroyedSubs.Where(x => x.submarineType == SubmarineType.Exploration).ToList());
            subExplorationInventory.CreateInventory(subsList);
        }
        else if (constructionPanelCanvas.enabled)
        {
            subsList.AddRange(SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.constructionSubmarineModule != null).ToList());
        }
        subMapIconInventory.CreateInventory(subsList);

        // Reopening the panel for the object that is already selected refreshes its contents
        // against the rebuilt sub list.
        if (expeditionSetup.selectedExpeditionObject != null)
        {
            expeditionSetup.OpenPanel(expeditionSetup.selectedExpeditionObject);
        }
    }

    /// <summary>
    /// Collects the targets for the current filter and gives the same list, in the same order, to
    /// both the map icon and the list inventories. That shared order is what lets the hover and
    /// select handlers map a slot index from one inventory to the other.
    /// </summary>
    private void BuildExpeditionsList(object sender, EventArgs args)
    {
        List<object> list = new List<object>();
        switch (currentExpeditionCategory)
        {
            case 0: // all types, 
                // Order in the "all" list is large resources, small resources, points of interest,
                // habitats, biomes, then tumors.
                list.AddRange(GetLargeResources());
                list.AddRange(GetSmallResources());
                list.AddRange(GetScannedPOIs());
                list.AddRange(GetScannedHabitats());
                list.AddRange(GetUnlockedBiomes());
                list.AddRange(GetScannedTumors());
                break;
            case 1:// biomes only
                list.AddRange(GetUnlockedBiomes());
                break;
            case 2:// resources only
                list.AddRange(GetLargeResources());
                list.AddRange(GetSmallResources());
                break;
            case 3:// poi only
                list.AddRange(GetScannedPOIs());
                list.AddRange(GetScannedTumors());
                break;
            case 4:// habitats only
                list.AddRange(GetScannedHabitats());
                break;
        }

        expeditionsMapIconInventory.CreateInventory(list);
        expeditionsItemInventory.CreateInventory(list);

        if (expeditionSetup.selectedExpeditionObject != null)
        {
            expeditionSetup.UpdateExpeditionSetupUIValues();
        }
        // Newly created icons get the current zoom scale at once, without waiting for a zoom
        // change.
        OnScaleUpdated();
    }

    /// <summary>
    /// Scales every expedition map icon for the current zoom, passing whether it is the selected
    /// one so it can be scaled apart from the rest. Empty slots and slots without a target are
    /// skipped.
    /// </summary>
    private void OnScaleUpdated()
    {
        foreach (var item in expeditionsMapIconInventory.inventoryBase.inventorySlots)
        {
            if (item != null)
            {
                if (item.expeditionObjectReferance != null)
                {
                    bool isSelectedExpeditionObject = expeditionsMapIconInventory.currentlySelectedExpeditionObject == item.expeditionObjectReferance;
                    expeditionsMapIconInventory.SetIconScale(item, isSelectedExpeditionObject, uIZoomImage.CurrentScale);
                }
            }
        }
    }

    private IEnumerable<object> GetScannedHabitats()
    {
        var scannedHabitats = SceneReferenceController.SR.sonarTowerManager.scannedHabitats;
        return scannedHabitats;
    }
    private IEnumerable<object> GetScannedPOIs()
    {
        // Completed points of interest are filtered out. The Where query is deferred, so it is
        // evaluated when AddRange enumerates it.
        var scannedPOITs = SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Where(x => x.poiCompleted == false);
        return scannedPOITs;
    }
    private IEnumerable<object> GetScannedTumors()
    {
        var scannedTumors = SceneReferenceController.SR.sonarTowerManager.scannedTumors;
        return scannedTumors;
    }
    /// <summary>
    /// Returns scanned large deposits first, then lit large deposits not already among them,
    /// matched by instance ID. For example, scanned {A, B} and lit {B, C} give A, B, C. No amount
    /// filter applies here, unlike small resources.
    /// </summary>
    private IEnumerable<object> GetLargeResources()
    {
        List<Resource> scannedLargeResources = SceneReferenceController.SR.sonarTowerManager.scannedResources.Where(x => x.isLargeResourceDeposit == true).ToList();
        List<Resource> litLargeResources = SceneReferenceController.SR.resourceManager.litResources.Where(x => x.isLargeResourceDeposit == true).ToList().Where(lit => !scannedLargeResources.Any(scanned => scanned.GetInstanceID() == lit.GetInstanceID())).ToList();
        IEnumerable<Resource> allResources = scannedLargeResources.Concat(litLargeResources);
        return allResources.ToList();
    }
    private IEnumerable<object> GetSmallResources() // also adds in the lit resources so that all the resources can be scanned without the player technically having to scan them
    {
        // Small deposits are kept only while resourceAmount is above zero, in both the scanned and
        // the lit set.
        List<Resource> scannedSmallResources = SceneReferenceController.SR.sonarTowerManager.scannedResources.Where(x => x.resourceAmount > 0 && x.isLargeResourceDeposit == false).ToList();
        List<Resource> litSmallResources = SceneReferenceController.SR.resourceManager.litResources.Where(x => x.resourceAmount > 0 && x.isLargeResourceDeposit == false).ToList().Where(lit => !scannedSmallResources.Any(scanned => scanned.GetInstanceID() == lit.GetInstanceID())).ToList();
        IEnumerable<Resource> allResources = scannedSmallResources.Concat(litSmallResources);
        return allResources.ToList();
    }
    private IEnumerable<object> GetUnlockedBiomes()
    {
        // Only unlocked biomes are offered, and the SeaGrassDunes type is excluded even when
        // unlocked.
        var biomes = SceneReferenceController.SR.biomeController.generatedBiomes.Where(biome => biome.BiomeUnlocked == true && !(biome.biomeType == BiomeTypes.SeaGrassDunes));
        return biomes;
    }



    /// <summary>
    /// Mirrors a hover from one inventory onto the matching slot of the other, relying on the
    /// shared order from BuildExpeditionsList.
    /// </summary>
    private void OnExpeditionHovered(object sender, EventArgs args)
    {
        int index = 0;
        ExpeditionInventory hoveredInventory = sender as ExpeditionInventory;
        if (hoveredInventory == expeditionsMapIconInventory)
        {
            // FirstOrDefault gives null when no slot holds the hovered object, so IndexOf normally
            // yields -1, which the range check below skips.
            index = expeditionsMapIconInventory.inventoryBase.inventorySlots.IndexOf(expeditionsMapIconInventory.inventoryBase.inventorySlots.FirstOrDefault(x => x.expeditionObjectReferance == expeditionsMapIconInventory.currentlyHoveredExpeditionObject));
            if (index >= 0 && index < expeditionsItemInventory.inventoryBase.inventorySlots.Count)
            {
                expeditionsItemInventory.inventoryBase.inventorySlots[index].inventoryItemSelectionButtonBehavior.ActivateHighlight();


                Vector3 _imagePosition = expeditionsItemInventory.inventoryBase.inventorySlots[index].transform.position;
                // Moves the list content vertically so the hovered item sits half a viewport below
                // the top. For example, an item 700 units below the content pivot with a 400-unit
                // viewport gives an anchored y of 500.
                float difference = scrollRect.transform.InverseTransformPoint(contentPanel.position).y - scrollRect.transform.InverseTransformPoint(_imagePosition).y - scrollRect.viewport.rect.height / 2;
                contentPanel.anchoredPosition = new Vector2(contentPanel.anchoredPosition.x, difference);
            }
        }
        else if (hoveredInventory == expeditionsItemInventory)
        {
            index = expeditionsItemInventory.inventoryBase.inventorySlots.IndexOf(expeditionsItemInventory.inventoryBase.inventorySlots.FirstOrDefault(x => x.expeditionObjectReferance == expeditionsItemInventory.currentlyHoveredExpeditionObject));
            expeditionsMapIconInventory.inventoryBase.inventorySlots[index].inventoryItemSelectionButtonBehavior.ActivateHighlight();
        }
    }

    /// <summary>
    /// Clears every highlight in both inventories rather than only the one that was hovered.
    /// </summary>
    private void OnExpeditionUnHovered(object sender, EventArgs args)
    {
        for (int i = 0; i < expeditionsItemInventory.inventoryBase.inventorySlots.Count; i++)
        {
            expeditionsItemInventory.inventoryBase.inventorySlots[i].inventoryItemSelectionButtonBehavior.DisableHighlight();
        }
        for (int i = 0; i < expeditionsMapIconInventory.inventoryBase.inventorySlots.Count; i++)
        {
            expeditionsMapIconInventory.inventoryBase.inventorySlots[i].inventoryItemSelectionButtonBehavior.DisableHighlight();
        }
    }

    /// <summary>
    /// Mirrors a selection into the other inventory at the same slot index and copies its selected
    /// object. It then centres the zoom on the target's map position, moves the setup panel to the
    /// matching side and opens it for that target.
    /// </summary>
    private void OnExpeditionSelected(object sender, EventArgs args)
    {
        int index = 0;
        ExpeditionInventory selectedInventory = sender as ExpeditionInventory;
        if (selectedInventory == expeditionsMapIconInventory)
        {
            index = expeditionsMapIconInventory.inventoryBase.inventorySlots.IndexOf(expeditionsMapIconInventory.inventoryBase.inventorySlots.FirstOrDefault(x => x.expeditionObjectReferance == expeditionsMapIconInventory.currentlySelectedExpeditionObject));
            expeditionsItemInventory.inventoryBase.SelectInventoryItem(index);
            expeditionsItemInventory.currentlySelectedExpeditionObject = expeditionsItemInventory.inventoryBase.inventorySlots[index].expeditionObjectReferance;
        }
        else if (selectedInventory == expeditionsItemInventory)
        {
            index = expeditionsItemInventory.inventoryBase.inventorySlots.IndexOf(expeditionsItemInventory.inventoryBase.inventorySlots.FirstOrDefault(x => x.expeditionObjectReferance == expeditionsItemInventory.currentlySelectedExpeditionObject));
            expeditionsMapIconInventory.inventoryBase.SelectInventoryItem(index);
            expeditionsMapIconInventory.currentlySelectedExpeditionObject = expeditionsMapIconInventory.inventoryBase.inventorySlots[index].expeditionObjectReferance;
        }

        // The current x scale of the zoom image is passed so the focus keeps the present zoom
        // level.
        uIZoomImage.FocusOnImagePosition(uIZoomImage.transform.localScale.x, GetMapPositionFromWorldPosition(selectedInventory.currentlySelectedExpeditionObject.transform.position));

        menuController.menuControllerExploration.UpdateSetUpUILocation(selectedInventory.currentlySelectedExpeditionObject.transform.position);

        expeditionSetup.OpenPanel(selectedInventory.currentlySelectedExpeditionObject);
    }

    private void OnExpeditionUnSelected(object sender, EventArgs args)
    {
        if (expeditionSetup.selectedExpeditionObject != null)
        {
            expeditionSetup.ClosePanel();
        }
    }

    /// <summary>
    /// Resets highlights and the selected object in both inventories together, keeping them in
    /// step.
    /// </summary>
    public void DeselectAllExpeditionItems()
    {
        expeditionsMapIconInventory.inventoryBase.ResetAllHighlights();
        expeditionsMapIconInventory.currentlySelectedExpeditionObject = null;
        expeditionsItemInventory.inventoryBase.ResetAllHighlights();
        expeditionsItemInventory.currentlySelectedExpeditionObject = null;
    }

    public void ShowObjectOnMap(Vector3 objectLocation, GameObject objectToShowOnMap)
    {
        objectToShowOnMap.transform.localPosition = GetMapPositionFromWorldPosition(objectLocation);
        // The zoom image re-applies child scale after the move, so the icon matches the current
        // zoom.
        uIZoomImage.SetChildScale();
    }

    /// <summary>
    /// Maps a world position to map-local coordinates by scaling x and z to 0 to 1 over 4096, then
    /// centring on 0.5 and multiplying by the rect size. For example, world (2048, _, 1024) on a
    /// 1000 by 800 map gives (0, -200, 0). World y is ignored.
    /// </summary>
    public Vector3 GetMapPositionFromWorldPosition(Vector3 worldPosition)
    {
        Vector2 objectPosition = GetObjectLocation(worldPosition);
        float mapWidth = mapRect.rect.width;
        float mapHeight = mapRect.rect.height;

        float posX = (objectPosition.x - 0.5f) * mapWidth;
        float posZ = (objectPosition.y - 0.5f) * mapHeight;

        Vector3 mapPosition = new Vector3(posX, posZ, 0);

        return mapPosition;
    }

    private Vector2 GetObjectLocation(Vector3 objectPosition) // 4096f is the size of the map.
    {
        Vector2 locationOnTexture = new Vector2(objectPosition.x / 4096f, objectPosition.z / 4096f);
        return locationOnTexture;
    }

    /// <summary>
    /// Inverse of GetMapPositionFromWorldPosition for a screen point. The null camera suits a
    /// screen-space overlay canvas. For example, local (-250, 100) on a 1000 by 800 map gives
    /// fractions 0.25 and 0.625 and world (1024, 0, 2560).
    /// </summary>
    private Vector3 GetWorldPos(Vector2 screenPos)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(mapRect, screenPos, null, out screenPos);

        float xPos = ((screenPos.x / (float)mapRect.rect.width) + 0.5f);
        float yPos = ((screenPos.y / (float)mapRect.rect.height) + 0.5f);

        Vector2 mapPosition = new Vector2(xPos, yPos);

        Vector3 worldPos = new Vector3(mapPosition.x * 4096f, 0f, mapPosition.y * 4096f);
        return worldPos;
    }

    public void FocusCameraOnLocation()
    {
        // The clicked map point becomes a world target for the camera, and the player icon is
        // moved to follow.
        SceneReferenceController.SR.cameraController.SendCameraToPosition(GetWorldPos(Input.mousePosition), Vector3.back);
        UpdatePlayerLocation();
    }

    public void ToggleAutoRepair()
    {
        SceneReferenceController.SR.buildingRepairManager.ToggleAutomaticRepairs();
        // The label is read back from the repair manager after the toggle, so it shows the
        // resulting state.
        SetAutoRepairButtonText();
    }

    public void SetAutoRepairButtonText()
    {
        if (SceneReferenceController.SR.buildingRepairManager.automaticRepairs)
        {
            autoRepairToggleText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_On");
        }
        else
        {
            autoRepairToggleText.text = Assets.SimpleLocalization.LocalizationManager.Localize("_Off");
        }
    }
}
