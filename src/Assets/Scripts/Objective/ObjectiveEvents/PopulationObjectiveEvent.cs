using UnityEngine;


//Placeholder
public class PopulationObjectiveEvent : ObjectiveEventBase
{

}
