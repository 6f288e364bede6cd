/*
 * Completes when enough buildings with a recreational module are fully functional. TaskEnter sets
 * the target, subscribes to building collection changes and hooks events on existing recreational
 * buildings. It then runs a first count, which may complete the task at once. Each later
 * collection change reruns the count and hooks construction completion on newly added recreational
 * buildings.
 */
using System.Collections.Specialized;
using System.Linq;


public class RecreationModuleBuildingTask : ConstructionTaskBase
{
    public override void TaskEnter()
    {
        // A positive target means extra buildings on top of those already present: a target of 2
        // with 3 existing gives 5. Zero or less means just 1 in total.
        if (targetNumberOfBuildings > 0)
        {
            targetNumberOfBuildings += SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.recreationalModule != null).ToList().Count();
        }
        else
        {
            targetNumberOfBuildings = 1;
        }

        // Subscribed before the first count, so changes after entering are still seen.
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += ConstructionObjectiveCheck;
        CheckPreplacedBuildings();
        CheckBuildingModuleList();
    }

    public override void CheckPreplacedBuildings()
    {
        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.recreationalModule != null).ToList();
        for (int i = 0; i < targetBuildingModules.Count; i++)
        {
            // Unfinished buildings wait for construction and finished but non-functional ones wait
            // to become functional; functional ones get no hook here.
            if (targetBuildingModules[i].BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                targetBuildingModules[i].OnBuildingComplete += BuildingConstructed;
            }
            else if (!targetBuildingModules[i].FullyFunctional)
            {
                targetBuildingModules[i].OnBuildingFullyFunctional += BuildingFunctional;
            }
        }
    }

    public override void CheckBuildingModuleList()
    {
        // The list is replaced with a fresh query each time, so it reflects the current buildings.
        targetBuildingModules.Clear();
        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.recreationalModule != null).ToList();
        // Example with a target of 5: six buildings of which four are functional give no
        // completion, and the other two stay hooked.
        if (targetBuildingModules.Count >= targetNumberOfBuildings)
        {
            int totalcompleteCount = 0;
            for (int i = 0; i < targetBuildingModules.Count; i++)
            {
                if (targetBuildingModules[i].FullyFunctional)
                {
                    totalcompleteCount += 1;
                    targetBuildingModules[i].OnBuildingFullyFunctional -= BuildingFunctional;
                }
                else
                {
                    targetBuildingModules[i].OnBuildingFullyFunctional += BuildingFunctional;
                }
            }

            if (totalcompleteCount >= targetNumberOfBuildings)
            {
                TaskComplete();
            }
        }
    }

    public void ObjectiveBuildingModuleDestroyed(object o, BuildingModule building)
    {
        // Destroying other kinds of building does not affect the count.
        if (building.recreationalModule == null)
        {
            return;
        }

        SceneReferenceController.SR.buildingManager.buildingModuleDestroyedEventHandler -= ObjectiveBuildingModuleDestroyed;
        CheckBuildingModuleList();
    }


    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.buildingManager.buildingModuleDestroyedEventHandler -= ObjectiveBuildingModuleDestroyed;
    }

    public override void ConstructionObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        CheckBuildingModuleList();
        var newItems = args.NewItems;
        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                BuildingModule bm = (BuildingModule)newItems[i];
                if (bm.recreationalModule != null)
                {
                    bm.OnBuildingComplete += BuildingConstructed;
                }
            }
        }
    }
}
