/*
 * On Start, marks the terrain grid squares under the footprint's plane collider bounds as
 * short-building squares in the invalid colour, through the scene-wide terrain grid handler.
 * cachedSaveData holds a serializable occupied flag.
 */
using UnityEngine;

public class SnapPoint : MonoBehaviour
{

    public SnapPoint.SavableData cachedSaveData;
    
    [System.Serializable]
    public class SavableData
    {
        /// <summary>
        /// The backing field is serialized, while code reads and writes the flag through Occupied.
        /// </summary>
        [SerializeField] private bool _occupied;
        
        public bool Occupied { get => _occupied; set => _occupied = value; }
    }
    
    public Renderer visibleMesh;

    public Footprint footprint;
    
    // Start is called before the first frame update
    void Start()
    {
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquares(this.gameObject, footprint.footprintPlaneMeshCollider.bounds, SceneReferenceController.SR.terrainUtilities.terrainGridHandler.invalidMainGridColour, SeekerTag.BuildingShort, false, 0, null, footprint);
    }
    
}
