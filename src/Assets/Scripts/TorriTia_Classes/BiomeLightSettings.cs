using UnityEngine;

/// <summary>How a biome tints the lights built in it.</summary>
[System.Serializable]
public class BiomeLightSettings
{
    /// <summary>
    /// Both colours default to white until an entry is set in the inspector.
    /// </summary>
    public Color lightColor = Color.white;
    public Color volumetricLightColor = Color.white;
    public Texture cookie;
}
