/*
 * Objective tied to a point of interest. Initialising looks up which exploration sub is assigned
 * to travel to the point's position and stores that unit. The copy method takes the point, its ID,
 * its type and the unit from another discovery objective and leaves hasCameraAttachment as it is.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Create Discovery Objective", menuName = "ScriptableObjects/Discovery Objective")]
public class DiscoveryObjective : ObjectiveEventBase
{
    [Header("Discovery Objective")]
    public PointOfInterest eventPointOfInterest;
    public PointOfInterestTypes poiType;
    public int pointOfInterestID;
    public ControllableUnit currentControllableUnit;
    public bool hasCameraAttachment;

    public void InitialiseObjectiveSubscriptions()
    {
        currentControllableUnit = SceneReferenceController.SR.explorationManager.explorationSubs[SceneReferenceController.SR.explorationManager.GetSubIndexAssignedToExpeditionDestinationPosition(eventPointOfInterest.transform.position)];
    }

    public void CopyDiscoveryInfo(object obj)
    {
        // The cast throws if the object is not a DiscoveryObjective.
        DiscoveryObjective discoveryObjective = (DiscoveryObjective)obj;
        pointOfInterestID = discoveryObjective.pointOfInterestID;
        eventPointOfInterest = discoveryObjective.eventPointOfInterest;
        poiType = discoveryObjective.poiType;
        currentControllableUnit = discoveryObjective.currentControllableUnit;
    }
}
