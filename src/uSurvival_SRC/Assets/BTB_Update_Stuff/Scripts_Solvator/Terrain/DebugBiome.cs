using UnityEngine;

/// <summary>A biome being placed on the map while biome positions are worked out.</summary>
public class DebugBiome
{
    public string name;
    public float radius;
    public BiomeTypes biomeType;
    public Vector3 position;
}
