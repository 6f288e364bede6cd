// Stand-in for MicroSplat (JBooth.MicroSplat): MicroSplatDecal and MicroSplatDecalReceiver, keeping their values.
using UnityEngine;

namespace JBooth.MicroSplat
{
    public class MicroSplatDecalReceiver : MonoBehaviour { }

    public class MicroSplatDecal : MonoBehaviour
    {
        public MicroSplatDecalReceiver targetObject;
        public int textureIndex;
        public bool dynamic = true;
        public float heightBlend = 1f, albedoOpacity = 1f, normalOpacity = 1f, smoothnessOpacity = 1f, splatOpacity = 1f;
        public void Reset() { }
    }
}
