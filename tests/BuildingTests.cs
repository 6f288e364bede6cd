using System.Linq;
using UnityEngine;
using Xunit;
using static System.FormattableString;

public class BuildingTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;
    static MenuControllerClickableObject Panel => SR.menuController.menuControllerClickableObject;
    static float Stock(ResourceType type) => SR.resourceController.allResources[(int)type];

    /// <summary>Moves the mouse over a world position (over the given seconds), as the user does.</summary>
    static void PointAt(Vector3 world, float seconds = 0)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        Play.Type(Invariant($"mouse {p.x} {p.y} {seconds}"));
    }

    [Fact]
    public void AClickSelectsABuildingAChosenOneIsPlacedAndBuiltAndPoweredOffAndOnAndDemolishedWithARefund()
    {
        Play.Start();
        Play.NewGame();
        var hub = SR.buildingManager.centralHubModule;
        PointAt(hub.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(hub, SR.clickController.ClickedBuildingModule);
        Assert.True(Panel.buildingPanels[19].activeSelf); // the hub's panel, with its grids
        Assert.Equal("A", ((TMPro.TextMeshProUGUI)Kit.Get(Panel, "centralHubPowerGrid")).text);

        // Choose living quarters in the build menu, turn them, place them where the pointer is; right click ends placing.
        float concrete = Stock(ResourceType.Concrete), steel = Stock(ResourceType.Steel);
        var site = hub.transform.position + new Vector3(56, 0, 0);
        Play.Type("call BuildingSelectionBehaviour[Construct Building Button: LivingQuarters].SetSpawnBuilding", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.ObjectToPlace, SR.objectPlacement.ObjectToPlaceState);
        PointAt(site, 0.5f);
        Play.Type("key R", "wait 0.5");
        Assert.Equal(270, SR.objectPlacement.buildingModule.buildingAssets.transform.eulerAngles.y, 1);
        Assert.True(SR.objectPlacement.isBuildingPlacementValid);
        Play.Type("key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.NoPlacement, SR.objectPlacement.ObjectToPlaceState);
        var quarters = SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.LivingQuarters);
        Assert.True(Vector3.Distance(quarters.transform.position, site) < 12);

        // A construction drone takes the cost from the stockpile and starts building.
        Play.Type("key 3", "wait 12");
        Assert.Equal(concrete - 10, Stock(ResourceType.Concrete));
        Assert.Equal(steel - 5, Stock(ResourceType.Steel));
        Assert.Contains(quarters.constructionUnits, u => u.submarineType == SubmarineType.ConstructionDrone);

        // Refused on top of another building.
        Play.Type("key 1", "call BuildingSelectionBehaviour[Construct Building Button: LivingQuarters].SetSpawnBuilding", "wait 0.5");
        PointAt(quarters.transform.position, 0.5f);
        Play.Type("wait 0.5");
        Assert.False(SR.objectPlacement.isBuildingPlacementValid);
        Play.Type("key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        Assert.Single(SR.buildingManager.buildingModules, b => b.buildingType == BuildingTypesEnum.LivingQuarters);

        // Select it and demolish it: its cost comes back.
        PointAt(quarters.transform.position);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(quarters, Panel.CurrentBuildingModule);
        Play.Type("call MenuControllerClickableObject.OnClickPowerToggle false");
        Assert.True(quarters.buildingManuallyPoweredDown);
        Assert.False(quarters.BuildingActivityToggle);
        Play.Type("call MenuControllerClickableObject.OnClickPowerToggle true");
        Assert.False(quarters.buildingManuallyPoweredDown);
        Assert.True(quarters.BuildingActivityToggle);
        Play.Type("call MenuControllerClickableObject.OnClickDestroyBuilding", "key 3", "wait 5");
        Assert.True(quarters == null);
        Assert.Equal(concrete, Stock(ResourceType.Concrete));
        Assert.Equal(steel, Stock(ResourceType.Steel));
    }
}
