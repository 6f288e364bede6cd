/*
 * Runs a defensive tower that fires a volley of torpedoes around a demolition beacon target or
 * launches flash bangs, then enforces a shared 15-second cooldown. Each volley is a timed
 * coroutine: a loading sound, door and torpedo tweens, a staggered launch, and a reload delay that
 * ends with the doors closing. Door poses are captured in OnEnable, and the tweens reuse them.
 * Flash bangs need an unlock and ammo; the ammo is taken up front and refunded if the tower stops
 * working before launch. Both actions start StartCooldown, which drives onCooldown and the
 * cooldown fraction used by the placement checks.
 */
using System.Collections;
using System.Collections.Generic;
using PrimeTween;
using UnityEngine;

public class DefensiveTowerModule : ScanModule, IBuildingFunctions
{
    [SerializeField]
    private GameObject TorpedoPrefab;
    [SerializeField]
    private GameObject FlashBangPrefab;
    /// <summary>
    /// These are torpedo spawn points, one torpedo each. OpenDoors reads
    /// deployTransformsFirePosition by torpedo index, so that list needs at least as many entries
    /// as this one.
    /// </summary>
    [SerializeField]
    private List<Transform> deployTransforms;
    [SerializeField]
    private List<Transform> deployTransformsFirePosition;
    [SerializeField]
    private AudioSource loadingSFX;
    [SerializeField]
    private AudioSource reloadSFX;
    [SerializeField]
    private AudioSource fireSFX;    
    [SerializeField]
    private List<Transform> doors;
    /// <summary>
    /// Paired with doors by index. OnEnable reads one entry per door.
    /// </summary>
    [SerializeField]
    private List<Transform> doorOpenRotations;
    private const int FlashBangAmmoCost = 1;
    private const int AmmoResourceId = 21;

    /// <summary>
    /// The closed poses are the doors' local rotations at enable time. Rebuilt on every enable.
    /// </summary>
    private List<Quaternion> _doorClosedRotations;
    private List<Quaternion> _doorOpenRotations;
    private float cooldownTime;
    /// <summary>
    /// Length of the cooldown in seconds. The cooldown property is the fraction elapsed: 6 seconds
    /// in gives 6 / 15 = 0.4.
    /// </summary>
    private const float TotalCooldownTime = 15f;
    /// <summary>
    /// The volley list is reused and cleared at the start of each torpedo deployment.
    /// </summary>
    private List<DemolitionBeaconBomb> _toDeploy = new List<DemolitionBeaconBomb>();
    private WaitForSeconds loadingTime = new WaitForSeconds(4.5f);
    private WaitForSeconds doorDelay = new WaitForSeconds(0.5f);
    private WaitForSeconds reloadDelayTime = new WaitForSeconds(7f);
    public bool onCooldown { get; private set; }
    public float cooldown => Mathf.Clamp01(cooldownTime / TotalCooldownTime);

    private void OnEnable()
    {
        _doorClosedRotations = new List<Quaternion>();
        _doorOpenRotations = new List<Quaternion>();
        for (var i = 0; i < doors.Count; i++)
        {
            _doorClosedRotations.Add(doors[i].localRotation);
            _doorOpenRotations.Add(doorOpenRotations[i].localRotation);
        }
    }
    public void PlaceDemoBeacon(DemolitionBeaconModule beacon, Vector3 position)
    {
        // This direction points from the target toward the tower, and it sets the line along which
        // torpedoes are spread.
        var forward = (transform.position - position).normalized;
        StartCoroutine(DeployBombsCo(beacon, position, 20f, forward));
        StartCoroutine(StartCooldown());
    }

    public override void LaunchFlashBangs()
    {
        // A locked feature returns silently; the other failures below show an alert.
        if (!SceneReferenceController.SR.upgradeController.isFlashBangsUnlocked)
        {
            return;
        }

        if (!buildingModule.FullyFunctional)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize("_DefensiveTowerNotFullyFunctional"),OutcomePanels.Invalid);
            return;
        }

        if (SceneReferenceController.SR.resourceController.allResources[AmmoResourceId] < FlashBangAmmoCost)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(Assets.SimpleLocalization.LocalizationManager.Localize("_MoreAmmoRequired"), OutcomePanels.Invalid);
            return;
        }

        // Ammo is taken before the coroutine starts. DeployFlashBangs gives it back if the
        // building stops being functional during loading.
        SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(-FlashBangAmmoCost, AmmoResourceId);
        StartCoroutine(DeployFlashBangs());
        StartCoroutine(StartCooldown());
    }

    private IEnumerator DeployBombsCo(DemolitionBeaconModule beacon, Vector3 targetPosition, float radius, Vector3 direction)
    {
        loadingSFX.Play();
        // Timeline: a 0.5 s door delay, torpedoes spawned, doors opened over 3.2 s inside a 4.5 s
        // load, the launch, 7 s of reload, then the doors close over 3.2 s.
        yield return doorDelay;
        _toDeploy.Clear();
        for (var i = 0; i < deployTransforms.Count; i++)
        {
            _toDeploy.Add(Instantiate(TorpedoPrefab, deployTransforms[i].position, deployTransforms[i].rotation)
                .GetComponent<DemolitionBeaconBomb>());
        }

        // The tweens move each torpedo to its fire position. At 3.2 s they finish before the 4.5 s
        // load wait ends.
        OpenDoors(3.2f, true);
        yield return loadingTime;
        fireSFX.Play();
        var deployCooldown = 0.1f;

        // With the radius of 20 passed by PlaceDemoBeacon, the line reaches 32 units either side
        // of the target, with up to 24 units of sideways scatter.
        var deployDistance = radius * 1.6f;
        var deployVariance = radius * 1.2f;

        var startPoint = targetPosition - direction * deployDistance;
        var endPoint = targetPosition + direction * deployDistance;

        var perpendicularVector = Vector3.Cross(direction, Vector3.up).normalized;

        // The 0.1 s is spread across the launches. With 4 tubes, each gap is a random 0.0125 to
        // 0.0375 s around 0.025 s.
        var averageDeployTime = deployCooldown / deployTransforms.Count;

        for (var i = 0; i < _toDeploy.Count; i++)
        {
            yield return new WaitForSeconds(Random.Range(averageDeployTime * 0.5f, averageDeployTime * 1.5f));
            var item = _toDeploy[i];

            // The fraction is i / Count, so with 4 tubes the points sit at 0, 0.25, 0.5 and 0.75
            // of the line, which are offsets of -32, -16, 0 and +16. The last torpedo never
            // reaches endPoint.
            var endPosition = Vector3.Lerp(startPoint, endPoint,
                Mathf.Clamp01((float)i / deployTransforms.Count));

            var variance = perpendicularVector * Random.Range(-deployVariance, deployVariance);

            endPosition += variance;
            
            var diff = endPosition - targetPosition;
            var dist = Vector3.Distance(endPosition, targetPosition);
            
            // This keeps each landing point in the ring between radius and deployDistance. A point
            // 5 units from the target is pushed out to 20 in the same direction, and one 40 away
            // is pulled in to 32.
            if (dist < radius)
            {
                endPosition = targetPosition + diff.normalized * radius;
            }
            else if (dist > deployDistance)
            {
                endPosition = targetPosition + diff.normalized * deployDistance;
            }
            
            item.Launch(endPosition, item.transform.position, item.transform.forward, 0.7f);

            // Each bomb's detonation is forwarded to the beacon that requested the strike.
            item.OnDetonate += beacon.OnDetonate;
        }

        // The doors close only after the reload delay that follows the last launch.
        yield return reloadDelayTime;
        reloadSFX.Play();
        CloseDoors(3.2f);
    }


    private IEnumerator DeployFlashBangs()
    {
        loadingSFX.Play();
        yield return doorDelay;
        OpenDoors(3.2f, false);
        yield return loadingTime;

        // Functionality is checked again after loading, so losing it during the load cancels the
        // launch and refunds the ammo.
        if (buildingModule.FullyFunctional)
        {
            fireSFX.Play();
            SceneReferenceController.SR.threatManager.LaunchDefenseBeacon(transform.position);
            
            var deployCooldown = 0.1f;
            // Twelve flash bangs are spread over about 0.1 s, roughly 0.0083 s apart on average.
            var deployCount = 12;
            var averageDeployTime = deployCooldown / deployCount;
            
            for (var i = 0; i < deployCount; i++)
            {
                yield return new WaitForSeconds(Random.Range(averageDeployTime * 0.5f, averageDeployTime * 1.5f));
                
                // Launches cycle through the fire positions; with 4 positions, each fires three
                // flash bangs.
                var index = i % deployTransformsFirePosition.Count;
                Instantiate(FlashBangPrefab, deployTransformsFirePosition[index].position, deployTransformsFirePosition[index].rotation).GetComponent<FlashBang>().Launch(deployTransformsFirePosition[index].forward);
            }
        }
        else
        {
            SceneReferenceController.SR.resourceController.AddResourceToGlobalStockPile(FlashBangAmmoCost, AmmoResourceId);
        }

        yield return reloadDelayTime;
        reloadSFX.Play();
        CloseDoors(3.2f);
    }

    public void OpenDoors(float time, bool withTorpedoes)
    {
        for (var i = 0; i < doors.Count; i++)
        {
            // Doors tween toward the open poses captured in OnEnable.
            Tween.LocalRotation(doors[i], _doorOpenRotations[i], time, Ease.InOutSine);
        }
        // Flash bangs only animate the doors. Torpedoes are moved only when a torpedo volley asks
        // for it.
        if (!withTorpedoes) { return; }
        for (var i = 0; i < _toDeploy.Count; i++)
        {
            Tween.Position(_toDeploy[i].transform, deployTransformsFirePosition[i].position, time, Ease.InOutSine);
            Tween.LocalRotation(_toDeploy[i].transform, deployTransformsFirePosition[i].rotation, time, Ease.InOutSine);
        }
    }

    public void CloseDoors(float time)
    {
        for (var i = 0; i < doors.Count; i++)
        {
            Tween.LocalRotation(doors[i], _doorClosedRotations[i], time, Ease.InOutSine);
        }
    }

    private IEnumerator StartCooldown()
    {
        // The cooldown flag is set one frame after the coroutine starts, not during the call that
        // started it.
        yield return null;
        onCooldown = true;
        cooldownTime = 0f;
        // Any building placement in progress is cancelled, and the tower is selected again.
        SceneReferenceController.SR.objectPlacement.CancelBuildingPlacement();
        SceneReferenceController.SR.clickController.LeftClickClickableObject(buildingModule);
        while (cooldownTime < TotalCooldownTime)
        {
            // The timer adds frame time until it reaches 15 s, then the flag clears.
            cooldownTime += Time.deltaTime;
            yield return null;
        }

        onCooldown = false;
    }

    public bool CanPlaceBeacon()
    {
        // A beacon can be placed only when the tower is fully functional and not cooling down.
        if (buildingModule.FullyFunctional && !onCooldown)
        {
            return true;
        }

        return false;
    }

    public override string CanPlaceBeaconMessage()
    {
        // The functionality message takes precedence over the cooldown message; an empty string
        // means placement is allowed.
        if (!buildingModule.FullyFunctional)
        {
            return Assets.SimpleLocalization.LocalizationManager.Localize("_DefensiveTowerNotFullyFunctional");
        }

        if (onCooldown)
        {
            return Assets.SimpleLocalization.LocalizationManager.Localize("_AlertPlacementInvalidDefensiveTowerCooldown");
        }

        return "";

    }

    //returns the type of beacon to place
    protected override BuildingTypesEnum GetBeaconType(SonarScanType scanType)
    {
        if (scanType == SonarScanType.Demolition)
        {
            return BuildingTypesEnum.DemolitionBeacon;
        }
        return BuildingTypesEnum.SonarBeacon;
    }
}
