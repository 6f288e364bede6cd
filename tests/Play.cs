using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, in a folder of its own, and types the user's lines.</summary>
public static class Play
{
    public static string Start()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "colony-tests", Guid.NewGuid().ToString("N"));
        Scenes.Boot();
        return Engine.PersistentDataPath;
    }

    public static void Type(params string[] lines) { foreach (var line in lines) Program.Run(line); }

    public static T Print<T>(string path) => (T)Program.Print(path);

    /// <summary>A building of that type placed at that offset from the hub and built at once, where a test stands in for the placement clicks.</summary>
    public static BuildingModule PlaceNearHub(BuildingTypesEnum type, Vector3 offset) => SceneReferenceController.SR.objectPlacement.SpawnBuildingAndPlaceAtLocation(
        SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(type), SceneReferenceController.SR.buildingManager.centralHubModule.transform.position + offset);

    /// <summary>Each workplace slot of a building filled with a crew member who has no workplace (what the crew list's assign
    /// button does for each slot), where a test stands in for the crew issue's clicks.</summary>
    public static void Staff(BuildingModule building)
    {
        foreach (var role in building.buildingRoles.Where(r => r.roleType == RoleType.Workplace))
            SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(SceneReferenceController.SR.crewManager.allCrew.First(c => c.crewWorkplaceRole == null), role, true);
    }

    /// <summary>Moves the mouse over a world position (over the given seconds), as the user does.</summary>
    public static void PointAt(Vector3 world, float seconds = 0)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        Type(FormattableString.Invariant($"mouse {p.x} {p.y} {seconds}"));
    }

    /// <summary>From the main menu into a new game, run until the game loop is ready, and skip the intro.</summary>
    public static void NewGame() => Type("wait 3", "call PersistantController.NewGame", "wait 10", "key Space", "wait 1");
}
