/*
 * Completes once a clone of a chosen crew category exists, optionally one with zero mutation.
 * TaskEnter walks the specialist, generalist and basic flags in that order. For each enabled
 * category it completes and returns at once if the crew manager already records such a clone;
 * otherwise it subscribes EventUpdate to the matching crew manager event. Any one subscribed event
 * firing completes the task, and TaskComplete unsubscribes from all six events whichever were
 * used.
 */
using UnityEngine;

public class FirstCloneTask : EventTaskBase {
    [SerializeField] private bool specialist;
    [SerializeField] private bool generalist;
    [SerializeField] private bool basic;
    [SerializeField] private bool requiresZeroMutation;
    [SerializeField] private bool nextCloneAlwaysSucceeds;

    public override void TaskEnter() {
        // With requiresZeroMutation a plain clone isn't enough and only the zero-mutation flag
        // completes immediately; without it, any clone of the category does.
        if (specialist) {
            if (SceneReferenceController.SR.crewManager.hasCloneSpecialist) {
                if (requiresZeroMutation) {
                    if (SceneReferenceController.SR.crewManager.hasClonedZeroMutationSpecialist) {
                        TaskComplete();
                        return;
                    }
                }
                else {
                    TaskComplete();
                    return;
                }
            }

            // Reached only when nothing completed above, so the task waits on exactly the event
            // matching the requirement.
            if (requiresZeroMutation) {
                SceneReferenceController.SR.crewManager.HasClonedZeroMutationSpecialist += EventUpdate;
            }
            else {
                SceneReferenceController.SR.crewManager.HasClonedSpecialist += EventUpdate;
            }
        }

        if (generalist) {
            if (SceneReferenceController.SR.crewManager.hasClonedGeneralist) {
                if (requiresZeroMutation) {
                    if (SceneReferenceController.SR.crewManager.hasClonedZeroMutationGeneralist) {
                        TaskComplete();
                        return;
                    }
                }
                else {
                    TaskComplete();
                    return;
                }
            }

            if (requiresZeroMutation) {
                SceneReferenceController.SR.crewManager.HasClonedZeroMutationGeneralist += EventUpdate;
            }
            else {
                SceneReferenceController.SR.crewManager.HasClonedGeneralist += EventUpdate;
            }
        }

        if (basic) {
            if (SceneReferenceController.SR.crewManager.hasClonedBasic) {
                if (requiresZeroMutation) {
                    if (SceneReferenceController.SR.crewManager.hasClonedZeroMutationBasic) {
                        TaskComplete();
                        return;
                    }
                }
                else {
                    TaskComplete();
                    return;
                }
            }

            if (requiresZeroMutation) {
                SceneReferenceController.SR.crewManager.HasClonedZeroMutationBasic += EventUpdate;
            }
            else {
                SceneReferenceController.SR.crewManager.HasClonedBasic += EventUpdate;
            }

            // Forcing the next clone to succeed only happens for the basic category, and only when
            // the task didn't already complete and return above.
            if (nextCloneAlwaysSucceeds) {
                SceneReferenceController.SR.cloningManager.MakeNextCloneSucceed();
            }
        }
    }

    public void EventUpdate(object o, bool value) {
        // The sender and value are ignored; firing any subscribed event is enough.
        TaskComplete();
    }

    public override void TaskComplete() {
        base.TaskComplete();

        // Removing all six handlers covers every flag combination without tracking which events
        // were subscribed.
        SceneReferenceController.SR.crewManager.HasClonedSpecialist -= EventUpdate;
        SceneReferenceController.SR.crewManager.HasClonedGeneralist -= EventUpdate;
        SceneReferenceController.SR.crewManager.HasClonedZeroMutationGeneralist -= EventUpdate;
        SceneReferenceController.SR.crewManager.HasClonedZeroMutationSpecialist -= EventUpdate;
        SceneReferenceController.SR.crewManager.HasClonedZeroMutationBasic -= EventUpdate;
        SceneReferenceController.SR.crewManager.HasClonedBasic -= EventUpdate;
    }
}
