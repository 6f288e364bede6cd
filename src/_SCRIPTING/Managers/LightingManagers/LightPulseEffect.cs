using UnityEngine;

/// <summary>Makes a light pulse: its intensity swings between a minimum and maximum at a steady rate.</summary>
public class LightPulseEffect : MonoBehaviour
{
    public Light lightSource;
    public float minIntensity;
    public float maxIntensity = 1f;
    public float pulsesPerSecond = 1f;

    private void Update()
    {
        if (lightSource == null && (lightSource = GetComponentInChildren<Light>()) == null) return;
        lightSource.intensity = Mathf.Lerp(minIntensity, maxIntensity, (Mathf.Sin(Time.time * pulsesPerSecond * 2f * Mathf.PI) + 1f) / 2f);
    }
}
