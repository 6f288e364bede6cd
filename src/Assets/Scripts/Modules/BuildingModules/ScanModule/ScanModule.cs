/*
 * Drives a sonar tower: it starts beacon placement, limits how many beacon slots are in use, and
 * runs a timed biome ping. LaunchSonarBeacon checks CanPlaceBeacon, registers this tower with the
 * object placement system and spawns a beacon prefab. A placed beacon then calls
 * IncreaseNumberOfSonarBeacons, which starts a once-per-second countdown that frees one slot every
 * launchBeaconCooldown seconds. BiomeScannerPing finds the nearest biome, plays the ping effect
 * for the particle system's duration and only then reports the scan to the biome controller. Of
 * the IBuildingFunctions hooks, only the pre-placement one acts here, where it sizes the
 * area-of-effect preview.
 */
using System.Collections;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public class ScanModule : MonoBehaviour, IBuildingFunctions
{
    [SerializeField] public BuildingModule buildingModule;
    /// <summary>
    /// Slots in use, compared against maxNumberOfSonarBeacons. IncreaseNumberOfSonarBeacons raises
    /// it and only the countdown coroutine lowers it.
    /// </summary>
    [HideInInspector] public int currentNumberOfSonarBeacons;
    [SerializeField] private GameObject sonarPingGO;
    public SonarScanType sonarScanType; //How is this sonar building scanning specifically?
    public float maxSonarBeaconLaunchRange = 300;
    public int maxNumberOfSonarBeacons = 3;
    public int launchBeaconCooldown = 60;

    /// <summary>
    /// Seconds left before one slot is freed. It is reset to launchBeaconCooldown on every new
    /// beacon and after each freed slot.
    /// </summary>
    private int currentBeaconCooldown;

    [HideInInspector]
    public int CurrentBeaconCooldown
    {
        get => currentBeaconCooldown;
        set => currentBeaconCooldown = value;
    }

    /// <summary>
    /// One cached one-second wait, reused by every countdown step.
    /// </summary>
    private WaitForSeconds secondDelay = new WaitForSeconds(1);
    /// <summary>
    /// Stays true for the whole ping, so repeated button presses during it are ignored.
    /// </summary>
    private bool isScanning;

    [SerializeField] private AudioSource sonarPingAudio;

    public event System.EventHandler<BuildingModule> OnCooldownChange;


    public void LaunchSonarBeacon(
        SonarScanType sonarBeaconScanType)
    {
        if (CanPlaceBeacon())
        {
            // Registers this tower as the one the next placed beacon belongs to, before the prefab
            // is spawned.
            SceneReferenceController.SR.objectPlacement.currentSelectedSonarTowerModule = this;
            sonarScanType = sonarBeaconScanType;

            if (sonarScanType == SonarScanType.Demolition)
            {
                // Demolition gets the demolition beacon prefab and every other scan type gets the
                // sonar beacon. First() throws if no prefab has the requested building type.
                SceneReferenceController.SR.objectPlacement.SpawnGameObject(SceneReferenceController.SR.prefabManager
                    .prefabManagerScriptableObject.buildings.Where(x =>
                        x.buildingModule.buildingType == BuildingTypesEnum.DemolitionBeacon).First().gameObject);
            }
            else
            {
                SceneReferenceController.SR.objectPlacement.SpawnGameObject(SceneReferenceController.SR.prefabManager
                    .prefabManagerScriptableObject.buildings.Where(x =>
                        x.buildingModule.buildingType == BuildingTypesEnum.SonarBeacon).First().gameObject);
            }

            return;
        }

        // Reached only when placement is refused, and the message names the check that failed.
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(CanPlaceBeaconMessage(),
            OutcomePanels.Invalid);
    }

    protected virtual BuildingTypesEnum GetBeaconType(SonarScanType scanType)
    {
        return BuildingTypesEnum.SonarBeacon;
    }

    public virtual bool CanPlaceBeacon()
    {
        // Both checks must pass. For example, with a max of 3 and 3 in use, even a fully
        // functional tower is refused.
        if (buildingModule.FullyFunctional && currentNumberOfSonarBeacons < maxNumberOfSonarBeacons)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public virtual string CanPlaceBeaconMessage()
    {
        if (!buildingModule.FullyFunctional)
        {
            return LocalizationManager.Localize("_AlertSonarTowerNotFullyFunctional");
        }

        if (currentNumberOfSonarBeacons >= maxNumberOfSonarBeacons)
        {
            return LocalizationManager.Localize("_AlertPlacementInvalidSonarCooldown");
        }

        // Empty exactly when both checks pass, which matches CanPlaceBeacon returning true.
        return "";
    }

    public void BiomeScannerPing(Transform buttonTransform)
    {
        if (isScanning) return;

        // The search radius is twice the launch range, which is 600 for the default 300. A
        // negative index means no biome was found, so the biome stays null.
        var nearestBiomeIndex =
            SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(transform.position,
                maxSonarBeaconLaunchRange * 2f, null);
        var nearestBiome = nearestBiomeIndex >= 0
            ? SceneReferenceController.SR.biomeController.generatedBiomes[nearestBiomeIndex]
            : null;

        var btn = buttonTransform.GetComponent<Button>();
        var particleSystem = sonarPingGO.GetComponent<ParticleSystem>();
        // The ping lasts as long as the particle system's configured duration.
        StartCoroutine(SonarPingCoroutine(particleSystem.main.duration, nearestBiome, btn));
    }

    public virtual void LaunchFlashBangs()
    {
    }

    private IEnumerator SonarPingCoroutine(float duration, Biome biome, Button btn)
    {
        isScanning = true;
        sonarPingGO.SetActive(true);
        btn.interactable = false;
        sonarPingAudio.Play();
        yield return new WaitForSeconds(duration);
        isScanning = false;
        sonarPingGO.SetActive(false);
        btn.interactable = true;

        // The biome is reported only after the effect ends. If none was found, the ping still
        // plays but nothing is reported.
        if (biome != null)
            SceneReferenceController.SR.biomeController.SonarScanPerformed(biome);
    }

    public void IncreaseNumberOfSonarBeacons()
    {
        // Every new beacon resets the countdown to full, so the next slot is freed
        // launchBeaconCooldown seconds after the latest launch.
        currentNumberOfSonarBeacons++;
        CurrentBeaconCooldown = launchBeaconCooldown;
        // The countdown starts only when the count goes from 0 to 1. While the count stays above
        // zero, the running coroutine reschedules itself, so only one runs at a time.
        if (currentNumberOfSonarBeacons == 1)
            StartCoroutine(DecreaseCurrentNumberOfSonarBeacons());
    }

    /// <summary>
    /// Example with a cooldown of 60: one beacon gives count 1 and 60 seconds. After 30 ticks a
    /// second beacon gives count 2 and resets to 60. Sixty ticks later the count is 1 and the
    /// cooldown resets to 60, and after another 60 the count is 0 and the chain stops.
    /// </summary>
    private IEnumerator DecreaseCurrentNumberOfSonarBeacons()
    {
        yield return secondDelay;

        CurrentBeaconCooldown--;

        if (CurrentBeaconCooldown == 0)
        {
            if (currentNumberOfSonarBeacons >= 1)
            {
                currentNumberOfSonarBeacons--;
                CurrentBeaconCooldown = launchBeaconCooldown;
            }
        }
        // Rescheduling stops at zero, so a later launch that returns the count to 1 starts a fresh
        // chain.
        if (currentNumberOfSonarBeacons > 0)
        {
            StartCoroutine(DecreaseCurrentNumberOfSonarBeacons());
        }
    }

    #region Implementation of IBuildingFunctions

    public void OnPrePlacement()
    {
        // The scale is a diameter, so a range of 300 gives 600 on each axis.
        float radiusOfView = maxSonarBeaconLaunchRange * 2f;
        buildingModule.objectAreaOfEffect.gameObject.transform.localScale =
            new Vector3(radiusOfView, radiusOfView, radiusOfView);
        buildingModule.objectAreaOfEffect.gameObject.SetActive(true);
    }

    public void OnCancelPrePlacement()
    {
    }

    public void OnPlacementComplete()
    {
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
        // The tower itself is always valid here. The beacon limits are enforced by the beacon's
        // own validity check.
        return new(true, "");
    }

    #endregion
}
