// Stand-in for UnityEngine.Rendering.HighDefinition (HDRP): the volume overrides, light and camera data, frame settings the game sets.
using System;

namespace UnityEngine.Rendering.HighDefinition
{
    public class HDRenderPipelineAsset : RenderPipelineAsset { }

    public struct ProbeSettings { }

    public sealed class ScalableSettingLevelParameter : VolumeParameter<int>
    {
        public ScalableSettingLevelParameter(int level, bool useOverride, bool overrideState = false) : base(level, overrideState) { }
    }

    public abstract class VolumeComponentWithQuality : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(1, false);
    }

    public enum DepthOfFieldMode { Off, UsePhysicalCamera, Manual }
    public sealed class DepthOfFieldModeParameter : VolumeParameter<DepthOfFieldMode>
    {
        public DepthOfFieldModeParameter(DepthOfFieldMode value, bool overrideState = false) : base(value, overrideState) { }
    }

    public sealed class Fog : VolumeComponentWithQuality { }
    public sealed class MotionBlur : VolumeComponentWithQuality { }
    public sealed class Bloom : VolumeComponentWithQuality { public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f); }
    public sealed class AmbientOcclusion : VolumeComponentWithQuality { public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 4f); }
    public sealed class DepthOfField : VolumeComponentWithQuality
    {
        public DepthOfFieldModeParameter focusMode = new DepthOfFieldModeParameter(DepthOfFieldMode.Off);
        public override bool IsActive() => active && focusMode.value != DepthOfFieldMode.Off;
    }

    public enum FrameSettingsField { ShadowMaps, Volumetrics, MotionVectors, MotionBlur, DepthOfField, Bloom }

    public struct FrameSettings
    {
        ulong enabled;
        public int lodBiasQualityLevel;
        public void SetEnabled(FrameSettingsField field, bool value) => enabled = value ? enabled | 1UL << (int)field : enabled & ~(1UL << (int)field);
        public bool IsEnabled(FrameSettingsField field) => (enabled & 1UL << (int)field) != 0;
    }

    public class HDAdditionalCameraData : MonoBehaviour
    {
        public bool customRenderingSettings;
        public FrameSettings renderingPathCustomFrameSettings;
    }

    public enum HDLightType { Spot, Directional, Point, Area }

    public class HDAdditionalLightData : MonoBehaviour
    {
        public float intensity { get; set; }
        public Color color { get; private set; } = Color.white;
        public Texture cookie { get; private set; }
        public float spotAngle { get; private set; } = 30f;
        public float innerSpotPercent { get; private set; }
        public int shadowResolutionLevel { get; private set; }
        public bool shadowsEnabled { get; private set; } = true;
        /// <summary>
        /// colorTemperature is ignored here; in HDRP a value other than -1 also sets the light's
        /// color temperature.
        /// </summary>
        public void SetColor(Color color, float colorTemperature = -1) => this.color = color;
        public void SetCookie(Texture cookie) => this.cookie = cookie;
        public void SetSpotAngle(float angle, float innerSpotPercent = 0) { spotAngle = angle; this.innerSpotPercent = innerSpotPercent; }
        public void SetShadowResolutionLevel(int level) => shadowResolutionLevel = level;
        public void EnableShadows(bool enabled) => shadowsEnabled = enabled;
        /// <summary>
        /// Both calls do nothing here, whereas HDRP pushes the data to the light and schedules a
        /// cached shadow map render.
        /// </summary>
        public void UpdateAllLightValues() { }
        public void RequestShadowMapRendering() { }
    }

    public class HDCachedShadowManager
    {
        public static HDCachedShadowManager instance { get; } = new HDCachedShadowManager();
        /// <summary>
        /// Does nothing here; HDRP compacts the cached shadow atlas for that light type.
        /// </summary>
        public void DefragAtlas(HDLightType lightType) { }
    }
}
