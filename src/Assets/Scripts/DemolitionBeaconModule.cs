/*
 * Runs a placeable beacon that, while being positioned, collects the tumors its area-of-effect
 * module reports, highlights the ones already revealed, and plays a ping that gets louder with
 * more tumors in range. Placing it charges ammo, clears the highlights, stops the ping loop and
 * registers it with its parent sonar tower. From then on the tumor set no longer changes, and
 * OnDetonate destroys that set and removes the building. OnPrePlacement must run first, because it
 * subscribes GetInRangeTumors to the area event and starts the audio loop that placement later
 * stops. The save keeps the detonated flag and the parent tower id, so an undetonated beacon
 * re-registers with its tower on load.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Events;

public class DemolitionBeaconModule : MonoBehaviour, IBuildingFunctions, ISaveable
{
    /// <summary>
    /// The validity check blocks placement while the ammo stockpile is below this value, and
    /// OnPlacementComplete then deducts it.
    /// </summary>
    public const int AmmoCost = 4;

    [SerializeField]
    private BuildingModule buildingModule;

    [SerializeField]
    private AudioSource sonarPrePlacementPingAudio;

    [SerializeField]
    private AreaOfEffectModule areaOfEffectModule;

    [SerializeField]
    private GameObject areaOfEffectCylinder;

    [HideInInspector]
    public DefensiveTowerModule parentSonarTowerModule;

    public List<DemolitionBeaconBomb> bombs;

    float deployTime = 0.5f;

    bool _isPlaced = false;

    Vector3 deployPosition;
    Vector3 deployDirection;
    float deployRadius;

    /// <summary>
    /// This set is filled only before placement. Once _isPlaced is true, GetInRangeTumors ignores
    /// new lists, so the set stays the tumors in range at the spot where the beacon was placed, and
    /// OnDetonate destroys exactly these.
    /// </summary>
    public ObservableCollection<AnomalyTumor> InRangeTumors = new ObservableCollection<AnomalyTumor>();

    private bool bombsDetonated = false;

    private UnityAction<List<AnomalyTumor>> checkTumorsAction;

    private Coroutine lastRoutine;

    public void OnDetonate()
    {
        // This guard makes repeat calls do nothing. The flag is saved, so a loaded beacon that has
        // already detonated also ignores further calls.
        if (bombsDetonated) { return; }

        bombsDetonated = true;

        foreach (AnomalyTumor tumor in InRangeTumors)
        {
            tumor.DestroyTumor();
        }

        SceneReferenceController.SR.buildingManager.DestroyBuilding(this.buildingModule, false);
    }

    public void OnPrePlacement()
    {
        checkTumorsAction = GetInRangeTumors;
        this.areaOfEffectModule.AOETumorEvent.BTBAddListener(checkTumorsAction);
        // The handle is kept so OnPlacementComplete can stop this endless loop.
        lastRoutine = StartCoroutine(SonarPrePlacementAudio());
    }

    IEnumerator SonarPrePlacementAudio()
    {
        while (true)
        {
            int inRange = InRangeTumors.Count();

            // Volume grows linearly with the count, so no tumors gives silence and 4 tumors give
            // 0.3. It is recomputed on each ping, every 2 seconds.
            sonarPrePlacementPingAudio.volume = 0.075f * inRange;
            sonarPrePlacementPingAudio.Play();
            yield return new WaitForSeconds(2f);
        }
    }

    private void GetInRangeTumors(List<AnomalyTumor> tumors)
    {
        // After placement, incoming lists are ignored so the set that will be detonated stays
        // fixed.
        if (_isPlaced) { return; }

        // The old set is unhighlighted before it is replaced; otherwise tumors that left the
        // radius would stay highlighted.
        foreach (AnomalyTumor tumor in InRangeTumors)
        {
            tumor.InRangeOfBeaconUnhighlight();
        }

        InRangeTumors.Clear();

        for (int i = 0; i < tumors.Count; i++)
        {
            InRangeTumors.Add(tumors[i]);

            // Every reported tumor is collected, but only those already lit, tagged by sonar,
            // discovered or in the sonar tower manager's scanned list are highlighted, so
            // unrevealed tumors stay unmarked.
            if (tumors[i].Lit || tumors[i].IsTaggedBySonar || tumors[i].isDiscovered || SceneReferenceController.SR.sonarTowerManager.scannedTumors.Contains(tumors[i]))
            {
                tumors[i].InRangeOfBeaconHighlight();
            }
        }
    }

    public void OnCancelPrePlacement()
    {
        foreach (AnomalyTumor tumor in InRangeTumors)
        {
            tumor.InRangeOfBeaconUnhighlight();
        }

        InRangeTumors.Clear();
    }

    public void OnPlacementComplete()
    {
        // A negative amount deducts the ammo; OnValidityCheck has already required at least
        // AmmoCost in stock.
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-AmmoCost, (int)ResourceEnum.Ammo);

        _isPlaced = true;

        foreach (AnomalyTumor tumor in InRangeTumors)
        {
            tumor.InRangeOfBeaconUnhighlight();
        }

        // The radius preview is hidden by zero scale and deactivation.
        areaOfEffectCylinder.transform.localScale = new Vector3(0, 0, 0);
        areaOfEffectCylinder.gameObject.SetActive(false);

        if (lastRoutine != null)
        {
            StopCoroutine(lastRoutine);
        }
        sonarPrePlacementPingAudio.Stop();

        // A beacon without a parent tower still finishes placement, but it is not registered
        // anywhere.
        if (parentSonarTowerModule == null) { return; }
        parentSonarTowerModule.PlaceDemoBeacon(this, this.transform.position);
    }

    [System.Serializable]
    private struct SaveEntityData
    {
        public bool bombsDetonated;
        public string parentId;
    }

    public void OnConstructionComplete()
    { }

    public void OnFunctional()
    { }

    public void OnNonFunctional()
    { }

    public void OnSelect()
    { }

    public void OnDeselect()
    { }

    public void OnDestroyBuilding()
    { }

    public void OnNoEnergy()
    { }

    public void OnNoOxygen()
    { }

    public void OnManualPowerToggle(bool toggle)
    { }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    { }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    { }

    public ValidityResponse OnValidityCheck()
    {
        if (SceneReferenceController.SR.resourceController.allResources[(int)ResourceEnum.Ammo] < AmmoCost)
        {
            return new ValidityResponse(false, Assets.SimpleLocalization.LocalizationManager.Localize("_MoreAmmoRequired"));
        }

        // Once ammo is sufficient, the radius search is refreshed, and the parent tower decides
        // validity with an empty message.
        this.areaOfEffectModule.FindAllInRadius();


        return new ValidityResponse(
            parentSonarTowerModule.CanPlaceBeacon(),
           "");
    }

    public object SaveData()
    {
        DemolitionBeaconModule.SaveEntityData savableData = new DemolitionBeaconModule.SaveEntityData
        {
            bombsDetonated = bombsDetonated,
            parentId = parentSonarTowerModule != null ? parentSonarTowerModule.buildingModule.savableEntity.uniqueID : string.Empty
        };

        return savableData;
    }

    public void LoadData(object loadData)
    {
        DemolitionBeaconModule.SaveEntityData savableData = (DemolitionBeaconModule.SaveEntityData)loadData;

        bombsDetonated = savableData.bombsDetonated;

        // Only undetonated beacons relink to a tower; a detonated one loads with no parent.
        if (!bombsDetonated)
        {
            BuildingModule parent = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(savableData.parentId);

            // If the saved parent cannot be found, or it has no defensive tower module, the beacon
            // stays unlinked.
            if (parent == null) { return; }

            parentSonarTowerModule = parent.defensiveTowerModule;

            if (parentSonarTowerModule == null) { return; }

            parentSonarTowerModule.PlaceDemoBeacon(this, this.transform.position);
        }
    }
}
