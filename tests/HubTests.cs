/*
 * Checks hub controls in a new game: returning the camera to the hub, tunnel placement, pause and
 * speed keys, the hungry crew count, key rebinding, and turning the highlight on and off. Each
 * test starts a game through Play, sends keys and commands with Play.Type, and asserts on
 * controllers reached through the SceneReferenceController singleton. Camera positions are
 * compared with FlatDistance, which ignores height.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class HubTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    /// <summary>
    /// Distance in the horizontal plane, using only x and z: (0,10,0) and (3,0,4) are 5 apart, and
    /// the gap in y is ignored.
    /// </summary>
    static float FlatDistance(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

    [Fact]
    public void TheHomeKeyAndTheHubButtonBringTheCameraBackToTheHub()
    {
        Play.Start();
        Play.NewGame();
        var camera = SR.cameraController;
        var hub = SR.buildingManager.centralHubModule.transform.position;
        // The click lands 500 units from the hub (400 in x and 300 in z); the orbit target moves
        // there and the rig moves far from the hub.
        Play.MapClick(hub + new Vector3(400, 0, 300));
        Play.Type("wait 1");
        Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub + new Vector3(400, 0, 300)) < 5);
        Assert.True(FlatDistance(camera.cameraParent.transform.position, hub) > 300);

        // H brings both the orbit target and the rig back, and the rig must sit on its own target,
        // so the move has finished within the second.
        Play.Type("key H", "wait 1");
        Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub) < 1);
        Assert.True(FlatDistance(camera.cameraParent.transform.position, camera.cameraParentTarget.transform.position) < 1);
        Assert.True(FlatDistance(camera.cameraParent.transform.position, hub) < 300);

        // The camera is sent 400 units away in x so that ReturnToHub has something to undo.
        camera.SendCameraToPosition(hub + new Vector3(-400, 0, 0), Vector3.zero);
        Play.Type("wait 1", "call CameraController.ReturnToHub", "wait 1");
        Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub) < 1);
    }

    [Fact]
    public void TheTunnelKeyStartsPlacingATunnelAndRightClickOrEscapeDropsIt()
    {
        Play.Start();
        Play.NewGame();
        // T enters placement with a connecting tunnel but creates no path builder yet.
        Play.Type("key T", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.ObjectToPlace, SR.objectPlacement.ObjectToPlaceState);
        Assert.Equal(BuildingTypesEnum.ConnectingTunnel, SR.objectPlacement.buildingModule.buildingType);
        Assert.Null(SR.pathController.activePathBuilder); // the path itself starts with a click on a building's connection
        Play.Type("key Mouse1", "wait 0.5");
        Assert.Equal(ObjectToPlaceState.NoObjectToPlace, SR.objectPlacement.ObjectToPlaceState);

        // Escape opens the pause menu and also drops the placement, leaving no path builder and no
        // drawing state.
        Play.Type("key T", "wait 0.5", "key Escape", "wait 0.5");
        Assert.True(SR.menuControllerGameStart.gamePaused);
        Assert.Equal(ObjectToPlaceState.NoObjectToPlace, SR.objectPlacement.ObjectToPlaceState);
        Assert.Null(SR.pathController.activePathBuilder);
        Assert.False(SR.pathController.isDrawingPath);
    }

    [Fact]
    public void EscapePausesAndResumesAndNumberKeysSetTheSpeed()
    {
        Play.Start();
        Play.NewGame();
        // Speed keys map 1 to timeScale 1, 2 to 2 and 3 to 4; pausing sets 0, and resuming
        // restores the earlier 2, not 1.
        Play.Type("key 2", "wait 0.5");
        Assert.Equal(2, SR.timeController.currentTimeSpeed);
        Assert.Equal(2f, Time.timeScale);
        Play.Type("key Escape", "wait 0.5");
        Assert.True(SR.menuControllerGameStart.gamePaused);
        Assert.True(SR.menuControllerGameStart.sharedMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Play.Type("key Escape", "wait 0.5");
        Assert.False(SR.menuControllerGameStart.gamePaused);
        Assert.False(SR.menuControllerGameStart.sharedMenu.activeSelf);
        Assert.Equal(2f, Time.timeScale);
        Play.Type("key 3", "wait 0.5");
        Assert.Equal(4f, Time.timeScale);
        Play.Type("key 1", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheHungryCrewCountFollowsTheCrewsHunger()
    {
        Play.Start();
        Play.NewGame();
        var critical = SR.criticalCrewController;
        // Counts crew whose hunger is strictly between 0 and 50; a crew member at exactly 0, or at
        // 50 and above, is not counted.
        int Hungry() => SR.crewManager.allCrew.Count(c => c.vitalValues[CrewManager.HUNGER].currentValue is > 0 and < 50);
        Assert.Equal(0, critical.NumberOfHungryCrew);
        Play.Type("call ResourceController.DeductFood 1000000", "key 3", "wait 40", "key Space", "wait 1.5"); // paused: the count catches up
        // Deducting far more food than exists leaves the total at zero, and forty seconds at speed
        // 3 give hunger time to drop into that band.
        Assert.Equal(0, SR.resourceController.TotalFoodCount());
        int hungry = critical.NumberOfHungryCrew;
        Assert.InRange(hungry, 1, SR.crewManager.allCrew.Count);
        Assert.Equal(Hungry(), hungry);
        Assert.Equal($"{hungry} crew are hungry", SR.menuController.menuControllerCriticalCrew.hungryCrewUIItem.amountText.text);

        // After 200 high quality food is added and ten more seconds pass, some of it has been
        // eaten and fewer crew are hungry, with the count still matching the local tally.
        Play.Type($"call ResourceController.AddResource {(int)ResourceType.HighQualityFood} 200", "key 3", "wait 10", "key Space", "wait 1.5");
        Assert.True(SR.resourceController.TotalFoodCount() < 200); // the hungry ate
        Assert.True(critical.NumberOfHungryCrew < hungry);
        Assert.Equal(Hungry(), critical.NumberOfHungryCrew);
    }

    [Fact]
    public void RebindingsAreKeptOnConfirmAndDroppedOnCancel()
    {
        Play.Start();
        Play.NewGame();
        var camera = SR.cameraController;
        var hub = SR.buildingManager.centralHubModule.transform.position;
        var home = RebindController.inputManager.PlayerControls.Shortcut_Home;
        // The finally block restores the default bindings and saves them whatever the asserts do.
        try
        {
            home.ApplyBindingOverride(0, "<Keyboard>/j"); // the key bindings tab's rebind
            // Marking the bindings as modified lets Cancel roll the override back, so J does
            // nothing and H still returns home.
            SR.persistantController.settingsManager.SetKeyBindingsModified(true);
            Play.Type("call SettingsManager.OnClickCancelRebindingsChanged");
            camera.SendCameraToPosition(hub + new Vector3(400, 0, 0), Vector3.zero);
            Play.Type("key J", "wait 0.5");
            Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub) > 300);
            Play.Type("key H", "wait 0.5");
            Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub) < 1);

            // Confirm keeps the override and clears the modified flag, so H no longer returns home
            // and J does.
            home.ApplyBindingOverride(0, "<Keyboard>/j");
            Play.Type("call SettingsManager.OnClickConfirmRebindingsChanged");
            Assert.False(SR.persistantController.settingsManager.GetKeyBindingsModified());
            camera.SendCameraToPosition(hub + new Vector3(400, 0, 0), Vector3.zero);
            Play.Type("key H", "wait 0.5");
            Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub) > 300);
            Play.Type("key J", "wait 0.5");
            Assert.True(FlatDistance(camera.cameraOrbitTarget.transform.position, hub) < 1);
        }
        finally
        {
            // Removing every override and then saving leaves the default bindings both active and
            // stored.
            RebindController.inputManager.asset.RemoveAllBindingOverrides();
            SR.persistantController.rebindController.SaveBindingOverride();
        }
    }

    [Fact]
    public void HidingTheUiOrPhotoModeTurnsTheHighlightOff()
    {
        Play.Start();
        Play.NewGame();
        var effects = SR.visualEffectsController;
        Assert.True(effects.highlightActive);
        // F1 hides the gameplay canvas and turns the highlight off; a second F1 turns it back on.
        Play.Type("key F1");
        Assert.False(SR.menuController.mainGameplayCanvas.activeSelf);
        Assert.False(effects.highlightActive);
        Play.Type("key F1");
        Assert.True(effects.highlightActive);

        Play.Type("key F10");
        Assert.True(effects.highlightActive); // photo mode is for developers only
        // With developer mode on, F10 opens the photo mode menu and turns the highlight off; a
        // second F10 closes it and restores the highlight.
        DeveloperMode.DM.isDevMode = true;
        Play.Type("key F10");
        Assert.True(SR.menuController.menuControllerPhotoMode.photoModeMenu.activeSelf);
        Assert.False(effects.highlightActive);
        Play.Type("key F10");
        Assert.False(SR.menuController.menuControllerPhotoMode.photoModeMenu.activeSelf);
        Assert.True(effects.highlightActive);
    }
}
