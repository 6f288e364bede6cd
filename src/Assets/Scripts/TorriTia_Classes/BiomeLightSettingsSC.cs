/*
 * Wraps a single BiomeLightSettings value in a ScriptableObject so it can be stored as a project
 * asset.
 */
using UnityEngine;

public class BiomeLightSettingsSC : ScriptableObject
{
    public BiomeLightSettings biomeLightSettings;
}
