/*
 * Serializable record holding a mod's ID, name and path.
 */
using UnityEngine;

[System.Serializable]
public class ModPackage
{
    public string ModID;
    public string ModName;
    public string ModPath;
}
