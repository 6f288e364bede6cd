/*
 * Turns authored tunnel connection templates, given in grid cells and one of eight directions,
 * into positioned TunnelConnection entries for a building module, then places a nav mesh link at
 * each one. SetTunnelConnectionPositions fits a grid of 8-unit cells to the module's footprint
 * collider and places each template relative to the centre of the grid's first cell. It then
 * pushes each point outward by the leftover footprint space plus half the tunnel volume's size.
 * The results replace buildingModule.tunnelConnections, and AddNavMeshLinks swaps out any previous
 * link objects for new ones facing each connection's direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class TunnelConnectionsBuilder : MonoBehaviour
{
    /// <summary>
    /// Count of whole grid cells along X; height counts cells along Z. Both are written by
    /// SetTunnelConnectionPositions.
    /// </summary>
    [SerializeField] private int width;
    [SerializeField] private int height;

    /// <summary>
    /// Templates: pos.x and pos.z are cell indices and pos.y is a level index, each multiplied by
    /// gridSpaceSize. dir picks one of eight directions, and offset and dirVector are authored
    /// adjustments.
    /// </summary>
    [SerializeField] private List<TunnelConnection> TunnelConnections;// 8 directions NSEW and diagonals
    public BuildingModule buildingModule;
    /// <summary>
    /// Its volume collider's size sets how far each connection point is pushed past the footprint
    /// edge.
    /// </summary>
    public BuildingModule tunnelObj;

    private List<TunnelConnection> TunnelOutput;

    /// <summary>
    /// Edge length of one cell, also used as the vertical step for template pos.y.
    /// </summary>
    private float gridSpaceSize = 8;
    
    public List<GameObject> navMeshLinkObjects;

    [SerializeField] private GameObject navMeshLinkPrefab;
    
    /// <summary>
    /// Readable from outside; only this class sets the cell counts.
    /// </summary>
    public int Width
    {
        get { return width; }
        private set { width = value; }
    }
    public int Height
    {
        get { return height; }
        private set { height = value; }
    }

    public void SetTunnelConnectionPositions()
    {
        // A new list is built on every call. The module's current list is cleared first and then
        // replaced by this one at the end.
        TunnelOutput = new List<TunnelConnection>();
        buildingModule.tunnelConnections.Clear();

        // If the volume collider is not a BoxCollider, the cast gives null and the size reads
        // below throw.
        BoxCollider tunnelCollider = tunnelObj.buildingVolumeCollider as BoxCollider;

        float fpWidth = buildingModule.buildingFootprintCollider.bounds.size.x;
        float fpLength = buildingModule.buildingFootprintCollider.bounds.size.z;
        // Rounds each footprint side down to whole cells. A 20-unit width gives 20 / 8 = 2.5,
        // truncated to 2 cells, so newWidth is 16 and spaceBetween is 4.
        int newWidth = (int)((int)(fpWidth / gridSpaceSize) * gridSpaceSize);
        int newHeight = (int)((int)(fpLength / gridSpaceSize) * gridSpaceSize);
        float spaceBetween = fpWidth - newWidth; //mesh.w
        float spaceBetween2 = fpLength - newHeight; //mesh.h
        
        // Tunnel box size along X, scaled by the local scales of the tunnel's volume collider
        // object and of its footprint collider object; parent scales are not included.
        float tcWidth = tunnelCollider.size.x * tunnelObj.buildingVolumeCollider.gameObject.transform.localScale.x * tunnelObj.buildingFootprintCollider.gameObject.transform.localScale.x;
        float tcLength = tunnelCollider.size.z * tunnelObj.buildingVolumeCollider.gameObject.transform.localScale.z * tunnelObj.buildingFootprintCollider.gameObject.transform.localScale.z;
        
        // Cell counts: newWidth 16 gives width 2.
        width = newWidth / (int)gridSpaceSize;
        height = newHeight / (int)gridSpaceSize;
        // Centre of the first cell, measured from the footprint centre. newWidth 16 gives -8 + 4 =
        // -4, so the two cells are centred at x = -4 and x = 4. newWidth is a multiple of 8, so
        // the integer halving is exact.
        Vector2 initialPosition = new Vector2(-(newWidth / 2) + gridSpaceSize / 2, -(newHeight / 2) + gridSpaceSize / 2);
        
        for (int i = 0; i < TunnelConnections.Count; i++)
        {
            Vector3 pos = Vector3.zero;
            Vector3 off = TunnelConnections[i].offset;
            Vector3 newDirVector = TunnelConnections[i].dirVector;

            bool overrideBlocking = TunnelConnections[i].overrideBlocking;
            bool overrideDiagonal = TunnelConnections[i].overrideDiagonal;
            
            // Only positive template coordinates move the point. Zero or negative values both stay
            // on the first cell, or at ground level for y. Example: pos.x 1 with initialPosition.x
            // -4 gives 4.
            if (TunnelConnections[i].pos.x > 0)
            {
                pos.x = initialPosition.x + Mathf.Abs(TunnelConnections[i].pos.x * gridSpaceSize);
            }
            else
            {
                pos.x = initialPosition.x;
            }

            if (TunnelConnections[i].pos.y > 0)
            {
                // Y has no corner offset, so level 1 gives 8 and level 2 gives 16.
                pos.y = Mathf.Abs(TunnelConnections[i].pos.y * gridSpaceSize);
            }
            else
            {
                pos.y = 0;
            }

            if (TunnelConnections[i].pos.z > 0)
            {
                pos.z = initialPosition.y + Mathf.Abs(TunnelConnections[i].pos.z * gridSpaceSize);
            }
            else
            {
                pos.z = initialPosition.y;
            }

            // Even dir values are the four sides and odd values the diagonals. A value outside 0
            // to 7 matches no case and adds no output entry.
            if (TunnelConnections[i].dir % 2 == 0)
            {
                switch (TunnelConnections[i].dir)
                {
                    case 0: //left
                        // The left point moves out half a cell, plus the leftover width, plus half
                        // the tunnel width. Example: cell at x -4 with spaceBetween 4 and tcWidth
                        // 8 gives off.x -8, so x = -4 - 4 - 8 = -16, before any authored offset.
                        off += new Vector3(-spaceBetween - tcWidth / 2, 0, 0);
                        Vector3 dirVector0 = new Vector3(-1, 0, 0);

                        // A non-zero authored dirVector replaces the default outward direction;
                        // the same rule holds in every case below.
                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector0 = newDirVector;
                        }
                        
                        // indexInList keeps the template's index so each output can be traced to
                        // its source. offset stores the authored offset plus the computed push.
                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x - gridSpaceSize / 2, pos.y, pos.z) + off), dirVector = (SerializableVector3)dirVector0, dir = 0, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal, octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                    case 2: //front
                        // Front is -Z, so it uses the leftover length and tunnel length instead of
                        // the width values.
                        off += new Vector3(0, 0, -spaceBetween2 - tcLength / 2);
                        Vector3 dirVector2 = new Vector3(0, 0, -1);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector2 = newDirVector;
                        }
                        
                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x, pos.y, pos.z - gridSpaceSize / 2) + off), dirVector = (SerializableVector3)dirVector2, dir = 2, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal , octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                    case 4: //right
                        // Mirror of the left case along +X.
                        off += new Vector3(spaceBetween + tcWidth / 2, 0, 0);
                        Vector3 dirVector4 = new Vector3(1, 0, 0);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector4 = newDirVector;
                        }
                        
                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x + gridSpaceSize / 2, pos.y, pos.z) + off), dirVector = (SerializableVector3)dirVector4, dir = 4, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal , octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                    case 6: //back
                        // Back is +Z, mirroring the front case.
                        off += new Vector3(0, 0, spaceBetween2 + tcLength / 2);
                        Vector3 dirVector6 = new Vector3(0, 0, 1);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector6 = newDirVector;
                        }

                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x, pos.y, pos.z + gridSpaceSize / 2) + off), dirVector = (SerializableVector3)dirVector6, dir = 6, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal , octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                }
            }
            else //odd is diagonal
            {
                // half2 = 8 · √2 / 4 ≈ 2.83 per axis. Moving 2.83 along both X and Z covers 4
                // units, half a cell, along the 45° diagonal.
                float half2 = (gridSpaceSize * (Mathf.Sqrt(2) / 4f));
                // With t at 0.5, diagonals push out by half the tunnel size on each axis, as the
                // side cases do.
                float t = 0.5f;
                switch (TunnelConnections[i].dir)
                {
                    case 1: //front left
                        // Front left pushes negative on both X and Z, combining the left and front
                        // pushes.
                        off += new Vector3(-spaceBetween - tcWidth * t, 0, -spaceBetween2 - tcLength * t);
                        Vector3 dirVector1 = new Vector3(-1, 0, -1);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector1 = newDirVector;
                        }

                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x - half2, pos.y, pos.z - half2) + off), dirVector = (SerializableVector3)dirVector1, dir = 1, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal , octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                    case 3: //front right
                        // Front right: +X, -Z.
                        off += new Vector3(spaceBetween + tcWidth * t, 0, -spaceBetween2 - tcLength * t);
                        Vector3 dirVector3 = new Vector3(1, 0, -1);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector3 = newDirVector;
                        }
                        
                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x + half2, pos.y, pos.z - half2) + off), dirVector = (SerializableVector3)dirVector3, dir = 3, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal , octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                    case 5: //back right
                        // Back right: +X, +Z.
                        off += new Vector3(spaceBetween + tcWidth * t, 0, spaceBetween2 + tcLength * t);
                        Vector3 dirVector5 = new Vector3(1, 0, 1);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector5 = newDirVector;
                        }

                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x + half2, pos.y, pos.z + half2) + off), dirVector = (SerializableVector3)dirVector5, dir = 5, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal , octagonConnectionType = TunnelConnections[i].octagonConnectionType});
                        break;
                    case 7: //back left
                        // Back left: -X, +Z.
                        off += new Vector3(-spaceBetween - tcWidth * t, 0, spaceBetween2 + tcLength * t);
                        Vector3 dirVector7 = new Vector3(-1, 0, 1);

                        if (!newDirVector.Equals(Vector3.zero))
                        {
                            dirVector7 = newDirVector;
                        }

                        TunnelOutput.Add(new TunnelConnection() { indexInList = i, pos = (SerializableVector3)(new Vector3(pos.x - half2, pos.y, pos.z + half2) + off), dirVector = (SerializableVector3)dirVector7, dir = 7, offset = (SerializableVector3)off, overrideBlocking = overrideBlocking, overrideDiagonal = overrideDiagonal, octagonConnectionType = TunnelConnections[i].octagonConnectionType });
                        break;
                }

            }
        }

        // The module now holds the same list that AddNavMeshLinks reads.
        buildingModule.tunnelConnections = TunnelOutput;

        AddNavMeshLinks(TunnelOutput);
    }


    /// <summary>
    /// Does nothing when no prefab is assigned, and in that case the old link objects stay in
    /// place.
    /// </summary>
    private void AddNavMeshLinks(List<TunnelConnection> tunnelConnections)
    {
        if (navMeshLinkPrefab != null)
        {
            if (navMeshLinkObjects != null && navMeshLinkObjects.Count > 0)
            {
                foreach (GameObject ob in navMeshLinkObjects)
                {
                    // DestroyImmediate removes the old links at once rather than at the end of the
                    // frame, and also works outside play mode.
                    DestroyImmediate(ob);
                }
            }

            // Starts a new list with one entry per created link, in the same order as the
            // connections.
            navMeshLinkObjects = new List<GameObject>(0);

            //Generate NavMesh Links at the tunnel endpoints
            for (int i = 0; i < tunnelConnections.Count; i++)
            {
                //Face towards direction
                float dir = Vector3.SignedAngle(Vector3.forward, tunnelConnections[i].dirVector, Vector3.up);
                
                // Parented under buildingAssets, so each connection's pos, computed in the
                // module's local grid space, is applied as a local position.
                GameObject linkOb = Instantiate(navMeshLinkPrefab, buildingModule.buildingAssets.transform);
                linkOb.transform.localPosition = tunnelConnections[i].pos;
                // The Y angle is the signed angle from +Z to dirVector around up: (1,0,0) gives
                // 90, (-1,0,0) gives -90 and (1,0,1) gives 45.
                linkOb.transform.rotation = Quaternion.Euler(linkOb.transform.rotation.x, dir, linkOb.transform.rotation.z);
                
                navMeshLinkObjects.Add(linkOb);
            }
        }
    }
    
}
