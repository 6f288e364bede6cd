using UnityEngine;

/// <summary>
/// Routes pointer events on an external crew slot to the shared external hover panel.
/// </summary>
public class SetUpPointerExternalCrew : MonoBehaviour
{
    /// <summary>
    /// Display Relevant UI on pointer entering slot
    /// </summary>
    public void PointerEnter()
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.ActivateHoverPanel();
    }

    /// <summary>
    /// Tidy up UI elements on pointer leaving slot
    /// </summary>
    public void PointerExit()
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.crewAssignmentExternal.DeactivateHoverPanel();
    }

}
