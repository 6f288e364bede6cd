/*
 * Drives one crew slot of a building or submarine panel through index-addressed lists of images,
 * two buttons and three panel objects set in the inspector. ChangeCrewSlots reads the role at a
 * given index and puts the slot into one of three states, automated, occupied or empty,
 * recolouring icons and rebinding click listeners to whichever menu controller is assigned.
 * DeactivateCrewSlots marks the slot unavailable and DisplayCrewOnPanels shows only the required
 * specialist. The two ShowCrewInfo methods fill the clickable-object menu's shared hover panel
 * with one crew member's name, trait, specialist, workplace, lifespan and vitals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using Assets.SimpleLocalization;

public class InternalCrewAssignment : MonoBehaviour
{
    
    /// <summary>
    /// Positions are fixed: image 0's colour is copied onto the visible button, image 1's sprite
    /// and colour are mirrored into image 3 for the empty-state button or image 4 for the filled
    /// one, and images 5 and 6 take the required specialist's colour; the lists need at least seven
    /// images, two buttons and three objects or the index calls throw.
    /// </summary>
    public List<Image> images = new List<Image>(0);
    /// <summary>
    /// ChangeCrewSlots shows buttons[0] for an empty slot and buttons[1] for an automated or
    /// occupied one.
    /// </summary>
    public List<SharedButtonBehaviour> buttons = new List<SharedButtonBehaviour>(0);
    /// <summary>
    /// Objects 0 and 1 are shown while the slot is available and object 2 while it is not.
    /// </summary>
    public List<GameObject> gameObjects = new List<GameObject>(0);

    /// <summary>
    /// Refreshed from UIStyle.Instance at the start of each instance setup method; the static
    /// ShowCrewInfo does not use it.
    /// </summary>
    UIStyle uIStyle;

    /// <summary>
    /// When both controllers are set the clickable-object menu is used; with neither set the
    /// buttons get no click listeners.
    /// </summary>
    [SerializeField] MenuControllerClickableObject menuControllerClickableObject = default;
    [SerializeField] MenuControllerExpeditionSetup menuControllerExpeditionSetup = default;
    /// <summary>
    /// isAssigned gates ShowCrewInfo(int); all three flags are rewritten by ChangeCrewSlots on
    /// every call.
    /// </summary>
    public bool isAssigned;
    public bool isSlotLocked;
    public bool isAutomated;

    public string toolTipString;

    /// <summary>
    /// Setup for each individual slot to use heuristic
    /// </summary>
    /// <param name="buildingRole"></param>
    /// <param name="index"></param>
    public void ChangeCrewSlots(ref List<BuildingRole> buildingRole, int index)
    {
        // The list is passed by ref but only read. The role at index and the index itself are
        // captured by the listener lambdas below, so a later click acts on that role object and
        // slot number.
        uIStyle = UIStyle.Instance;

        BuildingRole tempBuildingRole = buildingRole[index];
        gameObjects[0].SetActive(true);//showing panel
        gameObjects[1].SetActive(true);//showing panel
        gameObjects[2].SetActive(false);//disabling panel
        // Images 5 and 6 take the required specialist colour in every state, before the state
        // branches run.
        images[5].color = uIStyle.GetCrewSpecialistColour(tempBuildingRole.specialistTypeRequired); 
        images[6].color = uIStyle.GetCrewSpecialistColour(tempBuildingRole.specialistTypeRequired);

        isAutomated = tempBuildingRole.IsAutomated;
        // An automated slot is locked and unassigned; listeners on buttons[1] are cleared and none
        // added, so clicking it does nothing.
        if (tempBuildingRole.IsAutomated) //Automated
        {
            isAssigned = false;
            isSlotLocked = true;
            buttons[0].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(true);

            //Remove all listeners
            buttons[1].OnPointerRightClickEvent.RemoveAllListeners();
            buttons[1].OnPointerLeftClickEvent.RemoveAllListeners();
            
            //Set Colors on Button
            images[0].color = uIStyle.GetCrewSpecialistDarkColour(tempBuildingRole.specialistTypeRequired);
            images[1].color = uIStyle.GetColour(UIColours.Black);
            images[1].sprite = uIStyle.GetSprite(UISprites.AutomatedRole);
            buttons[1].button.image.color = images[0].color;
            images[4].sprite = images[1].sprite;
            images[4].color = images[1].color;


            return;
        }
        else if((tempBuildingRole.crewMemberInRole != null)) //Has Crew
        {
            isAssigned = true;
            isSlotLocked = false;
            toolTipString = "_RemoveCrewToolTipHeader";
            buttons[0].gameObject.SetActive(false);
            buttons[1].gameObject.SetActive(true);
            images[0].color = uIStyle.GetCrewSpecialistColour(tempBuildingRole.crewMemberInRole.crewSpecialistType);
            images[1].color = uIStyle.GetColour(UIColours.Black);
            images[1].sprite = uIStyle.GetSpecialistSprite(tempBuildingRole.crewMemberInRole.crewSpecialistType);

            //Remove all listeners
            buttons[1].OnPointerRightClickEvent.RemoveAllListeners();
            buttons[1].OnPointerLeftClickEvent.RemoveAllListeners();

            //Resident reassignment
            if (menuControllerClickableObject != null)
            {
                // In a building menu both left and right click remove the crew at this index and
                // hide the tooltip; in expedition setup only left click removes them from the
                // submarine.
                buttons[1].OnPointerLeftClickEvent.AddListener(() => menuControllerClickableObject.OnClickRemoveCrewFromBuilding(index));
                buttons[1].OnPointerLeftClickEvent.AddListener(() => SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip());

                buttons[1].OnPointerRightClickEvent.AddListener(() => menuControllerClickableObject.OnClickRemoveCrewFromBuilding(index));
                buttons[1].OnPointerRightClickEvent.AddListener(() => SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip());
            }
            else if (menuControllerExpeditionSetup != null)
            {
                buttons[1].OnPointerLeftClickEvent.AddListener(() => menuControllerExpeditionSetup.RemoveCrewFromSubmarine(index));
            }

            // Copying after the icon is set keeps the button and image 4 in step with image 0 and
            // image 1.
            buttons[1].button.image.color = images[0].color;

            images[4].sprite = images[1].sprite;
            images[4].color = images[1].color;


            // Runs after the mirror so the aggressive trait colour replaces the specialist colour
            // in both image 1 and image 4.
            if (tempBuildingRole.crewMemberInRole.IsCrewAggressive)
            {
                images[4].color = images[1].color = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitCrewIconColour(ECATrait.Aggressive);
            }

        }
        else //Empty
        {
            // An empty slot's lock flag mirrors the role's autoAssignmentLocked; a locked slot
            // shows the lock icon, an unlocked one shows an add prompt.
            isAssigned = false;
            isSlotLocked = tempBuildingRole.autoAssignmentLocked;
            if (tempBuildingRole.autoAssignmentLocked)
            {
                images[0].color = Color.black;
                images[1].sprite = uIStyle.GetSprite(UISprites.Lock);
                images[1].color = uIStyle.GetColour(UIColours.DAFFEA);
                toolTipString = "_CrewSlotLocked";
            }
            else
            {
                toolTipString = "_AddCrewToolTipHeader";
                images[0].color = Color.black;
                // Residential roles show the Generalist icon whatever specialist type they list;
                // other roles show their required specialist's icon.
                if (tempBuildingRole.roleType == RoleType.Residential)
                {
                    images[1].sprite = uIStyle.GetSpecialistSprite(CrewSpecialistType.Generalist);
                }
                else
                {
                    images[1].sprite = uIStyle.GetSpecialistSprite(tempBuildingRole.specialistTypeRequired);
                }
                images[1].color = uIStyle.GetCrewSpecialistDarkColour(tempBuildingRole.specialistTypeRequired);
                images[2].color = uIStyle.GetCrewSpecialistDarkColour(tempBuildingRole.specialistTypeRequired);
            }

            buttons[0].gameObject.SetActive(true);
            buttons[1].gameObject.SetActive(false);

            //Remove all listeners
            buttons[0].OnPointerLeftClickEvent.RemoveAllListeners();
            buttons[0].OnPointerRightClickEvent.RemoveAllListeners();

            
            
            // Left click opens the crew list for this role and right click calls the slot-lock
            // handler with the index; expedition setup binds only left click.
            if (menuControllerClickableObject != null)
            {
                buttons[0].OnPointerLeftClickEvent.AddListener(() => menuControllerClickableObject.OpenAllCrewPanel(tempBuildingRole));
                buttons[0].OnPointerRightClickEvent.AddListener(() => menuControllerClickableObject.OnClickLockCrewSlot(index));
            }
            else if (menuControllerExpeditionSetup != null)
            {
                buttons[0].OnPointerLeftClickEvent.AddListener(() => menuControllerExpeditionSetup.OpenAllCrewPanel(tempBuildingRole));
            }
            buttons[0].button.image.color = images[0].color;

            // Mirrors the icon into image 3, the empty-state counterpart of image 4.
            images[3].sprite = images[1].sprite;
            images[3].color = images[1].color;
            
        }
    }

    /// <summary>
    /// Applies a state in one call: the button picked by roleAssigned (1 when assigned, 0
    /// otherwise) is shown with its listeners cleared, the panel colour goes to images 0 and 2 and
    /// the icon to image 1. It adds no listeners and does not mirror into images 3 or 4.
    /// </summary>
    void SetValues(bool roleAssigned, bool roleSlotLocked, string roleToolTipString, Color panelColor, Color IconColor, Sprite IconSprite)
    {
        isAssigned = roleAssigned;
        isSlotLocked = roleSlotLocked;
        toolTipString = roleToolTipString;

        int currentButton = roleAssigned == true ? 1 : 0;
        buttons[0].gameObject.SetActive(!roleAssigned);
        buttons[1].gameObject.SetActive(roleAssigned);

        //Remove all listeners
        buttons[currentButton].OnPointerLeftClickEvent.RemoveAllListeners();
        buttons[currentButton].OnPointerRightClickEvent.RemoveAllListeners();

        images[0].color = panelColor;
        images[1].sprite = IconSprite;
        images[1].color = IconColor;

        images[2].color = panelColor;
    }

    /// <summary>
    /// setup for each individual slot when we want to deactivate
    /// </summary>
    public void DeactivateCrewSlots()
    {
        // Hides both buttons and greys image 2; isAssigned, isSlotLocked and isAutomated keep
        // their earlier values.
        uIStyle = UIStyle.Instance;

        gameObjects[0].SetActive(false);//disabling panel
        gameObjects[1].SetActive(false);//disabling panel
        gameObjects[2].SetActive(true);//showing panel
        buttons[0].gameObject.SetActive(false);
        buttons[1].gameObject.SetActive(false);

        images[2].color = uIStyle.GetColour(UIColours.Grey);
        toolTipString = "_CrewSlotUnavailable";
    }

    /// <summary>
    /// sets up each individual slot with the crew stats to be used as a heuristic
    /// </summary>
    /// <param name="crewID"></param>
    public void ShowCrewInfo(int crewID)
    {
        // crewID is an index into the open building's role list, not a crew identifier. The
        // conditions run left to right, so the building is null-checked before its roles are
        // indexed, and nothing is shown for an unassigned slot or empty role.
        if (isAssigned && SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule != null && SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.buildingRoles[crewID].crewMemberInRole != null)
        {
            ShowCrewInfo(SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.buildingRoles[crewID].crewMemberInRole);
        }
    }

    /// <summary>
    /// sets up each individual slot with the crew stats to be used as a heuristic
    /// </summary>
    /// <param name="crew"></param>
    public static void ShowCrewInfo(Crew crew)
    {
        // Writes into the clickable-object menu's hover panel whoever calls it, as "first last".
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewName.text = string.Format("{0} {1}", crew.crewFirstName, crew.crewLastName);
        if (crew.IsCrewAggressive)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.SetHoverPanelTrait(ECATrait.Aggressive);
        }
        else
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.SetHoverPanelTrait(ECATrait.None);
        }
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewSpecialist.text = crew.crewSpecialistType.ToString();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewNameIcon.SetCrewType(crew.crewSpecialistType);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.roleIcon.SetCrewType(crew.crewSpecialistType);

        // Imprisonment takes precedence over work: a prison role shows the imprisoned text even if
        // a workplace is set; otherwise no workplace shows unemployed, and a workplace shows the
        // localized building name plus its building number, such as a name with number 2 giving
        // "name 2".
        if (crew.crewPrisonRole != null)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewWorkplace.text = LocalizationManager.Localize("_CrewRoleImprisonedText");
        }
        else if (crew.crewWorkplaceRole == null)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewWorkplace.text = LocalizationManager.Localize("_CrewRoleUnemployedText");
        }
        else
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewWorkplace.text = string.Format("{0} {1}", LocalizationManager.Localize(crew.crewWorkplaceRole.buildingModule.objectName), SceneReferenceController.SR.buildingManager.GetBuildingNumber(crew.crewWorkplaceRole.buildingModule));
        }

        // Each vital is shown as text truncated toward zero, so 72.9 displays 72, while its slider
        // gets the unrounded value.
        crew.vitalValues.TryGetValue(VitalsEnum.Health, out VitalInstance health);

        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewHealth.text = string.Format("{0}", (int)health.currentValue);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.sliderHealth.value = health.currentValue;

        // A lifespan of -1 or less shows N/A; 0 and above is shown as the number.
        if (crew.crewLifespan > -1)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewLifespan.text = crew.crewLifespan.ToString();
        }
        else
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewLifespan.text = "N/A";
        }

        crew.vitalValues.TryGetValue(VitalsEnum.Hunger, out VitalInstance hunger);

        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewHunger.text = string.Format("{0}", (int)hunger.currentValue);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.sliderHunger.value = hunger.currentValue;

        crew.vitalValues.TryGetValue(VitalsEnum.Oxygen, out VitalInstance oxygen);

        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.crewOxygen.text = string.Format("{0}", (int)oxygen.currentValue);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.sliderOxygen.value = oxygen.currentValue;
    }

    /// <summary>
    /// Shows the slot with a black panel and the required specialist's sprite and colour on images
    /// 1 and 2, without touching buttons, listeners, tooltip or state flags.
    /// </summary>
    public void DisplayCrewOnPanels(ref List<BuildingRole> buildingRole, int index)
    {
        uIStyle = UIStyle.Instance;

        BuildingRole tempBuildingRole = buildingRole[index];
        gameObjects[0].SetActive(true);//showing panel
        gameObjects[1].SetActive(true);//showing panel
        gameObjects[2].SetActive(false);//disabling panel
        images[0].color = Color.black;
        images[1].sprite = uIStyle.GetSpecialistSprite(tempBuildingRole.specialistTypeRequired);
        images[1].color = uIStyle.GetCrewSpecialistColour(tempBuildingRole.specialistTypeRequired);
        images[2].color = uIStyle.GetCrewSpecialistColour(tempBuildingRole.specialistTypeRequired);
    }
}
