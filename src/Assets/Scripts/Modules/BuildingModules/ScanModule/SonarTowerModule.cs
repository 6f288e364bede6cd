/*
 * Tower form of the scan module. It applies the same placement rule and message as its base, and
 * its own OnDestroyBuilding removes the tower's building from the sonar tower manager's tower
 * list.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class SonarTowerModule : ScanModule
{
    public override bool CanPlaceBeacon()
    {
        if (buildingModule.FullyFunctional && currentNumberOfSonarBeacons < maxNumberOfSonarBeacons)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override string CanPlaceBeaconMessage()
    {
        if (!buildingModule.FullyFunctional)
        {
            return LocalizationManager.Localize("_AlertSonarTowerNotFullyFunctional");
        }

        if (currentNumberOfSonarBeacons >= maxNumberOfSonarBeacons)
        {
            return LocalizationManager.Localize("_AlertPlacementInvalidSonarCooldown");
        }

        return "";
    }

    /// <summary>
    /// Hides the base method with new, so only calls made through a SonarTowerModule reference
    /// reach it.
    /// </summary>
    public new void OnDestroyBuilding()
    {
        SceneReferenceController.SR.sonarTowerManager.sonarTowers.Remove(this.buildingModule);
    }
}
