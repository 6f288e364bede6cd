/*
 * Tracks a submarine being serviced at this command building, runs a timed repair countdown that
 * releases the unit when it ends, and keeps an observable list of the non-hub buildings inside its
 * area of effect. During pre-placement it sizes the effect volume and subscribes to the area
 * module's building event, so each event rebuilds the in-range list. It also answers the
 * beacon-placement checks inherited from ScanModule. It saves only the safe exploration range, and
 * on destruction it removes its building from the repair and exploration managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Events;

public class SubmarineCommandModule : ScanModule, ISaveable, IBuildingFunctions
{
    public float repairTime;
    /// <summary>
    /// Unit currently being serviced. AssignSubmarine sets it; it is cleared by DeassignSubmarine,
    /// including when the repair countdown runs out.
    /// </summary>
    public ControllableUnit currentControllableUnit;
    public GameObject dockingPoint1;
    /// <summary>
    /// Scale applied to the area module's radius on every axis when the visible effect volume is
    /// sized.
    /// </summary>
    [SerializeField] private float aOEMultiplier = 2;

    [Header("Coroutine Properties")]
    public float repairRemainingTime;//Coroutine Variable
    public float repairCooldownTime;
    /// <summary>
    /// Handle to the first repair coroutine, kept so the finishing step can stop it and clear it.
    /// </summary>
    public IEnumerator repairCoroutine;

    public int safeExplorationRange = 500;

    /// <summary>
    /// A single cached wait shared by every repair step, so no new wait object is allocated per
    /// tick.
    /// </summary>
    public WaitForSeconds repairWaitforSeconds = new WaitForSeconds(BTBUtilities.coroutineTick);

    [Header("Unity Action")]
    private UnityAction<List<BuildingModule>> checkBuildingModulesAction;

    /// <summary>
    /// Observable, so anything watching sees each removal and each addition when the list is
    /// rebuilt.
    /// </summary>
    public ObservableCollection<BuildingModule> inRangeBuildingModules = new ObservableCollection<BuildingModule>();
    public void AssignSubmarine(ControllableUnit controllableUnit)
    {
        currentControllableUnit = controllableUnit;
    }
    public void DeassignSubmarine()
    {
        currentControllableUnit = null;
    }
    public void BeginRepair()
    {
        // Each call restarts the countdown from the full cooldown, whatever time was left before.
        repairCoroutine = RepairSubmarine();
        repairRemainingTime = repairCooldownTime;
        StartCoroutine(repairCoroutine);
    }
    IEnumerator RepairSubmarine()
    {
        // While time remains, a step waits one tick and then starts a fresh copy of this coroutine
        // instead of looping. For example, with a cooldown of 2 and a tick of 0.5, four steps run
        // before the else branch releases the unit.
        if (repairRemainingTime > 0)
        {
            repairRemainingTime -= BTBUtilities.coroutineTick;
            yield return repairWaitforSeconds;
            StartCoroutine(RepairSubmarine());
        }
        else
        {
            DeassignSubmarine();
            StopCoroutine(repairCoroutine);
            repairCoroutine = null;
            yield return null;
        }
    }

    public void GetInRangeBuildingModules(List<BuildingModule> BuildingModules)
    {
        // Removing one item at a time from the back, rather than clearing in one call, raises a
        // separate change notification for each removed module.
        for (var i = inRangeBuildingModules.Count - 1; i >= 0; i--)
        {
            inRangeBuildingModules.Remove(inRangeBuildingModules[i]);
        }

        for (int i = 0; i < BuildingModules.Count; i++)
        {
            // The central hub is never counted as an in-range building.
            if (BuildingModules[i].buildingType == BuildingTypesEnum.CentralHub)
            {
                continue;
            }
            inRangeBuildingModules.Add(BuildingModules[i]);
        }
    }
    public void SetAreaOfEffectSize()
    {
        // Each axis is the radius times the multiplier, so a radius of 10 with the default
        // multiplier of 2 gives a volume of (20, 20, 20).
        Vector3 areaOfEffectSize = new Vector3(buildingModule.areaOfEffectModule.radius * aOEMultiplier, buildingModule.areaOfEffectModule.radius * aOEMultiplier, buildingModule.areaOfEffectModule.radius * aOEMultiplier);
        buildingModule.UpdateAreaOfEffectSize(areaOfEffectSize);
    }
    public override string CanPlaceBeaconMessage()
    {
        // The functionality check comes first, so a non-functional building reports that message
        // even when the beacon limit has also been reached.
        if (!buildingModule.FullyFunctional)
        {
            return LocalizationManager.Localize("_SubCommandNotFullyFunctional");
        }
        if (currentNumberOfSonarBeacons >= maxNumberOfSonarBeacons)
        {
            return LocalizationManager.Localize("_AlertPlacementInvalidSubCommandCooldown");
        }

        // An empty string means a beacon may be placed.
        return "";
    }

    //returns the type of beacon to place
    protected override BuildingTypesEnum GetBeaconType(SonarScanType scanType)
    {
        // Only demolition scans produce demolition beacons; every other scan type gets a sonar
        // beacon.
        if (scanType == SonarScanType.Demolition)
        {
            return BuildingTypesEnum.DemolitionBeacon;
        }
        return BuildingTypesEnum.SonarBeacon;
    }

    /// <summary>
    /// Only the exploration range is saved. The assigned unit and any repair countdown are not.
    /// </summary>
    public object SaveData()
    {
        SavableEntityData savableEntityData = new SavableEntityData
        {
            safeExplorationRange = safeExplorationRange
        };
        return savableEntityData;
    }
    public void LoadData(object loadData)
    {
        SavableEntityData savableEntityData = (SavableEntityData)loadData;
        safeExplorationRange = savableEntityData.safeExplorationRange;
    }
    public void OnPrePlacement()
    {
        // The bool cast is Unity's existence check on the area module object.
        if ((bool)buildingModule.areaOfEffectModule)
        {
            SetAreaOfEffectSize();
            checkBuildingModulesAction = new UnityAction<List<BuildingModule>>(GetInRangeBuildingModules);
            // From here on, every area-of-effect building event replaces inRangeBuildingModules
            // with the event's list, minus the hub.
            buildingModule.areaOfEffectModule.AOEBuildingEvent.BTBAddListener(checkBuildingModulesAction);
        }
        buildingModule.objectAreaOfEffect.gameObject.SetActive(true);
    }
    public void OnPlacementComplete()
    {
        if ((bool)buildingModule.areaOfEffectModule)
        {
            checkBuildingModulesAction = new UnityAction<List<BuildingModule>>(GetInRangeBuildingModules);
            // Asks the area module to search its radius again now that the building has been
            // placed.
            buildingModule.areaOfEffectModule.FindAllInRadius();
        }
    }
    public void OnConstructionComplete()
    {
        // The hub variant skips resizing the effect volume at the end of construction.
        if (buildingModule.buildingType == BuildingTypesEnum.CentralHub)
        {
            return;
        }
        SetAreaOfEffectSize();
    }
    public void OnDestroyBuilding()
    {
        // The building is removed from both manager lists, so neither manager keeps using it after
        // destruction.
        SceneReferenceController.SR.buildingRepairManager.submarineCommandModules.Remove(buildingModule);
        SceneReferenceController.SR.explorationManager.submarineCommandModules.Remove(buildingModule);
    }
    [Serializable]
    public struct SavableEntityData
    {
        public int safeExplorationRange;
    }
}
