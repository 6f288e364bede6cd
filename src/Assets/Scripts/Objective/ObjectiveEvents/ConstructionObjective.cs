using UnityEngine;

//Placeholder
public class ConstructionObjective : ObjectiveEventBase
{

}
