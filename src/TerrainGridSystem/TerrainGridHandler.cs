/*
 * Keeps four 512x512 grid textures (placement, powerline coverage, lit area and anomaly area)
 * bound to one grid material, and keeps them in step with the tags, walkability, penalties and
 * connections of the A* grid graph. A world position maps to a texel and to a grid node by
 * flooring x and z divided by 8, so each texel and node covers an 8x8 world square. Texture edits
 * run either at once on the calling thread or inside AstarPath work items, which are queued and
 * run when the pathfinder allows graph edits; every node edit goes through a work item. Placement
 * queries read texel colours back and compare them with invalid colours within a margin. Saving
 * stores each texture's raw bytes, and loading pours them back into the existing texture objects,
 * which must still have the same size and format.
 */
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Awake and Update also run in the editor, so the material bindings and the shader animation
/// values are set outside play mode too.
/// </summary>
[ExecuteInEditMode]
public class TerrainGridHandler : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Used only by SetHeightMapTexture to sample the terrain height under each texel.
    /// </summary>
    [SerializeField]
    private TerrainUtilities terrainUtilities;

    [SerializeField]
    private BiomeController biomeController;

    /// <summary>
    /// Shared grid material; receives the four textures under the _Texcoord names and, every frame
    /// from Update, the _LineShift and _GlowShift floats.
    /// </summary>
    [SerializeField]
    private Material gridMat;

    /// <summary>
    /// Layers hit by the upward raycast in SetBlockedConnections; a hit marks a diagonal tunnel
    /// connection as blocked.
    /// </summary>
    [SerializeField]
    private LayerMask diagonalBlockingLayers;

    /// <summary>
    /// Placement texture: one texel per 8x8 world square. Placement and blocking checks read it,
    /// and SetTerrainGridSquares and SetFullGridSystem paint into it.
    /// </summary>
    public Texture2D texMain;

    /// <summary>
    /// Powerline coverage texture; ResetTexture fills it with invalidPowerlineGridColour, and
    /// SetTerrainGridSquaresPower paints 3x3 patches around powerline nodes.
    /// </summary>
    public Texture2D texPower;

    /// <summary>
    /// Lit-area texture; it is refilled but never recreated, so its size is whatever the assigned
    /// texture has.
    /// </summary>
    public Texture2D texLights;

    /// <summary>
    /// Anomaly texture; black means off and white means on, as written by
    /// SetTerrainGridSquaresAnomalous.
    /// </summary>
    public Texture2D texAnomaly;

    /// <summary>
    /// Greyscale height texture filled by SetHeightMapTexture; it is included in save data.
    /// </summary>
    [SerializeField]
    private Texture2D heightMapTexture2D;

    public Texture2D biomeTexture2D;

    /// <summary>
    /// Source pixels for texMain in ResetTexture. SetPixelOutOfBounds repaints this texture in
    /// memory with a white interior and a red border.
    /// </summary>
    [Header("Pre made Textures")] public Texture2D premadeMainTexture;

    /// <summary>
    /// Paired by index with gridTerrainData in SetFullGridSystem; each terrain's world position
    /// divided by 8 gives its texel and node offset.
    /// </summary>
    public List<Terrain> gridTerrains;

    public List<TerrainData> gridTerrainData;

    public AstarPath astarPath;

    public Color resourceColour;

    public Color[] validPowerlineGridColours;

    public Color[] invalidPowerlineGridColours;

    public Color[] invalidMainGridColours;

    public Color[] invalidDirectGridColours;

    /// <summary>
    /// Painted by the node-list SetTerrainGridSquares when validGridSquare is true.
    /// </summary>
    [Header("Grid Octagon Colours")]
    public Color validMainGridColour = Color.white;

    /// <summary>
    /// Painted for disabled squares and for invalid node lists; SetBlockedConnections treats texels
    /// within 0.3 of this colour on each channel as blocked.
    /// </summary>
    public Color invalidMainGridColour = Color.red;

    /// <summary>
    /// Colour RefreshAllValidPowerlineGridSqaures repaints every powerline module with.
    /// </summary>
    public Color validPowerlineGridColour = Color.yellow;

    /// <summary>
    /// Fill colour of a freshly reset power texture, meaning no powerline coverage.
    /// </summary>
    public Color invalidPowerlineGridColour = Color.gray;

    public Color validLightGridColour = Color.white;

    /// <summary>
    /// Fill colour used by ResetLitAreaTexture for the whole lit-area texture.
    /// </summary>
    public Color invalidLightGridColour = Color.black;

    public Color[] invalidAnomalyGridColour = new Color[] { Color.white };

    [Header("Light Texture Colours")]
    [SerializeField]
    private Color lightTextureOnColour = Color.white;

    [SerializeField]
    private Color lightTextureOffColour = Color.black;

    [Header("Map Out of Bounds")]
    public int pixelBounds = 0;

    /// <summary>
    /// Starts below its bouncing range, so it climbs for roughly 75 frames at 0.02 per frame before
    /// it first passes 1.8; after that it swings between about 1.02 and 1.8.
    /// </summary>
    private float glowShift = 0.32f;

    private bool glowShiftRising = true;

    /// <summary>
    /// Grows by 0.003 every Update with no wrap, so the shader sees an ever-increasing offset.
    /// </summary>
    private float lineShift = 0.01f;

    void Awake()
    {
        // Binds whichever texture objects are assigned at load, so the material shows them before
        // any reset or edit.
        UpdateTexture();
    }

    /// <summary>
    /// Thin pass-throughs that let other components read and write shader properties on the grid
    /// material without holding a reference to it.
    /// </summary>
    public void SetGridMaterialVector(string name, Vector3 vector)
    {
        gridMat.SetVector(name, vector);
    }

    public void SetGridMaterialFloat(string name, float value)
    {
        gridMat.SetFloat(name, value);
    }

    public float GetGridMaterialFloat(string name)
    {
        return gridMat.GetFloat(name);
    }

    /// <summary>
    /// Builds a fresh main and power texture and refills the light and anomaly textures, then
    /// rebinds all four; any earlier edits to them are lost.
    /// </summary>
    public void ResetTexture()
    {
        // New texture objects replace the old ones, so any other holder of the previous texMain or
        // texPower keeps the stale instance; the material is rebound at the end.
        texMain = new Texture2D(512, 512, TextureFormat.RGB24, false);
        texMain.filterMode = FilterMode.Point;
        texPower = new Texture2D(512, 512, TextureFormat.RGB24, false);
        texPower.filterMode = FilterMode.Point;

        // The main-size array only supplies the loop bound; it has the same length as the power
        // array because both textures are 512x512.
        Color[] currentTextureRledMask = new Color[texMain.width * texMain.height];
        Color[] currentPowerTextureRledMask = new Color[texPower.width * texPower.height];


        for (int i = 0; i < currentTextureRledMask.Length; i++)
        {
            currentPowerTextureRledMask[i] = invalidPowerlineGridColour;
        }

        // premadeMainTexture must be readable and hold exactly 512*512 pixels, or GetPixels or
        // SetPixels fails.
        texMain.SetPixels(premadeMainTexture.GetPixels());
        texMain.Apply();
        texPower.SetPixels(currentPowerTextureRledMask);
        texPower.Apply();
        ResetLitAreaTexture();
        ResetAnomalyAreaTexture();
        // The rebinding is required because texMain and texPower are new objects; without it the
        // material would still sample the discarded textures.
        gridMat.SetTexture("_Texcoord", texMain);
        gridMat.SetTexture("_TexcoordPower", texPower);
        gridMat.SetTexture("_TexcoordLightArea", texLights);
        gridMat.SetTexture("_TexcoordAnomaly", texAnomaly);
    }

    [ContextMenu("Set Textures Dirty")]
    public void SetTexturesDirty()
    {

    }

    /// <summary>
    /// Fills heightMapTexture2D, which must be readable and 512x512, with terrain heights scaled by
    /// 1/200.
    /// </summary>
    public void SetHeightMapTexture()
    {
        int textureSize = 512;
        // 4096 / 512 = 8 world units per texel, so texel (x, y) samples world point (8x, 8y), the
        // lower-left corner of its square.
        int pixelPerMeter = 4096 / textureSize;

        heightMapTexture2D.filterMode = FilterMode.Point;
        Color[] currentHeightMaskColour = new Color[textureSize * textureSize];

        for (int y = 0; y < textureSize; y++)
        {

            for (int x = 0; x < textureSize; x++)
            {
                float maxHeight = 200;
                float terrainHeight = terrainUtilities.SampleTerrainHeight(new Vector3(x * pixelPerMeter, 100, y * pixelPerMeter));
                // Normalises against 200, so a height of 100 gives grey 0.5 and heights above 200
                // give values over 1.
                terrainHeight = terrainHeight / maxHeight;
                // The index y * 512 + x matches the row-by-row, bottom-up order SetPixels expects.
                currentHeightMaskColour[y * textureSize + x] = new Color(terrainHeight, terrainHeight, terrainHeight);
            }
        }

        heightMapTexture2D.SetPixels(currentHeightMaskColour);
        heightMapTexture2D.Apply();
    }

    /// <summary>
    /// Fills the whole lit-area texture with invalidLightGridColour and rebinds it; every light has
    /// to be reapplied afterwards.
    /// </summary>
    public void ResetLitAreaTexture()
    {
        Color[] currentLitTextureRledMask = new Color[texLights.width * texLights.height];

        for (int i = 0; i < currentLitTextureRledMask.Length; i++)
        {
            currentLitTextureRledMask[i] = invalidLightGridColour;
        }

        texLights.SetPixels(currentLitTextureRledMask);
        texLights.Apply();
        gridMat.SetTexture("_TexcoordLightArea", texLights);
    }

    /// <summary>
    /// Clears every anomaly texel to black and rebinds it; LoadData also calls it when a save has
    /// no anomaly bytes.
    /// </summary>
    public void ResetAnomalyAreaTexture()
    {
        Color[] currentAnomalyTextureRledMask = new Color[texAnomaly.width * texAnomaly.height];

        for (int i = 0; i < currentAnomalyTextureRledMask.Length; i++)
        {
            currentAnomalyTextureRledMask[i] = Color.black;
        }

        texAnomaly.SetPixels(currentAnomalyTextureRledMask);
        texAnomaly.Apply();
        gridMat.SetTexture("_TexcoordAnomaly", texAnomaly);
    }

    [ContextMenu("Update Biome Texture")]
    public void UpdateBiomeTexture()
    {

    }

    [ContextMenu("Update Out of Bounds Texture")]
    public void SetPixelOutOfBounds()
    {
        for (int x = 0; x < premadeMainTexture.width; x++)
        {
            for (int y = 0; y < premadeMainTexture.height; y++)
            {
                premadeMainTexture.SetPixel(x, y, Color.white);
            }
        }

        for (int x = 0; x < premadeMainTexture.width; x++)
        {
            for (int y = 0; y < premadeMainTexture.height; y++)
            {
                if(x <= pixelBounds)
                {
                    premadeMainTexture.SetPixel(x, y, Color.red);
                }
                if(x >= premadeMainTexture.width - pixelBounds)
                {
                    premadeMainTexture.SetPixel(x, y, Color.red);
                }
                if(y <= pixelBounds)
                {
                    premadeMainTexture.SetPixel(x, y, Color.red);
                }
                if(y >= premadeMainTexture.width - pixelBounds)
                {
                    premadeMainTexture.SetPixel(x, y, Color.red);
                }
            }
        }
        premadeMainTexture.Apply();
    }

    /// <summary>
    /// Marks the squares under an object: paints its texels into texMain at once, then queues a
    /// work item that tags the matching grid nodes with seekerTag. The centre texel is
    /// floor((position - offset) / 8), and widthX = extents.x / 4, which equals size.x / 8
    /// truncated. Example: size 24x16 at x=100, z=50 gives centre (12, 6) and width 3x2, covering
    /// columns 11..13 and rows 5..6.
    /// </summary>
    public void SetTerrainGridSquares(GameObject objectToPlace, Bounds bounds, Color gridColour, SeekerTag seekerTag, bool validGridSquare, int offset = 0, Action callback = null, Footprint footprint = null)
    {
        float positionX = Mathf.Floor((objectToPlace.transform.position.x - offset) / 8);
        float positionZ = Mathf.Floor((objectToPlace.transform.position.z - offset) / 8);

        int widthX = (int)(bounds.extents.x / 4);
        int widthZ = (int)(bounds.extents.z / 4);

        if (positionX == 0 || positionZ == 0 || positionX == 4096 || positionZ == 4096 || !TerrainUtilities.InsideCameraBounds(bounds.min) || !TerrainUtilities.InsideCameraBounds(bounds.max)) { return; }   // one less pixel wide Must be done separately as the footprints cant be that close to the edge of the map

        // Objects narrower than 8 units truncate to width 0 and are forced up to 1; when both
        // widths are 1, the single-texel branch runs.
        if (widthX == 0) widthX = 1;
        if (widthZ == 0) widthZ = 1;

        // Collects the per-texel colours in loop order; SetTextureGridColours turns them into the
        // patch written into texMain.
        List<Color> colors = new List<Color>();
        // The texture changes here, synchronously, while the node tags change only later when the
        // queued work item runs.
        SetTextureGridColours();

        //Go over the AI navigation system updating it accordingly
        astarPath.AddWorkItem(ctx =>
        {
            // The graph is read inside the work item, where editing node data is allowed.
            GridGraph gridGraph = astarPath.data.gridGraph;

            // Footprint rows are read from the last row down as z increases, while fpArrayXCounter
            // steps through columns as x increases; with a 3-row filter, z reads rows 2, 1, 0.
            int filterCurrentY = 0;

            if (footprint != null && footprint.footprintFilterArray.Length > 0)
            {
                filterCurrentY = footprint.footprintFilterArray.GetLength(0) - 1;
            }

            int fpArrayXCounter = 0;
            Color pixelColour = Color.black;
            // Multi-texel span, or the single texel at the centre.
            if (widthX > 1 || widthZ > 1)
            {
                for (int x = Mathf.CeilToInt(positionX - widthX / 2f); x < Mathf.CeilToInt(positionX + widthX / 2f); x++)
                {
                    for (int z = Mathf.CeilToInt(positionZ - widthZ / 2f); z < Mathf.CeilToInt(positionZ + widthZ / 2f); z++)
                    {
                        pixelColour = gridColour;
                        if (footprint != null && footprint.footprintFilterArray.Length > 0)  // multi-dimensional array foot print
                        {
                            pixelColour = texMain.GetPixel(x, z);   // If footprint, than this is pointless. This is just over writing the colours the footprint uses.
                            // Only filter cells equal to 1 get the tag; cells equal to 0 leave
                            // their nodes as they are.
                            if (footprint.footprintFilterArray[filterCurrentY, fpArrayXCounter] == 1)
                            {
                                try
                                {
                                    // Nodes are stored row by row, so index = z * graph width + x;
                                    // an out-of-range index is logged and the loop carries on with
                                    // the next square.
                                    gridGraph.nodes[z * gridGraph.width + x].Tag = (uint)seekerTag;
                                }
                                catch (IndexOutOfRangeException)
                                {
                                    Debug.LogWarning("SetTerrainGridSquares: Trying to read grid nodes outside of the world bounds.");
                                }
                                pixelColour = gridColour;
                            }
                        }
                        else    // normal single square
                        {
                            try
                            {
                                gridGraph.nodes[z * gridGraph.width + x].Tag = (uint)seekerTag;
                            }
                            catch (IndexOutOfRangeException)
                            {
                                Debug.LogWarning("SetTerrainGridSquares: Trying to read grid nodes outside of the world bounds.");
                            }
                        }
                        colors.Add(pixelColour);
                        filterCurrentY--;
                    }
                    filterCurrentY = 0; // Every new line reset it to bottom line in filter
                    if (footprint != null && footprint.footprintFilterArray.Length > 0)  // multi-dimensional array foot print
                    {
                        filterCurrentY = footprint.footprintFilterArray.GetLength(0) - 1;
                    }
                    fpArrayXCounter++;
                }
            }
            else
            {
                // Single-texel case: with a footprint, it reads the filter cell at the top row and
                // column 0.
                pixelColour = gridColour;
                if (footprint != null && footprint.footprintFilterArray.Length > 0)
                {
                    pixelColour = texMain.GetPixel((int)positionX, (int)positionZ);   // If footprint, than this is pointless. This is just over writing the colours the footprint uses.
                    if (footprint.footprintFilterArray[filterCurrentY, fpArrayXCounter] == 1)
                    {
                        try
                        {
                            gridGraph.nodes[(int)positionZ * gridGraph.width + (int)positionX].Tag = (uint)seekerTag;
                        }
                        catch (IndexOutOfRangeException)
                        {
                            Debug.LogWarning("SetTerrainGridSquares: Trying to read grid nodes outside of the world bounds.");
                        }
                        pixelColour = gridColour;
                    }
                }
                else
                {
                    try
                    {
                        gridGraph.nodes[(int)positionZ * gridGraph.width + (int)positionX].Tag = (uint)seekerTag;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        Debug.LogWarning("SetTerrainGridSquares: Trying to read grid nodes outside of the world bounds.");
                    }
                }
                colors.Add(pixelColour);
            }
            if (callback != null)  // callback so that it doesnt need to wait for this to finish before placing the object
            {
                callback();
            }
        });

        // Local function that repeats the span loop to build the colours: a texel keeps its
        // current colour where the filter has 0 and takes gridColour where it has 1, or takes
        // gridColour everywhere when there is no footprint.
        void SetTextureGridColours()
        {
            int filterCurrentY = 0;

            if (footprint != null && footprint.footprintFilterArray.Length > 0)
            {
                filterCurrentY = footprint.footprintFilterArray.GetLength(0) - 1;
            }

            int fpArrayXCounter = 0;
            Color pixelColour = Color.black;
            if (widthX > 1 || widthZ > 1)
            {
                for (int x = Mathf.CeilToInt(positionX - widthX / 2f); x < Mathf.CeilToInt(positionX + widthX / 2f); x++)
                {
                    for (int z = Mathf.CeilToInt(positionZ - widthZ / 2f); z < Mathf.CeilToInt(positionZ + widthZ / 2f); z++)
                    {
                        pixelColour = gridColour;
                        if (footprint != null && footprint.footprintFilterArray.Length > 0)
                        {
                            pixelColour = texMain.GetPixel(x, z);
                            // A filter smaller than the span throws an index error here; it is
                            // logged against the footprint object, and the function returns
                            // without writing texMain.
                            try
                            {
                                if (footprint.footprintFilterArray[filterCurrentY, fpArrayXCounter] == 1)
                                {
                                    pixelColour = gridColour;
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e, footprint.gameObject);
                                return;
                            }
                        }
                        colors.Add(pixelColour);
                        filterCurrentY--;
                    }
                    filterCurrentY = 0;
                    if (footprint != null && footprint.footprintFilterArray.Length > 0)
                    {
                        filterCurrentY = footprint.footprintFilterArray.GetLength(0) - 1;
                    }
                    fpArrayXCounter++;
                }
            }
            else
            {
                pixelColour = gridColour;
                if (footprint != null && footprint.footprintFilterArray.Length > 0)
                {
                    pixelColour = texMain.GetPixel((int)positionX, (int)positionZ);
                    if (footprint.footprintFilterArray[filterCurrentY, fpArrayXCounter] == 1)
                    {
                        pixelColour = gridColour;
                    }
                }
                colors.Add(pixelColour);
            }

            // Without a footprint, the loops yield exactly widthX * widthZ colours, the block size
            // SetPixels needs below.
            Color[] textureColours = colors.ToArray();

            // With a footprint, the list is replaced: the current rectangle is read back, and each
            // flattened filter entry equal to 1 overrides the texel at the same index in
            // GetPixels' row order.
            if (footprint != null && footprint.footprintFilterArray.Length > 0)
            {
                textureColours = texMain.GetPixels(Mathf.CeilToInt(positionX - widthX / 2f), Mathf.CeilToInt(positionZ - widthZ / 2f), widthX, widthZ);

                int[] footprintswappedarray = footprint.footprintFilterArray.MultiToSingle();

                for (int i = 0; i < textureColours.Length; i++)
                {
                    if (footprintswappedarray[i] == 1)
                    {
                        textureColours[i] = gridColour;
                    }
                }
            }
            texMain.SetPixels(Mathf.CeilToInt(positionX - widthX / 2), Mathf.CeilToInt(positionZ - widthZ / 2), widthX, widthZ, textureColours);
            texMain.Apply();
        }
    }
    /// <summary>
    /// Paints each listed world position's texel at once with the valid or invalid main colour and
    /// applies once at the end, then queues a work item that tags the same nodes. Example: position
    /// (37, y, 90) maps to floor(4.6) = 4 and floor(11.25) = 11, so texel (4, 11) and node 11 *
    /// width + 4.
    /// </summary>
    public void SetTerrainGridSquares(List<Vector3> nodes, SeekerTag seekerTag, bool validGridSquare, Action callback = null)
    {
        float positionX;
        float positionZ;

        int tempPositionX;
        int tempPositionZ;

        Vector3 firstPosition;
        Vector3 nextPosition;

        for (int i = 0; i < nodes.Count; i++)
        {
            firstPosition = Vector3.zero;
            nextPosition = Vector3.zero;

            firstPosition = nodes[i];

            positionX = Mathf.Floor(firstPosition.x / 8);
            positionZ = Mathf.Floor(firstPosition.z / 8);

            // CeilToInt of a value that is already floored leaves it unchanged; it only converts
            // the float to an int.
            tempPositionX = Mathf.CeilToInt(positionX);
            tempPositionZ = Mathf.CeilToInt(positionZ);

            texMain.SetPixel(tempPositionX, tempPositionZ, validGridSquare ? validMainGridColour : invalidMainGridColour);
        }
        texMain.Apply();

        //Go over the AI navigation system updating it accordingly
        astarPath.AddWorkItem(ctx =>
        {
            GridGraph gridGraph = astarPath.data.gridGraph;
            Vector3 firstPosition = Vector3.zero;
            Vector3 nextPosition = Vector3.zero;

            GridNode[] gridNodes = new GridNode[nodes.Count];

            float positionX = 0f;
            float positionZ = 0f;

            int tempPositionX = 0;
            int tempPositionZ = 0;

            for (int i = 0; i < nodes.Count; i++)
            {
                Vector3 pos = nodes[i];

                positionX = Mathf.Floor(pos.x / 8);
                positionZ = Mathf.Floor(pos.z / 8);

                tempPositionX = Mathf.CeilToInt(positionX);
                tempPositionZ = Mathf.CeilToInt(positionZ);

                // The index is not guarded here, so every position must lie on the graph or the
                // work item throws.
                GridNode gN = gridGraph.nodes[tempPositionZ * gridGraph.width + tempPositionX] as GridNode;

                gN.Tag = (uint)seekerTag;
                gridNodes[i] = gN;

                if (validGridSquare)  // this was making the original power lines impassable when onto next layer down for some reason
                {
                    // Turns on all eight grid directions (0..3 straight, 4..7 diagonal) of the
                    // node; when validGridSquare is false, existing connections stay as they are.
                    for (int j = 0; j < 8; j++)
                    {
                        gN.SetConnectionInternal(j, validGridSquare);
                    }
                }
            }
            if (callback != null)
            {
                callback();
            }
        });
    }

    // This is for Void Tunnels as you dont want the player to affect the normal AI if they build by the tunnel tunnelConnections
    public void SetTunnelGridConnections(List<Vector3> nodes, bool isOn, Action callback = null)
    {
        astarPath.AddWorkItem(ctx =>
        {
            GridGraph gridGraph = astarPath.data.gridGraph;
            Vector3 firstPosition = Vector3.zero;
            Vector3 nextPosition = Vector3.zero;

            GridNode[] gridNodes = new GridNode[nodes.Count];

            float positionX = 0f;
            float positionZ = 0f;

            int tempPositionX = 0;
            int tempPositionZ = 0;

            for (int i = 0; i < nodes.Count; i++)
            {
                Vector3 pos = nodes[i];

                positionX = Mathf.Floor(pos.x / 8);
                positionZ = Mathf.Floor(pos.z / 8);

                tempPositionX = Mathf.CeilToInt(positionX);
                tempPositionZ = Mathf.CeilToInt(positionZ);

                GridNode gN = gridGraph.nodes[tempPositionZ * gridGraph.width + tempPositionX] as GridNode;

                gridNodes[i] = gN;

                if (isOn)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        gN.SetConnectionInternal(j, isOn);
                    }
                }
            }

            for (int i = 0; i < gridNodes.Length; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // Directions with no neighbour come back null and are skipped.
                    GridNode gN = gridNodes[i].GetNeighbourAlongDirection(j) as GridNode;

                    if (gN != null)
                    {
                        if (gN.Tag == 4 || gN.Tag == 6)     // because SetConnectionInternal replaces just one side, rather than both sides, the other side needs reverse direction
                        {
                            int reverseDir = 0;
                            // Pairs each direction with its opposite: straight directions 0..3
                            // shift by two (1 becomes 3), and diagonals 4..7 shift by two within
                            // 4..7 (5 becomes 7).
                            switch (j)
                            {
                                case 0:
                                    reverseDir = 2;
                                    break;
                                case 1:
                                    reverseDir = 3;
                                    break;
                                case 2:
                                    reverseDir = 0;
                                    break;
                                case 3:
                                    reverseDir = 1;
                                    break;
                                case 4:
                                    reverseDir = 6;
                                    break;
                                case 5:
                                    reverseDir = 7;
                                    break;
                                case 6:
                                    reverseDir = 4;
                                    break;
                                case 7:
                                    reverseDir = 5;
                                    break;
                            }

                            gridNodes[i].SetConnectionInternal(j, isOn);
                            gN.SetConnectionInternal(reverseDir, isOn);
                        }
                    }

                }
            }

            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Paints a 3x3 patch of currentSetColor around each powerline node's texel in texPower. It
    /// works on a bounding rectangle of the node texels, widened by a one-texel buffer so that each
    /// neighbour offset stays inside the colour array. It changes only the texture, yet it still
    /// runs as a queued work item.
    /// </summary>
    public void SetTerrainGridSquaresPower(List<SerializableVector3> nodes, Color currentSetColor)
    {
        astarPath.AddWorkItem(ctx =>
        {
            // An empty list returns before nodes[0] is read.
            if (nodes.Count <= 0) { return; }
            GridGraph gridGraph = astarPath.data.gridGraph;
            Vector3 firstPosition = Vector3.zero;
            Vector3 nextPosition = Vector3.zero;

            #region skip for big foot prints

            // The three passes find the smallest x and z (tl), the smallest x with the largest z
            // (bl), and the largest x with the smallest z (br); together they give min x, min z,
            // max x and max z.
            float tlx = nodes[0].x;
            float tlz = nodes[0].z;

            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].x < tlx)
                {
                    tlx = nodes[i].x;
                }
                if (nodes[i].z < tlz)
                {
                    tlz = nodes[i].z;
                }
            }

            float blx = nodes[0].x;
            float blz = nodes[0].z;

            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].x < blx)
                {
                    blx = nodes[i].x;
                }
                if (nodes[i].z > blz)
                {
                    blz = nodes[i].z;
                }
            }

            float brx = nodes[0].x;
            float brz = nodes[0].z;

            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].x > brx)
                {
                    brx = nodes[i].x;
                }
                if (nodes[i].z < brz)
                {
                    brz = nodes[i].z;
                }
            }

            int buffer = 1;

            // Example: node texels at x 10..12 and z 5 give tl (9, 4), bl z 6 and br x 13, so
            // width is 4 and height is 2, and a 5x3 block from (9, 4) is read.
            int tlModZX = Mathf.CeilToInt(Mathf.Floor(tlx / 8)) - buffer; // Get the top left corner
            int tlModZZ = Mathf.CeilToInt(Mathf.Floor(tlz / 8)) - buffer;

            int blModZX = Mathf.CeilToInt(Mathf.Floor(blx / 8));
            int blModZZ = Mathf.CeilToInt(Mathf.Floor(blz / 8)) + buffer;

            int brModZX = Mathf.CeilToInt(Mathf.Floor(brx / 8)) + buffer;
            int brModZZ = Mathf.CeilToInt(Mathf.Floor(brz / 8));

            int width = brModZX - tlModZX; // Get width and height
            int height = blModZZ - tlModZZ;

            Color[] colors = texPower.GetPixels(tlModZX, tlModZZ, width + 1, height + 1);     // Get rectangle formed. Offset by 1 to buffer on each side to get all border squares.

            Vector2[] nodesPositions = new Vector2[nodes.Count]; // should be saved as vectors to begin with

            for (int i = 0; i < nodes.Count; i++)
            {
                nodesPositions[i].x = Mathf.CeilToInt(Mathf.Floor(nodes[i].x / 8));
                nodesPositions[i].y = Mathf.CeilToInt(Mathf.Floor(nodes[i].z / 8));
            }

            int currentCounter = 0;
            int widthStandard = width + 1;

            for (int z = tlModZZ; z < tlModZZ + height + 1; z++) // This will go through each line from TL to TR, then jump to matter what the border above and so forth until the end, building a rectangle
            {
                for (int x = tlModZX; x < tlModZX + width + 1; x++)
                {
                    // Each texel is checked against every node, so the cost grows with rectangle
                    // area times node count.
                    for (int v = 0; v < nodesPositions.Length; v++)
                    {
                        if (nodesPositions[v].x == x && nodesPositions[v].y == z)
                        {
                            colors[currentCounter] = currentSetColor;
                            // Offsets ±1 move one texel sideways and ±widthStandard move one row,
                            // because the array is laid out row by row with width + 1 texels per
                            // row.
                            colors[currentCounter - 1] = currentSetColor;
                            colors[currentCounter + 1] = currentSetColor;
                            colors[currentCounter + widthStandard] = currentSetColor;
                            colors[currentCounter - widthStandard] = currentSetColor;
                            colors[currentCounter + widthStandard - 1] = currentSetColor;
                            colors[currentCounter + widthStandard + 1] = currentSetColor;
                            colors[currentCounter - widthStandard - 1] = currentSetColor;
                            colors[currentCounter - widthStandard + 1] = currentSetColor;
                        }
                    }
                    currentCounter++;
                }
            }

            texPower.SetPixels(tlModZX, tlModZZ, width + 1, height + 1, colors);
            texPower.Apply();

            #endregion
        });
    }

    /// <summary>
    /// Queues one power repaint per powerline module from its saved nodes; it only paints, so
    /// texels that no module covers keep their current colour.
    /// </summary>
    public void RefreshAllValidPowerlineGridSqaures()
    {
        for (int i = 0; i < SceneReferenceController.SR.powerManager.powerLineBuildingModules.Count; i++)
        {
            SetTerrainGridSquaresPower(SceneReferenceController.SR.powerManager.powerLineBuildingModules[i].powerLineModule.nodesToSave, validPowerlineGridColour);
        }
    }

    /// <summary>
    /// Sets the lit state in a circle around a light. The square startPos ± distance in world units
    /// selects the texel block, and inside it the texels whose texel-space distance from the centre
    /// texel is below litDistance are set. Example: start (200, 200), distance 32, litDistance 3
    /// gives centre (25, 25) and block 21..29; (27, 25) is at distance 2 and lit, (28, 25) is at 3
    /// and not.
    /// </summary>
    public void SetTerrainGridSquaresLight(Vector3 startPos, float distance, float litDistance, bool lightOn)
    {
        Color lightColour;

        if (lightOn)
        {
            lightColour = lightTextureOnColour;
        }
        else
        {
            lightColour = lightTextureOffColour;
        }

        #region skip for big foot prints

        astarPath.AddWorkItem(ctx =>
        {
            GridGraph gridGraph = astarPath.data.gridGraph;
            Vector3 firstPosition = Vector3.zero;
            Vector3 nextPosition = Vector3.zero;

            #region skip for big foot prints

            float tlx = startPos.x - distance;
            float tlz = startPos.z - distance;

            float blx = startPos.x - distance;
            float blz = startPos.z + distance;

            float brx = startPos.x + distance;
            float brz = startPos.z + distance;

            int tlModZX = Mathf.CeilToInt(Mathf.Floor(tlx / 8)); // Get the top left corner
            int tlModZZ = Mathf.CeilToInt(Mathf.Floor(tlz / 8));

            int blModZX = Mathf.CeilToInt(Mathf.Floor(blx / 8));
            int blModZZ = Mathf.CeilToInt(Mathf.Floor(blz / 8));

            int brModZX = Mathf.CeilToInt(Mathf.Floor(brx / 8));
            int brModZZ = Mathf.CeilToInt(Mathf.Floor(brz / 8));

            int width = brModZX - tlModZX; // Get width and height
            int height = blModZZ - tlModZZ;

            Color[] colors = texLights.GetPixels(tlModZX, tlModZZ, width + 1, height + 1); // Get rectangle formed

            Vector2 startPosNodePos = new Vector2(Mathf.CeilToInt(Mathf.Floor(startPos.x / 8)), Mathf.CeilToInt(Mathf.Floor(startPos.z / 8)));

            int currentCounter = 0;
            for (int z = tlModZZ; z < tlModZZ + height + 1; z++) // This will go through each line from TL to TR, then jump to matter what the border above and so forth until the end, building a rectangle
            {
                for (int x = tlModZX; x < tlModZX + width + 1; x++)
                {
                    // litDistance is measured in texels (8-unit squares), while distance is in
                    // world units.
                    if (Vector2.Distance(startPosNodePos, new Vector2(x, z)) < litDistance)
                    {
                        colors[currentCounter] = lightColour;
                    }
                    currentCounter++;
                }
            }

            texLights.SetPixels(tlModZX, tlModZZ, width + 1, height + 1, colors);
            texLights.Apply();

            #endregion
        });

        #endregion
    }

    /// <summary>
    /// Same circle-in-square scheme as SetTerrainGridSquaresLight, writing white for on and black
    /// for off into texAnomaly.
    /// </summary>
    public void SetTerrainGridSquaresAnomalous(Vector3 startPos, float distance, float litDistance, bool on)
    {
        Color colour;

        if (on)
        {
            colour = Color.white;
        }
        else
        {
            colour = Color.black;
        }

        #region skip for big foot prints

        astarPath.AddWorkItem(ctx =>
        {
            GridGraph gridGraph = astarPath.data.gridGraph;
            Vector3 firstPosition = Vector3.zero;
            Vector3 nextPosition = Vector3.zero;

            #region skip for big foot prints

            float tlx = startPos.x - distance;
            float tlz = startPos.z - distance;

            float blx = startPos.x - distance;
            float blz = startPos.z + distance;

            float brx = startPos.x + distance;
            float brz = startPos.z + distance;

            int tlModZX = Mathf.CeilToInt(Mathf.Floor(tlx / 8)); // Get the top left corner
            int tlModZZ = Mathf.CeilToInt(Mathf.Floor(tlz / 8));

            int blModZX = Mathf.CeilToInt(Mathf.Floor(blx / 8));
            int blModZZ = Mathf.CeilToInt(Mathf.Floor(blz / 8));

            int brModZX = Mathf.CeilToInt(Mathf.Floor(brx / 8));
            int brModZZ = Mathf.CeilToInt(Mathf.Floor(brz / 8));

            int width = brModZX - tlModZX; // Get width and height
            int height = blModZZ - tlModZZ;

            Color[] colors = texAnomaly.GetPixels(tlModZX, tlModZZ, width + 1, height + 1); // Get rectangle formed

            Vector2 startPosNodePos = new Vector2(Mathf.CeilToInt(Mathf.Floor(startPos.x / 8)), Mathf.CeilToInt(Mathf.Floor(startPos.z / 8)));

            int currentCounter = 0;
            for (int z = tlModZZ; z < tlModZZ + height + 1; z++) // This will go through each line from TL to TR, then jump to matter what the border above and so forth until the end, building a rectangle
            {
                for (int x = tlModZX; x < tlModZX + width + 1; x++)
                {
                    if (Vector2.Distance(startPosNodePos, new Vector2(x, z)) < litDistance)
                    {
                        colors[currentCounter] = colour;
                    }
                    currentCounter++;
                }
            }

            texAnomaly.SetPixels(tlModZX, tlModZZ, width + 1, height + 1, colors);
            texAnomaly.Apply();

            #endregion
        });

        #endregion
    }

    /// <summary>
    /// Recomputes the blocked flag of each tunnel connection that does not set overrideBlocking;
    /// connections that do set it keep their previous value.
    /// </summary>
    public void SetBlockedConnections(BuildingModule bm) // The reason for the 4 offset and the 2 offset is to offset the original cast squares outwards when dealing with the finding of neighbour tunnels
    {
        Vector3 correctPos = bm.transform.position;
        float positionX = Mathf.Floor(correctPos.x / 8);
        float positionZ = Mathf.Floor(correctPos.z / 8);

        int tempPositionX = Mathf.CeilToInt(positionX);
        int tempPositionZ = Mathf.CeilToInt(positionZ);

        float spaceSize = SceneReferenceController.SR.objectPlacement.GridSpaceSize;

        Vector3 direction = Vector3.zero;

        Color currentTextureColor = validMainGridColour;
        Color invalidColor = invalidMainGridColour; ;

        for (int j = 0; j < bm.tunnelConnections.Count; j++)
        {
            if (!bm.tunnelConnections[j].overrideBlocking)
            {
                direction = bm.tunnelConnections[j].dirVector.normalized;

                if (bm.tunnelConnections[j].dirVector.x != 0 && bm.tunnelConnections[j].dirVector.z != 0)    // diagonal
                {
                    // Diagonal connections first cast 12 units upward from 4 units below the
                    // connection point against diagonalBlockingLayers; a hit blocks the connection
                    // and skips the texture test.
                    if (Physics.Raycast(bm.transform.position + (Vector3)bm.tunnelConnections[j].pos - new Vector3(0, 4, 0), Vector3.up, 12, diagonalBlockingLayers))
                    {
                        bm.tunnelConnections[j].blocked = true;
                        continue;
                    }
                    else
                    {
                        // Rounds the normalised diagonal back to whole steps: (0.707, 0, 0.707)
                        // becomes (1, 0, 1), so the probe moves a full half square on both axes.
                        direction.x = Mathf.Round(direction.x);
                        direction.z = Mathf.Round(direction.z);
                    }
                }

                // The probe point sits half a grid space past the connection in its direction;
                // with spaceSize 8 and direction (1, 0, 0), that is 4 units along x.
                Vector3 currentPos = bm.transform.position + (Vector3)bm.tunnelConnections[j].pos - (Vector3)bm.tunnelConnections[j].offset + (direction * spaceSize / 2);

                positionX = Mathf.Floor(currentPos.x / 8);
                positionZ = Mathf.Floor(currentPos.z / 8);

                tempPositionX = Mathf.CeilToInt(positionX);
                tempPositionZ = Mathf.CeilToInt(positionZ);

                currentTextureColor = texMain.GetPixel(tempPositionX, tempPositionZ);

                // Blocked only when all three channels lie within 0.3 of invalidMainGridColour;
                // alpha is ignored.
                if (currentTextureColor.r.EqualsWithErrorMargin(invalidColor.r, 0.3f) && currentTextureColor.g.EqualsWithErrorMargin(invalidColor.g, 0.3f) && currentTextureColor.b.EqualsWithErrorMargin(invalidColor.b, 0.3f))
                {
                    bm.tunnelConnections[j].blocked = true;
                }
                else
                {
                    bm.tunnelConnections[j].blocked = false;
                }
            }
        }
    }

    /// <summary>
    /// Rebinds the current texture references; this is needed whenever a texture field is given a
    /// new object.
    /// </summary>
    public void UpdateTexture()
    {
        gridMat.SetTexture("_Texcoord", texMain);
        gridMat.SetTexture("_TexcoordPower", texPower);
        gridMat.SetTexture("_TexcoordLightArea", texLights);
        gridMat.SetTexture("_TexcoordAnomaly", texAnomaly);
    }

    /// <summary>
    /// Animates the shader every frame: a steadily rising line offset and a glow value that steps
    /// by 0.02 back and forth between its limits.
    /// </summary>
    void Update()
    {
        lineShift += 0.003f;
        gridMat.SetFloat("_LineShift", lineShift);

        if (glowShiftRising)
        {
            glowShift += 0.02f;
            if (glowShift > 1.8f)
            {
                glowShiftRising = false;
            }
        }
        else
        {
            glowShift -= 0.02f;
            if (glowShift < 1.02f)
            {
                glowShiftRising = true;
            }
        }

        gridMat.SetFloat("_GlowShift", glowShift);
    }

    /// <summary>
    /// Every object must have a MeshRenderer; its bounds are marked with invalidMainGridColour and
    /// the Restricted tag through the object overload.
    /// </summary>
    public void SetSquareDisabled(List<GameObject> setSquareDisabledObjects)
    {
        for (int i = 0; i < setSquareDisabledObjects.Count; i++)
        {
            SetTerrainGridSquares(setSquareDisabledObjects[i], setSquareDisabledObjects[i].GetComponent<MeshRenderer>().bounds, invalidMainGridColour, SeekerTag.Restricted, true, 0);
        }
    }

    /// <summary>
    /// Tags whichever node GetNearest returns for the position; this is queued so the tag changes
    /// only when the graph may be edited.
    /// </summary>
    public void SetAStarNode(SeekerTag seekerTag, Vector3 position)
    {
        astarPath.AddWorkItem(ctx =>
        {
            astarPath.GetNearest(position).node.Tag = (uint)seekerTag;
        });
    }

    /// <summary>
    /// Looks for a usable square near a transform: it reads a searchSize square of texMain around
    /// the rounded start texel and returns the first texel differing from currentInvalidColour,
    /// scanning rows from the lowest z, which is not necessarily the nearest one. It returns
    /// Vector3.zero when nothing qualifies or the start texel is negative. Example: searchSize 5 at
    /// texel (20, 20) reads (18, 18) to (22, 22).
    /// </summary>
    public Vector3 CheckValidGridSquares(Transform startTransform, Color currentInvalidColour, int offset, int searchSize)
    {
        Vector3 closestValidPoint = new Vector3(0, 0, 0);

        int width = searchSize;
        int height = searchSize;

        int arrayPosX = Mathf.RoundToInt((startTransform.position.x - offset) / 8);
        int arrayPosZ = Mathf.RoundToInt((startTransform.position.z - offset) / 8);

        if (arrayPosX >= 0 && arrayPosZ >= 0)
        {
            arrayPosX = arrayPosX - width / 2;
            arrayPosZ = arrayPosZ - height / 2;

            Color[] tempPixels = texMain.GetPixels(arrayPosX, arrayPosZ, width, height);    // how to check these against possible items to place
            Color[,] validCheck = Make2DArray(tempPixels, width, height);
            bool foundPointInner = false;
            for (int j = 0; j < validCheck.GetLength(0); j++)
            {
                for (int k = 0; k < validCheck.GetLength(1); k++)
                {
                    if (validCheck[j, k] != currentInvalidColour)
                    {
                        // The result is the texel's world corner (texel * 8) with y 0; the offset
                        // is not added back.
                        closestValidPoint = new Vector3((k + arrayPosX) * 8, 0, (j + arrayPosZ) * 8);
                        foundPointInner = true;
                        break;
                    }
                }
                if (foundPointInner)
                {
                    break;
                }
            }
        }
        return closestValidPoint;
    }

    public Vector3 CheckValidGridSquaresInLines(Transform startTransform, Color currentInvalidColour, int offset, int searchSize)
    {
        Vector3 closestValidPoint = new Vector3(0, 0, 0);

        List<int> widthList = new List<int>();
        List<int> heightList = new List<int>();

        widthList.Add(searchSize);    // each line is 1 pixel wide
        widthList.Add(1);

        heightList.Add(1);
        heightList.Add(searchSize);

        for (int i = 0; i < 2; i++)
        {
            int arrayPosX = Mathf.RoundToInt((startTransform.position.x - offset) / 8);
            int arrayPosZ = Mathf.RoundToInt((startTransform.position.z - offset) / 8);

            if (arrayPosX >= 0 && arrayPosZ >= 0)
            {
                arrayPosX = arrayPosX - widthList[i] / 2;
                arrayPosZ = arrayPosZ - heightList[i] / 2;

                int width = widthList[i];
                int height = heightList[i];

                Color[] tempPixels = texMain.GetPixels(arrayPosX, arrayPosZ, width, height);    // how to check these against possible items to place
                // Passing height before width gives a 1-row array for the horizontal line and a
                // 1-column array for the vertical one, matching GetPixels' row order.
                Color[,] validCheck = Make2DArray(tempPixels, height, width);

                float currentClosest = 99999;
                for (int j = 0; j < validCheck.GetLength(0); j++)
                {
                    for (int k = 0; k < validCheck.GetLength(1); k++)
                    {
                        if (ColourDifference(validCheck[j, k], currentInvalidColour) > 0.1f)
                        {
                            Vector3 checkClosestPoint = new Vector3((k + arrayPosX) * 8, 0, (j + arrayPosZ) * 8);
                            float checkDistance = Vector3.Distance(checkClosestPoint, new Vector3(startTransform.position.x, checkClosestPoint.y, startTransform.position.z));
                            if (checkDistance < currentClosest)
                            {
                                closestValidPoint = checkClosestPoint;
                                currentClosest = checkDistance;
                            }
                        }
                    }
                }
            }
        }
        return closestValidPoint;
    }
    /// <summary>
    /// Returns false as soon as a footprint cell equal to 1 sits on a texel within 0.1 of any
    /// invalid colour. Any exception, such as a rectangle reaching off the texture, also yields
    /// false. Without a footprint, it falls back to the mesh-bounds check, which reads texMain
    /// instead of currentTex. The callback runs only when the footprint check passes.
    /// </summary>
    public bool CheckValidByFootprint(Vector3 position, Bounds bounds, int offset, Texture2D currentTex, Color[] currentInvalidColours, Action callback = null, Footprint footprint = null)
    {
        try
        {
            if (footprint == null)
            {
                return CheckValidGridByMeshBounds(bounds, position, currentInvalidColours, offset);
            }

            float positionX = Mathf.Floor((position.x - offset) / 8);
            float positionZ = Mathf.Floor((position.z - offset) / 8);

            int widthX = (int)(bounds.extents.x / 4);
            int widthZ = (int)(bounds.extents.z / 4);

            if (widthX == 0) widthX = 1;
            if (widthZ == 0) widthZ = 1;

            // Positions at or left of or below texel 0 are rejected before anything is read.
            if (positionX <= 0 || positionZ <= 0) return false;

            Color[] colors = currentTex.GetPixels(Mathf.CeilToInt(positionX - widthX / 2f), Mathf.CeilToInt(positionZ - widthZ / 2f), widthX, widthZ);

            int[] singleFootprintArray = footprint.footprintFilterArray.MultiToSingle();
            for (int i = 0; i < singleFootprintArray.Length; i++)
            {
                // The comparison stops at the shorter of the filter and the colour block.
                if (i >= colors.Length)
                {
                    break;
                }
                if (singleFootprintArray[i] == 1)
                {
                    for (int j = 0; j < currentInvalidColours.Length; j++)
                    {
                        if (colors[i].EqualsWithErrorMargin(currentInvalidColours[j], 0.1f))
                        {
                            return false;
                        }
                    }
                }
            }
            if (callback != null)  // callback so that it doesnt need to wait for this to finish before placing the object
            {
                callback();
            }
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Rejects the placement when any texel under the bounds is within an average channel
    /// difference of 0.1 from any invalid colour. Width is extents / 8 * 2, the size in 8-unit
    /// squares truncated, so extents 12 gives 3, and the block starts width / 2 texels left of the
    /// centre. A negative centre skips the check and returns true.
    /// </summary>
    public bool CheckValidGridByMeshBounds(Bounds bounds, Vector3 position, Color[] currentInvalidColours, int offset)
    {
        int width = (int)(bounds.extents.x / 8 * 2);
        int height = (int)(bounds.extents.z / 8 * 2);

        if (width == 0) width += 1;
        if (height == 0) height += 1;

        float tempPositionX = Mathf.Floor((position.x - offset) / 8);
        float tempPositionZ = Mathf.Floor((position.z - offset) / 8);

        if (tempPositionX >= 0 && tempPositionZ >= 0)
        {
            tempPositionX = tempPositionX - width / 2;
            tempPositionZ = tempPositionZ - height / 2;

            int positionX = Mathf.CeilToInt(tempPositionX);
            int positionZ = Mathf.CeilToInt(tempPositionZ);

            Color[] colors = texMain.GetPixels(positionX, positionZ, width, height);
            for (int i = 0; i < colors.Length; i++)
            {
                for (int j = 0; j < currentInvalidColours.Length; j++)
                {
                    if (ColourDifference(colors[i], currentInvalidColours[j]) < 0.1f)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Mean absolute difference over r, g, b and a, in the range 0..1; white against red gives (0 +
    /// 1 + 1 + 0) / 4 = 0.5.
    /// </summary>
    float ColourDifference(Color colour1, Color colour2)
    {
        float redDiff = Mathf.Abs(colour1.r - colour2.r);
        float greenDiff = Mathf.Abs(colour1.g - colour2.g);
        float blueDiff = Mathf.Abs(colour1.b - colour2.b);
        float alphaDiff = Mathf.Abs(colour1.a - colour2.a);
        return (redDiff + greenDiff + blueDiff + alphaDiff) / 4;
    }

    /// <summary>
    /// Row-major reshape: output[i, j] = input[i * width + j], so the first index is the texture
    /// row (z); the input must hold at least height * width entries.
    /// </summary>
    public Color[,] Make2DArray(Color[] input, int height, int width)
    {
        Color[,] output = new Color[height, width];
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                output[i, j] = input[i * width + j];
            }
        }
        return output;
    }

    /// <summary>
    /// Builds walkability, penalties and river-edge colours for every terrain tile. Heights are
    /// read on the calling thread, while node changes and texture writes happen in one queued work
    /// item. Each tile covers heightmapResolution / 8 squares per side; resolution 513 gives 64,
    /// and a tile at world x 512 starts at texel 64.
    /// </summary>
    public void SetFullGridSystem()
    {
        int terrainHeight = gridTerrainData[0].heightmapResolution;    // Size
        int terrainWidth = gridTerrainData[0].heightmapResolution;     // Size
        int gridHeight = terrainHeight / 8;   // 1 square is 8 x 8
        int gridWidth = terrainWidth / 8;     // 1 square is 8 x 8
        List<Color> colors = new List<Color>();    // So we can give grid squares colour

        List<float[,]> heights = new List<float[,]>();    // Will be the height map of all terrain heights at that grid square's position for texture 

        for (int t = 0; t < gridTerrainData.Count; t++)
        {
            heights.Add(gridTerrainData[t].GetHeights(0, 0, terrainWidth, terrainHeight));
        }

        // GetHeights returns heights normalised to 0..1, so the 79.5-unit cut-off is divided by
        // the terrain's height size; size.y 200 gives 0.3975.
        float riverEdgeMinHeight = 79.5f / gridTerrainData[0].size.y;

        astarPath.AddWorkItem(ctx =>
        {
            for (int v = 0; v < gridTerrainData.Count; v++)
            {
                colors = new List<Color>();
                GridGraph gridGraph = astarPath.data.gridGraph;

                for (int z = 0; z < gridHeight; z++)
                {
                    for (int x = 0; x < gridWidth; x++)
                    {
                        if (gridGraph != null)
                        {
                            GridNodeBase gN = gridGraph.nodes[(z + ((int)gridTerrains[v].transform.position.z / 8)) * gridGraph.width + (x + ((int)gridTerrains[v].transform.position.x / 8))]; //get grid node

                            float heightMap = heights[v][(z * 4) + 2, (x * 4) + 2];   // + 2 as it looks at bottom left of each square, needs to be in the middle
                            // GetSteepness takes normalised coordinates, hence the division by the
                            // terrain size, and the result compared below is in degrees.
                            float steepness = gridTerrainData[v].GetSteepness(((x * 4) / gridTerrainData[v].size.x), ((z * 4) / gridTerrainData[v].size.x));

                            // Squares below the cut-off are painted (1, 0, 0, 0) and made
                            // unwalkable; the others keep their current texel colour.
                            if (heightMap < riverEdgeMinHeight)
                            {
                                colors.Add(new Color(1, 0, 0, 0));
                                gN.Walkable = false;
                            }
                            else
                            {
                                colors.Add(texMain.GetPixel(x + (int)gridTerrains[v].transform.position.x / 8, z + (int)gridTerrains[v].transform.position.z / 8));
                            }

                            if (steepness > 20)                                     // Anything above this should be very slow
                            {
                                gN.Penalty = 180000;
                            }
                            else
                            {
                                gN.Penalty = 120000;
                            }
                        }
                    }
                }
                Color[] tempColors = colors.ToArray();
                // Colours were added z-outer, x-inner, the row order SetPixels expects; gridHeight
                // and gridWidth are equal, since both come from heightmapResolution.
                texMain.SetPixels((int)gridTerrains[v].transform.position.x / 8, (int)gridTerrains[v].transform.position.z / 8, gridHeight, gridWidth, tempColors);
                texMain.Apply();
            }
        }
        );
    }

    /// <summary>
    /// Captures each texture's raw bytes in its own format; they can only be loaded back into a
    /// texture of the same size and format.
    /// </summary>
    public object SaveData()
    {
        SaveEntityData saveEntityData = new SaveEntityData
        {
            mainTexture = texMain.GetRawTextureData(),
            powerLineTexture = texPower.GetRawTextureData(),
            lightTexture = texLights.GetRawTextureData(),
            anomalyTexture = texAnomaly.GetRawTextureData(),
            heightMapTexture = heightMapTexture2D.GetRawTextureData(),
        };
        return saveEntityData;
    }

    public void LoadData(object loadData)
    {
        SaveEntityData saveEntityData = (SaveEntityData)loadData;
        texMain.LoadRawTextureData(saveEntityData.mainTexture);
        texMain.Apply();
        texPower.LoadRawTextureData(saveEntityData.powerLineTexture);
        texPower.Apply();
        texLights.LoadRawTextureData(saveEntityData.lightTexture);
        texLights.Apply();
        // Saves that carry no anomaly bytes reset the anomaly texture to black instead of loading
        // it.
        if (saveEntityData.anomalyTexture == null)
        {
            ResetAnomalyAreaTexture();
        }
        else
        {
            texAnomaly.LoadRawTextureData(saveEntityData.anomalyTexture);
            texAnomaly.Apply();
        }
        heightMapTexture2D.LoadRawTextureData(saveEntityData.heightMapTexture);
        heightMapTexture2D.Apply();
    }

    /// <summary>
    /// Serializable so the save system can store it; each array holds one texture's raw byte
    /// layout.
    /// </summary>
    [Serializable]
    public struct SaveEntityData
    {
        public byte[] mainTexture;
        public byte[] powerLineTexture;
        public byte[] lightTexture;
        public byte[] anomalyTexture;
        public byte[] heightMapTexture;
    }
}
