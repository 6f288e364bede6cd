/*
 * Unlock effect that marks a building's selection button as unlocked and adds its type to the
 * building menu's list, doing nothing when no selection UI object is set.
 */
using UnityEngine;

public class BuildingUnlock : TechTreeUnlock
{
    [Header("Building Information")]
    public BuildingTypesEnum buildingType;

    public override void OnUnlock()
    {
        if(buildingSelectionUIObject != null)
        {
            buildingSelectionUIObject.ActivateUnLocked();
            // The Contains check keeps the list free of duplicates if OnUnlock runs more than
            // once.
            if(!SceneReferenceController.SR.menuController.menuControllerBuilding.buildingTypes.Contains(buildingType))
            {
                SceneReferenceController.SR.menuController.menuControllerBuilding.buildingTypes.Add(buildingType);
            }
        }
    }


    [HideInInspector]
    [Header("Building Selection UI Reference")]
    public BuildingSelectionBehaviour buildingSelectionUIObject;
}
