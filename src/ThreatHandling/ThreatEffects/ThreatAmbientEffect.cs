/*
 * Groups ambient threat effects under ThreatSingleTimeEffect and adds no members.
 */
using UnityEngine;

[System.Serializable]
public abstract class ThreatAmbientEffect : ThreatSingleTimeEffect
{

}
