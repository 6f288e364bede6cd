/*
 * Activates the associated event strand when the first scene point of interest of the configured
 * type raises OnLit. SubscribeTrigger finds that point and subscribes nothing if none matches; the
 * handler unsubscribes itself before activating.
 */
using System.Linq;
using UnityEngine;

public class ObjectiveEventStrandPoIFound : ObjectiveEventStrandTrigger
{
    [SerializeField] private PointOfInterestTypes pointOfInterestType;
    
    private PointOfInterest poi;
    
    public override void SubscribeTrigger()
    {
        poi = SceneReferenceController.SR.pointOfInterestController.pointsOfInterest
            .FirstOrDefault(x => x.pointOfInterestType == pointOfInterestType);
        
        if (poi == null)
        {
            return;
        }

        poi.OnLit += PoiOnOnLit;
    }

    private void PoiOnOnLit(object sender, bool e)
    {
        poi.OnLit -= PoiOnOnLit;
        ActivateAssociatedEventStrand();
    }
}
