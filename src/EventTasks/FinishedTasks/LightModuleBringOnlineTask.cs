/*
 * Variant of the light module task whose target adds only light-module buildings that are already
 * fully functional. For example, a target of 2 with 3 functional lights becomes 5, and a target of
 * 0 or less becomes 1; the rest follows LightModuleBuildingTask.
 */
using System.Linq;
using UnityEngine;

public class LightModuleBringOnlineTask : LightModuleBuildingTask {
    public override void TaskEnter() {
        if (targetNumberOfBuildings > 0) {
            var existingBuildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.lightModule != null).ToList();
            existingBuildings = existingBuildings.Where(x => x.FullyFunctional).ToList();
            targetNumberOfBuildings = targetNumberOfBuildings + existingBuildings.Count;
        }
        else {
            targetNumberOfBuildings = 1;
        }

        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += ConstructionObjectiveCheck;
        CheckPreplacedBuildings();
        CheckBuildingModuleList();
    }
}
