using UnityEngine;

/// <summary>Screen glitch image effect used by event audio; its colour intensity runs from 0 (off) to 1.</summary>
public class GlitchEffect : MonoBehaviour
{
    [Range(0f, 1f)] public float colorIntensity;
}
