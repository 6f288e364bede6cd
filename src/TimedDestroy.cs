using UnityEngine;

/// <summary>Destroys its object a given time after being activated (by default after `delay`).</summary>
public class TimedDestroy : MonoBehaviour
{
    public float delay = 1f;

    public void Activate(float? afterSeconds = null) => Destroy(gameObject, afterSeconds ?? delay);
}
