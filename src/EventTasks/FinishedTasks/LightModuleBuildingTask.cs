/*
 * Applies the construction task flow to any building that has a light module, rather than to one
 * building type. It replaces TaskEnter, the module scans and the collection handler with
 * light-module filters, while BuildingConstructed and BuildingFunctional come from
 * ConstructionTaskBase. TaskEnter doesn't call the base version, so neither the sonar tower
 * placement nor requiredAmountType is applied.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using UnityEngine;

public class LightModuleBuildingTask : ConstructionTaskBase {
    public override void TaskEnter() {
        // Existing light-module buildings in any state are added to a positive target, so 1 plus 4
        // existing gives 5. A zero or negative target means a single building.
        if (targetNumberOfBuildings > 0) {
            targetNumberOfBuildings = targetNumberOfBuildings + SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.lightModule != null).ToList().Count();
        }
        else {
            targetNumberOfBuildings = 1;
        }

        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += ConstructionObjectiveCheck;
        CheckPreplacedBuildings();
        CheckBuildingModuleList();
    }

    public override void CheckPreplacedBuildings() {
        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.lightModule != null).ToList();

        for (int i = 0; i < targetBuildingModules.Count; i++) {
            if (targetBuildingModules[i].BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete) {
                targetBuildingModules[i].OnBuildingComplete += BuildingConstructed;
            }
            else if (!targetBuildingModules[i].FullyFunctional) {
                targetBuildingModules[i].OnBuildingFullyFunctional += BuildingFunctional;
            }
        }
    }

    public override void CheckBuildingModuleList() {
        targetBuildingModules.Clear();

        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.lightModule != null).ToList();

        // Only when enough light-module buildings exist does it sync handlers before counting:
        // functional ones lose BuildingFunctional and the others gain it.
        if (targetBuildingModules.Count >= targetNumberOfBuildings) {
            int fullyFunctionalCounter = 0;
            for (int i = 0; i < targetBuildingModules.Count; i++) {
                if (targetBuildingModules[i].FullyFunctional) {
                    fullyFunctionalCounter++;
                    targetBuildingModules[i].OnBuildingFullyFunctional -= BuildingFunctional;
                }
                else {
                    targetBuildingModules[i].OnBuildingFullyFunctional += BuildingFunctional;
                }
            }

            if (fullyFunctionalCounter >= targetNumberOfBuildings) {
                TaskComplete();
                return;
            }
        }
    }

    public void ObjectiveBuildingModuleDestroyed(object o, BuildingModule building) {
        // Other buildings are ignored; the first light-module destruction unhooks this handler and
        // triggers a recount.
        if (building.lightModule == null) return;

        SceneReferenceController.SR.buildingManager.buildingModuleDestroyedEventHandler -= ObjectiveBuildingModuleDestroyed;

        CheckBuildingModuleList();
    }

    public override void TaskComplete() {
        base.TaskComplete();
        SceneReferenceController.SR.buildingManager.buildingModuleDestroyedEventHandler -= ObjectiveBuildingModuleDestroyed;
    }

    public override void ConstructionObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args) {
        // Recounts first, then hooks construction completion on newly added light-module
        // buildings.
        CheckBuildingModuleList();

        var newItems = args.NewItems;
        if (newItems != null) {
            for (int i = 0; i < newItems.Count; i++) {
                if (((BuildingModule)newItems[i]).lightModule != null) {
                    ((BuildingModule)newItems[i]).OnBuildingComplete += BuildingConstructed;
                }
            }
        }
    }
}
