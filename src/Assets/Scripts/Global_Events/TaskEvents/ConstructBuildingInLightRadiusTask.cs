/*
 * A construction task that counts a building of taskBuildingType only when it is fully functional
 * and lies within the light range of its nearest MiniHub. CheckBuildingModuleList rebuilds
 * targetBuildingModules and, for each functional building, calls IsLitByTargetLight. That method
 * first calls FindTargetLight to point targetLight at the closest MiniHub, then measures the
 * distance to it. The task completes once targetNumberOfBuildings buildings qualify.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConstructBuildingInLightRadiusTask : ConstructionTaskBase
{
    public float distanceFromTargetBuilding = 200f;
    public BuildingModule targetLight;

    public override void TaskEnter()
    {
        base.TaskEnter();
    
    }

    private void FindTargetLight(BuildingModule buildingBeingBuilt)
    {
        List<BuildingModule> lights = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.MiniHub).ToList();
        // Start value that any MiniHub nearer than 99999 units replaces. With no MiniHubs,
        // targetLight keeps whatever it held before.
        float dist = 99999f;
       
        for (int i = 0; i < lights.Count; i++)
        {
            float distToCheck = Vector3.Distance(buildingBeingBuilt.transform.position, lights[i].transform.position);
            if (distToCheck<dist)
            {
                dist = distToCheck;
                targetLight = lights[i];
            }
        }

        // A missing light completes the task instead of leaving it waiting, and IsLitByTargetLight
        // then returns false.
        if (targetLight == null)
        {
            Debug.LogError("ConstructBuildingInLightRadiusTask has no target light");
            TaskComplete();
            return;
        }
    }

    public override void CheckBuildingModuleList()
    {
        targetBuildingModules.Clear();
        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == taskBuildingType).ToList();

        // Skips the per-building checks until enough buildings of the type exist. For example,
        // with a target of 2 and three built, two functional and lit complete the task, while only
        // one lit does not.
        if (targetBuildingModules.Count >= targetNumberOfBuildings)
        {
            int numberCorrect = 0;
            for (int i = 0; i < targetBuildingModules.Count; i++)
            {
                if (targetBuildingModules[i].FullyFunctional)
                {
                    if (IsLitByTargetLight(targetBuildingModules[i]))
                    {
                        numberCorrect++;
                    }
                }
            }
            if (numberCorrect >= targetNumberOfBuildings)
            {
                TaskComplete();
                return;
            }
        }
    }
    /// <summary>
    /// targetLight is shared state, overwritten for each building checked.
    /// </summary>
    private bool IsLitByTargetLight(BuildingModule builtBuilding)
    {
        FindTargetLight(builtBuilding);
        if (targetLight == null)
        {
            return false;
        }
        float distToTargetLight =Vector3.Distance(targetLight.transform.position,builtBuilding.transform.position);
        // The distance must be strictly less than GetLightRange(), and a target of type Beacon
        // never qualifies.
        if (distToTargetLight < targetLight.lightModule.GetLightRange()&&targetLight.buildingType!=BuildingTypesEnum.Beacon)
        {
            return true;
        }
        return false;
    }
}
