/*
 * Completes when enough buildings with a power generator module are fully functional.
 * CheckBuildingModuleList rebuilds the list of such buildings, counts the functional ones and
 * hooks the rest, so a later change reaches the base handler. ConstructionObjectiveCheck runs that
 * recount on each building collection change and hooks construction completion on newly added
 * generators.
 */
using System.Collections.Specialized;
using System.Linq;


public class PowerGenModuleBuildingTask : ConstructionTaskBase
{
    public override void CheckBuildingModuleList()
    {
        targetBuildingModules.Clear();
        targetBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.powerGeneratorModule != null).ToList();
        // Counting is skipped until at least the target number of generator buildings exist.
        if (targetBuildingModules.Count >= targetNumberOfBuildings)
        {
            int totalcompleteCount = 0;
            for (int i = 0; i < targetBuildingModules.Count; i++)
            {
                if (targetBuildingModules[i].FullyFunctional)
                {
                    totalcompleteCount += 1;
                    // Functional buildings no longer need the functional event, so it is detached;
                    // non-functional ones are attached so their change triggers the base handler.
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
        // Only the loss of a power generator building needs a recount.
        if (building.powerGeneratorModule == null)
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
                if (bm.powerGeneratorModule != null)
                {
                    bm.OnBuildingComplete += BuildingConstructed;
                }
            }
        }
    }
}
