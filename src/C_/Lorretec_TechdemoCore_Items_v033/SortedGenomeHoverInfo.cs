/*
 * Fills and shows tooltips for one genome slot in the cloning menu, and adds or removes that
 * slot's animal from the selected lab's batch. Each hover method builds its text from
 * inventoryItem and writes it into the tooltip module held by the persistent controller. It then
 * asks the menu controller's tooltip manager to show it, so the module fields must be written
 * before ActivateToolTip is called. HideToolTip closes the tooltip through the menu controller.
 * Adding to the batch lights the shared highlight, while removing hides the hoverObjects list.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.SimpleLocalization;

public class SortedGenomeHoverInfo : MonoBehaviour
{ 
    /// <summary>
    /// The slot this component describes. The hover and batch methods read its animalInstance or
    /// animalTypeListing, so it has to be assigned before any pointer event arrives.
    /// </summary>
    [SerializeField]
    private InventoryItem inventoryItem;
    public SharedButtonBehaviour sharedButtonBehaviours;

    [SerializeField]
    private List<GameObject> hoverObjects;

    /// <summary>
    /// Hover UI for Specialist System
    /// </summary>
    public void HoverSpecialist()
    {
        string npText;
        // The specialist type and the potency are passed as two string arguments to the localized
        // text.
        npText = LocalizationManager.Localize("_HoverGenomeSpecialistType", inventoryItem.animalInstance.animalDefinition.genomeData.genomeSpecialistType.ToString(),
            inventoryItem.animalInstance.animalDefinition.genomeData.GenomePotency.ToString()); ;
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = npText;
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    /// <summary>
    /// Hover UI for new Uses system
    /// </summary>
    public void HoverUses()
    {
        string npText;
        // The count given to the localized text is the fixed value 1; it is not read from the
        // genome.
        npText = LocalizationManager.Localize("_HoverGenomeUsesNum", 1);
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = npText;
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    /// <summary>
    /// Hover UI for new Lifespan stat system
    /// </summary>
    public void HoverMutation()
    {
        string npText;
        npText = LocalizationManager.Localize(LocalizationManager.Localize("_HoverGenomeLifespan", inventoryItem.animalInstance.animalDefinition.genomeData.Lifespan.ToString()));
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = npText;
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    /// <summary>
    /// Hover UI for Demeanour rename
    /// </summary>
    public void HoverAggression()
    {
        string npText;
        npText = LocalizationManager.Localize("_HoverGenomeMutation",
            inventoryItem.animalInstance.animalDefinition.genomeData.MutationChance.ToString());
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = npText;
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    /// <summary>
    /// Hover UI for Special Trait system - can be reused - just display the string from tooltip activation
    /// </summary>
    public void HoverTrait()
    {
        ECATrait trait = inventoryItem.animalInstance.animalDefinition.genomeData.Trait;
        // A genome with no trait but a negative MutationChance is shown as ReduceMutations. For
        // example, MutationChance -5 with Trait None displays the ReduceMutations text, while a
        // chance of 0 keeps None.
        if(trait==ECATrait.None && inventoryItem.animalInstance.animalDefinition.genomeData.MutationChance < 0)
        {
            trait = ECATrait.ReduceMutations;
        }
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader =
            SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitText(trait);
        // Traits with a tooltip get the body text and the large layout. Otherwise only the header
        // and style are set, and tooltipBody is not written here.
        if (SceneReferenceController.SR.crewManager.crewTraitManager.HasToolTip(trait))
        {
            SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipBody =
                SceneReferenceController.SR.crewManager.crewTraitManager.GetTraitTooltip(trait);
            SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.LargeDescription;
        }
        else
        {
            SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        }
        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    /// <summary>
    /// Disables tooltip activation
    /// </summary>
    public void HideToolTip()
    {
        SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();
    }

    /// <summary>
    /// Adds animal to cloning panel batch
    /// </summary>
    public void AddAnimal()
    {
        // The add is not guarded by a batch check here, unlike RemoveAnimal; the highlight is lit
        // straight after the call.
        SceneReferenceController.SR.menuController.menuControllerCloning.AddGenomeToList(inventoryItem.animalInstance);

        ActivateHighlight();
    }

    /// <summary>
    /// Removes Animal from cloning panel batch
    /// </summary>
    public void RemoveAnimal()
    {
        // Removal only happens when the animal is in the batch of the currently selected lab
        // module. Calling this for any other animal leaves both the batch and the hover objects
        // unchanged.
        if (SceneReferenceController.SR.cloningManager.selectedCloningLabModule.cloningLabModule.animalsInBatch.Contains(inventoryItem.animalInstance))
        {
            SceneReferenceController.SR.menuController.menuControllerCloning.RemoveAnimal(inventoryItem.animalInstance);

            foreach (GameObject go in hoverObjects)
            {
                go.SetActive(false);
            }
        }
    }

    public void ActivateHighlight()
    {
        sharedButtonBehaviours.ActivateHighlight();
    }

    public void DeactivateHighlight()
    {
        sharedButtonBehaviours.DisableHighlight();
    }
    /// <summary>
    /// Hover UI for Remaining Samples
    /// </summary>
    public void HoverRemainingSamples()
    {
        string npText;
        // Shows how many animals remain in this slot's type listing; for example, a listing
        // holding 3 animals gives the argument "3".
        npText = LocalizationManager.Localize("_RemainingGenomes", inventoryItem.animalTypeListing.animals.Count.ToString());
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipHeader = npText;
        SceneReferenceController.SR.persistantController.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
    }
}
