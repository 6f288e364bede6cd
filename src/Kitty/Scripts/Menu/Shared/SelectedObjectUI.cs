/*
 * Drives a shared panel describing whatever object is selected. UpdateObjectUI stores the item,
 * resets the panel's optional buttons and sections, then branches on the item's runtime type
 * (unit, animal, resource, habitat, point of interest or tumor) to fill the name, description,
 * image, icon and type-specific widgets. A habitat closes this panel and hands off to
 * SelectedHabitat and HabitatHealth instead. The stored item, point of interest and tumor are read
 * later by the tooltip and button handlers, which open the expedition screen centred on the
 * object's map position. The sprite and colour arrays are indexed by the private enums, so their
 * inspector order must match the enum order.
 */
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectedObjectUI : MonoBehaviour
{
    /// <summary>
    /// Each enum value is cast to int and used as an array index, so adding or reordering a value
    /// needs a matching change to the serialized array order.
    /// </summary>
    private enum SelectedObjectImages
    {
        ConstructionSub,
        ExpeditionSub,
        MiningSub,
        TransportSub
    }

    private enum SelectedObjectSprites
    {
        ConstructionSub,
        ExpeditionSub,
        MiningSub,
        TransportSub,
        Habitats,
        POI,
        Resource
    }

    private enum SelectedObjectColours
    {
        Blue,
        Purple,
        Orange,
        Turquoise,
        Green,
        OxygenBlue,
        PowerYellow,
    }

    [Header("Panel")]
    [SerializeField] private GameObject objectPanel;

    [Header("Object Specific Images")]
    [SerializeField] public Sprite[] objectImages;
    [SerializeField] public Sprite[] objectSprites;
    [SerializeField] public Color[] objectSpriteColours;

    [Header("UI")]
    [SerializeField] public TextMeshProUGUI objectDescription;
    [SerializeField] private GameObject objectStatusGameObject;
    [SerializeField] public Text objectStatus;
    [SerializeField] public Text objectName;
    [SerializeField] public Image objectIcon;
    [SerializeField] public Image objectIconBG;
    [SerializeField] public Image objectImage;
    [SerializeField] private Image objectRarityOrStatusIcon;
    [SerializeField] private TextMeshProUGUI objectRarityOrStatus;

    [Header("Object Specific UI")]
    [SerializeField] private GameObject resourceInformation;
    public Image resourceSprite;
    public TextMeshProUGUI resourceName;
    public TextMeshProUGUI resourceAmount;
    public GameObject destroySubButton, sendExhibitionButton;
    [SerializeField] private GameObject pointOfInterestSendSubButton;
    /// <summary>
    /// Set by UpdatePOIUI and read by OnPOIButtonClicked, so the send button only works after a
    /// point of interest has been shown.
    /// </summary>
    private PointOfInterest selectedPointOfInterestReference;
    /// <summary>
    /// Set only in the tumor branch of UpdateObjectUI and not cleared when another item is
    /// selected; the exhibition button is only visible while a tumor is selected.
    /// </summary>
    private AnomalyTumor selectedTumor;

    [Header("Scrolling Text")]
    [SerializeField] public RectTransform descriptionBox;
    [SerializeField] public GameObject highlight;
    [SerializeField] private RectTransform textContainer;

    [Header("Object Specific Reference")]
    private object globalItem;

    [Header("Selected Habitat")]
    public SelectedHabitat selectedHabitat;

    public HabitatHealth habitatHealth;

    private bool PanelStatus
    {
        get => objectPanel.activeSelf; 
        set => objectPanel.SetActive(value);
    }

    /// <summary>
    /// Resets shared state first, so each branch below only turns on what its type needs. An item
    /// that matches no branch leaves the panel open with the texts and images from the previous
    /// selection.
    /// </summary>
    public void UpdateObjectUI(object item)
    {
        globalItem = item;
        PanelStatus = true;
        selectedHabitat.PanelStatus = false; //turn off selected habitat panel
        resourceInformation.SetActive(false); //set resource panel off by default - we want it off for all types except resource
        pointOfInterestSendSubButton.SetActive(false); //disable POI send button
        destroySubButton.SetActive(false); //disable submarine destroy button
        // The exhibition button is visible only for tumors; every other type hides it.
        sendExhibitionButton.SetActive(item is AnomalyTumor);
        // The status line is shown by default; the point-of-interest and tumor branches hide it
        // again.
        objectStatusGameObject.SetActive(true);

        // UpdateSubUI picks an image from the unit's module first; the prefab sprite looked up
        // afterwards replaces it whenever that sprite is not null.
        if (item is ControllableUnit unit)
        {
            destroySubButton.SetActive(true);
            UpdateSubUI(unit);
            Sprite selectedSubSprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.controllableUnitPrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetControllableUnitListIndex(unit.submarineType)].controllableUnitSprite;
            if (selectedSubSprite != null) // Check if the sprite is found and not null
            {
                objectImage.sprite = selectedSubSprite;
            }

        }
        else if (item is AnimalDefinition animal)
        {
            // Animals reuse the Habitats icon and purple background from the shared arrays.
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Purple];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.Habitats];
            //find the correct sprite
            Sprite selectedfishSprite = animal.animalSprite;
            if (selectedfishSprite != null) // Check if the sprite is found and not null
            {
                objectImage.sprite = selectedfishSprite;
            }
            UpdateFishUI(animal);
        }
        else if (item is Resource)
        {
            // Orange is the default resource colour; HydroCurrent and OxygenCollection then
            // replace it with their own colours.
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Orange];
            resourceInformation.SetActive(true);
            Resource resource = item as Resource;

            if (resource.resourceType == ResourceType.HydroCurrent)
            {
                objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.PowerYellow];

            }
            else if (resource.resourceType == ResourceType.OxygenCollection)
            {
                objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.OxygenBlue];
            }


            //update sprite here
            Sprite resourcePickedUpSprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetResourceListIndex(resource.resourceType)].resourceClickedSprite;

            if (resourcePickedUpSprite != null) // Check if the sprite is found and not null
            {
                objectImage.sprite = resourcePickedUpSprite;
            }
            // Called last, so its icon, tint and texts apply on top of the colour chosen above.
            UpdateResourceUI(resource);
        }
        else if (item is Habitat)
        {
            // The panel was turned on above and is turned off here, because habitats are shown on
            // the separate SelectedHabitat panel together with the health display.
            ClosePanel();
            selectedHabitat.UpdateSurroundingElements(item as Habitat);
            habitatHealth.UpdateHabitatHealth(item as Habitat);
        }
        else if (item is PointOfInterest)
        {
            PointOfInterest poi = item as PointOfInterest;
            Sprite poiSprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.pointOfInterestPrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetPOIListIndex(poi.pointOfInterestType)].pointOfInterestSprite;

            if (poiSprite != null) // Check if the sprite is found and not null
            {
                objectImage.sprite = poiSprite;
            }

            objectStatusGameObject.SetActive(false);

            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Turquoise];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.POI];
            // The send-submarine button is only offered while the point of interest is not
            // completed.
            pointOfInterestSendSubButton.SetActive(!poi.poiCompleted);
            UpdatePOIUI(poi);
        } else if (item is AnomalyTumor)
        {
            selectedTumor = item as AnomalyTumor;
            objectName.text = LocalizationManager.Localize(selectedTumor.GetName());
            objectDescription.text = LocalizationManager.Localize(selectedTumor.objectDescription);
            objectImage.sprite = selectedTumor.sprite;
            objectStatusGameObject.SetActive(false);
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Purple];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.POI];
        }
        // Forces the description box to recalculate its layout now, so its size matches the new
        // text in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(descriptionBox);
    }

    /// <summary>
    /// Also stores the point of interest for OnPOIButtonClicked.
    /// </summary>
    public void UpdatePOIUI(PointOfInterest pointOfInterest)
    {
        objectName.text = LocalizationManager.Localize(pointOfInterest.GetName());
        objectDescription.text = LocalizationManager.Localize(pointOfInterest.objectDescription);
        selectedPointOfInterestReference = pointOfInterest;
    }

    /// <summary>
    /// The amount line is chosen in order: infinite deposits first, then depleted when
    /// resourceAmount is zero or below, otherwise current over maximum; for example 40 of 100 shows
    /// "40/100". The name key is built from the enum name, so HydroCurrent looks up
    /// "_HydroCurrentResource".
    /// </summary>
    private void UpdateResourceUI(Resource resource)
    {
        objectName.text = LocalizationManager.Localize(resource.objectName);
        objectDescription.text = LocalizationManager.Localize(resource.objectDescription);
        resourceName.text = LocalizationManager.Localize($"_{resource.resourceType}Resource");
        if (resource.isInfiniteDeposit)
        {
            resourceAmount.text = "INFINITE";
        }
        else if (resource.resourceAmount <= 0)
        {
            resourceAmount.text = "DEPLETED";
        }
        else
        {
            resourceAmount.text = $"{resource.ResourceAmount}/{resource.resourceMaxAmount}";
        }
        // The icon comes from the resource prefab list through GetIndex, is tinted black, and is
        // copied to the resource section's sprite.
        objectIcon.sprite =  SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[(int)SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(resource.resourceType)].resourceSprite;
        objectIcon.color = Color.black;
        resourceSprite.sprite = objectIcon.sprite;

    }

    /// <summary>
    /// Recomputes the unit's state text through its current state, stores it on the unit and shows
    /// it. Modules are checked in order (construction, exploration, mining, transport) and only the
    /// first non-null one sets the image, icon and colour. A unit with none keeps the previous
    /// selection's visuals.
    /// </summary>
    private void UpdateSubUI(ControllableUnit unit)
    {
        objectDescription.text = LocalizationManager.Localize(unit.objectDescription);
        objectName.text = LocalizationManager.Localize(unit.objectName);
        unit.StateDescription = unit.CurrentState.SetControllableUnitText(unit);
        objectStatus.text = unit.StateDescription;

        if (unit.constructionSubmarineModule != null)
        {
            objectImage.sprite = objectImages[(int)SelectedObjectImages.ConstructionSub];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.ConstructionSub];
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Blue];
        }
        else if (unit.explorationSubmarineModule != null)
        {
            objectImage.sprite = objectImages[(int)SelectedObjectImages.ExpeditionSub];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.ExpeditionSub];
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Purple];
            // Exploration subs show their own name followed by the unit name in parentheses, for
            // example "Name(Type)".
            objectName.text = $"{LocalizationManager.Localize(unit.explorationSubmarineModule.subName)}({LocalizationManager.Localize(unit.objectName)})";
        }
        else if (unit.miningSubmarineModule != null)
        {
            objectImage.sprite = objectImages[(int)SelectedObjectImages.MiningSub];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.MiningSub];
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Orange];

        }
        else if (unit.transportationSubmarineModule != null)
        {
            objectImage.sprite = objectImages[(int)SelectedObjectImages.TransportSub];
            objectIcon.sprite = objectSprites[(int)SelectedObjectSprites.TransportSub];
            objectIconBG.color = objectSpriteColours[(int)SelectedObjectColours.Turquoise];
        }
    }

    private void UpdateFishUI(AnimalDefinition animal)
    {
        objectDescription.text = LocalizationManager.Localize(animal.animalDescriptionLocalisationKey);
        objectName.text = LocalizationManager.Localize(animal.animalNameLocalisationKey);
        // The rarity enum value indexes FaunaRarityStrings, and the result is wrapped as
        // "_Wildlife" + string + "RarityText" to form the localization key.
        objectStatus.text = LocalizationManager.Localize($"_Wildlife{SceneReferenceController.SR.menuController.menuControllerClickableObject.FaunaRarityStrings[(int)animal.animalRarity]}RarityText");
    }

    /// <summary>
    /// Finds the expedition object for the stored point of interest, opens full-screen panel 2,
    /// centres the map on that object's world position at zoom 6.0, and opens expedition setup for
    /// it.
    /// </summary>
    public void OnPOIButtonClicked()
    {
        var expedObject = SceneReferenceController.SR.explorationManager.FindExpeditionObjectReferance(selectedPointOfInterestReference);

        //set full screen panel to expedition menu
        SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenFullScreenPanels(2); //2 = expedition

        SceneReferenceController.SR.menuController.menuControllerExploration.uIZoomImage.FocusOnImagePosition(6.0f, SceneReferenceController.SR.menuController.menuControllerExploration.GetMapPositionFromWorldPosition(expedObject.transform.position));
        SceneReferenceController.SR.menuController.menuControllerExploration.expeditionSetup.OpenPanel(expedObject);
    }

    /// <summary>
    /// Only a Habitat produces a tooltip. The header, body and style are written into the current
    /// tooltip module before the tooltip is activated through the menu controller's tooltip
    /// manager.
    /// </summary>
    public void ActivateToolTip()
    {
        if (globalItem == null)
        {
            return;
        }

        if (globalItem is Habitat)
        {
            SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipBody = LocalizationManager.Localize("_FaunaTrapRarityBody");
            SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = LocalizationManager.Localize("_FaunaTrapPopulationHeader");
            SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.LargeDescription;
            SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
        }
    }

    /// <summary>
    /// Hides only this panel; the SelectedHabitat panel keeps its own state.
    /// </summary>
    public void ClosePanel()
    {
        PanelStatus = false;
    }

    /// <summary>
    /// Follows the same flow as OnPOIButtonClicked, but takes the ExpeditionObject component from
    /// the stored tumor; with no tumor stored it does nothing.
    /// </summary>
    public void SendExpeditionClicked()
    {
        if (selectedTumor != null)
        {
            var expedObject = selectedTumor.GetComponent<ExpeditionObject>();
            SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenFullScreenPanels(2); //2 = expedition
            SceneReferenceController.SR.menuController.menuControllerExploration.uIZoomImage.FocusOnImagePosition(6.0f, SceneReferenceController.SR.menuController.menuControllerExploration.GetMapPositionFromWorldPosition(expedObject.transform.position));
            SceneReferenceController.SR.menuController.menuControllerExploration.expeditionSetup.OpenPanel(expedObject);
        }
    }
}
