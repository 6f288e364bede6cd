/*
 * Runs an active wave. On entry it turns on UV mode if it is unlocked, refills the wave's attack
 * list, increments the wave number, sets the checkpoint timer and starts the constant effects.
 * Each update counts down the wave timer, the attack cooldown and a start buffer, then either
 * drives the current attack or starts a new one when all three allow. After the timer reaches zero
 * it stops starting attacks and swaps back to ThreatActiveState once the last attack has finished.
 * ExitState clears attack flags and effects and resets the wave counters for the next countdown.
 */
using System;
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;

[Serializable]
public class ThreatAttackState : ThreatBaseState
{
    [NonSerialized] private ThreatPrimaryAttack currentAttack = null;
    private bool readyToFinish;
    private bool waveActivated;
    /// <summary>
    /// Number of updates after entry before the first attack may start.
    /// </summary>
    private int startBuffer = 6;

    /// <summary>
    /// Boxed by SaveData and cast back in LoadState; holds the running attack's own save data.
    /// </summary>
    [Serializable]
    private struct SaveEntityData
    {
        public object attackData;
    }
    
    public ThreatAttackState(ThreatManager manager) : base(manager)
    {
    }

    public override void EnterState()
    {
        if(SceneReferenceController.SR.upgradeController.isUVModeUnlocked)
        {
            Manager.UVMode = true;
        }
        
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("", OutcomePanels.ThreatAttacking);
        
        // Copies the manager's active attacks into a fresh list for this wave.
        ThreatWave.attacksLeftThisWave = Manager.AllActiveThreatAttacks.ToList();
        
        ThreatWave.waveNumber++;
        // waveNumber is already incremented, so the first wave (from -1 to 0) takes
        // stateMultipliers[0].
        ThreatWave.checkPointWaveTimer = ThreatWave.GetCurrentWaveTimer();
        ThreatWave.waveIsActive = true;
        waveActivated = true;

        // Marked finished so the first attack is allowed to start.
        ThreatWave.finishedLastAttack = true;
        Manager.StartAllConstantEffects();
        SceneReferenceController.SR.threatManager.ThreatWaveAttackInitialised();
    }

    protected override void UpdateState()
    {
        ThreatWave.waveTimer--;
        // The setter drops negative values, so once at 0 the cooldown stays at 0 and the check
        // below keeps passing.
        ThreatWave.AttackCooldown--;
        startBuffer--;

        if (currentAttack != null)
        {
            // Forces a stuck attack out 100 updates after the timer expires; OnExit raises
            // OnEffectFinished, which nulls currentAttack, hence the re-check below.
            if (ThreatWave.waveTimer < -100)
            {
                currentAttack.OnExit();
            }

            if (currentAttack != null)
            {
                currentAttack.OnUpdate();
            }

            // While an attack runs, no new attack is started and UV mode is not rechecked.
            return;
        }

        if (!Manager.UVMode && SceneReferenceController.SR.upgradeController.isUVModeUnlocked)
        {
            Manager.UVMode = true;
        }
        
        if(startBuffer <= 0 && ThreatWave.waveTimer > 0)
        {
            if(ThreatWave.AttackCooldown <= 0 && ThreatWave.finishedLastAttack && !readyToFinish)
            {
                Attack();
                return;
            }
        }
        else if(currentAttack == null)
        {
            ThreatWave.finishedLastAttack = true;
        }
    }

    private void Attack()
    {
        currentAttack = Manager.GetThreatAttack(true);
        if (currentAttack != null)
        {
            ThreatWave.finishedLastAttack = false;
            currentAttack.OnEnter(Manager);
            currentAttack.OnEffectFinished += OnAttackFinished;
        }
        else
        {
            // No attack available: a cooldown of twice the remaining time (waveTimer 30 gives 60)
            // outlasts the wave, because both count down at the same rate.
            ThreatWave.AttackCooldown = ThreatWave.waveTimer * 2;
        }
    }

    private void OnAttackFinished()
    {
        // Unsubscribes first so the finished attack cannot call back into this state again.
        currentAttack.OnEffectFinished -= OnAttackFinished;
        currentAttack = null;
        ThreatWave.finishedLastAttack = true;
        Manager.ClearAttackTargets();
    }
    
    protected override void CheckExitConditions()
    {
        // The swap can happen on a later update: readyToFinish stops new attacks while the running
        // one completes.
        if (ThreatWave.waveTimer <= 0f)
        {
            if (ThreatWave.finishedLastAttack)
                SwapState(new ThreatActiveState(Manager));

            readyToFinish = true;
        }
    }

    public override void ExitState()
    {
        Manager.UVMode = false;
        SceneReferenceController.SR.gameAudioController.threatWaveStart.time = 0f;
        SceneReferenceController.SR.gameAudioController.threatWaveStart.Play();

        // Clears the under-attack flag on every building module once the wave ends.
        System.Collections.ObjectModel.ObservableCollection<BuildingModule> unrestrict = SceneReferenceController.SR.buildingManager.buildingModules;
        for (int i = 0; i < unrestrict.Count; i++)
        {
            unrestrict[i].UnderAttackFromThreat = false;
        }

        SceneReferenceController.SR.threatManager.buildingsToReceiveDOT.Clear();
        
        // The end alert needs both the manager's setting and waveActivated, which EnterState sets.
        if (Manager.showEndAlert && waveActivated)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(
                LocalizationManager.Localize("_ThreatWaveEndText"), OutcomePanels.Threat);
        }

        Manager.StopAllConstantEffects();

        // Restores timers and the attack count from the base values and multipliers for the next
        // countdown.
        ThreatWave.ResetWaveCounters();
    }

    public override object SaveData()
    {
        // Null means no attack was in progress; LoadState treats that as a wave ready to end.
        if (currentAttack != null)
        {
            return new SaveEntityData()
            {
                attackData = currentAttack.SaveData()
            };
        }

        return null;
    }

    protected override void LoadState(object loadData)
    {
        if (loadData != null)
        {
            // Unboxes the struct from SaveData; any other type makes the cast throw.
            var data = (SaveEntityData) loadData;
            Manager = SceneReferenceController.SR.threatManager;

            for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
            {
                SceneReferenceController.SR.buildingManager.buildingModules[i].underAttackFromThreat = false;
            }

            // loadedCurrentAttack is false when the saved wave had no attack list (see
            // Wave.LoadWave), so a fresh attack is started instead.
            if (ThreatWave.loadedCurrentAttack)
            {

                // Only a positive x index is resolved to an attack; otherwise the wave is left
                // with nothing running.
                if (ThreatWave.currentThreatAttackIndex.x > 0)
                {
                    currentAttack = Manager.IndexToThreatAttack(ThreatWave.currentThreatAttackIndex);
                    currentAttack.OnEffectFinished += OnAttackFinished;
                    
                    currentAttack.Manager = Manager;
                    currentAttack = Manager.IndexToThreatAttack(ThreatWave.currentThreatAttackIndex);
                    // Re-runs the attack's entry so it retargets and restarts its sequence.
                    currentAttack.OnEnter(Manager);

                }
                else 
                {
                    ThreatWave.finishedLastAttack = true;
                }
            }
            else
            {
                Attack();

                // No attack could start, so the timer is set to -1 and the wave ends on the next
                // exit check.
                if (currentAttack == null)
                {
                    ThreatWave.waveTimer = -1;
                    ThreatWave.finishedLastAttack = true;
                }
            }
        }
        else
        {
            // Nothing was running at save time: the wave is forced to end on the next exit check.
            ThreatWave.waveTimer = -1;
            ThreatWave.finishedLastAttack = true;
        }
    }
}
