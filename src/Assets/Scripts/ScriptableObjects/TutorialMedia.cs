using UnityEngine;
using UnityEngine.Video;

/// <summary>A video or picture shown with a step of a tutorial prompt.</summary>
[System.Serializable]
public class TutorialMedia
{
    /// <summary>
    /// Unity serializes both references, and either may be left unassigned in the inspector.
    /// </summary>
    public VideoClip videoClip;
    public Sprite sprite;
    public bool smallVideo;
}
