/*
 * Objective event that refreshes its task UI before starting the objective; its outcome only
 * defers to the base.
 */
using UnityEngine;

public class ConstructVehicle : ObjectiveEventBase
{
    SubmarineType submarineType;
    public override void ActivateEvent()
    {
        SceneReferenceController.SR.menuController.menuControllerObjective.UpdateEventTaskUI(this);
        StartObjective();
    }

    public override void ActivateOutcome()
    {
        base.ActivateOutcome();
    }
}
