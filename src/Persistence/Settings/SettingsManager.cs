/*
 * Keeps the player's audio, display, rendering and gameplay options and pushes them into the audio
 * mixer, the screen, QualitySettings, HDRP camera frame settings and the scene's global Volume. It
 * keeps three SettingsConfig objects: settingsConfig is the last loaded or saved state,
 * toBeSavedConfig collects every change a Set or Toggle method makes, and revertConfig is the
 * snapshot restored on cancel. LoadData seeds all three from saved data, applies the result and
 * refreshes the button highlights, and SaveData then promotes toBeSavedConfig into a new
 * settingsConfig. A resolution change takes effect at once and starts a 15 second countdown in
 * Update, which reverts it unless ConfirmResolution(true) runs first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using System;
using Settings;
using Assets.SimpleLocalization;
using TMPro;
using Targets.TargetTracking;


public partial class SettingsManager : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Supplies the global confirmation panel that close and tab-change clicks open, and the rebind
    /// controller used to save or reset key bindings.
    /// </summary>
    public PersistantController persistantController;
    public MenuControllerGameStart menuControllerGameStart;

    /// <summary>
    /// Its OnClickSaveSettings is called after the player confirms settings and after every
    /// resolution confirm or decline, whichever branch was taken.
    /// </summary>
    public SettingsSaveController settingsSaveController;

    /// <summary>
    /// Serializable snapshot of every option. The field initializers are the values a fresh
    /// instance starts with. The integer quality fields double as indexes into the matching
    /// highlight button lists, so they must stay within those lists' bounds.
    /// </summary>
    [System.Serializable]
    public class SettingsConfig
    {
        /// <summary>
        /// Linear slider values. SetMasterVolume and its siblings turn them into decibels as
        /// Log10(value) * 20, so 0.5 becomes about -6 dB and 1 becomes 0 dB.
        /// </summary>
        public float masterVolumeFloat = 0.5f;
        public float musicVolumeFloat = 0.5f;
        public float sfxVolumeFloat = 0.5f;


        public bool isFullScreen = true;


        /// <summary>
        /// Used both as the highlight button index and as QualitySettings.masterTextureLimit, where
        /// 0 is full texture resolution and each step halves it, so the default of 2 means
        /// quarter-size textures.
        /// </summary>
        public int selectedTextureQuality = 2;

        // UI Selection
        public int width;
        /// <summary>
        /// Width, height and refresh rate are stored as plain ints because Resolution itself is
        /// rebuilt on demand. LoadData treats a zero in any of the three as unset and fills all
        /// three from Screen.currentResolution.
        /// </summary>
        public int height;
        public int refreshRate;


        // Post-Processing
        public bool isDepthOfField = true;
        /// <summary>
        /// Levels 0 to 2 pick DepthOfField quality. "Off" is not a level but this separate flag,
        /// shown as the fourth button (index 3).
        /// </summary>
        public int depthOfFieldLevel = 1;

        public bool isBloom = true;
        public int bloomQuality = 1;

        public bool isMotionBlur = false;
        /// <summary>
        /// Passed straight to MotionBlur.quality, with no highlight buttons behind it.
        /// </summary>
        public int motionBlurQuality;


        //general
        public float fieldOfView = 60;
        /// <summary>
        /// Written unchanged to QualitySettings.antiAliasing.
        /// </summary>
        public int multiSampleAntiAliasing;
        /// <summary>
        /// Index 0 to 2, used both as the vSync button index and as QualitySettings.vSyncCount.
        /// </summary>
        public int vSyncCount = 1;
        /// <summary>
        /// An index, not a frame rate: SetTargetFramerate maps 0 to -1, 1 to 30, 2 to 60, 3 to 90
        /// and 4 to 120, so the default of 2 means 60 fps.
        /// </summary>
        public int targetFrameRate = 2;

        // Lighting
        public int shadowSetting = 1;
        /// <summary>
        /// When false, shadow maps are disabled and the fourth shadow button is highlighted,
        /// whatever shadowSetting holds.
        /// </summary>
        public bool shadowToggle = true;
        /// <summary>
        /// Copied into lodBiasQualityLevel of each camera that uses custom frame settings.
        /// </summary>
        public int lodBiasIndex;

        //fog
        public int volumetricFogQualityIndex = 2;
        /// <summary>
        /// Turns the Volumetrics frame setting on or off on each camera that uses custom frame
        /// settings.
        /// </summary>
        public bool affectsVolumetric = true;

        /// <summary>
        /// Passed to QualitySettings.SetQualityLevel and used as the quality button index (0 to 3).
        /// </summary>
        public int qualitySettingsLevel = 1;
        
        public bool ambientOcclusionToggle = true;
        public int ambientOcclusionLevel = 1;

        public bool edgeScrollingActive = true;
        public bool isMouseConfined = false;

        public bool reactiveSchoolsActive = true;

        // Constructors
        public SettingsConfig(SettingsConfig config)
        {
            // Copies every field one at a time. A field added to the class must also be added
            // here, or the copies made by SaveData and LoadData will quietly fall back to that
            // field's initializer.
            masterVolumeFloat = config.masterVolumeFloat;
            musicVolumeFloat = config.musicVolumeFloat;
            sfxVolumeFloat = config.sfxVolumeFloat;

            isFullScreen = config.isFullScreen;
            isMouseConfined = config.isMouseConfined;

            width = config.width;
            height = config.height;
            refreshRate = config.refreshRate;

            
            selectedTextureQuality = config.selectedTextureQuality;

            isDepthOfField = config.isDepthOfField;
            depthOfFieldLevel = config.depthOfFieldLevel;

            isBloom = config.isBloom;
            bloomQuality = config.bloomQuality;

            isMotionBlur = config.isMotionBlur;
            motionBlurQuality = config.motionBlurQuality;

            fieldOfView = config.fieldOfView;
            multiSampleAntiAliasing = config.multiSampleAntiAliasing;
            vSyncCount = config.vSyncCount;
            targetFrameRate = config.targetFrameRate;

            shadowSetting = config.shadowSetting;
            shadowToggle = config.shadowToggle;
            lodBiasIndex = config.lodBiasIndex;

            volumetricFogQualityIndex = config.volumetricFogQualityIndex;
            affectsVolumetric = config.affectsVolumetric;

            qualitySettingsLevel = config.qualitySettingsLevel;

            ambientOcclusionToggle = config.ambientOcclusionToggle;
            ambientOcclusionLevel = config.ambientOcclusionLevel;

            edgeScrollingActive = config.edgeScrollingActive;
            reactiveSchoolsActive = config.reactiveSchoolsActive;
        }

        /// <summary>
        /// Runs the copy constructor first and then overwrites only the three resolution fields.
        /// CreateSaveData uses it to stamp the current screen mode onto the defaults.
        /// </summary>
        public SettingsConfig(SettingsConfig config, Resolution resolution) : this(config)
        {
            SetResolution(resolution);
        }

        // Functions
        public Resolution GetSelectedResolution()
        {
            // Builds a new Resolution value on every call, so a caller editing the result does not
            // change this config.
            return new Resolution
            {
                width = this.width,
                height = this.height,
                refreshRate = this.refreshRate
            };
        }

        public void SetResolution(Resolution resolution)
        {
            // Copies the three values out of the struct. It is the only shown path, besides direct
            // field writes, that changes the stored resolution.
            width = resolution.width;
            height = resolution.height;
            refreshRate = resolution.refreshRate;
        }
    }

    /// <summary>
    /// Read only by CreateSaveData, as the template for a first-time configuration.
    /// </summary>
    public SettingsConfig defaultSettings;

    /// <summary>
    /// Last loaded or saved configuration. SaveData replaces it with a fresh copy of
    /// toBeSavedConfig.
    /// </summary>
    public SettingsConfig settingsConfig;
    /// <summary>
    /// Working copy. Every setter in this class writes its new value here, so it always holds what
    /// the player has applied so far, saved or not.
    /// </summary>
    private SettingsConfig toBeSavedConfig;
    /// <summary>
    /// State restored by OnClickCancelSettingsChanged and by a declined or expired resolution
    /// change.
    /// </summary>
    private SettingsConfig revertConfig;

    /// <summary>
    /// Runtime mirror of reactiveSchoolsActive, set by ToggleReactiveSchool. UpdateSettingsUI reads
    /// this field, not the config it is given.
    /// </summary>
    public bool reactiveSchoolsEnabled = true;

    private RenderPipelineAsset renderPipelineAsset;
    public RenderPipelineAsset RenderPipelineAsset
    {
        get
        {
            // Cached lazily on first read from QualitySettings.renderPipeline. It is not refreshed
            // afterwards unless the cached reference becomes null.
            if (renderPipelineAsset == null)
            {
                renderPipelineAsset = QualitySettings.renderPipeline;
                return renderPipelineAsset;
            }
            return renderPipelineAsset;
        }
    }

    HDRenderPipelineAsset HDRenderPipelineAsset
    {
        get
        {
            // The explicit cast throws InvalidCastException if the active pipeline asset is not an
            // HDRenderPipelineAsset.
            return (HDRenderPipelineAsset)RenderPipelineAsset;
        }
    }

    private HDAdditionalCameraData[] allCameras = null;
    public HDAdditionalCameraData[] AllCameras
    {
        get
        {
            // Looks the cameras up again when nothing is cached, when the cache is empty, or when
            // its first entry compares equal to null. A Unity object destroyed with the previous
            // scene compares equal to null, so a scene change triggers a fresh lookup.
            if (allCameras == null || allCameras.Length == 0 || allCameras[0] == null)
            {
                // Without a scene reference controller it searches the whole scene for a
                // SceneCameras component. Otherwise it takes the one on the camera controller's
                // GameObject.
                if (SceneReferenceController.SR == null)
                {
                    SceneCameras sc = (SceneCameras)FindObjectOfType(typeof(SceneCameras));
                    if (sc != null)
                    {
                        allCameras = sc.allCameras;
                        return allCameras;
                    }
                }
                else
                {
                    SceneCameras sc = SceneReferenceController.SR.cameraController.gameObject.GetComponent<SceneCameras>();
                    if (sc != null)
                    {
                        allCameras = sc.allCameras;
                        return allCameras;
                    }
                }
                // When nothing is found, an empty array is returned without being cached, so the
                // next access searches again and loops over it simply do not run.
                return new HDAdditionalCameraData[0];
            }
            return allCameras;
        }
    }
    private Camera[] allCameraComps = null;
    public Camera[] AllCameraComps
    {
        get
        {
            // Same lookup and cache rules as AllCameras, but for the plain Camera components that
            // SetFoV changes.
            if (allCameraComps == null || allCameraComps.Length == 0 || allCameraComps[0] == null)
            {
                if (SceneReferenceController.SR == null)
                {
                    SceneCameras sc = (SceneCameras)FindObjectOfType(typeof(SceneCameras));
                    if (sc != null)
                    {
                        allCameraComps = sc.allCameraComps;
                        return allCameraComps;
                    }
                }
                else
                {
                    SceneCameras sc = SceneReferenceController.SR.cameraController.gameObject.GetComponent<SceneCameras>();
                    if (sc != null)
                    {
                        allCameraComps = sc.allCameraComps;
                        return allCameraComps;
                    }
                }
                return new Camera[0];
            }
            return allCameraComps;
        }
    }

    private Volume v;
    private Volume Volume
    {
        set
        {
            v = value;
        }

        get
        {
            // Also true for a Volume destroyed with the previous scene, so after a scene change
            // the next access finds the new scene's global volume.
            if (v == null)
            {
                if (SceneReferenceController.SR == null)
                {
                    // With no scene reference controller, the first Volume found anywhere in the
                    // scene is used.
                    v = (Volume)FindObjectOfType(typeof(Volume));
                }
                else
                {
                    v = SceneReferenceController.SR.globalVolume;
                }
            }
            return v;
        }
    }

    [Header("Panels")]
    public GameObject videoSettingsPanel;
    public GameObject audioSettingsPanel;
    
    [Header("Panel Selection Buttons")]
    public SharedButtonBehaviour videoSettingsButton;
    public SharedButtonBehaviour audioSettingsButton;

    [Header("Resolution")]
    [SerializeField] private List<SharedButtonBehaviour> fullScreenModeButtons;
    public Dropdown supportedResolutionDropdown;
    /// <summary>
    /// Filled by FetchSupportedResolutions. Dropdown option i must describe
    /// supportedResolutions[i], because the dropdown listener and ConfirmResolution read the array
    /// with the dropdown's value.
    /// </summary>
    public Resolution[] supportedResolutions;

    [Header("Edge Scrolling")]
    [SerializeField] private List<SharedButtonBehaviour> edgeScrollingButtons;
    /// <summary>
    /// Runtime mirror of edgeScrollingActive, set by ToggleEdgeScrolling and read by
    /// UpdateSettingsUI.
    /// </summary>
    public bool edgeScrollingEnabled;

    [Header("Reactive Fish Schools")]
    [SerializeField] private List<SharedButtonBehaviour> reactiveSchoolsButtons;


    /// <summary>
    /// Four buttons, indexed by selectedTextureQuality (0 to 3).
    /// </summary>
    [SerializeField] private List<SharedButtonBehaviour> textureQualityButtons;
    [SerializeField] private List<SharedButtonBehaviour> volumetricFogQualityButtons;

    /// <summary>
    /// Five buttons, indexed by the targetFrameRate index (0 to 4).
    /// </summary>
    [SerializeField] [Header("FPS")] private List<SharedButtonBehaviour> framesPerSecondButtons = new List<SharedButtonBehaviour>();

    // Post-Processing
    [SerializeField] [Header("Post-Processing")] private List<SharedButtonBehaviour> depthOfFieldQualityButtons;
    /// <summary>
    /// Bloom, depth of field, ambient occlusion and shadow button lists all share one layout:
    /// indexes 0 to 2 are quality levels and index 3 is "off". The toggle methods always highlight
    /// index 3.
    /// </summary>
    [SerializeField] private List<SharedButtonBehaviour> bloomQualityButtons;
    [SerializeField] private List<SharedButtonBehaviour> motionBlurQualityButtons;
    public Slider fieldOfViewSlider;

    [Header("Anti-Aliasing")]

    [Header("Vsync")]
    [SerializeField] private List<SharedButtonBehaviour> vSyncSettingButtons;

    [Header("Shadows")]
    [SerializeField] private List<SharedButtonBehaviour> shadowLevelButtons;

    // Confirmation Panel
    [Header("Confirmation Panel")]
    public Text remainingTimeText;
    /// <summary>
    /// Seconds left to confirm a resolution change. ResolutionConfirmationPanel resets it to 15,
    /// and Update counts it down while isWaitingConfirmation is true.
    /// </summary>
    public float confirmationTime = 15;
    public bool isWaitingConfirmation = false;


    [Header("Audio")]
    public AudioMixerGroup audioMixerGroup;

    public Slider masterVolumeSlider;
    public PersistentAudioController audioController;

    public Slider musicVolumeSlider;
    public Slider sfxVolumeSlider;

    [SerializeField] [Header("Lighting")] private List<SharedButtonBehaviour> ambientOcclusionQualityButtons;

    [SerializeField] [Header("Quality")] private List<SharedButtonBehaviour> qualityLevelButtons;

    /// <summary>
    /// Dirty flags that this class only reads and clears. They are set from outside through
    /// SetSettingsModfied and SetKeyBindingsModified, and checked when the window closes or the tab
    /// changes.
    /// </summary>
    private bool settingsModified = false;
    private bool keybindingsModified = false;

    // Tabs Controller
    public GameObject[] fullscreenSettingsMenus;
    /// <summary>
    /// Parallel to fullscreenSettingsMenus: entry i is the tab button for panel i, so the two
    /// arrays must be the same length.
    /// </summary>
    public SharedButtonBehaviour[] fullscreenSettingsMenuButtons;


    public void Awake()
    {
        // Lets SceneChanged reapply the fog and volumetric settings to each newly activated scene.
        SceneManager.activeSceneChanged += SceneChanged;

        // RemoveAllListeners clears only runtime listeners, so each control ends up with exactly
        // one listener from this class even if Awake runs again.
        supportedResolutionDropdown.onValueChanged.RemoveAllListeners();
        supportedResolutionDropdown.onValueChanged.AddListener(delegate
        {
            // Applies the chosen resolution at once while keeping the pending fullscreen and
            // cursor flags. It then opens the global confirmation panel and starts the 15 second
            // countdown, and Update reverts the change if no confirmation comes.
            SetScreenResolution(supportedResolutions[supportedResolutionDropdown.value], toBeSavedConfig.isFullScreen, toBeSavedConfig.isMouseConfined);
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.ResolutionChange);
            ResolutionConfirmationPanel(true);
        });

        masterVolumeSlider.onValueChanged.RemoveAllListeners();
        masterVolumeSlider.onValueChanged.AddListener(delegate (float value)
        {
            SetMasterVolume(value);
        });

        musicVolumeSlider.onValueChanged.RemoveAllListeners();
        musicVolumeSlider.onValueChanged.AddListener(delegate (float value)
        {
            SetMusicVolume(value);
        });

        sfxVolumeSlider.onValueChanged.RemoveAllListeners();
        sfxVolumeSlider.onValueChanged.AddListener(delegate (float value)
        {
            SetSFXVolume(value);
        });

        fieldOfViewSlider.onValueChanged.RemoveAllListeners();
        fieldOfViewSlider.onValueChanged.AddListener(delegate (float value)
        {
            SetFoV(value);
        });

        // Refreshes highlights and sliders from settingsConfig. Before LoadData has run, this is
        // whatever the serialized field holds.
        UpdateSettingsUI(settingsConfig);
    }

    private void OnEnable()
    {
        UpdateSettingsUI(settingsConfig);
        // Selects the dropdown entry equal to the live screen resolution without firing the
        // listener, which would start a confirmation countdown. Array.IndexOf yields -1 when no
        // entry matches.
        supportedResolutionDropdown.SetValueWithoutNotify(System.Array.IndexOf(supportedResolutions, Screen.currentResolution));
    }

    public void Update()
    {
        // Uses unscaled time so the countdown keeps running while Time.timeScale is 0.
        if (isWaitingConfirmation)
        {
            confirmationTime -= Time.unscaledDeltaTime;
            UpdateConfirmationPanelTimer();
        }

        // When the countdown runs out, the previous resolution is restored.
        // ResolutionConfirmationPanel(false) resets the time to 15, so this fires only once per
        // expiry.
        if (confirmationTime <= 0)
        {
            ConfirmResolution(false);
            ResolutionConfirmationPanel(false);
        }
    }

    public void SetSettingsModfied(bool b)
    {
        settingsModified = b;
    }

    public bool GetSettingsModified()
    {
        return settingsModified;
    }

    public void SetKeyBindingsModified(bool b)
    {
        keybindingsModified = b;
    }

    public bool GetKeyBindingsModified()
    {
        return keybindingsModified;
    }

    /// <summary>
    /// Either flag opens its confirmation panel, and when both are set both panels are activated
    /// one after the other. The secondary menus close in every case.
    /// </summary>
    public void OnClickCloseSettingsWindow()
    {
        if (settingsModified)
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.ChangedSettingsConfirmation);
        }

        if (keybindingsModified)
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.KeyBindingsConfirmation);
        }
        menuControllerGameStart.CloseSecondaryMenus();

    }

    // Called when the player clicks the save button in the confirmation panel
    public void OnClickConfirmSettingsChanged()
    {
        // Saves through the save controller first, then makes the saved state the new revert point
        // and redraws the highlights.
        settingsSaveController.OnClickSaveSettings();
        // Assigns the reference, so revertConfig and settingsConfig are the same object from here
        // until LoadData creates separate copies again.
        revertConfig = settingsConfig;
        UpdateSettingsUI(settingsConfig);
        SetSettingsModfied(false);
    }
    // Called when the player clicks the cancel button in the confirmation panel
    public void OnClickCancelSettingsChanged()
    {
        // Reapplies every option from the revert point. This also overwrites toBeSavedConfig,
        // because each setter records its value there.
        ApplySettingsConfig(revertConfig);
        UpdateSettingsUI(revertConfig);
        SetSettingsModfied(false);
    }

    /// <summary>
    /// Prompts about unsaved changes but leaves the applied settings and the flags as they are. The
    /// tab methods below clear the settings flag afterwards.
    /// </summary>
    public void OnClickChangeSettingsTab()
    {
        if (settingsModified)
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.ChangedSettingsConfirmation);
        }

        if (keybindingsModified)
        {
            persistantController.globalConfirmationPanel.Activate(GlobalConfirmationPanelEnum.KeyBindingsConfirmation);
        }
    }

    // Called when the player clicks the video in the menu
    public void OnClickVideoSettingsTab(int index = 0)
    {

        // Redraws from settingsConfig, so highlights show the saved values rather than pending
        // edits left on another tab.
        UpdateSettingsUI(settingsConfig);

        SetMenuToOpen(index);

        SetSettingsModfied(false);
    }



    // Called when the player clicks the audio tab in the menu
    public void OnClickAudioSettingsTab(int index = 1)
    {
        SetMenuToOpen(index);


        SetSettingsModfied(false);
    }

    // Called when the player clicks the key bindings tab in the menu
    public void OnClickKeyBindingsTab(int index = 2)
    {

        SetMenuToOpen(index);


        // Only the flag is cleared: pending values in toBeSavedConfig and the applied engine state
        // stay as they were.
        SetSettingsModfied(false);
    }


    public void OnClickConfirmRebindingsChanged()
    {
        // Makes the current key binding overrides permanent before the dirty flag is cleared.
        persistantController.rebindController.SaveBindingOverride();

        SetKeyBindingsModified(false);
    }

    public void OnClickCancelRebindingsChanged()
    {
        // Resets all bindings through the rebind controller before the dirty flag is cleared.
        persistantController.rebindController.ResetAllBindings();

        SetKeyBindingsModified(false);
    }

    // Updates the resolution confirmation timer until the timer runs out.
    public void UpdateConfirmationPanelTimer()
    {
        // The localization key receives the remaining seconds formatted with "0", which rounds:
        // 14.6 becomes "15" and 0.4 becomes "0".
        var unlocalized = "_RemainingTime";
        remainingTimeText.text = LocalizationManager.Localize(unlocalized, confirmationTime.ToString("0"));
    }

    public void FetchSupportedResolutions()
    {
        // Fetches all supported resolutions in regards to what hardware supports
        supportedResolutions = Screen.resolutions;

        // Each resolution is then shown inside the dropbox of the UI element
        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            // The label is the Resolution's own ToString text, and UpdateSettingsUI compares
            // against that same text to find a config's entry.
            Dropdown.OptionData dropdownData = new Dropdown.OptionData
            {
                image = null,
                text = supportedResolutions[i].ToString()
            };
            // Options are appended in array order, which keeps dropdown index i aligned with
            // supportedResolutions[i].
            supportedResolutionDropdown.options.Add(dropdownData);
        }
    }


    // Apply the specified settings
    public void ApplySettings()
    {
        // Returns early until LoadData has filled both configs, because every setter that
        // ApplySettingsConfig calls writes into toBeSavedConfig.
        if (settingsConfig == null || toBeSavedConfig == null)
        {
            Debug.LogError("Configs are null");
            return;
        }

        ApplySettingsConfig(settingsConfig);
    }

    // Enables the player 15 seconds to accept if the changed resolution works for them
    public void ResolutionConfirmationPanel(bool activation)
    {
        // true starts the countdown and false stops it. The timer is reset to 15 either way, so
        // the next change always gets the full time.
        isWaitingConfirmation = activation;
        confirmationTime = 15f;
        supportedResolutionDropdown.enabled = true;
    }
    // Confirm or decline the new resolution.
    // true: Accept new resolution. false: decline new resolution & revert
    public void ConfirmResolution(bool decision)
    {
        if (decision)
        {
            // Takes the resolution from the dropdown's current index rather than the screen. The
            // index must be valid in supportedResolutions.
            toBeSavedConfig.SetResolution(supportedResolutions[supportedResolutionDropdown.value]);
            // Also copying the accepted resolution into revertConfig means a later settings cancel
            // keeps this resolution instead of rolling it back.
            revertConfig.SetResolution(toBeSavedConfig.GetSelectedResolution());

            // Reapplies the resolution together with the pending fullscreen and cursor flags so
            // all three match the stored config.
            SetScreenResolution(toBeSavedConfig.GetSelectedResolution(), toBeSavedConfig.isFullScreen, toBeSavedConfig.isMouseConfined);
            UpdateSettingsUI(toBeSavedConfig);
        }
        else
        {
            // Declining, or the timer expiring, restores the revert point's resolution, fullscreen
            // mode and cursor confinement, and redraws the UI from it.
            SetScreenResolution(revertConfig.GetSelectedResolution(), revertConfig.isFullScreen, revertConfig.isMouseConfined);
            UpdateSettingsUI(revertConfig);
        }

        // Saves in both branches, so a declined change still writes the current state through the
        // save controller.
        settingsSaveController.OnClickSaveSettings();
        ResolutionConfirmationPanel(false);
    }

    // Confirm or decline the new settings
    // true: Accept new setting. false: decline new setting & revert
    public void ConfirmSettings(bool decision)
    {
        // true reapplies the pending values and false reapplies the last saved ones. Either way
        // the setters copy the applied values into toBeSavedConfig.
        if (decision)
        {
            ApplySettingsConfig(toBeSavedConfig);
            return;
        }
        else
        {
            ApplySettingsConfig(settingsConfig);
            return;
        }   
    }

    public void SetScreenResolution(Resolution resolution, bool fullScreen, bool isMouseConfined)
    {
        // Uses the overload that takes a refresh rate, so width, height, fullscreen and refresh
        // rate change in one call.
        Screen.SetResolution(resolution.width, resolution.height, fullScreen, resolution.refreshRate);
        // The cursor mode is set here but not recorded in any config; only SetMouseCofined records
        // it.
        if (isMouseConfined)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }
   
    public void SetFullscreenButtonHighlights(int index)
    {
        for (int i = 0; i < fullScreenModeButtons.Count; i++)
        {
            fullScreenModeButtons[i].DeactivateAndUnlockHighlight();
        }
        // Every button is cleared first so exactly one mode stays highlighted. index must be valid
        // in fullScreenModeButtons.
        fullScreenModeButtons[index].ActivateAndLockHighlight();
    }
    
    // Sets the fullscreen/windowed state of the player
    public void SetFullScreen(bool b)
    {
        toBeSavedConfig.isFullScreen = b;
        // Switches mode immediately without changing the resolution.
        Screen.fullScreen = b;
    }
    
    // Confines the cursor to the window or releases it
    public void SetMouseCofined(bool b)
    {
        if (b)
        {
            Cursor.lockState = CursorLockMode.Confined;
            toBeSavedConfig.isMouseConfined = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            toBeSavedConfig.isMouseConfined = false;
        }
    }

    // Toggles edge scrolling cameras
    public void ToggleEdgeScrolling(bool b)
    {
        // Highlights button 0 for on or button 1 for off, then records the choice in both the
        // pending config and the runtime mirror that UpdateSettingsUI reads.
        if (b)
        {
            edgeScrollingButtons[1].DeactivateAndUnlockHighlight();
            edgeScrollingButtons[0].ActivateAndLockHighlight();
        }
        else
        {
            edgeScrollingButtons[0].DeactivateAndUnlockHighlight();
            edgeScrollingButtons[1].ActivateAndLockHighlight();
        }
        toBeSavedConfig.edgeScrollingActive = b;
        edgeScrollingEnabled = b;
    }
    
    // Toggles reactive fish schools
    public void ToggleReactiveSchool(bool b)
    {
        // Same on/off button order and double bookkeeping as ToggleEdgeScrolling.
        if (b)
        {
            reactiveSchoolsButtons[1].DeactivateAndUnlockHighlight();
            reactiveSchoolsButtons[0].ActivateAndLockHighlight();
        }
        else
        {
            reactiveSchoolsButtons[0].DeactivateAndUnlockHighlight();
            reactiveSchoolsButtons[1].ActivateAndLockHighlight();
        }
        toBeSavedConfig.reactiveSchoolsActive = b;
        reactiveSchoolsEnabled = b;
    }
   
    // Sets the texture quality level
    public void SetTextureQuality(int textureQuality)
    {
        // Disables all of the buttons to not have a visual element
        for (int i = 0; i < textureQualityButtons.Count; i++)
        {
            textureQualityButtons[i].DeactivateAndUnlockHighlight();
        }

        // Enables the button at the quality level we have selected
        textureQualityButtons[textureQuality].ActivateAndLockHighlight();

        // The same index feeds the button highlight and the engine, so 2 highlights the third
        // button and sets the texture limit to 2.
        toBeSavedConfig.selectedTextureQuality = textureQuality;

        QualitySettings.masterTextureLimit = textureQuality;
    }

    public void SetMasterVolume(float value)
    {
        toBeSavedConfig.masterVolumeFloat = value;
        // Converts the linear slider value to decibels for the mixer's exposed "MasterVolume"
        // parameter. Example: 0.1 gives Log10(0.1) * 20 = -20 dB.
        audioMixerGroup.audioMixer.SetFloat("MasterVolume", Mathf.Log10(value) * 20);
    }

    public void SetMusicVolume(float value)
    {
        toBeSavedConfig.musicVolumeFloat = value;
        // Same conversion for the exposed "MusicVolume" parameter.
        audioMixerGroup.audioMixer.SetFloat("MusicVolume", Mathf.Log10(value) * 20);
    }

    public void SetSFXVolume(float value)
    {
        toBeSavedConfig.sfxVolumeFloat = value;
        // Same conversion for the exposed "SFXVolume" parameter.
        audioMixerGroup.audioMixer.SetFloat("SFXVolume", Mathf.Log10(value) * 20);
    }

    // Sets the level of detail (LOD Bias being distant meshes)
    public void SetLODBias(int n)
    {
        // Stored before the loop, so the value is recorded even when no cameras are found.
        toBeSavedConfig.lodBiasIndex = n;
        // Loops through every high-definition camera in the scene
        for (int i = 0; i < AllCameras.Length; i++)
        {
            // Reading the AllCameras property in the loop condition fills the allCameras field,
            // which is why the body can index the field directly. Only cameras with custom
            // rendering settings are changed; the others keep the pipeline defaults.
            if (allCameras[i].customRenderingSettings)
            {
                // Gets the frame settings of the current iterated camera
                FrameSettings cameraFrameSettings = allCameras[i].renderingPathCustomFrameSettings;
                // Sets the level of detail of that cameras' frame settings to our new level
                cameraFrameSettings.lodBiasQualityLevel = n;

                // Applies the new settings to the camera
                SetFrameSettings(allCameras[i], cameraFrameSettings);
            }
        }
    }

    // Applies edited frame settings back to a camera (FrameSettings is a struct, so edits are made on a copy).
    private void SetFrameSettings(HDAdditionalCameraData cam, FrameSettings settings) => cam.renderingPathCustomFrameSettings = settings;

    // Sets the volumetric fog level
    public void SetFogLevel(int n)
    {
        // Records the same field as SetVolumetricFogQuality but leaves the buttons alone.
        // SceneChanged and ApplySettingsConfig use it to push the level into the current scene's
        // volume.
        toBeSavedConfig.volumetricFogQualityIndex = n;

        // Gets the fog volume
        Fog fog;
        // TryGet looks up the Fog override on the global volume's profile.
        Volume.profile.TryGet(out fog);

        // Sets the fog quality to our new level
        fog.quality.value = n;
    }
    
    /// <summary>
    /// Variant for UI clicks: it redraws the fog highlight and then sets the same Fog quality that
    /// SetFogLevel sets.
    /// </summary>
    public void SetVolumetricFogQuality(int value)
    {
        // Deactivates all of the quality buttons in the UI
        for (int i = 0; i < volumetricFogQualityButtons.Count; i++)
        {
            volumetricFogQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        // Enables the button we selected
        volumetricFogQualityButtons[value].ActivateAndLockHighlight();

        toBeSavedConfig.volumetricFogQualityIndex = value;

        //Gets the volumetric fog of the scene
        Fog fog;
        Volume.profile.TryGet(out fog);

        fog.quality.value = value;
    }

    //Sets the VSync Setting to on/off/adaptative
    public void SetVSyncCount(int n)
    {
        // Clears all vSync highlights so only index n stays lit. n must be valid in
        // vSyncSettingButtons.
        for (int i = 0; i < vSyncSettingButtons.Count; i++)
        {
            vSyncSettingButtons[i].DeactivateAndUnlockHighlight();
        }
        vSyncSettingButtons[n].ActivateAndLockHighlight();
        toBeSavedConfig.vSyncCount = n;
        // The same index goes to the engine: 0 disables vSync, and 1 or 2 wait that many vertical
        // blanks per frame.
        QualitySettings.vSyncCount = n;
    }

    // Sets the target framerate
    public void SetTargetFramerate(int target)
    {
        int t;
        int index;

        for (index = 0; index < framesPerSecondButtons.Count; index++)
        {
            framesPerSecondButtons[index].DeactivateAndUnlockHighlight();
        }
        // The highlight uses the raw index, so target must be within framesPerSecondButtons before
        // the switch below maps it.
        framesPerSecondButtons[target].ActivateAndLockHighlight();

        toBeSavedConfig.targetFrameRate = target;

        // Maps the stored index to frames per second. Example: 3 gives 90, and 0 gives -1, which
        // lets the platform choose its default rate.
        switch(target)
        {
            case 0:
                t = -1;
                break;
            case 1:
                t = 30;
                break;
            case 2:
                t = 60;
                break;
            case 3:
                t = 90;
                break;
            case 4:
                t = 120;
                break;
            default:
                t = 60;
                break;
        }
        // Note that QualitySettings.vSyncCount above 0 makes Unity ignore
        // Application.targetFrameRate on most platforms.
        Application.targetFrameRate = t;

    }

    // Sets the multi-sample anti-aliasing count to the new number (0 = off, 2 = 2x, 4 = 4x, 8 = 8x)
    public void SetMSAACount(int n)
    {
        // No highlight buttons are touched; the value goes straight to
        // QualitySettings.antiAliasing.
        toBeSavedConfig.multiSampleAntiAliasing = n;
        QualitySettings.antiAliasing = n;

    }

    // Sets the shadow toggle to the new bool
    public void SetShadowToggle(bool b)
    {
        for (int i = 0; i < shadowLevelButtons.Count; i++)
        {
            shadowLevelButtons[i].DeactivateAndUnlockHighlight();
        }

        // Always highlights the "off" button, whatever b is. SetShadowSetting calls this with true
        // and then moves the highlight to the real level.
        shadowLevelButtons[3].ActivateAndLockHighlight();

        toBeSavedConfig.shadowToggle = b;

        for (int i = 0; i < AllCameras.Length; i++)
        {
            if (allCameras[i].customRenderingSettings)
            {

                FrameSettings cameraFrameSettings = allCameras[i].renderingPathCustomFrameSettings;

                // Turns shadow map rendering on or off for each custom-settings camera.
                cameraFrameSettings.SetEnabled(FrameSettingsField.ShadowMaps, b);

                SetFrameSettings(allCameras[i], cameraFrameSettings);
            }
        }

        // Area lights are reached through the scene reference controller. Without one, or without
        // an area light manager, only the camera frame settings change.
        if (SceneReferenceController.SR != null)
        {
            if (SceneReferenceController.SR.areaLightManager != null)
            {
                for (int i = 0; i < SceneReferenceController.SR.areaLightManager.areaLightBuildingModules.Count; i++)
                {
                    SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].lightModule.currentLightHD.EnableShadows(b);
                }
            }
        }

    }

    // Sets the shadow level
    public void SetShadowSetting(int n)
    {
        // Turns shadows on first, so choosing a level always enables shadows. ApplySettingsConfig
        // depends on this when it applies the level before turning shadows off.
        SetShadowToggle(true);
        for (int i = 0; i < shadowLevelButtons.Count; i++)
        {
            shadowLevelButtons[i].DeactivateAndUnlockHighlight();
        }
        // Replaces the "off" highlight that SetShadowToggle left with the chosen level's button.
        shadowLevelButtons[n].ActivateAndLockHighlight();
        toBeSavedConfig.shadowSetting = n;

        if (SceneReferenceController.SR != null)
        {
            if (SceneReferenceController.SR.areaLightManager != null)
            {
                for (int i = 0; i < SceneReferenceController.SR.areaLightManager.areaLightBuildingModules.Count; i++)
                {
                    // Pushes the level to every area light module's HD light so their shadow
                    // resolution matches the chosen setting.
                    SceneReferenceController.SR.areaLightManager.areaLightBuildingModules[i].lightModule.currentLightHD.SetShadowResolutionLevel(n);
                }
            }
        }
    }


    // Enables or disables volumetrics in the frame settings of every camera in the scene
    public void SetVolumetricLights(bool value)
    {
        // Recorded before the camera loop so the value is kept even in a scene without cameras.
        toBeSavedConfig.affectsVolumetric = value;

        for (int i = 0; i < AllCameras.Length; i++)
        {
            if (allCameras[i].customRenderingSettings)
            {

                FrameSettings cameraFrameSettings = allCameras[i].renderingPathCustomFrameSettings;

                cameraFrameSettings.SetEnabled(FrameSettingsField.Volumetrics, value);

                SetFrameSettings(allCameras[i], cameraFrameSettings);
            }
        }


    }

    // Sets the quality level
    public void SetQualityLevel(int value)
    {
        // Clears all quality highlights so only index value stays lit. value must be valid in
        // qualityLevelButtons.
        for (int i = 0; i < qualityLevelButtons.Count; i++)
        {
            qualityLevelButtons[i].DeactivateAndUnlockHighlight();
        }
        qualityLevelButtons[value].ActivateAndLockHighlight();
        toBeSavedConfig.qualitySettingsLevel = value;

        // The second argument true applies expensive changes such as anti-aliasing immediately
        // instead of deferring them.
        QualitySettings.SetQualityLevel(value, true);
    }



    // Sets the bloom setting on/off
    public void SetBloomToggle(bool value)
    {
        // Besides the frame setting, bloom is switched through the volume override's intensity:
        // the override stays active, at 0.62 when on and 0 when off.
        toBeSavedConfig.isBloom = value;

        for (int i = 0; i < bloomQualityButtons.Count; i++)
        {
            bloomQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        // Always highlights the "off" button. SetBloomQuality calls this with true and then moves
        // the highlight to the chosen level.
        bloomQualityButtons[3].ActivateAndLockHighlight();

        for (int i = 0; i < AllCameras.Length; i++)
        {
            if (allCameras[i].customRenderingSettings)
            {

                FrameSettings cameraFrameSettings = allCameras[i].renderingPathCustomFrameSettings;

                cameraFrameSettings.SetEnabled(FrameSettingsField.Bloom, value);

                SetFrameSettings(allCameras[i], cameraFrameSettings);
            }
        }


        Bloom b;
        Volume.profile.TryGet(out b);

        b.active = true;

        if (value)
        {
            // 0.62 is the fixed intensity used whenever bloom is switched on, so any tuning done
            // in the profile is replaced.
            b.intensity.value = 0.62f;
  
        }
        else
        {
            b.intensity.value = 0;

        }
    }

    // Sets bloom quality
    public void SetBloomQuality(int value)
    {
        // Turns bloom on first, so choosing a level always enables bloom. ApplySettingsConfig
        // relies on this order and turns bloom off only afterwards.
        SetBloomToggle(true);
        for (int i = 0; i < bloomQualityButtons.Count; i++)
        {
            bloomQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        bloomQualityButtons[value].ActivateAndLockHighlight();
        toBeSavedConfig.bloomQuality = value;

        Bloom b;
        Volume.profile.TryGet(out b);

        b.quality.value = value;
    }

    // Sets depth of field to on/off
    public void SetIsDepthOfFieldToggle(bool value)
    {
        // Depth of field is switched both in the camera frame settings and by the override's focus
        // mode: Manual when on and Off when off.
        toBeSavedConfig.isDepthOfField = value;

        for (int i = 0; i < depthOfFieldQualityButtons.Count; i++)
        {
            depthOfFieldQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        // Always highlights the "off" button. SetDepthOfFieldQuality calls this with true and then
        // moves the highlight to the level.
        depthOfFieldQualityButtons[3].ActivateAndLockHighlight();

        for (int i = 0; i < AllCameras.Length; i++)
        {
            if (allCameras[i].customRenderingSettings)
            {

                FrameSettings cameraFrameSettings = allCameras[i].renderingPathCustomFrameSettings;

                cameraFrameSettings.SetEnabled(FrameSettingsField.DepthOfField, value);

                SetFrameSettings(allCameras[i], cameraFrameSettings);
            }
        }

        DepthOfField d;
        Volume.profile.TryGet(out d);

        // The override is kept active in both cases, so on and off depend only on the focus mode
        // set below.
        d.active = true;

        if (value)
        {
            d.focusMode.value = DepthOfFieldMode.Manual;

        }
        else
        {
            d.focusMode.value = DepthOfFieldMode.Off;
        }
    }

    // Sets depth of field quality
    public void SetDepthOfFieldQuality(int value)
    {
        // Enables depth of field first, so picking a quality also turns the effect on.
        SetIsDepthOfFieldToggle(true);
        for (int i = 0; i < depthOfFieldQualityButtons.Count; i++)
        {
            depthOfFieldQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        depthOfFieldQualityButtons[value].ActivateAndLockHighlight();
        toBeSavedConfig.depthOfFieldLevel = value;

        DepthOfField d;
        Volume.profile.TryGet(out d);

        d.quality.value = value;
    }


    // Sets the ambient occlusion to on/off
    public void SetAmbientOcclusionToggle(bool value)
    {
        // Unlike the bloom and depth of field toggles, this touches only the volume override and
        // no camera frame settings.
        for (int i = 0; i < ambientOcclusionQualityButtons.Count; i++)
        {
            ambientOcclusionQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        // Always highlights the "off" button. SetAmbientOcclusionLevel calls this with true and
        // then moves the highlight to the level.
        ambientOcclusionQualityButtons[3].ActivateAndLockHighlight();
        toBeSavedConfig.ambientOcclusionToggle = value;

        AmbientOcclusion ao;
        Volume.profile.TryGet(out ao);

        ao.active = true;

        if (value)
        {
            // "On" means intensity 4 and "off" means 0, with the override always active.
            ao.intensity.value = 4;

        }
        else
        {
            ao.intensity.value = 0;

        }
    }

    // Sets ambient occlusion quality
    public void SetAmbientOcclusionLevel(int value)
    {
        // Enables ambient occlusion first, so choosing a level also switches it on.
        // ApplySettingsConfig turns it off afterwards if the config says so.
        SetAmbientOcclusionToggle(true);

        for (int i = 0; i < ambientOcclusionQualityButtons.Count; i++)
        {
            ambientOcclusionQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        ambientOcclusionQualityButtons[value].ActivateAndLockHighlight();
        toBeSavedConfig.ambientOcclusionLevel = value;

        AmbientOcclusion ao;
        Volume.profile.TryGet(out ao);

        ao.quality.value = value;

    }

    // Sets the motion blur to on/off
    public void SetMotionBlurToggle(bool value)
    {

        // Motion blur has no highlight buttons, so only the pending config and the frame settings
        // change.
        toBeSavedConfig.isMotionBlur = value;

        for (int i = 0; i < AllCameras.Length; i++)
        {
            if (allCameras[i].customRenderingSettings)
            {

                FrameSettings cameraFrameSettings = allCameras[i].renderingPathCustomFrameSettings;

                // Motion vectors are switched together with motion blur, so turning blur off also
                // stops motion vector rendering on those cameras.
                cameraFrameSettings.SetEnabled(FrameSettingsField.MotionBlur, value);
                cameraFrameSettings.SetEnabled(FrameSettingsField.MotionVectors, value);

                SetFrameSettings(allCameras[i], cameraFrameSettings);
            }
        }

    }

    //Sets motion blur Quality
    public void SetMotionBlurQuality(int value)
    {
        // Sets only the MotionBlur override's quality. Whether blur renders at all is decided by
        // SetMotionBlurToggle.
        toBeSavedConfig.motionBlurQuality = value;
        MotionBlur mb;
        Volume.profile.TryGet(out mb);
        mb.quality.value = value;
    }
    

    // Sets the FoV
    public void SetFoV(float value)
    {
        // Any value of 3 or less is replaced by 60, and that replacement is what gets stored.
        // Example: 2 is saved as 60, while 3.5 is kept.
        if (value <= 3)
        {
            value = 60;
        }

        toBeSavedConfig.fieldOfView = value;
        for (int i = 0; i < AllCameraComps.Length; i++)
        {
            // Changes every camera the SceneCameras component lists, not only cameras that use
            // custom frame settings.
            AllCameraComps[i].fieldOfView = value;
        }
    }

    // Called when a scene has changed to make sure the settings are applied.
    void SceneChanged(Scene from, Scene to)
    {
        // Uses the saved settingsConfig rather than pending edits. The lazy camera and volume
        // getters find the new scene's objects because the old ones now compare equal to null.
        SetVolumetricLights(settingsConfig.affectsVolumetric);
        SetFogLevel(settingsConfig.volumetricFogQualityIndex);

    }

    // Gets called from the save controller to create the default settings with the current screen resolution
    public object CreateSaveData()
    {
        // Copies the defaults and replaces their resolution with the one the screen reports right
        // now, so a first run keeps the current mode.
        return new SettingsConfig(defaultSettings, Screen.currentResolution);
    }

    // Gets called from the save controller to save anything that has changed inside the current setting variable (toBeSavedConfig).
    public object SaveData()
    {
        // A new copy is made so that later setter calls, which write into toBeSavedConfig, do not
        // alter the returned save data.
        settingsConfig = new SettingsConfig(toBeSavedConfig);
        return settingsConfig;
    }

    // Gets called from save controller to load the settings and apply them
    public void LoadData(object loadData)
    {
        // The cast throws InvalidCastException if loadData is some other type.
        SettingsConfig loadedConfig = (SettingsConfig)loadData;

        // Must run before UpdateSettingsUI below so the dropdown can be matched to the loaded
        // resolution.
        FetchSupportedResolutions();

        settingsConfig = loadedConfig;

        // Example: a save with width 0 gets the live screen's width, height and refresh rate, all
        // three together.
        if (settingsConfig.width == 0 || settingsConfig.height == 0 || settingsConfig.refreshRate == 0)
        {
            settingsConfig.SetResolution(Screen.currentResolution);
        }

        // Both working configs are separate copies, so edits and reverts never change the loaded
        // object through a shared reference.
        toBeSavedConfig = new SettingsConfig(settingsConfig);

        revertConfig = new SettingsConfig(settingsConfig);

        // Applying also copies each applied value into toBeSavedConfig through the setters, then
        // the UI is redrawn from the same config.
        ApplySettingsConfig(settingsConfig);
        UpdateSettingsUI(settingsConfig);
    }

    // Places the highlights (the highlighted border around the chosen button) on the settings buttons
    // Has no visual reference in code since this calls the button behaviour class and activates it's private highlight method / deactivates its private highlight method
    public void UpdateSettingsUI(SettingsConfig config)
    {
        // Fullscreen with a free cursor highlights button 2, fullscreen with a confined cursor
        // highlights button 0, and windowed highlights button 1, whatever the cursor setting is.
        if (config.isFullScreen)
        {
            if (!config.isMouseConfined)
            {
                SetFullscreenButtonHighlights(2);
            }
            else
            {
                SetFullscreenButtonHighlights(0);
            }

        }
        else
        {
            SetFullscreenButtonHighlights(1);
        }






        // SetValueWithoutNotify moves the sliders without calling the volume listeners registered
        // in Awake.
        masterVolumeSlider.SetValueWithoutNotify(config.masterVolumeFloat);
        musicVolumeSlider.SetValueWithoutNotify(config.musicVolumeFloat);
        sfxVolumeSlider.SetValueWithoutNotify(config.sfxVolumeFloat);



        // Skipped until FetchSupportedResolutions has filled the array.
        if (supportedResolutions != null)
        {
            for (int i = 0; i < supportedResolutions.Length; i++)
            {

                // Compares text forms because the dropdown labels come from the same ToString. A
                // config matches only an entry with identical width, height and refresh rate, and
                // if none match the dropdown keeps its previous value.
                if (config.GetSelectedResolution().ToString() == supportedResolutions[i].ToString())
                {
                    supportedResolutionDropdown.SetValueWithoutNotify(i);
                    break;
                }
            }
        }



        for (int i = 0; i < textureQualityButtons.Count; i++)
        {
            textureQualityButtons[i].DeactivateAndUnlockHighlight();
        }

        // Values outside 0 to 3 leave every texture button unlit.
        switch (config.selectedTextureQuality)
        {
            case 0:
                textureQualityButtons[0].ActivateAndLockHighlight();
                break;
            case 1:
                textureQualityButtons[1].ActivateAndLockHighlight();

                break;
            case 2:
                textureQualityButtons[2].ActivateAndLockHighlight();

                break;
            case 3:
                textureQualityButtons[3].ActivateAndLockHighlight();

                break;
        }




        for (int i = 0; i < shadowLevelButtons.Count; i++)
        {
            shadowLevelButtons[i].DeactivateAndUnlockHighlight();
        }

        // When shadows are off, the "off" button wins regardless of shadowSetting. Otherwise a
        // level outside 0 to 2 leaves every shadow button unlit.
        if (config.shadowToggle)
        {
            switch (config.shadowSetting)
            {
                case 0:
                    shadowLevelButtons[0].ActivateAndLockHighlight();
                    break;
                case 1:
                    shadowLevelButtons[1].ActivateAndLockHighlight();
                    break;
                case 2:
                    shadowLevelButtons[2].ActivateAndLockHighlight();
                    break;

            }
        }
        else
        {
            shadowLevelButtons[3].ActivateAndLockHighlight();
        }



        for (int i = 0; i < ambientOcclusionQualityButtons.Count; i++)
        {
            ambientOcclusionQualityButtons[i].DeactivateAndUnlockHighlight();

        }

        if (config.ambientOcclusionToggle)
        {
            switch (config.ambientOcclusionLevel)
            {
                case 0:
                    ambientOcclusionQualityButtons[0].ActivateAndLockHighlight();
                    break;
                case 1:
                    ambientOcclusionQualityButtons[1].ActivateAndLockHighlight();
                    break;
                case 2:
                    ambientOcclusionQualityButtons[2].ActivateAndLockHighlight();
                    break;
            }
        }
        else
        {
            ambientOcclusionQualityButtons[3].ActivateAndLockHighlight();
        }




        for (int i = 0; i < vSyncSettingButtons.Count; i++)
        {
            vSyncSettingButtons[i].DeactivateAndUnlockHighlight();
        }

        // A vSync value outside 0 to 2 leaves every vSync button unlit.
        switch (config.vSyncCount)
        {
            case 0:
                vSyncSettingButtons[0].ActivateAndLockHighlight();
                break;
            case 1:
                vSyncSettingButtons[1].ActivateAndLockHighlight();
                break;
            case 2:
                vSyncSettingButtons[2].ActivateAndLockHighlight();
                break;
        }

        for (int i = 0; i < framesPerSecondButtons.Count; i++)
        {
            framesPerSecondButtons[i].DeactivateAndUnlockHighlight();
        }

        // Unlike the other switches, this one has a default, so any other stored index lights
        // button 0, the uncapped entry.
        switch (config.targetFrameRate)
        {
            case 0:
                framesPerSecondButtons[0].ActivateAndLockHighlight();
                break;
            case 1:
                framesPerSecondButtons[1].ActivateAndLockHighlight();
                break;
            case 2:
                framesPerSecondButtons[2].ActivateAndLockHighlight();
                break;
            case 3:
                framesPerSecondButtons[3].ActivateAndLockHighlight();
                break;
            case 4:
                framesPerSecondButtons[4].ActivateAndLockHighlight();
                break;
            default:
                framesPerSecondButtons[0].ActivateAndLockHighlight();
                break;

        }

        for (int i = 0; i < qualityLevelButtons.Count; i++)
        {
            qualityLevelButtons[i].DeactivateAndUnlockHighlight();
        }

        // Values outside 0 to 3 leave every quality button unlit.
        switch (config.qualitySettingsLevel)
        {
            case 0:
                qualityLevelButtons[0].ActivateAndLockHighlight();
                break;
            case 1:
                qualityLevelButtons[1].ActivateAndLockHighlight();
                break;
            case 2:
                qualityLevelButtons[2].ActivateAndLockHighlight();
                break;
            case 3:
                qualityLevelButtons[3].ActivateAndLockHighlight();
                break;
        }



        for (int i = 0; i < volumetricFogQualityButtons.Count; i++)
        {
            volumetricFogQualityButtons[i].DeactivateAndUnlockHighlight();
        }

        // Values outside 0 to 2 leave every fog button unlit.
        switch (config.volumetricFogQualityIndex)
        {
            case 0:
                volumetricFogQualityButtons[0].ActivateAndLockHighlight();
                break;
            case 1:
                volumetricFogQualityButtons[1].ActivateAndLockHighlight();
                break;
            case 2:
                volumetricFogQualityButtons[2].ActivateAndLockHighlight();
                break;

        }

        // Done without notify so SetFoV is not called and the 3-or-less replacement is not run
        // again.
        fieldOfViewSlider.SetValueWithoutNotify(config.fieldOfView);

        for (int i = 0; i < edgeScrollingButtons.Count; i++)
        {
            edgeScrollingButtons[i].DeactivateAndUnlockHighlight();
        }
        // Reads the runtime mirror set by the last ToggleEdgeScrolling call rather than
        // config.edgeScrollingActive.
        if (edgeScrollingEnabled)
        {
            edgeScrollingButtons[0].ActivateAndLockHighlight();
            edgeScrollingButtons[1].DeactivateAndUnlockHighlight();
        }
        else
        {
            edgeScrollingButtons[1].ActivateAndLockHighlight();
            edgeScrollingButtons[0].DeactivateAndUnlockHighlight();
        }




        for (int i = 0; i < reactiveSchoolsButtons.Count; i++)
        {
            reactiveSchoolsButtons[i].DeactivateAndUnlockHighlight();
        }
        // Reads reactiveSchoolsEnabled, the runtime mirror, rather than
        // config.reactiveSchoolsActive.
        if (reactiveSchoolsEnabled)
        {
            reactiveSchoolsButtons[0].ActivateAndLockHighlight();
            reactiveSchoolsButtons[1].DeactivateAndUnlockHighlight();
        }
        else
        {
            reactiveSchoolsButtons[1].ActivateAndLockHighlight();
            reactiveSchoolsButtons[0].DeactivateAndUnlockHighlight();
        }

        for (int i = 0; i < depthOfFieldQualityButtons.Count; i++)
        {
            depthOfFieldQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        // When the effect is off, button 3 is lit. Otherwise a level outside 0 to 2 leaves every
        // depth of field button unlit.
        if (config.isDepthOfField)
        {
            switch (config.depthOfFieldLevel)
            {
                case 0:


                    depthOfFieldQualityButtons[0].ActivateAndLockHighlight();
                    break;
                case 1:

                    depthOfFieldQualityButtons[1].ActivateAndLockHighlight();
                    break;
                case 2:

                    depthOfFieldQualityButtons[2].ActivateAndLockHighlight();
                    break;
            }
        }
        else
        {

            depthOfFieldQualityButtons[3].ActivateAndLockHighlight();
        }



        for (int i = 0; i < bloomQualityButtons.Count; i++)
        {
            bloomQualityButtons[i].DeactivateAndUnlockHighlight();
        }
        // Same on/off layout as depth of field: button 3 when bloom is off, otherwise the level's
        // button for 0 to 2.
        if (config.isBloom)
        {
            switch (config.bloomQuality)
            {
                case 0:
                    bloomQualityButtons[0].ActivateAndLockHighlight();

                    break;
                case 1:
                    bloomQualityButtons[1].ActivateAndLockHighlight();

                    break;
                case 2:
                    bloomQualityButtons[2].ActivateAndLockHighlight();


                    break;
            }
        }
        else
        {
            bloomQualityButtons[3].ActivateAndLockHighlight();


        }
    }

    /// <summary>
    /// Applies one config to the engine and UI by calling each setter in turn. Apart from the
    /// resolution and cursor confinement, which SetScreenResolution applies without recording,
    /// every setter also writes its value into toBeSavedConfig, so afterwards the pending config
    /// mirrors the applied one.
    /// </summary>
    public void ApplySettingsConfig(SettingsConfig config)
    {
        if(config == null)
        {
            Debug.LogError("Config to apply is null");
            return;
        }

        SetFullScreen(config.isFullScreen);
        SetMasterVolume(config.masterVolumeFloat);
        SetMusicVolume(config.musicVolumeFloat);
        SetSFXVolume(config.sfxVolumeFloat);

        
        // Runs after SetFullScreen and passes the same fullscreen flag, so the mode and resolution
        // are set together and the cursor lock follows the config.
        SetScreenResolution(config.GetSelectedResolution(), config.isFullScreen, config.isMouseConfined);


        SetTextureQuality(config.selectedTextureQuality);

        // The level is applied first because SetShadowSetting forces shadows on. Example: level 2
        // with the toggle false lights button 2, then the next line disables shadow maps and
        // lights button 3.
        SetShadowSetting(config.shadowSetting);
        if (!config.shadowToggle) SetShadowToggle(false);

        SetLODBias(config.lodBiasIndex);

        SetFogLevel(config.volumetricFogQualityIndex);
        SetVolumetricLights(config.affectsVolumetric);

        // Same level-then-toggle order as shadows, because SetAmbientOcclusionLevel switches
        // ambient occlusion on.
        SetAmbientOcclusionLevel(config.ambientOcclusionLevel);
        if (!config.ambientOcclusionToggle) SetAmbientOcclusionToggle(false);

        SetVSyncCount(config.vSyncCount);
        SetTargetFramerate(config.targetFrameRate);
        SetMSAACount(config.multiSampleAntiAliasing);

        SetFoV(config.fieldOfView);

        // Bloom and depth of field follow the same level-then-toggle order, since their quality
        // setters enable the effect first.
        SetBloomQuality(config.bloomQuality);
        if (!config.isBloom) SetBloomToggle(false);

        SetDepthOfFieldQuality(config.depthOfFieldLevel);
        if (!config.isDepthOfField) SetIsDepthOfFieldToggle(false);

        SetMotionBlurToggle(config.isMotionBlur);
        SetMotionBlurQuality(config.motionBlurQuality);

        // Called after vSync, frame rate and anti-aliasing have been set, with expensive changes
        // applied at once.
        SetQualityLevel(config.qualitySettingsLevel);

        // These also refresh the runtime mirrors that UpdateSettingsUI reads, so they must run
        // before any redraw from this config.
        ToggleEdgeScrolling(config.edgeScrollingActive);
        ToggleReactiveSchool(config.reactiveSchoolsActive);

    }

    public void SetMenuToOpen(int index) // Sets the active tab inside the Settings Menu
    {
        // Hides every panel and clears every tab highlight first, so exactly one panel and one tab
        // button are active afterwards. index must be valid in both arrays.
        for(int i = 0; i < fullscreenSettingsMenus.Length; i++)
        {
            fullscreenSettingsMenus[i].SetActive(false);
            fullscreenSettingsMenuButtons[i].DeactivateAndUnlockHighlight();
        }
        fullscreenSettingsMenus[index].SetActive(true);
        fullscreenSettingsMenuButtons[index].ActivateAndLockHighlight();
        // Tab 0 is the one whose highlights are redrawn from settingsConfig when it opens.
        if(index == 0)
        {
            UpdateSettingsUI(settingsConfig);
        }  
    }
}
