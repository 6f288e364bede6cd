/*
 * A primary attack that targets the manager's chosen building. A timed coroutine on the manager
 * shows the under-attack icon, spawns a tentacle prefab, flickers nearby lights, plays audio,
 * rumbles the building and restores the lights. A defense beacon launched within 400 units cancels
 * the attack at its checkpoints. Damage lands when the tentacle's event handler reports a hit. The
 * effect finishes once the handler reports the destroy event, or at once when there is no target.
 * Save stores whether the hit landed, and load rewinds or extends the wave timer to match.
 */
using System;
using System.Collections;
using UnityEngine;

public class ThreatTentcleAttack : ThreatPrimaryAttack
{
    public GameObject tentacleAttackSmallPrefab;
    public GameObject tentacleAttackLargePrefab;
    public GameObject attackLightGameObject;
    public float attackLightGameObjectYOffset;
    public GameObject damageParticleSystem;
    public GameObject impactParticleSystem;

    [Header("Tentacle Variables")]
    public int ThreatDamage = 100;

    public GameObject tentaclePartialRevealPrefab;

    /// <summary>
    /// Cleared once damage lands, so ExitEffect records only a building that was targeted but not
    /// yet recorded as hit.
    /// </summary>
    public BuildingModule targetedBuildingModule;
    private bool alertDisplayed;
    private static readonly int StartIdle = Animator.StringToHash("StartIdle");
    private static readonly int CancelAnim = Animator.StringToHash("Cancel");

    /// <summary>
    /// Lights near the target, filled in AttackTargetBuilding and used by the flicker and
    /// RestoreLights.
    /// </summary>
    private System.Collections.Generic.List<BuildingModule> targetLights;

    [Serializable]
    private struct SaveEntityData
    {
        public bool hasHit;
    }

    /// <summary>
    /// Drives CheckFinishConditions: false when there is no target or after
    /// TentacleAnimationFinished.
    /// </summary>
    private bool isAttacking;
    private GameObject SpawnedThreatObj;
    private bool HasHit;
    private bool defenseLaunched;

    // state machine callbacks
    protected override void EnterEffect()
    {
        HasHit = false;
        // With no target, isAttacking is false and the first OnUpdate ends the effect.
        isAttacking = TryToAttack();
    }

    protected override void UpdateEffect()
    {
    }

    protected override void ExitEffect()
    {
        if (targetedBuildingModule != null && targetedBuildingModule.savableEntity.uniqueID != null)
            ThreatWave.buildingsHit.Add(targetedBuildingModule.savableEntity.uniqueID);

        // The tentacle and this effect instance are destroyed together only when a tentacle was
        // spawned.
        if (SpawnedThreatObj != null)
        {
            Destroy(SpawnedThreatObj);
            Destroy(this);
        }
    }

    protected override bool CheckFinishConditions()
    {
        return !isAttacking;
    }


    // Saving and loading methods
    public override object SaveData()
    {
        return new SaveEntityData()
        {
            hasHit = HasHit
        };
    }

    public override void LoadData(object loadData)
    {
        SaveEntityData data = (SaveEntityData)loadData;

        // Binds the manager from the scene when loading before any OnEnter has set it.
        if (Manager == null) Manager = SceneReferenceController.SR.threatManager;
        // No hit rewinds the timer to the checkpoint; a hit extends it (see
        // Wave.ResetWaveToCheckPoint).
        ThreatWave.ResetWaveToCheckPoint(data.hasHit);
    }

    public override bool EntryValidityCheck(ThreatManager manager)
    {
        return manager.GetTargetedBuilding() != null;
    }
   
    public bool TryToAttack()
    {
        alertDisplayed = false;
        // The manager chooses the target; null skips the attack entirely.
        targetedBuildingModule = Manager.GetTargetedBuilding();

        if (targetedBuildingModule != null)
        {
            AttackTargetBuilding();
        }

        return targetedBuildingModule != null;
    }

    private void AttackTargetBuilding()
    {
        if (targetedBuildingModule != null)
        {
            targetLights = SceneReferenceController.SR.areaLightManager.FindAllLightsInRange(targetedBuildingModule);
            SetAttackLightTarget(true, targetedBuildingModule.transform);
            ActivateTentacle(targetedBuildingModule.transform, targetedBuildingModule.threatAttackGroup);
        }
    }

    public void SetAttackLightTarget(bool isOn, Transform target)
    {
        attackLightGameObject.transform.position = new Vector3(target.position.x, target.position.y + attackLightGameObjectYOffset, target.position.z);
        attackLightGameObject.SetActive(isOn);
    }
    
    public void ActivateTentacle(Transform target, ThreatAttackGroup threatAttackGroup)
    {
        SceneReferenceController.SR.gameAudioController.attackImpactSound.transform.position = targetedBuildingModule.transform.position;
        // A ScriptableObject cannot run coroutines, so the sequence runs on the manager.
        Manager.StartCoroutine(AttackAnimation(target, threatAttackGroup));
    }

    private void DefenseBeaconLaunched(Vector3 position)
    {
        if (targetedBuildingModule == null)
            return;
        // Cancels only for beacons within 400 units of the target.
        if (Vector3.Distance(targetedBuildingModule.transform.position, position) < 400)
        {
            defenseLaunched = true;
            targetedBuildingModule.UnderAttackFromThreat = false;
            try
            {
                // Before the tentacle is spawned SpawnedThreatObj is null and this throws; the
                // exception is swallowed and the flag alone cancels the attack.
                SpawnedThreatObj.GetComponentInChildren<Animator>().SetTrigger(CancelAnim);
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }
    
    /// <summary>
    /// The timeline waits 3s, then sets the icon and flag, waits 4s, spawns, waits 3s, flickers,
    /// waits 3s, plays the sound, waits 5.5s, rumbles for 3s, then restores the lights after 4s:
    /// about 22.5s in all.
    /// </summary>
    private IEnumerator AttackAnimation(Transform target, ThreatAttackGroup threatAttackGroup)
    {
        float flickerDur = 5.5f;
        float audioDelay = 3f;
        float rumbleDur = 3f;
        float attackDelay = 4f;
        float rumbleDelay = 5.5f;

        defenseLaunched = false;

        yield return WaitFor.Seconds(audioDelay);

        SceneReferenceController.SR.objectPlacement.SpawnTimedIconAtLocation(
            targetedBuildingModule.transform.position, SubTagTypes.UnderAttack, 30.0f);
        targetedBuildingModule.UnderAttackFromThreat = true;

        // Beacon checks start only once the building is flagged as under attack.
        Manager.OnDefenseBeaconLaunched += DefenseBeaconLaunched;

        yield return WaitFor.Seconds(attackDelay);

        // Each cancel point unsubscribes and restores lights before stopping.
        if (defenseLaunched)
        {
            Manager.OnDefenseBeaconLaunched -= DefenseBeaconLaunched;
            RestoreLights();
            yield break;

        }

        this.StartAnimation(target, threatAttackGroup);

        yield return WaitFor.Seconds(audioDelay);

        if (defenseLaunched)
        {
            Manager.OnDefenseBeaconLaunched -= DefenseBeaconLaunched;
            RestoreLights();
            yield break;

        }

        for (int i = 0; i < targetLights.Count; i++)
        {
            targetLights[i].lightModule.StartFlickering(flickerDur, new Vector2(0.05f, 0.2f), new Vector2(0.3f, 0.6f), 2.0f);
        }
        
        if (defenseLaunched)
        {
            Manager.OnDefenseBeaconLaunched -= DefenseBeaconLaunched;
            RestoreLights();
            yield break;

        }

        yield return WaitFor.Seconds(audioDelay);

        // Starts the wave audio 7 seconds into its clip.
        SceneReferenceController.SR.gameAudioController.threatWaveStart.time = 7f;
        SceneReferenceController.SR.gameAudioController.threatWaveStart.Play();

        if (defenseLaunched)
        {
            Manager.OnDefenseBeaconLaunched -= DefenseBeaconLaunched;
            RestoreLights();
            yield break;

        }

        yield return WaitFor.Seconds(rumbleDelay);

        // Unsubscribed before the final check, so every exit path leaves the handler removed.
        Manager.OnDefenseBeaconLaunched -= DefenseBeaconLaunched;

        if (defenseLaunched)
            yield break;

        Manager.RumbleBuilding(targetedBuildingModule, rumbleDur);

        yield return WaitFor.Seconds(rumbleDur + 1f);

        RestoreLights();
    }

    private void RestoreLights()
    {
        for (int i = 0; i < targetLights.Count; i++)
        {
            targetLights[i].lightModule.ImmediateLightOn();
        }
    }
    
    /// <summary>
    /// Small and Large spawn prefabs wired to the hit and finish handlers. PartialReveal spawns the
    /// small prefab idling with no handlers, so it deals no damage. The other groups spawn nothing.
    /// </summary>
    private void StartAnimation(Transform target, ThreatAttackGroup threatAttackGroup)
    {
        this.SpawnedThreatObj = null;
        switch (threatAttackGroup)
        {
            case ThreatAttackGroup.Small:
                SpawnedThreatObj = Instantiate(tentacleAttackSmallPrefab, target.transform);
                TentacleEventHandler eventHandler = SpawnedThreatObj.GetComponent<TentacleEventHandler>();
                eventHandler.OnBuildingHit += TentacleAnimationEventReceiver;
                eventHandler.OnBuildingDestroy += TentacleAnimationFinished;
                break;
            case ThreatAttackGroup.Large:
                SpawnedThreatObj = Instantiate(tentacleAttackLargePrefab, target.transform);
                TentacleEventHandler eventHandler1 = SpawnedThreatObj.GetComponent<TentacleEventHandler>();
                eventHandler1.OnBuildingHit += TentacleAnimationEventReceiver;
                eventHandler1.OnBuildingDestroy += TentacleAnimationFinished;
                break;
            case ThreatAttackGroup.PartialReveal:
                SpawnedThreatObj = Instantiate(tentacleAttackSmallPrefab, target.transform);
                SpawnedThreatObj.GetComponentInChildren<Animator>().SetBool(StartIdle, true);
                break;
            case ThreatAttackGroup.Big:
            case ThreatAttackGroup.Dome:
            case ThreatAttackGroup.Extractor:
            case ThreatAttackGroup.Long:
            case ThreatAttackGroup.Tall:
            case ThreatAttackGroup.Unique:
            default:
                break;
        }
        
    }

    
    /// <summary>
    /// Called by the tentacle's hit event. It is ignored after a beacon cancel, and the target UI
    /// is shown only on the first call. Exceptions are logged and rethrown.
    /// </summary>
    public void TentacleAnimationEventReceiver(int applyDamage)
    {
        if (defenseLaunched)
            return;

        try
        {
            SceneReferenceController.SR.gameAudioController.PlayRandomBuildingImpact(targetedBuildingModule.transform.position);

            if (!alertDisplayed)
            {
                Manager.ActivateThreatTargetUI(targetedBuildingModule);
                alertDisplayed = true;
            }

            // A hit with damage kills at most one crew member (the first with lifespan above 0),
            // subtracts ThreatDamage from integrity and records the building.
            if (applyDamage > 0)
            {
                ThreatWave.AttackSuccessful();
                foreach (var roles in targetedBuildingModule.buildingRoles)
                {
                    Crew crewMember = roles.crewMemberInRole;

                    if (crewMember != null && crewMember.crewLifespan > 0)
                    {
                        SceneReferenceController.SR.crewManager.crewDeathManager.KillCrew(
                            roles.crewMemberInRole, CrewDeathType.Anomaly, true, false);
                        SceneReferenceController.SR.eventTriggerManager.TriggerAnomalyTentacleAttackEvent();
                        break;
                    }

                }

                targetedBuildingModule.BuildingIntegrity -= ThreatDamage;
                targetedBuildingModule.UnderAttackFromThreat = false;


                if (targetedBuildingModule.savableEntity.uniqueID != null)
                    ThreatWave.buildingsHit.Add(targetedBuildingModule.savableEntity.uniqueID);

                // With the target cleared, ExitEffect will not add this building a second time.
                this.targetedBuildingModule = null;
                HasHit = true;
                SceneReferenceController.SR.gameAudioController.threatAttackEffect.Play();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            throw;
        }
    }

    public void TentacleAnimationFinished()
    {
        // The next OnUpdate sees isAttacking false and ends the effect.
        this.isAttacking = false;
        SceneReferenceController.SR.menuController.menuControllerThreat.DeactivateAttackUI();
    }

    public void RetractTentacleAnimation()
    {
        SceneReferenceController.SR.gameAudioController.PlayRandomThreatSound();
    }

    public void PlayCreatureRetractSFX()
    {
        SceneReferenceController.SR.gameAudioController.PlayRandomThreatSound();
    }

    private bool IsBuildingTypeValid(BuildingModule bm)
    {
        // A building is invalid if its type appears in the manager's ignore list.
        for (int i = 0; i < Manager.buildingsToIgnore.Length; i++)
        {
            if (bm.buildingType == Manager.buildingsToIgnore[i])
                return false;
        }

        return true;
    }
}
