using System.Collections.Generic;
using UnityEngine;

/// <summary>Cached yield instructions, so coroutines don't allocate a new one on every wait.</summary>
public static class WaitFor
{
    private static readonly Dictionary<float, WaitForSeconds> seconds = new Dictionary<float, WaitForSeconds>();

    public static WaitForSeconds Seconds(float time)
    {
        if (!seconds.TryGetValue(time, out var wait)) seconds[time] = wait = new WaitForSeconds(time);
        return wait;
    }
}
