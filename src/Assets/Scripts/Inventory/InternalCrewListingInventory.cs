/*
 * Fills the list of role slots inside one building or one submarine, one slot per BuildingRole. A
 * filled role shows its crew member with a remove button, and a vacant role shows an add button
 * instead. CreateInventory reuses slots queued in inventoryBase by index, creates the rest, and
 * passes each role to PopulateInventoryUIElements. The submarineAssignement flag picks both the
 * specialist index used for icons and colours and the target of click actions. That index is the
 * open building module's required specialist type on menuControllerClickableObject, or the
 * selected expedition's class on menuControllerExpeditionSetup. PopulateEmptySlot resets a slot to
 * the vacant look and always uses the building source.
 */
using System.Collections.Generic;
using Cinemachine.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using UnityEngine.Events;

public class InternalCrewListingInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    [SerializeField] MenuControllerClickableObject menuControllerClickableObject;
    [SerializeField] MenuControllerExpeditionSetup menuControllerExpeditionSetup;
    [SerializeField] bool submarineAssignement;

    /// <summary>
    /// Returns listOfInventoryItems after writing the first objectList.Count slots; an empty list
    /// writes none.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        int amountOfSpacesToPopulate = 0;

        if (objectList.Count > 0)
        {
            for (int i = 0; i < objectList.Count; i++)
            {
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

                amountOfSpacesToPopulate++;
            }
        }


        return inventoryBase.listOfInventoryItems;
    }



    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        // Expects a BuildingRole; any other type makes the cast throw.
        BuildingRole buildingRole = (BuildingRole)item;

        // The two buttons are swapped by state: the submit button is the remove action for a
        // filled role, and the add button stands in for a vacant one.
        if (buildingRole.crewMemberInRole != null)
        {
            inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(true);
            inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].gameObject.SetActive(false);

            if (buildingRole.crewMemberInRole.crewSpecialistType != Specialists.None)
            {
                // The specialist type is appended through the key made of an underscore and the
                // enum name, so a type named X looks up _X.
                inventoryItem.textItems[(int)InventoryTextData.CrewNameText].text = string.Format("{0} {1} {2}", buildingRole.crewMemberInRole.crewFirstName, buildingRole.crewMemberInRole.crewLastName, LocalizationManager.Localize("_" + buildingRole.crewMemberInRole.crewSpecialistType.ToString()));
            }
            else
            {
                inventoryItem.textItems[(int)InventoryTextData.CrewNameText].text = string.Format("{0} {1}", buildingRole.crewMemberInRole.crewFirstName, buildingRole.crewMemberInRole.crewLastName);
            }

            if (submarineAssignement == false)
            {
                // The required specialist type, cast to int, indexes three arrays on
                // menuControllerClickableObject. Each array needs an entry for every value that
                // can occur, and CurrentBuildingModule must be set in building mode.
                inventoryItem.imagesItems[(int)InventoryImageData.SpecialistIcon].sprite = menuControllerClickableObject.allCrewSkillImages[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
                inventoryItem.imagesItems[(int)InventoryImageData.SpecialistBorder].color = menuControllerClickableObject.skillBackgroundColours[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = menuControllerClickableObject.skillColours[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.RemoveAllListeners();
                // The lambda captures inventoryIndex, so a click removes by this slot's position
                // in the list rather than by the role object. Listeners are cleared first because
                // the slot is reused.
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { menuControllerClickableObject.OnClickRemoveCrewFromBuilding(inventoryIndex); });
            }
            else
            {
                // Submarine mode indexes the same three arrays with the selected expedition's
                // class instead of a building's specialist type.
                inventoryItem.imagesItems[(int)InventoryImageData.SpecialistIcon].sprite = menuControllerClickableObject.allCrewSkillImages[(int)menuControllerExpeditionSetup.selectedExpeditionObject.expeditionClass];
                inventoryItem.imagesItems[(int)InventoryImageData.SpecialistBorder].color = menuControllerClickableObject.skillBackgroundColours[(int)menuControllerExpeditionSetup.selectedExpeditionObject.expeditionClass];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = menuControllerClickableObject.skillColours[(int)menuControllerExpeditionSetup.selectedExpeditionObject.expeditionClass];
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.RemoveAllListeners();
                inventoryItem.buttons[(int)InventoryButtonData.Submit].onClick.AddListener(delegate { menuControllerExpeditionSetup.RemoveCrewFromSubmarine(inventoryIndex); });
            }


        }
        else //empty building role, we display the vacant slot and remove the health and morale values
        {
            inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(false);
            inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].gameObject.SetActive(true);
            inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].onClick.RemoveAllListeners();


            // Stays empty unless the role is locked from auto-assignment, in which case the
            // localized lock label becomes a prefix; when empty, the formatted text starts with a
            // space.
            string autoAssignCheck = "";
            if (buildingRole.autoAssignmentLocked)
            {
                autoAssignCheck = LocalizationManager.Localize("_SlotLocked");
            }


            // Wording priority: a required specialist gives the add-specialist text, and a
            // building module without a habitation module gives the generic add text. A role with
            // no building module, or one on a habitation module, shows the vacant-room text
            // without the lock prefix.
            if (buildingRole.specialistTypeRequired != Specialists.None)
            {
                inventoryItem.textItems[(int)InventoryTextData.EmptySlotText].text = string.Format("{0} {1} {2}", autoAssignCheck, LocalizationManager.Localize("_Add"), LocalizationManager.Localize("_" + buildingRole.specialistTypeRequired.ToString()));
            }
            else if(buildingRole.buildingModule != null && buildingRole.buildingModule.habitationModule == null)
            {
                inventoryItem.textItems[(int)InventoryTextData.EmptySlotText].text = string.Format("{0} {1}", autoAssignCheck, LocalizationManager.Localize("_BuildingCrewAddCrewText") );
            }
            else
            {
                inventoryItem.textItems[(int)InventoryTextData.EmptySlotText].text = LocalizationManager.Localize("_VacantRoom");
            }

            // Vacant roles show dashes for integrity and morale, replacing values a reused slot
            // may still hold.
            inventoryItem.textItems[(int)InventoryTextData.IntegrityValue].text = "-";
            inventoryItem.textItems[(int)InventoryTextData.MoraleText].text = "-";

            if (submarineAssignement == false)
            {
                inventoryItem.imagesItems[(int)InventoryImageData.SpecialistBorder].color = menuControllerClickableObject.skillBackgroundColours[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = menuControllerClickableObject.skillColours[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
                // Unlike the remove action, the add action passes the BuildingRole itself rather
                // than the slot index.
                inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].onClick.AddListener(delegate { menuControllerClickableObject.OpenAllCrewPanel(buildingRole); });
            }
            else
            {
                inventoryItem.imagesItems[(int)InventoryImageData.SpecialistBorder].color = menuControllerClickableObject.skillBackgroundColours[(int)menuControllerExpeditionSetup.selectedExpeditionObject.expeditionClass];
                inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = menuControllerClickableObject.skillColours[(int)menuControllerExpeditionSetup.selectedExpeditionObject.expeditionClass];
                inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].onClick.AddListener(delegate { menuControllerExpeditionSetup.OpenAllCrewPanel(buildingRole); });
            }
        }

    }

    /// <summary>
    /// Resets a slot to the vacant look from the current building module's required specialist
    /// type, whatever submarineAssignement holds. It clears the add button's listeners and adds
    /// none here. Unlike the vacant branch above, it also sets the specialist icon sprite and
    /// leaves the empty-slot text as it was.
    /// </summary>
    public void PopulateEmptySlot(InventoryItem inventoryItem)
    {

        inventoryItem.textItems[(int)InventoryTextData.IntegrityValue].text = "-";
        inventoryItem.textItems[(int)InventoryTextData.MoraleText].text = "-";
        inventoryItem.buttons[(int)InventoryButtonData.Submit].gameObject.SetActive(false);
        inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].gameObject.SetActive(true);
        inventoryItem.buttons[(int)InventoryButtonData.AddToSelection].onClick.RemoveAllListeners();
        inventoryItem.imagesItems[(int)InventoryImageData.SpecialistIcon].sprite = menuControllerClickableObject.allCrewSkillImages[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
        inventoryItem.imagesItems[(int)InventoryImageData.SpecialistBorder].color = menuControllerClickableObject.skillBackgroundColours[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
        inventoryItem.imagesItems[(int)InventoryImageData.BuildingIconBorder].color = menuControllerClickableObject.skillColours[(int)menuControllerClickableObject.CurrentBuildingModule.buildingRequiredSpecialistType];
    }

}
