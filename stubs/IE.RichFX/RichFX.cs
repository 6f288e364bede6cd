// Stand-in for RichFX (IE.RichFX): the Scanlines volume override.
using UnityEngine.Rendering;

namespace IE.RichFX
{
    public class Scanlines : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 100f);
    }
}
