using UnityEngine;
using TMPro;

/// <summary>
/// Contains all the UI (HUD and Menu) related functions for the power line builder.
/// </summary>
public class MenuControllerPathBuilder : MonoBehaviour
{

    /// <summary>
    /// Starts the power line building sequence.
    /// This will de-select current building the player has.
    /// </summary>
    public void StartPowerLine()
    {
        // Deselecting the building is the only effect of this call.
        SceneReferenceController.SR.inputController.BuildingDeselected();
    }
}
