using UnityEngine;

//Placeholder
public class PrepareForArrivalsEvent : ObjectiveEventBase
{

}
