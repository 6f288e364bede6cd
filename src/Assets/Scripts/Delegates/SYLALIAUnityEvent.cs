using System;
using UnityEngine.Events;

namespace SYLALIAUnityEvents
{
    /// <summary>A serializable one-argument UnityEvent (e.g. a clickable object's onLit).</summary>
    [Serializable]
    public class SYLALIAUnityEvent<T> : UnityEvent<T> { }
}
