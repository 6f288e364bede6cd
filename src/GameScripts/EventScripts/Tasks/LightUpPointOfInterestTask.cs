/*
 * Completes when the first point of interest of the chosen type is lit and lies within range of a
 * built area light that is not a beacon. TaskEnter checks this at once and otherwise listens to
 * the point's onLit event. TaskComplete detaches that listener.
 */
using System.Linq;
using UnityEngine;


public class LightUpPointOfInterestTask : EventTaskBase
{
    public PointOfInterestTypes pointOfInterestType;
    private PointOfInterest poi;

    public override void TaskEnter()
    {
        poi = SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.FirstOrDefault(x => x.pointOfInterestType == pointOfInterestType);
        // Being lit alone is not enough, because a non-beacon area light must also reach the
        // point.
        if (poi.Lit && IsLitByBuiltLight())
        {
            TaskComplete();
            return;
        }

        poi.onLit.AddListener(POIDiscoverCheck);
    }

    public void POIDiscoverCheck(bool lit)
    {
        if (lit && IsLitByBuiltLight())
        {
            TaskComplete();
        }

    }

    public override void TaskComplete()
    {
        base.TaskComplete();
        poi.onLit.RemoveListener(POIDiscoverCheck);
    }

    private bool IsLitByBuiltLight()
    {
        for (int i = 0; i < SceneReferenceController.SR.areaLightManager.areaLightBuildingModules.Count; i++)
        {
            // The distance test is strict less-than: a light 8 away with range 10 counts, but one
            // exactly 10 away does not.
            if (Vector3.Distance(SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].transform.position, poi.transform.position) <
                SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].lightModule.GetLightRange() &&
                SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].buildingType != BuildingTypesEnum.Beacon)
                return true;
        }

        return false;
    }
}
