/*
 * Completes when a point of interest is explored, or, for a chosen type, when that point is
 * discovered or completed. With allowAnyPointOfInterest, any exploration finishes the task.
 * Otherwise TaskEnter locates the first point of that type and completes at once if it is missing
 * or already meets the condition. If not, it asks the sonar tower manager to reveal the point and
 * listens for exploration, and also for lighting when full completion isn't required. TaskComplete
 * removes the exploration handler that matches the mode.
 */
using System.Linq;
using UnityEngine;

public class DiscoverPointOfInterestTask : EventTaskBase {
    public bool allowAnyPointOfInterest;
    public PointOfInterestTypes pointOfInterestType;
    public bool mustBeComplete;
    private PointOfInterest poi;
    private bool doOnce;

    public override void TaskEnter() {
        poi = null;

        if (allowAnyPointOfInterest) {
            SceneReferenceController.SR.explorationManager.onPoIExplored += AnyPOIExpeditionCompleted;
            return;
        }

        poi = SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.FirstOrDefault(x => x.pointOfInterestType == pointOfInterestType);

        if (poi == null) {
            TaskComplete();
            return;
        }

        // mustBeComplete picks which flag counts, and the flag is only honoured while the point
        // isn't marked unknown.
        bool taskComplete = mustBeComplete ? poi.poiCompleted : poi.isDiscovered;

        if (poi.pointOfInterestUnknown == false) {
            if (taskComplete) {
                TaskComplete();
                return;
            }
        }

        // The sonar discovery request is only made when the point isn't already among the scanned
        // points.
        if (!SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Contains(poi)) {
            SceneReferenceController.SR.sonarTowerManager.SonarDiscoverSpecificPOI(poi.pointOfInterestType);
        }

        SceneReferenceController.SR.explorationManager.onPoIExplored += SpecificPOIExpeditionCompleted;

        if (!mustBeComplete) {
            poi.OnLit += PoiOnOnLit;
        }
    }

    private void PoiOnOnLit(object sender, bool e) {
        // Unhooks itself before completing, so this event can finish the task only once per
        // subscription.
        poi.OnLit -= PoiOnOnLit;
        TaskComplete();
    }

    public void POIDiscoverCheck(bool lit) {
        // Needs the lit flag, doOnce set and a built light in range; TaskComplete clears doOnce.
        if (lit && doOnce && IsLitByBuiltLight()) {
            TaskComplete();
        }
    }

    public void AnyPOIExpeditionCompleted(PointOfInterestTypes value) {
        TaskComplete();
    }

    public void SpecificPOIExpeditionCompleted(PointOfInterestTypes value) {
        if (value == pointOfInterestType) {
            TaskComplete();
        }
    }

    public override void TaskComplete() {
        base.TaskComplete();
        doOnce = false;

        if (allowAnyPointOfInterest) {
            SceneReferenceController.SR.explorationManager.onPoIExplored -= AnyPOIExpeditionCompleted;
            return;
        }

        SceneReferenceController.SR.explorationManager.onPoIExplored -= SpecificPOIExpeditionCompleted;
    }

    private bool IsLitByBuiltLight() {
        // True when any area light module other than a Beacon is closer to the point than its own
        // light range.
        for (int i = 0; i < SceneReferenceController.SR.areaLightManager.areaLightBuildingModules.Count; i++)
            if (Vector3.Distance(SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].transform.position, poi.transform.position) < SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].lightModule.GetLightRange() && SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].buildingType != BuildingTypesEnum.Beacon)
                return true;

        return false;
    }
}
