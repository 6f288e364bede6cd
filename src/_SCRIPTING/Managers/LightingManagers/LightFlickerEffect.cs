using System.Collections.Generic;
using UnityEngine;

/// <summary>Makes a light flicker while enabled: each frame its intensity is a random value between the minimum and
/// maximum, averaged over the last `smoothing` frames (soft flicker averages twice as many).</summary>
public class LightFlickerEffect : MonoBehaviour
{
    public Light lightSource;
    public float minIntensity;
    public float maxIntensity = 1f;
    [Range(1, 50)] public int smoothing = 5;
    public bool softFlicker;

    private readonly Queue<float> recent = new Queue<float>();
    private float sum;

    private void Update()
    {
        if (lightSource == null && (lightSource = GetComponentInChildren<Light>()) == null) return;
        int window = Mathf.Max(1, softFlicker ? smoothing * 2 : smoothing);
        while (recent.Count >= window) sum -= recent.Dequeue();
        float value = Random.Range(minIntensity, maxIntensity);
        recent.Enqueue(value);
        sum += value;
        lightSource.intensity = sum / recent.Count;
    }

    private void OnDisable() { recent.Clear(); sum = 0f; }
}
