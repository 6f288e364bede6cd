/*
 * Marks a building as temporary. It registers the building with the temporary buildings manager
 * and, unless the icon override is Null, shows a timed status tag above it; the tag is removed and
 * any open panel closed when the building is destroyed. The elapsed time and icon override are
 * saved and restored, and loading registers the building with the manager again.
 */
using UnityEngine;

public class TimedBuildingModule : MonoBehaviour, IBuildingFunctions, ISaveable
{
    [SerializeField]
    private BuildingModule buildingModule;

    public float timeToDestroy = 60;
    /// <summary>
    /// Setting this to Null skips the status tag but still registers the building.
    /// </summary>
    public SubTagTypes iconOverride = SubTagTypes.TimedTag;
    /// <summary>
    /// Saved and restored by SaveData and LoadData; nothing in this class advances it.
    /// </summary>
    public float currentTime;

    public void OnPlacementComplete()
    {
        SceneReferenceController.SR.temporaryBuildingsManager.AddTimedBuilding(buildingModule);

        if (iconOverride == SubTagTypes.Null)
        {
            return;
        }

        // The tag is keyed by the building's unique ID and placed 12 units above the usual status
        // tag position.
        buildingModule.AddStatusTag(TagType.ObjectTag, buildingModule.savableEntity.uniqueID, 99, SubTagTypes.TimedTag, iconOverride, buildingModule.gameObject, new Vector3(buildingModule.buildingStatusTagPosition.x, buildingModule.buildingStatusTagPosition.y + 12, buildingModule.buildingStatusTagPosition.z), -1, "-1", false);
    }

    public void OnConstructionComplete()
    {
    }

    public void OnCancelPrePlacement()
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnDeselect()
    {
    }

    public void OnDestroyBuilding()
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseOpenBuildingPanel(buildingModule);
        // Removes the tag by the same unique ID it was added under.
        buildingModule.RemoveObjectStatusTag(buildingModule.savableEntity.uniqueID);
    }

    public void OnFunctional()
    {
    }

    public void OnNonFunctional()
    {
    }

    public void OnPrePlacement()
    {
    }

    public void OnSelect()
    {
    }

    public void OnNoEnergy()
    {
    }

    public void OnNoOxygen()
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public ValidityResponse OnValidityCheck()
    {
       return new ValidityResponse(true, "");
    }

    public object SaveData()
    {
        var save = new SaveEntityData { currentActiveTime = currentTime, overrideTag = (int)iconOverride };
        return save;
    }

    public void LoadData(object loadData)
    {
        var save = (SaveEntityData)loadData;

        currentTime = save.currentActiveTime;
        // The override is saved as an int and cast back to the enum.
        iconOverride = (SubTagTypes)save.overrideTag;
        // Loading registers the building with the manager just as placement does.
        SceneReferenceController.SR.temporaryBuildingsManager.AddTimedBuilding(buildingModule);
    }

    [System.Serializable]
    private struct SaveEntityData
    {
        public float currentActiveTime;
        public int overrideTag;
    }
}
