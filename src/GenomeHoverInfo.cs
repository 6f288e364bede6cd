/*
 * Handles hover, click and highlight events for one genome inventory entry in the cloning menu.
 * Each hover method writes a header, plus a body for locked slots, and a style into the persistent
 * tooltip manager's current module. It then activates the tooltip through the menu's tooltip
 * controller, so the text must be set first. Add and remove requests go to the cloning menu
 * controller. Whether the entry's second button is active decides between remove and add, and also
 * which of the two highlight behaviours is used.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class GenomeHoverInfo : MonoBehaviour
{
    [SerializeField] private InventoryItem inventoryItem;
    public SharedButtonBehaviour[] sharedButtonBehaviours;
     public void HoverSpecialist()
    {
        // Passes the genome's specialist type name and potency as the two format arguments of the
        // localized header.
        string headerText = LocalizationManager.Localize("_HoverGenomeSpecialistType", inventoryItem.animal.animalDefinition.genomeData.genomeSpecialistType.ToString(), inventoryItem.animal.animalDefinition.genomeData.GenomePotency.ToString());

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = headerText;

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;

        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    public void HoverUses()
    {
        // The uses count passed to the localized text is fixed at 1.
        string headerText = LocalizationManager.Localize("_HoverGenomeUsesNum", 1);

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = headerText;

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;

        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }
    public void HoverMutation()
    {
        // Formats the genome's lifespan value into the header.
        string headerText = LocalizationManager.Localize(LocalizationManager.Localize("_HoverGenomeLifespan", inventoryItem.animal.animalDefinition.genomeData.Lifespan.ToString()));

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = headerText;

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;

        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }
    public void HoverAggression()
    {
        Debug.Log("Hover Aggression");
        // Formats the genome's mutation chance into the header.
        string headerText = LocalizationManager.Localize(LocalizationManager.Localize("_HoverGenomeMutation", inventoryItem.animal.animalDefinition.genomeData.MutationChance.ToString()));

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = headerText;

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;

        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    public void HoverLocked()
    {
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = LocalizationManager.Localize("_CloningLockedSlotsHeader");
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipBody = LocalizationManager.Localize("_CloningLockedSlotsBody");

        // Locked slots use the large style because they carry a body as well as a header.
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.LargeDescription;

        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    public void HoverTrait()
    {
        Debug.Log("Hover Trait");
        // Reads the trait from animalInstance, while the stat hovers above read from animal.
        string headerText = SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitTooltip(inventoryItem.animalInstance.animalDefinition.genomeData.Trait);

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = headerText;

        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;

        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    public void HideToolTip()
    {
        SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();
    }

    public void AddAnimal()
    {
        // AddAnimal sends animalInstance, whereas AddRemoveAnimal adds the animal field.
        SceneReferenceController.SR.menuController.menuControllerCloning.AddGenomeToList(inventoryItem.animalInstance);
    }

    public void RemoveAnimal()
    {
        SceneReferenceController.SR.menuController.menuControllerCloning.RemoveAnimal(inventoryItem.animal);
    }

    public void AddRemoveAnimal()
    {
        // An active second button marks the entry as removable, so the click removes it; otherwise
        // the click adds it.
        if(inventoryItem.buttons[1].gameObject.activeSelf == true)
        {             
            SceneReferenceController.SR.menuController.menuControllerCloning.RemoveAnimal(inventoryItem.animal);

        }
        else
        {
            SceneReferenceController.SR.menuController.menuControllerCloning.AddGenomeToList(inventoryItem.animal);
        }
    }

    public void ActivateHighlight()
    {
        // The highlight index follows the same button check, so sharedButtonBehaviours needs at
        // least two entries aligned with buttons.
        if (inventoryItem.buttons[1].gameObject.activeSelf)
        {
            sharedButtonBehaviours[1].ActivateHighlight();
            return;
        }
        else
        {
            sharedButtonBehaviours[0].ActivateHighlight();
            return;
        }
    }

    public void DeactivateHighlight()
    {
        if (inventoryItem.buttons[1].gameObject.activeSelf)
        {
            sharedButtonBehaviours[1].DisableHighlight();
            return;
        }
        else
        {
            sharedButtonBehaviours[0].DisableHighlight();
            return;
        }
    }
}
