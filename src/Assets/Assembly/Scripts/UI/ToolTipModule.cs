using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Links a ToolTipID to a ResourceType and hands itself to a ToolTipManager for display.
/// </summary>
public class ToolTipModule : MonoBehaviour
{
    [Header("General References")]
    public ToolTipManager toolTipManager;
    public RectTransform toolTipPosition;
    public ToolTipStyle tooltipStyle;
    [HideInInspector]
    public ResourceType resourceType;

    [Header("ToolTip Information")]
    public string tooltipHeader = "_MentalFortitudeToolTipText";
    public string tooltipBody = "_DefaultToolTipDescription";
    public ToolTipManager.ToolTipID tooltipID = ToolTipManager.ToolTipID.None;

    /// <summary>
    /// Shows the tooltip without subscribing to a resource model, unlike ActivateToolTip.
    /// </summary>
    public void GetToolTipModule()
    {
        //Convert enum to tooltip resource type
        SetResourceType();

        //Forces tooltips via this method to refer to the persistant controller (PERSISTANT SCENE ONLY)
        if (toolTipManager is null)
        {
            // `is null` checks the plain reference. Only an unassigned field is filled here; a
            // destroyed manager still counts as set.
            toolTipManager = SceneReferenceController.SR.persistantController.toolTipManager;
        }
        toolTipManager.currentToolTipModule = this;
        //Activates this tooltip
        toolTipManager.ActivateToolTip();
        toolTipManager.UpdateLayoutGroups();
    }

    public void ActivateToolTip()
    {

        //(NOTE:Calls this again as the editor version can 'miss' out the value calling, resulting in a null reference exception)
        SetResourceType();

        //subscribes to the resource model for the resources that the tooltip is attatched to
        ResourceModel resourceModel = SceneReferenceController.SR.resourceManager.resourceUIManager.GetResourceModel(resourceType);

        // With no model for this resource type, the method returns before the manager is told, so
        // nothing is shown.
        if (resourceModel == null)
        {
            return;
        }
        if (resourceModel != null)
        {
            SceneReferenceController.SR.resourceManager.resourceUIManager.SubscribeToModel(resourceModel);

            //Updates the systems for each resource when they are updatted
            if (resourceModel.ResourceType == ResourceType.Coal ||
                resourceModel.ResourceType == ResourceType.Oil)
            {
                // Coal and Oil refresh the power system; the Food tooltip refreshes production
                // instead.
                SceneReferenceController.SR.powerManager.UpdatePowerSystem();
            }
            else if (tooltipID == ToolTipManager.ToolTipID.Food)
            {
                SceneReferenceController.SR.productionManager.UpdateProductionSystem();
            }

            //updates the resource rate to account for machinery changing states
            SceneReferenceController.SR.resourceController.CalculateGatheringRate(resourceType);
            //Forces a resource UI update
            resourceModel.LensAmount = SceneReferenceController.SR.menuController.menuControllerLenses.GetTotalResources(resourceType);
        }

        //Forces tooltips via this method to refer to the persistant controller (PERSISTANT SCENE ONLY)
        if (toolTipManager is null)
        {
            toolTipManager = SceneReferenceController.SR.persistantController.toolTipManager;
        }

        //Sends information of this tooltip to the main controller
        toolTipManager.currentToolTipModule = this;
        //Activates this tooltip
        toolTipManager.ActivateToolTip();
        toolTipManager.UpdateLayoutGroups();
    }

    /// <summary>
    /// Undoes the subscription made in ActivateToolTip.
    /// </summary>
    public void DeactivateToolTip()
    {
        //Gets the relevant ResourceModel and Unsubscribes from it
        ResourceModel rm = SceneReferenceController.SR.resourceManager.resourceUIManager.resourceModels.FirstOrDefault(x => x.ResourceType == resourceType);
        if (rm != null)
        {
            SceneReferenceController.SR.resourceManager.resourceUIManager.UnSubscribeToModel(rm);
        }

        //Deactivates the container UI
        if (toolTipManager != null)
        {
            toolTipManager.DeactivateToolTip();
        }
    }

    /// <summary>
    /// Matches tooltipID's name against ResourceType names for values 0 to count-1. This assumes
    /// ResourceType values run 0 to n-1 with no gaps. For example, ToolTipID.Coal picks the
    /// ResourceType named "Coal". Food maps to LowQualityFood. With no match, resourceType keeps
    /// its previous value.
    /// </summary>
    private void SetResourceType()
    {
        for (int i = 0; i < Enum.GetValues(typeof(ResourceType)).Length; i++)
        {
            if (Enum.GetName(typeof(ResourceType), i) == tooltipID.ToString())
            {
                resourceType = (ResourceType)i;
            }
            else if (tooltipID == ToolTipManager.ToolTipID.Food)
            {
                resourceType = ResourceType.LowQualityFood;
            }
        }
    }
}
