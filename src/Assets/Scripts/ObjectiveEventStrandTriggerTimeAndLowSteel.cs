/*
 * Activates its strand when steel drops below minSteelBeforeActive after the day has reached
 * NumberOfDaysUntilActive, but only while no AlloyFurnace building module exists.
 */
using System;
using System.Linq;
using UnityEngine;

public class ObjectiveEventStrandTriggerTimeAndLowSteel : ObjectiveEventStrandTrigger
{

    [SerializeField]
    private float NumberOfDaysUntilActive;

    [SerializeField]
    private float minSteelBeforeActive;

    /// <summary>
    /// Latches true once the day threshold is met, and only SubscribeTrigger clears it, so any
    /// later steel drop still counts.
    /// </summary>
    private bool timeTriggerActivated;


    public override void SubscribeTrigger()
    {
        timeTriggerActivated = false;
        SceneReferenceController.SR.dayCycleController.OnDayChange += DayChanged;

        SceneReferenceController.SR.resourceController.SteelEventHandler += SteelChanged;
    }

    public void DayChanged(object o, int value)
    {
        if (value >= NumberOfDaysUntilActive)
        {
            timeTriggerActivated = true;

        }
    }

    public void SteelChanged(object sender, int value)
    {
        // Steel changes before the day threshold are ignored, and the check runs only on steel
        // events, not on day changes.
        if (value < minSteelBeforeActive&& timeTriggerActivated)
        {
            ActivateAssociatedEventStrand();
        }
    }

    public override void ActivateAssociatedEventStrand()
    {
        if (SceneReferenceController.SR.buildingManager.buildingModules.Where(x=>x.buildingType==BuildingTypesEnum.AlloyFurnace).ToList().Count<=0)
        {
            base.ActivateAssociatedEventStrand();
        }

        // Both handlers are removed even when a furnace blocks activation, leaving the trigger
        // silent with isComplete still false.
        SceneReferenceController.SR.dayCycleController.OnDayChange -= DayChanged;
        SceneReferenceController.SR.resourceController.SteelEventHandler -= SteelChanged;

    }
}
