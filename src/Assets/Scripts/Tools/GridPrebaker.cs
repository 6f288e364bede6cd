/*
 * Provides two actions that forward to a terrain grid handler: building the full grid system and
 * resetting its texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridPrebaker : MonoBehaviour
{
    public TerrainData terrainData;
    public TerrainGridHandler terrainGridHandler;

    public List<MeshFilter> cliffMeshes;

    public void PrebakeGrid()
    {
        terrainGridHandler.SetFullGridSystem();
    }

    public void ResetGridTexture()
    {
        terrainGridHandler.ResetTexture();
    }
}
