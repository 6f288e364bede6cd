using System;
using UnityEngine;

/// <summary>A transform's world position, rotation (Euler angles) and local scale, as save files hold them.</summary>
[Serializable]
public class SerializedTransform
{
    public SerializableVector3 position;
    public SerializableVector3 rotation;
    public SerializableVector3 scale;

    public SerializedTransform(Transform transform)
    {
        position = transform.position;
        rotation = transform.rotation.eulerAngles;
        scale = transform.localScale;
    }
}
