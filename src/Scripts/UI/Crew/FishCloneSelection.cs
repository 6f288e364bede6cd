/*
 * Links a clone-selection entry to its InventoryItem and holds nothing else.
 */
using UnityEngine;

public class FishCloneSelection : MonoBehaviour
{
    public InventoryItem inventoryItem;
}
