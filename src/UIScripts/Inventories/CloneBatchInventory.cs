using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the clone batch slots from CloneInfo entries. Each slot shows exactly one state panel:
/// gameObjects[0] complete, [1] failed, [2] in progress, [3] empty.
/// </summary>
public class CloneBatchInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public MenuControllerCloning menuControllerCloning;
    public Color[] textColours;

    #region Create Cloning Batch Inventory
    /// <summary>
    /// Reuses a queued slot when one exists at the same index and creates a slot only past the end.
    /// An empty list changes no slot.
    /// </summary>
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


        // Returns the base's full item list, which can hold more entries than objectList when
        // earlier refreshes created extra slots.
        return inventoryBase.listOfInventoryItems;
    }

    #endregion

    #region Populate Cloning Batch Inventory
    /// <summary>
    /// Every entry must be a CloneInfo or null, or the cast throws. inventoryIndex is not used
    /// here.
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        //get the cloneinfo object
        CloneInfo cloneInfo = (CloneInfo)item;

        // A null entry is drawn from a newly constructed CloneInfo, so the slot still gets a
        // consistent look.
        if (cloneInfo == null)
        {
            cloneInfo = new CloneInfo();
        }

        //reset all gameobjecst
        for (int i = 0; i < inventoryItem.gameObjects.Count; i++)
        {
            // Slots are reused between refreshes, so all state panels are hidden first. A state
            // with no block below leaves the slot with no panel shown.
            inventoryItem.gameObjects[i].SetActive(false);
        }




        //if the clone has finished
        if (cloneInfo.cloneState == CloneStates.Complete)
        {
            //if calculated lifespan is less than 0 the clone is ageless
            if (SceneReferenceController.SR.cloningManager.CalculateCrewLifeSpan(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule) > -1.0f)
            {
                //display lifespand
                inventoryItem.textItems[1].text = string.Format("{0}", cloneInfo.cloneLifespan);
            }
            else
            {
                //display ageless
                inventoryItem.textItems[1].text = "∞";
            }



            //set the gameobject active
            inventoryItem.gameObjects[0].SetActive(true);
            //display name
            inventoryItem.textItems[0].text = string.Format("{0} {1}", cloneInfo.firstName, cloneInfo.surname);
            //set specialist role colour and sprite
            inventoryItem.imagesItems[0].color = UIStyle.Instance.GetCrewSpecialistColour(cloneInfo.specialistType);
            // The specialist colour goes on both imagesItems[0] and imagesItems[8].
            inventoryItem.imagesItems[8].color = UIStyle.Instance.GetCrewSpecialistColour(cloneInfo.specialistType);

            // In this state imagesItems holds at least nine entries and textColours at least seven
            // (indices 4 and 6 are read).
            inventoryItem.imagesItems[1].sprite = UIStyle.Instance.GetSpecialistSprite(cloneInfo.specialistType);
            //set topt and botom trait colour   
            Color traitColour = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitColour(cloneInfo.trait);
            // The top and bottom trait bars share one colour, which the trait text below also
            // uses.
            inventoryItem.imagesItems[5].color = traitColour;
            inventoryItem.imagesItems[7].color = traitColour;
            //set trait image background
            inventoryItem.imagesItems[6].color = textColours[6];
            //set trait icon
            inventoryItem.imagesItems[6].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(cloneInfo.trait);
            //set trait text
            inventoryItem.textItems[2].text = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitText(cloneInfo.trait);
            inventoryItem.textItems[2].color = traitColour;
            //set text colour
            inventoryItem.textItems[1].color = textColours[4];
            //set grouped image colour
            inventoryItem.imagesItems[2].color = textColours[6];
            inventoryItem.imagesItems[3].color = textColours[4];
            inventoryItem.imagesItems[4].color = textColours[4];
        }





        //if the clone failed
        if (cloneInfo.cloneState == CloneStates.Failed)
        {


            //set lifespan
            inventoryItem.textItems[1].text = "---";
            // The failed state shows placeholders, recolours the grouped images and the trait
            // bars, and resets the trait icon to the None trait.
            inventoryItem.textItems[1].color = textColours[1];
            //set the gameobject active
            inventoryItem.gameObjects[1].SetActive(true);
            //set grouped image colour
            inventoryItem.imagesItems[2].color = textColours[1];
            // Images 3, 4, 5 and 7 all take textColours[3] here, while the complete state gives
            // them the trait or textColours[4].
            inventoryItem.imagesItems[3].color = textColours[3];
            inventoryItem.imagesItems[4].color = textColours[3];
            inventoryItem.imagesItems[5].color = textColours[3];
            inventoryItem.imagesItems[7].color = textColours[3];

            //set trait image background
            inventoryItem.imagesItems[6].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(ECATrait.None);
            inventoryItem.imagesItems[6].color = textColours[1];
            //set trait text
            inventoryItem.textItems[2].text = "---";
            inventoryItem.textItems[2].color = textColours[1];
        }
        // In both the complete and in-progress branches, lifespan versus ageless is decided by the
        // selected lab's CalculateCrewLifeSpan, not by this clone. A result of -1 or lower shows
        // as ageless.
        if(cloneInfo.cloneState == CloneStates.InProgress)
        {
            //if calculated lifespan is less than 0 the clone is ageless
            if (SceneReferenceController.SR.cloningManager.CalculateCrewLifeSpan(SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule) > -1.0f)
            {
                //display lifespand
                inventoryItem.textItems[1].text = LocalizationManager.Localize("_LifespanDays", cloneInfo.cloneLifespan);
            }
            else
            {
                //display ageless
                inventoryItem.textItems[1].text = LocalizationManager.Localize("_AgelessCrew");
            }




            //set lifespan
            inventoryItem.textItems[1].color = textColours[2];
            //set the gameobject active
            inventoryItem.gameObjects[2].SetActive(true);
            //set grouped image colour
            inventoryItem.imagesItems[2].color = textColours[0];
            // In progress, the grouped images and trait bars all take textColours[2], and the
            // trait is cleared because it is not shown yet.
            inventoryItem.imagesItems[3].color = textColours[2];
            inventoryItem.imagesItems[4].color = textColours[2];
            inventoryItem.imagesItems[5].color = textColours[2];
            inventoryItem.imagesItems[7].color = textColours[2];

            inventoryItem.imagesItems[6].sprite = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitIcon(ECATrait.None);
            // The trait text is cleared here rather than given placeholder dashes as in the failed
            // state.
            inventoryItem.textItems[2].text = string.Empty;
            //set trait text
            inventoryItem.textItems[2].color = textColours[2];
        }

        // The empty state only reveals its panel. The texts and colours from the slot's previous
        // use are left as they were.
        if (cloneInfo.cloneState == CloneStates.Empty)
        {
            //show the empty slot
            inventoryItem.gameObjects[3].SetActive(true);
        }

        
    }

    #endregion
}
