using System.Linq;
using UnityEngine;
using Xunit;

public class TunnelTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    /// <summary>Moves the mouse over a world position, as the user does.</summary>
    static void PointAt(Vector3 world)
    {
        // After pointing, a half-second wait lets the game register the hover before any click.
        Play.PointAt(world, 0.5f);
        Play.Type("wait 0.5");
    }

    [Fact]
    public void TunnelsDrawnFromTheHubJoinBuildingsIntoOneOxygenGridCrewLiveAndWorkThereTheFirstObjectivesCompleteAndARelayIsMoved()
    {
        Play.Start();
        Play.NewGame();
        Play.Type("set EventManager.objectiveEventCoolDownTimeThreshold 10", "key 3", "wait 8"); // objectives follow each other quicker
        var build = EventTests.Queued("BuildLivingQuarters");
        // This opens the objective and takes its first decision, which starts the task.
        EventTests.ClickTag(build);
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 0.5");
        var hub = SR.buildingManager.centralHubModule;
        var quarters = Play.PlaceNearHub(BuildingTypesEnum.LivingQuarters, new Vector3(0, 0, -56)); // in front of the hub, on its level
        Play.Type("key 3", "wait 3.5"); // its outcome comes three seconds after its task
        Assert.Contains(build, SR.eventManager.completedEvents); // living quarters built: the first objective is done
        Assert.Empty(quarters.allResidentialCrew); // not joined to the colony: nobody moves in
        // Before any tunnel the quarters sit on a grid of their own.
        Assert.NotSame(hub.oxygenGridRef, quarters.oxygenGridRef);

        // T, then the hub's front face (its connection there), then the quarters' back (theirs): a tunnel joins them.
        Play.DrawTunnel(hub.transform.position + new Vector3(-4, 2, -16), quarters.transform.position + new Vector3(-4, 5, 7.5f));
        // Drawing mode must have ended once the tunnel is made.
        Assert.False(SR.pathController.isDrawingPath);
        var tunnel = Assert.Single(SR.buildingManager.tunnels);
        // The connected buildings are listed in the order drawn: hub first, then quarters.
        Assert.Equal(new[] { hub, quarters }, tunnel.connectedBuildingModules);
        Assert.Contains(hub.tunnelConnections, c => c.occupied);
        Assert.Contains(quarters.tunnelConnections, c => c.occupied);
        Assert.NotNull(hub.oxygenGridRef);
        Assert.Same(hub.oxygenGridRef, quarters.oxygenGridRef); // one grid over hub, tunnel and quarters
        Assert.Same(hub.oxygenGridRef, tunnel.buildingModule.oxygenGridRef);

        // Crew move in and walk there from the hub.
        Play.Type("key 3", "wait 5");
        var resident = Assert.IsType<Crew>(quarters.allResidentialCrew.FirstOrDefault()).crewObject;
        Play.Type("wait 10");
        Assert.True(Vector3.Distance(resident.transform.position, quarters.transform.position) < 12, "the resident stands at " + resident.transform.position);

        // A generator beside the quarters breathes nothing and gets no workers until a second tunnel, from the quarters'
        // side to its own, joins it: then the hub's air reaches it through both tunnels, and crew walk to work there.
        var generator = Play.PlaceNearHub(BuildingTypesEnum.FuelBurningGenerator, new Vector3(-56, 0, -56));
        Play.Type("wait 2");
        // Unjoined, the generator gets no oxygen at all.
        Assert.Equal(0, generator.CurrentOxygen);
        Assert.Empty(generator.allWorkplaceCrew);
        Play.DrawTunnel(quarters.transform.position + new Vector3(-7.5f, 5, 4), generator.transform.position + new Vector3(8, 0, 4));
        Assert.Equal(2, SR.buildingManager.tunnels.Count);
        Assert.Same(hub.oxygenGridRef, generator.oxygenGridRef);
        Play.Type("key 3", "wait 5");
        Assert.Equal(generator.RequiredOxygen, generator.CurrentOxygen);
        var worker = Assert.IsType<Crew>(generator.allWorkplaceCrew.FirstOrDefault()).crewObject;
        Play.Type("wait 10");
        Assert.True(Vector3.Distance(worker.transform.position, generator.transform.position) < 12, "the worker stands at " + worker.transform.position);

        // The next objective, house every crew member: eight beds are too few for twelve until more quarters, beside the
        // first and joined to the hub by a tunnel, take the rest; then the strand's last objective follows.
        var housing = EventTests.Queued("HouseCrew");
        EventTests.ClickTag(housing);
        Play.Type("call MenuControllerCrewRelations.OnClickDecision 0", "wait 0.5");
        // At least one crew member has no home before the second quarters go up.
        Assert.Contains(SR.crewManager.allCrew, c => c.crewResidentialRole == null);
        var more = Play.PlaceNearHub(BuildingTypesEnum.LivingQuarters, new Vector3(16, 0, -56));
        Play.DrawTunnel(hub.transform.position + new Vector3(12, 2, -16), more.transform.position + new Vector3(-4, 5, 7.5f));
        Play.Type("key 3", "wait 5");
        Assert.All(SR.crewManager.allCrew, c => Assert.NotNull(c.crewResidentialRole));
        Assert.Contains(housing, SR.eventManager.completedEvents);
        Play.Type("wait 8");
        Assert.NotNull(EventTests.Queued("ColonyEstablished"));

        // Move a mining relay: select it, move, point at the new place on the terrace above and click; it stands there, on
        // that ground, and is clicked again.
        var relay = Play.PlaceNearHub(BuildingTypesEnum.MiningRelay, new Vector3(-40, 0, -16));
        PointAt(relay.transform.position + new Vector3(0, 5, 0));
        // Clicking a building selects it in the clickable-object menu.
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(relay, SR.menuController.menuControllerClickableObject.CurrentBuildingModule);
        Play.Type("call MenuControllerClickableObject.OnClickMoveBuilding", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.Preview, SR.objectPlacement.ObjectToPlaceState);
        var site = hub.transform.position + new Vector3(-92, 0, 0);
        site.y = SR.terrainUtilities.SampleTerrainHeight(site); // the ground the pointer is over
        PointAt(site);
        Play.Type("key Mouse0", "wait 0.5");
        // Only the horizontal position is compared, within 8 units, since the height depends on
        // the ground.
        Assert.True(Vector2.Distance(new Vector2(relay.transform.position.x, relay.transform.position.z), new Vector2(site.x, site.z)) < 8, "the relay stands at " + relay.transform.position);
        Assert.Equal(ObjectToPlaceState.NoPlacement, SR.objectPlacement.ObjectToPlaceState);
        // The relay's height is measured against the ground sampled at the new site, so it must
        // stand on that terrace.
        Assert.InRange(relay.transform.position.y - site.y, 4, 12);
        // It is clicked again to show that the moved relay can still be selected.
        PointAt(relay.transform.position + new Vector3(0, 5, 0));
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(relay, SR.menuController.menuControllerClickableObject.CurrentBuildingModule);
    }
}
