/*
 * Completes when the lens chosen by lensToCheckfor is active. TaskEnter completes at once if that
 * lens is already on; otherwise it subscribes LensActivated to the matching lens controller event.
 * TaskComplete calls the base completion and then removes the subscription for the same lens. The
 * two switch statements must therefore list the same lenses with the same events, or a handler is
 * added without ever being removed.
 */
using UnityEngine;

public class ActivateLensTask : EventTaskBase
{
    /// <summary>
    /// Selects both the state flag read on entry and the event subscribed to, so it must be set
    /// before TaskEnter runs.
    /// </summary>
    public LensController.Lenses lensToCheckfor;
    public override void TaskEnter()
    {
        switch (lensToCheckfor)
        {
            case LensController.Lenses.o2:
                if (SceneReferenceController.SR.lensController.o2LensActive)
                {
                    this.TaskComplete();
                }
                else
                {
                    SceneReferenceController.SR.lensController.O2LensEventHandler += LensActivated;
                }
                break;
            case LensController.Lenses.power:
                if (SceneReferenceController.SR.lensController.powerLensActive)
                {
                    this.TaskComplete();
                }
                else
                {
                    SceneReferenceController.SR.lensController.PowerLensEventHandler += LensActivated;
                }
                break;
            case LensController.Lenses.resource:
                if (SceneReferenceController.SR.lensController.resourceLensActive)
                {
                    this.TaskComplete();
                }
                else
                {
                    SceneReferenceController.SR.lensController.ResourceLensEventHandler += LensActivated;
                }
                break;
            case LensController.Lenses.crew:
                if (SceneReferenceController.SR.lensController.crewLensActive)
                {
                    this.TaskComplete();
                }
                else
                {
                    SceneReferenceController.SR.lensController.CrewLensEventHandler += LensActivated;
                }
                break;
            // Any other lens value neither completes the task nor subscribes to an event.
            default:
                break;
        }
    }

    private void LensActivated(object o, bool value)
    {
        // Only a switch to active counts; notifications that the lens was turned off are ignored
        // and the subscription stays.
        if (!value)
        {
            return;
        }

        TaskComplete();
    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        // Runs on every path to completion, including the one taken on entry when the lens was
        // already active and no handler was ever added.
        switch (lensToCheckfor)
        {
            case LensController.Lenses.o2:
                SceneReferenceController.SR.lensController.O2LensEventHandler -= LensActivated;
                break;
            case LensController.Lenses.power:
                SceneReferenceController.SR.lensController.PowerLensEventHandler -= LensActivated;
                break;
            case LensController.Lenses.resource:
                SceneReferenceController.SR.lensController.ResourceLensEventHandler -= LensActivated;
                break;
            case LensController.Lenses.crew:
                SceneReferenceController.SR.lensController.CrewLensEventHandler -= LensActivated;
                break;
            default:
                break;
        }
    }
}
