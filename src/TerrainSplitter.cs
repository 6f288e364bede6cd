using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Splits each generated terrain into tiles (2 x 2 by default), so the camera culling can show, hide and detail each
/// tile on its own. The tiles copy the terrain's heights, take its layer and carry a TerrainLightDetector each; the
/// source terrains stop drawing but keep their colliders.
/// </summary>
public class TerrainSplitter : MonoBehaviour
{
    [SerializeField] private TerrainUtilities terrainUtilities;
    [SerializeField] private int tilesPerSide = 2;

    public List<Terrain> newTerrains = new List<Terrain>();
    public List<TerrainLightDetector> terrainLightDetectors = new List<TerrainLightDetector>();

    public void Split()
    {
        foreach (Terrain tile in newTerrains)
            if (tile != null) Destroy(tile.gameObject);
        newTerrains.Clear();
        terrainLightDetectors.Clear();

        foreach (Terrain source in terrainUtilities.terrainList)
        {
            TerrainData data = source.terrainData;
            if (data == null) continue;
            int cells = (data.heightmapResolution - 1) / tilesPerSide;
            Vector3 tileSize = new Vector3(data.size.x / tilesPerSide, data.size.y, data.size.z / tilesPerSide);
            for (int z = 0; z < tilesPerSide; z++)
            {
                for (int x = 0; x < tilesPerSide; x++)
                {
                    var tileData = new TerrainData { heightmapResolution = cells + 1, size = tileSize };
                    tileData.SetHeights(0, 0, data.GetHeights(x * cells, z * cells, cells + 1, cells + 1));

                    var tileObject = new GameObject($"{source.name} ({x}, {z})") { layer = source.gameObject.layer };
                    tileObject.transform.SetParent(transform);
                    tileObject.transform.position = source.transform.position + new Vector3(x * tileSize.x, 0f, z * tileSize.z);
                    Terrain tile = tileObject.AddComponent<Terrain>();
                    tile.terrainData = tileData;
                    tileObject.AddComponent<TerrainCollider>().terrainData = tileData;
                    newTerrains.Add(tile);
                    terrainLightDetectors.Add(tileObject.AddComponent<TerrainLightDetector>());
                }
            }
            source.enabled = false;
        }
    }
}
