/*
 * Builds screen-space status tags from prefabs and, every frame, keeps them placed over the world
 * objects they follow. Each creation method instantiates a prefab, then parents and registers the
 * tag through SharedTagCreationFunctionality, and only then calls the tag's OnCreation. LateUpdate
 * calls OnUpdate on every registered tag and then advances a never-ending enumerator by one step.
 * Each step copies the status tag controller's tag groups and projects each group's follow object
 * through the main camera to position and scale its UI tag. Groups that are not on screen are
 * handled only on their turn, one frame in every SpreadOverFrames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Video;

public class MenuControllerStatusTags : MonoBehaviour
{
    #region Function
    [Header("Tag Groups")]
    public List<UITag> allTags = new List<UITag>();
    /// <summary>
    /// Reusable buffer that is cleared and refilled from tagDictionary on each enumerator step, so
    /// the loop walks a copy rather than the live dictionary.
    /// </summary>
    private List<TagGroup> processingTags = new List<TagGroup>();

    /// <summary>
    /// SetParent with worldPositionStays false keeps the prefab's local values under the panel, and
    /// adding to allTags is what makes LateUpdate call the tag's OnUpdate; the typed lists are
    /// chosen by the tag's runtime type.
    /// </summary>
    public void SharedTagCreationFunctionality(UITag uITag)
    {
        uITag.transform.SetParent(objectHoverPanelParent.transform, false);

        allTags.Add(uITag);

        if (uITag is ResourceTag)
            allResourceTags.Add(uITag as ResourceTag);
        if (uITag is ResourceTag)
            allBiomeTags.Add(uITag as ResourceTag);
        if (uITag is ResourceTag)
            allPointOfInterestTags.Add(uITag as ResourceTag);
        if (uITag is BuildingStatusTag)
            allBuildingStatusTags.Add(uITag as BuildingStatusTag);
    }

    public ObjectTag CreateObjectTag(TagInformation tagInformation)
    {
        // Because SetParent passes false, the spawn point (-100, -100, 0) becomes the tag's local
        // position under the hover panel until it is positioned.
        ObjectTag newObjectTag = Instantiate(objectTagPrefab, new Vector3(-100, -100, 0), Quaternion.identity).GetComponent<ObjectTag>();
        
        SharedTagCreationFunctionality(newObjectTag);

        newObjectTag.OnCreation(tagInformation);

        return newObjectTag;
    }

    public BuildingStatusTag CreateBuildingTag(TagInformation tagInformation)
    {
        BuildingStatusTag newObjectTag = Instantiate(buildingStatusTagPrefab, new Vector3(-100, -100, 0), Quaternion.identity).GetComponent<BuildingStatusTag>();

        SharedTagCreationFunctionality(newObjectTag);

        newObjectTag.OnCreation(tagInformation);

        return newObjectTag;
    }

    public ResourceTag CreateResourceTag(TagInformation tagInformation)
    {
        ResourceTag newObjectTag = Instantiate(resourceTagPrefab, new Vector3(-100, -100, 0), Quaternion.identity).GetComponent<ResourceTag>();

        SharedTagCreationFunctionality(newObjectTag);

        newObjectTag.OnCreation(tagInformation);

        return newObjectTag;
    }
    /// <summary>
    /// Uses the same resource tag prefab as CreateResourceTag; only the TagInformation passed in
    /// differs.
    /// </summary>
    public ResourceTag CreatePointOfInterestTag(TagInformation tagInformation)
    {
        ResourceTag newObjectTag = Instantiate(resourceTagPrefab, new Vector3(-100, -100, 0), Quaternion.identity).GetComponent<ResourceTag>();

        SharedTagCreationFunctionality(newObjectTag);

        newObjectTag.OnCreation(tagInformation);

        return newObjectTag;
    }

    /// <summary>
    /// Also built from the resource tag prefab, like resource and point-of-interest tags.
    /// </summary>
    public ResourceTag CreateHabitatTag(TagInformation tagInformation)
    {
        ResourceTag newObjectTag = Instantiate(resourceTagPrefab, new Vector3(-100, -100, 0), Quaternion.identity).GetComponent<ResourceTag>();

        SharedTagCreationFunctionality(newObjectTag);

        newObjectTag.OnCreation(tagInformation);

        return newObjectTag;
    }

    /// <summary>
    /// Created on the first LateUpdate that finds a scene reference, and never recreated, because
    /// ProcessTags never finishes.
    /// </summary>
    private IEnumerator _timeSliceEnumerator;

    /// <summary>
    /// Helper, set it to 5 for our use case to spread over 5 frames
    /// </summary>
    public const int SpreadOverFrames = 5;

    /// <summary>
    /// A missing SceneReferenceController.SR skips the whole frame; a missing statusTagController
    /// skips only the positioning step, so OnUpdate still runs on every tag.
    /// </summary>
    private void LateUpdate()
    {
        if (SceneReferenceController.SR == null)
            return;

        //Run all OnUpdate() functions for tags that have this function.
        /// OnUpdate gets called when overridden.
        for (int i = 0; i < allTags.Count; i++)
        {
            allTags[i].OnUpdate();
        }


        //process our tags list in batches, so as not to overwhelm the CPU every frame
        if (_timeSliceEnumerator == null)
            _timeSliceEnumerator = ProcessTags();

        if (SceneReferenceController.SR.statusTagController == null)
            return;

        // One MoveNext runs ProcessTags up to its next yield, which is at most one pass over the
        // tag groups.
        _timeSliceEnumerator.MoveNext();
    }

    private IEnumerator ProcessTags()
    {
        // Rotating slot from 0 to SpreadOverFrames - 1 that picks which off-screen groups are
        // handled on this step.
        int toUpdate = 0;
        //process a subset of our tags every frame; on-screen tags are processed every frame
        while(true)
        {
            //All this initialization is very quick, so can happen every frame.
            Camera mainCam = SceneReferenceController.SR.mainCamera;

            // With no camera there is nothing to project against, so the step yields and tries
            // again next frame.
            if (mainCam == null)
            {
                yield return null;
                continue;

            }

            Transform mainCamTransform = null;

            mainCamTransform = mainCam.transform;
            Vector3 mainCamPosition = SceneReferenceController.SR.mainCamera.transform.position;

            //make a copy before assigning, as the slice enumerator STILL RUNS AFTER THE DICT IS CLEARED, so wipe it out in CheckTagDictionary
            processingTags.Clear();
            processingTags.AddRange(SceneReferenceController.SR.statusTagController.tagDictionary.Values);

            // An empty dictionary yields without advancing toUpdate.
            if (processingTags.Count < 1)
            {
                yield return null;
                continue;
            }

            // The slot is advanced before the loop, so the first full pass uses slot 1. With 5
            // frames it then cycles 1, 2, 3, 4, 0. On the step where it is 2, off-screen groups at
            // indices 2, 7, 12 and so on are processed.
            toUpdate = (toUpdate + 1) % SpreadOverFrames;

            for (int i = 0; i < processingTags.Count; i++)
            {
                if (processingTags[i] == null)
                    continue;

                if (processingTags[i].uiTag == null)
                    continue;

                if (processingTags[i].followObject == null)
                    continue;

                // onScreen comes from the last time the group was positioned, so a group that is
                // off screen is re-checked only when its index slot comes round.
                if (i % SpreadOverFrames != toUpdate && !processingTags[i].onScreen)
                {
                    continue;
                }

                TagInformation highestTag = processingTags[i].ReturnHighestTag();

                SetStatusTagPosition(processingTags[i], highestTag, processingTags[i].followObject.transform, mainCamPosition);

                // Tags under construction get their progress refreshed even while off screen, as
                // long as their slot is active.
                if (highestTag.tagStatus == SubTagTypes.UnderConstruction && processingTags[i].uiTag.GetComponent<BuildingStatusTag>() != null)
                {
                    processingTags[i].uiTag.GetComponent<BuildingStatusTag>().UpdateTagInformation(highestTag);
                }

                if (!processingTags[i].onScreen)
                    continue; //continue here as the rest is only needed for on-screen items.

                // Only raw material, fuel, biome and habitat statuses, or the point-of-interest
                // tag type, go on to the distance readout.
                if (highestTag.tagStatus != SubTagTypes.RawMaterial && highestTag.tagStatus != SubTagTypes.Fuel 
                    && highestTag.tagStatus != SubTagTypes.Biome && highestTag.tagStatus != SubTagTypes.Habitat && highestTag.tagType != TagType.PointOfInterest)
                    continue;

               
                if(processingTags[i].followObject == null)
                    Debug.LogError("TagGroup has null followObject");
                     
                //methodized, generalized old POI distance info method for resource tags.
                GetDistanceInfo(mainCamTransform, processingTags[i].uiTag as ResourceTag, highestTag);

            }

            yield return null;            
        }
    }

    /// <summary>
    /// Writes the result into the shared localPoint field, so every branch below must assign it
    /// before the offset step uses it.
    /// </summary>
    private void SetStatusTagPosition(TagGroup tagGroup, TagInformation tagInformation, Transform tagTransform, Vector3 cameraPosition)
    {
        try
        {
            Vector3 tagTransformPosition = tagTransform.position;
            Vector3 vector3 = SceneReferenceController.SR.mainCamera.WorldToScreenPoint(tagTransformPosition);
            float distanceFromCamera = Vector3.Distance(cameraPosition, tagTransformPosition);

            // vector3.z is depth in front of the camera, and a negative value means the object is
            // behind it. Anything 2000 units or farther away counts as off screen.
            tagGroup.onScreen = vector3.z > 0f && distanceFromCamera < 2000;

            float tagScale = 1;

            // Pinned statuses always count as on screen and are clamped to the canvas edges
            // instead of following the object freely.
            if (tagInformation.isSnappedToScreen || tagInformation.tagStatus == SubTagTypes.Crew || tagInformation.tagStatus == SubTagTypes.Objective
                || tagInformation.tagStatus == SubTagTypes.TimedTag || tagInformation.tagStatus == SubTagTypes.PointOfInterestEvent)
            {
                // Negating the whole vector flips x and y as well as z, so a point behind the
                // camera is converted with a positive depth.
                if (vector3.z < 0)
                    vector3 *= -1;

                tagGroup.onScreen = true;
                localPoint = GetPinnedTagPosition(vector3);
            }
            else if (tagGroup.onScreen)
            {
                //local point is also off screen when the image isn't pinned..
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    SceneReferenceController.SR.menuController.menuControllerThreat.threatCanvasRect, vector3, SceneReferenceController.SR.mainCamera, out localPoint);

                // The scale shrinks linearly with distance. At 0 units it is 1.3, at 1000 units
                // 0.65, and it would reach 0 at 2000, though groups counted as on screen stay
                // under 2000.
                tagScale = (Mathf.Lerp(1.3f, 0.0f, Mathf.Clamp01(distanceFromCamera / 2000f)));
            }
            else
            {
                // Unpinned off-screen groups are moved to local x -2000 and keep a scale of 1.
                localPoint = new Vector2(-2000, 0);
            }

            // Every branch gets this 40-unit upward shift, including the pinned and parked
            // positions.
            localPoint = new Vector2(localPoint.x, localPoint.y + 40); // Offsets the gameobjects better.
            tagGroup.uiTag.transform.localPosition = localPoint;
            tagGroup.uiTag.transform.localScale = (Vector3.one * tagScale);

            if (tagInformation.tagType == TagType.Building)
            {
                var buildingStatusTag = tagGroup.uiTag.GetComponent<BuildingStatusTag>();
                if (buildingStatusTag != null)
                {
                    // The building image gets the same distance scale as its tag.
                    buildingStatusTag.objectTagImage.transform.localScale = (Vector3.one * tagScale);
                }
            }
        }
        catch (Exception _exception)
        {
            string tagError = "";
            string tagName = "";
            if (tagGroup == null)
                tagError = "tagGroup null.";
            else if (tagGroup.followObject == null)
                tagError = ("followObjectName: " + tagGroup.followObjectName);
            else
                tagName = ("followObjectName: " + tagGroup.followObject.name);

            Debug.LogError("Status Tag Set Position Failed. " + tagError + tagName + " - " + _exception.StackTrace);
        }
    }

    /// <summary>
    /// Converts a screen point into the threat canvas and clamps each axis to half of
    /// rectTransformBounds' size. For example, with a size of 1920 by 1080, the point (1200, -700)
    /// becomes (960, -540).
    /// </summary>
    public Vector2 GetPinnedTagPosition(Vector3 tagPosition)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            SceneReferenceController.SR.menuController.menuControllerThreat.threatCanvasRect, tagPosition, SceneReferenceController.SR.mainCamera, out localPoint);

        localPoint = new Vector2(localPoint.x, localPoint.y);

        if (localPoint.x > (SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.x / 2))
            localPoint = new Vector3((SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.x / 2), localPoint.y, 0);
        else if (localPoint.x < -(SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.x / 2))
            localPoint = new Vector3(-(SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.x / 2), localPoint.y, 0);


        if (localPoint.y > (SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.y / 2))
            localPoint = new Vector3(localPoint.x, (SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.y / 2), 0);
        else if (localPoint.y < -(SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.y / 2))
            localPoint = new Vector3(localPoint.x, -(SceneReferenceController.SR.menuController.menuControllerThreat.rectTransformBounds.sizeDelta.y / 2), 0);
        return localPoint;
    }

    /// <summary>
    /// Objects within 150 units are in range. A tag that is hovered or in range shows a distance
    /// like "87m " plus the localized suffix, with the distance truncated so 87.9 gives 87, and
    /// opens its info. Otherwise the tag line is hidden, the info is closed, and scale and opacity
    /// are set from the distance.
    /// </summary>
    public void GetDistanceInfo(Transform mainCamera, ResourceTag resourceTag, TagInformation tagInformation)
    {
        float distanceOfObject = Vector3.Distance(mainCamera.position, tagInformation.objectToTag.transform.position);

        if (distanceOfObject <= 150)
            resourceTag.inRange = true;
        else
            resourceTag.inRange = false;

        if (resourceTag.isHovered || resourceTag.inRange)
        {
            resourceTag.distanceText.text = ((int)distanceOfObject) + "m " + LocalizationManager.Localize("_ResourceTagAwayText");
            resourceTag.tagLineImage.gameObject.SetActive(true);

            resourceTag.ResourceTagOpenInfo();
        }
        else
        {
            resourceTag.tagLineImage.gameObject.SetActive(false);
            resourceTag.ResourceTagCloseInfo();

            resourceTag.SetScale(distanceOfObject);
            resourceTag.SetOpacity(distanceOfObject);
        }
    }

    /// <summary>
    /// SetParent without a second argument keeps the image's world position while moving it under
    /// statusTagImageParent.
    /// </summary>
    public void SetStatusTagImageParent(GameObject ImageGameObject, GameObject frame, GameObject BG)
    {
        ImageGameObject.transform.SetParent(statusTagImageParent.transform);
    }
    #endregion

    #region Variables

    [Header("Parent, Sprites & Canvas")]
    public RectTransform statusTagCanvasRect;
    [SerializeField] private GameObject objectHoverPanelParent;
    [SerializeField] private GameObject statusTagImageParent;

    [EnumListLookup(typeof(SubTagTypes))]
    [SerializeField] public List<Sprite> objectStatusTagSprites;

    public List<Sprite> allResourceTypeSprites;

    //list of all status
    [SerializeField, Header("All Runtime Tags")] public List<ObjectTag> allObjectTags;
    [SerializeField] public List<BuildingStatusTag> allBuildingStatusTags;
    [SerializeField] public List<ResourceTag> allResourceTags;
    [SerializeField] public List<ResourceTag> allBiomeTags;
    [SerializeField] public List<ResourceTag> allPointOfInterestTags;

    [Header("Tag Prefabs")]
    [SerializeField] private GameObject objectTagPrefab;
    [SerializeField] private GameObject resourceTagPrefab;
    [SerializeField] private GameObject buildingStatusTagPrefab;
    [Header("Cached Properties")]
    private Vector2 localPoint;

    #endregion
}
