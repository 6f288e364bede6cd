/*
 * Every half second, this decides which terrain tiles the active camera should draw and at what
 * heightmap detail, then culls area lights the same way. Initialise switches all split terrains
 * off and on, then starts SlowUpdate. SlowUpdate runs CheckTerrainInView and reschedules itself
 * through Invoker while isActive is true. CheckTerrainInView tests padded bounds around each tile
 * against the camera frustum: large grid tiles are drawn only while isTerrainGridActive is set,
 * and far split tiles depend on the light detector at the same list index. Each pass ends with
 * LightCulling, and ToggleCamera picks the camera that every test uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainCameraCulling : MonoBehaviour, IInitialise
{
    [SerializeField] private TerrainUtilities terrainUtilities;
    [SerializeField] private TerrainGridHandler terrainGridHandler;
    [SerializeField] private TerrainSplitter terrainSplitter;
    [SerializeField] private Camera currentCamera;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Camera photomodeCamera;

    /// <summary>
    /// Visible tiles at or beyond this camera-to-bounds distance go down the far-detail path in
    /// CheckTerrainInView.
    /// </summary>
    [SerializeField] private int qualityCutoffDistance = 2048;

    /// <summary>
    /// Used only by the distance-based GetPixelError: far lit split tiles closer than this get
    /// cutoffPixelError, and farther ones get highestPixelError.
    /// </summary>
    [SerializeField] private int lowestQualityDistance;
    [HideInInspector] public bool isTerrainGridActive;
    
    
    [SerializeField] private int distBehind = 1024;
    [SerializeField] private float minViewport = -0.2f;
    [SerializeField] private float maxViewport = 1.2f;

    public bool isActive = true;

    public bool pauseCulling;

    public TerrainPixelError TerrainPixelError;

    /// <summary>
    /// Indexed by the numeric value of TerrainPixelError, so entry order must follow the enum
    /// order.
    /// </summary>
    public int[] pixelErrors;
    public float highestPixelError;
    public float cutoffPixelError;

    public void ToggleCamera()
    {
        // Any camera other than mainCamera, including photomodeCamera or none, switches back to
        // mainCamera.
        if (currentCamera == mainCamera)
        {
            currentCamera = photomodeCamera;
            return;
        }
        
        currentCamera = mainCamera;
    }
    
    void SlowUpdate()
    {
        if (isActive)
        {
            CheckTerrainInView();
            
            // Rescheduling happens only inside the isActive check, so clearing isActive ends the
            // chain at the next tick, and nothing here restarts it except calling SlowUpdate or
            // Initialise again.
            Invoker.InvokeDelayed(SlowUpdate, 0.5f);
        }
    }

    private bool IsVisible(Bounds bounds, Camera camera)
    {
        // The frustum planes are rebuilt on every call, and a box that only partly crosses the
        // frustum still counts as visible.
        return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), bounds);
    }

    public void ToggleCulling()
    {
        pauseCulling = !pauseCulling;
    }

    public float GetPixelError(TerrainPixelError terrainPixelError)
    {
        return pixelErrors[(int)terrainPixelError];
    }

    /// <summary>
    /// Example with lowestQualityDistance 4096: a distance of 3000 returns cutoffPixelError, and
    /// 5000 returns highestPixelError.
    /// </summary>
    private float GetPixelError(float distance)
    {

        if (distance < lowestQualityDistance)
        {
            return cutoffPixelError;
        }

        return highestPixelError;

    }

    public void SetQuality(int level)
    {
        // Out-of-range levels are ignored, which keeps the stored enum a valid index for
        // GetPixelError.
        if (level >= 0 && level < pixelErrors.Length)
        {
            
            TerrainPixelError = (TerrainPixelError)level;
        }
    }

    private void TurnOffTerrain(Terrain terrain)
    {
        if (terrain.drawHeightmap)
        {
            terrain.drawHeightmap = false;
            terrain.drawTreesAndFoliage = false;
        }
    }

    /// <summary>
    /// Pixel error and base-map distance are written on every call, but the tree flag is written
    /// only when the heightmap was off, so drawTrees takes effect only when a hidden tile is shown
    /// again.
    /// </summary>
    private void TurnOnTerrain(Terrain terrain, float terrainPizxelError, float terrainBaseMapDist, bool drawTrees)
    {
        terrain.heightmapPixelError = terrainPizxelError;
        terrain.basemapDistance = terrainBaseMapDist;

        if (!terrain.drawHeightmap)
        {
            terrain.drawHeightmap = true;
            terrain.drawTreesAndFoliage = drawTrees;
        }

    }

    public void ResetAllTerrainLightDetectors()
    {
        for (int i = 0; i < terrainSplitter.terrainLightDetectors.Count; i++)
        {
            terrainSplitter.terrainLightDetectors[i].ResetActiveLights();
        }
    }
    
    public void UpdateAllTerrainLightDetectors()
    {
        for (int i = 0; i < terrainSplitter.terrainLightDetectors.Count; i++)
        {
            terrainSplitter.terrainLightDetectors[i].UpdateLitStatus();
        }
    }

    public void CheckTerrainInView()
    {
        if (pauseCulling)
        {
            return;
        }

        var distanceToTerrain = 0f;
        
        var terrainBounds = new Bounds();

        Terrain terrain;
        TerrainLightDetector terrainLightDetector;
        
        for (int i = 0; i < terrainGridHandler.gridTerrains.Count; i++)
        {
            terrain = terrainGridHandler.gridTerrains[i];
                                    
            // Grid tiles are 1024-unit squares measured from their corner: the box is centred on
            // the middle, padded 25 units per side, and spans y from -176 to 336.
            terrainBounds.center = new Vector3(terrain.gameObject.transform.position.x, 0, terrain.gameObject.transform.position.z) + new Vector3(512, 80, 512);
            terrainBounds.size = new Vector3(1024 + 50, 512, 1024 + 50);
            
            // ClosestPoint returns the camera position itself when the camera is inside the box,
            // so the distance is 0 there.
            distanceToTerrain = Vector3.Distance(terrainBounds.ClosestPoint(currentCamera.transform.position), currentCamera.transform.position);

            if (isTerrainGridActive)
            {
                if (IsVisible(terrainBounds, currentCamera))
                {
                    if (distanceToTerrain >= qualityCutoffDistance)
                    {
                        // Far visible grid tiles get a fixed pixel error of 200, whatever the
                        // quality level.
                        TurnOnTerrain(terrain, 200, 8, false);

                        continue;
                    }

                    TurnOnTerrain(terrain, GetPixelError(this.TerrainPixelError), 8, false);
                }

                else
                {
                    TurnOffTerrain(terrain);
                }
            }
            else
            {
                TurnOffTerrain(terrain);
            }
        }

        
        for (int i = 0; i < terrainSplitter.newTerrains.Count; i++)
        {
            terrain = terrainSplitter.newTerrains[i];

            // Detectors are read at the same index as newTerrains, so the two lists must stay
            // parallel, with at least as many detectors as terrains.
            terrainLightDetector = terrainSplitter.terrainLightDetectors[i];
            
            // Built the same way as the grid box, but for 512-unit squares: centre offset 256 and
            // 25 units of padding per side.
            terrainBounds.center = new Vector3(terrain.gameObject.transform.position.x, 0, terrain.gameObject.transform.position.z) + new Vector3(256, 80, 256);
            terrainBounds.size = new Vector3(512 + 50, 512, 512 + 50);

       
            distanceToTerrain = Vector3.Distance(terrainBounds.ClosestPoint(currentCamera.transform.position), currentCamera.transform.position);
        
            if (IsVisible(terrainBounds, currentCamera))
            {
                if (distanceToTerrain >= qualityCutoffDistance)
                {
                    // Far tiles stay drawn only if their detector reports them lit, and lit ones
                    // use the distance-based pixel error instead of the quality level.
                    if (!terrainLightDetector.lit)
                    {
                        TurnOffTerrain(terrain);
                    }
                    else
                    {
                        TurnOnTerrain(terrain, GetPixelError(distanceToTerrain), 8, true);
                    }

                    continue;
                }

                // Near visible split tiles draw trees and use the selected quality level.
                TurnOnTerrain(terrain, GetPixelError(this.TerrainPixelError), 8, true);
            }
            else
            {
                TurnOffTerrain(terrain);
            }
        }

        LightCulling();
    }

    /// <summary>
    /// Returns every split terrain whose XZ rectangle, taken from its position and terrainData
    /// size, overlaps a square of half-width size around position. Edges that only touch count as
    /// overlap, and height is ignored. Example: a 512 tile at x 0 with position.x 520 and size 10
    /// matches, since 510 &lt;= 512.
    /// </summary>
    public List<Terrain> GetCurrentTerrain(Vector3 position, float size)
    {
        List<Terrain> terrainsAffecting = new();
        
        foreach (Terrain t in terrainSplitter.newTerrains)
        {
            Vector3 terrainPosition = t.transform.position;

            TerrainData terrainData = t.terrainData;
            float width = terrainData.size.x;
            float length = terrainData.size.z;

            if (position.x + size >= terrainPosition.x &&   
                position.x - size <= terrainPosition.x + width &&
                position.z + size >= terrainPosition.z &&
                position.z - size <= terrainPosition.z + length)
            {
                terrainsAffecting.Add(t);
            }
        }

        return terrainsAffecting;
    }

    public void LightCulling()
    {
        var distanceToAreaLight = 0f;
        
        var areaLightBounds = new Bounds();

        foreach (BuildingModule buildingModule in SceneReferenceController.SR.areaLightManager.areaLightBuildingModules)
        {
            // Destroyed modules compare equal to null in Unity, so they are skipped.
            if (buildingModule == null)
                continue;

            areaLightBounds.center = (buildingModule.gameObject.transform.position) + new Vector3(0, 0, 0);
            // The box is a cube twice the light range on each side, so it reaches the full range
            // along every axis from the module.
            areaLightBounds.size = new Vector3(buildingModule.lightModule.GetLightRange() * 2, buildingModule.lightModule.GetLightRange() * 2, buildingModule.lightModule.GetLightRange() * 2);

            // This distance is measured to the module's position, not to the nearest point of its
            // bounds as it is for terrain.
            distanceToAreaLight = Vector3.Distance(buildingModule.transform.position, currentCamera.transform.position);
            
            if (IsVisible(areaLightBounds, currentCamera))
            {
                buildingModule.lightModule.CullLight(false, distanceToAreaLight);
            }
            else
            {
                // CullLight gets true for lights outside the frustum, and the distance is passed
                // in both cases.
                buildingModule.lightModule.CullLight(true, distanceToAreaLight);
            }
        }
    }

    public void Initialise(bool isLoaded)
    {
        //turn off all terrain
        for (int i = 0; i < terrainSplitter.newTerrains.Count; i++)
        {
            terrainSplitter.newTerrains[i].gameObject.SetActive(false);
        }

        //do it again to reset the LOD
        for (int i = 0; i < terrainSplitter.newTerrains.Count; i++)
        {
            terrainSplitter.newTerrains[i].gameObject.SetActive(true);
        }
        
        // The first culling pass comes half a second after the terrains are reactivated.
        Invoker.InvokeDelayed(SlowUpdate, 0.5f);
    }
}
