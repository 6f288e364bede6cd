/*
 * Checks camera movement from held keys and from edge scrolling, then checks that the console
 * reaches one of several Habitat objects by name or by index. Movement is measured on the camera
 * rig's target, and each console read is compared with the same object's field.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InputTests
{
    static SceneReferenceController SR => SceneReferenceController.SR;

    [Fact]
    public void HeldKeysAndTheScreensEdgeMoveTheCameraAndOneOfSeveralObjectsIsReachedByName()
    {
        Play.Start();
        Play.NewGame();
        var rig = SR.cameraController.cameraParentTarget.transform;
        var start = rig.position;
        Play.Type("hold W 2");
        Assert.InRange(rig.position.z - start.z, 20, 200); // forward: the camera looks along +z
        // x must match to one decimal place, so W moves the rig along z only.
        Assert.Equal(start.x, rig.position.x, 1);
        var afterW = rig.position;
        Play.Type("hold D 1");
        Assert.InRange(rig.position.x - afterW.x, 10, 100);
        var afterD = rig.position;
        // x 1919 puts the pointer at the right edge; moving it back to 960 540 must stop the rig.
        Play.Type("mouse 1919 540", "wait 1");
        Assert.InRange(rig.position.x - afterD.x, 10, 100); // edge scroll is on in the default settings
        Play.Type("mouse 960 540", "wait 0.1");
        var stopped = rig.position;
        Play.Type("wait 1");
        Assert.Equal(stopped.x, rig.position.x, 1);

        var habitats = Object.FindObjectsOfType<Habitat>();
        Assert.True(habitats.Length > 2);
        var third = habitats[2];
        Assert.Equal(third.habitant.maxPopulation, Play.Print<int>($"Habitat[{third.name}].habitant.maxPopulation"));
        // Both name and index 2 must resolve to the habitat that FindObjectsOfType listed third.
        Assert.Equal(third.name, Play.Print<string>("Habitat[2].name"));
        Play.Type($"call Habitat[{third.name}].TrackHabitat true");
        Assert.Contains(third, SR.sonarTowerManager.scannedHabitats);
        Assert.DoesNotContain(habitats[0], SR.sonarTowerManager.scannedHabitats);
    }
}
