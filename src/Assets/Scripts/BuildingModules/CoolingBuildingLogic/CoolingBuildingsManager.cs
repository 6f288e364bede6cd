using System.Collections.Generic;
using UnityEngine;

public class CoolingBuildingsManager : MonoBehaviour, IInitialise
{
    // Set of all the cooling buildings currently on station.
    public List<BuildingModule> coolingBuildings = new List<BuildingModule>();

    // A new building was built/relocated in cooling building range.
    public void CheckCoolingBuildingsInRange(BuildingModule building)
    {
        // Ignore central hub and other buildings that don't benefit.
        if (building.buildingType == BuildingTypesEnum.CentralHub)
        {
            return;
        }

        // Pass requirement checks to cooling buildings.
        for (int i = 0; i < coolingBuildings.Count; i++)
        {
            coolingBuildings[i].coolingModule.DetectEligibleModulesRetroactively();
        }
    }

    // Fired by Cooling Building states when a destroyed buildings needs signing.
    public void BuildingDestroyedInCoolingRange(BuildingModule destroyedBuilding)
    {
        foreach (BuildingModule coolingBuilding in destroyedBuilding.coolingModulesInRange)
        {
            coolingBuilding.coolingModule.inRangeBuildingModules.Remove(destroyedBuilding);
        }
    }

    public void Initialise(bool isLoaded)
    {
        if (isLoaded)
        {
            // If the save is being loaded, we can cache the building references here.
            for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
            {
                if (SceneReferenceController.SR.buildingManager.buildingModules[i].coolingModule)
                {
                    coolingBuildings.Add(SceneReferenceController.SR.buildingManager.buildingModules[i]);
                }
            }
        }
    }
}
