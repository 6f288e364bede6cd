/*
 * Shows frames per second, from Unity's smoothed frame time, as whole-number text.
 */
using UnityEngine;
using TMPro;

public class FPSCounter : MonoBehaviour
{
    public TextMeshProUGUI fpsText;

    void Update()
    {
        float fps = 1.0f / Time.smoothDeltaTime;
        fpsText.text = fps.ToString("F0");
    }
}
