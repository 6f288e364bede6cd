/*
 * Paints the terrain's textures from its own shape. For every alphamap cell it samples height,
 * normal and steepness, turns them into four layer weights, scales those to sum to one and writes
 * the whole map with SetAlphamaps. It runs once at Start, and again on every frame the T key is
 * held, each time rebuilding the map from scratch.
 */
using System.Linq;
using UnityEngine;

public class AssignSplatMap : MonoBehaviour
{
    public Terrain terrain;

    private void Start() {
        StartSplatMap();
    }

    public void StartSplatMap()
    {
        TerrainData _terrainData = terrain.terrainData;

        float[,,] splatmapData = new float[_terrainData.alphamapWidth, _terrainData.alphamapHeight, _terrainData.alphamapLayers];

        int terrainWidth = _terrainData.alphamapWidth;
        int terrainHeight = _terrainData.alphamapHeight;

        for (int y = 0; y < _terrainData.alphamapHeight; y++)
        {
            for (int x = 0; x < _terrainData.alphamapWidth; x++)
            {
                float normalizedY = (float)y / _terrainData.alphamapHeight;
                float normalizedX = (float)x / _terrainData.alphamapWidth;
                float height = _terrainData.GetHeight(Mathf.RoundToInt(normalizedY * _terrainData.heightmapResolution), Mathf.RoundToInt(normalizedX * _terrainData.heightmapResolution));
                Vector3 normal = _terrainData.GetInterpolatedNormal(normalizedY, normalizedX);
                float steepness = _terrainData.GetSteepness(normalizedY, normalizedX);

                // Indices 0 to 3 are written, so the terrain needs at least four alphamap layers;
                // any further layers keep zero weight. The fixed 0.5 base weight keeps the sum
                // above zero when the other three weights are zero.
                float[] splatWeights = new float[_terrainData.alphamapLayers];
                //base
                splatWeights[0] = 0.5f;
                //main
                splatWeights[1] = Mathf.Clamp01((float)(_terrainData.heightmapResolution - height));
                //steep
                splatWeights[2] = 1 - Mathf.Clamp01(steepness * steepness / (_terrainData.heightmapResolution / 5f));
                //inverse
                splatWeights[3] = height * Mathf.Clamp01(normal.z);

                // Dividing by this sum makes the layer weights add to one. For example, at
                // resolution 513 the steep weight is 1 - 100/102.6 ≈ 0.03 at a steepness of 10
                // degrees, and it clamps to 0 at 30 degrees.
                float z = (float)splatWeights.Sum();

                for (int i = 0; i < _terrainData.alphamapLayers; i++)
                {
                    splatWeights[i] /= z;
                    splatmapData[x, y, i] = splatWeights[i];
                }
            }
        }
        _terrainData.SetAlphamaps(0, 0, splatmapData);
    }

    private void Update() {

        if (Input.GetKey(KeyCode.T))
        {
            StartSplatMap();
        }
    }

}
