/*
 * Tracks the scene's resources, the subset of them that are lit, and the mining relay buildings,
 * each in an observable collection. Initialise hooks removals from resourceList so that removed
 * resources unsubscribe their tag functions, and creates a new UI manager. UpdateLitResources
 * re-syncs the lit subset from each resource's Lit flag, and GetTotalLitResources totals that
 * subset by type. DestroyResource detaches a resource from relays, sonar results and the terrain
 * grid before destroying its GameObject.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.ObjectModel;

public class ResourceManager : MonoBehaviour, IInitialise, ISaveable
{
    public ObservableCollection<Resource> resourceList = new ObservableCollection<Resource>();

    public ObservableCollection<Resource> litResources = new ObservableCollection<Resource>();

    public ObservableCollection<BuildingModule> miningRelayBuildingModules = new ObservableCollection<BuildingModule>();

    public ResourceUIManager resourceUIManager;

    /// <summary>
    /// Only removed items are acted on: each one unsubscribes its tag functions. A Clear raises a
    /// Reset with no OldItems, so cleared resources are not unsubscribed.
    /// </summary>
    void ResourceListChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList newItems = args.NewItems;

        IList oldItems = args.OldItems;

        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                Resource resource = (Resource)newItems[i];
            }
        }

        if (oldItems != null)
        {
            for (int i = 0; i < oldItems.Count; i++)
            {
                Resource resource = (Resource)oldItems[i];
                resource.UnsubscribeTagFunctions();
            }
        }
    }

    public ObservableCollection<Resource> GetLitResources()
    {
        return litResources;
    }

    /// <summary>
    /// A lit resource is added if missing, and an unlit one is removed if present. Each change
    /// raises litResources' own CollectionChanged.
    /// </summary>
    public void UpdateLitResources()
    {
        for (int i = 0; i < SceneReferenceController.SR.resourceManager.resourceList.Count; i++)
        {
            if (SceneReferenceController.SR.resourceManager.resourceList[i].Lit == true)
            {
                if (!litResources.Contains(SceneReferenceController.SR.resourceManager.resourceList[i]))
                {
                    litResources.Add(SceneReferenceController.SR.resourceManager.resourceList[i]);
                }
            }
            // Handles unlit lenses still being in the list. For now this the only way to get them to clear
            else
            {
                if (litResources.Contains(SceneReferenceController.SR.resourceManager.resourceList[i]))
                {
                    litResources.Remove(SceneReferenceController.SR.resourceManager.resourceList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Filters lit resources by type. Unused6 returns how many match. Any other type sums
    /// ResourceAmount and skips null entries, so lit amounts of 5, 0 and 7 give 12.
    /// </summary>
    public int GetTotalLitResources(ResourceType type)
    {
        int totalResourceAmount = 0;

        List<Resource> lensResource = SceneReferenceController.SR.resourceManager.litResources.Where(x => x.resourceType == type).ToList();
        if (type == ResourceType.Unused6)
        {
            return lensResource.Count;
        }
        else
        {
            for (int i = 0; i < lensResource.Count; i++)
            {
                if (lensResource[i] != null)
                {
                    totalResourceAmount += lensResource[i].ResourceAmount;
                }
            }
        }

        return totalResourceAmount;
    }

    public void DestroyResource(Resource resourceToDestroy)
    {
        Footprint footprint;
        List<BuildingModule> buildingModules = SceneReferenceController.SR.resourceManager.miningRelayBuildingModules.ToList();
        for (int i = 0; i < buildingModules.Count; i++)
        {
            // Iterating a copied list lets matching listings be removed from the live collection
            // without disturbing this loop.
            List <MiningRelayListing> miningRelayListings = buildingModules[i].miningRelayModule.miningRelayListings.ToList();

            for (int j = 0; j < miningRelayListings.Count; j++)
            {
                if (miningRelayListings[j].resource == resourceToDestroy)
                {
                    buildingModules[i].miningRelayModule.miningRelayListings.Remove(miningRelayListings[j]);
                }
            }
        }

        // The resource is also dropped from every relay's in-range set, whether or not that relay
        // had a listing for it.
        for (int i = 0; i < SceneReferenceController.SR.resourceManager.miningRelayBuildingModules.Count; i++)
        {
            SceneReferenceController.SR.resourceManager.miningRelayBuildingModules[i].miningRelayModule.inRangeResources.Remove(resourceToDestroy);
        }
        
        // Tags are cleared before removal from resourceList, whose CollectionChanged handler then
        // unsubscribes the tag functions.
        resourceToDestroy.RemoveAllStatusTags();

        footprint = resourceToDestroy.GetComponent<Footprint>();

        SceneReferenceController.SR.resourceManager.resourceList.Remove(resourceToDestroy);
        SceneReferenceController.SR.sonarTowerManager.scannedResources.Remove(resourceToDestroy);

        // Without a Footprint, an 8-unit cube centred on the resource marks the grid squares. The
        // squares are reset to the valid main-grid colour with the default seeker tag while the
        // GameObject still exists.
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquares(resourceToDestroy.gameObject, footprint != null ? footprint.footprintPlaneMeshCollider.bounds : new Bounds(resourceToDestroy.transform.position, Vector3.one * 8), SceneReferenceController.SR.objectPlacement.terrainGridHandler.validMainGridColour, SeekerTag.Default, true, 0, null, footprint);
        // Unity defers the actual destruction to the end of the frame.
        Destroy(resourceToDestroy.gameObject);
    }

    public void Initialise(bool isLoaded)
    {
        resourceList.CollectionChanged += ResourceListChanged;

        // Each call replaces the previous UI manager. This is the instance whose resourceModels
        // ProductionManager.UpdateResourceModel reads.
        resourceUIManager = new ResourceUIManager();
    }

    public object SaveData()
    {
        return null;
    }

    public void LoadData(object loadData)
    {
    }
}
