/*
 * Timers and counters for threat waves: the between-wave countdown, wave duration, attack cooldown
 * and checkpoint, attack counts, hit buildings and remaining attacks. Base values come from the
 * constructor or LoadWave. ResetWaveCounters restores working values from them after each wave,
 * and scales duration and attack count by multipliers chosen by wave number (below 2, 2 to 3, then
 * 4 and up). The threat states change it in place through a ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;

[Serializable]
public class Wave
{
    /// <summary>
    /// -1 before any wave; ThreatAttackState increments it on entry, so the first wave is 0.
    /// </summary>
    public int waveNumber = -1;
    
    //CACHE Values
    [NonSerialized] public bool loadedCurrentAttack = true;
    
    private float baseInactiveStateTime;
    public float inactiveStateCounter;

    private float baseTimeBetweenWaves;
    public float timeUntilWaveStarts;
    
    public List<string> buildingsHit;

    private float baseDuration;
    public float waveTimer;

    private float baseAttackCooldown;
    private float attackCooldown;
    /// <summary>
    /// Negative assignments are ignored, so decrementing from 0 leaves 0; AttackSuccessful writes
    /// the field directly.
    /// </summary>
    public float AttackCooldown
    {
        get { return attackCooldown; }
        set
        {
            if (value >= 0)
            {
                attackCooldown = value; 
            }
        }
    }

    /// <summary>
    /// Wave timer value to rewind to when a loaded attack had not hit yet.
    /// </summary>
    public float checkPointWaveTimer;
    
    public bool finishedLastAttack;
    public bool waveIsActive;

    public int maxNumberofAttacks;
    public int attackCounter;

    public int attackDamage;
    
    private float[] stateMultipliers;
    private float[] attackNumberMultipliers;

    public List<SerializableVector2> attacksLeftThisWave;
    
    public SerializableVector2 currentThreatAttackIndex;

    public Wave()
    {
    }

    public Wave(float _baseInactiveStateTime, float _baseDuration, float _baseTimeBetweenWaves, int maxAttacks,
        int _attackDamage,float _baseAttackCooldown, float[] _stateMultipliers, float[] _attackNumMultipliers, List<string> _buildingsHit = null)
    {
        this.baseInactiveStateTime = _baseInactiveStateTime;
        this.inactiveStateCounter = _baseInactiveStateTime;

        this.baseDuration = _baseDuration;
        this.waveTimer = _baseDuration;

        this.baseAttackCooldown = _baseAttackCooldown;
        this.attackCooldown = 0f;

        this.timeUntilWaveStarts = _baseTimeBetweenWaves;
        // The first countdown uses the raw time, while later ones use it divided by aggression:
        // 300 with aggression 2 gives 300 first and 150 afterwards.
        this.baseTimeBetweenWaves = _baseTimeBetweenWaves / Game.current.scenarioSettings.anomolyAggression;

        this.maxNumberofAttacks = maxAttacks;
        this.attackCounter = 0;
        this.attackDamage = _attackDamage;
        
        this.stateMultipliers = _stateMultipliers;
        this.attackNumberMultipliers = _attackNumMultipliers;

        this.attacksLeftThisWave = SceneReferenceController.SR.threatManager.AllActiveThreatAttacks.ToList();

        // A null hit list becomes a new empty list.
        if (_buildingsHit == null)
        {
            buildingsHit = new List<string>();
            return;
        }
         buildingsHit = _buildingsHit;
    }

    /// <summary>
    /// Restores base values from configuration and keeps the saved attack list and index. If the
    /// saved list is null, it refills from the manager, sets index (-1,-1) and clears
    /// loadedCurrentAttack so ThreatAttackState starts a fresh attack.
    /// </summary>
    public void LoadWave(float _loadedInactiveStateTime, float loadedBaseWaveDuration, float loadedBaseAttackCooldown, int _attackDamage,
        float loadedBaseTimeBetweenWaves, float[] _stateMultipliers, float[] _attackNumMultipliers, Wave savedWave)
    {
        loadedCurrentAttack = true;
        
        this.baseInactiveStateTime = _loadedInactiveStateTime;

        this.baseDuration = loadedBaseWaveDuration;

        this.baseAttackCooldown = loadedBaseAttackCooldown;

        this.baseTimeBetweenWaves = loadedBaseTimeBetweenWaves;
        
        this.stateMultipliers = _stateMultipliers;
        this.attackNumberMultipliers = _attackNumMultipliers;
        this.attackDamage = _attackDamage;

        if (savedWave.attacksLeftThisWave != null)
        {
            this.attacksLeftThisWave = savedWave.attacksLeftThisWave;
            this.currentThreatAttackIndex = savedWave.currentThreatAttackIndex;
        }
        else
        {
            this.attacksLeftThisWave = SceneReferenceController.SR.threatManager.AllActiveThreatAttacks.ToList();
            this.currentThreatAttackIndex = new SerializableVector2(-1,-1);
            loadedCurrentAttack = false;
        }
        
        if (savedWave.buildingsHit == null)
        {
            buildingsHit = new List<string>();
            return;
        }

        buildingsHit = savedWave.buildingsHit;
    }

    public void SetWaveCheckPoint()
    {
        this.checkPointWaveTimer = waveTimer;
    }

    /// <summary>
    /// No hit: the timer rewinds to the checkpoint and the cooldown resets to base. Hit: the timer
    /// grows by max(base - cooldown, cooldown), so base 10 with cooldown 4 adds 6 and with cooldown
    /// 8 adds 8.
    /// </summary>
    public void ResetWaveToCheckPoint(bool hasEffectedTargetBuilding)
    {
        if (!hasEffectedTargetBuilding)
        {
            this.waveTimer = checkPointWaveTimer;
            this.AttackCooldown = baseAttackCooldown;
        }
        else
        {
            this.waveTimer += Mathf.Max((this.baseAttackCooldown - this.AttackCooldown),
                this.AttackCooldown);
        }
    }

    /// <summary>
    /// Moves the checkpoint to now and restarts the cooldown from base.
    /// </summary>
    public void AttackSuccessful()
    {
        attackCounter++;
        checkPointWaveTimer = waveTimer;
        attackCooldown = baseAttackCooldown;
    }

    public void ResetWaveCounters()
    {
        inactiveStateCounter = baseInactiveStateTime;

        waveTimer = GetCurrentWaveTimer();

        timeUntilWaveStarts = baseTimeBetweenWaves;

        finishedLastAttack = true;

        attackCounter = 0;

        attackCooldown = 0;

        // Starts from the manager's maximum, then scales and truncates: 5 * 1.5 gives 7.
        maxNumberofAttacks = SceneReferenceController.SR.threatManager.maxNumberOfAttacksDuringWave;

        waveIsActive = false;

        // An empty array leaves values unscaled; a non-empty one needs at least 3 entries for
        // waves 4 and up.
        if (attackNumberMultipliers.Length != 0)
        {
            if (waveNumber < 2)
            {
                maxNumberofAttacks = (int)(maxNumberofAttacks * attackNumberMultipliers[0]);
            }
            else if (waveNumber >= 2 && waveNumber < 4)
            {
                maxNumberofAttacks = (int)(maxNumberofAttacks * attackNumberMultipliers[1]);
            }
            else
            {
                maxNumberofAttacks = (int)(maxNumberofAttacks * attackNumberMultipliers[2]);
            }
        }
    }

    public bool HasMoreAttacks()
    {
        // True while any attack remains in this wave's list.
        return attacksLeftThisWave.Count > 0;
    }
    
    public float GetCurrentWaveTimer()
    {
        // With baseDuration 60 and multipliers [1, 1.5, 2], wave 3 gives 90.
        float timer = baseDuration;
        
        if (stateMultipliers.Length != 0)
        {
            if (waveNumber < 2)
            {
                timer *= stateMultipliers[0];
            }
            else if (waveNumber >= 2 && waveNumber < 4)
            {
                timer *= stateMultipliers[1];
            }
            else
            {
                timer *= stateMultipliers[2];
            }
        }

        return timer;
    }
}
