/*
 * Starts a threat wave when isLoaded is false, then completes when UV mode is switched on while at
 * least one area-light building has a module attached to its light slot. If UV mode is already on
 * at entry, the task completes at once without the light check and without subscribing.
 */
using System.Linq;
using UnityEngine;

public class ActivateUVModeTask : EventTaskBase
{
    public override void TaskEnter()
    {
        if (!isLoaded)
        {
            SceneReferenceController.SR.threatManager.StartThreatWave(10f);
        }
        if (SceneReferenceController.SR.threatManager.UVMode)
        {
            this.TaskComplete();
            return;
        }
        // base.TaskEnter runs only on the subscribing path; the early completion above skips it.
        SceneReferenceController.SR.threatManager.OnUVModeToggle += UVModeToggled;
        base.TaskEnter();
    }
    public void UVModeToggled(object o, bool value)
    {
        if (value)
        {
            // Counts area-light buildings whose light slot has an attached module; one such
            // building is enough.
            if (SceneReferenceController.SR.areaLightManager.areaLightBuildingModules.Where(x => (x.lightModule.attachmentSlot.attachedModule != null)).ToList().Count > 0)
            {
                TaskComplete();
            }
            
        }
    }
    public override void TaskComplete()
    {
        base.TaskComplete();
        SceneReferenceController.SR.threatManager.OnUVModeToggle -= UVModeToggled;
    }
}
