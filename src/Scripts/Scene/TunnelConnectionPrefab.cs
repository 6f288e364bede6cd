/*
 * Handles highlighting, selection and material for one visible tunnel connection piece, and
 * forwards hover and selection events to the owning TunnelModule. Awake records the original
 * layers of the building volume collider and the floor prefab's children, so ToggleLayers can move
 * them to layer 0 and back. Update drops the selection highlight once ObjectPlacement selects a
 * different transform. SaveData stores the parent tunnel's unique ID and this piece's rotation.
 * LoadData resolves that parent, registers this piece in the parent's and the building manager's
 * lists, and reparents the piece under the parent's building assets.
 */
using System;
using PrimeTween;
using UnityEngine;

public class TunnelConnectionPrefab : MonoBehaviour, ISaveable
{
    [SerializeField] private MeshRenderer tunnelConnectionMeshRenderer;
    public MeshRenderer TunnelConnectionMeshRenderer
    {
        // When no renderer is serialized, each read falls back to the renderer on the mesh
        // filter's GameObject. The result is not stored back into the field.
        get
        {
            if (tunnelConnectionMeshRenderer == null)
            {
                return tunnelConnectionMeshFilter.GetComponent<MeshRenderer>();
            }
            return tunnelConnectionMeshRenderer;
        }
        set
        {
            tunnelConnectionMeshRenderer = value;
        }
    }
    public MeshFilter tunnelConnectionMeshFilter;
    [HideInInspector] public bool selected;
    [HideInInspector] public TunnelModule parentTunnelModule;
    public int directionIndex = 2;
    [HideInInspector] public MeshRenderer currentSplineMeshRenderer;
    public bool requiresValidation = true;
    public GameObject floorPrefab;
    public UnityEngine.UI.Text testText;
    public BuildingModule tunnelConnectionBuildingModule;
    private int cubeLayer;
    private int floorLayer;
    private GameObject[] childFloorObjects;

    void Awake()
    {
        // Awake must run before ToggleLayers(true), which restores the layers captured here.
        int count = 0;
        if (tunnelConnectionBuildingModule.buildingVolumeCollider != null) cubeLayer = tunnelConnectionBuildingModule.buildingVolumeCollider.gameObject.layer;
        // The array is sized from childCount and filled in child order. floorLayer ends up holding
        // the last child's layer, and that single value is later restored to every child; with no
        // children it stays 0.
        childFloorObjects = new GameObject[floorPrefab.transform.childCount];
        foreach (Transform child in floorPrefab.transform)
        {
            childFloorObjects[count] = child.gameObject;
            floorLayer = child.gameObject.layer;
            count++;
        }
    }

    void Update()
    {
        if (selected)
        {
            // Selection is cleared as soon as the placement system's selected transform is
            // anything other than this piece's building module.
            if(ObjectPlacement.selectedTransform != tunnelConnectionBuildingModule.transform)
            {
                selected = false;
                SelectionHighlight(false);
            }
        }
    }

    public void Highlight(bool on)
    {
        if (on)
        {
            TunnelConnectionMeshRenderer.gameObject.layer = ClickableObject.HIGHLIGHT_ON_TUNNEL_VISIBLE_LAYER;
            return;
        }
        TunnelConnectionMeshRenderer.gameObject.layer = ClickableObject.HIGHLIGHT_OFF_TUNNEL_VISIBLE_LAYER;
    }

    public void SelectionHighlight(bool on)
    {
        if (on)
        {
            TunnelConnectionMeshRenderer.gameObject.layer = ClickableObject.TUNNEL_SELECTION_LAYER;
            selected = true;
        }
        else
        {
            // Turning selection off leaves the piece on the hover-on layer, not the hover-off one.
            // This method does not clear selected; Update clears it before calling here.
            TunnelConnectionMeshRenderer.gameObject.layer = ClickableObject.HIGHLIGHT_ON_TUNNEL_VISIBLE_LAYER;
        }
    }

    public void HoverEnter()
    {
        if (parentTunnelModule)
        {
            parentTunnelModule.HoverEnter();
        }
    }

    public void HoverExit()
    {
        if (parentTunnelModule)
        {
            parentTunnelModule.HoverExit();
        }
    }

    public void OnSelect()
    {
        if (parentTunnelModule)
        {
            parentTunnelModule.OnSelect();
        }
    }

    public void OnDeselect()
    {
        if (parentTunnelModule)
        {
            parentTunnelModule.OnDeselect();
        }
    }

    public void OnDestroyBuilding()
    {
        // Only the single nearest light has its shadow map refreshed; when none is found, nothing
        // happens.
        LightModule lm = SceneReferenceController.SR.areaLightManager.FindNearestLight(
            new Vector3(transform.position.x, transform.position.y, transform.position.z));
        if (lm != null)
        {
            lm.UpdateShadowMap();
        }
    }

    public void ToggleLayers(bool on)
    {
        if (on)
        {
            if (tunnelConnectionBuildingModule.buildingVolumeCollider != null) tunnelConnectionBuildingModule.buildingVolumeCollider.gameObject.layer = cubeLayer;
            foreach (GameObject childFloor in childFloorObjects)
            {
                childFloor.layer = floorLayer;
            }
        }
        else
        {
            // Layer 0 is Unity's Default layer. The recorded layers come back only through
            // ToggleLayers(true).
            if (tunnelConnectionBuildingModule.buildingVolumeCollider != null) tunnelConnectionBuildingModule.buildingVolumeCollider.gameObject.layer = 0;
            foreach (GameObject childFloor in childFloorObjects)
            {
                childFloor.layer = 0;
            }
        }
    }

    public void SetMaterial(Material mat)
    {
        if (currentSplineMeshRenderer)
        {
            currentSplineMeshRenderer.material = mat;
        }
        // Renderer.materials returns a copy of the array, so the edited array must be assigned
        // back. Only slot 0 is replaced; other submesh materials stay as they are.
        Material[] mats = TunnelConnectionMeshRenderer.materials;
        mats[0] = mat;
        TunnelConnectionMeshRenderer.materials = mats;
    }

    public object SaveData()
    {
        SavableEntityData data = new SavableEntityData()
        {
            parentTunnelModuleUID = parentTunnelModule.buildingModule.savableEntity.uniqueID,
            tunnelPieceRotation = transform.rotation.eulerAngles
        };
        return data;
    }

    [Serializable]
    public struct SavableEntityData
    {
        public string parentTunnelModuleUID;
        public SerializableVector3 tunnelPieceRotation;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        // The resolved parent is used straight away, so it must already be registered with the
        // prefab manager when this runs.
        parentTunnelModule = SceneReferenceController.SR.prefabManager.GetUniqueTunnelModule(data.parentTunnelModuleUID);
        parentTunnelModule.tunnelConnectionPrefabs.Add(this);
        parentTunnelModule.tunnelConnectionBuildingModules.Add(tunnelConnectionBuildingModule);
        TunnelConnectionMeshRenderer.staticShadowCaster = true;
        SceneReferenceController.SR.buildingManager.tunnelConnectionPointModules.Add(tunnelConnectionBuildingModule);
        transform.rotation = Quaternion.Euler(data.tunnelPieceRotation);
        // SetParent keeps the world position and rotation by default, so the rotation restored
        // just above survives reparenting.
        transform.SetParent(parentTunnelModule.buildingModule.buildingAssets.transform);
    }

    public void RebuildConnections(LayerMask layerMask)
    {
        SceneReferenceController.SR.pathController.objectPlacement.tunnelBuilder.UpdateTunnelBasedOnConnections(tunnelConnectionBuildingModule);
    }
}
