/*
 * Exercises saving and loading end to end. Each test starts the game through Play and drives it
 * with console lines (call a method, set a field, press a key, wait seconds). It then checks the
 * files under the folder that Play.Start returns and the state the scene holds afterwards. Saves
 * and Steel are looked up on every access, so they read whatever the scene holds at that moment.
 * Waits after saving give the end-of-frame write time to finish before files are checked or
 * loaded.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveLoadTests
{
    static SaveGameController Saves => UnityEngine.Object.FindObjectOfType<SaveGameController>();
    /// <summary>
    /// Compared before and after a load to show that the stockpile was restored.
    /// </summary>
    static float Steel => SceneReferenceController.SR.resourceController.allResources[15];

    [Fact]
    public void SavedGamesAreListedWithTheirNamesPlayTimeAndVersion()
    {
        Play.Start();
        Play.NewGame();
        // With no earlier files of these names, no numbered suffix is added, which the exact names
        // below rely on; the listing is sorted because its order isn't asserted.
        Play.Type("call SaveGameController.OnClickConfirmNewSaveFile First", "wait 1", "call SaveGameController.OnClickConfirmNewSaveFile Second", "call SaveGameController.InitialiseSaveLoadMenu 0",
            "call SaveGameController.OnClickDisplayPreviousSaves True");
        Assert.Equal(new[] { "First.gd", "Second.gd" }, Saves.saveFileInfo.Select(f => f.Name).OrderBy(n => n));
        // Which save the button belongs to is not fixed, so either name is accepted.
        Play.Type("call SavedGameButtonBehaviour.OnClickSaveGameButton");
        var shown = Play.Print<string>("SaveGameController.saveFileDisplayName.text");
        Assert.Contains(shown, new[] { "First.gd", "Second.gd" });
        // Play time must show as two-digit hours, minutes and seconds, such as 01:05:09.
        Assert.Matches(@"^\d\d:\d\d:\d\d$", Play.Print<string>("SaveGameController.saveFileDisplayTimePlayed.text"));
        Assert.Equal(Saves.latestSaveVersion.ToString(), Play.Print<string>("SaveGameController.saveFileDisplaySaveVersion.text"));
    }

    [Fact]
    public void QuickSaveAndTheAutoSaveOnItsTimerWriteSaves()
    {
        var folder = Play.Start();
        // Set before the game starts; the later waits of 1 and 6 seconds pass the 5-second timer.
        Saves.autoSaveTimer = 5;
        Play.NewGame();
        Play.Type("call SaveGameController.QuickSaveAction", "wait 1");
        // Exactly one quick save; the pattern would also match a numbered name.
        Assert.Single(Directory.GetFiles(Path.Combine(folder, "Saves"), "QUICKSAVE*.gd"));
        Play.Type("wait 6");
        // NotEmpty rather than Single, so more than one auto-save is accepted.
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(folder, "AutoSave"), "AUTOSAVE*.gd"));
    }

    [Fact]
    public void LoadingASaveRestoresItsResourcesBuildingsCrewTunnelsAndTheWorldsObjects()
    {
        var folder = Play.Start();
        Play.NewGame();
        var hub = SceneReferenceController.SR.buildingManager.centralHubModule;
        var quarters = Play.PlaceNearHub(BuildingTypesEnum.LivingQuarters, new Vector3(0, 0, -56));
        Play.DrawTunnel(hub.transform.position + new Vector3(-4, 2, -16), quarters.transform.position + new Vector3(-4, 5, 7.5f));
        // The segment count is kept to compare with the loaded tunnel.
        int pieces = Assert.Single(SceneReferenceController.SR.buildingManager.tunnels).tunnelSegments.Count;
        // A sonar tower out by the nearest tumour, clicked, launches a creep-tumour beacon put down beside it: the tumours in its reach wait for the tower's scan.
        var tumor = SceneReferenceController.SR.tumorManager.allTumors.OrderBy(t => Vector3.Distance(t.transform.position, hub.transform.position)).First();
        var toHub = (hub.transform.position - tumor.transform.position).normalized;
        // The tower stands 120 units from the tumour on the side facing the hub, and the beacon
        // below goes 30 units from the tumour.
        var tower = Play.PlaceNearHub(BuildingTypesEnum.SonarTower, tumor.transform.position + toHub * 120 - hub.transform.position);
        Play.MapClick(tumor.transform.position);
        Play.PointAt(tower.transform.position + Vector3.up * 4);
        // Clicks the tower to select it, then launches a beacon of the creep-tumour scan type from
        // its panel.
        Play.Type("wait 1", "key Mouse0", "wait 0.5", $"call MenuControllerClickableObject.OnClickLaunchSonarBeacon {(int)SonarScanType.CreepTumor}", "wait 0.5");
        Play.PointAt(tumor.transform.position + toHub * 30, 0.5f);
        Play.Type("wait 1", "key Mouse0", "wait 1");
        // Exactly one beacon must exist, and it must reach at least one tumour, which the final
        // scan check needs.
        int inReach = Assert.Single(SceneReferenceController.SR.sonarTowerManager.sonarBeacons).sonarModule.InRangeTumors.Count;
        Assert.True(inReach > 0);
        float steel = Steel;
        var caps = SceneReferenceController.SR.resourceController.allResourcesMaxStorage.ToArray();
        int crew = Play.Print<int>("CrewManager.allCrew.Count");
        int buildings = Play.Print<int>("BuildingManager.buildingModules.Count");
        // Snapshot taken before saving: steel, caps, counts, world objects and camera rotation,
        // all compared after the load.
        var world = World();
        var view = Camera.main.transform.rotation;
        // These kinds must be present so that the later world equality compares real content.
        Assert.Contains(world, w => w.StartsWith("DestroyedCentralHub "));
        Assert.Contains(world, w => w.StartsWith("Habitat ") && !w.EndsWith(" 0"));
        Assert.Contains(world, w => w.StartsWith("AnomalyTumor "));
        Play.Type("call SaveGameController.OnClickConfirmNewSaveFile Colony", "wait 1",
            "call ResourceController.ConsoleAddResourceToStockpile 50 15", "wait 1");
        Assert.NotEqual(steel, Steel);
        // LoadGame takes the full path, and the long wait covers the scene load.
        Play.Type("call SaveGameController.LoadGame " + Path.Combine(folder, "Saves", "Colony.gd"), "wait 10");
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(Play.Print<bool>("GameController.loadedFromSaveFile"));
        Assert.Equal(steel, Steel);
        Assert.Equal(caps, SceneReferenceController.SR.resourceController.allResourcesMaxStorage); // each cap as the new game had it
        // The rotations may differ by under one degree.
        Assert.True(Quaternion.Angle(view, Camera.main.transform.rotation) < 1, "the loaded camera looks along " + Camera.main.transform.forward);
        Assert.Equal(crew, Play.Print<int>("CrewManager.allCrew.Count"));
        Assert.Equal(buildings, Play.Print<int>("BuildingManager.buildingModules.Count"));
        var tunnel = Assert.Single(SceneReferenceController.SR.buildingManager.tunnels);
        // The loaded tunnel must point at a building that the manager lists.
        Assert.Contains(tunnel.buildingModule, SceneReferenceController.SR.buildingManager.buildingModules);
        Assert.Equal(pieces, tunnel.tunnelSegments.Count);
        Play.Type("key 3", "wait 5"); // the quarters, joined to the hub by the loaded tunnel alone, take residents, who walk there through it
        var loadedQuarters = SceneReferenceController.SR.buildingManager.buildingModules.Single(b => b.buildingType == BuildingTypesEnum.LivingQuarters);
        // IsType fails on null, so the quarters must have taken a resident.
        var resident = Assert.IsType<Crew>(loadedQuarters.allResidentialCrew.FirstOrDefault()).crewObject;
        Play.Type("wait 10");
        // The resident must stand within 12 units of the quarters ten seconds later, having walked
        // there through the loaded tunnel.
        Assert.True(Vector3.Distance(resident.transform.position, loadedQuarters.transform.position) < 12, "the resident stands at " + resident.transform.position);
        // World sorts its strings, so enumeration order doesn't affect the comparison.
        Assert.Equal(world, World());
        // The loaded beacon still knows the tumours in its reach: the tower's scan reveals one.
        Assert.Single(SceneReferenceController.SR.sonarTowerManager.scannedTumors);
    }

    /// <summary>The habitats (animal and population), points of interest and tumours, each with its place.</summary>
    static string[] World() => SceneReferenceController.SR.wildlifeAcquisitionManager.allHabitats.Select(h => $"Habitat {h.transform.position} {h.habitant.AnimalDefinition?.name} {h.habitant.Population}")
        .Concat(SceneReferenceController.SR.pointOfInterestController.pointsOfInterest.Select(p => $"{p.pointOfInterestType} {p.transform.position}"))
        .Concat(UnityEngine.Object.FindObjectsOfType<AnomalyTumor>().Select(t => $"AnomalyTumor {t.transform.position}")).OrderBy(w => w).ToArray();

    [Fact]
    public void ContinueLoadsTheNewestSave()
    {
        Play.Start();
        Play.NewGame();
        Play.Type("call SaveGameController.OnClickConfirmNewSaveFile Older", "wait 2",
            "call ResourceController.ConsoleAddResourceToStockpile 50 15", "call SaveGameController.OnClickConfirmNewSaveFile Newer", "wait 1");
        // Read after steel was changed between Older and Newer, so a match after Continue points
        // to Newer.
        float steel = Steel;
        // The waits cover both scene changes.
        Play.Type("call PersistantController.ReturnToMainMenu", "wait 3", "call PersistantController.Continue", "wait 10");
        Assert.True(Play.Print<bool>("GameController.loadedFromSaveFile"));
        Assert.Equal(steel, Steel);
    }

    [Fact]
    public void ADeletedSaveIsNoLongerListed()
    {
        var folder = Play.Start();
        Play.NewGame();
        Play.Type("call SaveGameController.OnClickConfirmNewSaveFile Doomed", "wait 1", "call SaveGameController.OnClickDisplayPreviousSaves True");
        Assert.Contains(Saves.saveFileInfo, f => f.Name == "Doomed.gd");
        // No wait follows, so the listing must already have dropped the deleted file.
        Play.Type("call SaveGameController.DeleteSaveConfirmation " + Path.Combine(folder, "Saves", "Doomed.gd"));
        Assert.DoesNotContain(Saves.saveFileInfo, f => f.Name == "Doomed.gd");
        Assert.False(File.Exists(Path.Combine(folder, "Saves", "Doomed.gd")));
    }

    [Fact]
    public void ASaveOfAnOlderVersionIsRefusedWithTheGamesMessage()
    {
        var folder = Play.Start();
        Play.NewGame();
        Play.Type("call SaveGameController.OnClickConfirmNewSaveFile Old", "wait 1");
        // Raising the expected version makes the save just written count as older.
        Saves.latestSaveVersion++;
        Play.Type("call SaveGameController.LoadGame " + Path.Combine(folder, "Saves", "Old.gd"), "wait 3");
        Assert.Equal(Assets.SimpleLocalization.LocalizationManager.Localize("_SLOutdatedSaveFileText"), Play.Print<string>("GlobalConfirmationPanel.headerText.text"));
        // The refused load must leave the game unloaded.
        Assert.False(Play.Print<bool>("GameController.loadedFromSaveFile"));
        Play.Type("call SaveGameController.LoadGame " + Path.Combine(folder, "Saves", "Gone.gd"), "wait 1"); // a save no longer there: the failed-load dialog
        // The header and the body are compared together as one tuple.
        Assert.Equal(("Load failed", "This save could not be loaded."), (Play.Print<string>("GlobalConfirmationPanel.headerText.text"), Play.Print<string>("GlobalConfirmationPanel.mainText.text")));
    }

    [Fact]
    public void AFinishedGameWritesItsMarkAndTheMenuShowsTheFinishedBackground()
    {
        var folder = Play.Start();
        Play.NewGame();
        // The .gg mark lands in the AutoSave folder, and the main menu, once reached, swaps to the
        // finished background.
        Play.Type("call SaveGameController.CreateEndGameFile", "call PersistantController.ReturnToMainMenu", "wait 3");
        Assert.True(File.Exists(Path.Combine(folder, "AutoSave", "GameFinished.gg")));
        Assert.True(Play.Print<bool>("MainMenuSceneController.finishedBackground.activeSelf"));
        Assert.False(Play.Print<bool>("MainMenuSceneController.normalBackground.activeSelf"));
    }
}
