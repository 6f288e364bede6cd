/*
 * Pairs the saved list of mods with the saved list of building mods; the constructor keeps both
 * list references as given.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModActivationInfo
{
    public List<Mod> mods;
    public List<BuildingMod> buildingMods;

    public ModActivationInfo(List<Mod> pMods, List<BuildingMod> bMods) {
        mods = pMods;
        buildingMods = bMods;
    }

}
