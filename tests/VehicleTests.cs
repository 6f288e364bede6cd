using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    static int Steel => (int)SR.resourceController.allResources[(int)ResourceType.Steel];

    [Fact]
    public void ASubmarineIsBuiltAtTheVehicleBayAndSentOnAnExpeditionToAScannedBiome()
    {
        Play.Start();
        Play.NewGame();
        var units = SR.controllableUnitManager;
        var bay = Play.PlaceNearHub(BuildingTypesEnum.VehicleManufacturing, new Vector3(60, 0, 0));
        var tower = Play.PlaceNearHub(BuildingTypesEnum.SonarTower, new Vector3(-60, 0, 0));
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

        Play.Type("key 1", "key M", "wait 0.5");
        var exploration = SR.menuController.menuControllerExploration;
        var reef = exploration.expeditionsItemInventory.inventoryBase.inventorySlots.First(s => s.expeditionObjectReferance.destinationBiomeScriptableObject?.biomeType == BiomeTypes.CoralReef);
        reef.inventoryItemSelectionButton.onClick.Invoke();
        Play.Type("wait 0.5");
        var setup = exploration.expeditionSetup;
        Assert.Equal(reef.expeditionObjectReferance, setup.selectedExpeditionObject);
        Assert.Equal(sub, setup.selectedSubmarine);
        var slots = (List<InternalCrewAssignment>)setup.Get("internalCrewSlots");
        var roles = sub.explorationSubmarineModule.submarineRoles;
        for (int i = 0; i < roles.Count; i++)
        {
            slots[i].buttons[0].OnPointerLeftClickEvent.Invoke();
            var crewList = ((ExternalCrewListingInventory)setup.Get("externalCrewListingInventory")).inventoryBase.inventorySlots;
            crewList.First(c => c.crew.crewSubmarineRole == null).buttons[(int)InventoryButtonData.Submit].onClick.Invoke();
        }
        Assert.All(roles, r => Assert.NotNull(r.crewMemberInRole));
        ((SharedButtonBehaviour)setup.Get("startExpeditionButtonBehaviour")).OnSelectEvent.Invoke();
        Assert.True(sub.explorationSubmarineModule.expeditionActive);
        Assert.Equal(reef.expeditionObjectReferance, sub.explorationSubmarineModule.expeditionObjectReferance);
        Assert.All(roles, r => Assert.Equal(r, r.crewMemberInRole.crewSubmarineRole));
        float before = Vector3.Distance(sub.transform.position, sub.destinationPosition);
        Play.Type("key M", "key 3", "wait 10");
        Assert.True(Vector3.Distance(sub.transform.position, sub.destinationPosition) < before); // on its way to the reef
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
