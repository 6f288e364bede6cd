/*
 * Activation adds the first DestroyedCentralHub point of interest to the sonar tower's scanned
 * list without calling base.ActivateEvent; if none exists, null is added.
 */
using System.Linq;
using UnityEngine;

public class DistressSignalEvent : ObjectiveEventBase
{
    public override void ActivateEvent()
    {
        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.FirstOrDefault(x=>x.pointOfInterestType == PointOfInterestTypes.DestroyedCentralHub));
    }

    public override void ActivateOutcome()
    {
        base.ActivateOutcome();
    }
}
