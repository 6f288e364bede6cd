/*
 * Lists specialist effects as rows showing the localized type name, the chance as a percentage
 * with a matching fill bar, and the type identifier. Slots are reused by position from the queue
 * or created anew. Each row is then coloured and given an icon from the cloning menu's per-type
 * tables.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleLocalization;

public class SkillListInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public Color defaultSkillImageColour;
    public Color defaultSkillTextColour;
    public Color positiveSkillImageColour;
    public Color negativeSkillImageColour;
    public Color positiveSkillTextColour;
    public Color negativeSkillTextColour;
    public List<System.Object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if (inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem queuedItem = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(queuedItem, objectList[i], i);
                continue;
            }
            InventoryItem newItem = inventoryBase.CreateInventorySlot(objectList[i]);
            PopulateInventoryUIElements(newItem, objectList[i], i);
        }

        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, System.Object item, int inventoryIndex)
    {
        SpecialistEffect effect = (SpecialistEffect)item;

        // The localization key is an underscore followed by the enum name of the specialist type.
        inventoryItem.textItems[0].text = LocalizationManager.Localize($"{"_"}{effect.crewSpecialistType}");
        // The integer cast truncates, so a chance of 45.7 reads "45%", while the fill bar below
        // keeps the fraction, 0.457.
        inventoryItem.textItems[1].text = ((int)effect.specialistChance).ToString() + "%";
        inventoryItem.textItems[2].text = effect.crewSpecialistType.ToString();
        inventoryItem.imagesItems[3].fillAmount = effect.specialistChance / 100;

        // Every colour and sprite lookup indexes by the specialist type's integer value, so
        // mutedGenomeColours, fullGenomeColours and specialistImages each need an entry per type.
        // Images 0 to 2 take the muted shade; the fill bar, the icon and both coloured texts take
        // the full shade.
        inventoryItem.imagesItems[0].color = SceneReferenceController.SR.menuController.menuControllerCloning.mutedGenomeColours[(int)effect.crewSpecialistType];
        inventoryItem.imagesItems[1].color = SceneReferenceController.SR.menuController.menuControllerCloning.mutedGenomeColours[(int)effect.crewSpecialistType];
        inventoryItem.imagesItems[2].color = SceneReferenceController.SR.menuController.menuControllerCloning.mutedGenomeColours[(int)effect.crewSpecialistType];
        inventoryItem.imagesItems[3].color = SceneReferenceController.SR.menuController.menuControllerCloning.fullGenomeColours[(int)effect.crewSpecialistType];
        inventoryItem.imagesItems[4].color = SceneReferenceController.SR.menuController.menuControllerCloning.fullGenomeColours[(int)effect.crewSpecialistType];
        inventoryItem.textItems[0].color = SceneReferenceController.SR.menuController.menuControllerCloning.fullGenomeColours[(int)effect.crewSpecialistType];
        inventoryItem.textItems[1].color = SceneReferenceController.SR.menuController.menuControllerCloning.fullGenomeColours[(int)effect.crewSpecialistType];

        inventoryItem.imagesItems[4].sprite = SceneReferenceController.SR.menuController.menuControllerCloning.specialistImages[(int)effect.crewSpecialistType];
    }
}
