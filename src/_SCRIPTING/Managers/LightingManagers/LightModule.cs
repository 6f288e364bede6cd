/*
 * Drives one building's spotlight: whether it is lit, its colour, its cone angles and range, its
 * shadow quality and its save state. A half-second coroutine started in Start polls the building's
 * power and function state through SetLightRadiusSpotAngle, and that method switches the light on
 * or off. The switch runs the delayed LightOn coroutine, or LightOff, and each keeps the shared
 * area-light manager and the terrain light grid in step. Whether defaults are in use and which
 * settings are active decide both the range and the cone. Biome, emergency and UV state decide the
 * colour through DeterminCurrentLightType and SetLightColor. A culling manager calls CullLight and
 * DistanceFromCameraCheck to scale shadows by camera distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

/// <summary>
/// Attached to a building; it reads and writes state on the linked BuildingModule and calls
/// scene-wide managers through SceneReferenceController.SR.
/// </summary>
[System.Serializable]
public class LightModule : MonoBehaviour, ISaveable, IModdable, IBuildingFunctions
{
    /// <summary>
    /// Holds the values exposed for modding; SetModdableValuesVariable copies the live multiplier
    /// into it and SyncModdableValues reads it back.
    /// </summary>
    [SerializeField]
    private ModdableValues moddableValues;
    /// <summary>
    /// When true, range and angles come from lightSettingsSC; when false, they come from
    /// ActiveLightSettings. Change it through UseDefaultSettings so the grid and spotlight follow.
    /// </summary>
    private bool useDefaultSettings = true;
    /// <summary>
    /// These four in-range collections are filled from outside this class;
    /// OnActiveLightSettingsChanged clears Lit on every entry before the ranges are checked again.
    /// </summary>
    public System.Collections.Generic.HashSet<Resource> resourcesInRange = new System.Collections.Generic.HashSet<Resource>(0);
    public System.Collections.Generic.List<BuildingModule> buildingsInRange = new System.Collections.Generic.List<BuildingModule>(0);
    public System.Collections.Generic.HashSet<Habitat> habitatsInRange = new System.Collections.Generic.HashSet<Habitat>(0);
    public System.Collections.Generic.HashSet<AnomalyTumor> tumorsInRange = new System.Collections.Generic.HashSet<AnomalyTumor>(0);
    /// <summary>
    /// Scales the light range into the building's area-of-effect cube: a range of 40 with the
    /// default 2 gives an 80 by 80 by 80 cube.
    /// </summary>
    [SerializeField]
    private float areaOfEffectMultiplier = 2f;
    /// <summary>
    /// True until the first LightOn coroutine finishes. It is saved and restored with the building.
    /// </summary>
    bool lightFirstSwitchOn = true;
    /// <summary>
    /// Both wait objects are created once and reused, so the polling and LightOn coroutines do not
    /// allocate a new one on every wait.
    /// </summary>
    WaitForSeconds checkLightDelay = new WaitForSeconds(0.5f);
    WaitForSeconds turnOffFlickerDelay = new WaitForSeconds(4f);
    [Header("Light")]
    public LightSettingsSC lightSettingsSC;
    public LightSettingsSC LimitedRangeLightSettingsSC;
    [SerializeField]
    Light mainSpotLight;

    public LightFlickerEffect lightFlicker;
    [SerializeField]
    public HDAdditionalLightData currentLightHD;
    [SerializeField]
    public HDAdditionalLightData currentLightHDVolumetric;
    /// <summary>
    /// Starts at -1 so the first distance check always applies a level, since no band index in
    /// distanceLimits is -1.
    /// </summary>
    int currentShadowRes = -1;
    /// <summary>
    /// Camera-distance bands in ascending order for shadow resolution; the nearer the band, the
    /// higher the level DistanceFromCameraCheck picks.
    /// </summary>
    float[] distanceLimits = new float[]
    {
        300,
        400,
        500
    };

    /// <summary>
    /// Latch for SetLightRadiusSpotAngle. It is set when a switch-on sequence starts and cleared
    /// when the light goes off, so the sequence runs once for each transition and not on every
    /// poll.
    /// </summary>
    [SerializeField]
    bool isLightEffectActivated;

    [SerializeField]
    public BuildingModule buildingModule;

    /// <summary>
    /// Lazily filled from lightSettingsSC by the ActiveLightSettings getter, so reads never see
    /// null.
    /// </summary>
    LightSettings activeLightSettings;
    /// <summary>
    /// Turning defaults on passes the current active settings as the old ones and lightSettingsSC
    /// as the new ones; turning them off passes the reverse. The old range is cleared from the
    /// terrain grid and the new range is applied.
    /// </summary>
    public bool UseDefaultSettings
    {
        get { return useDefaultSettings; }
        set
        {
            // Only a real change reacts, so setting the same value twice triggers no grid or
            // spotlight work.
            if (useDefaultSettings != value)
            {
                useDefaultSettings = value;
                
                if (useDefaultSettings)
                {
                    OnActiveLightSettingsChanged(ActiveLightSettings, lightSettingsSC.lightSettings);
                }
                else
                {
                    OnActiveLightSettingsChanged(lightSettingsSC.lightSettings, ActiveLightSettings);
                }
            }
        }
    }
    /// <summary>
    /// When defaults are off, a new value first calls OnActiveLightSettingsChanged with the old
    /// getter value and then stores the new one. When defaults are on, it only stores the value,
    /// and the grid refresh happens once UseDefaultSettings is later set to false.
    /// </summary>
    public LightSettings ActiveLightSettings
    {
        get
        {
            if (activeLightSettings == null)
            {
                activeLightSettings = lightSettingsSC.lightSettings;
            }
            return activeLightSettings;
        }
        set
        {
            if (activeLightSettings != value)
            {
                if (!UseDefaultSettings)
                {
                    OnActiveLightSettingsChanged(ActiveLightSettings, value);
                }

                activeLightSettings = value;
            }
        }
    }

    /// <summary>
    /// The animator parameter "On" is hashed once and reused by every SetBoolParam call.
    /// </summary>
    int onHash = Animator.StringToHash("On");

    /// <summary>
    /// Only set once the light has actually come on: at the end of LightOn, right away in the
    /// unpowered switch-on path, in ImmediateLightOn, or by LoadData. It is cleared by LightOff and
    /// by the unpowered switch-off path.
    /// </summary>
    public bool isLightOn { get; private set; }
    LightType currentLightType;

    [Header("Light Audio")]
    [SerializeField]
    AudioSource lightPowerOnAudioSource;
    [SerializeField]
    AudioSource lightPowerOffAudioSource;

    [Header("Light Snap Points")]
    public AttachmentSlot attachmentSlot;

    [Header("Other")]
    [SerializeField]
    private bool setAttackableOnLight;

    [Serializable]
    public class AttachmentSlot
    {
        public GameObject snapPoint;
        public UVAttachmentModule attachedModule;
        public bool hasSnapped;
    }

    /// <summary>
    /// Loop flag for the UpdateLight coroutine; ToggleLightUpdate sets it and restarts the
    /// coroutine.
    /// </summary>
    [SerializeField]
    private bool updatingLight;
    /// <summary>
    /// Handle kept so ToggleLightUpdate can stop the previous polling loop before starting another;
    /// only one loop runs at a time.
    /// </summary>
    private Coroutine updateLightCoroutine;
    public Vector3 cachedPosition
    {
        get;
        private set;
    }
    public float radius
    {
        get;
        private set;
    }

    /// <summary>
    /// Last culled state passed to CullLight. SetLightRadiusSpotAngle also reads it so a culled
    /// light is not given a visible volumetric object when it switches on.
    /// </summary>
    bool culled = false;

    /// <summary>
    /// Handle to the running colour transition, so TransitionLightColour can stop it before
    /// starting a new one.
    /// </summary>
    IEnumerator smoothTransitionLightColour;

    /// <summary>
    /// Set only by OnUVModeChange; DeterminCurrentLightType treats it as forcing UV colour.
    /// </summary>
    public bool isUVEffectActivated;
    /// <summary>
    /// True while FlickerLightCoroutine runs; CheckLightRangeConditions then picks the
    /// limited-range settings.
    /// </summary>
    bool lightFlickerAttack = false;
    [Serializable]
    public struct ModdableValues
    {
        public float maxIntensity;
        public float areaOfEffectMultiplier;
    }

    /// <summary>
    /// Switches the flicker component on and starts polling, then sets the starting colour. A
    /// central hub lights its grid and sets its cone straight away, without waiting for the polling
    /// loop. Shadows then take the player's shadow toggle and level, and the radius and position
    /// used by other systems are cached.
    /// </summary>
    public void Start()
    {
        // Light
        LightFlickerOn();
        ToggleLightUpdate(true);
        SetLightColor(DeterminCurrentLightType());

        if (buildingModule.buildingType == BuildingTypesEnum.CentralHub)
        {
            SceneReferenceController.SR.areaLightManager.CheckAllRanges();
            SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, true);
            currentLightHD.SetSpotAngle(lightSettingsSC.lightSettings.outerAngle, lightSettingsSC.lightSettings.innerAngle);
        }
        currentLightHD.EnableShadows(SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.shadowToggle);
        currentLightHD.SetShadowResolutionLevel(SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.shadowSetting);
        mainSpotLight.shadowResolution = (UnityEngine.Rendering.LightShadowResolution)SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.shadowSetting;

        

        // radius and cachedPosition are only written here, so they keep the values from Start.
        radius = GetLightRange();
        cachedPosition = transform.position;
    }

    /// <summary>
    /// Lazily asks the biome controller for biomes within 2 of this position and caches the list.
    /// OnPlacementComplete and LoadData assign it directly to refresh it.
    /// </summary>
    public List<Biome> BiomesInRange
    {
        get
        {
            if (biomesInRange == null)
            {
                biomesInRange = BiomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(this.transform.position, 2);
            }
            return biomesInRange;
        }
        set
        {
            biomesInRange = value;
        }
    }
    List<Biome> biomesInRange;

    /// <summary>
    /// Handler for the threat manager's UV toggle. Turning UV on only takes effect for central
    /// hubs, mini hubs, or a light whose attached module is active; turning it off always clears
    /// the flag. Either way the colour fades over 1 second to whatever DeterminCurrentLightType now
    /// returns.
    /// </summary>
    public void OnUVModeChange(object o, bool newState)
    {
        if (newState)
        {
            if (buildingModule.buildingType == BuildingTypesEnum.CentralHub || 
                buildingModule.buildingType == BuildingTypesEnum.MiniHub ||
                (attachmentSlot.attachedModule != null && attachmentSlot.attachedModule.attachmentActive))
            {
                isUVEffectActivated = true;
            }
        }
        else
        {
            isUVEffectActivated = false;
        }
        TransitionLightColour(1, DeterminCurrentLightType());
    }

    /// <summary>
    /// Same choice as GetLightRange, but it returns the whole settings object.
    /// </summary>
    public LightSettings GetActiveLightSettings()
    {
        if (useDefaultSettings)
        {
            return lightSettingsSC.lightSettings;
        }
        else
        {
            return ActiveLightSettings;
        }
    }
    /// <summary>
    /// Returns placeableRange from the defaults or from the active settings. The terrain grid, the
    /// area of effect and every range check use this value.
    /// </summary>
    public float GetLightRange()
    {
        if (useDefaultSettings)
        {
            return lightSettingsSC.lightSettings.placeableRange;
        }
        else
        {
            return ActiveLightSettings.placeableRange;
        }
    }
    /// <summary>
    /// Called with old and new settings when the range source changes. It retargets the cone,
    /// clears the grid squares lit under the old range and marks every tracked object unlit. If the
    /// light is on, it rechecks ranges and restarts LightOn without flicker, which relights the
    /// grid with the new range after a 4-second wait. If the light is off, it resets every light
    /// grid area before rechecking ranges.
    /// </summary>
    public void OnActiveLightSettingsChanged(LightSettings originalLightSettings, LightSettings newLightSettings)
    {
        // Spotlight range
        TriggerSpotlightRangeChange(.5f, newLightSettings.outerAngle, newLightSettings.innerAngle);

        // Terrain grid
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, originalLightSettings.placeableRange, originalLightSettings.placeableRange / 8, false);

        // ElementAt is used because HashSet has no indexer; buildingsInRange is a List but goes
        // through the same pattern.
        for (int i = 0; i < resourcesInRange.Count; i++)
        {
            resourcesInRange.ElementAt(i).Lit = false;
        }

        for (int i = 0; i < habitatsInRange.Count; i++)
        {
            habitatsInRange.ElementAt(i).Lit = false;
        }

        for (int i = 0; i < buildingsInRange.Count; i++)
        {
            buildingsInRange.ElementAt(i).Lit = false;
        }

        for (int i = 0; i < tumorsInRange.Count; i++)
        {
            tumorsInRange.ElementAt(i).Lit = false;
        }

        if (isLightOn)
        {
            SceneReferenceController.SR.areaLightManager.CheckAllRanges();
            StartCoroutine(LightOn(false));
        }
        else
        {
            SceneReferenceController.SR.areaLightManager.SetAllLightGridAreasOn();
            SceneReferenceController.SR.areaLightManager.CheckAllRanges();
        }
    }

    /// <summary>
    /// Subscribed in OnConnectionCompleteFemale when the attachment connects before it has finished
    /// building. If UV mode is already on, it applies UV to this light and marks every building in
    /// range as lit by UV.
    /// </summary>
    private void OnAttachmentBuildingConstructionComplete(object sender, bool complete)
    {
        if (SceneReferenceController.SR.threatManager.UVMode)
        {
            OnUVModeChange(this, true);

            for (int i = 0; i < buildingsInRange.Count; i++)
            {
                buildingsInRange[i].litByUV = true;
            }
        }
    }

    /// <summary>
    /// The reverse of the handler above. Each building in range is passed back to the area-light
    /// manager, because another UV source may still light it.
    /// </summary>
    private void OnAttachmentBuildingDestroyed(object sender, bool destroyed)
    {
        if (SceneReferenceController.SR.threatManager.UVMode)
        {
            OnUVModeChange(this, false);

            for (int i = 0; i < buildingsInRange.Count; i++)
            {
                SceneReferenceController.SR.areaLightManager.CheckBuildingLitByUV(buildingsInRange[i]);
            }
        }
    }

    /// <summary>
    /// Paired with OnDisable so the culling manager and the UV toggle event never keep a reference
    /// to a disabled light.
    /// </summary>
    public void OnEnable()
    {
        SceneReferenceController.SR.unlitObjectCullingManager.RegisterLight(this);
        SceneReferenceController.SR.threatManager.OnUVModeToggle += OnUVModeChange;
    }

    public void OnDisable()
    {
        SceneReferenceController.SR.unlitObjectCullingManager.DeregisterLight(this);
        SceneReferenceController.SR.threatManager.OnUVModeToggle -= OnUVModeChange;
    }

    /// <summary>
    /// Stops any running poll before starting a new one, so calling this twice in a row still
    /// leaves one loop.
    /// </summary>
    public void ToggleLightUpdate(bool toggle)
    {
        updatingLight = toggle;
        if (updateLightCoroutine != null) StopCoroutine(updateLightCoroutine);
        if (updatingLight)
        {
            updateLightCoroutine = StartCoroutine(UpdateLight());
        }
    }

    /// <summary>
    /// Every 0.5 seconds it re-evaluates the on/off state and resizes the area of effect from the
    /// current range. The state check runs again right after each wait, so changes are picked up on
    /// both sides of the delay.
    /// </summary>
    public IEnumerator UpdateLight()
    {
        while (updatingLight)
        {
            SetLightRadiusSpotAngle();

            Vector3 vectorAreaOfEffect = new Vector3(GetLightRange() * areaOfEffectMultiplier, GetLightRange() * areaOfEffectMultiplier, GetLightRange() * areaOfEffectMultiplier);
            buildingModule.UpdateAreaOfEffectSize(vectorAreaOfEffect);

            yield return checkLightDelay;

            SetLightRadiusSpotAngle();
        }
    }

    public void SetLightIntensity(float intensity)
    {
        mainSpotLight.intensity = intensity;
        currentLightHD.UpdateAllLightValues();
    }

    /// <summary>
    /// The on/off state machine, split on whether the building needs power. The powered path
    /// switches the light on through the delayed LightOn, so isLightOn turns true about 8 seconds
    /// later. The unpowered path sets isLightOn and lights the grid at once. Both paths switch the
    /// light off only when isLightOn is true.
    /// </summary>
    public void SetLightRadiusSpotAngle()
    {
        if (buildingModule.requiresPower)
        {
            if (buildingModule.FullyFunctional)
            {
                if (isLightEffectActivated == false)
                {
                    // The collider scale grows to height 8 while the light is on and returns to 4
                    // when it goes off; X is kept and copied into Z.
                    isLightEffectActivated = true;

                    // Bit of a hack
                    float scaleX = buildingModule.buildingVolumeCollider.transform.localScale.x;
                    buildingModule.buildingVolumeCollider.transform.localScale = new Vector3(scaleX, 8, scaleX);

                    lightPowerOnAudioSource.Play();
                    buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, true);
                    StartCoroutine(LightOn(false));
                }
            }
            else
            {
                // Reached on every poll while the building is not fully functional, so the
                // isLightOn check keeps the off sequence from repeating.
                if (isLightOn == true)
                {
                    isLightEffectActivated = false;

                    buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, false);
                    float scaleX = buildingModule.buildingVolumeCollider.transform.localScale.x;
                    buildingModule.buildingVolumeCollider.transform.localScale = new Vector3(scaleX, 4, scaleX);
                    lightPowerOffAudioSource.Play();
                    LightFlickerOff();
                    LightOff();
                }
            }
        }
        else
        {
            // Buildings that do not need power switch on with the default cone and a flickering
            // LightOn. Unlike the powered path, they light the grid right away.
            if (buildingModule.FullyFunctional)
            {
                if (isLightEffectActivated == false)
                {
                    isLightEffectActivated = true;

                    currentLightHD.SetSpotAngle(lightSettingsSC.lightSettings.outerAngle, lightSettingsSC.lightSettings.innerAngle);
                        
                    currentLightHDVolumetric.gameObject.SetActive(!culled);
                    mainSpotLight.gameObject.SetActive(true);
                    StartCoroutine(LightOn());

                    if (!isLightOn)
                    {
                        SceneReferenceController.SR.areaLightManager.CheckAllRanges();
                        isLightOn = true;
                        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, true);

                        // A beacon that switches on destroys any other beacon within its range.
                        if (buildingModule.buildingType == BuildingTypesEnum.Beacon)
                        {
                            RemoveInRangeFlares();
                        }
                    }
                }
            }
            else
            {
                // Both lights are hidden on every non-functional poll, even after the off
                // transition has already run.
                currentLightHDVolumetric.gameObject.SetActive(false);
                mainSpotLight.gameObject.SetActive(false);
                if (isLightOn == true)
                {
                    isLightEffectActivated = false;

                    SceneReferenceController.SR.areaLightManager.CheckAllRanges();
                    isLightOn = false;
                    SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, false);
                    SceneReferenceController.SR.areaLightManager.SetAllLightGridAreasOn();
                }
            }
        }
    }

    void ThreatPartialReveal()
    {
        if (lightFirstSwitchOn)
        {
            if (this.buildingModule.buildingType != BuildingTypesEnum.CentralHub)
            {
                int randomChance = UnityEngine.Random.Range(0, 10);
            }
        }
    }

    /// <summary>
    /// Holds the coroutine started by StartFlickering, so ImmediateLightOn can stop it.
    /// </summary>
    IEnumerator flickerRoutine;
    /// <summary>
    /// Flicker settings saved before a flicker attack and restored by ResetLightFlicker.
    /// </summary>
    float prevMinIntensity;
    float prevMaxIntensity;
    int prevSmoothing = 1;
    /// <summary>
    /// Switch-on sequence that takes about 8 seconds: two 4-second waits. After the first wait it
    /// shows the light, applies the active cone to both lights (central hubs excluded) and lights
    /// the grid. With lightFlicker it also refreshes the colour and, after the second wait, softens
    /// the flicker. Only at the end does it set isLightOn, make the building attackable if
    /// configured, clear the first-switch flag and report the building as in light.
    /// </summary>
    public IEnumerator LightOn(bool lightFlicker = true)
    {
        if (lightFlicker)
        {
            ThreatPartialReveal();
        }

        yield return turnOffFlickerDelay;

        LightFlickerOn();

        mainSpotLight.gameObject.SetActive(true);
        if (buildingModule.buildingType != BuildingTypesEnum.CentralHub)
        {
            currentLightHD.SetSpotAngle(this.ActiveLightSettings.outerAngle, this.ActiveLightSettings.innerAngle);
            currentLightHDVolumetric.SetSpotAngle(this.ActiveLightSettings.outerAngle, this.ActiveLightSettings.innerAngle);
            currentLightHD.UpdateAllLightValues();
        }
        SceneReferenceController.SR.areaLightManager.CheckAllRanges();
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, true);

        if (lightFlicker)
        {
            SetLightColor(DeterminCurrentLightType());
        }

        yield return turnOffFlickerDelay;
        if (lightFlicker)
        {
            LightFlickerOff();
        }

        isLightOn = true;

        if (setAttackableOnLight)
        {
            if (buildingModule.attackable == false)
            {
                buildingModule.attackable = true;
            }
        }
        lightFirstSwitchOn = false;
        buildingModule.InLight(true);
    }


    /// <summary>
    /// Only the outer spot angle is animated. It starts from the light's current angle, and Lerp
    /// clamps the fraction so an overshooting last frame stays at the target. With a duration of 0
    /// or less the loop is skipped and the angle snaps. The callback runs after the final value is
    /// set.
    /// </summary>
    public IEnumerator SmoothAngleTransition(float targetOuterAngle, float targetInnerAngle, float duration, System.Action callback = null)
    {
        float originalOuterAngle = mainSpotLight.spotAngle;

        float currentTime = 0f;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            float t = Mathf.Lerp(originalOuterAngle, targetOuterAngle, currentTime / duration);
            mainSpotLight.spotAngle = t;

            yield return null;
        }

        // Set values to targetAngle to ensure that it's fully lerped
        mainSpotLight.spotAngle = targetOuterAngle;
        callback?.Invoke();
    }

    /// <summary>
    /// Only incandescent lights react. One that is under a flicker attack, or that sits in a
    /// DarkGlows biome without an active attachment, switches to the limited-range settings. Any
    /// other incandescent light returns to defaults. ActiveLightSettings is assigned before
    /// UseDefaultSettings: going from defaults to limited, the first assignment only stores the
    /// value and the second triggers the single grid refresh from default to limited.
    /// </summary>
    public void CheckLightRangeConditions()
    {
        bool inDarkGlows = false;

        for(int i = 0; i < BiomesInRange.Count; i++)
        {
            if(BiomesInRange[i].biomeType == BiomeTypes.DarkGlows)
            {
                inDarkGlows = true;
                break;
            }
        }


        if (buildingModule.buildingType != BuildingTypesEnum.IncandescentLight)
        {
            return;
        }
        
        if(lightFlickerAttack || 
            (inDarkGlows) && (attachmentSlot.attachedModule == null || attachmentSlot.attachedModule.attachmentActive == false))
        {
            ActiveLightSettings = LimitedRangeLightSettingsSC.lightSettings;
            this.UseDefaultSettings = false;
        }
        else
        {
            ActiveLightSettings = lightSettingsSC.lightSettings;
            this.UseDefaultSettings = true;
        }
    }

    /// <summary>
    /// With no angles given, it retargets to the active settings' angles.
    /// </summary>
    public void ResetSpotLightRange(float dur)
    {
        TriggerSpotlightRangeChange(dur);
    }

    float _targetOuterAngle;
    float _targetInnerAngle;

    /// <summary>
    /// A negative angle stands for "use the active settings". For example, (1, 30) keeps the outer
    /// angle at 30 and takes the inner angle from ActiveLightSettings.
    /// </summary>
    public void TriggerSpotlightRangeChange(float duration = 1, float targetOuterAngle = -1, float targetInnerAngle = -1)
    {
        if (targetOuterAngle < 0)
        {
            _targetOuterAngle = this.ActiveLightSettings.outerAngle;
        }
        else
        {
            _targetOuterAngle = targetOuterAngle;
        }

        if (targetInnerAngle < 0)
        {
            _targetInnerAngle = this.ActiveLightSettings.innerAngle;
        }
        else
        {
            _targetInnerAngle = targetInnerAngle;
        }
        SetLightSpotAngle();
    }

    void SetLightSpotAngle()
    {
        currentLightHD.SetSpotAngle(_targetOuterAngle, _targetOuterAngle);
        currentLightHDVolumetric.SetSpotAngle(_targetOuterAngle, _targetInnerAngle);
    }

    /// <summary>
    /// Starts a flicker attack and keeps its handle so ImmediateLightOn can cut it short.
    /// </summary>
    public void StartFlickering(float duration, Vector2 offDurRange, Vector2 onDurRange, float finalOffTimer = 1)
    {
        flickerRoutine = FlickerLightCoroutine(duration, offDurRange, onDurRange, finalOffTimer);
        StartCoroutine(flickerRoutine);
    }

    /// <summary>
    /// Flicker attack. It saves the flicker settings and forces a full 0–5000 soft flicker for 1.5
    /// seconds. It then toggles the spotlight for the rest of totalDuration, holds the light off
    /// for finalOffTimer, turns it on, waits 1.5 seconds more and restores the flicker settings.
    /// </summary>
    IEnumerator FlickerLightCoroutine(float totalDuration, Vector2 offDurRange, Vector2 onDurRange, float finalOffTimer)
    {
        float transitionTime = 1.5f;
        lightFlickerAttack = true;

        prevMinIntensity = lightFlicker.minIntensity;
        prevMaxIntensity = lightFlicker.maxIntensity;
        prevSmoothing = lightFlicker.smoothing;

        lightFlicker.minIntensity = 0;
        lightFlicker.maxIntensity = 5000;
        lightFlicker.softFlicker = true;
        lightFlicker.smoothing = 1;
        lightFlicker.enabled = true;
        yield return new WaitForSeconds(transitionTime);
        // The 1.5-second ramp counts toward the total. For example, 5 seconds leaves 3.5 seconds
        // of toggling, and 1 second leaves none.
        totalDuration -= transitionTime;

        if(totalDuration < 0)
        {
            totalDuration = 0;
        }

        // Maps the light state to the range for how long to hold it: true (on) uses offDurRange
        // and false uses onDurRange. The lookup is done before each toggle, so the wait after
        // entering a state comes from that state's own range.
        var durations = new Dictionary<bool, Vector2> { { false, onDurRange }, { true, offDurRange } };
        float elapsedTime = 0f;
        // The first wait is drawn from the state before the first toggle. A light that starts
        // active therefore waits off-range time once it is switched off.
        bool lightState = mainSpotLight.gameObject.activeInHierarchy;
        float flickerSpeed = UnityEngine.Random.Range(durations[lightState][0], durations[lightState][1]);

        while (elapsedTime < totalDuration)
        {
            lightState = !lightState;
            mainSpotLight.gameObject.SetActive(lightState);

            yield return new WaitForSeconds(flickerSpeed);
            // Elapsed time adds up the random waits, so the last toggle can run past totalDuration
            // by up to one wait.
            elapsedTime += flickerSpeed;
            flickerSpeed = UnityEngine.Random.Range(durations[lightState][0], durations[lightState][1]);
        }
        mainSpotLight.gameObject.SetActive(false);
        yield return new WaitForSeconds(finalOffTimer);
        mainSpotLight.gameObject.SetActive(true);
        yield return new WaitForSeconds(transitionTime);

        ResetLightFlicker();
    }

    /// <summary>
    /// Values saved as 0 or below are not restored, so the attack's 0 and 5000 stay in place.
    /// Smoothing is clamped to at least 1.
    /// </summary>
    void ResetLightFlicker()
    {
        this.lightFlickerAttack = false;
        if (prevMinIntensity > 0)
        {
            lightFlicker.minIntensity = prevMinIntensity;
        }
        if (prevMaxIntensity > 0)
        {
            lightFlicker.maxIntensity = prevMaxIntensity;
        }
        lightFlicker.softFlicker = false;
        lightFlicker.enabled = false;
        lightFlicker.smoothing = Mathf.Max(prevSmoothing, 1);
    }

    /// <summary>
    /// Ends any flicker attack at once, restores the flicker settings and relights the grid and
    /// spotlight without LightOn's delays.
    /// </summary>
    public void ImmediateLightOn()
    {
        if (flickerRoutine != null)
        {
            StopCoroutine(flickerRoutine);
        }
        ResetLightFlicker();

        SceneReferenceController.SR.areaLightManager.CheckAllRanges();
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, true);
        SceneReferenceController.SR.areaLightManager.SetAllLightGridAreasOn();


        mainSpotLight.gameObject.SetActive(true);
        isLightOn = true;
    }

    /// <summary>
    /// Rechecks ranges, clears this light's grid squares and resets every light grid area, then
    /// hides the spotlight.
    /// </summary>
    public void LightOff()
    {
        SceneReferenceController.SR.areaLightManager.CheckAllRanges();
        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, false);
        SceneReferenceController.SR.areaLightManager.SetAllLightGridAreasOn();

        mainSpotLight.gameObject.SetActive(false);

        isLightOn = false;
    }

    /// <summary>
    /// Enables the flicker component with hard flicker. LightFlickerOff only switches it to soft
    /// flicker and leaves the component enabled.
    /// </summary>
    public void LightFlickerOn()
    {
        lightFlicker.enabled = true;
        lightFlicker.softFlicker = false;
    }
    public void LightFlickerOff()
    {
        lightFlicker.softFlicker = true;
        currentLightHD.UpdateAllLightValues();
    }

    private static readonly ProfilerMarker s_PreparePerfMarker = new ProfilerMarker("LightModule.LightOn");
    // Other
    public void EmergencyModeExit()
    {
        // Returns the colour to the type DeterminCurrentLightType now picks, stops flicker if the
        // component exists, and resets intensity to the default settings' maximum.
        SetLightColor(DeterminCurrentLightType());
        if (lightFlicker != null)
        {
            lightFlicker.enabled = false;
        }
        SetLightIntensity(lightSettingsSC.lightSettings.maxIntensity);
    }

    /// <summary>
    /// Destroys every beacon among the buildings in range and rechecks ranges after each one.
    /// </summary>
    void RemoveInRangeFlares()
    {
        for (int i = 0; i < this.buildingsInRange.Count; i++)
        {
            if (buildingsInRange[i].buildingType == BuildingTypesEnum.Beacon)
            {
                SceneReferenceController.SR.buildingManager.DestroyBuilding(buildingsInRange[i]);
                SceneReferenceController.SR.areaLightManager.CheckAllRanges();
            }
        }
    }

    /// <summary>
    /// Emergency mode wins over everything. UV is chosen when the UV effect is active, or when a
    /// DarkGlows biome is in range and the light either has an attachment or is not an incandescent
    /// light. Any other case gives Default.
    /// </summary>
    public LightType DeterminCurrentLightType()
    {
        if (SceneReferenceController.SR.resourceController.IsEmergencyMode)
        {
            return LightType.Emergency;
        }
        else if (isUVEffectActivated || (BiomesInRange.Where(X => X.biomeType == BiomeTypes.DarkGlows).FirstOrDefault() != null &&
            (attachmentSlot.attachedModule != null || buildingModule.buildingType != BuildingTypesEnum.IncandescentLight)))
        {
            return LightType.UV;
        }
        return LightType.Default;
    }

    /// <summary>
    /// Stops any transition still running so two never write the colour in the same frame. The
    /// building's activity toggle is read once here and fixes the fade direction.
    /// </summary>
    public void TransitionLightColour(float duration, LightType lightTypeToTransitionTo, Action callback = null)
    {
        if (smoothTransitionLightColour != null)
        {
            StopCoroutine(smoothTransitionLightColour);
        }

        smoothTransitionLightColour = SmoothTransitionLightColour(this.buildingModule.BuildingActivityToggle, duration, lightTypeToTransitionTo, callback);
        StartCoroutine(smoothTransitionLightColour);
    }

    /// <summary>
    /// transitionLevel moves by deltaTime/duration each frame. When enabled it goes from 0 to 1, so
    /// the colour fades from the current type's colour to the target; otherwise it goes from 1 to
    /// 0. SetLightColor then sets the exact target colour and updates currentLightType.
    /// </summary>
    IEnumerator SmoothTransitionLightColour(bool enabled, float duration, LightType lightTypeToTransitionTo, System.Action callback = null)
    {
        float transitionLevel = enabled ? 0 : 1;
        float currentTime = 0f;

        LightFlickerOn();
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;

            // With duration 2 at 60 fps, each step adds about 0.0083, so the level reaches the end
            // in about 2 seconds.
            transitionLevel = Mathf.MoveTowards(transitionLevel, enabled ? 1 : 0, Time.deltaTime / duration);

            LerpLightColour(transitionLevel, lightTypeToTransitionTo);

            yield return null;
        }

        // Set the Color to ensure it reaches this color
        callback?.Invoke();
        LightFlickerOn();
        SetLightColor(lightTypeToTransitionTo);
    }

    /// <summary>
    /// Blends from the colour of the current type to the colour of the target type by amount (0
    /// gives the current colour, 1 the target). Default colours come from the nearest biome within
    /// 200, or from the default biome if none is found (index -1).
    /// </summary>
    void LerpLightColour(float amount, LightType lightTypeToLerpTo)
    {
        Color originColor = default;
        Color targetColor = default;
        switch (currentLightType)
        {
            case LightType.Default:
                int biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(transform.position, 200);
                if (biomeIndex != -1)
                {
                    originColor = SceneReferenceController.SR.biomeController.generatedBiomes[biomeIndex].BiomeLightSettings.biomeLightSettings.lightColor;
                }
                else
                {
                    originColor = SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.lightColor;
                }
                break;
            case LightType.Emergency:
                originColor = SceneReferenceController.SR.areaLightManager.emergencyModeLightColor;
                break;
            case LightType.UV:
                originColor = SceneReferenceController.SR.threatManager.uvModeColour;
                break;
            default:
                break;
        }

        switch (lightTypeToLerpTo)
        {
            case LightType.Default:
                int biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(transform.position, 200);
                if (biomeIndex != -1)
                {
                    Biome biome = SceneReferenceController.SR.biomeController.generatedBiomes[biomeIndex];
                    targetColor = Color.Lerp(originColor, biome.BiomeLightSettings.biomeLightSettings.lightColor, amount);
                }
                else
                {
                    targetColor = Color.Lerp(originColor, SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.lightColor, amount);
                }
                break;
            case LightType.Emergency:
                targetColor = Color.Lerp(originColor, SceneReferenceController.SR.areaLightManager.emergencyModeLightColor, amount);
                break;
            case LightType.UV:
                targetColor = Color.Lerp(originColor, SceneReferenceController.SR.threatManager.uvModeColour, amount);
                break;
            default:
                break;
        }

        // Both the main and the volumetric light get the same blended colour here, while
        // SetLightColor gives the volumetric light its own biome colour.
        currentLightHD.SetColor(targetColor);
        currentLightHDVolumetric.SetColor(targetColor);
    }

    /// <summary>
    /// Beacons return before anything is set, including currentLightType. The nearest-biome search
    /// here uses radius 400, while the lerp methods use 200. Default takes the biome's cookie and
    /// its separate volumetric colour; Emergency and UV use the default biome's cookie with one
    /// shared colour.
    /// </summary>
    public void SetLightColor(LightType type)
    {
        if (buildingModule.buildingType == BuildingTypesEnum.Beacon)
        {
            return;
        }
        currentLightType = type;
        int biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(transform.position, 400);
        switch (type)
        {
            case LightType.Default:
                if (biomeIndex != -1)
                {
                    Biome biome = SceneReferenceController.SR.biomeController.generatedBiomes[biomeIndex];
                    currentLightHD.SetCookie(biome.BiomeLightSettings.biomeLightSettings.cookie);
                    currentLightHD.SetColor(biome.BiomeLightSettings.biomeLightSettings.lightColor);

                    currentLightHDVolumetric.SetCookie(biome.BiomeLightSettings.biomeLightSettings.cookie);
                    currentLightHDVolumetric.SetColor(biome.BiomeLightSettings.biomeLightSettings.volumetricLightColor);
                }
                else
                {
                    currentLightHD.SetCookie(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.cookie);
                    currentLightHD.SetColor(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.lightColor);

                    currentLightHDVolumetric.SetCookie(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.cookie);
                    currentLightHDVolumetric.SetColor(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.volumetricLightColor);
                }
                break;
            case LightType.Emergency:
                currentLightHD.SetCookie(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.cookie);
                currentLightHD.SetColor(SceneReferenceController.SR.areaLightManager.emergencyModeLightColor);

                currentLightHDVolumetric.SetCookie(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.cookie);
                currentLightHDVolumetric.SetColor(SceneReferenceController.SR.areaLightManager.emergencyModeLightColor);
                break;
            case LightType.UV:
                currentLightHD.SetCookie(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.cookie);
                currentLightHD.SetColor(SceneReferenceController.SR.threatManager.uvModeColour);
                
                currentLightHDVolumetric.SetCookie(SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.cookie);
                currentLightHDVolumetric.SetColor(SceneReferenceController.SR.threatManager.uvModeColour);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Blends from the emergency colour (or the biome colour when not in emergency mode) toward the
    /// UV colour (or the biome colour when UV mode is off). When neither mode is on, both ends are
    /// the biome colour and amount has no visible effect.
    /// </summary>
    public void LerpUVColour(float amount)
    {
        Color targetColor;
        int biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(transform.position, 200);
        if (biomeIndex != -1)
        {
            Biome biome = SceneReferenceController.SR.biomeController.generatedBiomes[biomeIndex];
            targetColor = Color.Lerp(
                SceneReferenceController.SR.resourceController.IsEmergencyMode ? SceneReferenceController.SR.areaLightManager.emergencyModeLightColor : biome.BiomeLightSettings.biomeLightSettings.lightColor,
                SceneReferenceController.SR.threatManager.UVMode ? SceneReferenceController.SR.threatManager.uvModeColour : biome.BiomeLightSettings.biomeLightSettings.lightColor,
                amount);

            currentLightHD.SetColor(targetColor);
            currentLightHDVolumetric.SetColor(targetColor);
        }
        else
        {
            targetColor = Color.Lerp(
                SceneReferenceController.SR.resourceController.IsEmergencyMode ? SceneReferenceController.SR.areaLightManager.emergencyModeLightColor : SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.lightColor,
                SceneReferenceController.SR.threatManager.UVMode ? SceneReferenceController.SR.threatManager.uvModeColour : SceneReferenceController.SR.biomeController.defaultBiome.BiomeLightSettings.biomeLightSettings.lightColor,
                amount);

            currentLightHD.SetColor(targetColor);
            currentLightHDVolumetric.SetColor(targetColor);
        }
    }

    /// <summary>
    /// Picks the first band whose limit is at least the distance and maps band i to shadow level 2
    /// - i. For example, 350 skips 300, stops at 400 (i = 1) and sets level 1, while 120 gives
    /// level 2. Past 500 no band matches and nothing changes. When culled, the level is forced to
    /// 0.
    /// </summary>
    public void DistanceFromCameraCheck(float distance, bool culled)
    {
        if (culled)
        {
            currentLightHD.SetShadowResolutionLevel(0);
            mainSpotLight.shadowResolution = (UnityEngine.Rendering.LightShadowResolution)0;
        }
        else
        {
            for (int i = 0; i < distanceLimits.Length; i++)
            {
                if (distance > distanceLimits[i])
                {
                    continue;
                }

                // The level only changes when the band differs from the last one applied and the
                // band index is at most the player's shadow setting. Otherwise the loop still
                // breaks and the current level stays.
                if (i != currentShadowRes && i >= 0 && i <= SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.shadowSetting)
                {
                    currentShadowRes = i;
                    currentLightHD.SetShadowResolutionLevel(distanceLimits.Length - 1 - i);

                    mainSpotLight.shadowResolution = (UnityEngine.Rendering.LightShadowResolution)(distanceLimits.Length - 1 - i);
                }
                break;
            }
        }
    }

    public void UpdateShadowMap()
    {
        currentLightHD.RequestShadowMapRendering();
    }


    /// <summary>
    /// Applies culling on every call: it sets the shadow level and turns shadows, the spotlight
    /// component and the volumetric object on only when the light is not culled and shadows are
    /// allowed. Atlas defragmentation and culling-manager registration run only when the culled
    /// state actually flips.
    /// </summary>
    public void CullLight(bool _culled, float distanceFromCamera)
    {


        DistanceFromCameraCheck(distanceFromCamera, _culled);
        currentLightHD.EnableShadows(SceneReferenceController.SR.persistantController.settingsManager.settingsConfig.shadowToggle ? !_culled : false);
        mainSpotLight.enabled = !_culled;
        currentLightHDVolumetric.gameObject.SetActive(!_culled);

        if (culled != _culled)
        {
            HDCachedShadowManager.instance.DefragAtlas(HDLightType.Spot);

            if (_culled == true)
            {
                SceneReferenceController.SR.unlitObjectCullingManager.DeregisterLight(this);
            }
            else
            {
                SceneReferenceController.SR.unlitObjectCullingManager.RegisterLight(this);
            }
        }

        culled = _culled;
    }

    /// <summary>
    /// Returns the struct; boxing it as object gives the caller a copy.
    /// </summary>
    public object GetModProperties()
    {
        return moddableValues;
    }

    /// <summary>
    /// Only the area-of-effect multiplier is applied from the incoming values.
    /// </summary>
    public void SyncModdableValues(object values)
    {
        ModdableValues _values = (ModdableValues)values;
        areaOfEffectMultiplier = _values.areaOfEffectMultiplier;
    }

    public void SetModdableValuesVariable()
    {
        moddableValues.areaOfEffectMultiplier = areaOfEffectMultiplier;
    }


    [Serializable]
    public struct SavableEntityData
    {
        public bool isLightEffectActivated;
        public float currentSetRadius;
        public bool isLightOn;
        public float mainSpotLightIntensity;
        public float currentLightHDIntensity;
        public float currentLightHDVolumetricIntensity;
        public LightType currentLightType;
        public bool lightFirstSwitchOn;
        public bool useDefaultLightSettings;
        public LightSettings currentActiveLightSettings;
    }
    /// <summary>
    /// Missing volumetric light is saved as -1, and LoadData skips restoring that intensity when it
    /// reads -1.
    /// </summary>
    public object SaveData()
    {
        float volIntensity = -1;
        if (currentLightHDVolumetric != null)
        {
            volIntensity = currentLightHDVolumetric.intensity;
        }
        return new SavableEntityData
        {
            isLightEffectActivated = isLightEffectActivated,
            isLightOn = isLightOn,
            mainSpotLightIntensity = mainSpotLight.intensity,
            currentLightHDIntensity = currentLightHD.intensity,
            currentLightHDVolumetricIntensity = volIntensity,
            currentLightType = currentLightType,
            lightFirstSwitchOn = lightFirstSwitchOn,
            useDefaultLightSettings = useDefaultSettings,
            currentActiveLightSettings = ActiveLightSettings
        };
    }

    /// <summary>
    /// Re-registers the area light and refreshes the cached biomes. The saved on state,
    /// intensities, default cone and colour are restored only if the building has at least its
    /// required power. Without power, a central hub returns before the settings are restored. Other
    /// buildings set the animator off. ActiveLightSettings is restored before UseDefaultSettings,
    /// which gives the same refresh order as CheckLightRangeConditions.
    /// </summary>
    public void LoadData(object loadData)
    {
        SavableEntityData dataToLoad = (SavableEntityData)loadData;
        currentLightType = dataToLoad.currentLightType;
        SceneReferenceController.SR.areaLightManager.AddAreaLight(buildingModule);
        BiomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(transform.position, 2);

        if (buildingModule.CurrentPower >= buildingModule.RequiredPower)
        {
            isLightEffectActivated = dataToLoad.isLightEffectActivated;
            isLightOn = dataToLoad.isLightOn;
            lightFirstSwitchOn = dataToLoad.lightFirstSwitchOn;

            mainSpotLight.gameObject.SetActive(true);
            if (buildingModule.childBuildingPrefab.animationController != null)
            {
                buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, true);
                buildingModule.childBuildingPrefab.animationController.PlayAnim("On");
            }

            mainSpotLight.intensity = dataToLoad.mainSpotLightIntensity;
            currentLightHD.intensity = dataToLoad.currentLightHDIntensity;
            currentLightHD.SetSpotAngle(this.buildingModule.lightModule.lightSettingsSC.lightSettings.outerAngle, this.buildingModule.lightModule.lightSettingsSC.lightSettings.innerAngle);
            currentLightHD.UpdateAllLightValues();


            LightFlickerOff();

            if (dataToLoad.currentLightHDVolumetricIntensity != -1)
            {
                currentLightHDVolumetric.intensity = dataToLoad.currentLightHDVolumetricIntensity;
            }
            SetLightColor(currentLightType);
        }
        else
        {
            if(buildingModule.buildingType == BuildingTypesEnum.CentralHub)
            {
                return;
            }
            if (buildingModule.childBuildingPrefab.animationController != null)
            {
                buildingModule.childBuildingPrefab.animationController.SetBoolParam(onHash, false);
            }
        }
        ActiveLightSettings = dataToLoad.currentActiveLightSettings;
        UseDefaultSettings = dataToLoad.useDefaultLightSettings;

        UpdateLight();
        // The area-of-effect object is hidden once loading ends.
        buildingModule.objectAreaOfEffect.SetActive(false);
    }

    /// <summary>
    /// On the first call, if no snap point exists, it creates one 6.5 units below a fixed nested
    /// child of the building mesh. Placement is valid while nothing has snapped into the slot.
    /// </summary>
    public bool IsModulePlacementValid()
    {
        if(attachmentSlot.snapPoint == null)
        {
            GameObject buildingMesh = this.GetComponentInChildren<ChildBuildingPrefab>().gameObject.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).gameObject;
            var currentObject = UnityEngine.Object.Instantiate(new GameObject(), buildingMesh.transform);
            currentObject.transform.localPosition = new Vector3(0, -6.5f, 0);
            this.attachmentSlot.snapPoint = currentObject;
        }


        return !attachmentSlot.hasSnapped;
    }
    public void OnPrePlacement()
    {

    }

    public void OnCancelPrePlacement()
    {

    }

    /// <summary>
    /// Refreshes the cached biomes for the final position before choosing the colour and range,
    /// because both depend on them.
    /// </summary>
    public void OnPlacementComplete()
    {
        BiomesInRange = SceneReferenceController.SR.biomeController.GetAllBiomesInRange(transform.position, 2);
        if (buildingModule.buildingType != BuildingTypesEnum.Beacon)
        {
            SetLightColor(DeterminCurrentLightType());
        }
        CheckLightRangeConditions();
    }

    /// <summary>
    /// With setAttackableOnLight, the building stays non-attackable from construction until LightOn
    /// finishes and sets it attackable.
    /// </summary>
    public void OnConstructionComplete() 
    {
        if (setAttackableOnLight)
        {
            buildingModule.attackable = false;
        }
    }
    /// <summary>
    /// When the building becomes functional away from the hub, an undiscovered biome nearby
    /// triggers the discovery cinematic and the discovery check (beacons excluded). If the
    /// nearest-biome lookup throws, biomeIndex stays 0 and the first generated biome is used.
    /// </summary>
    public void OnFunctional()
    {
        int biomeIndex = 0;
        try
        {
            biomeIndex = SceneReferenceController.SR.biomeController.GetNearestBiomeIndex(transform.position, 400);
        }
        catch (System.Exception)
        {

        }
        // Central hubs return before biome discovery and before being reported as in light.
        if (buildingModule.buildingType == BuildingTypesEnum.CentralHub)
        {
            return;
        }

        if (biomeIndex >= 0)
        {
            Biome biome = SceneReferenceController.SR.biomeController.generatedBiomes[biomeIndex];
            if (biome.BiomeDiscovered == false && buildingModule.buildingType != BuildingTypesEnum.Beacon)
            {
                StartCoroutine(SceneReferenceController.SR.cineMachineManager.BuildingConstructedCinematic(transform, new Vector3(-150, 150, -150), 5, "_BiomeDiscovered"));
                SceneReferenceController.SR.biomeController.CheckDiscoverBiome(biome);
            }
        }
        this.buildingModule.InLight(true);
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
    /// <summary>
    /// Destroys any attached module first, then clears this light's grid squares and resets all
    /// light grid areas.
    /// </summary>
    public void OnDestroyBuilding()
    {
        if (attachmentSlot.attachedModule != null)
        {
            UVAttachmentModule attachedModule = attachmentSlot.attachedModule;
            attachedModule.OnDestroyAttachmentModule();
            SceneReferenceController.SR.buildingManager.DestroyBuilding(attachedModule.attachmentBuildingModule);
        }


        SceneReferenceController.SR.terrainUtilities.terrainGridHandler.SetTerrainGridSquaresLight(transform.position, GetLightRange(), GetLightRange() / 8, false);
        SceneReferenceController.SR.areaLightManager.SetAllLightGridAreasOn();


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
    /// <summary>
    /// The parameter here is the connecting building, not this light's own buildingModule field. An
    /// attachment component marks the slot as snapped. A building that is still under construction
    /// is also subscribed for its completion. Destruction is subscribed for every connection, so UV
    /// state can react in both cases.
    /// </summary>
    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {
        AttachmentBase attachmentModule = buildingModule.GetComponent<AttachmentBase>();
        if (attachmentModule != null)
        {
            attachmentModule.OnAttachmentComplete();
            attachmentSlot.hasSnapped = true;
        }


        if (buildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            buildingModule.OnBuildingComplete += OnAttachmentBuildingConstructionComplete;
        }

        buildingModule.OnThisBuildingDestroyed += OnAttachmentBuildingDestroyed;
    }

    /// <summary>
    /// Placement is always reported as valid with an empty message.
    /// </summary>
    public ValidityResponse OnValidityCheck()
    {
        return new ValidityResponse(true, "");
    }
}
