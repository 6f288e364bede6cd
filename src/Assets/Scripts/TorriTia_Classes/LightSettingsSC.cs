/*
 * Stores one group of light values as a ScriptableObject asset. The serializable LightSettings
 * class holds range, inner and outer angles, maximum intensity and distance.
 */
using UnityEngine;

public class LightSettingsSC : ScriptableObject
{
    public LightSettings lightSettings;
}

[System.Serializable]
public class LightSettings
{
    public float placeableRange;
    public float innerAngle;
    public float outerAngle;
    public float maxIntensity;
    public float distance;
}
