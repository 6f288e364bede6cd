/*
 * Lets a tester raise terrain by clicking. A left click on the single large terrain, or a right
 * click on one of the chunk terrains, raycasts from the mouse and lifts a 25 by 25 block of
 * heightmap samples. On Start each chunk gets a runtime copy of its TerrainData, so the edits
 * change the copies and not the original assets. The mouse-up flags allow one edit per button
 * press. Chunk edits find their terrain through GetCurrentTerrain's fixed 4 by 4 grid of 1024-unit
 * cells.
 */
using System.Collections.Generic;
using Unity.Jobs;
using UnityEngine;

public class TerrainTester : MonoBehaviour
{
    public TerrainUtilities terrainUtilities;
    [HideInInspector]
    public Ray currentPrimaryRay;
    public LayerMask terrainLayerMask;
    private RaycastHit raycastHitTerrain;

    [Header("Camera GameObjects")]
    [SerializeField]
    private Camera mainCamera;


    public GameObject largeTerrainGameObject;
    public Terrain largeTerrain;
    public TerrainData largeTerrainData;


    public GameObject chunkTerrainGameObject;
    /// <summary>
    /// The three chunk lists are parallel and indexed by GetCurrentTerrain's result, so each needs
    /// 16 entries for every grid cell to be editable.
    /// </summary>
    public List<Terrain> terrainList;
    public List<TerrainData> terrainDataList;
    public List<TerrainCollider> terrainColliderList;

    private bool leftMouseUp = true;
    private bool rightMouseUp = true;

    // Start is called before the first frame update
    void Start()
    {
        InstancedTerrain();
    }

    /// <summary>
    /// Swaps each chunk's TerrainData for a copy and points the matching collider at that same
    /// copy, so collisions follow the edited heights. The copy is also recorded in terrainDataList,
    /// which is the list LateUpdate edits.
    /// </summary>
    public void InstancedTerrain()
    {
        for(int i = 0; i < terrainList.Count; i++)
        {
            TerrainData oldData = terrainList[i].terrainData;
            terrainList[i].terrainData = (TerrainData)UnityEngine.Object.Instantiate(terrainList[i].terrainData);
            terrainColliderList[i].terrainData = terrainList[i].terrainData;
            terrainDataList[i] = terrainList[i].terrainData;
			// The original data is unloaded only after the terrain, the collider and the list all
			// refer to the copy.
			Resources.UnloadAsset(oldData);
		}


    }

    // Update is called once per frame
    void LateUpdate()
    {
        currentPrimaryRay = mainCamera.ScreenPointToRay(Input.mousePosition);

        if (Input.GetMouseButton(0))
        {

            if (Physics.Raycast(currentPrimaryRay, out raycastHitTerrain, float.PositiveInfinity, terrainLayerMask))
            {
               // The large terrain is edited only while its GameObject is active in the hierarchy.
               if(largeTerrainGameObject.activeInHierarchy == true)
                { if(leftMouseUp == true)
                    {
                        Vector3 TerrainGenPos = raycastHitTerrain.point;
 

                        //Terrain Input Position to TerrainData Position
                        int x = ((int)TerrainGenPos.x / 2);
                        int z = ((int)TerrainGenPos.z / 2);

                        //Applies Height Vector

                        int sizeToPush = 25;

                        // Clamping to heightmapResolution minus 25 keeps the block inside the
                        // heightmap on the high side. With a resolution of 513, index 500 becomes
                        // 488, so samples 488 to 512 are read.
                        x = Mathf.Min(x, largeTerrainData.heightmapResolution - sizeToPush);
                        z = Mathf.Min(z, largeTerrainData.heightmapResolution - sizeToPush);
                        // GetHeights returns normalized 0 to 1 heights indexed [z, x], so adding 1
                        // raises each sample by the terrain's full height.
                        float[,] heightRing = largeTerrainData.GetHeights(x, z, sizeToPush, sizeToPush);
                        


                        for (int i = 0; i < sizeToPush; i++)
                        {
                            for (int j = 0; j < sizeToPush; j++)
                            {
                                // The block is square, so swapping the index order still covers
                                // every sample exactly once.
                                heightRing[j, i] += 1;


                            }
                        }

                        largeTerrainData.SetHeights(x, z, heightRing);
                        largeTerrainData.SyncHeightmap();
                        largeTerrain.Flush();


                        // Stays false until GetMouseButtonUp(0) re-arms it, so holding the button
                        // raises the terrain only once.
                        leftMouseUp = false;
                    }

                }
            }


        }

        if (Input.GetMouseButton(1))
        {
            if (Physics.Raycast(currentPrimaryRay, out raycastHitTerrain, float.PositiveInfinity, terrainLayerMask))
            {
                if(chunkTerrainGameObject.activeInHierarchy == true)
                {
                    if(rightMouseUp == true)
                    {
                        Vector3 TerrainGenPos = raycastHitTerrain.point;
                        int terrainIndex;
                      
                        
                        //PosChange Position to Chunk Positions

                        terrainIndex = GetCurrentTerrain(TerrainGenPos);

                        TerrainData currentTerrainDataToChange = terrainDataList[terrainIndex];

                       // Subtracting the chunk's position makes the hit local to that chunk. A hit
                       // at x 1500 on a chunk placed at x 1024 gives local x 476, which becomes
                       // heightmap index 238.
                       float xPos = TerrainGenPos.x - terrainList[terrainIndex].transform.position.x;
                       float zPos = TerrainGenPos.z - terrainList[terrainIndex].transform.position.z;


                        //Terrain Input Position to TerrainData Position
                        int x = ((int)xPos / 2);
                        int z = ((int)zPos / 2);

                        //Applies Height Vector

                        int sizeToPush = 25;
                        // Uses the same high-side clamp as the large terrain, based on this
                        // chunk's own resolution.
                        x = Mathf.Min(x, currentTerrainDataToChange.heightmapResolution - sizeToPush);
                        z = Mathf.Min(z, currentTerrainDataToChange.heightmapResolution - sizeToPush);
                        float[,] heightRing = currentTerrainDataToChange.GetHeights(x, z, sizeToPush, sizeToPush);

                        for (int i = 0; i < sizeToPush; i++)
                        {
                            for (int j = 0; j < sizeToPush; j++)
                            {
                                heightRing[j, i] += 1;


                            }
                        }

                       currentTerrainDataToChange.SetHeights(x, z, heightRing);
                       currentTerrainDataToChange.SyncHeightmap();
                        terrainList[terrainIndex].Flush();

                        rightMouseUp = false;
                    }


                }
            }
        }

        // The release checks run after both edit branches and re-arm each button for its next
        // press.
        if (Input.GetMouseButtonUp(0))
        {
            leftMouseUp = true;
        }
        if (Input.GetMouseButtonUp(1))
        {
            rightMouseUp = true;
        }
    }

    /// <summary>
    /// Maps a world position to a chunk index on a 4 by 4 grid of 1024-unit cells starting at the
    /// origin, numbered row by row: index equals 4 times the z row plus the x column. x 1500, z
    /// 2500 gives column 1 and row 2, so index 9. Negative positions fall into the first row or
    /// column, and positions at 3072 or beyond fall into the last, so the result is always 0 to 15.
    /// </summary>
    public int GetCurrentTerrain(Vector3 pos)
    {

        int curTerrainId = 0;

        if (pos.z < 1024)
        {
            if (pos.x < 1024)
            {
                curTerrainId = 0;
            }
            else if (pos.x < 2048)
            {
                curTerrainId = 1;
            }
            else if (pos.x < 3072)
            {
                curTerrainId = 2;
            }
            else
            {
                curTerrainId = 3;
            }
        }
        else if (pos.z < 2048)
        {
            if (pos.x < 1024)
            {
                curTerrainId = 4;
            }
            else if (pos.x < 2048)
            {
                curTerrainId = 5;
            }
            else if (pos.x < 3072)
            {
                curTerrainId = 6;
            }
            else
            {
                curTerrainId = 7;
            }

        }
        else if (pos.z < 3072)
        {
            if (pos.x < 1024)
            {
                curTerrainId = 8;
            }
            else if (pos.x < 2048)
            {
                curTerrainId = 9;
            }
            else if (pos.x < 3072)
            {
                curTerrainId = 10;
            }
            else
            {
                curTerrainId = 11;
            }
        }
        else
        {

            if (pos.x < 1024)
            {
                curTerrainId = 12;
            }
            else if (pos.x < 2048)
            {
                curTerrainId = 13;
            }
            else if (pos.x < 3072)
            {
                curTerrainId = 14;
            }
            else
            {
                curTerrainId = 15;
            }
        }

        return curTerrainId;
    }
}
