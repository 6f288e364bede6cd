/*
 * Runs the Anomaly threat: its tier progression, attack waves, choice of target buildings, UV
 * mode, tracking of buildings that go dark, and save/load. When ThreatActive turns on, the
 * ThreatLoop coroutine starts; once per second it lowers the wave cooldown, updates the constant
 * effects and ticks CurrentThreatState. Each tier's activation requirement is a runtime copy whose
 * OnComplete advances CurrentThreatTier, which in turn rebuilds the list of unlocked attacks.
 * During a wave, GetThreatAttack picks an attack from the wave's remaining (tier, attack) index
 * pairs and GetTargetedBuilding chooses a building for it. Initialise creates the random generator
 * and ThreatWave, so the attack-picking and ambient-effect methods need it to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Entities;
using Assets.Scripts.Struggling;
using Assets.SimpleLocalization;
using JetBrains.Annotations;
using PrimeTween;
using UnityEngine;
using Random = UnityEngine.Random;

public class ThreatManager : MonoBehaviour, ISaveable, IInitialise
{
    /// <summary>
    /// Template for the extra tentacle attacks; StartTentacleAttack instantiates a separate clone
    /// per attack.
    /// </summary>
    [SerializeField]
    ThreatSingleTimeEffect tentacleAttack;

    [SerializeField]
    private bool threatActive;

    [System.NonSerialized]
    public bool droneDestroyedEventHasOccured;

    /// <summary>
    /// Set to 140 by StartThreatWave and lowered by one on each ThreatLoop tick, so wave starts are
    /// held back for about 140 seconds of scaled time.
    /// </summary>
    float attackWaveCooldown;
    /// <summary>
    /// Raised only when ThreatActive goes from false to true while the scenario allows the anomaly.
    /// </summary>
    public Action ThreatActivated;

    [HideInInspector]
    public bool threatRevealed;

    [HideInInspector]
    public bool isGatherGenomeTaskComplete;

    #region Game Design Variables
    [Header("Game Design Variables")]
    public int attackDamage;
    [Tooltip("How long, in seconds, should the threat stay inactive for at the start of the game")]
    public float threatInactiveTimePeriod;
    [Tooltip("How many seconds of warning should the player get before a wave begins")]
    public float waveWarningTimePeriod;
    [Tooltip("What building types should the threat ignore during the wave")]
    public BuildingTypesEnum[] buildingsToIgnore;

    [Header("Wave variables")]
    public float baseDuration;
    public float baseAttackPowerModifier;
    public float baseTimeBetweenWaves;
    public int maxNumberOfAttacksDuringWave;
    public float baseAttackCooldown;
    /// <summary>
    /// Passed into the Wave, which indexes it by game state.
    /// </summary>
    [Tooltip("Game state wave duration multipliers. Depending on the state of the game, the wave duration will be baseDuration x stateMultipliers[state]")]
    public float[] stateMultipliers;
    [Tooltip("Game state max attack number multipliers. Depending on the GameState the max number of attacks during a wave will be maxNumberOfAttacksDuringWave x attackNumberMultipliers[state]")]
    public float[] attackNumberMultipliers;
    public Action<Vector3> OnDefenseBeaconLaunched;

    [Header("Threat mitigation")]
    public Color uvModeColour;
    public Action OnThreatAttackPrevented;
    #endregion

    #region Threat Tier system
    [Header("Threat Variables")]
    public int CurrentThreatTier;
    /// <summary>
    /// Indexed by tier number, so CurrentThreatTier is a position in this list; the last entry is
    /// the endgame tier used by SetThreatTierToEndgame.
    /// </summary>
    public List<ThreatTier> ThreatTiers;
    Coroutine threatLoopEnumerator;
    public Wave ThreatWave;
    /// <summary>
    /// Each entry is an (x = tier index, y = attack index) pair covering every attack in tiers 0 to
    /// CurrentThreatTier. For example, with two attacks in tier 0, one in tier 1 and
    /// CurrentThreatTier 1, it holds (0,0), (0,1) and (1,0).
    /// </summary>
    public List<SerializableVector2> AllActiveThreatAttacks { get; private set; } = new();
    /// <summary>
    /// Runtime copies of constant effects; they build up across tiers and are never removed here.
    /// </summary>
    List<ThreatConstantEffect> activeThreatEffects = new();
    /// <summary>
    /// Highest tier whose constant effects have been instantiated; -1 means none yet. It stops
    /// ActivateThreatEffects from adding the same tier's effects twice.
    /// </summary>
    int activatedEffectsTier = -1;
    /// <summary>
    /// Cached so each ThreatLoop tick can reuse the same one-second wait instead of allocating a
    /// new one.
    /// </summary>
    private WaitForSeconds threatLoopDelay = new WaitForSeconds(1);
    public ThreatBaseState CurrentThreatState;

    // The tentacle prefab that identifies the Anomaly
    public GameObject anomalyTentacle;

    private Action postAttackAction;
    /// <summary>
    /// Copy of the next tier's requirement; its OnComplete moves the threat up one tier.
    /// </summary>
    private ThreatTierActivationRequirement currentRequirement;
    #endregion

    #region Darkness activity Variables
    [SerializeField]
    bool activeInDarkness;
    [Header("Darkness activity")]
    [Tooltip("The time before a building in the darkness gets affected by the Anomaly")]
    public int timeUntilAttack = 30;
    [Tooltip("The chance of the Anomaly attacking a building in the dark")]
    public float attackChance = 0.5f;
    [Tooltip("The chance for the darkness action to be an appearance of the anomaly")]
    public float anomalyAppearanceChance = 0.5f;
    [Tooltip("How long the Anomaly tentacle will hover a building in the darkness")]
    public int anomalyHoverTime = 30;

    /// <summary>
    /// Non-null once the darkness coroutine has been started; both ActiveInDarkness and
    /// HandleLightStatus check it so only one is started.
    /// </summary>
    Coroutine ThreatInDarknessRoutine;

    [SerializeField]
    int countdownToDarknessAction;
    #endregion

    public bool attackInLight = true;

    [Header("Building")]
    public ObservableCollection<ControllableUnit> attackableControllableUnits = new ObservableCollection<ControllableUnit>();
    /// <summary>
    /// Shared scratch list that GetAttackbleBuildings clears and refills on every call.
    /// </summary>
    List<BuildingModule> attackableBuildings = new List<BuildingModule>(0);
    /// <summary>
    /// Saved by unique ID in SaveData.
    /// </summary>
    public List<BuildingModule> buildingsToReceiveDOT = new List<BuildingModule>(0);
    /// <summary>
    /// One entry per building that reported it went dark, in the order they went dark; a building
    /// is removed once it is lit again or removed from the building manager.
    /// </summary>
    List<BuildingTracker> validBuildingsForDarknessActions = new List<BuildingTracker>(0);
    /// <summary>
    /// Buildings already picked since the last ClearAttackTargets, so a single attack never picks
    /// the same building twice.
    /// </summary>
    HashSet<BuildingModule> attackTargets = new HashSet<BuildingModule>();
    
    BuildingModule targetForDarknessActions;


    #region private variables
    private bool uvMode;
    private System.Random random;
    #endregion
    #region public properties
    #region public Actions
    public event EventHandler<bool> OnUVModeToggle;
    public event EventHandler<bool> LateUVModeToggle;
    public event EventHandler<bool> OnThreatWaveAttack;
    #endregion
    /// <summary>
    /// True from tier 2 upward; set by EnterNextThreatTier, SetThreatTierToEndgame and LoadData.
    /// </summary>
    public bool showEndAlert { get; private set; }

    /// <summary>
    /// Setting true starts the loop only on a false-to-true change, so repeated sets never start a
    /// second ThreatLoop. The stored value stays false whenever the scenario disables the anomaly.
    /// </summary>
    public bool ThreatActive
    {
        get => threatActive;
        set
        {
            if (value)
            {
                if (!threatActive && Game.current.scenarioSettings.isAnomalyActive)
                {
                    ThreatActivated?.Invoke();
                    threatLoopEnumerator = StartCoroutine(ThreatLoop());
                }
                threatActive = Game.current.scenarioSettings.isAnomalyActive;
            }
            else
            {
                threatActive = false;
            }
        }
    }

    /// <summary>
    /// If a wave is running, the beacon counts as a prevented attack and ends the wave. The
    /// position event fires either way.
    /// </summary>
    public void LaunchDefenseBeacon(Vector3 position)
    {
        if (ThreatWave.waveIsActive)
        {
            ThreatAttackPrevented();
            StopCurrentThreatWave();
        }
        OnDefenseBeaconLaunched?.Invoke(position);
        
    }

    /// <summary>
    /// Jumps straight to the last tier and starts a wave at once (0 s delay, 300 s long, up to 4
    /// attacks, 6 s between attacks). Three extra tentacle attacks follow on their own timers.
    /// </summary>
    public void TriggerBigAttack()
    {
        SetThreatTierToEndgame();
        SceneReferenceController.SR.gameAudioController.UpdateTensionScoreLarge(this, true);
        StartModifiedThreatWave(0, 300, 4, 6);
        StartCoroutine(ExtraAttacksCo(3));
    }
    
    /// <summary>
    /// The delays run one after another, so three attacks land 4 to 8 seconds apart, or 12 to 24
    /// seconds in total. The countdown uses Time.deltaTime, so it stops while time is paused.
    /// </summary>
    IEnumerator ExtraAttacksCo(int attacks)
    {
        float minDelay = 4;
        float maxDelay = 8;
        for (int i = 0; i < attacks; i++)
        {
            float delay = Random.Range(minDelay, maxDelay);
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }
            StartTentacleAttack();
        }
    }

    /// <summary>
    /// Each attack runs on its own clone of the template so attacks keep no shared state, and the
    /// clone is destroyed once its effect reports it has finished.
    /// </summary>
    void StartTentacleAttack()
    {
        ThreatSingleTimeEffect attackClone = Instantiate(tentacleAttack);
        attackClone.OnEnter(this);
        attackClone.OnEffectFinished += (() =>
        {
            Destroy(attackClone);
        });
    }

    /// <summary>
    /// Used by other classes to turn on or off UVMode
    /// </summary>
    public bool UVMode
    {
        get => uvMode;
        set
        {
            // Turning UV mode off is always allowed; only turning it on depends on the upgrade
            // being unlocked.
            if (value && !SceneReferenceController.SR.upgradeController.isUVModeUnlocked)
            {
                // cannot turn on UV mode if it has not been unlocked
                return;
            }

            // Events fire only on a real change, and OnUVModeToggle handlers run before
            // LateUVModeToggle handlers, so late listeners see what the early ones did.
            if (uvMode != value)
            {
                uvMode = value;
                OnUVModeToggle?.Invoke(this, value);
                LateUVModeToggle?.Invoke(this, value);
                
            }
        }
    }

    /// <summary>
    /// Last building chosen by GetTargetedBuilding; it is saved by unique ID.
    /// </summary>
    public BuildingModule targetedBuildingModule { get; private set; }

    /// <summary>
    /// Returns true if the Anomaly threat is currently allowed to act in the darkness
    /// </summary>
    public bool ActiveInDarkness
    {
        get => activeInDarkness;
		set
		{
			activeInDarkness = value;
			// Turning the flag on starts the darkness coroutine only if none has been started.
			if (activeInDarkness && ThreatInDarknessRoutine == null)
			{
				ThreatInDarknessRoutine = StartCoroutine(DoDarknessActions());
			}
                    }
    }
    #endregion

    #region Threat tier management

    /// <summary>
    /// One tick per second of scaled time. Exceptions are caught and dropped so a failing effect or
    /// state cannot end the loop; the next tick runs normally.
    /// </summary>
    IEnumerator ThreatLoop()
    {
        while (true)
        {
            try
            {
                if (attackWaveCooldown > 0) { attackWaveCooldown--; }
                UpdateThreatEffects();
                CurrentThreatState.OnUpdate();
            }
            catch (Exception)
            {
            }

            yield return threatLoopDelay;
        }
    }

    /// <summary>
    /// A new game starts at tier -1 so EnterNextThreatTier moves it to tier 0 and hooks up tier 1's
    /// requirement. A loaded game keeps its current tier and only hooks up the next requirement
    /// again.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        UpdatellThreatAttacksList();

        if (!isLoaded)
        {
            CurrentThreatTier = -1;
            EnterNextThreatTier();
        }
        else
        {
            SetUpThreatTierRequirements();
        }

        // PickThreatAttackIndex and GetThreatAmbientEffect draw from this generator.
        random = new System.Random();

        // Needed because the ThreatActive setter only starts the loop on a change, so a flag that
        // is already true would otherwise never start it.
        if (ThreatActive)
        {
            threatLoopEnumerator = StartCoroutine(ThreatLoop());
        }

        // A fresh Wave is built whether or not the game was loaded.
        ThreatWave = new Wave(threatInactiveTimePeriod, baseDuration, baseTimeBetweenWaves, maxNumberOfAttacksDuringWave, attackDamage, baseAttackCooldown, stateMultipliers, attackNumberMultipliers);

        if (!isLoaded) // This is called first game, not check for overall loading - resetting
        {
            // On load, CurrentThreatState is left as LoadData set it.
            CurrentThreatState = new ThreatInactiveState(this);
        }

        // Buildings added later are hooked through CollectionChanged; the loop below hooks the
        // ones that already exist. Types in buildingsToIgnore never get the light handler.
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += TrackBuildingLitStatus;
        for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
        {
            if (IsBuildingTypeValid(SceneReferenceController.SR.buildingManager.buildingModules[i]))
            {
                SceneReferenceController.SR.buildingManager.buildingModules[i].OnLit += HandleLightStatus;
            }
        }

        SetUVModeUnlockState();
    }

    /// <summary>
    /// Rebuilt from scratch each time. The break stops at CurrentThreatTier, so a tier of -1 leaves
    /// the list empty.
    /// </summary>
    void UpdatellThreatAttacksList()
    {
        AllActiveThreatAttacks = new List<SerializableVector2>();
        for (int i = 0; i < ThreatTiers.Count; i++)
        {
            if (i > CurrentThreatTier) { break; }
            for (int j = 0; j < ThreatTiers[i].ThreatAttacks.Count; j++)
            {
                AllActiveThreatAttacks.Add(new(i, j));
            }
        }
    }

    /// <summary>
    /// Effects are only instantiated the first time a wave reaches a given tier; see
    /// ActivateThreatEffects.
    /// </summary>
    public void ThreatWaveAttackInitialised() // Handled in ThreatManagerWaveAttackState - to incoroporate Endgame attack
    {
        OnThreatWaveAttack?.Invoke(this, true);
        ActivateThreatEffects(CurrentThreatTier);
    }

    public void ThreatAttackPrevented()
    {
        OnThreatAttackPrevented?.Invoke();
    }

    /// <summary>
    /// Because no tier follows the last one, SetUpThreatTierRequirements creates no new requirement
    /// and the tier cannot advance further.
    /// </summary>
    public void SetThreatTierToEndgame()
    {
        CurrentThreatTier = ThreatTiers.Count - 1;
        UpdatellThreatAttacksList();
        SetUpThreatTierRequirements();
        showEndAlert = true; // This is also set within EnterNextThreatTier, but we haven't done it here
    }

    /// <summary>
    /// Does nothing when already on the last tier. At CurrentThreatTier 1 the alert stays off; at 2
    /// it turns on.
    /// </summary>
    void EnterNextThreatTier()
    {
        if (ThreatTiers.Count > CurrentThreatTier + 1)
        {
            CurrentThreatTier += 1;
            UpdatellThreatAttacksList();
            SetUpThreatTierRequirements();
            showEndAlert = CurrentThreatTier > 1; // Equates to trigger at tenancles, eggs.
        }
    }

    /// <summary>
    /// The requirement belongs to the next tier (CurrentThreatTier + 1). It is copied so the
    /// condition's runtime state is not written into the shared asset. A null Condition means no
    /// requirement is hooked up.
    /// </summary>
    void SetUpThreatTierRequirements()
    {
        if (ThreatTiers.Count > CurrentThreatTier + 1 && ThreatTiers[CurrentThreatTier + 1].threatTierRequirement.Condition != null)
        {
            this.currentRequirement = BTBUtilities.CreateCopyScriptableObject<ThreatTierActivationRequirement>(ThreatTiers[CurrentThreatTier + 1].threatTierRequirement.Condition);
            this.currentRequirement.OnComplete += this.OnTierRequirementComplete;
            this.currentRequirement.SetUpCondition(ThreatTiers[CurrentThreatTier + 1].threatTierRequirement.RequiredBiome);
        }
    }

    public void StartAllConstantEffects()
    {
        for (int i = 0; i < this.activeThreatEffects.Count; i++)
        {
            this.activeThreatEffects[i].StartEffect();
        }
    }

    public void StopAllConstantEffects()
    {
        for (int i = 0; i < this.activeThreatEffects.Count; i++)
        {
            this.activeThreatEffects[i].StopEffect();
        }
    }

    /// <summary>
    /// Only the given tier's effects are added, not those of tiers in between. For example, with
    /// activatedEffectsTier -1, a call with 3 adds tier 3's effects; a later call with 2 then
    /// returns straight away.
    /// </summary>
    void ActivateThreatEffects(int threatTier)
    {
        if (threatTier <= activatedEffectsTier) { return; }
        activatedEffectsTier = threatTier;
        for (int i = 0; i < ThreatTiers[threatTier].ThreatEffects.Count; i++)
        {
            ThreatConstantEffect newA = BTBUtilities.CreateCopyScriptableObject<ThreatConstantEffect>(ThreatTiers[threatTier].ThreatEffects[i]);
            newA.OnEnter(this);
            activeThreatEffects.Add(newA);
        }
    }

    /// <summary>
    /// Collects the ambient effects of every unlocked tier that pass their validity check, picks
    /// one uniformly at random and returns a copy, or null if none pass.
    /// </summary>
    public ThreatAmbientEffect GetThreatAmbientEffect() // Should be called multiple times over game to play ambient threat animations, not just when a new wave starts.
    {
        List<ThreatAmbientEffect> validAmbients = new List<ThreatAmbientEffect>();
        for (int tierIndex = 0; tierIndex <= CurrentThreatTier; tierIndex++)
        {
            for (int attIndex = 0; attIndex < ThreatTiers[tierIndex].ThreatAmbients.Count; attIndex++)
            {
                if (ThreatTiers[tierIndex].ThreatAmbients[attIndex].EntryValidityCheck(this)) { validAmbients.Add(ThreatTiers[tierIndex].ThreatAmbients[attIndex]); }
            }
        }
        if (validAmbients.Count > 0)
        {
            int effectIndex = random.Next(0, validAmbients.Count);
            return BTBUtilities.CreateCopyScriptableObject<ThreatAmbientEffect>(validAmbients[effectIndex]);
        }
        return null;
    }

    /// <summary>
    /// Unsubscribes first because EnterNextThreatTier replaces currentRequirement with the next
    /// tier's copy.
    /// </summary>
    void OnTierRequirementComplete()
    {
        currentRequirement.OnComplete -= OnTierRequirementComplete;
        EnterNextThreatTier();
    }

    void UpdateThreatEffects()
    {
        for (int i = 0; i < this.activeThreatEffects.Count; i++)
        {
            this.activeThreatEffects[i].UpdateEffect();
        }
    }
    #endregion

    #region Attack initialisation
    /// <summary>
    /// Shows the attack marker on the building and a negative alert that uses the localized
    /// building name.
    /// </summary>
    public void ActivateThreatTargetUI(BuildingModule targetModule)
    {
        SceneReferenceController.SR.menuController.menuControllerThreat.ActivateAttackUI(targetModule.gameObject);
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_ThreatAttackObject", LocalizationManager.Localize(targetModule.objectName)), OutcomePanels.Negative);
    }
    
    /// <summary>
    /// Having a cooldown of startAttackCooldown now on this - causing the Drone not to be killed in the drone attack too often
    /// </summary>
    /// <param name="timeUntilWaveStart"></param>
    public void StartThreatWave(float timeUntilWaveStart = 0)
    {
        threatRevealed = true;
        ThreatActive = true; // The threat is now active

        if (attackWaveCooldown > 0) { return; }
        ThreatWave.timeUntilWaveStarts = timeUntilWaveStart;
        attackWaveCooldown = 140;
    }

    /// <summary>
    /// Having a cooldown of startAttackCooldown now on StartThreatWave
    /// </summary>
    /// <param name="timeUntilWaveStart"></param>
    public void StartModifiedThreatWave(float timeUntilWaveStart, float waveLength, int maxNumberOfAttacks, float attackCooldown)
    {
        ThreatWave.waveTimer = waveLength;
        ThreatWave.maxNumberofAttacks = maxNumberOfAttacks;
        ThreatWave.AttackCooldown = attackCooldown;
        StartThreatWave(timeUntilWaveStart);
    }
    /// <summary>
    /// Cuts the wave short by zeroing its remaining time rather than changing the threat state
    /// directly.
    /// </summary>
    public void StopCurrentThreatWave()
    {
        ThreatWave.waveTimer = 0.0f;
    }

    /// <summary>
    /// Darkness actions are set up to always attack and never just show the anomaly, and a building
    /// must wait 120 counts first.
    /// </summary>
    public void StartDarknessActions()
    {
        anomalyAppearanceChance = 0;
        attackChance = 1;
        timeUntilAttack = 120;
        ActiveInDarkness = true;
    }

    /// <summary>
    /// Gets a valid threat attack from the list, removing it from the possibility of being used for the rest of the wave or not.
    /// </summary>
    /// <param name="removeFromList"></param>
    /// <returns></returns>
    public ThreatPrimaryAttack GetThreatAttack(bool removeFromList = true) // Call repeatedly during a wave to get new attacks until the wave ends.
    {
        if (!ThreatWave.HasMoreAttacks()) { return null; }

        List<ThreatPrimaryAttack> validAttacks = GetAllValidThreatAttacks();
        // Targets from the previous attack are cleared so the new attack can pick any building.
        ClearAttackTargets();
        // Keeps only the remaining index pairs whose attack asset appears in the valid list;
        // Contains compares the asset objects themselves, not copies.
        SerializableVector2 index = PickThreatAttackIndex(ThreatWave.attacksLeftThisWave.Where(i => validAttacks.Contains(ThreatTiers[(int)i.x].ThreatAttacks[(int)i.y])).ToList());
        // (-1, -1) is PickThreatAttackIndex's result for an empty list.
        if (index.x < 0) { return null; }
        ThreatWave.currentThreatAttackIndex = index;
        // With removeFromList false, the caller can look at an attack while leaving it available
        // for later in the wave.
        if (removeFromList) { ThreatWave.attacksLeftThisWave.Remove(index); }
        return IndexToThreatAttack(index);
    }

    /// <summary>
    /// x selects the tier and y the attack within it, the same pairs stored in
    /// AllActiveThreatAttacks and the wave, so a saved pair maps back to the same asset.
    /// </summary>
    public ThreatPrimaryAttack IndexToThreatAttack(SerializableVector2 attackIndex) // Use our indexing system to return the selected attack - perfect for getting save attacks!
    {
        return BTBUtilities.CreateCopyScriptableObject<ThreatPrimaryAttack>(ThreatTiers[(int)attackIndex.x].ThreatAttacks[(int)attackIndex.y]);
    }

    /// <summary>
    /// Pick an attack index from a list of attack indexes
    /// </summary>
    public SerializableVector2 PickThreatAttackIndex(List<SerializableVector2> ValidAttacks = null)
    {
        ValidAttacks ??= ThreatWave.attacksLeftThisWave;
        if (ValidAttacks.Count > 0)
        {
            int attackPos = random.Next(0, ValidAttacks.Count);
            return ValidAttacks[attackPos];
        }
        return new SerializableVector2(-1, -1);
    }

    /// <summary>
    /// Return all valid threat attacks given current threat tier
    /// </summary>
    /// <returns></returns>
    public List<ThreatPrimaryAttack> GetAllValidThreatAttacks()
    {
        List<ThreatPrimaryAttack> validAttacks = new List<ThreatPrimaryAttack>();
        for (int tierIndex = 0; tierIndex <= CurrentThreatTier; tierIndex++)
        {
            for (int attIndex = 0; attIndex < ThreatTiers[tierIndex].ThreatAttacks.Count; attIndex++)
            {
                if (ThreatTiers[tierIndex].ThreatAttacks[attIndex].EntryValidityCheck(this)) { validAttacks.Add(ThreatTiers[tierIndex].ThreatAttacks[attIndex]); }
            }
        }
        return validAttacks;
    }

    /// <summary>
    /// The Unity bool conversion skips null and destroyed modules.
    /// </summary>
    public void AddTargetBuilding(BuildingModule bm)
    {
        if (bm)
        {
            attackableBuildings.Add(bm);
        }
    }

    public void RemoveTargetBuilding(BuildingModule bm)
    {
        if (bm)
        {
            attackableBuildings.Remove(bm);
        }
    }

    /// <summary>
    /// Tier 2 and above can also target buildings lit by UV.
    /// </summary>
    bool UVAttackable // If the threat manager can attack UV lit buildings
    {
        get
        {
            return CurrentThreatTier >= 2;
        }
    }

    /// <summary>
    /// Light ranges are refreshed first so litByUV is current. Buildings that have a light module
    /// are skipped, and when attackInLight is false the list comes back empty. The shared list is
    /// returned, not a copy.
    /// </summary>
    List<BuildingModule> GetAttackbleBuildings()
    {
        attackableBuildings.Clear();
        //first check which buildings are in the UV light
        SceneReferenceController.SR.areaLightManager.CheckAllLightRanges();

        for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++){
            BuildingModule bm = SceneReferenceController.SR.buildingManager.buildingModules[i];
            if (!bm.attackable) { continue; }
            if (bm.litByUV && !UVAttackable) { continue; } // Continue past this entry

            if (bm.lightModule != null) { continue; }

            if (attackInLight)
            {
                // check if building is operational
                if (bm.BuildingIntegrity <= 0) { continue; }
                if (bm.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete) { continue; }
                if (bm.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.Repairing) { continue; }
                if (bm.currentBuildingIntegrityState == BuildingModule.BuildingIntegrityState.MarkedForRepair) { continue; }
                if (!IsBuildingTypeValid(bm)) { continue; }
                
                AddTargetBuilding(bm);
            }
        }
        return attackableBuildings;
    }

    /// <summary>
    /// Acts as a blacklist: a match against buildingsToIgnore rejects the building.
    /// </summary>
    private bool IsBuildingTypeValid(BuildingModule bm)
    {
        for (int i = 0; i < buildingsToIgnore.Length; i++)
        {
            if (bm.buildingType == buildingsToIgnore[i])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// An empty type list means no type filter is applied.
    /// </summary>
    public List<BuildingModule> GetAllTargetableBuildings()
    {
        return GetAllTargetableBuildings(new List<BuildingTypesEnum>(), false);
    }

    /// <summary>
    /// Return WHITELIST of valid buildings for attack
    /// </summary>
    /// <param name="buildingTypes"></param>
    /// <returns></returns>
    public List<BuildingModule> GetAllTargetableBuildings(List<BuildingTypesEnum> buildingTypes, bool isWhitelist = true) // This method should either check attackable building types internally (more complex), or externally using a function like this.
    {
        List<BuildingModule> validBuildings = GenerateTargetableBuildingList(buildingTypes, isWhitelist);
        return validBuildings;
    }

    /// <summary>
    /// Buildings whose unique ID is already in the wave's buildingsHit are dropped. An empty
    /// buildingTypes skips type filtering whatever isWhitelist says; otherwise isWhitelist keeps
    /// only the listed types and false drops them.
    /// </summary>
    List<BuildingModule> GenerateTargetableBuildingList(List<BuildingTypesEnum> buildingTypes, bool isWhitelist = true)
    {
        GetAttackbleBuildings();

        // Previously hit buildings should never be in the list twice
        List<BuildingModule> validBuildingsPreviousBuilidngsRemoved = attackableBuildings.Where(x => !ThreatWave.buildingsHit.Contains(x.savableEntity.uniqueID)).ToList();

        List<BuildingModule> validBuildings;
        if (buildingTypes.Count > 0)
        {
            validBuildings = validBuildingsPreviousBuilidngsRemoved.Where(x => isWhitelist ? buildingTypes.Contains(x.buildingType) : !buildingTypes.Contains(x.buildingType)).ToList();
        }
        else
        {
            validBuildings = validBuildingsPreviousBuilidngsRemoved;
        }
        return validBuildings;
    }
    #endregion

    /// <summary>
    /// Clear the attack targets.
    /// </summary>
    public void ClearAttackTargets()
    {
        attackTargets.Clear();
    }


    public BuildingModule GetTargetedBuilding()
    {
        return GetTargetedBuilding(new List<BuildingTypesEnum>(), true);
    }


    /// <summary>
    /// Returns null once the wave's attack counter reaches its maximum or no building qualifies. A
    /// chosen building is added to attackTargets so later calls skip it.
    /// </summary>
    public BuildingModule GetTargetedBuilding(List<BuildingTypesEnum> buildingTypes, bool isWhitelist = true)
    {
        targetedBuildingModule = null;
        bool inEndgame = CurrentThreatTier >= 2;

        if (ThreatWave.attackCounter < ThreatWave.maxNumberofAttacks)
        {
            targetedBuildingModule = GetRandomBuilding(buildingTypes, inEndgame, isWhitelist);
        }

        if (targetedBuildingModule != null)
        {
            attackTargets.Add(targetedBuildingModule);
        }

        return targetedBuildingModule;
    }

    /// <summary>
    /// The list is shuffled first and then sorted with LINQ's stable OrderBy, so in the endgame
    /// Anomalous-biome buildings come first while the order inside each group stays random.
    /// </summary>
    BuildingModule GetRandomBuilding(List<BuildingTypesEnum> buildingTypes, bool inEndgame, bool isWhitelist)
    {
        List<BuildingModule> targetableBuildings = GenerateTargetableBuildingList(buildingTypes, isWhitelist);
        BTBUtilities.Shuffle(targetableBuildings);

        // In the endgame, buildings in the anomalous biome come first
        if (inEndgame)
        {
            targetableBuildings = targetableBuildings.OrderBy(x => x.buildingParentBiome.biomeType == BiomeTypes.Anomalous ? 0 : 1).ToList();
        }

        Vector3 hubPos = SceneReferenceController.SR.buildingManager.centralHubModule.transform.position;
        // Buildings closer than 150 units to the central hub are never picked.
        float noHubDistance = 150;

        foreach (BuildingModule module in targetableBuildings)
        {
            if (module.litByUV && !UVAttackable) { continue; }
            // Skip buildings that have residents
            if (module.allResidentialCrew.Count > 0) { continue; }

            // Skip buildings that are already targeted
            if (attackTargets.Contains(module)) { continue; }
            // Make sure it is outside the hub radius
            if (Vector3.Distance(module.transform.position, hubPos) < noHubDistance) { continue; }

            // In the endgame the first building that passes the checks is returned; otherwise the
            // building must also have a crew member in a role whose lifespan is above zero.
            if (inEndgame) { return module; }
            
            foreach (BuildingRole role in module.buildingRoles)
            {
                Crew crew = role.crewMemberInRole;
                if (crew != null && crew.crewLifespan > 0) { return module; }
            }
        }

        return null;
    }

    /// <summary>
    /// Plays the placement particle on the building with its height doubled, then starts a rumble
    /// at intensity 0.5. A null building returns before anything is played.
    /// </summary>
    public void RumbleBuilding(BuildingModule building, float rumbleDur)
    {
        List<BuildingModule> buildingsToRumble = new List<BuildingModule>() { building };
        if (building == null) { return; }

        foreach (BuildingModule obj in buildingsToRumble)
        {
            ParticleSystem particle = SceneReferenceController.SR.objectPlacement.PlayPlacementParticleSystem(obj.gameObject);
            particle.transform.localScale = new Vector3(particle.transform.localScale.x, particle.transform.localScale.y * 2, particle.transform.localScale.z);
        }

        StartCoroutine(RumbleBuilding(buildingsToRumble, rumbleDur, 0.5f));
    }

    /// <summary>
    /// Each frame every building jumps to a random point within rumbleIntensity of its start
    /// position on X and Z while keeping its current Y. Frames with zero deltaTime are skipped, so
    /// pausing neither uses up rumble time nor moves anything. Each building is put back at its
    /// start at the end.
    /// </summary>
    IEnumerator RumbleBuilding(List<BuildingModule> buildingsToSink, float rumbleDuration = 1f, float rumbleIntensity = 0.5f)
    {
        Dictionary<BuildingModule, Vector3> startingLocs = new Dictionary<BuildingModule, Vector3>();

        foreach (BuildingModule bm in buildingsToSink)
        {
            float terrainHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(bm.transform.position);
            Collider[] colliders = bm.GetComponentsInChildren<Collider>();
            Bounds bounds = new Bounds(bm.transform.position, Vector3.zero);
            foreach (Collider col in colliders)
            {
                bounds.Encapsulate(col.bounds); // Capture all clips - max boundaries.
            }

            Vector3 startPos = bm.transform.position;

            startingLocs[bm] = startPos;
        }

        // Rumble for the given time
        float rumbleTime = 0;
        while (rumbleTime < rumbleDuration)
        {
            if (Time.deltaTime > 0)
            {
                rumbleTime += Time.deltaTime;

                foreach (BuildingModule bm in buildingsToSink)
                {
                    Vector3 rumblePos = startingLocs[bm] + Random.insideUnitSphere * rumbleIntensity;
                    rumblePos.y = bm.transform.position.y; // Y pos is not subject to random movement
                    bm.transform.position = rumblePos;
                }
            }

            yield return null;
        }

        // Reset rumbling objects to starting positions
        foreach (BuildingModule bm in buildingsToSink)
        {
            bm.transform.position = startingLocs[bm];
        }
    }

    /// <summary>
    /// Rumbles like RumbleBuilding, then lowers each building on Y until it is below ground,
    /// destroys the first building in the list and places a 60-second under-attack icon at its
    /// original position.
    /// </summary>
    IEnumerator SinkBuildingOverTime(List<BuildingModule> buildingsToSink, float duration, float rumbleDuration = 1f, float rumbleIntensity = 0.5f)
    {
        Dictionary<BuildingModule, Vector3> startingLocs = new Dictionary<BuildingModule, Vector3>();
        Dictionary<BuildingModule, Vector3> endingLocs = new Dictionary<BuildingModule, Vector3>();

        float yOffset = 5f;

        foreach (BuildingModule bm in buildingsToSink)
        {
            float terrainHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(bm.transform.position);
            Collider[] colliders = bm.GetComponentsInChildren<Collider>();
            Bounds bounds = new Bounds(bm.transform.position, Vector3.zero);
            foreach (Collider col in colliders)
            {
                bounds.Encapsulate(col.bounds); // Capture all clips - max boundaries.
            }
            
            Vector3 startPos = bm.transform.position;
            startingLocs[bm] = startPos;
            Vector3 newPos = startPos;
            // Puts the top of the building below the terrain. For example, terrain height 10 and
            // collider height 8 give 10 - 8 - 5 = -3.
            newPos.y = terrainHeight - bounds.size.y - yOffset; // Place it just underneath the terrain height            

            endingLocs[bm] = newPos;
        }

        // Rumble for the given time
        float rumbleTime = 0;
        while (rumbleTime < rumbleDuration)
        {
            if (Time.deltaTime > 0)
            {
                rumbleTime += Time.deltaTime;

                foreach (BuildingModule bm in buildingsToSink)
                {
                    Vector3 rumblePos = startingLocs[bm] + Random.insideUnitSphere * rumbleIntensity;
                    rumblePos.y = bm.transform.position.y; // Y pos is not subject to random movement
    	            bm.transform.position = rumblePos;
                }
            }

            yield return null;
        }
        
        // Reset rumbling objects to starting positions
        foreach (BuildingModule bm in buildingsToSink)
        {
            bm.transform.position = startingLocs[bm];
        }

        // Sink for the specified duration
        float sinkTime = 0;
        while (sinkTime < duration)
        {
            sinkTime += Time.deltaTime;

            foreach (BuildingModule bm in buildingsToSink)
            {
                // On the last frame sinkTime / duration can go past 1; Lerp clamps it. A duration
                // of 0 skips this loop and the snap below does the move.
                float newY = Mathf.Lerp(startingLocs[bm].y, endingLocs[bm].y, sinkTime / duration);
                Vector3 pos = bm.transform.position;
                pos.y = newY;
                bm.transform.position = pos;
            }
            yield return null;
        }

        // Ensure the objects reach their final positions
        foreach (BuildingModule bm in buildingsToSink)
        {
            Vector3 newPos = startingLocs[bm];
            newPos.y = endingLocs[bm].y;
            // Snaps each building exactly onto its end position in case the last lerp step fell
            // short.
            bm.transform.position = endingLocs[bm];
        }

        SceneReferenceController.SR.buildingManager.DestroyBuilding(buildingsToSink[0], true);
        SceneReferenceController.SR.objectPlacement.SpawnTimedIconAtLocation(startingLocs[buildingsToSink[0]], SubTagTypes.UnderAttack, 60);
    }

    /// <summary>
    /// Added buildings of valid types get the light handler. Removed buildings lose it and their
    /// darkness tracker. A notification with no item lists changes nothing.
    /// </summary>
    private void TrackBuildingLitStatus(object sender, NotifyCollectionChangedEventArgs args)
    {
        IList addedItem = args.NewItems;
		IList removedItem = args.OldItems;
        BuildingModule bm;
		if (addedItem != null)
		{
			for (int i = 0; i < addedItem.Count; i++)
			{
				bm = addedItem[i] as BuildingModule;
				if (IsBuildingTypeValid(bm))
				{   
					bm.OnLit += HandleLightStatus;
				}
			}
		}

		if (removedItem != null)
		{
			for (int i = 0; i < removedItem.Count; i++)
			{
                bm = removedItem[i] as BuildingModule;
                
                bm.OnLit -= HandleLightStatus;
                RemoveBuildingTracker(bm);
            }
        }
    }

    /// <summary>
    /// Removes only the first tracker that matches the building.
    /// </summary>
    private void RemoveBuildingTracker(BuildingModule bm)
    {
		for (int i = 0; i < validBuildingsForDarknessActions.Count; i++)
		{
			if (validBuildingsForDarknessActions[i].bm.Equals(bm))
			{
                validBuildingsForDarknessActions.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// A lit building stops being tracked. A building that goes dark gets a new tracker starting at
	/// 0 and starts the darkness routine if darkness actions are enabled and none is running.
	/// </summary>
	private void HandleLightStatus(object sender, bool active)
	{
		BuildingModule bm = sender as BuildingModule;
        if (sender == null) { return; }

        if (active)
        {
            RemoveBuildingTracker(bm);
        }
        else
        {
            validBuildingsForDarknessActions.Add(new BuildingTracker() { bm = bm, tracker = 0 });
            if (activeInDarkness && ThreatInDarknessRoutine == null)
            {
                ThreatInDarknessRoutine = StartCoroutine(DoDarknessActions());
            }
        }
	}
        
    /// <summary>
    /// Pairs a building with the count that is compared against timeUntilAttack; both are saved
    /// side by side.
    /// </summary>
    protected class BuildingTracker
    {
        public BuildingModule bm;
		public int tracker;
    }

    /// <summary>
    /// Returns the first tracker, in the order buildings went dark, that has reached
    /// timeUntilAttack and whose building is built, intact and not marked for or under repair;
    /// returns null if there is none.
    /// </summary>
    BuildingModule GetTargetForDarknessAction(List<BuildingTracker> buildingTrackers)
    {
        for (int i = 0; i < buildingTrackers.Count; i++)
        {
            if (buildingTrackers[i].tracker >= timeUntilAttack
                && buildingTrackers[i].bm.BuildingIntegrity > 0
                && buildingTrackers[i].bm.BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete
                && buildingTrackers[i].bm.currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.Repairing
                && buildingTrackers[i].bm.currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.MarkedForRepair)
            {
                return buildingTrackers[i].bm;
            }
        }

        return null;
    }

    private IEnumerator DoDarknessActions()
    {
        yield return null;
	}

    /// <summary>
    /// Buildings are stored by unique ID, and "-1" stands for no target building. Darkness trackers
    /// are split into two arrays that share the same index.
    /// </summary>
    public object SaveData()
    {
        string targetBuildingUniqueID = "-1";
        if (targetedBuildingModule != null)
        {
            targetBuildingUniqueID = targetedBuildingModule.savableEntity.uniqueID;
        }
        List<string> buildingsDOT = new List<string>(buildingsToReceiveDOT.Count);
        for (int i = 0; i < buildingsToReceiveDOT.Count; i++)
        {
            buildingsDOT.Add(buildingsToReceiveDOT[i].savableEntity.uniqueID);
        }

        string[] validbfda = new string[validBuildingsForDarknessActions.Count];
        int[] validTrackers = new int[validBuildingsForDarknessActions.Count];
        for (int i = 0; i < validBuildingsForDarknessActions.Count; i++)
        {
			validbfda[i] = validBuildingsForDarknessActions[i].bm.savableEntity.uniqueID;
			validTrackers[i] = validBuildingsForDarknessActions[i].tracker;
		}

        SaveEntityData saveData = new SaveEntityData()
        {
            threatActive = threatActive,
            uvMode = uvMode,
            wave = ThreatWave,
            targetBuildingModuleUID = targetBuildingUniqueID,
            buildingDOTIDs = buildingsDOT,
            activeInDark = activeInDarkness,
            countDown = countdownToDarknessAction,
            validBuildingsForDarknessActions = validbfda,
            buildingTrackers = validTrackers,
            threatRevealed = threatRevealed,
            isGatherGenomeTaskComplete = isGatherGenomeTaskComplete,
            threatTier = CurrentThreatTier,
            currentThreatType = CurrentThreatState,
            stateSaveData = CurrentThreatState.SaveData(),
            droneDestroyedEventHasOccured = droneDestroyedEventHasOccured,
        };
        return saveData;
    }

    /// <summary>
    /// Tier, flags and darkness trackers come straight from the save. The wave is replaced only if
    /// the threat was already revealed; otherwise the current ThreatWave stays.
    /// </summary>
    public void LoadData(object loadData)
    {
        SaveEntityData SaveData = (SaveEntityData)loadData;
        isGatherGenomeTaskComplete = SaveData.isGatherGenomeTaskComplete;
        CurrentThreatTier = SaveData.threatTier;
        // Same rule as EnterNextThreatTier, so the alert matches the loaded tier.
        showEndAlert = CurrentThreatTier > 1;
        countdownToDarknessAction = SaveData.countDown;

        // Set through the property so the darkness coroutine can start.
        ActiveInDarkness = SaveData.activeInDark;

        threatRevealed = SaveData.threatRevealed;
        droneDestroyedEventHasOccured = SaveData.droneDestroyedEventHasOccured;
        UpdatellThreatAttacksList();

        if (SaveData.threatRevealed)
        {
            ThreatWave = SaveData.wave;
            ThreatWave.LoadWave(threatInactiveTimePeriod, baseDuration, baseAttackCooldown, attackDamage, baseTimeBetweenWaves, stateMultipliers, attackNumberMultipliers, SaveData.wave);
        }

        // Refreshes the attackable building list against the loaded world.
        GetAttackbleBuildings();
        // "-1" is the no-target marker written by SaveData.
        if (SaveData.targetBuildingModuleUID != "-1")
        {
            targetedBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.targetBuildingModuleUID);
        }
        
		// The index i is kept for buildingTrackers even when a building is skipped, so each count
		// stays with its own building.
		for (int i = 0; i < SaveData.validBuildingsForDarknessActions.Length; i++)
		{
			BuildingModule newBuildingModule = SceneReferenceController.SR.prefabManager.GetUniqueBuildingModule(SaveData.validBuildingsForDarknessActions[i]);
            if (newBuildingModule == null)
            {
                continue;
            }
            validBuildingsForDarknessActions.Add(new BuildingTracker() { bm = newBuildingModule, tracker = SaveData.buildingTrackers[i] });
		}

        CurrentThreatState = new ThreatInactiveState(this); // Run this as the Tween.OnComplete cannot execute a method like CurrentThreatState = new ThreatInactiveState(this); themselves ("access ref to static field within itself")
        if (CurrentThreatState != null)
        {
            Tween.Delay(1).OnComplete(() => // this is important for certain resets of the game that initialise twice - and would break this without this.
            {
                LoadThreatState(SaveData.currentThreatType, SaveData.stateSaveData);
            });
        }
        // Set through the property so a saved active threat starts ThreatLoop when it changes from
        // inactive.
        ThreatActive = SaveData.threatActive;

    }

    /// <summary>
    /// The loaded state gets this manager as its Manager, the placeholder state is exited, and only
    /// then is the saved state put in place and given its data.
    /// </summary>
    void LoadThreatState(ThreatBaseState state, object stateSaveData)
    {
        state.Manager = this;
        CurrentThreatState.ExitState();
        CurrentThreatState = state;
        CurrentThreatState.LoadData(stateSaveData);
    }

    #region Unlock States
    /// <summary>
    /// Each UV button can be pressed only while UV mode is unlocked.
    /// </summary>
    public void SetUVModeUnlockState()
    {
        foreach (UnityEngine.UI.Button button in SceneReferenceController.SR.menuController.menuControllerThreat.ultraVioletButtons)
        {
            button.interactable = SceneReferenceController.SR.upgradeController.isUVModeUnlocked;
        }
    }
    #endregion

    /// <summary>
    /// Snapshot written by SaveData and read back by LoadData.
    /// </summary>
    [System.Serializable]
    public struct SaveEntityData
    {
        public bool threatActive;
        public bool uvMode;
        public Wave wave;
        public ThreatBaseState currentThreatType;
        /// <summary>
        /// "-1" when no building was targeted.
        /// </summary>
        public string targetBuildingModuleUID;
        public List<string> buildingDOTIDs;
        /// <summary>
        /// Same index as buildingTrackers.
        /// </summary>
        public string[] validBuildingsForDarknessActions;
        public int[] buildingTrackers;

        //Anomaly in darkness
        public bool activeInDark;
        public int countDown;
        public bool threatRevealed;
        public bool isGatherGenomeTaskComplete;
        public int threatTier;
        /// <summary>
        /// Whatever CurrentThreatState.SaveData returned; it is passed unchanged to that state's
        /// LoadData.
        /// </summary>
        public object stateSaveData;
        public bool droneDestroyedEventHasOccured;
    }
}
