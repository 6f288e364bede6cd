/*
 * Objective event that runs its outcome once the sonar tower has scanned a point of interest of
 * targetPointOfInterestReturnType. If one is already scanned, ActivateEvent fires the outcome at
 * once; otherwise it subscribes DiscoveryCheck to the collection's CollectionChanged.
 * DiscoveryCheck looks only at newly added items and calls ActivateOutcome on a match, which
 * unsubscribes and then runs the base outcome.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Specialized;

public class PointOfInterrestDiscoveryEvent : EventBase
{
    [Header("Event Specific Properties")]
    public PointOfInterestCategory targetPointOfInterestReturnType;

    public override void ActivateEvent()
    {
        if (SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest?.FirstOrDefault(x => x.pointOfInterestCategory == targetPointOfInterestReturnType) != null)
        {
            // Calls the base version directly, because no handler has been subscribed yet.
            base.ActivateOutcome();
            return;
        }
        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.CollectionChanged += DiscoveryCheck;
    }

    /// <summary>
    /// Override to remove the condition checker being called multiple times.
    /// </summary>
    public override void ActivateOutcome()
    {
        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.CollectionChanged -= DiscoveryCheck;

        base.ActivateOutcome();
    }

    public void DiscoveryCheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        var Items = args.NewItems;

        for (int i = 0; i < Items.Count; i++)
        {
            if (((PointOfInterest)Items[i]).pointOfInterestCategory == targetPointOfInterestReturnType)
            {
                ActivateOutcome();
            }
        }
    }
}
