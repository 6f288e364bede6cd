/*
 * Objective event that runs its outcome once the sonar tower has scanned a resource of
 * targetResourceType. A resource that is already scanned fires the outcome immediately; otherwise
 * DiscoveryCheck listens on the collection's CollectionChanged. On a match among the newly added
 * items, the overridden ActivateOutcome unsubscribes and then runs the base outcome.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Specialized;

public class ResourceDiscoveryEvent : EventBase
{
    [Header("Event Specific Properties")]
    public ResourceType targetResourceType;

    public override void ActivateEvent()
    {
        if (SceneReferenceController.SR.sonarTowerManager.scannedResources?.FirstOrDefault(x => x.resourceType == targetResourceType) != null)
        {
            // Goes to the base version, because there is no subscription to remove at this point.
            base.ActivateOutcome();
            return;
        }
        SceneReferenceController.SR.sonarTowerManager.scannedResources.CollectionChanged += DiscoveryCheck;
    }

    /// <summary>
    /// Override to remove the condition checker being called multiple times.
    /// </summary>
    public override void ActivateOutcome()
    {
        SceneReferenceController.SR.sonarTowerManager.scannedResources.CollectionChanged -= DiscoveryCheck;

        base.ActivateOutcome();
    }

    public void DiscoveryCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        var Items = args.NewItems;

        for (int i = 0; i < Items.Count; i++)
        {
            if (((Resource)Items[i]).resourceType == targetResourceType)
            {
                ActivateOutcome();
            }
        }
    }
}
