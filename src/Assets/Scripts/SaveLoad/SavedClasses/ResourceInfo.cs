/*
 * Wraps the saved array of resource amounts, stored by reference; it is null when built with null,
 * as Game does.
 */
using UnityEngine;

[System.Serializable]
public class ResourceInfo
{
    public float[] resourceAmounts;

    public ResourceInfo(float[] pResourceAmounts)
    {
        resourceAmounts = pResourceAmounts;
    }
}
