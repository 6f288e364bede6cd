/*
 * Runs a placed sonar beacon. It gathers candidate targets while it is being placed, tags one of
 * them per scan, and removes itself once a scan finds nothing. OnPrePlacement subscribes one
 * GetInRange method to the matching area-of-effect event, so each event rebuilds that in-range
 * collection, while a coroutine pings louder the more it finds. OnPlacementComplete stops that
 * ping, takes a slot on the parent ScanModule and records how many targets were in range. Each
 * SonarScan moves the first eligible target into the sonar tower manager's scanned lists and grows
 * a visual ring. When a scan finds nothing, the beacon raises an alert and destroys its building.
 * SaveData and LoadData persist the lists as unique IDs and rebuild them through the prefab
 * manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class SonarModule : MonoBehaviour, ISaveable, IBuildingFunctions
{
    [HideInInspector]
    public ResourceManager resourceManager;
    [HideInInspector]
    public SonarTowerManager sonarTowerManager;
    [SerializeField] private BuildingModule sonarBeaconBuildingModule;
    [HideInInspector]
    public ScanModule parentSonarTowerModule;
    public int scanRange = 100;
    [HideInInspector, Header("Sonar Beacon Variables")] 
    public SonarScanType sonarScanType; //How is this sonar building scanning specifically?
    /// <summary>
    /// The number of targets in range at placement. It is not lowered as targets are tagged, so the
    /// final alert reports the original total.
    /// </summary>
    private int thisBeaconsFoundObjects;
    /// <summary>
    /// Controls the IncreaseRadius loop. It is saved and restored with the beacon.
    /// </summary>
    private bool increasing = true;
    [SerializeField] private bool isCoolingDown = false;
    [SerializeField] private float coolDownTime = 60f;
    private float coolDownTimeRemaining = 0f;
    [SerializeField, Header("Effects")] 
    private GameObject areaOfEffectCylinder;
    [SerializeField] private AreaOfEffectModule areaOfEffectModule;
    [SerializeField] private AudioSource sonarPingAudio;
    [SerializeField] private AudioSource sonarPrePlacementPingAudio;
    /// <summary>
    /// Static so that one value sets both the tick wait and the amount subtracted from
    /// coolDownTimeRemaining each tick.
    /// </summary>
    private static float checkSonarScanDelayTime = 1f;
    private WaitForSeconds checkSonarScanDelay = new WaitForSeconds(checkSonarScanDelayTime);
    /// <summary>
    /// The pause between ring growth steps.
    /// </summary>
    private WaitForSeconds increaseRadiusDelay = new WaitForSeconds(0.04f);
    /// <summary>
    /// The animator parameter hash is computed once and reused on every tick.
    /// </summary>
    private int isPoweredHash = Animator.StringToHash("isPowered");
    [Header("In Range Objects Lists")]
    public ObservableCollection<Resource> inRangeResources = new();
    public ObservableCollection<Habitat> inRangeHabitats = new();
    public ObservableCollection<PointOfInterest> inRangePOIs = new();
    public ObservableCollection<AnomalyTumor> InRangeTumors = new();

    [Header("Unity Actions")]
    private UnityAction<List<PointOfInterest>> checkPOIsAction;
    private UnityAction<List<Habitat>> checkHabitatsAction;
    private UnityAction<List<Resource>> checkResourcesAction;
    private UnityAction<List<AnomalyTumor>> checkTumorsAction;
    /// <summary>
    /// The pre-placement ping coroutine, which OnPlacementComplete stops.
    /// </summary>
    private Coroutine lastRoutine;

    public void Start()
    {
        // Starts the self-rescheduling tick that handles the cooldown and the animator.
        StartCoroutine(SonarTowerCoolDownTick());
    }

    /// <summary>
    /// Each call handles one tick, waits a second, then starts a fresh copy of itself, so it keeps
    /// running for as long as the object can run coroutines.
    /// </summary>
    private IEnumerator SonarTowerCoolDownTick()
    {
        if (isCoolingDown)
        {
            if (coolDownTimeRemaining > 0)
            {
                coolDownTimeRemaining -= checkSonarScanDelayTime;
            }
            else
            {
                // Once cooling ends, the remaining time is refilled to the full coolDownTime. For
                // example, with 60 remaining and cooling on, 60 ticks bring it to 0, and the 61st
                // tick clears the flag and sets 60 back.
                coolDownTimeRemaining = 0;
                isCoolingDown = false;
                coolDownTimeRemaining = coolDownTime;
            }
        }

        // This runs on every tick, whether or not the beacon is cooling, so the powered animation
        // follows power changes.
        UpdateAnimator();
        
        yield return checkSonarScanDelay;
        StartCoroutine(SonarTowerCoolDownTick());
    }

    public void InitiateSonarScan()
    {
        // The scan is skipped silently while the beacon building is not fully functional.
        if (sonarBeaconBuildingModule.FullyFunctional)
        {
            SonarScan();
        }
    }

    public void SonarScan()
    {
        // The first entry is the scan type in upper case, such as "ORE". A second entry, the count
        // found at placement, is added only when the beacon is spent.
        List<string> foundResourceStringList = new List<string>(2);
        bool foundResources = false;

        foundResourceStringList.Add(sonarScanType.ToString().ToUpper());

        // Fuel and Ore share the resource list. Biome and any other type leave foundResources
        // false and so reach the destroy branch.
        switch (sonarScanType)
        {
            case SonarScanType.Habitat:
                foundResources = CheckAndTagInRangeHabitats();
                break;
            case SonarScanType.PointOfInterest:
                foundResources = CheckAndTagInRangePointsOfInterest();
                break;
            case SonarScanType.Fuel:
                foundResources = CheckAndTagInRangeResources();
                break;
            case SonarScanType.Ore:
                foundResources = CheckAndTagInRangeResources();
                break;
            case SonarScanType.CreepTumor:
                foundResources = CheckAndTagInRangeTumors();
                break;
        }

        // Trace: a beacon placed with 3 ores in range tags one ore on each of its first three
        // scans, each returning true. The fourth scan finds the list empty, alerts with "ORE" and
        // "3", and destroys the beacon.
        if (!foundResources)
        {
            if (thisBeaconsFoundObjects > 0)
            {
                foundResourceStringList.Add(thisBeaconsFoundObjects.ToString());
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(foundResourceStringList,
                    OutcomePanels.Beacon);
            }
            else
            {
                // A beacon that had nothing in range at placement shows the invalid outcome
                // instead of a count.
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_UnableToFindResourceText",
                    OutcomePanels.Invalid);
            }

            // The beacon is deactivated first and then handed to the building manager for
            // destruction.
            sonarBeaconBuildingModule.ToggleActivity(false, false);
            SceneReferenceController.SR.buildingManager.DestroyBuilding(sonarBeaconBuildingModule, false);
        }

        // The ping audio and the ring run on every scan, including the one that destroys the
        // beacon.
        sonarTowerManager.pingedArea = true;
        sonarPingAudio.Play();
        StartCoroutine(IncreaseRadius());
    }



    /// <summary>
    /// The ring starts at 1 on x and z with height 70, and grows by 5 every 0.04 s until x reaches
    /// scanRange*2 plus the tower bonus. For example, with scanRange 100 and no bonus, 1+5n reaches
    /// 200 at n=40, about 1.6 s.
    /// </summary>
    private IEnumerator IncreaseRadius()
    {
        while (increasing)
        {
            if (!areaOfEffectCylinder.gameObject.activeSelf)
            {
                areaOfEffectCylinder.gameObject.SetActive(true);
                areaOfEffectCylinder.transform.localScale = new Vector3(1, 70, 1);
            }

            areaOfEffectCylinder.transform.localScale += new Vector3(5, 0, 5);

            if (areaOfEffectCylinder.transform.localScale.x >=
                scanRange * 2 +
                sonarTowerManager
                    .scanRangeIncrease) //We multiply by two since will see a sphere but we get the diameter with the local scale
            {
                areaOfEffectCylinder.gameObject.SetActive(false);
                // Clearing the flag ends the loop after this wait. The cylinder is then zeroed and
                // the flag set back, so the next scan can grow the ring again.
                increasing = false;
            }

            yield return increaseRadiusDelay;
        }

        areaOfEffectCylinder.transform.localScale = new Vector3(0, 0, 0);

        increasing = true;
    }

    public virtual void UpdateAnimator()
    {
        // isPowered is true only when current power meets or exceeds required power.
        if (sonarBeaconBuildingModule.CurrentPower >= sonarBeaconBuildingModule.RequiredPower)
        {
            sonarBeaconBuildingModule.childBuildingPrefab.animationController.SetBoolParam(isPoweredHash, true);
        }
        else
        {
            sonarBeaconBuildingModule.childBuildingPrefab.animationController.SetBoolParam(isPoweredHash, false);
        }
    }


    //Scanning Code
    private void GetInRangeResources(List<Resource> resources)
    {
        // The list is emptied from the end and then refilled, so each area-of-effect event
        // replaces it with the latest set.
        for (int i = inRangeResources.Count - 1; i >= 0; i--)
        {
            inRangeResources.Remove(inRangeResources[i]);
        }

        for (int i = 0; i < resources.Count; i++)
        {
            Resource currentResource = resources[i];
            
            // Skips resources that are already tagged, lit or discovered. Fuel keeps coal and oil,
            // Ore keeps the listed types, and any other scan type adds nothing.
            if (!currentResource.IsTaggedBySonar && !currentResource.Lit && !currentResource.isDiscovered)
            {
                if (sonarScanType == SonarScanType.Fuel)
                {
                    if (currentResource.resourceType == ResourceType.Coal ||
                        currentResource.resourceType == ResourceType.Oil)
                    {
                        inRangeResources.Add(currentResource);
                    }
                }
                else if (sonarScanType == SonarScanType.Ore)
                {
                    if (currentResource.resourceType == ResourceType.Aluminium
                        || currentResource.resourceType == ResourceType.QuartzGlass
                        || currentResource.resourceType == ResourceType.Concrete
                        || currentResource.resourceType == ResourceType.Iron
                        || currentResource.resourceType == ResourceType.Steel
                        || currentResource.resourceType == ResourceType.Copper
                        || currentResource.resourceType == ResourceType.Lead
                        || currentResource.resourceType == ResourceType.OxygenCollection
                        || currentResource.resourceType == ResourceType.HydroCurrent)
                    {
                        inRangeResources.Add(currentResource);
                    }
                }
            }
        }
    }
    
    private void GetInRangeTumors(List<AnomalyTumor> tumors)
    {
        // Returns before clearing for non-tumor beacons, so their tumor list is left untouched.
        if(sonarScanType != SonarScanType.CreepTumor) return;
        
        InRangeTumors.Clear();
        
        for (int i = 0; i < tumors.Count; i++)
        {
            AnomalyTumor currentTumor = tumors[i];
            
            // The same untagged, unlit and undiscovered filter as the resource list, with no type
            // filter.
            if (!currentTumor.IsTaggedBySonar && !currentTumor.Lit && !currentTumor.isDiscovered)
            {
                InRangeTumors.Add(currentTumor);
            }
        }
    }
    

    private void GetInRangeHabitats(List<Habitat> habitats)
    {
        for (int i = inRangeHabitats.Count - 1; i >= 0; i--)
        {
            inRangeHabitats.Remove(inRangeHabitats[i]);
        }

        for (int i = 0; i < habitats.Count; i++)
        {
            Habitat currentHabitat = habitats[i];
            
            // Habitats pass the same three-flag filter, with no type filter.
            if (!currentHabitat.IsTaggedBySonar && !currentHabitat.Lit && !currentHabitat.isDiscovered)
            {
                inRangeHabitats.Add(currentHabitat);
            }
        }
    }

    private void GetInRangePointsOfInterest(List<PointOfInterest> poi)
    {
        for (int i = inRangePOIs.Count - 1; i >= 0; i--)
        {
            inRangePOIs.Remove(inRangePOIs[i]);
        }

        for (int i = 0; i < poi.Count; i++)
        {
            PointOfInterest currentPOI = poi[i];
            
            // Points of interest are filtered by completion and cannotBeScanned instead of lit and
            // discovered.
            if (!currentPOI.IsTaggedBySonar && !currentPOI.poiCompleted && !currentPOI.cannotBeScanned)
            {
                inRangePOIs.Add(currentPOI);
            }
        }
    }

    /// <summary>
    /// Only the first entry is examined. If it is eligible, it is tagged, added to the manager's
    /// scanned list, removed, and true is returned. If it is not eligible, false is returned
    /// without looking further, which SonarScan treats as nothing found.
    /// </summary>
    private bool CheckAndTagInRangeResources()
    {
        if (inRangeResources.Count > 0)
        {
            if (inRangeResources[0].EligibleToBeAddedToSonarList)
            {
                inRangeResources[0].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedResources.Add(inRangeResources[0]);
                inRangeResources.RemoveAt(0);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Uses the same single-head rule as the resource version, but records into scannedTumors.
    /// </summary>
    private bool CheckAndTagInRangeTumors()
    {
        if (InRangeTumors.Count > 0)
        {
            if (InRangeTumors[0].EligibleToBeAddedToSonarList)
            {
                InRangeTumors[0].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedTumors.Add(InRangeTumors[0]);
                InRangeTumors.RemoveAt(0);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    private bool CheckAndTagInRangePointsOfInterest()
    {
        if (inRangePOIs.Count > 0)
        {
            // An unscannable head is dropped. If that empties the list, the scan found nothing.
            // Only one such entry is skipped per call.
            if (inRangePOIs[0].cannotBeScanned)
            {
                inRangePOIs.RemoveAt(0);

                if (inRangePOIs.Count < 1)
                {
                    return false;
                }
            }
                
            // Also refuses a point of interest already in the manager's scanned list, so it is
            // recorded only once even if several beacons hold it.
            if (!inRangePOIs[0].IsTaggedBySonar 
                && !inRangePOIs[0].poiCompleted
                && !SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Contains(inRangePOIs[0]))
            {
                inRangePOIs[0].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Add(inRangePOIs[0]);
                inRangePOIs.RemoveAt(0);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the same single-head rule as the resource version, but records into scannedHabitats.
    /// </summary>
    private bool CheckAndTagInRangeHabitats()
    {
        if (inRangeHabitats.Count > 0)
        {
            if (inRangeHabitats[0].EligibleToBeAddedToSonarList)
            {
                inRangeHabitats[0].IsTaggedBySonar = true;
                SceneReferenceController.SR.sonarTowerManager.scannedHabitats.Add(inRangeHabitats[0]);
                inRangeHabitats.RemoveAt(0);
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    #region Implementation of IBuildingFunctions

    /// <summary>
    /// Must run before placement so the area-of-effect events can fill the lists. Biome registers
    /// nothing, so its lists stay empty.
    /// </summary>
    public void OnPrePlacement()
    {
        switch (sonarScanType)
        {
            case SonarScanType.Biome:
                break;
            case SonarScanType.Habitat:
                checkHabitatsAction = GetInRangeHabitats;
                areaOfEffectModule.AOEHabitatEvent.BTBAddListener(checkHabitatsAction);
                lastRoutine = StartCoroutine(SonarPrePlacementAudio());
                break;
            case SonarScanType.PointOfInterest:
                checkPOIsAction = GetInRangePointsOfInterest;
                areaOfEffectModule.AOEPOIEvent.BTBAddListener(checkPOIsAction);
                lastRoutine = StartCoroutine(SonarPrePlacementAudio());
                break;
            case SonarScanType.Fuel:
                checkResourcesAction = GetInRangeResources;
                areaOfEffectModule.AOEResourceEvent.BTBAddListener(checkResourcesAction);
                lastRoutine = StartCoroutine(SonarPrePlacementAudio());
                break;
            case SonarScanType.Ore:
                checkResourcesAction = GetInRangeResources;
                areaOfEffectModule.AOEResourceEvent.BTBAddListener(checkResourcesAction);
                lastRoutine = StartCoroutine(SonarPrePlacementAudio());
                break;
            case SonarScanType.CreepTumor:
                checkTumorsAction = GetInRangeTumors;
                areaOfEffectModule.AOETumorEvent.BTBAddListener(checkTumorsAction);
                lastRoutine = StartCoroutine(SonarPrePlacementAudio());
                break;
        }
    }

    private IEnumerator SonarPrePlacementAudio()
    {
        while (true)
        {
            var totalFound = inRangeResources.Count() + inRangePOIs.Count() + inRangeHabitats.Count() +
                             InRangeTumors.Count();
            // Volume rises by 0.075 per target across all four lists, so 4 targets give 0.3. With
            // none found, the ping still plays, at zero volume.
            sonarPrePlacementPingAudio.volume = 0.075f * totalFound;
            sonarPrePlacementPingAudio.Play();
            yield return new WaitForSeconds(2f);
        }
    }

    public void OnCancelPrePlacement()
    {
    }

    public void OnPlacementComplete()
    {
        // Hides and zeroes the ring cylinder so it starts from nothing at the first scan.
        areaOfEffectCylinder.transform.localScale = new Vector3(0, 0, 0);
        areaOfEffectCylinder.gameObject.SetActive(false);
        
        if(lastRoutine != null)
            StopCoroutine(lastRoutine);
        
        sonarPrePlacementPingAudio.Stop();

        // Takes one slot on the parent tower, which starts its countdown if this is the first.
        parentSonarTowerModule.IncreaseNumberOfSonarBeacons();
        // Records the target count for this scan type at the moment of placement. Biome keeps its
        // previous value.
        switch (sonarScanType)
        {
            case SonarScanType.Fuel:
                thisBeaconsFoundObjects = inRangeResources.Count();
                break;
            case SonarScanType.Ore:
                thisBeaconsFoundObjects = inRangeResources.Count();
                break;
            case SonarScanType.PointOfInterest:
                thisBeaconsFoundObjects = inRangePOIs.Count();
                break;
            case SonarScanType.Habitat:
                thisBeaconsFoundObjects = inRangeHabitats.Count();
                break;
            case SonarScanType.CreepTumor:
                thisBeaconsFoundObjects = InRangeTumors.Count();
                break;
        }
    }

    public void OnConstructionComplete()
    {
    }

    public void OnFunctional()
    {
    }

    public void OnNonFunctional()
    {
    }

    public void OnSelect()
    {
    }

    public void OnDeselect()
    {
    }

    public void OnDestroyBuilding()
    {
        // Asks the menu to close the building panel tied to this beacon's building module.
        SceneReferenceController.SR.menuController.menuControllerClickableObject.CloseOpenBuildingPanel(
            sonarBeaconBuildingModule);
    }

    public void OnNoEnergy()
    {
    }

    public void OnNoOxygen()
    {
    }

    public void OnManualPowerToggle(bool toggle)
    {
    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {
    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
    }

    public ValidityResponse OnValidityCheck()
    {
        // Placement validity comes from the parent tower's slot and functional checks, so
        // parentSonarTowerModule must be set before this is called.
        string message = parentSonarTowerModule.CanPlaceBeaconMessage();
        return new(parentSonarTowerModule.CanPlaceBeacon(), message);
    }

    #endregion


    /// <summary>
    /// The saved snapshot stores the scan type enum as an int and each target list as unique IDs.
    /// </summary>
    [System.Serializable]
    public struct SavableEntityData
    {
        public bool increasing;
        public bool pingedArea;
        public int sonarScanType;
        public int thisBeaconFoundObjects;
        public float coolDownTime;
        public float coolDownTimeRemaining;
        public bool isCoolingDown;
        public List<string> inRangeResourceIDs;
        public List<string> inRangeHabitatIDs;
        public List<string> inRangePOIIDs;
        public List<string> inRangeTumorIDs;
    }

    public object SaveData()
    {
        // Only entries with a savable entity are written, so any others are absent after loading.
        var inRangeResourceIDs = new List<string>();

        for (int i = 0; i < inRangeResources.Count; i++)
        {
            if (inRangeResources[i].savableEntity != null)
                inRangeResourceIDs.Add(inRangeResources[i].savableEntity.uniqueId);
        }

        var inRangeHabitatIDs = new List<string>();

        for (int i = 0; i < inRangeHabitats.Count; i++)
        {
            // Habitats look up their savable entity with GetComponent instead of a field.
            if (inRangeHabitats[i].GetComponent<SavableEntity>() != null)
                inRangeHabitatIDs.Add(inRangeHabitats[i].GetComponent<SavableEntity>().uniqueId);
        }

        var inRangePOIIDs = new List<string>();

        for (int i = 0; i < inRangePOIs.Count; i++)
        {
            if (inRangePOIs[i].savableEntity != null)
                inRangePOIIDs.Add(inRangePOIs[i].savableEntity.uniqueId);
        }

        var inRangeTumorIDs = new List<string>();

        for (int i = 0; i < InRangeTumors.Count; i++)
        {
            if (InRangeTumors[i].savableEntity != null)
                inRangeTumorIDs.Add(InRangeTumors[i].savableEntity.uniqueId);
        }
        
        return new SavableEntityData()
        {
            increasing = this.increasing,
            sonarScanType = (int)this.sonarScanType,
            thisBeaconFoundObjects = this.thisBeaconsFoundObjects,
            coolDownTime = this.coolDownTime,
            coolDownTimeRemaining = this.coolDownTimeRemaining,
            isCoolingDown = this.isCoolingDown,
            inRangeResourceIDs = inRangeResourceIDs,
            inRangeHabitatIDs = inRangeHabitatIDs,
            inRangePOIIDs = inRangePOIIDs,
            inRangeTumorIDs = inRangeTumorIDs
        };
    }
    
    public void LoadData(object loadData)
    {
        // The cast throws if the object is not this struct. The hidden manager references are not
        // saved, so they are fetched again from the scene controller.
        var savableEntityData = (SavableEntityData)loadData;
        this.resourceManager = SceneReferenceController.SR.resourceManager;
        this.sonarTowerManager = SceneReferenceController.SR.sonarTowerManager;
        
        this.sonarScanType = (SonarScanType)savableEntityData.sonarScanType;
        this.increasing = savableEntityData.increasing;
        this.thisBeaconsFoundObjects = savableEntityData.thisBeaconFoundObjects;
        this.coolDownTime = savableEntityData.coolDownTime;
        this.coolDownTimeRemaining = savableEntityData.coolDownTimeRemaining;
        this.isCoolingDown = savableEntityData.isCoolingDown; 
        
        // Loaded IDs are appended to the existing collections after the prefab manager resolves
        // them.
        for (int i = 0; i < savableEntityData.inRangeResourceIDs.Count; i++)
        {
            this.inRangeResources.Add(SceneReferenceController.SR.prefabManager.GetUniqueResource(savableEntityData.inRangeResourceIDs[i]));
        }
        
        for (int i = 0; i < savableEntityData.inRangeHabitatIDs.Count; i++)
        {
            this.inRangeHabitats.Add(SceneReferenceController.SR.prefabManager.GetUniqueHabitat(savableEntityData.inRangeHabitatIDs[i]));
        }
        
        for (int i = 0; i < savableEntityData.inRangePOIIDs.Count; i++)
        {
            this.inRangePOIs.Add(SceneReferenceController.SR.prefabManager.GetUniquePointOfInterest(savableEntityData.inRangePOIIDs[i]));
        }
        
        // The tumor list is null-checked so data without it still loads. The other three lists are
        // read without a check.
        if (savableEntityData.inRangeTumorIDs != null)
            for (int i = 0; i < savableEntityData.inRangeTumorIDs.Count; i++)
            {
                this.InRangeTumors.Add(SceneReferenceController.SR.prefabManager.GetUniqueTumor(savableEntityData.inRangeTumorIDs[i]));
            }
        
        // The ring is hidden and zeroed so a reloaded beacon shows no leftover growth.
        this.areaOfEffectCylinder.transform.localScale = new Vector3(0, 0, 0);
        this.areaOfEffectCylinder.gameObject.SetActive(false);
    }
}
