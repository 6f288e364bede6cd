/*
 * Forwards tooltip show and hide calls to the persistent controller's tooltip manager; it keeps no
 * state of its own.
 */
using UnityEngine;

public class OxygenGridToolTips : MonoBehaviour
{
    public void ActivateToolTip()
    {
        SceneReferenceController.SR.persistantController.toolTipManager.ActivateToolTip();
    }

    public void DeactivateToolTip()
    {
        SceneReferenceController.SR.persistantController.toolTipManager.DeactivateToolTip();
    }
}
