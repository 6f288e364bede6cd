/*
 * Tracks construction of buildings of one type until enough of them are fully functional.
 * TaskEnter fixes the target count and subscribes to the building manager's module collection. It
 * then hooks completion and functional events on existing modules and checks whether the goal is
 * already met. New modules arriving through ConstructionObjectiveCheck get the same hooks, and
 * BuildingConstructed and BuildingFunctional re-evaluate progress as modules advance. TaskComplete
 * detaches every handler from the modules in targetBuildingModules and from the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using UnityEngine;

public class ConstructionTaskBase : EventTaskBase {
    public BuildingTypesEnum taskBuildingType;
    public List<BuildingModule> targetBuildingModules = new List<BuildingModule>();
    public int targetNumberOfBuildings;
    public RequiredAmountType requiredAmountType;
    public bool requiresFullyFunctional = true;
    [HideInInspector]
    public BuildingModule targetBuildingModule;
    /// <summary>
    /// Set only for SonarTower tasks; TaskComplete reads it to clear the objective highlight.
    /// </summary>
    private Resource largeResource;

    public override void TaskEnter() {
        if (taskBuildingType == BuildingTypesEnum.Null) {
            Debug.LogWarning("Building Type Not Specified In Construction Task Base");
        }

        if (taskBuildingType == BuildingTypesEnum.SonarTower) {
            // Places a sonar tower object in the first generated biome, using a range from 190 up
            // to that biome's bounds half-width on x.
            largeResource = SceneReferenceController.SR.terrainGenerator.TryToPlaceResourceInBounds(ResourceType.SonarTowerObject, true, SceneReferenceController.SR.biomeController.generatedBiomes[0].bounds, null, new BTBUtilities.Range(190, (int)SceneReferenceController.SR.biomeController.generatedBiomes[0].bounds.extents.x));
            largeResource.gameObject.name = "ExtractorObjective";
        }

        // AdditionalAmount counts on top of what already exists: a target of 2 with 3 modules of
        // the type present becomes 5.
        if (requiredAmountType == RequiredAmountType.AdditionalAmount) {
            targetNumberOfBuildings = targetNumberOfBuildings + SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == taskBuildingType).ToList().Count();
        }

        // The collection handler is attached before the initial checks, so modules added from here
        // on are also evaluated.
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += ConstructionObjectiveCheck;
        CheckPreplacedBuildings();
        CheckBuildingModuleList();
    }

    public virtual void CheckPreplacedBuildings() {
        // Modules still under construction wait for OnBuildingComplete, and completed ones that
        // are not yet functional wait for OnBuildingFullyFunctional. Already functional modules
        // get no handler.
        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == taskBuildingType).ToList();

        for (int i = 0; i < targetBuildingModules.Count; i++) {
            if (targetBuildingModules[i].BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete) {
                targetBuildingModules[i].OnBuildingComplete += BuildingConstructed;
            }
            else if (!targetBuildingModules[i].FullyFunctional) {
                targetBuildingModules[i].OnBuildingFullyFunctional += BuildingFunctional;
            }
        }
    }

    public virtual void CheckBuildingModuleList() {
        targetBuildingModules.Clear();

        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == taskBuildingType).ToList();

        // Only fully functional modules count toward completion here, whatever
        // requiresFullyFunctional says. The outer test skips the loop when too few modules exist
        // at all.
        if (targetBuildingModules.Count >= targetNumberOfBuildings) {

            int fullyFunctionalCounter = 0;
            for (int i = 0; i < targetBuildingModules.Count; i++) {
                if (targetBuildingModules[i].FullyFunctional) {
                    fullyFunctionalCounter++;
                } 
            }

            if (fullyFunctionalCounter >= targetNumberOfBuildings) {
                TaskComplete();
                return;
            }
        }
    }

    public virtual void ConstructionObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args) {
        // Re-evaluates on every collection change, including removals, then hooks construction
        // completion on new modules of the task's type.
        CheckBuildingModuleList();

        var newItems = args.NewItems;
        if (newItems != null) {
            for (int i = 0; i < newItems.Count; i++) {
                if (((BuildingModule)newItems[i]).buildingType == taskBuildingType) {
                    ((BuildingModule)newItems[i]).OnBuildingComplete += BuildingConstructed;
                }
            }
        }
    }

    public void BuildingConstructed(object o, bool value) {
        BuildingModule buildingModule = (BuildingModule)o;
        // The handler unhooks itself first, so each module reports its construction once.
        buildingModule.OnBuildingComplete -= BuildingConstructed;
        
        // When functionality is still required, the module is handed over to BuildingFunctional
        // instead of being counted now.
        if (requiresFullyFunctional && !buildingModule.FullyFunctional) {
            buildingModule.OnBuildingFullyFunctional += BuildingFunctional;
        }
        else if (SceneReferenceController.SR.buildingManager.buildingModules.Count(x => x.buildingType == taskBuildingType && (x == buildingModule || (requiresFullyFunctional ? x.FullyFunctional : x.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete))) >= targetNumberOfBuildings) {
            // The count includes this module even if its stage or functional flag has not updated
            // yet. For example, with a target of 2, one module already qualifying plus this one
            // gives 2, so the task completes.
            TaskComplete();
        }
    }

    public void BuildingFunctional(object o, bool value) {
        // Only a true value triggers the full recount in CheckBuildingModuleList.
        if (!value) return;

        CheckBuildingModuleList();
    }

    public override void TaskComplete() {
        base.TaskComplete();
        Debug.Log("Complete Construction Task");

        // Both handlers are removed from each module in the latest list. Any error while removing
        // is logged rather than stopping the loop.
        for (int i = 0; i < targetBuildingModules.Count; i++) {
            try {
                targetBuildingModules[i].OnBuildingFullyFunctional -= BuildingFunctional;
                targetBuildingModules[i].OnBuildingComplete -= BuildingConstructed;
            } catch {
                Debug.LogError("No Active Subscription of this type");
            }

            // largeResource is only assigned for SonarTower tasks, so this highlight reset needs
            // both a DrillExtractor in the list and a placed resource.
            if (targetBuildingModules[i].buildingType == BuildingTypesEnum.DrillExtractor && largeResource != null) {
                largeResource.objectiveObjectHighlight = false;
                largeResource.HighlightExitObject();
            }
        }

        // Detaching the collection handler stops further rechecks after completion.
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged -= ConstructionObjectiveCheck;
    }
}
