/*
 * Countdown between waves. Each update lowers timeUntilWaveStarts and either drives the one
 * running ambient effect or starts one once the counter falls below a randomly chosen time. Inside
 * the warning period it shows the warning UI, and at 9 or less it plays one threat sound. It swaps
 * to ThreatAttackState when the counter reaches zero.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class ThreatActiveState : ThreatBaseState
{
    [NonSerialized] private ThreatAmbientEffect activeEffect;

    /// <summary>
    /// Updates to wait after an ambient effect ends before the next one may start.
    /// </summary>
    private const int ambientEffectCooldownTime = 3;
    
    /// <summary>
    /// Per-instance flag: each new ThreatActiveState plays the threat sound once per countdown.
    /// </summary>
    private bool exitAudioPlaying;
    private int timeToStartEffect;
    
    public ThreatActiveState(ThreatManager manager) : base(manager)
    {
    }

    public override void EnterState()
    {
        ThreatWave.buildingsHit.Clear();

        if (ThreatWave.timeUntilWaveStarts <= SceneReferenceController.SR.threatManager.waveWarningTimePeriod)
        {
            SceneReferenceController.SR.menuController.menuControllerThreat.SetThreatCountdownText(ThreatWave.timeUntilWaveStarts.ToString());
            SceneReferenceController.SR.menuController.menuControllerThreat.SetWarningUI(true);
        }
        
        SceneReferenceController.SR.menuController.menuControllerThreat.SetWarningUI(false);
        // Integer Random.Range excludes its maximum, so with 100 left the effect starts at a
        // random point from 25 to 74, inside the middle half of the countdown.
        timeToStartEffect = Random.Range((int)(ThreatWave.timeUntilWaveStarts/4), (int)(ThreatWave.timeUntilWaveStarts - ThreatWave.timeUntilWaveStarts/4));
    }

    protected override void UpdateState()
    {
        ThreatWave.timeUntilWaveStarts--;
        
        // Only one ambient effect runs at a time; while it runs it is updated and no other is
        // started.
        if (activeEffect != null)
        {
            activeEffect.OnUpdate();
        }
        else if(ThreatWave.timeUntilWaveStarts < timeToStartEffect)
        {
            StartAmbientEffect();
        }
        
        if (ThreatWave.timeUntilWaveStarts <= SceneReferenceController.SR.threatManager.waveWarningTimePeriod)
        {
            SceneReferenceController.SR.menuController.menuControllerThreat.SetWarningUI(true);
        }

        // Fires on the first update at or below 9 and never again for this instance.
        if (!exitAudioPlaying && ThreatWave.timeUntilWaveStarts <= 9)
        {
            exitAudioPlaying = true;
            SceneReferenceController.SR.gameAudioController.PlayRandomThreatSound();
        }
    }

    protected override void CheckExitConditions()
    {
        if (ThreatWave.timeUntilWaveStarts <= 0)
        {
            SwapState(new ThreatAttackState(Manager));
        }
    }

    public override void ExitState()
    {
    }

    private void StartAmbientEffect()
    {
        // The manager may return null; the counter then stays below timeToStartEffect, so the next
        // update tries again.
        activeEffect = Manager.GetThreatAmbientEffect();

        if (activeEffect != null)
        {
            activeEffect.OnEnter(Manager);
            activeEffect.OnEffectFinished += OnAmbientEffectFinish;
        }
    }

    private void OnAmbientEffectFinish()
    {
        if (activeEffect != null)
        {
            activeEffect.OnEffectFinished -= OnAmbientEffectFinish;
            activeEffect = null;
        }

        // With 40 left, the next effect waits until the counter drops below 37, which is the
        // fourth update after finishing.
        timeToStartEffect = (int)ThreatWave.timeUntilWaveStarts - ambientEffectCooldownTime;
    }
    
    protected override void LoadState(object loadData)
    {
        // Only rebuilds the warning UI from the restored countdown; the save data itself is not
        // read.
        if (ThreatWave.timeUntilWaveStarts <= SceneReferenceController.SR.threatManager.waveWarningTimePeriod)
        {
            SceneReferenceController.SR.menuController.menuControllerThreat.SetThreatCountdownText(ThreatWave.timeUntilWaveStarts.ToString());
            SceneReferenceController.SR.menuController.menuControllerThreat.SetWarningUI(true);
        }
    }
}
