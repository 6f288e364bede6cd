/*
 * Tracks the resource deposits inside a relay building's area of effect and manages the mining
 * submarines assigned to it. While the building is being placed or moved, the area-of-effect
 * module's resource event feeds GetInRangeResources, which rebuilds inRangeResources and
 * miningRelayListings; each change to inRangeResources then updates deposit highlights and the
 * per-type totals. Once placement or a move completes, that listener is removed and DepositCheck
 * watches miningRelayListings, destroying the building if the listings empty. A submarine either
 * targets one specific resource or runs in "lowest resource" mode, and the per-resource and
 * per-mode counts come from each submarine's isMiningLowestResource flag and targetResourceToMine.
 * Saving stores the unique IDs of resources and submarines, and loading resolves them back and
 * re-attaches DepositCheck.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using JetBrains.Annotations;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Assets.SimpleLocalization;

public class MiningRelayModule : MonoBehaviour, IBuildingFunctions, IMoveBuildingFunctionality, ISaveable
{
    /// <summary>
    /// Holds the lit or sonar-tagged small deposits found in range; while placement is in progress,
    /// its change notifications drive HighlightTargetResources.
    /// </summary>
    public ObservableCollection<Resource> inRangeResources = new ObservableCollection<Resource>();
    /// <summary>
    /// One listing is built per entry added to inRangeResources, in the same loop, and a listing's
    /// index here is used as the row index in the resource listing UI.
    /// </summary>
    public ObservableCollection<MiningRelayListing> miningRelayListings = new ObservableCollection<MiningRelayListing>();
    /// <summary>
    /// Submarines assigned to this relay in either mode; the mode is read from each submarine's own
    /// module, not stored here.
    /// </summary>
    public ObservableCollection<ControllableUnit> assignedMiningSubmarines = new ObservableCollection<ControllableUnit>();
    /// <summary>
    /// Per-type aggregate rebuilt by CalculateTotalInRangeResources, or replaced wholesale by the
    /// saved list in LoadData.
    /// </summary>
    public List<ResourceCapacity> totalInRangeResources = new List<ResourceCapacity>();

    [Header("General References")]
    public BuildingModule buildingModule;

    public AreaOfEffectModule areaOfEffectModule;

    [Header("Area of Effect")]
    public GameObject areaOfEffectGameObject;

    public float miningRange;

    public float darknessPlacementRange;

    /// <summary>
    /// Animator hash for the "On" parameter, computed once so that LoadData can set the bool
    /// without a string lookup.
    /// </summary>
    private int onHash = Animator.StringToHash("On");

    [Header("Unity Action")]
    UnityAction<List<Resource>> checkResourcesAction;

    [Header("Movement Properties")]
    public LineRenderer lineRenderer;

    [Header("Mining Relay Mine Any UI")]
    public int subAssignedToMiningRelayAny;
    /// <summary>
    /// Text form of GetInRangeResourcesTotal taken when placement completes; it is saved and
    /// restored as is, not recalculated on load.
    /// </summary>
    public string initialTotalResourcesPerRelay;
    public bool isLensOn;

    [field: SerializeField]
    public event EventHandler<int> AssignedSubEventHandler;

    // Gather in range resources
    public void GetInRangeResources(List<Resource> resources)
    {
        // Items are removed one at a time instead of calling Clear, because Clear raises a Reset
        // notification with no OldItems, so per-item handlers such as HighlightTargetResources
        // would not see what left.
        for (int i = miningRelayListings.Count - 1; i >= 0; i--)
        {
           miningRelayListings.Remove(miningRelayListings[i]); 
        }

        // Each removal reaches HighlightTargetResources as an old item, which switches
        // MiningRelayActive off before the list is refilled.
        for (int i = inRangeResources.Count - 1; i >= 0; i--)
        {
            inRangeResources.Remove(inRangeResources[i]);
        }

        // Example: given a large deposit, a lit small deposit and an unlit untagged small deposit,
        // only the lit one gets a listing and an inRangeResources entry.
        for (int i = 0; i < resources.Count; i++)
        {
            if (resources[i].isLargeResourceDeposit == false && resources[i].resourceType != ResourceType.Unused6)
            {
                if (resources[i].Lit || resources[i].IsTaggedBySonar)
                {
                    MiningRelayListing miningRelayListing = new MiningRelayListing();
                    miningRelayListing.miningRelaySelectionType = MiningRelaySelectionType.Resource;
                    miningRelayListing.resource = resources[i];
                    miningRelayListings.Add(miningRelayListing);
                    inRangeResources.Add(resources[i]);
                }
            }
        }
    }

    /// <summary>
    /// Sums resourceAmount over the listings of Resource type; for example, listings holding 40 and
    /// 25 give 65, and no listings give 0.
    /// </summary>
    public int GetInRangeResourcesTotal()
    {
        int total = 0;
        for(int i = 0; i < miningRelayListings.Count; i++)
        {
            if(miningRelayListings[i].miningRelaySelectionType == MiningRelaySelectionType.Resource)
            {
                total += miningRelayListings[i].resource.resourceAmount;
            }
        }
        return total;
    } 

    // End Gather in range resources

    public MiningRelayModule GetRelayModule()
    {
        return this;
    } 

    // Begin In Range Resource Highlighting

    public void HighlightTargetResources(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (args == null) return;

        if ((args.NewItems) != null)
        {
            if ((args.NewItems).Count > 0)
            {
                var newItems = args.NewItems;
                for (int i = 0; i < newItems.Count; i++)
                {
                    // The cast relies on inRangeResources only ever holding Resource objects.
                    Resource resource = (Resource)newItems[i];
                    if (resource.Lit || resource.isDiscovered)
                    {
                        var resourceMeshRenderer = resource.resourceLensRenderer;
                        resource.MiningRelayActive = true;

                        if (resourceMeshRenderer != null)
                        {
                            // Resources of any other category keep whatever material they already
                            // had.
                            if (resource.resourceCategory == ResourceCategory.Fuel)
                            {
                                resourceMeshRenderer.material = SceneReferenceController.SR.lensController.fuelDepositMaterial;
                            }
                            else if (resource.resourceCategory == ResourceCategory.Resource)
                            {
                                resourceMeshRenderer.material = SceneReferenceController.SR.lensController.resourceDepositMaterial;
                            }
                        }
                    }
                }
            }
        }

        if ((args.OldItems) != null)
        {
            if ((args.OldItems).Count > 0)
            {
                var oldItems = args.OldItems;
                for (int i = 0; i < oldItems.Count; i++)
                {
                    Resource resource = (Resource)oldItems[i];

                    if (resource.Lit || resource.isDiscovered)
                    {
                        resource.MiningRelayActive = false;
                    }

                }

            }
        }

        // Runs on every notification, so during placement the totals follow each rescan of the
        // preview's radius.
        CalculateTotalInRangeResources();
    }


    /// <summary>
    /// Only sets the MiningRelayActive flag; lens materials are assigned solely in
    /// HighlightTargetResources.
    /// </summary>
    public void ActivateResourceHighlight()
    {
        for (int i = 0; i < miningRelayListings.Count; i++)
        {
            if (miningRelayListings[i].miningRelaySelectionType == MiningRelaySelectionType.Resource)
            {
                miningRelayListings[i].resource.MiningRelayActive = true;
            }
        }
    }

    public void DeactivateResourceHighlight()
    {
        for (int i = 0; i < miningRelayListings.Count; i++)
        {
            if (miningRelayListings[i].miningRelaySelectionType == MiningRelaySelectionType.Resource)
            {
                miningRelayListings[i].resource.MiningRelayActive = false;
            }

        }
    }

    /// <summary>
    /// Attaches GetInRangeResources to the area-of-effect event so each scan rebuilds the lists,
    /// and attaches the highlight handler so each rebuild updates deposit highlights.
    /// </summary>
    public void OnPrePlacement()
    {
        checkResourcesAction = GetInRangeResources;
        areaOfEffectModule.AOEResourceEvent.BTBAddListener(checkResourcesAction);
        inRangeResources.CollectionChanged += HighlightTargetResources;


        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.ActiveMiningRelationInformationPanel();
    }

    /// <summary>
    /// DepositCheck has not been attached at this stage, so removing every listing here does not
    /// trigger the empty-listing destruction.
    /// </summary>
    public void OnCancelPrePlacement()
    {
        inRangeResources.CollectionChanged -= HighlightTargetResources;
        DeactivateResourceHighlight();

        for (int i = miningRelayListings.Count - 1; i >= 0; i--)
        {
            miningRelayListings.Remove(miningRelayListings[i]);
        }
    }

    /// <summary>
    /// The highlight handler is detached first so the final rescan below rebuilds the lists without
    /// re-highlighting, and the listener is detached afterwards so later scans leave the lists
    /// alone.
    /// </summary>
    public void OnPlacementComplete()
    {
        inRangeResources.CollectionChanged -= HighlightTargetResources;
        DeactivateResourceHighlight();

        subAssignedToMiningRelayAny = GetSubsAssignedToAnyResource();

        initialTotalResourcesPerRelay = GetInRangeResourcesTotal().ToString();

        // Check for resources again, for when building is moved
        areaOfEffectModule.FindAllInRadius();

        areaOfEffectModule.AOEResourceEvent.BTBRemoveListener(checkResourcesAction);

        // DepositCheck is only attached when there is at least one listing; a relay placed with
        // none is not watched.
        if (miningRelayListings.Count > 0)
        {
            miningRelayListings.CollectionChanged += DepositCheck;
        }

        // Adds the no-submarine status tag when nothing is assigned yet.
        CheckAssignedSubmarines();

        if (buildingModule.childBuildingPrefab.animationController)
        {
            buildingModule.childBuildingPrefab.animationController.PlayAnim("Constructed");
        }

        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.DeactiveMiningRelationInformationPanel();
    }

    public void OnConstructionComplete()
    {

    }

    /// <summary>
    /// DepositCheck is detached before the listings are emptied below; otherwise those removals
    /// would run it and request another DestroyBuilding.
    /// </summary>
    public void OnDestroyBuilding()
    {
        miningRelayListings.CollectionChanged -= DepositCheck;

        // All Lists That Are Storing References
        SceneReferenceController.SR.resourceManager.miningRelayBuildingModules.Remove(buildingModule);

        DeactivateResourceHighlight();

        for (int i = miningRelayListings.Count - 1; i >= 0; i--)
        {
            miningRelayListings.Remove(miningRelayListings[i]);
        }

        // Unassign Subs
        for (int i = assignedMiningSubmarines.Count - 1; i >= 0; i--)
        {
            UnassignMiningSubmarineFromResource(assignedMiningSubmarines[i], true);
            assignedMiningSubmarines[i].miningSubmarineModule.isMiningLowestResource = false;
        }

        // Close All Buildings
        SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseOpenBuildingPanel(buildingModule);
    }


    /// <summary>
    /// Re-highlights the listed resources and refreshes the totals and the lowest-mode count for
    /// the selection panel.
    /// </summary>
    public void OnSelect()
    {
        ActivateResourceHighlight();
        CalculateTotalInRangeResources();

        subAssignedToMiningRelayAny = GetSubsAssignedToAnyResource();
    }

    public void OnDeselect()
    {
        DeactivateResourceHighlight();

        SceneReferenceController.SR.menuController.menuControllerBuildingPlacement.DeactiveMiningRelationInformationPanel();
    }

    public void OnFunctional()
    {

    }

    /// <summary>
    /// Returns a new list of the resources behind the Resource-type listings, in listing order.
    /// </summary>
    public List<Resource> GetInRangeResourceTypes()
    {
        List<Resource> list = new List<Resource>();

        for (int i = 0; i < miningRelayListings.Count; i++)
        {
            if (miningRelayListings[i].miningRelaySelectionType == MiningRelaySelectionType.Resource)
            {
                list.Add(miningRelayListings[i].resource);
            }
        }

        return list;
    }

    #region DepositTypeUI

    /// <summary>
    /// Attached after placement, a move or a load, so it runs on every listing change; once the
    /// listings reach zero it alerts, destroys the building and detaches itself.
    /// </summary>
    public void DepositCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (miningRelayListings.Count <= 0)
        {
            CalculateTotalInRangeResources();
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_NoNearbyResources", OutcomePanels.Negative);

            SceneReferenceController.SR.buildingManager.DestroyBuilding(buildingModule, false);
            miningRelayListings.CollectionChanged -= DepositCheck;
        }
    }

    /// <summary>
    /// Groups inRangeResources by type and sums ResourceAmount. Example: two deposits of one type
    /// holding 30 and 20, plus one of another type holding 10, give two entries: 50 and 10. The
    /// category comes from the first deposit seen of each type.
    /// </summary>
    public void CalculateTotalInRangeResources()
    {
        totalInRangeResources.Clear();

        for (int i = 0; i < inRangeResources.Count; i++)
        {
            ResourceCapacity newResource = new ResourceCapacity
            {
                resourceType = inRangeResources[i].resourceType,
                resourceCategory = inRangeResources[i].resourceCategory,
                amount = inRangeResources[i].ResourceAmount,
            };

            ResourceCapacity existingResource = totalInRangeResources.FirstOrDefault(x => x.resourceType == newResource.resourceType);

            // The null comparison means ResourceCapacity is a reference type, so the += below
            // updates the entry already in the list.
            if(existingResource != null)
            {
                existingResource.amount += newResource.amount;
            }
            else
            {
                totalInRangeResources.Add(newResource);
            }
        }
    }
    #endregion

    #region Assigning and Unassigning

    // Checks buttons that need to be highlighted depending on if a sub is able to be assigned
    public void ActivateButtonsSelectability(MiningRelayListing miningRelayListing)
    {
        // Counts every controllable unit that has a mining module, across the whole manager and
        // not only the ones assigned here.
        int miningSubmarines = SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.miningSubmarineModule != null).ToList().Count;
        bool canAssignNewMiningSubAny = true; // Represents the 'Mine All' button being selectable
        bool canUnassignAnySub = false;
       
        if (assignedMiningSubmarines.Count < miningSubmarines)
        {
            canAssignNewMiningSubAny = false;
        }

        if (assignedMiningSubmarines.Count > 0)
        {
            canUnassignAnySub = false;
        }

        SceneReferenceController.SR.menuController.menuControllerClickableObject.miningRelayResourceListing.CreateInventory(miningRelayListings.ToList());
        SceneReferenceController.SR.menuController.menuControllerClickableObject.miningRelayResourceListing.ButtonsHighlight(miningRelayListings.IndexOf(miningRelayListing), canAssignNewMiningSubAny, canUnassignAnySub);
    }

    // Based on enum, mines for lowest resource
    public void AssignMiningSubmarineToAnyResource(ControllableUnit controllableUnit)
    {
        controllableUnit.miningSubmarineModule.targetMiningRelayModule = this;
        controllableUnit.miningSubmarineModule.isMiningLowestResource = true;

        assignedMiningSubmarines.Add(controllableUnit);

        AssignedSubEventHandler?.Invoke(this, assignedMiningSubmarines.Count);

        subAssignedToMiningRelayAny = GetSubsAssignedToAnyResource();
    }

    // Assigns the sub to a specific resource and calculates the corresponding UI
    public void AssignMiningSubmarineToResource(ControllableUnit controllableUnit, Resource resource)
    {
        controllableUnit.miningSubmarineModule.targetMiningRelayModule = this;
        controllableUnit.miningSubmarineModule.targetResourceToMine = resource;

        assignedMiningSubmarines.Add(controllableUnit);

        AssignedSubEventHandler?.Invoke(this, assignedMiningSubmarines.Count);

        // Highlights the button submarine assigned and the 'Unmine' button
        MiningRelayListing listing = miningRelayListings.FirstOrDefault(x => x.resource == resource);
        SceneReferenceController.SR.menuController.menuControllerClickableObject.miningRelayResourceListing.SetAssignedSubsCount(miningRelayListings.IndexOf(listing), GetSubsAssignedToResource(resource));

        ActivateButtonsSelectability(listing);

        // The assignment still stands when the stockpile is full; only an alert is shown, with its
        // localization key built as "_" plus the type name plus "Resource".
        if (SceneReferenceController.SR.resourceController.isResourceStockpileLimitReached((int)resource.resourceType))
        {
            string output = LocalizationManager.Localize("_" + resource.resourceType.ToString() + "Resource") + " " + LocalizationManager.Localize("_StockpileLimitReached");
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(output, OutcomePanels.Negative);
        }
    }

    /// <summary>
    /// Detaches the submarine entirely. Unlike the other assignment methods, it raises no event and
    /// does not refresh subAssignedToMiningRelayAny.
    /// </summary>
    public void UnassignFromMiningRelay(ControllableUnit controllableUnit)
    {
        controllableUnit.miningSubmarineModule.targetMiningRelayModule = null;
        controllableUnit.miningSubmarineModule.isMiningLowestResource = false;

        assignedMiningSubmarines.Remove(controllableUnit);
    }

    // Unassigns the sub from a resource, destroyed resource flag is used to prevent unneccessary recalculation, since the resource is destroyed the listing is null
    public void UnassignMiningSubmarineFromResource(ControllableUnit controllableUnit, bool hasResourceBeenDestroyed = false)
    {
        if (hasResourceBeenDestroyed == false)
        {
            // The lookup runs before targetResourceToMine is cleared below, because it matches on
            // that value.
            MiningRelayListing listing = miningRelayListings.FirstOrDefault(x => x.resource == controllableUnit.miningSubmarineModule.targetResourceToMine);
            if (listing != null)
            {
                ActivateButtonsSelectability(listing);
            }
        }

        controllableUnit.miningSubmarineModule.targetResourceToMine = null;

        AssignedSubEventHandler?.Invoke(this, assignedMiningSubmarines.Count);

        subAssignedToMiningRelayAny = GetSubsAssignedToAnyResource();
    }

    // Gets the lowest resource in range that is lit or tagged by sonar and mineable
    public Resource GetLowestResource()
    {
       List<ResourceCapacity> resources = SceneReferenceController.SR.resourceController.GetLowestResourcesList();

        for(int i = 0; i < resources.Count; i++)
        {
            // The amount test does not depend on x, so a full stockpile excludes its whole type.
            // Only the first in-range resource of a type is checked, and a failing one is not
            // replaced by another of the same type.
            Resource resource = inRangeResources.FirstOrDefault(x => x.resourceType == resources[i].resourceType && resources[i].amount < resources[i].maxAmount);
            if (resource != null && SceneReferenceController.SR.controllableUnitManager.mineableResources.Contains(resource.resourceType))
            {
                if (resource.Lit || resource.IsTaggedBySonar)
                {
                    return resource;
                }
            }
        }

        return null;
    }

    #region Move Building

    /// <summary>
    /// DepositCheck is detached so that list changes during the move cannot destroy the building.
    /// The line starts with both ends at the building, and the no-submarine tag is removed for the
    /// duration of the move.
    /// </summary>
    public void OnMoveBuildingStart()
    {
        miningRelayListings.CollectionChanged -= DepositCheck;

        // Spawns the relevant LR
        lineRenderer = Instantiate(SceneReferenceController.SR.controllableUnitManager.pathLineRenderer, Vector3.zero, Quaternion.identity);
        lineRenderer.positionCount = 2;
        lineRenderer.startWidth = SceneReferenceController.SR.controllableUnitManager.pathLinerendererWidth;
        lineRenderer.endWidth = SceneReferenceController.SR.controllableUnitManager.pathLinerendererWidth;
        lineRenderer.SetPosition(0, transform.position); // Building moving from position
        lineRenderer.SetPosition(1, transform.position); // Building moving to position    

        SceneReferenceController.SR.objectPlacement.SpawnPreviewBuilding(BuildingTypesEnum.MiningRelay);

        buildingModule.RemoveObjectStatusTag(((int)AlertType.NoMiningRelays).ToString());
    }

    /// <summary>
    /// Reuses OnPrePlacement to re-attach the resource listener and highlight handler, then
    /// detaches the highlight handler at once, so the rescan below rebuilds the lists for the new
    /// position without highlighting.
    /// </summary>
    public void OnMoveBuildingComplete()
    {
        OnPrePlacement();
        inRangeResources.CollectionChanged -= HighlightTargetResources;
        DeactivateResourceHighlight();

        // Check for resources again, for when building is moved
        areaOfEffectModule.FindAllInRadius();

        areaOfEffectModule.AOEResourceEvent.BTBRemoveListener(checkResourcesAction);


        if (miningRelayListings.Count > 0)
        {
            miningRelayListings.CollectionChanged += DepositCheck;
        }

        // Only the line's GameObject is destroyed; the lineRenderer field keeps pointing at the
        // destroyed component until the next move.
        Destroy(lineRenderer.gameObject);

        CheckAssignedSubmarines();
    }

    /// <summary>
    /// Re-attaches DepositCheck without a rescan, since the building stays where it was.
    /// </summary>
    public void OnMoveBuildingCancel()
    {
        if (miningRelayListings.Count > 0)
        {
            miningRelayListings.CollectionChanged += DepositCheck;
        }

        Destroy(lineRenderer.gameObject);
    }

    /// <summary>
    /// The start of the line follows the building being moved and the end follows the placement
    /// preview.
    /// </summary>
    public void OnMoveUpdate()
    {
        lineRenderer.SetPosition(0, SceneReferenceController.SR.objectPlacement.buildingToMove.transform.position);
        lineRenderer.SetPosition(1, SceneReferenceController.SR.objectPlacement.instantiatedObject.transform.position);
    }
    #endregion

    // Checks to see if there is at least one sub assigned
    public void CheckAssignedSubmarines()
    {
        if (assignedMiningSubmarines.Count <= 0)
        {
            buildingModule.AddStatusTag(TagType.Building, ((int)AlertType.NoMiningRelays).ToString(), (int)AlertType.NoMiningRelays, SubTagTypes.NoMiningRelays, buildingModule.gameObject, transform.position, -1);
        }
        else
        {
            buildingModule.RemoveObjectStatusTag(((int)AlertType.NoMiningRelays).ToString());
        }
    }

    public void OnNonFunctional()
    {

    }
    #endregion

    #region Save Logic
    /// <summary>
    /// Records the unique IDs of each in-range resource and each assigned submarine in list order.
    /// The totals list is stored by reference.
    /// </summary>
    public object SaveData()
    {
        EventHandlerData eventHandlerData = new EventHandlerData();
        AssignedSubEventHandler += MiningRelayModule_AssignedSubEventHandler;
        if(AssignedSubEventHandler.GetInvocationList().Count() > 0)
        {
            eventHandlerData.eventHandlerProgress = EventHandlerProgress.InProgress;
        }

        List<string> inRangeResourcesUIDs = new List<string>();
        List<string> assignedMiningSubmarinesUIDs;

        for (int i = 0; i < inRangeResources.Count; i++)
        {
            inRangeResourcesUIDs.Add(inRangeResources[i].savableEntity.uniqueID);
        }
    
        assignedMiningSubmarinesUIDs = new List<string>();

        for (int i = 0; i < assignedMiningSubmarines.Count; i++)
        {
            assignedMiningSubmarinesUIDs.Add(assignedMiningSubmarines[i].savableEntity.uniqueID);
        }


        string targetResourceUID = "-1";

        return new SaveEntityData
        {
            inRangeResourcesUIDs = inRangeResourcesUIDs,
            assignedMiningSubmarinesUIDs = assignedMiningSubmarinesUIDs,
            targetResourceUID = targetResourceUID,
            totalInRangeResources = totalInRangeResources,
            initialTotalResourcesPerRelay = initialTotalResourcesPerRelay
        };
    }

    /// <summary>
    /// Resolves each resource ID twice, once for the listing and once for inRangeResources, and
    /// restores submarines by ID in their saved order.
    /// </summary>
    public void LoadData(object o)
    {
        SaveEntityData data = (SaveEntityData)o;

        for (int i = 0; i < data.inRangeResourcesUIDs.Count; i++)
        {
            MiningRelayListing miningRelayListing = new MiningRelayListing();
            miningRelayListing.miningRelaySelectionType = MiningRelaySelectionType.Resource;
            miningRelayListing.resource = SceneReferenceController.SR.prefabManager.GetUniqueResource(data.inRangeResourcesUIDs[i]);
            miningRelayListings.Add(miningRelayListing);

            inRangeResources.Add(SceneReferenceController.SR.prefabManager.GetUniqueResource(data.inRangeResourcesUIDs[i]));
        }

        for (int i = 0; i < data.assignedMiningSubmarinesUIDs.Count; i++)
        {
            assignedMiningSubmarines.Add(SceneReferenceController.SR.prefabManager.GetControllableUnit(data.assignedMiningSubmarinesUIDs[i]));
        }

        // Attached only after the lists are filled, so loading itself does not run DepositCheck,
        // and attached even when no listings were loaded.
        miningRelayListings.CollectionChanged += DepositCheck;

        // Uses the saved totals instead of recalculating them from the resolved resources.
        totalInRangeResources = data.totalInRangeResources;

        initialTotalResourcesPerRelay = data.initialTotalResourcesPerRelay;

        // Hides the area-of-effect visual, turns the animator's On bool on and registers with the
        // resource manager's list, which OnDestroyBuilding removes the building from.
        areaOfEffectGameObject.SetActive(false);
        buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, true);

        SceneReferenceController.SR.resourceManager.miningRelayBuildingModules.Add(buildingModule);
    }

    /// <summary>
    /// Lists only the submarines in specific-resource mode; a lowest-mode submarine whose
    /// targetResourceToMine happens to match is left out.
    /// </summary>
    public List<ControllableUnit> GetMiningSubsAssignedToResource(Resource resource)
    {
        List<ControllableUnit> list = new List<ControllableUnit>();

        for (int i = 0; i < assignedMiningSubmarines.Count; i++)
        {
            if (assignedMiningSubmarines[i].miningSubmarineModule.isMiningLowestResource == false)
            {
                if (assignedMiningSubmarines[i].miningSubmarineModule.targetResourceToMine == resource)
                {
                    list.Add(assignedMiningSubmarines[i]);
                }
            }

        }

        return list;
    }

    /// <summary>
    /// Uses the same rule as GetMiningSubsAssignedToResource but returns the count; for example,
    /// two specific-mode submarines on the resource and one lowest-mode submarine give 2.
    /// </summary>
    public int GetSubsAssignedToResource(Resource resource)
    {
        int total = 0;
        for (int i = 0; i < assignedMiningSubmarines.Count; i++)
        {
            if(assignedMiningSubmarines[i].miningSubmarineModule.targetResourceToMine == resource)
            {
                if(assignedMiningSubmarines[i].miningSubmarineModule.isMiningLowestResource == false)
                {
                    total++;
                }
            }
        }

        return total;
    }

    /// <summary>
    /// Counts the assigned submarines in lowest-resource mode; for example, three assigned with two
    /// in lowest mode give 2.
    /// </summary>
    public int GetSubsAssignedToAnyResource()
    {
        int total = 0;

        for(int i = 0; i < assignedMiningSubmarines.Count; i++)
        {
            if(assignedMiningSubmarines[i].miningSubmarineModule.isMiningLowestResource == true)
            {
                total++;
            }
        }

        return total;
    }

    [Serializable]
    public struct EventHandlerData
    {
        public EventHandlerProgress eventHandlerProgress;
    }

    public enum EventHandlerProgress
    {
        Empty = 0,
        Started = 1,
        InProgress = 2,
        Finished = 3
    }

    private void MiningRelayModule_AssignedSubEventHandler(object sender, int e)
    {

    }

    [Serializable]
    public struct SaveEntityData
    {
        public List<string> inRangeResourcesUIDs;
        public List<string> assignedMiningSubmarinesUIDs;
        public string targetResourceUID;
        public List<ResourceCapacity> totalInRangeResources;
        public string initialTotalResourcesPerRelay;
    }
    #endregion

    # region Power Script

    public void OnNoEnergy()
    {

    }

    public void OnNoOxygen()
    {

    }

    public void OnManualPowerToggle(bool toggle)
    {

    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {

    }

    public void OnConnectionCompleteFemale()
    {

    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {

    }

    /// <summary>
    /// Placement validity is always reported as true.
    /// </summary>
    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }

    #endregion
}

/// <summary>
/// One row of the relay's resource UI. Its selection type defaults to Resource, and every listing
/// built in this file uses Resource.
/// </summary>
public class MiningRelayListing
{
    // General Management
    public Resource resource;

    // Personal Designation
    public MiningRelaySelectionType miningRelaySelectionType = MiningRelaySelectionType.Resource;
}
