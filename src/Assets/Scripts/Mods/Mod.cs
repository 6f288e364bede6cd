/*
 * Base mod record; ModLoader stores each mod's folder path in modName.
 */
using UnityEngine;

[System.Serializable]
public class Mod
{
    public bool active;
    public string modName;
    public string modPath;
}
