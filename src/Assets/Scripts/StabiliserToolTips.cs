/*
 * Forwards tooltip show and hide requests to the scene's tooltip UI. Any exception has its stack
 * trace logged and is then rethrown to the caller.
 */
using System;
using UnityEngine;

public class StabiliserToolTips : MonoBehaviour
{
    public void ActivateToolTip()
    {
        try
        {
            SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
            throw;
        }
    }

    public void DeactivateToolTip()
    {
        try
        {
            // Hiding calls menuControllerToolTip itself, while showing goes through its
            // toolTipManager.
            SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();
        }
        catch (Exception e)
        {
            Debug.LogError(e.StackTrace);
            throw;
        }
    }
}
