/*
 * Keeps a 4×4 grid of runtime terrain tiles, each 1024 units square, and edits them while the game
 * runs: it flattens heights under objects, paints splat maps, cuts holes from a stamp file,
 * removes trees and details under buildings, and samples heights or textures. The tile lists are
 * parallel and are indexed by the tile number that GetCurrentTerrain derives from a world
 * position. Most editing methods first call GetEachObjectTerrainData, which splits an object's
 * rectangle into one piece per tile it touches. They then halve those piece offsets and sizes
 * before reading and writing heightmap, alphamap or hole arrays. Awake clones every TerrainData
 * before any edit, so runtime changes land on copies rather than on the project assets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class TerrainUtilities : MonoBehaviour
{
    [Header("General References")]
    public TerrainGridHandler terrainGridHandler;
    /// <summary>
    /// terrainList, terrainDataList and terrainColliderList are parallel: entry i of each describes
    /// the same tile, and i must match the numbering returned by GetCurrentTerrain.
    /// </summary>
    public List<Terrain> terrainList;
    public List<TerrainData> terrainDataList;
    public List<TerrainCollider> terrainColliderList;
    /// <summary>
    /// Per-tile flag set by DestroyDetailAssetsUnderBuilding; ReloadTerrainTrees restores saved
    /// trees only on tiles flagged here, so the list needs one entry per tile.
    /// </summary>
    public List<bool> terrainDirtyList;
    public List<float[,]> savedHeights;
    public List<int[,]> savedDetailLayers;
    public List<float[,,]> storedSplatMap;

    /// <summary>
    /// Gives the height clamp band as a function of normalized distance from the flatten centre,
    /// where 0 is the centre and 1 is half the piece width; used by FlattenTerrainUnderObject.
    /// </summary>
    [SerializeField] private AnimationCurve flattenTerrainRuntime;

    /// <summary>
    /// Evaluated twice per cell in FlattenTerrainUnderObject, once at the plain normalized distance
    /// and once at that distance scaled by Perlin noise, and the product narrows or widens the
    /// clamp band.
    /// </summary>
    [SerializeField] private AnimationCurve flattenTerrainRuntimeClampLimitAnimationCurve;
    /// <summary>
    /// One list of tree instances per tile, in the same order as terrainDataList; it stays null
    /// until SaveTerrain runs.
    /// </summary>
    private List<List<TreeInstance>> treeList;

    public LayerMask detailEnvironmentObjectLayer;
    public Texture2D heightTex;
    public float[] checkedPositions;
    public bool reloadTerrainOnDestroy = true;
    [SerializeField] private float flattenStrength = 1.5f;
    public string dir => Application.streamingAssetsPath;

    /// <summary>
    /// Runs in Awake so the TerrainData copies are in place before any Start method or edit call
    /// touches the terrains.
    /// </summary>
    private void Awake()
    {
        InstancedTerrain();
    }

    /// <summary>
    /// Replaces each tile's TerrainData with a clone and points the terrain, its collider, the grid
    /// handler's entry and terrainDataList at that same clone. If one of them kept the old object,
    /// collision or grid queries would stop matching the edited heights. The loop is bounded by
    /// terrainDataList.Count but indexes the other lists, so they must be at least as long.
    /// </summary>
    public void InstancedTerrain()
    {
        for (int i = 0; i < terrainDataList.Count; i++)
        {
            // The reference is kept before reassignment so the original asset can be unloaded once
            // nothing here points at it.
            TerrainData oldData = terrainList[i].terrainData;
            
            terrainList[i].terrainData = Instantiate(terrainList[i].terrainData);
            terrainColliderList[i].terrainData = terrainList[i].terrainData;
            terrainGridHandler.gridTerrains[i].terrainData = terrainList[i].terrainData;
            terrainDataList[i] = terrainList[i].terrainData;
            Resources.UnloadAsset(oldData);
        }
    }

    /// <summary>
    /// The lists are recreated before capture because SaveTerrainTrees and SaveTerrainSplatMap
    /// append. Without the reset, a second save would add a second set of entries and break the
    /// index-per-tile mapping that ReloadTerrainTrees relies on.
    /// </summary>
    private void SaveTerrain()
    {
        storedSplatMap = new List<float[,,]>();
        savedHeights = new List<float[,]>();
        treeList = new List<List<TreeInstance>>();
        SaveTerrainHeights();
        SaveTerrainSplatMap();
        SaveTerrainTrees();
    }

    /// <summary>
    /// Captures each tile's entire alphamap, all layers included, in tile order.
    /// </summary>
    private void SaveTerrainSplatMap()
    {
        for (var i = 0; i < terrainDataList.Count; i++)
        {
            storedSplatMap.Add(
                terrainDataList[i].GetAlphamaps(0, 0, terrainDataList[i].alphamapHeight,
                    terrainDataList[i].alphamapWidth));
        }
    }

    /// <summary>
    /// Copies the tree array into a new list per tile, so later edits to the terrain's trees do not
    /// change the saved set.
    /// </summary>
    public void SaveTerrainTrees()
    {
        for (var i = 0; i < terrainDataList.Count; i++)
        {
            var trees = terrainDataList[i].treeInstances;
            treeList.Add(trees.ToList());
        }
    }

    /// <summary>
    /// Restores saved trees only on tiles marked dirty, leaving the rest untouched. treeList must
    /// already have been filled by SaveTerrain and must still hold one entry per tile.
    /// </summary>
    public void ReloadTerrainTrees()
    {
        for (var i = 0; i < terrainDataList.Count; i++)
        {
            if (terrainDirtyList[i])
            {
                terrainDataList[i].treeInstances = treeList[i].ToArray();
            }
        }
    }

    public void SerializeTerrainTrees()
    {
    }

    public void DeserializeTerrainTrees()
    {
    }

    public void SaveTerrainHeights()
    {
    }

    public void ReloadStoredHeightMap()
    {
    }

    /// <summary>
    /// Gives every tile the first tile's terrain layers, so a layer index such as terrainTex means
    /// the same texture on every tile.
    /// </summary>
    public void SetTerrainLayers()
    {
        for (var i = 0; i < terrainDataList.Count; i++)
        {
            terrainDataList[i].terrainLayers = terrainDataList[0].terrainLayers;
        }
    }

    public void SetTerrainPixelError()
    {
        for (var i = 0; i < terrainDataList.Count; i++)
        {
            terrainList[i].heightmapPixelError = 22;
        }
    }

    /// <summary>
    /// Copies the first tile's tree prototypes to every tile and refreshes them, so a tree's
    /// prototype index resolves to the same tree on every tile.
    /// </summary>
    public void UpdateTreePrototypes()
    {
        for (var i = 0; i < terrainDataList.Count; i++)
        {
            TreePrototype[] prototypes = terrainDataList[0].treePrototypes;
            terrainDataList[i].treePrototypes = prototypes;
            terrainDataList[i].RefreshPrototypes();
        }
    }

    public void SetTerrainTreeDistance()
    {
        for (int i = 0; i < terrainDataList.Count; i++)
        {
            terrainList[i].treeDistance = 100;
        }
    }

    /// <summary>
    /// Hole stamp as a 2D bool array indexed [row, column]; it is filled by SampleTerrainHole or
    /// GetTerrainStampFromFile and read by CutTerrainHole.
    /// </summary>
    [Header("Terrain Holes")] 
    private bool[,] terrainHoleStampTrench;
    
    /// <summary>
    /// Splits an object's rectangle, centred on objectPosition, into one ObjectTerrainData per tile
    /// it touches. Each entry carries the piece's start offset inside its tile, its extent clipped
    /// to the tile edge and the object centre in that tile's local coordinates. Callers halve these
    /// values before using them as heightmap, alphamap or hole indices.
    /// </summary>
    public List<ObjectTerrainData> GetEachObjectTerrainData(Vector3 objectPosition, float objectLength, float objectWidth)
    {
        // Converts metres with the first tile's size and resolution. For example, a size.x of 1024
        // and a heightmapResolution of 513 turn 10 m into round(10 / 1024 × 513 × 2) = 10.
        int length = Mathf.RoundToInt(objectLength / terrainDataList[0].size.x * terrainDataList[0].heightmapResolution * 2); //objectLength in meters converted to heightmap space
        int width = Mathf.RoundToInt(objectWidth / terrainDataList[0].size.z * terrainDataList[0].heightmapResolution * 2);
        
        // length / 2 and width / 2 are integer divisions, so for odd sizes the rectangle sits half
        // a unit off centre. Note that brCorner lies at low x and high z, while tlCorner lies at
        // high x and low z.
        Vector2 blCorner = new Vector2(objectPosition.x - length / 2, objectPosition.z - width / 2);
        Vector2 brCorner = new Vector2(objectPosition.x - length / 2, objectPosition.z + width / 2);
        Vector2 trCorner = new Vector2(objectPosition.x + length / 2, objectPosition.z + width / 2);
        Vector2 tlCorner = new Vector2(objectPosition.x + length / 2, objectPosition.z - width / 2);

        // The order sets the case in the switch below. Index 0 is low x, low z; 1 is high x, low
        // z; 2 is low x, high z; 3 is high x, high z.
        Vector2[] positions = new Vector2[] {blCorner, tlCorner, brCorner, trCorner};

        List<ObjectTerrainData> objectTerrainList = new List<ObjectTerrainData>();
        // Tiles already covered. A corner whose tile is listed here is skipped, so an object
        // inside a single tile yields only the index 0 entry.
        List<int> terrainChecked = new List<int>();
        for (int index = 0; index < positions.Length; index++)
        {
            string type = "default";
            int xPos = Mathf.RoundToInt(positions[index].x);
            int zPos = Mathf.RoundToInt(positions[index].y);
            // A corner outside the 0–4096 world makes GetCurrentTerrain log an error and resolve
            // to tile 0.
            int currentTerrain = GetCurrentTerrain(new Vector3(xPos, 0, zPos));
            int xPosInsideTerrain;
            int zPosInsideTerrain;
            int xSize;
            int zSize;
            int middleX;
            int middleZ;
            List<ObjectTerrainData> objectTerrainEdges = new List<ObjectTerrainData>();
            
            if (terrainChecked.Contains(currentTerrain) || currentTerrain < 0)
            {
                continue;
            }

            switch (index)
            {
                case 0: //bottom left corner
                    // The low corner owns the piece that starts at its own position and runs up to
                    // length by width, clipped by GetSize at the tile's far edges. Any neighbour
                    // pieces from GetEdges are added here without being marked as checked.
                    objectTerrainEdges = GetEdges(xPos, zPos, length, width, (int)terrainList[currentTerrain].transform.position.x, (int)terrainList[currentTerrain].transform.position.z, -1, -1, 0, 0); //xDirection and zDirection indicates what direction the position is going to be shifted if one of the edges is over the current terrain
                    foreach (ObjectTerrainData data in objectTerrainEdges)
                    {
                        objectTerrainList.Add(data);
                    }
                    type = "bottom left corner";
                    xPosInsideTerrain = xPos - (int)terrainList[currentTerrain].transform.position.x;
                    zPosInsideTerrain = zPos - (int) terrainList[currentTerrain].transform.position.z;
                    xSize = GetSize(terrainList[currentTerrain].transform.position.x, xPos, length);
                    zSize = GetSize(terrainList[currentTerrain].transform.position.z, zPos, width);
                    middleX = xPosInsideTerrain + length / 2;
                    middleZ = zPosInsideTerrain + width / 2;
                    objectTerrainList.Add(new ObjectTerrainData()
                    {
                        type = type,
                        cornerID = 0,
                        terrainIndex = currentTerrain,
                        terrain = terrainList[currentTerrain],
                        terrainData = terrainDataList[currentTerrain],
                        xPosInsideTerrain = xPosInsideTerrain,
                        zPosInsideTerrain = zPosInsideTerrain,
                        xSize = xSize,
                        zSize = zSize,
                        middleX = middleX,
                        middleZ = middleZ
                    });
                    break;
                // Reached only when the high-x, low-z corner lies in a different tile than any
                // corner already handled. The piece then starts at that tile's x origin
                // (xPosInsideTerrain 0), with xSize running from the tile edge to the corner.
                case 1: //bottom right corner
                    objectTerrainEdges = GetEdges(xPos, zPos, length, width, (int)terrainList[currentTerrain].transform.position.x, (int)terrainList[currentTerrain].transform.position.z, 1, -1, -1, 0);
                    // When GetEdges finds the corner exactly on the tile border, only its
                    // neighbour pieces are kept and the normal piece for this corner is not built.
                    if (objectTerrainEdges.Count > 0)
                    {
                        foreach (ObjectTerrainData data in objectTerrainEdges)
                        {
                            if (!terrainChecked.Contains(data.terrainIndex))
                            {
                                terrainChecked.Add(data.terrainIndex);
                                objectTerrainList.Add(data);
                            }
                        }
                    }
                    else
                    {
                        type = "bottom right corner";
                        xPosInsideTerrain = 0;
                        zPosInsideTerrain = zPos - (int)terrainList[currentTerrain].transform.position.z;
                        xSize = xPos - (int)terrainList[currentTerrain].transform.position.x;
                        zSize = GetSize(terrainList[currentTerrain].transform.position.z, zPos, width);
                        // Object centre in this tile's local x. It is negative when the centre
                        // lies in the tile to the left; for example, with xPos 1040, length 40 and
                        // a tile origin of 1024, it is 1040 − 20 − 1024 = −4.
                        middleX = xPos - length / 2 - (int)terrainList[currentTerrain].transform.position.x;
                        middleZ = zPosInsideTerrain + width / 2;
                        objectTerrainList.Add(new ObjectTerrainData()
                        {
                            type = type,
                            cornerID = 1,
                            terrainIndex = currentTerrain,
                            terrain = terrainList[currentTerrain],
                            terrainData = terrainDataList[currentTerrain],
                            xPosInsideTerrain = xPosInsideTerrain,
                            zPosInsideTerrain = zPosInsideTerrain,
                            xSize = xSize,
                            zSize = zSize,
                            middleX = middleX,
                            middleZ = middleZ
                        });
                    }
                    break;
                // Mirror of case 1 on the z axis: the piece starts at the tile's z origin, and
                // zSize runs from the tile edge up to the corner.
                case 2: //top left corner
                    objectTerrainEdges = GetEdges(xPos, zPos, length, width, (int)terrainList[currentTerrain].transform.position.x, (int)terrainList[currentTerrain].transform.position.z, -1, 1, 0, -1);
                    if (objectTerrainEdges.Count > 0)
                    {
                        foreach (ObjectTerrainData data in objectTerrainEdges)
                        {
                            if (!terrainChecked.Contains(data.terrainIndex))
                            {
                                terrainChecked.Add(data.terrainIndex);
                                objectTerrainList.Add(data);
                            }
                        }
                    }
                    else
                    {
                        type = "top left corner";
                        xPosInsideTerrain = xPos - (int)terrainList[currentTerrain].transform.position.x;
                        zPosInsideTerrain = 0;
                        xSize = GetSize(terrainList[currentTerrain].transform.position.x, xPos, length);
                        zSize = zPos - (int)terrainList[currentTerrain].transform.position.z;
                        middleX = xPosInsideTerrain + length / 2;
                        middleZ = zPos - width / 2 - (int)terrainList[currentTerrain].transform.position.z;
                        objectTerrainList.Add(new ObjectTerrainData()
                        {
                            type = type,
                            cornerID = 2,
                            terrainIndex = currentTerrain,
                            terrain = terrainList[currentTerrain],
                            terrainData = terrainDataList[currentTerrain],
                            xPosInsideTerrain = xPosInsideTerrain,
                            zPosInsideTerrain = zPosInsideTerrain,
                            xSize = xSize,
                            zSize = zSize,
                            middleX = middleX,
                            middleZ = middleZ
                        });
                    }
                    break;
                // Both axes start at the tile origin; this handles the tile that holds only the
                // high-x, high-z part of the object.
                case 3: //top right corner
                    objectTerrainEdges = GetEdges(xPos, zPos, length, width, (int)terrainList[currentTerrain].transform.position.x, (int)terrainList[currentTerrain].transform.position.z, 1, 1, -1, -1);
                    if (objectTerrainEdges.Count > 0)
                    {
                        foreach (ObjectTerrainData data in objectTerrainEdges)
                        {
                            if (!terrainChecked.Contains(data.terrainIndex))
                            {
                                terrainChecked.Add(data.terrainIndex);
                                objectTerrainList.Add(data);
                            }
                        }
                    }
                    else
                    {
                        type = "top right corner";
                        xPosInsideTerrain = 0;
                        zPosInsideTerrain = 0;
                        xSize = xPos - (int)terrainList[currentTerrain].transform.position.x;
                        zSize = zPos - (int)terrainList[currentTerrain].transform.position.z;
                        middleX = xPos - length / 2 - (int)terrainList[currentTerrain].transform.position.x;
                        middleZ = zPos - width / 2 - (int)terrainList[currentTerrain].transform.position.z;
                        objectTerrainList.Add(new ObjectTerrainData()
                        {
                            type = type,
                            cornerID = 3,
                            terrainIndex = currentTerrain,
                            terrain = terrainList[currentTerrain],
                            terrainData = terrainDataList[currentTerrain],
                            xPosInsideTerrain = xPosInsideTerrain,
                            zPosInsideTerrain = zPosInsideTerrain,
                            xSize = xSize,
                            zSize = zSize,
                            middleX = middleX,
                            middleZ = middleZ
                        });
                    }
                    break;
                default:
                    xPosInsideTerrain = 0;
                    zPosInsideTerrain = 0;
                    xSize = 0;
                    zSize = 0;
                    middleX = 0;
                    middleZ = 0;
                    Debug.LogError("Can't find a corner");
                    break;
            }
            
            // Marked after the switch so that any later corner falling on the same tile is
            // skipped.
            terrainChecked.Add(currentTerrain);
            objectTerrainEdges.Clear();
        }
        
        return objectTerrainList;
    }

    /// <summary>
    /// Produces the extra one-unit strips that are needed when a corner coordinate equals the tile
    /// origin exactly (x == xLimit or y == zLimit). The strip is taken one step in xDirection or
    /// zDirection, which usually lands in the neighbouring tile. xOffset and zOffset then shift the
    /// strip's start inside that tile.
    /// </summary>
    private List<ObjectTerrainData> GetEdges(int x, int y, int length, int width, int xLimit, int zLimit, int xDirection, int zDirection, int xOffset, int zOffset)
    {
        List<ObjectTerrainData> data = new List<ObjectTerrainData>();
        if (x == xLimit) //right edge (if any)
        {
            // Clamped to the world range so that a step from coordinate 0 stays at 0 instead of
            // going to −1.
            var newXDirection = Mathf.Clamp(x + xDirection, 0, 4096);
            var size = Mathf.Abs(xDirection) + length;
            int newCurrentTerrain = GetCurrentTerrain(new Vector3(newXDirection, 0, y));
            int xPosInsideTerrain = newXDirection - (int)terrainList[newCurrentTerrain].transform.position.x;
            int zPosInsideTerrain = y - (int) terrainList[newCurrentTerrain].transform.position.z;
            data.Add(new ObjectTerrainData()
            {
                type = $"x edge direction {xDirection}",
                terrainIndex = newCurrentTerrain,
                terrain = terrainList[newCurrentTerrain],
                terrainData = terrainDataList[newCurrentTerrain],
                xPosInsideTerrain = xPosInsideTerrain + xOffset,
                zPosInsideTerrain = zPosInsideTerrain,
                xSize = Mathf.Abs(xDirection), 
                zSize = GetSize(terrainList[newCurrentTerrain].transform.position.z, y, width),
                middleX = newXDirection - (xDirection * (size / 2)),
                middleZ = zPosInsideTerrain + width / 2
            });
        }

        // Both edges can match at once when the corner sits on a tile's own corner, in which case
        // two strips are returned.
        if (y == zLimit) //top edge (if any)
        {
            var newYDirection = Mathf.Clamp(y + zDirection, 0, 4096);
            var size = Mathf.Abs(zDirection) + width;
            int newCurrentTerrain = GetCurrentTerrain(new Vector3(x, 0, newYDirection));
            int xPosInsideTerrain = x - (int) terrainList[newCurrentTerrain].transform.position.x;
            int zPosInsideTerrain = newYDirection - (int)terrainList[newCurrentTerrain].transform.position.z;
            data.Add(new ObjectTerrainData()
            {
                type = $"z edge direction {zDirection}",
                terrainIndex = newCurrentTerrain,
                terrain = terrainList[newCurrentTerrain],
                terrainData = terrainDataList[newCurrentTerrain],
                xPosInsideTerrain = xPosInsideTerrain,
                zPosInsideTerrain = zPosInsideTerrain + zOffset,
                xSize = GetSize(terrainList[newCurrentTerrain].transform.position.x, x, length), 
                zSize = Mathf.Abs(zDirection),
                middleX = xPosInsideTerrain + length / 2,
                middleZ = newYDirection - (zDirection * (size / 2))
                
            });
        }
        
        return data;
    }

    /// <summary>
    /// Clips an extent to the distance left before the tile's far edge, assuming tiles 1024 wide.
    /// For example, a terrainPos of 1024, a pos of 2000 and a size of 60 give 2048 − 2000 = 48.
    /// </summary>
    private int GetSize(float terrainPos, int pos, int size)
    {
        if ((int) terrainPos + 1024 - pos > size)
        {
            return size;
        }
        else
        {
                    
            return (int) terrainPos + 1024 - pos;
        }
    }
    
    /// <summary>
    /// Halves the start offset but passes width and height unchanged, and stores the resulting hole
    /// block as the current stamp.
    /// </summary>
    public void SampleTerrainHole(int index, int x, int z, int width, int height)
    {
        this.terrainHoleStampTrench = terrainDataList[index].GetHoles(x / 2, z / 2, width, height);
    }

    /// <summary>
    /// Writes the current stamp with BinaryFormatter into the streaming assets folder; File.Create
    /// overwrites any earlier stamp file.
    /// </summary>
    public void SaveStampToFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        var file = File.Create(Application.streamingAssetsPath + "/TrenchStamp.gd");
        bf.Serialize(file, terrainHoleStampTrench);
        file.Close();
    }

    /// <summary>
    /// Reads the stamp file back. Deserialization failures are logged and leave the previous stamp
    /// in place, but a missing file throws from File.Open before the try and reaches the caller.
    /// </summary>
    public void GetTerrainStampFromFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new StampSerializationBinder();
        FileStream file = File.Open(Application.streamingAssetsPath + "/TrenchStamp.gd", FileMode.Open);
        try
        {
            object obj = bf.Deserialize(file);
            file.Close();
            
            // The cast succeeds because the binder only resolves bool[,].
            this.terrainHoleStampTrench = (bool[,]) obj;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            file.Close();
        }
    }

    /// <summary>
    /// Limits deserialization to a single type: any payload naming another type makes Deserialize
    /// throw, which GetTerrainStampFromFile catches and logs.
    /// </summary>
    private sealed class StampSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the type name is compared; the assembly name is not checked.
            if (typeName == typeof(bool[,]).FullName)
            {
                return typeof(bool[,]);
            }

            throw new SerializationException("Unexpected type in stamp file: " + typeName);
        }
    }

    /// <summary>
    /// Copies the stamp into the hole maps of every tile the 320 × 90 footprint touches, with the
    /// footprint swapped for rotations of 90 and 270. Each tile's block is read from the stamp at
    /// an offset that skips the columns or rows already used by the first piece.
    /// </summary>
    public void CutTerrainHole(Vector3 position, float rotation)
    {
        // The stamp is reloaded on every call, so the counter-clockwise rotation below is applied
        // to a fresh copy and does not pile up across calls.
        GetTerrainStampFromFile();
        if (terrainHoleStampTrench.Length == 0)
        {
            Debug.LogError("Trench stamp not found.");
            return;
        }
        // Footprint in the units that GetEachObjectTerrainData expects; the loop below halves the
        // pieces again to index the stamp.
        float length = 320;
        float width = 90;
        if(rotation == 90 || rotation == 270)
        {
            length = 90;
            width = 320;
            terrainHoleStampTrench = BTBUtilities.RotateMatrixCounterClockwise(terrainHoleStampTrench);
        }
        List<ObjectTerrainData> terrainDataEdges = GetEachObjectTerrainData(position, length, width);
        int matrixYPos = 0;
        int matYPos = 0;
        int matXPos = 0;
        // Pieces are written one by one. If copying fails partway, pieces already written keep
        // their holes.
        for (int edgeIndex = 0; edgeIndex < terrainDataEdges.Count; edgeIndex++)
        {
            // Picks where this piece starts in the stamp. A high-x piece starts at column
            // terrainDataEdges[0].xSize / 2, and a high-z piece starts at the matching row. For
            // example, if the first piece has an xSize of 100, a case 1 piece begins at stamp
            // column 50.
            switch (terrainDataEdges[edgeIndex].cornerID)
            {
                case 0:
                    matYPos = 0;
                    matrixYPos = matYPos;
                    matXPos = 0;
                    break;
                case 1:
                    matYPos = 0;
                    matrixYPos = matYPos;
                    matXPos = terrainDataEdges[0].xSize / 2;
                    break;
                case 2:
                    matYPos = terrainDataEdges[0].zSize / 2;
                    matrixYPos = matYPos;
                    matXPos = 0;
                    break;
                case 3:
                    matYPos = terrainDataEdges[0].zSize / 2;
                    matrixYPos = matYPos;
                    matXPos = terrainDataEdges[0].xSize / 2;
                    break;
            }
            
            // Halved so the piece's offsets and sizes line up with the hole-map cells.
            int xStart = terrainDataEdges[edgeIndex].xPosInsideTerrain / 2;
            int zStart = terrainDataEdges[edgeIndex].zPosInsideTerrain / 2;
            int xLength = terrainDataEdges[edgeIndex].xSize / 2;
            // Rows are capped at half the footprint width, at most 45 for the unrotated stamp, so
            // a piece never reads more stamp rows than half that width.
            int zLength = (int)Mathf.Min(Mathf.CeilToInt(terrainDataEdges[edgeIndex].zSize / 2f), width / 2);
            
            bool[,] holesArray = new bool[zLength, xLength];

            //iterate over holesArray and fill it with values from terrainHoleStampTrench
            for (int x = xStart; x < xStart + xLength; x++)
            {
                for (int y = zStart; y < zStart + zLength; y++)
                {
                    try
                    {
                        // The inner loop walks rows (z) and the outer loop walks columns (x),
                        // matching the stamp's [row, column] layout. matrixYPos is reset to the
                        // piece's start row after each column.
                        holesArray[y - zStart, x - xStart] = terrainHoleStampTrench[matrixYPos, matXPos];
                        matrixYPos++;
                    }
                    catch (Exception e)
                    {
                        // Reading past the stamp throws here. The error names the piece type and
                        // the method returns without writing this piece or any later one.
                        Debug.LogError("Corner: " + terrainDataEdges[edgeIndex].type + " " + e);
                        return;
                    }
                }

                matrixYPos = matYPos;
                matXPos++;
            }

            // Writes the whole block at the halved start offset; holesArray is sized [zLength,
            // xLength], which is the [z, x] layout SetHoles takes.
            terrainDataEdges[edgeIndex].terrainData.SetHoles(xStart, zStart, holesArray);
        }
    }

    /// <summary>
    /// Pulls the heights inside a circle under the object toward fixedHeight, tile by tile. Heights
    /// are not set outright; they are clamped into a band around the target whose width comes from
    /// two curves and Perlin noise.
    /// </summary>
    public void FlattenTerrainUnderObject(Vector3 objectPosition, float objectLength, float objectWidth, int terrainTex, float fixedHeight, FlattenTerrainType flattenTerrainType = FlattenTerrainType.Normal, int buildingLevel = 0)
    {
        List<Terrain> terrains = new List<Terrain>();
        List<TerrainData> terrainDatas = new List<TerrainData>();
        List<int> xPos = new List<int>();
        List<int> zPos = new List<int>();
        List<int> xSize = new List<int>();
        List<int> zSize = new List<int>();
        List<int> middleX = new List<int>();
        List<int> middleZ = new List<int>();
        List<ObjectTerrainData> objectData = GetEachObjectTerrainData(objectPosition, objectLength, objectWidth);
        foreach (var data in objectData)
        {
            terrains.Add(data.terrain);
            terrainDatas.Add(data.terrainData);
            // data.xPosInsideTerrain / 2 is integer division, so CeilToInt receives a value
            // already cut down (7 / 2 gives 3). The + 1 on the sizes reads one extra sample along
            // each axis.
            xPos.Add(Mathf.CeilToInt(data.xPosInsideTerrain / 2));
            zPos.Add(Mathf.CeilToInt(data.zPosInsideTerrain / 2));
            xSize.Add(Mathf.CeilToInt(data.xSize / 2) + 1);
            zSize.Add(Mathf.CeilToInt(data.zSize / 2) + 1);
            middleX.Add(Mathf.CeilToInt(data.middleX / 2));
            middleZ.Add(Mathf.CeilToInt(data.middleZ / 2));
        }

        for (var i = 0; i < terrains.Count; i++)
        {
            // Checks every piece, not just the current one, and it already runs at i = 0. So if
            // any piece starts at a negative offset, the method returns before any tile is
            // changed.
            for (var x = 0; x < terrains.Count; x++)
            {
                if (xPos[x] < 0 || zPos[x] < 0)
                {
                    return;
                }
            }

            // GetHeights returns an array indexed [z, x], which is why heightMap is written as [z,
            // x] below.
            float[,] heightMap = terrainDatas[i].GetHeights(xPos[i], zPos[i], xSize[i], zSize[i]);

            // Converts the target height to the normalized 0–1 scale that heightmaps store, using
            // this tile's vertical size.
            float height = fixedHeight / terrainDatas[i].size.y;
            heightTex = new(xSize[i], zSize[i]);
            for (int x = 0; x < xSize[i]; x++)
            {
                var worldX1 = x + xPos[i];
                for (int z = 0; z < zSize[i]; z++)
                {
                    var worldZ1 = z + zPos[i];
                    // Distance in the same halved sample units as middleX and middleZ. The test
                    // below keeps only cells closer than half the smaller piece extent, so the
                    // edited area is a circle.
                    float dist = Vector2.Distance(new Vector2(middleX[i], middleZ[i]), new Vector2(worldX1, worldZ1));
                    float xWorld = worldX1 + (terrains[i].transform.position.x / 2);
                    float zWorld = worldZ1 + (terrains[i].transform.position.z / 2);
                    if (dist < xSize[i] / 2 && dist < zSize[i] / 2)
                    {
                        if (dist < 0)
                            dist = 0;

                        // The noise is sampled in a world-aligned frame (tile origin halved), so
                        // neighbouring tiles get continuous noise. It is doubled and then clamped
                        // into [0, 1].
                        float noise = Mathf.Clamp(Mathf.PerlinNoise(xWorld / terrainDatas[i].heightmapResolution * 20f, zWorld / terrainDatas[i].heightmapResolution * 20f) * 2, 0, 1);
                        float evaluateNoiseClampLimit =
                            flattenTerrainRuntimeClampLimitAnimationCurve.Evaluate(dist / (xSize[i] / 2) * noise);
                        float evaluate = flattenTerrainRuntime.Evaluate(dist / (xSize[i] / 2));
                        float evaluateClampLimit = flattenTerrainRuntimeClampLimitAnimationCurve.Evaluate(dist / (xSize[i] / 2));
                        // The normalized distance is dist / (xSize / 2). For example, with an
                        // xSize of 41 the half is 20, so a cell 10 samples from the centre is
                        // evaluated at 0.5. The 0.018 factor scales the band, in normalized
                        // height, that the cell may stay within.
                        float clampLimit = 0.018f * evaluateClampLimit * evaluateNoiseClampLimit;
                        // Heights already inside the band are kept and heights outside are moved
                        // to the nearest band edge, so a wide band keeps most of the old terrain.
                        heightMap[z, x] = Mathf.Clamp(heightMap[z, x], height - clampLimit, height + clampLimit);
                    }
                }
            }

            // Failures are only logged; SyncHeightmap and Flush still run for this tile
            // afterwards.
            try
            {
                terrainDatas[i].SetHeightsDelayLOD(xPos[i], zPos[i], heightMap);
            }
            catch
            {
                Debug.Log("Failed to get Terrain Heightmap. May be issue with overlapping multiple terrains.");
            }

            // SetHeightsDelayLOD defers the LOD rebuild, so SyncHeightmap has to follow before the
            // edit shows in rendering and collision.
            terrainDatas[i].SyncHeightmap();
            terrains[i].Flush();
        }

        heightTex.Apply();
    }

    /// <summary>
    /// Snaps the heights in a rectangle, sized by the renderer's bounds, to fixed steps, on the
    /// single tile that holds the object's pivot.
    /// </summary>
    public void FlattenTerrainUnderRoadObject(MeshRenderer roadGridObject, int roadLevel)
    {
        Terrain terrain = terrainList[GetCurrentTerrain(roadGridObject.transform.position)];
        TerrainData terrainData = terrainDataList[GetCurrentTerrain(roadGridObject.transform.position)];
        float resolution = terrainData.size.x / terrainData.alphamapResolution / 2;
        float objectLength = roadGridObject.bounds.extents.x  * 2;
        float objectWidth = roadGridObject.bounds.extents.z  * 2;
        objectLength = (int)objectLength;
        objectWidth = (int)objectWidth;
        // Scales the bounds centre into heightmap samples with the tile's size, subtracts the
        // tile's world x, then steps back by half the length so the rectangle is centred.
        int xPos = Mathf.RoundToInt(roadGridObject.bounds.center.x / terrainData.size.x * terrainData.heightmapResolution) - (int)terrain.transform.position.x;
        int zPos = Mathf.RoundToInt(roadGridObject.bounds.center.z / terrainData.size.z * terrainData.heightmapResolution) - (int)terrain.transform.position.z;
        int middleX = (int)objectLength / 2;
        int middleZ = (int)objectWidth / 2;
        xPos = xPos - (int)objectLength / 2;
        zPos = zPos - (int)objectWidth / 2;
        float[,] heightMap = terrainData.GetHeights(xPos, zPos, (int)objectLength, (int)objectWidth);

        var tempHeight = heightMap[0, 0];
        for (var x = 0; x < objectLength; x++)
        {
            for (var y = 0; y < objectWidth; y++)
            {
                // Quantizes to steps of 1/500 and then adds a 0.1-step offset. For example, 0.1234
                // × 500 = 61.7 truncates to 61, giving 61.1 / 500 = 0.1222.
                heightMap[y, x] = ((int) (heightMap[y, x] * 500) + .1f) / 500f;
                tempHeight = heightMap[y, x];
            }       
        }
        terrainData.SetHeightsDelayLOD(xPos, zPos, heightMap);
        terrainData.SyncHeightmap();
        terrain.Flush();
    }

    /// <summary>
    /// Writes a bowl-shaped height profile into a width × width square around the point; the length
    /// argument is not used.
    /// </summary>
    public void CreateCrater(float xPos, float yPos, int width, int length)
    {
        TerrainData terrainData = terrainDataList[GetCurrentTerrain(new Vector3(xPos, 0, yPos))];
        
        int heightMapXPos = Mathf.RoundToInt(xPos / terrainData.size.x * terrainData.heightmapResolution);
        int heightMapYPos = Mathf.RoundToInt(yPos / terrainData.size.z * terrainData.heightmapResolution);
        int halfWidth = width / 2;
        
        // The read starts halfWidth samples before the centre, so cell (halfWidth, halfWidth) of
        // the array sits on the centre.
        float[,] heightMap = terrainData.GetHeights(heightMapXPos - halfWidth, heightMapYPos - halfWidth, width, width);
        
        for (var x = 0; x < width; x++)
        {
            for (var y = 0; y < width; y++)
            {
                // This is the squared distance, and it is compared against halfWidth squared, so
                // no square root is needed.
                float distance = (new Vector2(halfWidth, halfWidth) - new Vector2(x, y)).sqrMagnitude;
                if (distance < halfWidth * halfWidth)
                {
                    // Height falls off with the square of the distance. For example, with a width
                    // of 20 the centre gets 92 and a cell 5 away gets 92 × (1 − 25/100) = 69.
                    // Cells outside the circle keep their old height.
                    heightMap[x, y] = 92 * (1 - distance / (halfWidth * halfWidth));
                }
            }
        }

        terrainData.SetHeights(heightMapXPos - halfWidth, heightMapYPos - halfWidth, heightMap);
    }

    /// <summary>
    /// Paints terrainTex into the alphamap of every tile the object touches. The radial mode fades
    /// the target layer with distance and halves every other layer, while the flat mode writes a
    /// noise-driven weight and copies the other layers unchanged. The weights written are not
    /// rescaled to sum to 1.
    /// </summary>
    public void EditSplatMap(float xPos, float yPos, float objectWidth, float objectLength, int terrainTex,
        bool offset, float strength, bool radialGradient, List<Terrain> terrains, List<TerrainData> terrainDatas, int buildingLevel)
    {
        List<int> rangeX1 = new List<int>();
        List<int> rangeZ1 = new List<int>();
        List<int> xPosList = new List<int>();
        List<int> zPosList = new List<int>();
        List<int> middleX = new List<int>();
        List<int> middleZ = new List<int>();
        List<int> objectLengthList = new List<int>();
        List<int> objectWidthList = new List<int>();
        float alphamapWidth = terrainDataList[0].alphamapWidth;
        float alphamapHeight = terrainDataList[0].alphamapHeight;
        float multiplier = 1;

        int xSplatMapPos = 0;
        int ySplatMapPos = 0;
        int indexPos = 0;
        
        objectWidth *= multiplier;
        objectLength *= multiplier;

        int tempWidth = Mathf.RoundToInt(objectWidth);
        int tempLength = Mathf.RoundToInt(objectLength);
        float halfWidth = tempWidth / 2;
        float halfLength = tempLength / 2;

        int yPosInt = Mathf.RoundToInt(Mathf.CeilToInt(xPos * multiplier) - halfLength);
        indexPos = Mathf.RoundToInt(Mathf.CeilToInt(yPos * multiplier) - halfWidth);
        // terrains[0] is read here before the parameter is replaced, so the caller must pass a
        // non-empty list.
        int totalAlphamapOffset = Mathf.CeilToInt(terrains[0].transform.position.x * multiplier);
        indexPos -= Mathf.CeilToInt(terrains[0].transform.position.z * multiplier);
        // The tile lists passed in are replaced by the pieces GetEachObjectTerrainData finds for
        // this object.
        terrains = new List<Terrain>();
        terrainDatas = new List<TerrainData>();
        var objectPosition = new Vector3(xPos, 0, yPos);
        
        List<ObjectTerrainData> objectData = GetEachObjectTerrainData(objectPosition, tempLength, tempWidth);

        foreach (var data in objectData)
        {
            terrains.Add(data.terrain);
            terrainDatas.Add(data.terrainData);
            // Start offsets are halved, but the extents stored in objectWidthList and
            // objectLengthList are the unhalved xSize and zSize.
            rangeX1.Add(Mathf.CeilToInt(data.xPosInsideTerrain / 2));
            rangeZ1.Add(Mathf.CeilToInt(data.zPosInsideTerrain / 2));
            objectWidthList.Add(data.xSize);
            objectLengthList.Add(data.zSize);
            middleX.Add(Mathf.CeilToInt(data.middleX / 2));
            middleZ.Add(Mathf.CeilToInt(data.middleZ / 2));
            xPosList.Add(Mathf.CeilToInt(data.xPosInsideTerrain / 2));
            zPosList.Add(Mathf.CeilToInt(data.zPosInsideTerrain / 2));
        }

        // Above building level 1, the fade reaches further from the centre before the target
        // weight drops to zero.
        float buildingMaxLevelRadialGradientRange = .3f;
        if (buildingLevel > 1)
            buildingMaxLevelRadialGradientRange = 1f;
        
        for (var terrainIndex = 0; terrainIndex < terrains.Count; terrainIndex++)
        {
            int xWidth = rangeX1[terrainIndex] + objectWidthList[terrainIndex];
            int zLength = rangeZ1[terrainIndex] + objectLengthList[terrainIndex];
            float[,,] alphaMaps = terrainDatas[terrainIndex].GetAlphamaps(rangeX1[terrainIndex],
                rangeZ1[terrainIndex], objectWidthList[terrainIndex], objectLengthList[terrainIndex]);
            float[,,] tempMaps =
                new float[objectLengthList[terrainIndex], objectWidthList[terrainIndex], terrainDatas[terrainIndex].alphamapLayers];
            // rangeX1 and rangeZ1 are moved forward as absolute alphamap coordinates for the
            // distance test, while xSplatMapPos and ySplatMapPos index the local block.
            while (rangeX1[terrainIndex] < xWidth)
            {
                while (rangeZ1[terrainIndex] < zLength)
                {
                    for (var x = 0; x < terrainDatas[terrainIndex].alphamapLayers; x++)
                    {
                        float worldX1 = xSplatMapPos + terrains[terrainIndex].transform.position.x;
                        float worldZ1 = ySplatMapPos + terrains[terrainIndex].transform.position.z;
                        float noise = Mathf.PerlinNoise(worldX1 * 500f, worldZ1 * 500f) / 2;
                        if (radialGradient)
                        {
                            // The first quarter of tempWidth (integer division) around the centre
                            // is treated as distance 0, giving a flat, fully weighted core.
                            float dist = Vector2.Distance(new Vector2(middleX[terrainIndex], middleZ[terrainIndex]), new Vector2(rangeX1[terrainIndex], rangeZ1[terrainIndex])) -
                                         tempWidth / 4;
                            if (dist < 0)
                                dist = 0;
                            // For example, with a range of 0.3, a tempWidth of 40 and a reduced
                            // distance of 4, clamp is (0.3 − 0.1) × 2 = 0.4, so the target layer
                            // gets strength × 0.8 × noise.
                            var clamp = ((buildingMaxLevelRadialGradientRange) - dist / tempWidth) * 2;
                            if (clamp < 0)
                                clamp = 0;
                            if (x == terrainTex)
                            {
                                // The noise computed above is Perlin at a very high frequency
                                // divided by 2, so it lies roughly in [0, 0.5] and breaks the fill
                                // into grain.
                                tempMaps[ySplatMapPos, xSplatMapPos, terrainTex] = 1f * strength * (clamp * 2) * noise;
                            }
                            else if (x == 1)
                            {
                                tempMaps[ySplatMapPos, xSplatMapPos, x] = alphaMaps[ySplatMapPos, xSplatMapPos, x] / 2;
                            }
                            else
                            {
                                tempMaps[ySplatMapPos, xSplatMapPos, x] = alphaMaps[ySplatMapPos, xSplatMapPos, x] / 2;
                            }
                        }
                        else
                        {
                            if (x == terrainTex)
                            {
                                // Without the radial fade, the target weight depends only on
                                // strength and noise.
                                tempMaps[ySplatMapPos, xSplatMapPos, terrainTex] = 1f * strength * (noise * 2);
                            }
                            else if (x == 1)
                            {
                                tempMaps[ySplatMapPos, xSplatMapPos, x] = alphaMaps[ySplatMapPos, xSplatMapPos, x];
                            }
                            else
                            {
                                tempMaps[ySplatMapPos, xSplatMapPos, x] = alphaMaps[ySplatMapPos, xSplatMapPos, x];
                            }
                        }
                    }

                    rangeZ1[terrainIndex]++;
                    ySplatMapPos++;
                }

                ySplatMapPos = 0;
                // The z cursor is reset to the piece start before the next column, because the
                // inner loop has moved it to the end.
                rangeZ1[terrainIndex] = zPosList[terrainIndex];
                rangeX1[terrainIndex]++;
                xSplatMapPos++;
            }

            // Both cursors are restored to the piece start because SetAlphamaps below uses them as
            // the write offset.
            rangeZ1[terrainIndex] = zPosList[terrainIndex];
            rangeX1[terrainIndex] = xPosList[terrainIndex];


            terrainDatas[terrainIndex].SetAlphamaps(rangeX1[terrainIndex], rangeZ1[terrainIndex], tempMaps);
            terrains[terrainIndex].Flush();

            xSplatMapPos = 0;
        }
    }

    /// <summary>
    /// Blends terrainTex toward full weight over a circular area that can span tiles, using a
    /// strength that falls off from the centre. Every layer is lerped by the same factor toward 1
    /// or 0, so weights that summed to 1 still sum to 1.
    /// </summary>
    public void PaintCircle(float centerXPos, float centerYPos, float radius, int terrainTex)
    {
        List<Vector2> terrainPositions = new List<Vector2>();
        List<Vector2> terrainCenter = new List<Vector2>();
        List<Vector2> terrainEditSizeInsideTerrain = new List<Vector2>();
        List<Terrain> terrains = new List<Terrain>();
        List<TerrainData> terrainDatas = new List<TerrainData>();
        Vector3 objectPosition = new Vector3(centerXPos, 0, centerYPos);
        // The circle's bounding square, two radii wide, is split into tile pieces like any
        // rectangle; the offsets, sizes and centre are then halved.
        List<ObjectTerrainData> objectData = GetEachObjectTerrainData(objectPosition, Mathf.RoundToInt(radius * 2), Mathf.RoundToInt(radius * 2));

        for (int i = 0; i < objectData.Count; i++)
        {
            terrains.Add(objectData[i].terrain);
            terrainDatas.Add(objectData[i].terrainData);
            terrainEditSizeInsideTerrain.Add(new Vector2(objectData[i].xSize / 2, objectData[i].zSize / 2)); //edit size
            terrainPositions.Add(new Vector2(Mathf.CeilToInt(objectData[i].xPosInsideTerrain / 2), Mathf.CeilToInt(objectData[i].zPosInsideTerrain / 2))); //position inside terrain
            terrainCenter.Add(new Vector2(Mathf.CeilToInt(objectData[i].middleX / 2), Mathf.CeilToInt(objectData[i].middleZ / 2))); //middleX and middleZ
        }
        if (terrains.Count > 1)
            Debug.Log("Multi Terrain");

        for (int terrainIndex = 0; terrainIndex < terrains.Count; terrainIndex++)
        {
            var alphaMaps = terrainDatas[terrainIndex].GetAlphamaps((int) terrainPositions[terrainIndex].x, (int) terrainPositions[terrainIndex].y, (int)terrainEditSizeInsideTerrain[terrainIndex].x, (int)terrainEditSizeInsideTerrain[terrainIndex].y);

            int tempBlockWidth = (int) terrainEditSizeInsideTerrain[terrainIndex].x;
            int tempBlockHeight = (int) terrainEditSizeInsideTerrain[terrainIndex].y;

            if (terrainPositions[terrainIndex].x + terrainEditSizeInsideTerrain[terrainIndex].x !=
                terrainDatas[terrainIndex].alphamapWidth)
                tempBlockWidth++;
            
            if (terrainPositions[terrainIndex].y + terrainEditSizeInsideTerrain[terrainIndex].y !=
                terrainDatas[terrainIndex].alphamapHeight)
                tempBlockHeight++;

            for (int x = 0; x < terrainEditSizeInsideTerrain[terrainIndex].x; x++)
            {
                for (int z = 0; z < terrainEditSizeInsideTerrain[terrainIndex].y; z++)
                {
                    // The distance is reduced by a quarter of the radius and kept at 0 or above,
                    // so the core up to radius / 4 gets the strongest blend.
                    float dist = Vector2.Distance(terrainCenter[terrainIndex], terrainPositions[terrainIndex] + new Vector2(x, z)) - radius / 4;
                    if (dist < 0)
                        dist = 0;
                    // For example, with a radius of 20, the core gets (0.25 − 0) × 2 = 0.5, and a
                    // cell 7.5 from the centre (reduced to 2.5) gets 0.25. Everything from radius
                    // / 2 outward gets the 0.01 floor, so corners of the square change only
                    // slightly.
                    float clamp = (.25f - dist / radius) * 2;
                    if (clamp <= 0)
                        clamp = .01f;
                    // The target layer moves toward 1 and every other layer toward 0 by the same
                    // factor, which keeps the total weight unchanged.
                    for (int a = 0; a < terrainDatas[terrainIndex].alphamapLayers; a++)
                    {
                        if (a == terrainTex)
                        {
                            alphaMaps[z, x, terrainTex] = Mathf.Lerp(alphaMaps[z, x, terrainTex], 1f, clamp);
                        }
                        else
                        {
                            alphaMaps[z, x, a] = Mathf.Lerp(alphaMaps[z, x, a], 0f, clamp);
                        }
                    }
                }
            }

            terrainDatas[terrainIndex].SetAlphamaps((int)terrainPositions[terrainIndex].x, (int)terrainPositions[terrainIndex].y, alphaMaps);
            terrains[terrainIndex].Flush();
        }
    }

    /// <summary>
    /// Removes detail objects and trees inside the building's horizontal bounds, but only on the
    /// tile that holds the building's pivot. It also marks that tile dirty so ReloadTerrainTrees
    /// can restore its trees later.
    /// </summary>
    public void DestroyDetailAssetsUnderBuilding(MeshRenderer buildingClickableLayerMeshInstance)
    {
        int terrainIndex = GetCurrentTerrain(buildingClickableLayerMeshInstance.transform.position);
        Terrain terrain = terrainList[terrainIndex];
        terrainDirtyList[terrainIndex] = true;
        float xExtents = buildingClickableLayerMeshInstance.bounds.extents.x;
        float zExtends = buildingClickableLayerMeshInstance.bounds.extents.z;
        Vector3 halfExtents = new Vector3(xExtents, 10, zExtends);
        // The box uses the renderer's x and z extents and a fixed half-height of 10, centred on
        // the transform position; only colliders on detailEnvironmentObjectLayer are found.
        var objectsUnderBuilding = Physics.OverlapBox(buildingClickableLayerMeshInstance.transform.position, halfExtents, Quaternion.identity, detailEnvironmentObjectLayer);
        foreach (var objectUnderBuilding in objectsUnderBuilding)
        {
            Destroy(objectUnderBuilding.gameObject);
        }
        List<TreeInstance> treePrototypes = new List<TreeInstance>(terrain.terrainData.treeInstances);
        List<int> indexes = new List<int>();
        for (var i = 0; i < treePrototypes.Count; i++)
        {
            // Tree positions are normalized to 0–1 across the tile, so multiplying by the tile
            // size gives metres from the tile origin, the same frame as buildingPos.
            var x = treePrototypes[i].position.x * terrain.terrainData.size.x;
            var z = treePrototypes[i].position.z * terrain.terrainData.size.z;

            var buildingPos = buildingClickableLayerMeshInstance.transform.position - terrain.transform.position;
            if (x < buildingPos.x + buildingClickableLayerMeshInstance.bounds.extents.x)
            {
                if (x > buildingPos.x - buildingClickableLayerMeshInstance.bounds.extents.x)
                {
                    if (z < buildingPos.z + buildingClickableLayerMeshInstance.bounds.extents.z)
                    {
                        if (z > buildingPos.z - buildingClickableLayerMeshInstance.bounds.extents.z)
                        {
                            indexes.Add(i);
                        }
                    }
                }
            }
        }

        // indexes is in ascending order, so each removal shifts later trees down by one; temp
        // subtracts the removals done so far. For example, indexes 2 and 5 remove items 2 and then
        // 4.
        var temp = 0;
        for (int i = 0; i < indexes.Count; i++)
        {
            treePrototypes.RemoveAt(indexes[i] - temp);
            temp++;
        }
        terrain.terrainData.treeInstances = treePrototypes.ToArray();
        terrain.Flush();
    }

    /// <summary>
    /// Reads the layer weights of the single alphamap cell under a world position, indexed by
    /// layer.
    /// </summary>
    private float[] GetTextureMix(Vector3 WorldPos, Terrain terrain, TerrainData terrainData)
    {
        // calculate which splat map cell the worldPos falls within (ignoring y)
        int mapX = (int) (((WorldPos.x - terrain.transform.position.x) / terrainData.size.x) * terrainData.alphamapWidth);
        // The position is made local to the tile and scaled by the alphamap size; the cast
        // truncates toward zero.
        int mapZ = (int) (((WorldPos.z - terrain.transform.position.z) / terrainData.size.z) * terrainData.alphamapHeight);

        // get the splat data for this cell as a 1x1xN 3d array (where N = number of textures)
        float[,,] SplatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

        // extract the 3D array data to a 1D array:
        float[] cellMix = new float[SplatmapData.GetUpperBound(2) + 1];

        // GetUpperBound(2) + 1 equals the layer count, so cellMix has one weight per terrain
        // layer.
        for (int n = 0; n < cellMix.Length; n++)
        {
            cellMix[n] = SplatmapData[0, 0, n];
        }

        return cellMix;
    }
    
    /// <summary>
    /// Returns the layer with the largest weight at a position, cast to GroundTextureType. This
    /// relies on the enum values following the terrain layer order.
    /// </summary>
    public GroundTextureType GetMainTexture(Vector3 WorldPos)
    {
        Terrain terrain = terrainList[GetCurrentTerrain(WorldPos)];
        TerrainData terrainData = terrainDataList[GetCurrentTerrain(WorldPos)];
        GroundTextureType texture = GroundTextureType.Concrete;
        float[] mix = GetTextureMix(WorldPos, terrain, terrainData);

        float maxMix = 0;
        int maxIndex = 0;
        // loop through each mix value and find the maximum
        for (int n = 0; n < mix.Length; n++)
        {
            // The strict comparison keeps the lowest index on ties, and a cell with all weights at
            // 0 yields index 0.
            if (mix[n] > maxMix)
            {
                maxIndex = n;
                maxMix = mix[n];
            }
        }

        if (maxIndex != -1)
        {
            texture = (GroundTextureType) maxIndex;
        }

        return texture;
    }
    
    /// <summary>
    /// Returns 0 when no tile index is found; positions outside the world resolve to tile 0 through
    /// GetCurrentTerrain.
    /// </summary>
    public float SampleTerrainHeight(Vector3 objectPosition)
    {
        float height = 0f;
        int index =GetCurrentTerrain(objectPosition);
        if (index >= 0)
        {
            height = terrainList[index].SampleHeight(objectPosition);
        }

        return height;
    }

    /// <summary>
    /// Averages nine samples on a 3 × 3 grid spaced BTBUtilities.GridSpaceSize apart and centred on
    /// the position.
    /// </summary>
    public float SampleAverageTerrainHeight(Vector3 position)
    {
        var worldPositions = new Vector3[]
        {
            position,
            position + new Vector3(BTBUtilities.GridSpaceSize, 0, 0),
            position + new Vector3(BTBUtilities.GridSpaceSize, 0, BTBUtilities.GridSpaceSize),
            position + new Vector3(BTBUtilities.GridSpaceSize, 0, -BTBUtilities.GridSpaceSize),
            position + new Vector3(-BTBUtilities.GridSpaceSize, 0, 0),
            position + new Vector3(-BTBUtilities.GridSpaceSize, 0, BTBUtilities.GridSpaceSize),
            position + new Vector3(-BTBUtilities.GridSpaceSize, 0, -BTBUtilities.GridSpaceSize),
            position + new Vector3(0, 0, BTBUtilities.GridSpaceSize),
            position + new Vector3(0, 0, -BTBUtilities.GridSpaceSize)
        };
        float height = 0;
        for (var index = 0; index < worldPositions.Length; index++)
        {
            height += SampleTerrainHeight(worldPositions[index]);
        }
        
        return height / worldPositions.Length;
    }

    /// <summary>
    /// The mean of the footprint's sample positions; an empty footprint gives 0 / 0, which is NaN
    /// for floats.
    /// </summary>
    public float SampleAverageTerrainHeight(Footprint footprint)
    {
        float height = 0;
        Vector3[] worldPositions = footprint.GetWorldPositions();
        for (var index = 0; index < worldPositions.Length; index++)
        {
            height += SampleTerrainHeight(worldPositions[index]);
        }

        return height / worldPositions.Length;
    }

    /// <summary>
    /// Each sample is compared with the last sample that passed, not with the first, because height
    /// is replaced on every match. Zero or one sample returns true.
    /// </summary>
    public bool IsTerrainFlat(Footprint footprint, Vector3 origin, float errorMargin = 0.1f)
    {
        var worldPositions = footprint.GetWorldPositions(origin);
        float height = 0;
        float tempHeight = 0;
        for (int i = 0; i < worldPositions.Length; i++)
        {
            if (i == 0)
            {
                height = SampleTerrainHeight(worldPositions[i]);
            }
            else
            {
                tempHeight = SampleTerrainHeight(worldPositions[i]);
                // The first mismatch returns false right away, so later samples are never read.
                if (BTBUtilities.EqualsWithErrorMargin(height, tempHeight, errorMargin))
                {
                    height = tempHeight;
                }
                else
                {
                    return false;
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Uses the min and max world coordinates where you can build
    /// </summary>
    public static bool InsideCameraBounds(Vector3 position)
    {
        //z
        if(position.z < SceneReferenceController.SR.cameraController.cameraMovmentTemp.minWorldZRestriction)
        {
            // Comparisons are strict, so a coordinate exactly on a camera limit counts as inside.
            return false;
        }
        if (position.z > SceneReferenceController.SR.cameraController.cameraMovmentTemp.maxWorldZRestriction)
        {
            return false;
        }
        
        //x
        if(position.x < SceneReferenceController.SR.cameraController.cameraMovmentTemp.minWorldXRestriction)
        {
            return false;
        }
        if(position.x > SceneReferenceController.SR.cameraController.cameraMovmentTemp.maxWorldXRestriction)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// The whole box must lie within the camera limits on x and z; y is ignored.
    /// </summary>
    public static bool InsideCameraBounds(Bounds b)
    {
        if (b.min.x < SceneReferenceController.SR.cameraController.cameraMovmentTemp.minWorldXRestriction)
        {
            return false;
        }
        if (b.min.z < SceneReferenceController.SR.cameraController.cameraMovmentTemp.minWorldZRestriction)
        {
            return false;
        }
        if (b.max.x > SceneReferenceController.SR.cameraController.cameraMovmentTemp.maxWorldXRestriction)
        {
            return false;
        }
        if (b.max.z > SceneReferenceController.SR.cameraController.cameraMovmentTemp.maxWorldZRestriction)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// The world is 0–4096 on x and z with both ends included; y is not checked.
    /// </summary>
    public static bool InsideWorldBounds(Vector3 position)
    {
        if(position.z < 0)
        {
            return false;
        }
        if (position.z > 4096)
        {
            return false;
        }
        if(position.x < 0)
        {
            return false;
        }
        if(position.x > 4096)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Maps a position to the tile index using 1024-unit bands. The indices are grouped in 2 × 2
    /// blocks: for example, (1500, 2500) falls in x band 1 and z band 2, which gives tile 6.
    /// Positions outside the world log an error and return 0, and a coordinate of exactly 4096
    /// falls in the last band.
    /// </summary>
    public int GetCurrentTerrain(Vector3 objectPosition) //returns terrain index
    {
        int terrainIndex = 0;

        if (!InsideWorldBounds(objectPosition))
        {
            Debug.LogError($"OutsideOfWorldBounds Error: {nameof(TerrainUtilities)}.{nameof(GetCurrentTerrain)}(). Position is outside of the world bounds ({objectPosition})");
            return terrainIndex;
        }
        
        // Within each 2048-unit quadrant, the four tiles are numbered low-x/low-z, low-x/high-z,
        // high-x/low-z, high-x/high-z, so terrainList must be ordered the same way.
        if (objectPosition.x < 1024)
        {
            if (objectPosition.z < 1024)
            {
                terrainIndex = 0;
            }
            else if (objectPosition.z < 2048)
            {
                terrainIndex = 1;
            } 
            else if (objectPosition.z < 3072)
            {
                terrainIndex = 4;
            } 
            else
            {
                terrainIndex = 5;
            }    
        }
        else if (objectPosition.x < 2048)
        {
            if (objectPosition.z < 1024)
            {
                terrainIndex = 2;
            }
            else if (objectPosition.z < 2048)
            {
                terrainIndex = 3;
            }
            else if (objectPosition.z < 3072)
            {
                terrainIndex = 6;
            }
            else
            {
                terrainIndex = 7;
            }   
        }
        else if (objectPosition.x < 3072)
        {
            if (objectPosition.z < 1024)
            {
                terrainIndex = 8;
            }
            else if (objectPosition.z < 2048)
            {
                terrainIndex = 9;
            }
            else if (objectPosition.z < 3072)
            {
                terrainIndex = 12;  
            }
            else
            {
                terrainIndex = 13;
            }
        }
        else
        {
            if (objectPosition.z < 1024)
            {
                terrainIndex = 10;
            }
            else if (objectPosition.z < 2048)
            {
                terrainIndex = 11;
            }
            else if (objectPosition.z < 3072)
            {
                terrainIndex = 14;
            }
            else
            {
                terrainIndex = 15;
            }
        }
        
        return terrainIndex;
    }

    /// <summary>
    /// Returns the tile's horizontal centre at a fixed y value, or Vector3.zero after logging an
    /// error for an invalid index.
    /// </summary>
    public Vector3 GetCenterOfTerrain(int terrainIndex)
    {
        if (terrainIndex < 0 || terrainIndex >= terrainList.Count)
        {
            Debug.LogError("Invalid terrain index");
            return Vector3.zero;
        }
        var pos = terrainList[terrainIndex].GetPosition();
        float xWidth = terrainDataList[terrainIndex].size.x;
        float zWidth = terrainDataList[terrainIndex].size.z;

        return new Vector3(pos.x + (xWidth / 2), 88.46365f, (pos.z + (zWidth / 2)));
    }

    /// <summary>
    /// Searches a tile for its flattest cell: it reads half the heightmap in each direction,
    /// starting at sample (128, 128), and splits it into a 6 × 6 grid. The first cell with no steep
    /// samples wins; otherwise the cell with the fewest wins. It also fills heightTex with a
    /// greyscale preview that has black grid lines.
    /// </summary>
    public Vector3 GetPlateauInTerrain(int terrainIndex)
    {
        if (terrainIndex < 0 || terrainIndex >= terrainList.Count)
        {
            Debug.LogError("Invalid terrain index");
            return Vector3.zero;
        }

        int divisions = 6;
        // For example, a heightmapResolution of 1025 gives a block of 512 samples, so each grid
        // cell is 512 / 6 = 85 samples wide.
        int resolution = terrainDataList[terrainIndex].heightmapResolution / 2;
        int incrementSizes = resolution / divisions;
        checkedPositions = new float[divisions * divisions];
        heightTex = new(resolution, resolution);

        List<Color> colors = new(0);

        int xIndex = 0;
        int zIndex = 0;
        int index = 0;

        var tempHeights = terrainDataList[terrainIndex].GetHeights(128, 128, resolution, resolution);
        for (var z = 0; z < resolution; z++)
        {
            for (var x = 0; x < resolution; x++)
            {
                // One colour is added for every sample, so colors holds exactly resolution²
                // entries, which is the count SetPixels needs for heightTex.
                if (z % incrementSizes == 0 || x % incrementSizes == 0)
                {
                    colors.Add(Color.black);
                }
                else
                {
                    colors.Add(new Color(tempHeights[z, x], tempHeights[z, x], tempHeights[z, x]));
                }
            }
        }

        for (var x = 0; x < divisions; x++)
        {
            xIndex = x * incrementSizes;
            for (var z = 0; z < divisions; z++)
            {
                zIndex = z * incrementSizes;
                float sum = 0;
                // Each cell is judged against the sample at its centre rather than against an
                // average.
                float baseHeight = tempHeights[xIndex + incrementSizes / 2, zIndex + incrementSizes / 2];
                for (var xIndexOffset = xIndex; xIndexOffset < xIndex + incrementSizes; xIndexOffset++)
                {
                    for (var zIndexOffset = zIndex; zIndexOffset < zIndex + incrementSizes; zIndexOffset++)
                    {
                        // Counts samples that differ from the centre by at least 0.008 in
                        // normalized height; a count of 0 means the cell is flat within that
                        // tolerance.
                        if (Mathf.Abs(baseHeight - tempHeights[xIndexOffset, zIndexOffset]) >= 0.008f)
                        {
                            sum += 1;
                        }
                    }
                }

                checkedPositions[index] = sum;
                
                // The first flat cell returns at once, so later entries in checkedPositions keep
                // their default of 0.
                if (sum == 0)
                {
                    heightTex.SetPixels(colors.ToArray());
                    heightTex.Apply();
                    // Turns the flat index back into grid coordinates and scales them to world
                    // units: the step and the 128-sample offset are doubled, and half a step is
                    // added to reach the cell centre. For example, with a step of 85, index 7
                    // gives 1 × 170 + 85 + 256 = 511.
                    xIndex = index % divisions;
                    zIndex = Mathf.FloorToInt(index / divisions);
                    float xPos = xIndex * (incrementSizes * 2) + (incrementSizes + (128 * 2));
                    float zPos = zIndex * (incrementSizes * 2) + (incrementSizes + (128 * 2));
                    var vec3 = new Vector3(terrainList[terrainIndex].transform.position.x + xPos, 88.46365f,
                        terrainList[terrainIndex].transform.position.z + zPos);
                    Debug.Log("Index: " + index + ", xIndex: " + xIndex + ", yIndex: " + zIndex + ", sum = 0");
                    return vec3;
                }

                index++;
            }
        }

        // The fallback keeps the first cell with the lowest count, because the comparison is
        // strict.
        float smallestSum = 0;
        for (var i = 0; i < checkedPositions.Length; i++)
        {
            if (i == 0)
            {
                smallestSum = Mathf.Abs(checkedPositions[i]);
                index = i;
            }

            if (Mathf.Abs(checkedPositions[i]) < smallestSum)
            {
                smallestSum = Mathf.Abs(checkedPositions[i]);
                index = i;
            }
        }
        heightTex.SetPixels(colors.ToArray());
        heightTex.Apply();
        xIndex = index % divisions;
        zIndex = Mathf.FloorToInt(index / divisions);
        float x1Pos = xIndex * (incrementSizes * 2) + (incrementSizes + (128 * 2));
        float z1Pos = zIndex * (incrementSizes * 2) + (incrementSizes + (128 * 2));
        var vec31 = new Vector3(terrainList[terrainIndex].transform.position.x + x1Pos, 88.46365f,
            terrainList[terrainIndex].transform.position.z + z1Pos);
        Debug.Log("Index: " + index + ", xIndex: " + xIndex + ", yIndex: " + zIndex + ", sum = " + smallestSum);
        return vec31;
    }

    /// <summary>
    /// Returns the first tile's full heightmap, with all rows and columns; no radius is applied.
    /// </summary>
    public float[,] GetAllInRadius()
    {
        return terrainDataList[0].GetHeights(0, 0, terrainDataList[0].heightmapResolution, terrainDataList[0].heightmapResolution);
    }
}
