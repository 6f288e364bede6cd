/*
 * Routes objective tool tip requests to the scene's tool tip controller. The controller is looked
 * up again on each call, and the call returns silently if it is null.
 */
using UnityEngine;

public class ToolTipsForMessaging : MonoBehaviour
{
    private MenuControllerToolTip menuControllerToolTip;

    public void ShowToolTipLockedObjective()
    {
        menuControllerToolTip = SceneReferenceController.SR.menuController.menuControllerToolTip;
        if ( menuControllerToolTip == null) return;
        
        // Both show methods perform the same activation; neither passes any content.
        menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    public void ShowToolTipObjectiveCount()
    {
        menuControllerToolTip = SceneReferenceController.SR.menuController.menuControllerToolTip;
        if (menuControllerToolTip == null) return;
           
        menuControllerToolTip.toolTipManager.ActivateToolTip();
    }

    public void DeactivateToolTip()
    {
        menuControllerToolTip = SceneReferenceController.SR.menuController.menuControllerToolTip;
        if (menuControllerToolTip == null) return;
        
        menuControllerToolTip.DeactivateToolTip();
    }
}
