using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    static BuildingModule Place(BuildingTypesEnum type, Vector3 offset)
    {
        var hub = SR.buildingManager.centralHubModule.transform.position;
        int index = SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(type);
        return SR.objectPlacement.SpawnBuildingAndPlaceAtLocation(index, hub + offset, true);
    }

    static int Steel => (int)SR.resourceController.allResources[(int)ResourceType.Steel];

    [Fact]
    public void ASubmarineIsBuiltAtTheVehicleBayAndTheSonarTowersScanUnlocksTheReefs()
    {
        Play.Start();
        Play.NewGame();
        var units = SR.controllableUnitManager;
        var bay = Place(BuildingTypesEnum.VehicleManufacturing, new Vector3(60, 0, 0));
        var tower = Place(BuildingTypesEnum.SonarTower, new Vector3(-60, 0, 0));
        Play.Type("wait 1");
        SR.menuController.menuControllerClickableObject.currentVehicleManufacturingBuilding = bay; // until the click lands

        // Without the steel it costs, the bay refuses; with it, it starts building and takes the cost.
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} {10 - Steel}", "call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "wait 0.5");
        Assert.False(bay.vehicleManufacturingModule.isProducing);
        Assert.Equal(10, Steel);
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.Steel} 40", $"call ResourceController.AddResource {(int)ResourceType.Aluminium} 20");
        Play.Type("call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "wait 0.5");
        Assert.True(bay.vehicleManufacturingModule.isProducing);
        Assert.Equal(35, Steel);

        // The sonar tower's biome scan unlocks the reefs around the shallows for expeditions.
        SR.clickController.clickedScanningModule = tower; // until the click lands
        Play.Type($"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.Biome}", "key 3", "wait 25");
        Assert.False(bay.vehicleManufacturingModule.isProducing);
        var sub = units.controllableUnits.Single(u => u.submarineType == SubmarineType.Exploration);
        Assert.Equal(4, units.controllableUnits.Count);
        // The hub's four docks are full: a fifth is refused.
        Play.Type("call VehicleSelectionBehaviour[MiningDrone].SetSpawnVehicle", "wait 0.5");
        Assert.False(bay.vehicleManufacturingModule.isProducing);
        Assert.Equal(35, Steel);

        Assert.Contains(SR.biomeController.generatedBiomes, b => b.biomeType == BiomeTypes.CoralReef && b.BiomeUnlocked);
    }

    [Fact]
    public void UVModeIsRefusedUntilItsResearchIsDone()
    {
        Play.Start();
        Play.NewGame();
        var threat = SR.threatManager;
        Assert.Equal(0, threat.CurrentThreatTier);
        var buttons = SR.menuController.menuControllerThreat.ultraVioletButtons;
        Assert.All(buttons, b => Assert.False(b.interactable));
        Play.Type("call MenuControllerThreat.SetUVMode");
        Assert.False(threat.UVMode);
        Assert.False(SR.menuController.menuControllerThreat.isUVActive);

        int uv = GameData.TechTree.techTreeItems.OfType<UVModeUnlockUpgrade>().Single().itemID;
        Play.Type($"call TechTreeController.ResearchTechnology {uv}");
        Assert.All(buttons, b => Assert.True(b.interactable));
        Play.Type("call MenuControllerThreat.SetUVMode");
        Assert.True(threat.UVMode);
        Assert.True(SR.menuController.menuControllerThreat.isUVActive);
        Play.Type("wait 3", "call MenuControllerThreat.SetUVMode");
        Assert.False(threat.UVMode);
    }
}
