using UnityEngine;

//Placeholder
public class DiscoverKeyPointOfInterestEvent : ObjectiveEventBase
{
}
