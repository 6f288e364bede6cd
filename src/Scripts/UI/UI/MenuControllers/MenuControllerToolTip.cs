/*
 * Passes tooltip show and hide calls to the ToolTipManager owned by the persistent controller,
 * which Awake takes from the scene references, so these handlers need Awake to have run.
 */
using UnityEngine;
using Assets.SimpleLocalization;

public class MenuControllerToolTip : MonoBehaviour
{
    public ToolTipManager toolTipManager;
    public PersistantController persistentController;


    void Awake()
    {
        persistentController = SceneReferenceController.SR.persistantController;
        toolTipManager = persistentController.toolTipManager;
    }

    public void ShowTooltip(string text)
    {
        toolTipManager.ActivateToolTip();
    }

    /// <summary>
    /// For the science-points and food tooltips, the matching recalculation runs before activation,
    /// so the tooltip appears after that data has been refreshed; other IDs are shown directly.
    /// </summary>
    public void ActivateToolTip()
    {
        if (toolTipManager.currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.SciencePoints)
        {
            SceneReferenceController.SR.techTreeController.CalculateResearchDataEarnedPerDay();
        }
        else if (toolTipManager.currentToolTipModule.tooltipID == ToolTipManager.ToolTipID.Food)
        {
            SceneReferenceController.SR.productionManager.UpdateProductionSystem();
        }
        toolTipManager.ActivateToolTip();
    }

    public void DeactivateToolTip()
    {
        toolTipManager.DeactivateToolTip();
    }

    public void SetGatheringRate()
    {

    }

    public void ActivateUVToolTip(int toolTip)
    {
        toolTipManager.UVToolTip.ActivateToolTip(toolTip);
    }
    public void DeactivateUVToolTip()
    {
        toolTipManager.UVToolTip.DeactivateToolTip();
    }

}
