/*
 * Drives one on-screen tag that labels a resource, point of interest, habitat or tumor. OnCreation
 * caches the tagged object and its expedition object, then one setter per tag type picks the text,
 * icon, colours and a size class. Callers then pass camera distance into SetScale and SetOpacity,
 * which shrink and dim the tag as distance grows, while FadeTag builds up an extra alpha offset.
 * ResourceTagOpenInfo and ResourceTagCloseInfo expand or collapse the tag through the animator. A
 * left click opens expedition setup for the cached expedition object.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResourceTag : UITag
{
    /// <summary>
    /// Size class chosen by each setter; it selects the clamp range in SetScale and the fixed scale
    /// in ResourceTagOpenInfo.
    /// </summary>
    public enum TagSize
    {
        Large,
        Medium,
        Small
    }

    /// <summary>
    /// Stays Small until a Large or Medium setter runs, so a tag type that OnCreation does not
    /// handle scales as Small.
    /// </summary>
    private TagSize tagSize = TagSize.Small;

    public Color rawMaterialColor;
    public Color fuelMaterialColor;

    public Image tagHighlightImage;
    public Image tagBackgroundImage;
    public Image tagBlackBackgroundImage;
    public Image tagIconImage;
    public Image tagLineImage;

    /// <summary>
    /// FadeTag adds to this value and GetOpacityColor subtracts it from every alpha it computes;
    /// nothing in this class lowers it.
    /// </summary>
    public float oppacityFade;

    public Text distanceText;
    public Text resourceTypeText;

    public RectTransform rectTransform;
    public bool isHovered = false;
    public bool inRange;

    public Animator animator;
    /// <summary>
    /// Hashed once, so the animator float can be read and written without a string lookup on each
    /// call.
    /// </summary>
    private static readonly int PlaybackHash = Animator.StringToHash("playback");

    private GameObject taggedGameObject;

    private Vector3 currentLocalScale;

    private TagInformation cachcedTagInformation;
    /// <summary>
    /// Looked up once in OnCreation. IsHovered and OnClick check it for null before use, while the
    /// setters called from OnCreation read it directly.
    /// </summary>
    private ExpeditionObject cachedExpeditionObject;

    /// <summary>
    /// Removes the tag from all four registry lists. List.Remove returns false for a list that
    /// never held the tag, so removing from every list covers any tag type.
    /// </summary>
    public void OnDestroy()
    {
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allTags.Remove(this);
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allResourceTags.Remove(this);
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allBiomeTags.Remove(this);
        SceneReferenceController.SR.menuController.menuControllerStatusTags.allPointOfInterestTags.Remove(this);
    }

    /// <summary>
    /// Activates the tag object first, caches the target and its expedition object, then styles the
    /// tag by type. Types other than the four handled below leave the text, icon, colours and size
    /// untouched.
    /// </summary>
    public override void OnCreation(TagInformation tagInformation)
    {
        gameObject.SetActive(true);

        taggedGameObject = tagInformation.objectToTag;
        cachcedTagInformation = tagInformation;

        // The switch below dereferences this result, including the resource branch, which tests
        // its destinationResource.
        cachedExpeditionObject = SceneReferenceController.SR.explorationManager.FindExpeditionObjectReferance(taggedGameObject, true);

        switch (tagInformation.tagType)
        {
            case TagType.Resource:
                {
                    // Small deposits are styled from the Resource component on the tagged object
                    // itself, and large ones from the expedition object.
                    if (!cachedExpeditionObject.destinationResource.isLargeResourceDeposit)
                    {
                        SetSmallResourceTag(tagInformation.objectToTag.GetComponent<Resource>());
                    }
                    else
                    {
                        SetLargeResourceTag(cachedExpeditionObject);
                    }
                    break;
                }

            case TagType.PointOfInterest:
                {
                    SetPOITag(cachedExpeditionObject);
                    break;
                }
            case TagType.Habitat:
                {
                    SetHabitatTag(cachedExpeditionObject);
                    break;
                }

            case TagType.Tumor:
                {
                    SetTumorTag(cachedExpeditionObject);
                    break;
                }
        }
    }

    /// <summary>
    /// Hides the icon and shows the localized resource name. The highlight takes the dark palette
    /// entry and the background the light one, which is the reverse of the other setters.
    /// </summary>
    private void SetSmallResourceTag(Resource resource)
    {
        tagIconImage.gameObject.SetActive(false);
        resourceTypeText.text = LocalizationManager.Localize(resource.objectName);
        tagSize = TagSize.Small;

        // Fuel and raw material are tested first, so the HydroCurrent branch runs only for a
        // resource in neither category. Any other resource keeps the colours it already had.
        if (resource.resourceCategory == ResourceCategory.Fuel)
        {
            tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[2];
            tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColours[2];
        }
        else if (resource.resourceCategory == ResourceCategory.Rawmaterial)
        {
            tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[1];
            tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColours[1];
        }
        else if (resource.resourceType == ResourceType.HydroCurrent)
        {
            tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[5];
            tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColours[5];
        }
    }

    /// <summary>
    /// Shows the expedition name and an icon. The icon and highlight use light palette entries and
    /// the background uses the dark one.
    /// </summary>
    private void SetLargeResourceTag(ExpeditionObject expeditionObject)
    {
        tagSize = TagSize.Large;

        // The default icon comes from the resource prefab that matches the type; the two branches
        // below replace it for HydroCurrent and OxygenCollection.
        tagIconImage.sprite = SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.resourcePrefabs[SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetIndex(expeditionObject.destinationResource.resourceType, false)].resourceSprite;

        if (expeditionObject.destinationResource.resourceType == ResourceType.HydroCurrent)
        {
            tagIconImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.allResourceTypeSprites[3];
        }
        else if (expeditionObject.destinationResource.resourceType == ResourceType.OxygenCollection)
        {
            tagIconImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.allResourceTypeSprites[4];
        }

        resourceTypeText.text = LocalizationManager.Localize(expeditionObject.ExpeditionNameKey);

        // A category other than fuel or raw material matches no branch and leaves all three
        // colours unchanged.
        if (expeditionObject.destinationResource.resourceCategory == ResourceCategory.Fuel)
        {
            tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[2];
            tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[2];
            tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[2];
        }
        else if (expeditionObject.destinationResource.resourceCategory == ResourceCategory.Rawmaterial)
        {
            if (expeditionObject.destinationResource.resourceType == ResourceType.OxygenCollection)
            {
                tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[5];
                tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[5];
                tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[5];
            }
            else if (expeditionObject.destinationResource.resourceType == ResourceType.HydroCurrent)
            {
                tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[2];
                tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[2];
                tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[2];
            }
            else
            {
                tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[1];
                tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[1];
                tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[1];
            }
        }
    }

    /// <summary>
    /// A Medium tag with a fixed status sprite and palette entry; SetHabitatTag and SetTumorTag
    /// follow the same pattern with their own indices.
    /// </summary>
    private void SetPOITag(ExpeditionObject expeditionObject)
    {
        tagSize = TagSize.Medium;

        resourceTypeText.text = LocalizationManager.Localize(expeditionObject.ExpeditionNameKey);
        tagIconImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[22];

        tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[0];
        tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[0];
        tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[0];
    }

    private void SetHabitatTag(ExpeditionObject expeditionObject)
    {
        tagSize = TagSize.Medium;

        tagIconImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[18];

        resourceTypeText.text = LocalizationManager.Localize(expeditionObject.ExpeditionNameKey);

        tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[4];
        tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[4];
        tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[4];
    }

    private void SetTumorTag(ExpeditionObject expeditionObject)
    {
        tagSize = TagSize.Medium;
        tagIconImage.sprite = SceneReferenceController.SR.menuController.menuControllerStatusTags.objectStatusTagSprites[34];

        resourceTypeText.text = LocalizationManager.Localize(expeditionObject.ExpeditionNameKey);

        tagIconImage.color = SceneReferenceController.SR.resourceController.categoryColours[6];
        tagHighlightImage.color = SceneReferenceController.SR.resourceController.categoryColours[6];
        tagBackgroundImage.color = SceneReferenceController.SR.resourceController.categoryColoursDark[6];
    }

    /// <summary>
    /// Fades the tag over period of time till invisible
    /// </summary>
    public void FadeTag()
    {
        // The step uses unscaled time, so Time.timeScale does not affect it; at 60 frames per
        // second one call adds about 0.000083. The new value is applied only when SetOpacity next
        // runs.
        oppacityFade += 0.005f * Time.unscaledDeltaTime;
        return;
    }

    /// <summary>
    /// Maps a world distance to a uniform x/y scale: the distance is divided by 1000, subtracted
    /// from the size's maximum, then clamped. Example: 400 becomes 0.4, so Large gives 1.1, Medium
    /// 0.6 and Small 0.4, which is its minimum.
    /// </summary>
    public void SetScale(float distance)
    {
        distance /= 1000;

        switch (tagSize)
        {
            case TagSize.Large:
                // Large reaches its 0.7 floor at a distance of 800 or more, and a negative
                // distance is capped at 1.5.
                distance = 1.5f - distance;
                if (distance >= 1.5f)
                {
                    distance = 1.5f;
                }
                if (distance <= 0.7f)
                {
                    distance = 0.7f;
                }
                break;
            case TagSize.Medium:
                distance = 1.0f - distance;
                if (distance >= 1.0f)
                {
                    distance = 1.0f;
                }
                if (distance <= 0.6f)
                {
                    distance = 0.6f;
                }
                break;
            case TagSize.Small:
                distance = 0.8f - distance;
                if (distance >= 0.8f)
                {
                    distance = 0.8f;
                }
                if (distance <= 0.4f)
                {
                    distance = 0.4f;
                }
                break;
        }

        // z stays 1, so only the on-screen width and height change.
        currentLocalScale = new Vector3(distance, distance, 1);

        rectTransform.localScale = currentLocalScale;
    }

    /// <summary>
    /// Recomputes alpha for the icon, line, background and black background from the distance; the
    /// highlight image is not touched.
    /// </summary>
    public void SetOpacity(float distanceFromCamera)
    {
        Color currentColour;

        currentColour = GetOpacityColor(distanceFromCamera, tagIconImage.color);
        tagIconImage.color = currentColour;
        // The line receives the icon's full colour, so the icon's RGB replaces the line's own.
        tagLineImage.color = currentColour;

        currentColour = GetOpacityColor(distanceFromCamera, tagBackgroundImage.color);
        tagBackgroundImage.color = currentColour;

        currentColour = GetOpacityColor(distanceFromCamera, tagBlackBackgroundImage.color);
        tagBlackBackgroundImage.color = currentColour;
    }

    /// <summary>
    /// Get the opacity colour for a colour and distance
    /// </summary>
    /// <param name="distance">distance of the camera from the object</param>
    /// <param name="currentColour">current colour of the material</param>
    private Color GetOpacityColor(float distance, Color currentColour)
    {
        // InverseLerp clamps to 0..1, so distances of 500 or more count as 1 and negative ones as
        // 0. Example: 250 gives 0.5, so the opacity is 0.5.
        float currentOpacity = Mathf.InverseLerp(0.0f, 500, distance);

        currentOpacity = 1.0f - currentOpacity;

        if (currentOpacity >= 1.0f)
        {
            currentOpacity = 1.0f;
        }

        // Keeps a distant tag faintly visible: any distance of 450 or more yields 0.1 before the
        // fade is applied.
        if (currentOpacity <= 0.1f)
        {
            currentOpacity = 0.1f;
        }

        // The fade is subtracted after the clamp, so the result can fall below 0.1 and below zero.
        currentOpacity -= oppacityFade;

        Color tempColour = new Color
        {
            r = currentColour.r,
            g = currentColour.g,
            b = currentColour.b,
            a = currentOpacity
        };

        return tempColour;
    }

    /// <summary>
    /// Stores the flag, then re-localizes the label from the expedition name key. For a small
    /// resource tag, this replaces the resource name that OnCreation set.
    /// </summary>
    public void IsHovered(bool b)
    {
        isHovered = b;

        if (cachedExpeditionObject != null)
        {
            resourceTypeText.text = LocalizationManager.Localize(cachedExpeditionObject.ExpeditionNameKey);
        }
    }

    public override void OnClick(BaseEventData data)
    {
        //just left clicks only
        if ((data as PointerEventData).button == PointerEventData.InputButton.Left)
        {
            Debug.Log("clicked tag");

            //object is registered to an expeditionObject
            if (cachedExpeditionObject != null)
            {
                // Opens the full-screen panel, centres the exploration zoom image on the
                // expedition object's map position, then opens expedition setup for that object.
                SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenFullScreenPanels(2);
                SceneReferenceController.SR.menuController.menuControllerExploration.uIZoomImage.FocusOnImagePosition(6, SceneReferenceController.SR.menuController.menuControllerExploration.GetMapPositionFromWorldPosition(cachedExpeditionObject.transform.position));
                SceneReferenceController.SR.menuController.menuControllerExploration.expeditionSetup.OpenPanel(cachedExpeditionObject);
            }

            // Every left click clears the hover flag, whether or not an expedition object is
            // cached.
            isHovered = false;

        }
    }

    /// <summary>
    /// Shows the highlight, forces full alpha on the icon, line and background, and sets a fixed
    /// scale for each size. Later SetScale or SetOpacity calls overwrite these values.
    /// </summary>
    public void ResourceTagOpenInfo()
    {
        tagHighlightImage.gameObject.SetActive(true);
        tagIconImage.color = new Color(tagIconImage.color.r, tagIconImage.color.g, tagIconImage.color.b, 1.0f);
        tagLineImage.color = new Color(tagLineImage.color.r, tagLineImage.color.g, tagLineImage.color.b, 1.0f);
        tagBackgroundImage.color = new Color(tagBackgroundImage.color.r, tagBackgroundImage.color.g, tagBackgroundImage.color.b, 1.0f);

        switch (tagSize)
        {
            case TagSize.Large:
                rectTransform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
                break;

            case TagSize.Medium:
                // Medium also sets z to 1.2, while the other sizes keep z at 1.
                rectTransform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                break;

            case TagSize.Small:
                rectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                break;
        }

        // Writes the playback float only when it is more than 0.05 away from 1, so repeated calls
        // leave a value that is already open alone.
        if (System.Math.Abs(animator.GetFloat(PlaybackHash) - 1f) > 0.05f)
        {
            animator.SetFloat(PlaybackHash, 1);
        }
    }

    /// <summary>
    /// Hides the highlight and sets playback to -1, with the same 0.05 tolerance used when opening.
    /// Alpha and scale stay as they are until SetOpacity and SetScale run again.
    /// </summary>
    public void ResourceTagCloseInfo()
    {
        tagHighlightImage.gameObject.SetActive(false);

        if (System.Math.Abs(animator.GetFloat(PlaybackHash) - -1f) > 0.05f)
        {
            animator.SetFloat(PlaybackHash, -1);
        }
    }
}
