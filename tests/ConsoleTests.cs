/*
 * Drives a running game through Play's scripted input lines (key presses, mouse moves, waits,
 * field sets, method calls and typed console text) and checks the scene state reached through
 * SceneReferenceController.SR and the console singleton DC. The first test opens the developer
 * console, runs event, anomaly and threat commands, and reads back the list of earlier lines,
 * where refused lines carry a " (failed)" suffix; it then checks photo mode, the F1 UI toggle and
 * the threat wave's state. The second test checks developer flags: skipped intro, unlocked tech
 * tree, infinite resources, instant build, placing in darkness, the crew and power requirement, a
 * deposit amount set from the console, and god mode. Steps in each test must run in order, since
 * every assertion depends on the state earlier steps left behind.
 */
using System;
using System.Linq;
using Cinemachine;
using Scripts.Developer.DeveloperConsole;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Xunit;
using Object = UnityEngine.Object;

public class ConsoleTests
{
    /// <summary>
    /// Expression-bodied, so each use reads the singleton of the scene that is currently loaded
    /// rather than one captured earlier.
    /// </summary>
    static SceneReferenceController SR => SceneReferenceController.SR;
    static DeveloperConsoleBehaviour DC => DeveloperConsoleBehaviour.DC;

    [Fact]
    public void ATypedConsoleLineRunsItsCommand()
    {
        Play.Start();
        Play.NewGame();
        var hub = Camera.main.WorldToScreenPoint(SR.buildingManager.centralHubModule.transform.position);
        // FormattableString.Invariant writes the screen coordinates with a dot as the decimal
        // separator whatever the machine's culture is, so the mouse command receives them in one
        // fixed format.
        Play.Type(FormattableString.Invariant($"mouse {hub.x} {hub.y}"), "key Mouse0"); // the hub selected: a building without a mining relay
        Assert.Equal(SR.buildingManager.centralHubModule, SR.menuController.menuControllerClickableObject.CurrentBuildingModule);
        Play.Type("key BackQuote");
        Assert.False(DeveloperConsoleBehaviour.DC.uiCanvas.activeSelf); // only in developer mode
        Play.Type("set DeveloperMode.isDevMode true");
        // Queued and active events are counted together, so an event that moves from the queue to
        // the active list leaves the total unchanged.
        int Events() => SceneReferenceController.SR.eventManager.currentQueuedEvents.Count + SceneReferenceController.SR.eventManager.currentActiveEvents.Count;
        int queued = Events();
        Play.Type("key BackQuote");
        Assert.True(DeveloperConsoleBehaviour.DC.uiCanvas.activeSelf);
        Play.Type("type event distressbeacon", "key Return");
        // A line that succeeds is stored exactly as it was typed, as the last item of
        // previousCommands.
        Assert.Equal("event distressbeacon", DeveloperConsoleBehaviour.DC.previousCommands[^1]);
        Assert.Equal(queued + 1, Events());
        Play.Type("type nosuchcommand", "key Return");
        Assert.Equal("nosuchcommand (failed)", DeveloperConsoleBehaviour.DC.previousCommands[^1]);

        // The event's name as its asset is written; an event that does not exist, a number that is not one, and a building without a mining relay are refused.
        Play.Type("type Event DistressBeacon", "key Return", "type event nosuchevent", "key Return", "type setresourcestonumber many", "key Return", "type setresourcestonumber 5", "key Return");
        // Only the capitalised "Event DistressBeacon" adds an event, which brings the total from
        // queued + 1 to queued + 2; the three refused lines add none.
        Assert.Equal(queued + 2, Events());
        // Both setresourcestonumber lines fail: "many" is not a number, and 5 is refused because
        // the selected hub has no mining relay.
        Assert.Equal(new[] { "Event DistressBeacon", "event nosuchevent (failed)", "setresourcestonumber many (failed)", "setresourcestonumber 5 (failed)" }, DC.previousCommands.TakeLast(4));

        int anomalies = Object.FindObjectsOfType<AnomalyTumor>().Length;
        Assert.False(SR.threatManager.ActiveInDarkness);
        Assert.False(SR.threatManager.ThreatActive);
        Play.Type("type anomalyspawn", "key Return", "type darknessattack", "key Return", "type threatattack 30", "key Return");
        // The lower bound of 25 leaves room for game time that passes between the command and this
        // read.
        Assert.InRange(SR.threatManager.ThreatWave.timeUntilWaveStarts, 25, 30); // the wave starts in the seconds given
        Play.Type("type threatattack", "key Return");
        // threatattack with no number is accepted as well.
        Assert.Equal(new[] { "anomalyspawn", "darknessattack", "threatattack 30", "threatattack" }, DC.previousCommands.TakeLast(4));
        Assert.Equal(anomalies + 1, Object.FindObjectsOfType<AnomalyTumor>().Length);
        Assert.True(SR.threatManager.ActiveInDarkness);
        Assert.True(SR.threatManager.ThreatActive);
        var spawned = Object.FindObjectsOfType<AnomalyTumor>();
        Play.Type("type anomalyspawn 90", "key Return"); // turned about the vertical by the angle given
        // Except(spawned) leaves only the tumor this line created; its yaw is compared to one
        // decimal place.
        Assert.Equal(90f, Object.FindObjectsOfType<AnomalyTumor>().Except(spawned).Single().transform.eulerAngles.y, 1);

        // Earlier lines stay listed on the console, one item each.
        var listed = DC.previousCommandParent.GetComponentsInChildren<PreviousConsoleCommandBehviour>(true).Select(p => p.previousCommandText.text);
        // The sequences are compared item by item in order, so the console's list must hold the
        // same lines in the same order; the true argument makes GetComponentsInChildren include
        // inactive items too.
        Assert.Equal(DC.previousCommands, listed);
        Play.Type("key BackQuote");
        Assert.False(DC.uiCanvas.activeSelf);

        // Photo mode: F10 swaps the game camera for the free camera; its menu's controls set speed, field of view, drift and depth of field.
        var photo = SR.photoModeController;
        Play.Type("key F10");
        Assert.True(SR.menuController.menuControllerPhotoMode.photoModeMenu.activeSelf);
        Assert.True(photo.photoModeCamera.activeSelf);
        Assert.False(photo.gameCamera.activeSelf);
        Assert.False(SR.menuController.HUDCanvas.activeSelf);
        // Photo mode starts its free camera exactly where the game camera was.
        Assert.Equal(photo.gameCamera.transform.position, photo.photoModeCamera.transform.position);
        var start = photo.photoModeCamera.transform.position;
        Play.Type("set MenuControllerPhotoMode.CameraSpeed 1", "hold W 1");
        float slow = Vector3.Distance(start, photo.photoModeCamera.transform.position);
        Play.Type("set MenuControllerPhotoMode.CameraSpeed 4", "hold W 1");
        // Distance is measured from the start point, so the difference is roughly the second
        // hold's travel. At speed 4 it should be about four times the first: if slow is 10, the
        // second hold adds between 35 and 45.
        Assert.InRange(Vector3.Distance(start, photo.photoModeCamera.transform.position) - slow, slow * 3.5f, slow * 4.5f);
        Play.Type("set MenuControllerPhotoMode.Fov 35");
        Assert.Equal(35f, photo.photoModeCamera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView);
        var before = photo.photoModeCamera.transform.position;
        Play.Type("set MenuControllerPhotoMode.YPanSpeed 2", "wait 1");
        // A YPanSpeed of 2 over a one-second wait should raise the camera by about 2 units.
        Assert.InRange(photo.photoModeCamera.transform.position.y - before.y, 1.5f, 2.5f);
        var dof = photo.globalVolume.profile.components.OfType<DepthOfField>().Single();
        // The first ToggleGameUI call turns depth of field on and the second turns it off again.
        Play.Type("call MenuControllerPhotoMode.ToggleGameUI");
        Assert.True(dof.active);
        Play.Type("call MenuControllerPhotoMode.ToggleGameUI");
        Assert.False(dof.active);
        Play.Type("key F10");
        Assert.False(SR.menuController.menuControllerPhotoMode.photoModeMenu.activeSelf);
        Assert.True(photo.gameCamera.activeSelf);
        Assert.False(photo.photoModeCamera.activeSelf);
        Assert.True(SR.menuController.HUDCanvas.activeSelf);

        // F1 hides the game's UI and shows it again.
        Play.Type("key F1");
        Assert.False(SR.menuController.mainGameplayCanvas.activeSelf);
        Play.Type("key F1");
        Assert.True(SR.menuController.mainGameplayCanvas.activeSelf);

        // The wave typed above finds nothing lit by lamps alone in a new colony: it makes no attack, ends at its timer, and the next comes.
        Play.Type("key Alpha9 Alpha0", "wait 15");
        // After the 15-second wait the wave is active but still numbered 0.
        Assert.IsType<ThreatActiveState>(SR.threatManager.CurrentThreatState);
        Assert.Equal(0, SR.threatManager.ThreatWave.waveNumber);
        // A new five-second wave, after one second, reaches the attack state and moves the wave
        // number to 1.
        Play.Type("key BackQuote", "type threatattack 5", "key Return", "key BackQuote", "wait 1");
        Assert.IsType<ThreatAttackState>(SR.threatManager.CurrentThreatState);
        Assert.Equal(1, SR.threatManager.ThreatWave.waveNumber);
    }

    [Fact]
    public void DeveloperFlagsSkipTheIntroUnlockTheTechTreeBuildAtOnceOrInDarknessAndKeepTheCrewFed()
    {
        Play.Start();
        Play.Type("wait 3", "set DeveloperMode.skipIntro true", "call PersistantController.NewGame");
        while (Object.FindObjectOfType<TechTreeController>() == null) Play.Type("wait 0.02"); // the main scene is in; its game loop starts a frame later
        // The main scene exists here, but its game loop is not yet ready on this frame.
        Assert.False(SR.gameController.isGameLoopReady);
        Play.Type("set TechTreeController.unlockAllBuildings true", "wait 9");
        Assert.True(SR.gameController.isGameLoopReady);
        Assert.True(SR.gameIntro.introOver); // no Space pressed: there was no intro
        Assert.Equal(1f, Time.timeScale);
        Assert.All(SR.techTreeController.allTechTreeItems, i => Assert.Equal(ItemState.Unlocked, i.itemState));

        // ToArray copies the amounts, so the check below compares against the stock as it was
        // before the call.
        var stock = SR.resourceController.allResources.ToArray();
        Play.Type("call MenuControllerResources.InfiniteResources");
        Assert.All(Enumerable.Range(0, stock.Length), i => Assert.True(SR.resourceController.allResources[i] > stock[i]));

        // Instant build: a building placed is complete at once; without it, it waits for its construction.
        int buildings = SR.buildingManager.buildingModules.Count;
        // One relay is placed without instant build at x = -40 and one with it at x = 40, on
        // opposite sides of the hub.
        foreach (var (instant, x) in new[] { (false, -40), (true, 40) })
        {
            var spot = Camera.main.WorldToScreenPoint(SR.buildingManager.centralHubModule.transform.position + new Vector3(x, 0, 0));
            Play.Type($"set DeveloperMode.instantBuildMode {instant}", "call ObjectPlacement.SpawnGameObject MiningRelay", FormattableString.Invariant($"mouse {spot.x} {spot.y} 0.2"), "wait 0.2", "key Mouse0", "wait 0.5");
            // The pre-increment expects exactly one new building per placement, and the next line
            // expects it at the end of buildingModules.
            Assert.Equal(++buildings, SR.buildingManager.buildingModules.Count);
            Assert.Equal(BuildingTypesEnum.MiningRelay, SR.buildingManager.buildingModules[^1].buildingType);
            // With instant build the newest relay must be ConstructionComplete; without it, it
            // must be at any other stage.
            Assert.Equal(instant, SR.buildingManager.buildingModules[^1].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete);
        }

        // Out of the lights' reach a building can't be placed, unless placing in darkness is on (the lights-on toggle).
        var dark = Camera.main.WorldToScreenPoint(SR.buildingManager.centralHubModule.transform.position + new Vector3(100, 0, 0));
        Play.Type("call ObjectPlacement.SpawnGameObject MiningRelay", FormattableString.Invariant($"mouse {dark.x} {dark.y} 0.2"), "wait 0.2");
        // At 100 units from the hub the pointer is outside the lights' reach, so placement is
        // invalid.
        Assert.False(SR.objectPlacement.isBuildingPlacementValid);
        Play.Type("call AreaLightManager.ToggleLightsOnMode", "wait 0.2");
        Assert.True(DeveloperMode.DM.placeInDarkness);
        // Validity turns true without the pointer moving, only because placeInDarkness was
        // switched on.
        Assert.True(SR.objectPlacement.isBuildingPlacementValid);
        Play.Type("key Mouse0", "wait 0.5");
        Assert.Equal(++buildings, SR.buildingManager.buildingModules.Count);

        // Buildings need their crew and power only while the flag says so: a crewless vehicle bay refuses to build, then builds.
        var bay = Camera.main.WorldToScreenPoint(Play.PlaceNearHub(BuildingTypesEnum.VehicleManufacturing, new Vector3(0, 0, 60)).transform.position);
        // Mouse1 ends placing, and the click that follows selects the bay so the panel's
        // currentVehicleManufacturingBuilding points at it.
        Play.Type("key Mouse1", FormattableString.Invariant($"mouse {bay.x} {bay.y}"), "wait 0.5", "key Mouse0");
        Play.Type("set DeveloperMode.buildingsRequireCrewPowerOxygen true", "call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "wait 0.5");
        // With the flag on, the crewless bay does not start producing; with it off, the same
        // request starts production.
        Assert.False(SR.menuController.menuControllerClickableObject.currentVehicleManufacturingBuilding.vehicleManufacturingModule.isProducing);
        Play.Type("set DeveloperMode.buildingsRequireCrewPowerOxygen false", "call VehicleSelectionBehaviour[Exploration].SetSpawnVehicle", "wait 0.5");
        Assert.True(SR.menuController.menuControllerClickableObject.currentVehicleManufacturingBuilding.vehicleManufacturingModule.isProducing);

        // A mining relay placed by a lit deposit and selected: the console sets its deposits' amounts.
        var hubAt = SR.buildingManager.centralHubModule.transform.position;
        // The nearest small deposit is chosen so a light and a relay can be placed beside it.
        var deposit = SR.resourceManager.resourceList.Where(r => !r.isLargeResourceDeposit).OrderBy(r => Vector3.Distance(r.transform.position, hubAt)).First();
        // The offset passed is relative to the hub, so the light lands 16 units along x from the
        // deposit.
        Play.PlaceNearHub(BuildingTypesEnum.IncandescentLight, deposit.transform.position - hubAt + new Vector3(16, 0, 0));
        var near = Camera.main.WorldToScreenPoint(deposit.transform.position + new Vector3(30, 0, 0));
        // isDevMode is set again because the console opens only in developer mode.
        Play.Type("set DeveloperMode.isDevMode true", "call ObjectPlacement.SpawnGameObject MiningRelay", FormattableString.Invariant($"mouse {near.x} {near.y} 0.2"), "wait 2", "key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        // The newest building, the relay just placed, is the last item in the list.
        var relay = Camera.main.WorldToScreenPoint(SR.buildingManager.buildingModules[^1].transform.position);
        Play.Type(FormattableString.Invariant($"mouse {relay.x} {relay.y}"), "key Mouse0", "wait 0.5");
        Assert.NotNull(SR.menuController.menuControllerClickableObject.CurrentBuildingModule.miningRelayModule);
        Play.Type("key BackQuote", "type setresourcestonumber 7", "key Return", "key BackQuote");
        Assert.Equal("setresourcestonumber 7", DC.previousCommands[^1]);
        // The console command set this deposit, the one by the selected relay, to exactly 7.
        Assert.Equal(7, deposit.ResourceAmount);

        // Sums the current hunger value over all crew members.
        float Hunger() => SR.crewManager.allCrew.Sum(c => c.vitalValues[CrewManager.HUNGER].currentValue);
        float hunger = Hunger();
        Play.Type("set DeveloperMode.godMode true", "key 3", "wait 3");
        // With god mode on, three seconds pass with total hunger unchanged; once it is off, hunger
        // falls.
        Assert.Equal(hunger, Hunger());
        Play.Type("set DeveloperMode.godMode false", "wait 3");
        Assert.True(Hunger() < hunger);
    }
}
