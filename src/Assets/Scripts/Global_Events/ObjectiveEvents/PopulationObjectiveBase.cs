/*
 * Waits for a building of objectiveBuidingType and calls ActivateOutcome once that building is
 * both construction-complete and fully functional. Control starts in the building-list
 * CollectionChanged handler, which takes a matching new building and unsubscribes itself. From
 * there it passes to ConstructedObjectiveCheck, which chains onto the building's
 * OnBuildingComplete and then OnBuildingFullyFunctional events as each stage is still pending.
 * targetBuildingModule is the state these handlers share.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;

public class PopulationObjectiveBase:ObjectiveEventBase
{
    #region Construction Objective

    [Header("Construction Objective")]
    public BuildingTypesEnum objectiveBuidingType;

    /// <summary>
    /// The building being tracked; set by either entry point and read by both event handlers.
    /// </summary>
    private BuildingModule targetBuildingModule;

    public void ConstructionObjectiveCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList newItems = args.NewItems;
        if (newItems == null)
        {
            return;
        }
        // Once a target has been chosen, later additions to the building list are ignored.
        if (targetBuildingModule== null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                if (newItems == null)
                {
                    return;
                }
                BuildingModule buildingModule = (BuildingModule)newItems[i];
                if (buildingModule.buildingType == objectiveBuidingType)
                {
                    
                    this.targetBuildingModule = buildingModule;
                    this.ConstructedObjectiveCheck(this.targetBuildingModule);
                    // Detaches this handler from the building list so later additions no longer
                    // reach it; the target's own events take over from here.
                    SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged -= ConstructionObjectiveCheck;
                }
            }
        }
    }
    /// <summary>
    /// Can also be called directly with a known building; null input does nothing. It subscribes to
    /// whichever stage is still pending, or fires the outcome at once when the building is already
    /// complete and functional.
    /// </summary>
    public void ConstructedObjectiveCheck(BuildingModule buildingModule)
    {
        if (buildingModule == null)
        {
            return;
        }
        targetBuildingModule = buildingModule;
        if (targetBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            targetBuildingModule.OnBuildingComplete += BuildingConstructed;
        }
        else
        {
            if (!targetBuildingModule.FullyFunctional)
            {
                targetBuildingModule.OnBuildingFullyFunctional += BuildingFunctional;
            }
            else
            {
                ActivateOutcome();
            }
        }
    }
    /// <summary>
    /// Construction has finished, so it swaps the completion subscription for a functional one; the
    /// bool argument is not read.
    /// </summary>
    public void BuildingConstructed(object o, bool value)
    {
        targetBuildingModule.OnBuildingFullyFunctional += BuildingFunctional;
        targetBuildingModule.OnBuildingComplete -= BuildingConstructed;
    }
    public void BuildingFunctional(object o, bool value)
    {
        // Only a notification of becoming functional completes the objective; a false value keeps
        // the subscription in place.
        if (!value)
        {
            return;
        }
        targetBuildingModule.OnBuildingFullyFunctional -= BuildingFunctional;
        ActivateOutcome();
    }


    #endregion Construction Objective
}
