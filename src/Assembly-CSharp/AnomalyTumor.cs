/*
 * Represents a tumor on the map that registers with the tumor manager, stains the terrain beneath
 * it with decals, and reacts to being lit, hovered, selected or in beacon range by switching
 * layers or materials. Awake hooks OnTumorLit to onLit and picks a random mesh. Start registers
 * the tumor, waits one frame, then spawns one AnomalousDecal per nearby terrain. Lighting tags the
 * tumor by sonar, and CheckResourceStatusTag then adds it to the sonar tower manager's
 * scannedTumors list. DestroyTumor removes it from the sonar and exploration lists, fades its
 * decals and destroys the object. SaveData and LoadData round-trip its state through
 * SavableEntityData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AnomalyTumor : NonLivingObject, ISaveable
{
    /// <summary>
    /// Snapshot used by SaveData and LoadData; rotation is stored as Euler angles.
    /// </summary>
    [System.Serializable]
    public struct SavableEntityData
    {
        public SerializableVector3 position;
        public SerializableVector3 rotation;
        public bool isLit;
        public bool isTaggedBySonarTower;
        public bool isDiscovered;
        public bool hasSnappedBuilding;
        public int meshVariation;
    }

    public Sprite sprite;
    public Footprint footprint;

    [Header("Resource 3D")]
    [SerializeField] GameObject[] resourceVisualObjects;
    [SerializeField] public MeshFilter visualsMesh;
    [SerializeField] public Mesh[] meshVariations;
    [Header("Decal")]
    [SerializeField] public GameObject decalPrefab;

    [Header("Lens")]
    [SerializeField] public List<Renderer> visualObject;
    [SerializeField] public GameObject lensGameObject;
    [SerializeField] public MeshFilter lensMesh;
    [SerializeField] public MeshRenderer lensRenderer;
    [SerializeField] public Material defaultMat;
    [SerializeField] public Material highlightMat;

    [Header("Save/Load")]
    [SerializeField] public SavableEntity savableEntity;

    List<AnomalousDecal> decals = new List<AnomalousDecal>();

    /// <summary>
    /// Index into meshVariations, saved so that a reloaded tumor shows the same mesh.
    /// </summary>
    int meshVariation = 0;

    /// <summary>
    /// True only when the tumor is untagged, unlit and not already in scannedTumors.
    /// </summary>
    public bool EligibleToBeAddedToSonarList
    {
        get
        {
            if (IsTaggedBySonar == false && Lit == false && SceneReferenceController.SR.sonarTowerManager.scannedTumors.Contains(this) == false)
            {
                return true;
            }
            return false;
        }
    }

    internal override void Awake()
    {
        onLit.AddListener(OnTumorLit);
        base.Awake();
        // LoadData can later replace this random pick with the saved index via SetMeshVariation.
        SetMeshVariation(Random.Range(0, meshVariations.Length));
    }

    IEnumerator Start()
    {
        SceneReferenceController.SR.tumorManager.Register(this);
        yield return null;
        CreateAnomalousTerrain();
    }

    void CreateAnomalousTerrain()
    {
        // Collects the terrains within GetRange of the tumor. Every decal shares one random Y
        // rotation and the tumor's position, so the pieces placed on neighbouring terrains match.
        var terrains = SceneReferenceController.SR.terrainCameraCulling.GetCurrentTerrain(transform.position, GetRange());
        if (terrains == null || terrains.Count < 1)
        {
            Debug.LogError("Could not find terrain for AnomalyTumor, unable to apply decal");
            return;
        }
        var rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up);
        foreach (var terrain in terrains)
        {
            var decalGO = Instantiate(decalPrefab, transform.position, rotation);
            var decal = decalGO.GetComponent<AnomalousDecal>();
            decal.Setup(terrain);
            decals.Add(decal);
        }
    }

    public override void OnDestroy()
    {
        onLit.RemoveListener(OnTumorLit);
        SceneReferenceController.SR.tumorManager.Unregister(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Shows or hides the resource visuals to match the lit state. Lighting also sets
    /// IsTaggedBySonar, but unlighting leaves the tag in place, so CheckResourceStatusTag still
    /// keeps the tumor in scannedTumors.
    /// </summary>
    private void OnTumorLit(bool toggle)
    {
        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].SetActive(toggle);
        }

        //originally this was set if the parent object is associated with a resource or not
        //the assumption that if something has been lit as a tumors is that its an eligible resource
        //it will be handled through that

        if (toggle)
        {
            IsTaggedBySonar = true;
        }
        CheckResourceStatusTag();
    }

    /// <summary>
    /// An index at or beyond the array length falls back to a random one; for example, a saved 5
    /// with only 3 meshes. The visible mesh and the lens mesh always get the same variant.
    /// </summary>
    void SetMeshVariation(int index)
    {
        meshVariation = index;
        if (meshVariation >= meshVariations.Length)
        {
            meshVariation = Random.Range(0, meshVariations.Length);
        }
        visualsMesh.mesh = meshVariations[meshVariation];
        lensMesh.mesh = meshVariations[meshVariation];
        
    }

    public override bool HideResourceTagOnLit => false;

    /// <summary>
    /// Does nothing when there is no sonar tower manager; the Contains check keeps scannedTumors
    /// free of duplicates.
    /// </summary>
    public void CheckResourceStatusTag()
    {
        if (SceneReferenceController.SR.sonarTowerManager == null)
        {
            return;
        }

        if (IsTaggedBySonar == true && SceneReferenceController.SR.sonarTowerManager.scannedTumors.Contains(this) == false)
        {
            SceneReferenceController.SR.sonarTowerManager.scannedTumors.Add(this);
        }

    }

    /// <summary>
    /// Hover highlighting applies only to lit tumors and is skipped while a selection holds
    /// lockObjectHighlight.
    /// </summary>
    public override void HoverEnter()
    {
        if (Lit == false)
        {
            return;
        }

        if (lockObjectHighlight == false)
        {
            for (int i = 0; i < resourceVisualObjects.Length; i++)
            {
                resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
            }
        }
    }

    /// <summary>
    /// Leaves the highlight on while objectiveObjectHighlight is set or while a selection holds the
    /// lock.
    /// </summary>
    public override void HoverExit()
    {
        if (objectiveObjectHighlight == true)
        {
            return;
        }

        if (lockObjectHighlight == false)
        {
            for (int i = 0; i < resourceVisualObjects.Length; i++)
            {
                resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
            }
        }
    }

    /// <summary>
    /// Sets lockObjectHighlight so that HoverExit cannot clear the highlight before Deselect runs.
    /// </summary>
    public override void Select()
    {
        base.Select();

        if (Lit == false)
        {
            return;
        }

        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
        }
        lockObjectHighlight = true;
    }

    /// <summary>
    /// With an objective highlight active, this returns early and lockObjectHighlight also stays
    /// set.
    /// </summary>
    public override void Deselect()
    {
        base.Deselect();

        if (objectiveObjectHighlight == true)
        {
            return;
        }

        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        }

        lockObjectHighlight = false;
    }

    /// <summary>
    /// Unlike HoverEnter, this highlights regardless of the lit state or the lock.
    /// </summary>
    public void HighlightEnterObject()
    {
        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
        }
    }

    public void HighlightExitObject()
    {
        if (objectiveObjectHighlight == true)
        {
            return;
        }
        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        }
    }

    /// <summary>
    /// Swaps materials on the renderers in visualObject instead of changing layers; null entries
    /// are skipped.
    /// </summary>
    public void InRangeOfBeaconHighlight()
    {
        foreach (Renderer r in visualObject)
        {
            if (r != null)
            {
                r.material = highlightMat;
            }
        }
    }

    public void InRangeOfBeaconUnhighlight()
    {
        foreach (Renderer r in visualObject)
        {
            if (r != null)
            {
                r.material = defaultMat;
            }
        }
    }

    /// <summary>
    /// Stops DestroyTumor from running a second time, so the destroy effect and the decal fades
    /// happen only once.
    /// </summary>
    bool _isDestroyed = false;

    public void DestroyTumor()
    {
        if (_isDestroyed == true)
        {
            return;
        }
        _isDestroyed = true;

        SceneReferenceController.SR.tumorManager.SpawnDestroyEffect(this);

        if (SceneReferenceController.SR.sonarTowerManager.scannedTumors.Contains(this))
        {
            SceneReferenceController.SR.sonarTowerManager.scannedTumors.Remove(this);
        }

        SceneReferenceController.SR.explorationManager.expeditionObjects.Remove(GetComponent<ExpeditionObject>());
        // The decals were instantiated without a parent, so each one is told to fade on its own
        // rather than going away with the tumor.
        foreach (var decal in decals)
        {
            decal.Destroy();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Radius used for the terrain lookup when placing decals.
    /// </summary>
    public float GetRange()
    {
        return 95f;
    }

    #region Save/Load

    public object SaveData()
    {
        SavableEntityData savableEntityData = new SavableEntityData()
        {
            position = transform.position,
            rotation = transform.rotation.eulerAngles,
            isLit = Lit,
            isTaggedBySonarTower = IsTaggedBySonar,
            isDiscovered = isDiscovered,
            hasSnappedBuilding = hasSnappedBuilding,
            meshVariation = meshVariation
        };
        return savableEntityData;
    }

    public void LoadData(object loadData)
    {
        // The cast throws if loadData is not a SavableEntityData.
        SavableEntityData savableEntityData = (SavableEntityData)loadData;

        transform.position = savableEntityData.position;
        transform.rotation = Quaternion.Euler(savableEntityData.rotation);
        Lit = savableEntityData.isLit;
        IsTaggedBySonar = savableEntityData.isTaggedBySonarTower;
        isDiscovered = savableEntityData.isDiscovered;
        hasSnappedBuilding = savableEntityData.hasSnappedBuilding;
        // Routing the index through SetMeshVariation replaces an out-of-range value with a random
        // one; CheckResourceStatusTag then re-adds a tagged tumor to scannedTumors.
        SetMeshVariation(savableEntityData.meshVariation);
        CheckResourceStatusTag();
    }
    #endregion
}
