/*
 * Runs timed mining ticks for a mining submarine and saves and restores its mining settings. Each
 * Mine coroutine run moves one tick of the target resource into the unit's held resources, lowers
 * the resource's amount and keeps the mining light and sparks on while it waits. When the resource
 * runs out, Mine destroys it, refreshes an open relay inventory panel and unassigns the subs that
 * any mining relay reports on it. SaveData and LoadData round-trip the settings through
 * SaveEntityData, writing object references as unique IDs with "-1" for none. LoadData restores
 * every field before it asks the unit manager to reload the unit's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MiningSubmarineModule : MonoBehaviour, ISaveable
{
    public bool isActive = true;
    public ControllableUnit controllableUnit;

    [Header("Mining")]
    public MiningRelayModule targetMiningRelayModule;
    public Resource targetResourceToMine;

    [HideInInspector]
    public bool hasPlayerSetResource = false;
    public ResourceType resourceTypeToFind;
    public bool searchingForSpecificResource;
    public bool isMining;
    public bool isMiningLowestResource;

    [HideInInspector]
    public bool ableToMineTargetResource = true;

    public int maxReourceCapacity = 1;
    public int maxReourceCapacityUpgraded = 2;
    public GameObject miningLight;
    public UnityEngine.VFX.VisualEffect sparks;

    /// <summary>
    /// Indexed in step with resources: GetResourceTypeToFind sets an entry true where the resources
    /// entry at the same index has the chosen type.
    /// </summary>
    public List<bool> searchCategories;

    [SerializeField]
    List<ResourceCapacity> resources;

    public void Start()
    {   
    }

    /// <summary>
    /// Serialized snapshot: references are kept as unique ID strings so they can be looked up again
    /// after loading.
    /// </summary>
    [Serializable]
    private struct SaveEntityData
    {
        public string targetMiningRelayModuleUID;
        public string resourceToMineUID;
        public bool hasPlayerSetResource;
        public List<bool> searchCategories;
        public ResourceType resourceTypeToFind;
        public bool searchingForSpecificResource;
        public bool isActive;
        public List<ResourceCapacity> resources;
        public bool isMining;
        public bool isMiningLowestResource;
    }

    /// <summary>
    /// One call is one mining tick. With no target it only waits interval seconds, then clears
    /// isMining and turns the light and sparks off.
    /// </summary>
    public IEnumerator Mine(float interval)
    {
        if (targetResourceToMine != null)
        {
            isMining = true;

            // The mined amount is merged into the first held entry of the same type, or a new
            // entry is added; e.g. a held amount of 3 with resourcePerTick 2 becomes 5.
            var res = controllableUnit.allHoldingResources.FirstOrDefault(x => x.resourceType == targetResourceToMine.resourceType);

            if (res != null)
            {
                res.amount += targetResourceToMine.resourcePerTick;
            }
            else
            {
                res = new ResourceCapacity();
                res.resourceType = targetResourceToMine.resourceType;
                res.resourceCategory = targetResourceToMine.resourceCategory;
                res.amount = targetResourceToMine.resourcePerTick;
                controllableUnit.allHoldingResources.Add(res);
            }

            // Play runs only while the light is off, so repeated ticks do not call it again while
            // the effects are showing.
            if (!miningLight.activeSelf)
            {
                miningLight.SetActive(true);
                sparks.Play();
            }

            // Example: ResourceAmount 5 with resourcePerTick 2 goes 3, 1, then -1, and that third
            // tick enters the depletion branch below. The mine timer is reset to the full
            // resourceMineTime each tick.
            targetResourceToMine.ResourceAmount -= targetResourceToMine.resourcePerTick;
            targetResourceToMine.mineTimeRemaining = targetResourceToMine.resourceMineTime;

            // The locals keep this tick's relay and resource; the depletion steps below use them
            // rather than the fields.
            MiningRelayModule targetMining = targetMiningRelayModule; Resource tra = targetResourceToMine;

            if (targetResourceToMine.ResourceAmount <= 0)
            {
                // Depletion: the lens handler is removed before DestroyResource, so later value
                // changes on this resource no longer call into the lens menu.
                SceneReferenceController.SR.menuController.menuControllerExploration.OnRebuildSubMapInfo?.Invoke(this, null);

                targetResourceToMine.ResourceValueChangeEvent -= SceneReferenceController.SR.menuController.menuControllerLenses.SetResourceLensKeyValues;
                SceneReferenceController.SR.resourceManager.DestroyResource(targetResourceToMine);

                // The relay inventory is rebuilt only when the open clickable-object panel shows
                // the building of this sub's relay.
                if (SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule != null)
                {
                    if (SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule == targetMining.buildingModule)
                    {
                        SceneReferenceController.SR.menuController.menuControllerClickableObject.miningRelayResourceListing.CreateInventory(targetMining.miningRelayListings.ToList());
                    }
                }
                // Every mining relay is scanned, not just this sub's, because other relays may
                // have subs on the same resource. Each such sub leaves the resource; subs not
                // flagged isMiningLowestResource are also removed from the relay.
                var allMiningRelays = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.buildingType == BuildingTypesEnum.MiningRelay).ToList();
                List<ControllableUnit> targetBuildingsTargetResourceSubs = new List<ControllableUnit>();
                for (int i = 0; i < allMiningRelays.Count(); i++)
                {
                    targetBuildingsTargetResourceSubs = allMiningRelays[i].miningRelayModule.GetMiningSubsAssignedToResource(tra);
                    for (int j = 0; j < targetBuildingsTargetResourceSubs.Count; j++)
                    {
                        allMiningRelays[i].miningRelayModule.UnassignMiningSubmarineFromResource(targetBuildingsTargetResourceSubs[j], true);
                        if (!targetBuildingsTargetResourceSubs[j].miningSubmarineModule.isMiningLowestResource)
                        {
                            allMiningRelays[i].miningRelayModule.UnassignFromMiningRelay(targetBuildingsTargetResourceSubs[j]);
                        }
                    }
                }
                hasPlayerSetResource = false;
            }

            // Runs after every tick, depleted or not, so the relay's in-range totals include the
            // amount just mined.
            if(targetMining != null) { targetMining.CalculateTotalInRangeResources();
            }

        }
        yield return new WaitForSeconds(interval);
        isMining = false;
        miningLight.SetActive(false);
        sparks.Stop();
    }

    /// <summary>
    /// A null relay or target resource is written as "-1". The resources and searchCategories lists
    /// go into the struct as the same list references.
    /// </summary>
    public object SaveData()
    {
        string mRelayID = "-1";
        if (targetMiningRelayModule != null)
        {
            mRelayID = targetMiningRelayModule.buildingModule.savableEntity.uniqueID;
        }
        string resourceID = "-1";
        if (targetResourceToMine != null)
        {
            resourceID = targetResourceToMine.savableEntity.uniqueID;
        }
        return new MiningSubmarineModule.SaveEntityData()
        {
            targetMiningRelayModuleUID = mRelayID,
            resourceToMineUID = resourceID,
            hasPlayerSetResource = hasPlayerSetResource,
            searchCategories = searchCategories,
            resourceTypeToFind = resourceTypeToFind,
            searchingForSpecificResource = searchingForSpecificResource,
            isActive = isActive,
            resources = resources,
            isMining = isMining,
            isMiningLowestResource = isMiningLowestResource
        };
    }

    /// <summary>
    /// The unboxing cast throws InvalidCastException if the object is not a SaveEntityData. A "-1"
    /// ID leaves the current reference as it is instead of clearing it.
    /// </summary>
    public void LoadData(object SaveObject)
    {
        MiningSubmarineModule.SaveEntityData data = (MiningSubmarineModule.SaveEntityData)SaveObject;
        if (data.targetMiningRelayModuleUID != "-1")
        {
            targetMiningRelayModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(data.targetMiningRelayModuleUID).miningRelayModule;
        }
        if (data.resourceToMineUID != "-1")
        {
            targetResourceToMine = SceneReferenceController.SR.prefabManager.GetUniqueResource(data.resourceToMineUID);
        }

        hasPlayerSetResource = data.hasPlayerSetResource;
        searchCategories = data.searchCategories;
        resourceTypeToFind = data.resourceTypeToFind;
        searchingForSpecificResource = data.searchingForSpecificResource;
        isActive = data.isActive;
        resources = data.resources;
        isMining = data.isMining;
        isMiningLowestResource = data.isMiningLowestResource;

        // Runs last, so the unit state is rebuilt from the fields restored above.
        controllableUnit.controllableUnitManager.LoadState(controllableUnit);
    }
    /// <summary>
    /// Casts the index straight to ResourceType and marks the matching slots. Example: resources
    /// types [A, B, C] with B's index gives searchCategories [false, true, false]. searchCategories
    /// needs at least resources.Count entries; any extra entries are left unchanged.
    /// </summary>
    public void GetResourceTypeToFind(int resourceIndex)
    {
        resourceTypeToFind = (ResourceType)resourceIndex;
        for (int i = 0; i < resources.Count; i++)
        {
            if (resources[i].resourceType == resourceTypeToFind)
            {
                searchCategories[i] = true;
            }
            else
            {
                searchCategories[i] = false;
            }
        }
    }
}
