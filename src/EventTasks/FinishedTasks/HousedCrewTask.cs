/*
 * Waits until enough crew members are housed. TaskEnter completes at once when no crew member
 * lacks a residential role, which includes an empty crew. Otherwise it listens to the crew
 * manager's housed-count event.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class HousedCrewTask : EventTaskBase {
    public bool houseAllCrew;
    public int houseNumberOfCrew;

    public override void TaskEnter() {
        
        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++) {
            if (SceneReferenceController.SR.crewManager.allCrew[i].crewResidentialRole == null) {
                SceneReferenceController.SR.crewManager.HousedCrewEventHandler += EventUpdate;
                return;
            }

        }
        TaskComplete();
    }

    /// <summary>
    /// With houseAllCrew the count is compared against the current crew total, otherwise against
    /// houseNumberOfCrew; the handler unhooks before completing.
    /// </summary>
    public void EventUpdate(object o, int housedCrewCount) {
        if (houseAllCrew) {
            if (housedCrewCount >= SceneReferenceController.SR.crewManager.allCrew.Count) {
                SceneReferenceController.SR.crewManager.HousedCrewEventHandler -= EventUpdate;
                TaskComplete();
            }
        }
        else {
            if (housedCrewCount >= houseNumberOfCrew) {
                SceneReferenceController.SR.crewManager.HousedCrewEventHandler -= EventUpdate;
                TaskComplete();
            }
        }
    }

    public override void TaskComplete() {
        base.TaskComplete();
    }
}
