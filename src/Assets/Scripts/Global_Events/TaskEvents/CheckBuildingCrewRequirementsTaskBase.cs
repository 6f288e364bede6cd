/*
 * Completes once the first DestroyedCentralHub building has at least as many workplace crew as it
 * has building roles. It checks at entry and again on every change to that building's crew
 * collection.
 */
using System;
using System.Linq;


public class CheckBuildingCrewRequirementsTaskBase : EventTaskBase
{
    private BuildingModule bm;
    public override void TaskEnter()
    {
       
        // First throws when no DestroyedCentralHub exists.
        bm = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.DestroyedCentralHub).First();
        if (bm.allWorkplaceCrew.Count >= bm.buildingRoles.Count)
        {
            TaskComplete();
            return;
        }
        bm.allWorkplaceCrew.CollectionChanged += BiomeDiscoverCheck;

    }

    public void BiomeDiscoverCheck(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        if (bm.allWorkplaceCrew.Count >= bm.buildingRoles.Count)
        {
            TaskComplete();
            return;
        }
    }
    public override void TaskComplete()
    {
        base.TaskComplete();
        // bm is set in TaskEnter, which must run before this.
        bm.allWorkplaceCrew.CollectionChanged -= BiomeDiscoverCheck;
    }
}
