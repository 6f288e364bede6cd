/*
 * Fills a list of crew members for a crew picker, one reusable slot per CrewListingInfo, and wires
 * each slot's submit button to the action that fits that crew member's state. CreateInventory
 * walks the input list. It reuses slots already queued in inventoryBase by index, asks
 * inventoryBase to create any beyond that, and hands each slot to PopulateInventoryUIElements.
 * That method first resets colours and listeners. It then takes exactly one state branch in a
 * fixed priority (imprisoned, incapacitated, on a submarine, Unemployable trait, otherwise working
 * or unassigned) and ends with specialist, vital and trait visuals that every slot gets. The
 * submarineAssignment flag is read only in the last state branch, where it chooses between
 * assigning to a building or brig and assigning to a submarine.
 */
using System.Collections.Generic;
using Cinemachine.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Assets.SimpleLocalization;
using UnityEngine.Events;

public class ExternalCrewListingInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    [SerializeField] MenuControllerClickableObject menuControllerClickableObject;
    [SerializeField] MenuControllerExpeditionSetup menuControllerExpeditionSetup;
    [SerializeField] bool submarineAssignment;

    public GameObject noAvailableCrewObject;

    private char infinitySymbol = '∞';
    /// <summary>
    /// Indexed by CrewListColours values cast to int, so the inspector list needs an entry at every
    /// index used below: Background_Default, Lifespan, HealthVitalCauseOfDeath,
    /// MutedBuildingAssignment and InjuredBackground.
    /// </summary>
    [SerializeField] List<Color> crewAssignmentColours = new List<Color>(0);
    /// <summary>
    /// Only entry 3 is read here, as the building icon for imprisoned, incapacitated, Unemployable
    /// and unassigned crew, so the list needs at least four entries.
    /// </summary>
    [SerializeField] List<Sprite> buildingIcons = new List<Sprite>(0);

    /// <summary>
    /// Returns inventoryBase.listOfInventoryItems after writing the first objectList.Count slots;
    /// slots beyond that count are not touched by this method.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        //if the current list does not have any listings, then we set an "NO CREW" listing
        if (objectList.Count <= 0)
        {
            // With an empty list only the placeholder changes, because the loop below runs zero
            // times.
            noAvailableCrewObject.SetActive(true);
        }
        else
        {
            noAvailableCrewObject.SetActive(false);
        }

        for (int i = 0; i < objectList.Count; i++)
        {
            // Slots already queued are reused by position. For example, with 3 queued slots and 5
            // crew, indices 0 to 2 are reused and slots for 3 and 4 are created.
            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem inventoryitem = (InventoryItem)inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(inventoryitem, objectList[i], i);
            }
            else
            {
                InventoryItem inventoryItem = (InventoryItem)inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
        }

        return inventoryBase.listOfInventoryItems;
    }


    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        //here we populate the listing
        inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.RemoveAllListeners();
        // Listeners are cleared first because slots are reused between refreshes; without that,
        // actions bound for a previous crew member would still fire. The hover-panel close is
        // added first, so on every click it runs before whatever branch-specific action is added
        // below.
        inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel(); });

        CrewListingInfo crewListingInfo = (CrewListingInfo)item;

        Crew crewToInsert = crewListingInfo.crew;

        inventoryItem.crew = crewToInsert;
        // These defaults are reset on every call because the branches below override them only in
        // some states, and a reused slot would otherwise keep the previous crew member's tint.
        inventoryItem.imagesItems[(int)InventoryImageData.BackgroundColour].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
        inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].color = Color.black;
        // Set both ways, so the caution image shows only for key crew and is hidden again on a
        // reused slot.
        inventoryItem.imagesItems[(int)InventoryImageData.CautionImage].enabled = crewListingInfo.isKeyCrew;
        
        if (!crewListingInfo.isAccessable)
        {
            inventoryItem.gameObjects[(int)InventoryGameObjectData.LinkIcon].SetActive(true);          
        }
        else
        {
            inventoryItem.gameObjects[(int)InventoryGameObjectData.LinkIcon].SetActive(false);          
        }

        // Green is the default for every crew member, including those showing N/A; only the
        // low-lifespan case below replaces it.
        inventoryItem.textItems[(int)InventoryTextData.LifespanValueText].color = UIStyle.Instance.GetColour(UIColours.Green);
        inventoryItem.imagesItems[(int)InventoryImageData.HeartBackgroundIcon].color = UIStyle.Instance.GetColour(UIColours.DarkGreen);
        inventoryItem.imagesItems[(int)InventoryImageData.HeartIcon].color = UIStyle.Instance.GetColour(UIColours.Green);

        if (crewToInsert.hasLifespan)
        {
            inventoryItem.textItems[(int)InventoryTextData.LifespanValueText].text = crewToInsert.CrewLifespanDisplay;

            // The threshold is inclusive: a crewLifespan of 5 switches to the warning colours,
            // while 6 keeps the green set above.
            if (crewToInsert.crewLifespan <= 5)
            {
                inventoryItem.textItems[(int)InventoryTextData.LifespanValueText].color = crewAssignmentColours[(int)CrewListColours.Lifespan];
                inventoryItem.imagesItems[(int)InventoryImageData.HeartBackgroundIcon].color = crewAssignmentColours[(int)CrewListColours.HealthVitalCauseOfDeath];
                inventoryItem.imagesItems[(int)InventoryImageData.HeartIcon].color = crewAssignmentColours[(int)CrewListColours.Lifespan];
            }
        }
        else
        {
            // This literal is shown as is and is not passed through LocalizationManager.
            inventoryItem.textItems[(int)InventoryTextData.LifespanValueText].text = "N/A";
        }


        inventoryItem.textItems[(int)InventoryTextData.CrewNameText].text = string.Format("{0} {1}", crewToInsert.crewFirstName, crewToInsert.crewLastName);
        inventoryItem.textItems[(int)InventoryTextData.CrewNameText].color = UIStyle.Instance.GetColour(UIColours.Black);
        
        // Branch order sets priority: a crew member with a prison role shows as imprisoned even if
        // also incapacitated, on a submarine or Unemployable. Only the first matching branch adds
        // a click action.
        if(crewToInsert.crewPrisonRole != null)
        {
            // Imprisoned crew cannot be picked; a click only raises the cannot-assign notification
            // for this crew member.
            inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.crewManager.crewAssignmentManager.CannotAssignCrewNotification(crewToInsert); });
            inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text = LocalizationManager.Localize("_ImprisonedCrew");
            inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = buildingIcons[3];
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
            inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = crewAssignmentColours[(int)CrewListColours.MutedBuildingAssignment];
            inventoryItem.imagesItems[(int)InventoryImageData.BackgroundColour].color = crewAssignmentColours[(int)CrewListColours.MutedBuildingAssignment];
        }
        else if (crewToInsert.IsCrewMemberIncapacitated)
        {            
            // Incapacitated crew can still be picked when the open building has a brig module, and
            // then a click sends them to the brig. With any other building, or none open, the
            // click only shows the cannot-assign notification.
            if (SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule != null && SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.brigmodule != null)
            {
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.AssignCrewToBrig(crewToInsert); }) ;

            }
            else
            {
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.crewManager.crewAssignmentManager.CannotAssignCrewNotification(crewToInsert); });
            }

            // Sickness gets a dark green circle and row background. Any other injury keeps the
            // default row background and uses the InjuredBackground circle, though the unassigned
            // override after these branches can still replace the row colour.
            if(crewToInsert.CurrentInjuryType == CrewHealthAffector.Sickness)
            {
                inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text = LocalizationManager.Localize("_SickCrew");
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = buildingIcons[3];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
                inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = UIStyle.Instance.GetColour(UIColours.DarkGreen);
                inventoryItem.imagesItems[(int)InventoryImageData.BackgroundColour].color = UIStyle.Instance.GetColour(UIColours.DarkGreen);
            }
            else
            {
                inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text = LocalizationManager.Localize("_InjuredCrew");
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = buildingIcons[3];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
                inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = crewAssignmentColours[(int)CrewListColours.InjuredBackground];
            }
        }
        else if (crewToInsert.crewSubmarineRole != null)
        {
            // Crew already on a submarine are refused with a negative alert panel instead of the
            // cannot-assign notification used by the other refused states.
            inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel( LocalizationManager.Localize("_CantAssignSubCrew") ,OutcomePanels.Negative); });
            inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text = LocalizationManager.Localize("_ExplorationSubmarines");
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = UIStyle.Instance.GetSprite(UISprites.SubPropeller);
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = UIStyle.Instance.GetColour(UIColours.Black);
            inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = UIStyle.Instance.GetColour(UIColours.Grey);
        }
        else if(crewToInsert.trait == ECATrait.Unemployable)
        {
            // Crew with the Unemployable trait are refused like imprisoned crew, and their row and
            // circle take the muted colour of that trait.
            inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.crewManager.crewAssignmentManager.CannotAssignCrewNotification(crewToInsert); });
            inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text =  LocalizationManager.Localize("_UnemployableCrew");
            inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = buildingIcons[3];
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
            inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(ECATrait.Unemployable);
            inventoryItem.imagesItems[(int)InventoryImageData.BackgroundColour].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(ECATrait.Unemployable);
        }
        else
        {
            if (crewToInsert.crewWorkplaceRole != null)
            {
                // The role text is the localized building name followed by whatever
                // GetBuildingNumber returns for that building module, separated by a space.
                inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text = string.Format("{0} {1}", LocalizationManager.Localize(crewToInsert.crewWorkplaceRole.buildingModule.objectName), SceneReferenceController.SR.buildingManager.GetBuildingNumber(crewToInsert.crewWorkplaceRole.buildingModule));
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = crewAssignmentColours[(int)CrewListColours.MutedBuildingAssignment];
                inventoryItem.imagesItems[(int)InventoryImageData.BackgroundColour].color = UIStyle.Instance.GetCrewSpecialistColour(crewToInsert.crewWorkplaceRole.specialistTypeRequired);
                // The sprite lookup takes two steps: the workplace building type gives an index in
                // the prefab scriptable object's building list, and that index gives the sprite.
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(crewToInsert.workplaceBuildingModule.buildingType));
                inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = UIStyle.Instance.GetRelatedBuildingColour(crewToInsert.workplaceBuildingModule);
            }
            else
            {
                inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].text = LocalizationManager.Localize("_CrewRoleUnemployedText");
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].sprite = buildingIcons[3];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIcon].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
                inventoryItem.imagesItems[(int)InventoryImageData.CircleBackground].color = crewAssignmentColours[(int)CrewListColours.InjuredBackground];
            }

            //we need to change the assigntment type of working crew members
            if(submarineAssignment == false) //assigning crew to a building
            {
                // In building mode an open brig takes precedence here too, so working or
                // unassigned crew are sent to the brig exactly as incapacitated crew are.
                if (SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule != null && SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.brigmodule != null)
                {
                    inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerClickableObject.AssignCrewToBrig(crewToInsert); });
                }
                else
                {
                    // These two listeners run in the order added: first the crew member is
                    // assigned to the role held in buildingRoleToFill, then OpenAllCrewPanel is
                    // called with null.
                    inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(crewToInsert, SceneReferenceController.SR.menuController.menuControllerClickableObject.buildingRoleToFill, true, false); });
                    inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { menuControllerClickableObject.OpenAllCrewPanel(null); });
                }
            }
            else //assigning crew to a submarine
            {
                // In submarine mode working and unassigned crew are handed to the expedition
                // setup, with no brig check.
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { SceneReferenceController.SR.menuController.menuControllerExploration.expeditionSetup.AssignCrewToSubmarine(crewToInsert); });
            }
        }


        //specialist properties of the listing - if this is a specialist, we should apply the corrosponding specialist skill background colour depending on what specialist type they are
        inventoryItem.imagesItems[(int)InventoryImageData.SpecialistIcon].color = UIStyle.Instance.GetCrewSpecialistColour(crewToInsert.crewSpecialistType);
        // This runs after the state branches, so the specialist colours are the same in every
        // state; the border colour can still be replaced just below.
        inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = UIStyle.Instance.GetCrewSpecialistColour(crewToInsert.crewSpecialistType);
        inventoryItem.imagesItems[(int)InventoryImageData.SpecialistBackground].color = UIStyle.Instance.GetCrewSpecialistColour(crewToInsert.crewSpecialistType);
        inventoryItem.imagesItems[(int)InventoryImageData.SpecialistTypeIcon].color = UIStyle.Instance.GetColour(UIColours.Black);
        inventoryItem.imagesItems[(int)InventoryImageData.SpecialistTypeIcon].sprite = UIStyle.Instance.GetSpecialistSprite(crewToInsert.crewSpecialistType);
        
        // This overrides the branches above for any crew member with no workplace role, no prison
        // role and no Unemployable trait, including incapacitated or submarine crew. For example,
        // a sick crew member without a workplace ends with the InjuredBackground row instead of
        // the dark green set earlier.
        if (crewToInsert.crewWorkplaceRole == null && crewToInsert.crewPrisonRole == null && crewToInsert.trait != ECATrait.Unemployable) //Set default background to unemployed
        {
            inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = crewAssignmentColours[(int)CrewListColours.InjuredBackground];
            inventoryItem.imagesItems[(int)InventoryImageData.BackgroundColour].color = crewAssignmentColours[(int)CrewListColours.InjuredBackground];
            inventoryItem.textItems[(int)InventoryTextData.CrewRoleText].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
        }

        VitalInstance foundVital;
        // Key 1 is also the vital the hospital list shows as a health percentage. If the key is
        // missing, TryGetValue sets foundVital to the type's default value.
        crewToInsert.vitalValues.TryGetValue(1, out foundVital);

        inventoryItem.textItemsTMP[(int)InventoryImageData.IntegrityValue].text = foundVital.currentValue.ToString();
        // The integrity value turns to the Lifespan warning colour whenever the crew member is
        // incapacitated, whatever the number is.
        if (crewToInsert.IsCrewMemberIncapacitated)
        {
            inventoryItem.textItemsTMP[(int)InventoryImageData.IntegrityValue].color = crewAssignmentColours[(int)CrewListColours.Lifespan];
        }
        else
        {
            inventoryItem.textItemsTMP[(int)InventoryImageData.IntegrityValue].color = crewAssignmentColours[(int)CrewListColours.Background_Default];
        }


        //handle the trait checker properties
        inventoryItem.imagesItems[(int)InventoryImageData.TraitBackgroundCircle].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(crewToInsert.trait);
        // The trait visuals come from crewTraitManager for every slot regardless of state, and the
        // check circle is switched on each time.
        inventoryItem.imagesItems[(int)InventoryImageData.TraitCheckCircle].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(crewToInsert.trait);
        inventoryItem.imagesItems[(int)InventoryImageData.TraitCheckCircle].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(crewToInsert.trait);

        inventoryItem.imagesItems[(int)InventoryImageData.TraitCheckCircle].gameObject.SetActive(true);
    }
}
