/*
 * Links an InventoryItem to hover and selection entry points for crew info.
 */
using UnityEngine;

public class CrewCloneSelection : MonoBehaviour
{
    public InventoryItem inventoryItem;

    public void ShowHoveredCrewInfo()
    {

    }

    public void ShowSelectedCrewInfo()
    {

    }

}
