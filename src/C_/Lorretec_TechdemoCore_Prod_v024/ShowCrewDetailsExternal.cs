using Assets.SimpleLocalization;
using UnityEngine;

/// <summary>
/// Shows crew details when the pointer enters an external crew inventory slot.
/// </summary>
public class ShowCrewDetailsExternal : MonoBehaviour
{
    public InventoryItem inventoryItem;
    public Crew crew;

    /// <summary>
    /// Display Relevant UI on pointer entering slot
    /// </summary>
    public void HoverEnter()
    {
        // The crew is read from the item on every hover, so the field always follows the slot's
        // current crew.
        crew = inventoryItem.crew;

        InternalCrewAssignment.ShowCrewInfo(crew);
    }

}
