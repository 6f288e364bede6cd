/*
 * Serializable settings for a tunnel junction: the prefab, its mesh and floor object, and
 * per-orientation rotation offset, scale and rotation entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TunnelJunctionPrefab
{
    [Serializable]
    public struct PrefabInfo
    {
        public string orientation;
        public float rotationOffset;
        public Vector3 newScale;
        public Vector3 newRotation;
    }
    
    public List<PrefabInfo> info;
    public GameObject prefab;
    public Mesh prefabMesh;
    public GameObject prefabFloor;
}
