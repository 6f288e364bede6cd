/*
 * Tech tree item asset for a building unlock, adding the building's category, type, localisation
 * key and selection button reference to the base item data.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "TechTree Unlock Item", menuName = "ScriptableObjects/TechTree Unlock Item", order = 1)]
public class TechTreeUnlockItem : TechTreeItem
{
    [Header("Building Information")]
    public BuildingCategoryEnum buildingCategoryType;
    public BuildingTypesEnum buildingType;
    public string buildingLocalisationKey;

    [Header("Building Selection UI Reference")]
    public BuildingSelectionBehaviour buildingSelectionUIObject;
}
