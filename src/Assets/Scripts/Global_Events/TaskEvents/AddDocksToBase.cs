/*
 * Completes once any crew member has a dock path to a MiniHub, which is the case when
 * CheckPathViaDocks returns non-null. TaskEnter checks the last MiniHub in the list straight away.
 * Failing that, it hooks CheckDocksPath to docks still under construction and, through the
 * building-list handler, to dock buildings added later. Each hooked building is recorded in
 * subscribedBuildingModules so TaskComplete can unhook all of them along with the list handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using UnityEngine;

public class AddDocksToBase : EventTaskBase
{
    private BuildingModule targetBuildingModule;
    /// <summary>
    /// Every building CheckDocksPath was attached to, kept so TaskComplete can detach each one.
    /// </summary>
    private List<BuildingModule> subscribedBuildingModules;

    public override void TaskEnter()
    {
      
        subscribedBuildingModules = new List<BuildingModule>();
        // LastOrDefault returns the MiniHub last in the list, or null when none exists; null skips
        // the immediate path check.
        targetBuildingModule = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.MiniHub).LastOrDefault();

        if (targetBuildingModule != null)
        {
            for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
            {
                // The first crew member with a path completes the task and ends entry before any
                // subscriptions are made.
                if ((SceneReferenceController.SR.crewManager.crewNavigationManager.CheckPathViaDocks(SceneReferenceController.SR.crewManager.allCrew[i], targetBuildingModule, true))!=null)
                {
                    TaskComplete();
                    return;
                }
                
            }
        }

        // Docks that are already construction-complete are not hooked here.
        List<BuildingModule> docks1 = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.Docks && x.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete).ToList();
        for (int i = 0; i < docks1.Count; i++)
        {
            docks1[i].OnBuildingFullyFunctional += CheckDocksPath;
            subscribedBuildingModules.Add(docks1[i]);
        }


        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += new NotifyCollectionChangedEventHandler(ConstructionObjectiveCheck);

    }
    /// <summary>
    /// Handles new buildings that have a dockModule, tested through its implicit bool conversion
    /// rather than by buildingType. Removals carry no NewItems and are skipped.
    /// </summary>
    public virtual void ConstructionObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList newItems = args.NewItems;
        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                BuildingModule bm = (BuildingModule)newItems[i];
                if (bm.dockModule)
                {
                    bm.OnBuildingFullyFunctional += this.CheckDocksPath;
                    subscribedBuildingModules.Add(bm);
                    
                }
            }
        }
    }

    /// <summary>
    /// Rechecks every MiniHub, not only the one found in TaskEnter, against every crew member and
    /// completes on the first path found. Neither argument is read, so a notification of a dock
    /// going non-functional also triggers a check.
    /// </summary>
    public void CheckDocksPath(object sender, bool fullyFunctional)
    {
        List<BuildingModule> buildings = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.MiniHub).ToList();
        if (buildings != null)
        {
            for (int i = 0; i <buildings.Count; i++)
            {
                for (int ii = 0; ii < SceneReferenceController.SR.crewManager.allCrew.Count; ii++)
                {
                    if ((SceneReferenceController.SR.crewManager.crewNavigationManager.CheckPathViaDocks(SceneReferenceController.SR.crewManager.allCrew[ii], buildings[i], true)) != null)
                    {
                        TaskComplete();
                        return;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Detaches the list handler and every recorded building. subscribedBuildingModules is created
    /// in TaskEnter, so TaskEnter must have run before this.
    /// </summary>
    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged -= ConstructionObjectiveCheck;
        for (int i = 0; i < subscribedBuildingModules.Count; i++)
        {
            subscribedBuildingModules[i].OnBuildingFullyFunctional -= this.CheckDocksPath;
        }
    }
}
