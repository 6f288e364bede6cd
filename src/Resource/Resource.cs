/*
 * Scene resource deposit that tracks its remaining amount and mining timer, shows a lens overlay
 * and highlight layers, and keeps its entry in the sonar tower's scanned list in step with its lit
 * and tagged state. Lighting it through onLit shows its visuals, tags it and re-runs
 * CheckResourceStatusTag. Saving snapshots transform and state. Loading restores them, registers
 * the resource with the resource manager and then re-checks the tag.
 */
using UnityEngine;
using System;
using Steamworks;
using System.Collections.Generic;

[System.Serializable]
public class Resource : NonLivingObject, ISaveable
{
    public int resourceMineTime = 1;
    public int mineTimeRemaining = 1;
    [Header("Resource Type")]
    public ResourceType resourceType = new ResourceType();
    public int resourceID;
    public ResourceCapacity resourceCapacityExists;
    public bool isLargeResourceDeposit;
    public bool beingExtracted;

    [Header("Resource values")]
    public bool isInfiniteDeposit;
    public int resourceAmount;
    public int resourceMaxAmount;
    public int minDepositThreshold;
    public int maxDepositThreshold;
    /// <summary>
    /// Negative values are stored as 0, e.g. setting -5 leaves resourceAmount at 0. The change
    /// event fires only while the resource lens is active, so listeners see nothing from changes
    /// made with it off.
    /// </summary>
    public int ResourceAmount
    {
        get
        {
            return resourceAmount;
        }
        set
        {
            resourceAmount = value > 0 ? value : 0;

            if (SceneReferenceController.SR.lensController.resourceLensActive)
            {
                ResourceValueChangeEvent?.Invoke(this, value);
            }
        }
    }
    public enum ResourceRarities
    {
        Abundant,
        Common,
        Uncommon,
        Rare
    }

    [Header("Resource Details")]
    public ResourceRarities rarity;
    public int resourcePerTick;
    public ResourceCategory resourceCategory;
    public ParticleSystem resourceParticleSystem;

    [Header("Resource 3D")]
    [SerializeField]
    GameObject[] resourceVisualObjects;

    [Header("Resource Lens")]
    [SerializeField] private bool debug = false;
    [SerializeField] GameObject resourceLensGameObject;
    public MeshRenderer resourceLensRenderer;

    [Header("Oil")]
    public OilField oilField;

    [Header("Save/Load")]
    public SavableEntity savableEntity;

    /// <summary>
    /// The lens object is shown while either this flag or miningRelayActive is true.
    /// </summary>
    private bool lensActive = false;
    public bool LensActive
    {
        get 
        { 
            return lensActive; 
        }
        set 
        { 
            // The flag is stored even when there is no lens object.
            lensActive = value;
            if (resourceLensGameObject == null) return;

            if(debug) Debug.Log($"LensActive: {value} : {lensActive} : {miningRelayActive}");
            // With the lens turned off but the relay still on, the object stays visible.
            resourceLensGameObject.SetActive(lensActive || miningRelayActive);
        }
    }
    private bool miningRelayActive = false;
    public bool MiningRelayActive
    {
        get 
        { 
            return miningRelayActive; 
        }
        set 
        { 
            miningRelayActive = value;
            if (resourceLensGameObject == null) return;

            if (debug) Debug.Log($"MiningRelayActive: {value} : {lensActive} : {miningRelayActive}");
            resourceLensGameObject.SetActive(lensActive || miningRelayActive);
        }
    }
    /// <summary>
    /// True only when the resource is untagged, unlit and not already in scannedResources.
    /// </summary>
    public bool EligibleToBeAddedToSonarList
    {
        get
        {
            if (!IsTaggedBySonar &&
                !Lit &&
                !SceneReferenceController.SR.sonarTowerManager.scannedResources.Contains(this))
                return true;
            return false;
        }
    }

    //Event managing
    public event EventHandler<int> ResourceValueChangeEvent;

    internal override void Awake()
    {
        // Paired with the removal in OnDestroy, so a destroyed resource no longer receives lit
        // callbacks.
        onLit.AddListener(OnResourceLit);
        base.Awake();
    }

    private void OnDestroy()
    {
        onLit.RemoveListener(OnResourceLit);
    }

    private void OnResourceLit(bool toggle)
    {
        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].SetActive(toggle);
        }

        // Lighting tags the resource, but unlighting leaves the tag set.
        if (toggle) IsTaggedBySonar = true;
        CheckResourceStatusTag();
    }

    public override bool HideResourceTagOnLit
    {
        get
        {
            // True when there is no oil field, or when its well is placed. An unwelled oil field
            // therefore keeps its sonar tag after lighting.
            return (oilField == null || oilField.oilWellIsPlaced);
        }
    }

    /// <summary>
    /// Hidden resources are taken out of the scanned list. Otherwise a tagged resource is added,
    /// and the Contains check keeps it from being added twice. An untagged resource that is not
    /// hidden is left as it is.
    /// </summary>
    public void CheckResourceStatusTag()
    {
        if (SceneReferenceController.SR.sonarTowerManager == null)
            return;

        if (HideResourceTagOnLit)
        {
            if (SceneReferenceController.SR.sonarTowerManager.scannedResources.Contains(this))
            {
                SceneReferenceController.SR.sonarTowerManager.scannedResources.Remove(this);
            }
        }
        else
        {
            if (IsTaggedBySonar)
            {
                if (!SceneReferenceController.SR.sonarTowerManager.scannedResources.Contains(this))
                {
                    SceneReferenceController.SR.sonarTowerManager.scannedResources.Add(this);
                }
            }
        }
    }

    public override void HoverEnter()
    {
        // Unlit resources ignore hover, and a selected one stays highlighted because Select sets
        // lockObjectHighlight.
        if (!Lit) return;
        if (!lockObjectHighlight)
        {
            for (int i = 0; i < resourceVisualObjects.Length; i++)
            {
                resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
            }
        }
    }
    public override void HoverExit()
    {
        // An objective highlight keeps the highlight on even after the pointer leaves.
        if (objectiveObjectHighlight) return;
        if (!lockObjectHighlight)
        {
            for (int i = 0; i < resourceVisualObjects.Length; i++)
            {
                resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
            }
        }
    }
    public override void Select()
    {
        // The base selection runs even when the resource is unlit; only the highlight and lens
        // steps depend on Lit.
        base.Select();

        if (!Lit) return;

        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_ON_DEFAULT_LAYER;
        }
        lockObjectHighlight = true;

        // For fuel resources the fuel lens takes priority over the resource lens. The enum value
        // is passed as an int index.
        if (SceneReferenceController.SR.lensController.fuelLensActive && resourceCategory == ResourceCategory.Fuel)
        {
            SceneReferenceController.SR.lensController.SetFuelLens(((int)resourceType));
        }
        else if (SceneReferenceController.SR.lensController.resourceLensActive)
        {
            SceneReferenceController.SR.lensController.SetResourceLens(((int)resourceType));
        }
    }

    public override void Deselect()
    {
        base.Deselect();

        // With an objective highlight, the method returns before restoring layers or clearing
        // lockObjectHighlight.
        if (objectiveObjectHighlight) return;

        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        }
        lockObjectHighlight = false;
    }

    /// <summary>
    /// Unlike HoverEnter, this ignores Lit and lockObjectHighlight.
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
        if (objectiveObjectHighlight) return;

        for (int i = 0; i < resourceVisualObjects.Length; i++)
        {
            resourceVisualObjects[i].gameObject.layer = HIGHLIGHT_OFF_DEFAULT_LAYER;
        }
    }

    public object SaveData()
    {
        // Rotation is stored as Euler angles and rebuilt with Quaternion.Euler on load.
        SavableEntityData data = new ()
        {
            position = transform.position,
            rotation = transform.rotation.eulerAngles,

            resourceAmount = ResourceAmount,
            resourceAmountMax = resourceMaxAmount,
            mineTimeRemaining = mineTimeRemaining,
            isLit = Lit,
            isTaggedBySonarTower = IsTaggedBySonar,
            isDiscovered = isDiscovered,
            hasSnappedBuilding = hasSnappedBuilding
        };
        return data;
    }

    public void LoadData(object loadData)
    {
        SavableEntityData data = (SavableEntityData)loadData;
        transform.position = data.position;
        transform.rotation = Quaternion.Euler(data.rotation);

        // Assigning through the property clamps the value and may raise ResourceValueChangeEvent.
        ResourceAmount = data.resourceAmount;
        resourceMaxAmount = data.resourceAmountMax;
        mineTimeRemaining = data.mineTimeRemaining;
        Lit = data.isLit;
        IsTaggedBySonar = data.isTaggedBySonarTower;
        isDiscovered = data.isDiscovered;
        hasSnappedBuilding = data.hasSnappedBuilding;
        // Lit resources go into litResources, while every loaded resource joins resourceList.
        if (Lit)
            SceneReferenceController.SR.resourceManager.litResources.Add(this);
        SceneReferenceController.SR.resourceManager.resourceList.Add(this);
        // This runs last so it sees the loaded lit and tag state.
        CheckResourceStatusTag();
    }

    [Serializable]
    public struct SavableEntityData
    {
        public SerializableVector3 position;
        public SerializableVector3 rotation;
        public int resourceAmount;
        public int resourceAmountMax;
        public int mineTimeRemaining;
        public bool showResourceTag;
        public bool isLit;
        public bool isTaggedBySonarTower;
        public bool isDiscovered;
        public bool hasSnappedBuilding;
    }
}
