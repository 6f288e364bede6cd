/*
 * Point of interest in the world that reacts to being lit, to hover and to selection. It saves and
 * restores its own state. When lit or unlit, the onLit handler shows or hides visuals and adds the
 * point to the sonar tower's scanned list once. It can also mark the point completed, fire its
 * event and remove its icon. Hover and selection swap the visual objects between highlight layers.
 * Select locks the highlight so hover exit cannot clear it until Deselect. LoadData restores
 * transform, flags and snap points, then reapplies terrain changes and disables the object last if
 * it was saved disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;
using ItemUi;
using ItemUiDetails;
using PartsLicensing;

public class PointOfInterest : NonLivingObject, ISaveable
{
    [Header("Point Of Interest 3D")]
    public GameObject[] objectsToMoveOnPlacement;
    public Transform pointOfInterestLookAtTransform;

    [SerializeField] private GameObject[] pointOfInterestVisualObject;
    [SerializeField] private bool hideInDarkness;

    [Header("Point Of Interest Variables")]
    public PointOfInterestCategory pointOfInterestCategory;
    public PointOfInterestTypes pointOfInterestType;
    public string pointOfInterestUnknownNameKey;
    public string pointOfInterestUnknownDescriptionKey;
    [Tooltip("POI remains unknown until the expedition destination has been reached with an exploration sub.")]
    public bool pointOfInterestUnknown = false;
    [Tooltip("Upon POI completion should this POI be allowed to be kept active and returned to.")]
    public bool onCompleteKeepActive = false;
    public bool completeWhenLit;
    [Tooltip("Upon POI completion should this POI be completely destroyed.")]
    public bool onCompleteDestroyGameobject = false;
    [Tooltip("List of genomes that can be harvested from the trench.")]
    public List<AnimalDefinition> trenchGeneticMaterials;
    public bool cannotBeScanned;

    [HideInInspector] [System.NonSerialized] public bool poiCompleted;

    [Header("Save/Load")]
    public SavableEntity savableEntity;

    bool isDisabled;

    public override bool HideResourceTagOnLit => poiCompleted;

    #region UnityEvents
    internal override void Awake()
    {
        // The lit listener is added before the base Awake runs; OnDestroy removes it again.
        onLit.AddListener(OnPointOfInterestLit);
        base.Awake();
    }

    void OnDestroy()
    {
        onLit.RemoveListener(OnPointOfInterestLit);
    }
    #endregion

    void OnPointOfInterestLit(bool toggle)
    {
        // Visuals follow lit state only for points set to hide in darkness and not disabled.
        if (hideInDarkness && !isDisabled)
        {
            for (int i = 0; i < pointOfInterestVisualObject.Length; i++)
            {
                pointOfInterestVisualObject[i].SetActive(toggle);
            }
        }

        // The Contains check keeps the point from entering the scanned list twice. When unlit, a
        // point is added only while it is not completed.
        if (toggle && SceneReferenceController.SR.sonarTowerManager != null && !SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Contains(this))
        {
            IsTaggedBySonar = true;
            SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(this);
        }

        if (!toggle && SceneReferenceController.SR.sonarTowerManager != null && !SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Contains(this) && !poiCompleted)
        {
            IsTaggedBySonar = true;
            SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(this);
        }

        // This does not check toggle, so the first lit or unlit call on a completeWhenLit point
        // completes it. poiCompleted stops the event from firing again.
        if (!isDisabled && !poiCompleted && completeWhenLit)
        {
            poiCompleted = true;
            SceneReferenceController.SR.eventTriggerManager.TriggerPOIEvent(null, this, pointOfInterestType);
            RemoveIcon();
        }
    }

    public void RemoveIcon()
    {
        SceneReferenceController.SR.pointOfInterestController.RemovePointOfInterest(this);
    }

    public void DisablePoI()
    {
        isDisabled = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Random.Range over ints excludes 6, so r is 0 to 5. Index 0 is returned 4 times in 6, and
    /// indices 1 and 2 once each. The list needs at least three entries.
    /// </summary>
    public AnimalDefinition GetTrenchMaterial()
    {
        int r = Random.Range(0, 6);
        if (r <= 3)
        {
            return trenchGeneticMaterials[0];
        }
        else if (r == 4)
        {
            return trenchGeneticMaterials[1];
        }
        else
        {
            return trenchGeneticMaterials[2];
        }
    }

    #region ClickableObject

    /// <summary>
    /// Unknown points show their placeholder name key instead of the base name.
    /// </summary>
    public override string GetName()
    {
        if (pointOfInterestUnknown)
        {
            return pointOfInterestUnknownNameKey;
        }
        else
        {
            return base.GetName();
        }
    }

    public override string GetDescription()
    {
        if (pointOfInterestUnknown)
        {
            return pointOfInterestUnknownDescriptionKey;
        }
        else
        {
            return base.GetDescription();
        }
    }

    #endregion

    #region Clickable

    /// <summary>
    /// No change while the highlight is locked by Select, so hovering cannot clear a selected
    /// point's highlight.
    /// </summary>
    public override void HoverEnter()
    {
        if (!lockObjectHighlight)
        {
            for (int i = 0; i < pointOfInterestVisualObject.Length; i++)
            {
                pointOfInterestVisualObject[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
            }
        }

    }

    public override void HoverExit()
    {
        if (!lockObjectHighlight)
        {
            for (int i = 0; i < pointOfInterestVisualObject.Length; i++)
            {
                pointOfInterestVisualObject[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
            }
        }

    }

    /// <summary>
    /// Selection works only when lit. It highlights the visuals and opens main panel 2 with the
    /// point of interest updater. It records this as the clicked point and locks the highlight.
    /// </summary>
    public override void Select()
    {
        if (Lit)
        {
            for (int i = 0; i < pointOfInterestVisualObject.Length; i++)
            {
                pointOfInterestVisualObject[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
            }

            SceneReferenceController.SR.menuController.menuControllerClickableObject.SelectMainPanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.mainSelectionPanels[2]);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = new MenuControllerClickableObject.UpdatePanel(SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdatePointOfInterestUI);
            SceneReferenceController.SR.clickController.clickedPointOfInterest = this;
            lockObjectHighlight = true;
        }
    }

    /// <summary>
    /// Always clears the highlight and unlocks it, whether or not Select ran.
    /// </summary>
    public override void Deselect()
    {
        for (int i = 0; i < pointOfInterestVisualObject.Length; i++)
        {
            pointOfInterestVisualObject[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        }
        lockObjectHighlight = false;
    }

    #endregion

    #region ISaveable
    [System.Serializable]
    struct SaveEntityData
    {
        public SerializableVector3 position;
        public SerializableVector3 rotation;
        public PointOfInterestCategory pointOfInterestReturnType;

        public List<ResourceType> resourceRewardTypes;
        public List<int> resourceRewardAmounts;
        public SnapPoint.SavableData[] snapPoints;

        public bool trackedBySonarTower;
        public float distanceToSonarTower;

        public string controllableUnitUniqueID;
        public string poiUnknownKey;
        public bool lit;
        public bool isTaggedBySonarTower;
        public bool poiCompleted;
        public bool poiUnknown;
        public bool hasSnappedBuilding;

        public bool disabled;
    }

    /// <summary>
    /// Each snap point's cached save data is copied in order, so load must find the snap point
    /// objects in the same order.
    /// </summary>
    public object SaveData()
    {
        SnapPoint.SavableData[] snapPointData = new SnapPoint.SavableData[snapPointsObjects.Length];
        for (int i = 0; i < snapPointsObjects.Length; i++)
        {
            snapPointData[i] = snapPointsObjects[i].cachedSaveData;
        }

        var saveData = new SaveEntityData()
        {
            position = transform.position,
            rotation = transform.rotation.eulerAngles,
            pointOfInterestReturnType = pointOfInterestCategory,
            lit = Lit,
            isTaggedBySonarTower = IsTaggedBySonar,
            poiCompleted = poiCompleted,
            snapPoints = snapPointData,
            poiUnknown = pointOfInterestUnknown,
            poiUnknownKey = pointOfInterestUnknownNameKey,
            hasSnappedBuilding = hasSnappedBuilding,
            disabled = isDisabled
        };
        return saveData;
    }

    public void LoadData(object loadData)
    {
        SaveEntityData saveData = (SaveEntityData)loadData;

        transform.position = saveData.position;
        transform.rotation = Quaternion.Euler(saveData.rotation);
        pointOfInterestCategory = saveData.pointOfInterestReturnType;

        poiCompleted = saveData.poiCompleted;
        Lit = saveData.lit;
        IsTaggedBySonar = saveData.isTaggedBySonarTower;

        pointOfInterestUnknownNameKey = saveData.poiUnknownKey;
        pointOfInterestUnknown = saveData.poiUnknown;
        hasSnappedBuilding = saveData.hasSnappedBuilding;

        // A null saved array gives zero snap points. snapPointsObjects must have at least as many
        // entries as were saved, since both share the index.
        var snapPointsCount = saveData.snapPoints != null ? saveData.snapPoints.Length : 0;
        snapPoints = new SnapPoint.SavableData[snapPointsCount];
        for (int i = 0; i < snapPoints.Length; i++)
        {
            snapPoints[i] = saveData.snapPoints[i];
            snapPointsObjects[i].cachedSaveData = saveData.snapPoints[i];
        }
        // Trench holes are cut at the restored position and yaw, which is why this runs after the
        // transform is set.
        if (pointOfInterestType == PointOfInterestTypes.Trench)
        {
            SceneReferenceController.SR.terrainUtilities.CutTerrainHole(transform.position, transform.rotation.eulerAngles.y);
        }

        if (objectsToMoveOnPlacement != null)
        {
            for (int i = 0; i < objectsToMoveOnPlacement.Length; i++)
            {
                Vector3 posVar = objectsToMoveOnPlacement[i].transform.position;
                // Each object is dropped to the terrain height sampled under its current position.
                posVar.y = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(posVar);
                objectsToMoveOnPlacement[i].transform.position = posVar;
            }
        }

        // Disabling comes last, so every other restore step runs before the object is deactivated.
        if (saveData.disabled)
        {
            DisablePoI();
        }
    }
    #endregion
}
