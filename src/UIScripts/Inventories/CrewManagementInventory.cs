/*
 * Shows one row per crew member. CreateInventory reuses pooled slots from inventoryBase by index
 * and creates new ones past the pool; PopulateInventoryUIElements writes specialist, name, vitals,
 * ailments, lifespan, current status and trait into the slot's text and image arrays. The status
 * line follows a fixed precedence: incapacitated, then imprisoned, then workplace, then submarine,
 * then unemployed. Slot elements are addressed by fixed indices, so the slot's text and image
 * lists must be laid out in the order this code expects.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CrewManagementInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;

    /// <summary>
    /// Refreshed from UIStyle.Instance at the start of every populate call, so it is only set once
    /// PopulateInventoryUIElements has run.
    /// </summary>
    UIStyle style;

    #region Create Crew Inventory
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        //for each item to be displayed
        for (int i = 0; i < objectList.Count; i++)
        {
            //does the slot already exist?
            if (inventoryBase.queuedSlots.Count > i)
            {
                //get and populate the inventory
                InventoryItem newInventoryItem = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(newInventoryItem, objectList[i], i);
            }
            else
            {
                //create the slot and add data
                InventoryItem newInventoryItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(newInventoryItem, objectList[i], i);
            }
        }

        // Slots pooled beyond objectList.Count are neither hidden nor cleared; only the first
        // objectList.Count slots are rewritten.
        return inventoryBase.listOfInventoryItems;
    }

    #endregion

    #region Populate Crew Inventory
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        style = UIStyle.Instance;

        // Throws InvalidCastException for anything that is not a Crew, so the list passed to
        // CreateInventory must hold crew members only.
        Crew newCrewMember = (Crew)item;

        // The specialist enum name is prefixed with an underscore to form the localization key, so
        // a value X looks up "_X".
        inventoryItem.textItemsTMP[0].text = LocalizationManager.Localize(string.Format("_{0}", newCrewMember.crewSpecialistType));
        inventoryItem.imagesItems[0].color = style.GetCrewSpecialistColour(newCrewMember.crewSpecialistType);
        inventoryItem.imagesItems[1].sprite =  style.GetSpecialistSprite(newCrewMember.crewSpecialistType);
        inventoryItem.imagesItems[2].color = style.GetCrewSpecialistColour(newCrewMember.crewSpecialistType);
        
        inventoryItem.textItemsTMP[1].text = newCrewMember.crewFirstName + " " + newCrewMember.crewLastName;
        // Indices 1 to 3 pick three vital values, written into text elements 2 to 4 with plain
        // ToString and no formatting.
        inventoryItem.textItemsTMP[2].text = newCrewMember.GetCrewVitalValue(1).ToString();
        inventoryItem.textItemsTMP[3].text = newCrewMember.GetCrewVitalValue(2).ToString();
        inventoryItem.textItemsTMP[4].text = newCrewMember.GetCrewVitalValue(3).ToString();
        inventoryItem.textItemsTMP[6].text = newCrewMember.GetCrewAilments();


        // Incapacitation outranks every role. This branch only rewrites the status text, so the
        // colour of text 7 and the sprite and colours of images 3, 4 and 7 keep what the reused
        // slot last showed.
        if (newCrewMember.IsCrewMemberIncapacitated)
        {
            if (newCrewMember.CurrentInjuryType == CrewHealthAffector.Sickness)
            {
                inventoryItem.textItemsTMP[7].text = LocalizationManager.Localize("_SickCrew");
            }
            else
            {
                inventoryItem.textItemsTMP[7].text = LocalizationManager.Localize("_InjuredCrew");
            }          
        }
        else if (newCrewMember.crewPrisonRole != null)
        {
            //set up for prison role
            //display role role
            inventoryItem.textItemsTMP[7].text = LocalizationManager.Localize("_ImprisonedCrew");
            inventoryItem.textItemsTMP[7].color = style.GetColour(UIColours.DAFFEA);
            inventoryItem.imagesItems[3].sprite = style.GetSprite(UISprites.Unemployed);
            inventoryItem.imagesItems[3].color = style.GetColour(UIColours.DAFFEA);
            inventoryItem.imagesItems[4].color = style.GetColour(UIColours.Black);
            inventoryItem.imagesItems[7].color = style.GetColour(UIColours.Black);
        }
        else
        {
            //set colours and sprites
            inventoryItem.imagesItems[3].color = style.GetColour(UIColours.Black);
            inventoryItem.imagesItems[4].color = style.GetColour(UIColours.DAFFEA);
            inventoryItem.imagesItems[7].color = style.GetColour(UIColours.Grey);
            inventoryItem.textItemsTMP[7].color = style.GetColour(UIColours.DAFFEA);

            // The label joins the localized building name with its building number; the icon and
            // its colour come from workplaceBuildingModule and its building type.
            if (newCrewMember.crewWorkplaceRole != null)
            {
                //display role role
                inventoryItem.textItemsTMP[7].text = string.Format("{0} {1}", LocalizationManager.Localize(newCrewMember.crewWorkplaceRole.buildingModule.objectName), SceneReferenceController.SR.buildingManager.GetBuildingNumber(newCrewMember.crewWorkplaceRole.buildingModule));
                inventoryItem.imagesItems[3].sprite = SceneReferenceController.SR.prefabManager.GetBuildingSprite(SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(newCrewMember.workplaceBuildingModule.buildingType));
                inventoryItem.imagesItems[4].color = style.GetRelatedBuildingColour(newCrewMember.workplaceBuildingModule);
            }
            else if (newCrewMember.crewSubmarineRole != null)
            {
                //display submarine role
                inventoryItem.textItemsTMP[7].text = LocalizationManager.Localize("_ExplorationSubmarines");
                inventoryItem.imagesItems[3].sprite = style.GetSprite(UISprites.SubPropeller);
                inventoryItem.imagesItems[4].color = style.GetColour(UIColours.DAFFEA);
            }
            else
            {
                //display role role
                inventoryItem.textItemsTMP[7].text = LocalizationManager.Localize("_CrewRoleUnemployedText");
                inventoryItem.imagesItems[3].sprite = style.GetSprite(UISprites.Unemployed);
                inventoryItem.imagesItems[4].color = style.GetColour(UIColours.DAFFEA);
            }
        }   


        //check if crew has a lifespand.

        if (newCrewMember.hasLifespan)
        {
            // Reached only when hasLifespan is set; crew without one show "N/A" instead of the
            // display string.
            inventoryItem.textItemsTMP[5].text = newCrewMember.CrewLifespanDisplay;
        }
        else
        {
            inventoryItem.textItemsTMP[5].text = "N/A";
        }
      

        // Trait text is written for every crew member, whichever icon branch runs below.
        inventoryItem.textItemsTMP[8].text = newCrewMember.GetCrewTrait();

        //set up the trait
        if (newCrewMember.IsCrewAggressive)
        {
            // An aggressive crew member shows the Aggressive trait colour and icon in place of its
            // own trait. Image 6's colour is not set in this branch, so it keeps its previous
            // value.
            inventoryItem.imagesItems[5].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitColour(ECATrait.Aggressive);
            inventoryItem.imagesItems[6].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(ECATrait.Aggressive);
        }
        else
        {
            // Non-aggressive crew use the muted trait colour for the background and a separate
            // icon colour for the trait icon.
            inventoryItem.imagesItems[5].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetMutedTraitColour(newCrewMember.trait);
            inventoryItem.imagesItems[6].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(newCrewMember.trait);
            inventoryItem.imagesItems[6].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(newCrewMember.trait);
        }
    }

    #endregion


}
