/*
 * Keeps sonar state: which sonar towers and beacons exist, and which points of interest,
 * resources, habitats and tumors have been scanned. A coroutine started by Initialise ticks once a
 * second and, while any beacon has enough power, advances a cooldown shared with listeners through
 * OnScanCooldownChange. When the cooldown reaches the interval, it triggers a scan on every
 * powered beacon. Upgrade values accumulate in counters. SaveData and LoadData turn the lists into
 * unique-ID lists and resolve them back through the prefab manager.
 */
using Gameframework.EasyObjectPooling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class SonarTowerManager : MonoBehaviour, ISaveable, IInitialise
{
    public PointOfInterestController pointOfInterestController;

    public List<BuildingModule> sonarBeacons;
    public List<BuildingModule> sonarTowers;

    /// <summary>
    /// Observable collections let other code react to items added here, including the items added
    /// during LoadData.
    /// </summary>
    public ObservableCollection<PointOfInterest> scannedPointsOfInterest = new ObservableCollection<PointOfInterest>();

    public TerrainGenerator3 terrainGenerator;
    public BiomeController biomeController;

    public ObservableCollection<Resource> scannedResources = new ObservableCollection<Resource>();
    public ObservableCollection<Habitat> scannedHabitats = new ObservableCollection<Habitat>();
    public ObservableCollection<AnomalyTumor> scannedTumors = new ObservableCollection<AnomalyTumor>();

    [HideInInspector] public bool pingedArea;
    public int MaxNumberOfScannedResources;

    public int unlockLevel = 0;
    /// <summary>
    /// Holds the total extra range from every call to UpgradeSonarTowers, and it is saved under the
    /// name scanRange.
    /// </summary>
    [HideInInspector] public int scanRangeIncrease = 0;

    public int numOfResourcesToScan = 3;

    public event EventHandler OnScanCooldownChange;
    private float currentScanCooldownTime = 0f;
    /// <summary>
    /// Counts whole one-second ticks of powered time toward scanIntervalInSeconds. Every assignment
    /// raises OnScanCooldownChange, including the reset to 0 after a scan.
    /// </summary>
    public float CurrentScanCooldownTime
    {
        get { return currentScanCooldownTime; }
        set
        {
            currentScanCooldownTime = value;
            OnScanCooldownChange?.Invoke(this, null);
        }
    }
    public float scanIntervalInSeconds;

    /// <summary>
    /// One cached WaitForSeconds is reused on every loop pass, so the coroutine does not allocate a
    /// new delay object each second.
    /// </summary>
    WaitForSeconds autoScanDelay = new WaitForSeconds(1);

    /// <summary>
    /// isLoaded is not read. The scan loop starts the same way for a new game and for a loaded one.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        StartCoroutine(AutoScanCheck());
    }

    #region Scanning
    /// <summary>
    /// Adds 1 to the cooldown each second, but only while at least one beacon has CurrentPower
    /// &gt;= RequiredPower. Without power the value holds rather than resetting. With
    /// scanIntervalInSeconds 5, the scan fires after five powered ticks, and the cooldown then goes
    /// back to 0.
    /// </summary>
    public IEnumerator AutoScanCheck()
    {
        while (true)
        {
            if (sonarBeacons.Exists(x => x.CurrentPower >= x.RequiredPower))
            {
                CurrentScanCooldownTime += 1;

                if (CurrentScanCooldownTime >= scanIntervalInSeconds)
                {
                    CurrentScanCooldownTime = 0;

                    // Re-checks power for each beacon, so only beacons powered at this moment
                    // scan, not every beacon in the list.
                    for (int i = 0; i < sonarBeacons.Count; i++)
                    {
                        if (sonarBeacons[i].CurrentPower >= sonarBeacons[i].RequiredPower)
                        {
                            sonarBeacons[i].sonarModule.InitiateSonarScan();
                        }
                    }
                }
            }

            yield return autoScanDelay;
        }
    }

    public void SonarDiscoverSpecificPOI(PointOfInterestTypes pointOfInterestType)
    {
        // Reads the scene-wide point-of-interest controller, not the pointOfInterestController
        // field, and takes only the first point of the requested type.
        var point = SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.Where(x => x.pointOfInterestType == pointOfInterestType).FirstOrDefault();

        if (point != null)
        {
            point.IsTaggedBySonar = true;
            // Each call adds the first match, even if that point is already in
            // scannedPointsOfInterest.
            scannedPointsOfInterest.Add(point);
        }
    }

    /// <summary>
    /// Returns the distance to the nearest beacon, truncated toward zero. For beacon distances 30
    /// and 12.7, the result is 12. With no beacons the loop never runs and the result is 0.
    /// </summary>
    public int GetDistanceFromSonarTower(Vector3 location)
    {
        float result = 0;
        float currentCheckDistance = float.PositiveInfinity;

        for (int i = 0; i < sonarBeacons.Count; i++)
        {
            var distance = Vector3.Distance(sonarBeacons[i].transform.position, location);

            if (distance < currentCheckDistance)
            {
                currentCheckDistance = distance;
                result = distance;
            }
        }

        return (int)result;
    }

    /// <summary>
    /// Effects stack across calls. Two calls with range 5 and items 1 give scanRangeIncrease +10
    /// and numOfResourcesToScan +2, and raise unlockLevel by 2.
    /// </summary>
    public void UpgradeSonarTowers(int additionalRange, int additionalScannedItems)
    {
        numOfResourcesToScan += additionalScannedItems;

        scanRangeIncrease += additionalRange;

        unlockLevel += 1;
    }

    #endregion

    #region Save & Load

    /// <summary>
    /// Entries that have no savableEntity are left out, so a reload can restore fewer items than
    /// were listed before saving.
    /// </summary>
    public object SaveData()
    {
        List<string> sonarTowersIDs = new List<string>();

        for (int i = 0; i < sonarTowers.Count; i++)
        {
            if (sonarTowers[i].savableEntity != null)
                sonarTowersIDs.Add(sonarTowers[i].savableEntity.uniqueId);
        }

        List<string> sonarBeaconIDs = new List<string>();

        for (int i = 0; i < sonarBeacons.Count; i++)
        {
            if (sonarBeacons[i].savableEntity != null)
                sonarBeaconIDs.Add(sonarBeacons[i].savableEntity.uniqueId);
        }

        List<string> scannedPointsOfInterestIDs = new List<string>();

        for (int i = 0; i < scannedPointsOfInterest.Count; i++)
        {
            if (scannedPointsOfInterest[i].savableEntity != null)
                scannedPointsOfInterestIDs.Add(scannedPointsOfInterest[i].savableEntity.uniqueID);
        }

        List<string> scannedResourcesIDs = new List<string>();

        for (int i = 0; i < scannedResources.Count; i++)
        {
            if (scannedResources[i].savableEntity != null)
                scannedResourcesIDs.Add(scannedResources[i].savableEntity.uniqueId);
        }

        List<string> scannedTumorIDs = new List<string>();

        for (int i = 0; i < scannedTumors.Count; i++)
        {
            if (scannedTumors[i].savableEntity != null)
                scannedTumorIDs.Add(scannedTumors[i].savableEntity.uniqueId);
        }

        List<string> scannedHabitats = new List<string>();

        for (int i = 0; i < this.scannedHabitats.Count; i++)
        {
            // Habitats are resolved through GetComponent<SavableEntity> instead of a savableEntity
            // field.
            scannedHabitats.Add(this.scannedHabitats[i].GetComponent<SavableEntity>().uniqueId);
        }

        return new SavableEntityData
        {
            sonarTowersIDs = sonarTowersIDs,
            sonarBeaconIDs = sonarBeaconIDs,
            scannedPointsOfInterestIDs = scannedPointsOfInterestIDs,
            scannedResourcesIDs = scannedResourcesIDs,
            scannedTumorIDs = scannedTumorIDs,
            scannedHabitats = scannedHabitats,
            unlockLevel = unlockLevel,
            scanRange = scanRangeIncrease,
            numOfResourcesToScan = numOfResourcesToScan,
            pingedArea = pingedArea
        };
    }

    /// <summary>
    /// Adds the resolved objects to whatever the lists already hold; nothing is cleared first. The
    /// cast requires the object built by SaveData.
    /// </summary>
    public void LoadData(object loadData)
    {
        var savableEntity = (SavableEntityData)loadData;

        for (int i = 0; i < savableEntity.sonarTowersIDs.Count; i++)
        {
            this.sonarTowers.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(savableEntity.sonarTowersIDs[i]));
        }

        for (int i = 0; i < savableEntity.sonarBeaconIDs.Count; i++)
        {
            this.sonarBeacons.Add(SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(savableEntity.sonarBeaconIDs[i]));
        }

        for (int i = 0; i < savableEntity.scannedPointsOfInterestIDs.Count; i++)
        {
            this.scannedPointsOfInterest.Add(SceneReferenceController.SR.prefabManager.GetUniquePointOfInterest(savableEntity.scannedPointsOfInterestIDs[i]));
        }

        for (int i = 0; i < savableEntity.scannedResourcesIDs.Count; i++)
        {
            this.scannedResources.Add(SceneReferenceController.SR.prefabManager.GetUniqueResource(savableEntity.scannedResourcesIDs[i]));
        }

        for (int i = 0; i < savableEntity.scannedHabitats.Count; i++)
        {
            this.scannedHabitats.Add(SceneReferenceController.SR.prefabManager.GetUniqueHabitat(savableEntity.scannedHabitats[i]));
        }

        // A null tumor ID list is accepted and skipped. The other ID lists are read without a null
        // check.
        if (savableEntity.scannedTumorIDs != null)
            for (int i = 0; i < savableEntity.scannedTumorIDs.Count; i++)
            {
                this.scannedTumors.Add(SceneReferenceController.SR.prefabManager.GetUniqueTumor(savableEntity.scannedTumorIDs[i]));
            }

        this.unlockLevel = savableEntity.unlockLevel;
        // The saved scanRange value restores the accumulated range increase, not a base range.
        this.scanRangeIncrease = savableEntity.scanRange;
        this.numOfResourcesToScan = savableEntity.numOfResourcesToScan;
        this.pingedArea = savableEntity.pingedArea;
    }

    [Serializable]
    public struct SavableEntityData
    {
        public List<string> sonarTowersIDs;
        public List<string> sonarBeaconIDs;
        public List<string> scannedPointsOfInterestIDs;
        public List<string> scannedResourcesIDs;
        public List<string> scannedTumorIDs;
        public List<string> scannedHabitats;
        public int unlockLevel;
        public int scanRange;
        public int numOfResourcesToScan;
        public bool pingedArea;
    }

    #endregion
}
