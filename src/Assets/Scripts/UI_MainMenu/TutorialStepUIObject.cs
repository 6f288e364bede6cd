/*
 * Lays out one tutorial step panel. SetRectTransforms changes only the heights of the outer
 * container and the two backgrounds, then forces an immediate rebuild of each listed layout so the
 * content fits at once. SetVideoFrameSmall and SetVideoFrameLarge switch between the small and
 * large frame objects for all three video slots. They then resize the three raw images to a size
 * read from the tutorial prompt controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialStepUIObject : MonoBehaviour
{
    public Text descriptionText;
    public bool longDescriptionText;
    public List<Image> images;
    public List<RawImage> videoClipRawImages;

    [Header("Size Presets")]
    public RectTransform parentRectTransform;
    public RectTransform backgroundOuter;
    public RectTransform backgroundInner;

    [Header("Video Frames")]
    public GameObject videoFrame0Small, videoFrame0Large;
    public GameObject videoFrame1Small, videoFrame1Large;
    public GameObject videoFrame2Small, videoFrame2Large;

    public List<RectTransform> contentSizeFitters;

    /// <summary>
    /// Widths keep their current values and only heights change. The forced rebuild makes the
    /// content size fitters update within this frame rather than on the next layout pass.
    /// </summary>
    public void SetRectTransforms(float outer, float inner)
    {
        parentRectTransform.sizeDelta = new Vector2(parentRectTransform.sizeDelta.x, outer);
        backgroundOuter.sizeDelta = new Vector2(backgroundOuter.sizeDelta.x, outer);
        backgroundInner.sizeDelta = new Vector2(backgroundInner.sizeDelta.x, inner);

        for (int i = 0; i < contentSizeFitters.Count; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(contentSizeFitters[i]);
        }
    }

    /// <summary>
    /// Touches exactly three frames and three raw images, so videoClipRawImages needs at least
    /// three entries.
    /// </summary>
    public void SetVideoFrameSmall()
    {
        videoFrame0Small.SetActive(true);
        videoFrame1Small.SetActive(true);
        videoFrame2Small.SetActive(true);

        videoFrame0Large.SetActive(false);
        videoFrame1Large.SetActive(false);
        videoFrame2Large.SetActive(false);

        // The small frames use the prompt controller's videoSizeMedium.
        Vector2 desiredSize = SceneReferenceController.SR.menuController.menuControllerTutorialPrompt.videoSizeMedium;
        videoClipRawImages[0].rectTransform.sizeDelta = desiredSize;
        videoClipRawImages[1].rectTransform.sizeDelta = desiredSize;
        videoClipRawImages[2].rectTransform.sizeDelta = desiredSize;
    }

    /// <summary>
    /// The mirror of SetVideoFrameSmall: the large frames are shown, the small ones are hidden, and
    /// the images are sized to videoSizeLarge.
    /// </summary>
    public void SetVideoFrameLarge()
    {
        videoFrame0Large.SetActive(true);
        videoFrame1Large.SetActive(true);
        videoFrame2Large.SetActive(true);

        videoFrame0Small.SetActive(false);
        videoFrame1Small.SetActive(false);
        videoFrame2Small.SetActive(false);

        Vector2 desiredSize = SceneReferenceController.SR.menuController.menuControllerTutorialPrompt.videoSizeLarge;
        videoClipRawImages[0].rectTransform.sizeDelta = desiredSize;
        videoClipRawImages[1].rectTransform.sizeDelta = desiredSize;
        videoClipRawImages[2].rectTransform.sizeDelta = desiredSize;
    }
}
