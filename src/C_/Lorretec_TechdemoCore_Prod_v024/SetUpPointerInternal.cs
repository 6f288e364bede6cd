/*
 * Drives hover tooltips for an internal crew slot. On pointer enter it fetches the tooltip module
 * and shows the external crew hover panel when a crew member is assigned. It then picks one
 * tooltip by slot state, with automated taking priority over locked. Pointer exit hides both the
 * panel and the tooltip, and SlotUnavailable shows a fixed message.
 */
using UnityEngine;

public class SetUpPointerInternal : MonoBehaviour
{
    public InternalCrewAssignment internalCrewAssignment;
    public MenuControllerToolTip menuControllerToolTip;
    public ToolTipModule toolTipModule;

    /// <summary>
    /// Display Relevant UI on pointer entering slot
    /// </summary>
    public void PointerEnter()
    {
        // Without a tooltip controller nothing is shown, including the crew hover panel.
        if (menuControllerToolTip == null)
        {
            return;
        }

        toolTipModule.GetToolTipModule();

        // if there's a crew member
        if (internalCrewAssignment.isAssigned)
        {
            SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.ActivateHoverPanel();
        }

        // Automated is checked first, so a slot that is both automated and locked shows the
        // automated tooltip. In both flagged cases the slot's string goes in the body under a
        // fixed header, while in the default case it becomes the header itself.
        if (internalCrewAssignment.isAutomated)
        {
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipBody = internalCrewAssignment.toolTipString;
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipHeader = Assets.SimpleLocalization.LocalizationManager.Localize("_AutomatedSlot");
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
            menuControllerToolTip.toolTipManager.ActivateToolTip();
        }
        else if (internalCrewAssignment.isSlotLocked)
        {
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipBody = internalCrewAssignment.toolTipString;
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipHeader = Assets.SimpleLocalization.LocalizationManager.Localize("_CrewSlotLockedHeader");
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.LargeDescription;
            menuControllerToolTip.toolTipManager.ActivateToolTip();
        }
        else
        {
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipHeader = internalCrewAssignment.toolTipString;
            menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
            menuControllerToolTip.toolTipManager.ActivateToolTip();
        }
    }

    /// <summary>
    /// Tidy up UI elements on pointer leaving slot
    /// </summary>
    public void PointerExit()
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel();
        // Both the crew panel and the tooltip are closed, whichever branch PointerEnter took.
        menuControllerToolTip.DeactivateToolTip();
    }

    public void SlotUnavailable()
    {
        toolTipModule.GetToolTipModule();

        // Only the body and style are written; the header is not set here.
        menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipBody = Assets.SimpleLocalization.LocalizationManager.Localize("_CrewSlotUnavailable");
        menuControllerToolTip.toolTipManager.currentToolTipModule.tooltipStyle = ToolTipStyle.Simple;
        menuControllerToolTip.toolTipManager.ActivateToolTip();
    }
}
