/*
 * Serializable pair holding a mod's ID and its display name.
 */
using UnityEngine;

[System.Serializable]
public class ModInfo
{
    public string ModID;
    public string ModName;
}
