/*
 * Completes when a mining relay has at least one mining submarine assigned. TaskEnter hooks
 * MiningSubsAssigned on each existing MiningRelay and completes right away if any already has one;
 * otherwise it listens to the building list for new relays. Any AssignedSubEventHandler
 * notification completes the task. TaskComplete then detaches every relay found by buildingType,
 * and the list handler as well.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

public class AssignToMiningRelayTaskBase : EventTaskBase
{
    public override void TaskEnter()
    {
        for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
        {
            if (SceneReferenceController.SR.buildingManager.buildingModules[i].buildingType == BuildingTypesEnum.MiningRelay)
            {
                // The handler is attached before the count test, so relays earlier in the list
                // stay hooked when a later one completes the task; TaskComplete then detaches
                // them.
                SceneReferenceController.SR.buildingManager.buildingModules[i].miningRelayModule.AssignedSubEventHandler += this.MiningSubsAssigned;
                if (SceneReferenceController.SR.buildingManager.buildingModules[i].miningRelayModule.assignedMiningSubmarines.Count > 0)
                {
                    // Mining Submarine found and assigned. Complete task
                    TaskComplete();
                    return;                  
                }
            }
            
        }
        // Reached only when no existing relay already has a submarine assigned.
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged+=ListenForNewMiningRelays ;
    }

    public void ListenForNewMiningRelays(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (args == null) { return; }
        // Removals and resets carry no NewItems and are ignored.
        if (args.NewItems != null&& args.NewItems.Count > 0)
        {
            IList items = args.NewItems;
            for (int i = 0; i < items.Count; i++)
            {
                BuildingModule bm = (BuildingModule)items[i];
                // New buildings are matched by having a miningRelayModule, whereas TaskEnter and
                // TaskComplete match by buildingType MiningRelay.
                if (bm.miningRelayModule) { 
                    bm.miningRelayModule.AssignedSubEventHandler += this.MiningSubsAssigned;
                    }
              
            }
         
        }
    } 
    
    /// <summary>
    /// The count argument is not read, so any notification completes the task, including one that
    /// reports zero.
    /// </summary>
    public void MiningSubsAssigned(object o,int housedCrewCount)
    {
        TaskComplete();
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
        {
            if (SceneReferenceController.SR.buildingManager.buildingModules[i].buildingType == BuildingTypesEnum.MiningRelay)
            {
                SceneReferenceController.SR.buildingManager.buildingModules[i].miningRelayModule.AssignedSubEventHandler -= this.MiningSubsAssigned;
                
            }

        }
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged -= ListenForNewMiningRelays;
    }
}
