using UnityEngine;

/// <summary>Sits on a terrain tile and counts the working area lights reaching it; the tile is lit while any does.</summary>
public class TerrainLightDetector : MonoBehaviour
{
    public bool lit;
    private int activeLights;

    /// <summary>+1 for a working light in range, -1 for one that is not working.</summary>
    public void AddActiveLight(int amount) => activeLights += amount;
    public void ResetActiveLights() => activeLights = 0;
    public void UpdateLitStatus() => lit = activeLights > 0;
}
