/*
 * Groups primary threat attacks under ThreatSingleTimeEffect and adds no members.
 */
using UnityEngine;

[System.Serializable]
public abstract class ThreatPrimaryAttack : ThreatSingleTimeEffect
{

}
