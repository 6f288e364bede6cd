using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, in a folder of its own, and types the user's lines.</summary>
public static class Play
{
    /// <summary>
    /// Each test gets its own folder under the temp path, named by a new GUID, so no test reads
    /// files another wrote.
    /// </summary>
    public static string Start()
    {
        // Engine and SceneReferenceController.SR are static and shared, which is why the assembly
        // runs its tests one at a time. The reset comes first, and the path is set before Boot
        // reads from it.
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "colony-tests", Guid.NewGuid().ToString("N"));
        Scenes.Boot();
        return Engine.PersistentDataPath;
    }

    public static void Type(params string[] lines) { foreach (var line in lines) Program.Run(line); }

    /// <summary>
    /// A cast from a boxed value needs the exact type: a float read as Print&lt;double&gt; throws
    /// InvalidCastException.
    /// </summary>
    public static T Print<T>(string path) => (T)Program.Print(path);

    /// <summary>A building of that type placed at that offset from the hub and built at once, where a test stands in for the placement clicks.</summary>
    public static BuildingModule PlaceNearHub(BuildingTypesEnum type, Vector3 offset) => SceneReferenceController.SR.objectPlacement.SpawnBuildingAndPlaceAtLocation(
        SceneReferenceController.SR.prefabManager.prefabManagerScriptableObject.GetBuildingListIndex(type), SceneReferenceController.SR.buildingManager.centralHubModule.transform.position + offset);

    /// <summary>Each workplace slot of a building filled with a crew member who has no workplace (what the crew list's assign
    /// button does for each slot), where a test stands in for the crew list's clicks.</summary>
    public static void Staff(BuildingModule building)
    {
        // First throws InvalidOperationException when every crew member already has a workplace,
        // so the game needs at least as many free crew as slots.
        foreach (var role in building.buildingRoles.Where(r => r.roleType == RoleType.Workplace))
            SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToBuilding(SceneReferenceController.SR.crewManager.allCrew.First(c => c.crewWorkplaceRole == null), role, true);
    }

    /// <summary>Developer mode on and keys 9 and 0 pressed together: the game at the developer's top speed (×10).</summary>
    public static void TopSpeed() => Type("set DeveloperMode.isDevMode true", "key Alpha9 Alpha0");

    /// <summary>Runs the game half a second at a time until the condition holds, for at most 40 seconds.</summary>
    public static void Until(Func<bool> done) { for (int i = 0; i < 80 && !done(); i++) Type("wait 0.5"); }

    /// <summary>A vehicle bay beside the hub, clicked, builds a transport submarine (the steel it costs added); the game at top speed.</summary>
    public static void OrderTransportSubmarine()
    {
        var bay = PlaceNearHub(BuildingTypesEnum.VehicleManufacturing, new Vector3(-60, 0, 0));
        Type($"call ResourceController.AddResource {(int)ResourceType.Steel} 20", "key 3", "wait 1");
        PointAt(bay.transform.position + Vector3.up * 4);
        Type("key Mouse0", "wait 0.5", "call VehicleSelectionBehaviour[Transportation].SetSpawnVehicle");
    }

    /// <summary>An attachment chosen in the build menu and clicked where the pointer is over the target plus the offset (its slot,
    /// or beside it at a connection point of its); it joins the target. Returns the attachment's building.</summary>
    public static BuildingModule Attach(string type, BuildingModule target, Vector3 offset)
    {
        var SR = SceneReferenceController.SR;
        // Counted before placing: the assertion needs one attachment more than this.
        int count = target.attachmentModules.Count;
        Type($"call BuildingSelectionBehaviour[Construct Building Button: {type}].SetSpawnBuilding", "wait 0.5");
        PointAt(target.transform.position + offset, 0.5f);
        Type("wait 0.5");
        // Read before the click, while the attachment still follows the pointer, so a refused
        // placement fails with its validity, offset and message.
        var diag = $"{type}: valid {SR.objectPlacement.isBuildingPlacementValid} at {SR.objectPlacement.instantiatedObject?.transform.position - target.transform.position} msg {Kit.Get(SR.objectPlacement, "buildingPlacementInvalidMessage")}";
        // The right click ends placing once the left click has put it down.
        Type("key Mouse0", "wait 0.5", "key Mouse1", "wait 0.5");
        Assert.True(target.attachmentModules.Count > count, diag);
        // The newest attachment is taken as the one just placed.
        return target.attachmentModules.Last().attachmentBuildingModule;
    }

    /// <summary>A building clicked, its panel shown, and demolished with the panel's button.</summary>
    public static void Demolish(BuildingModule building)
    {
        var panel = SceneReferenceController.SR.menuController.menuControllerClickableObject;
        PointAt(building.transform.position);
        Type("key Mouse0", "wait 0.5");
        // Checked before the destroy call, so a click that selected another building stops here,
        // naming both.
        Assert.True(building == panel.CurrentBuildingModule, $"clicked {SceneReferenceController.SR.clickController.ClickedBuildingModule?.buildingType} panel {panel.CurrentBuildingModule?.buildingType}");
        Type("call MenuControllerClickableObject.OnClickDestroyBuilding", "wait 1");
    }

    /// <summary>Moves the mouse over a world position (over the given seconds), as the user does.</summary>
    public static void PointAt(Vector3 world, float seconds = 0)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        // Invariant keeps '.' as the decimal point, so a comma-decimal culture cannot write 12,5
        // into the line.
        Type(FormattableString.Invariant($"mouse {p.x} {p.y} {seconds}"));
    }

    /// <summary>The map opened (key M), the pointer on a place's spot on it (the map is 1000 px square in the screen's middle, the
    /// world's 4096 m across it) and clicked (what the map's button calls), the map closed: the camera goes there.</summary>
    public static void MapClick(Vector3 world) => Type("key M", "wait 0.5", FormattableString.Invariant($"mouse {460 + world.x / 4.096f} {40 + world.z / 4.096f}"),
        "call MenuControllerExploration.FocusCameraOnLocation", "wait 0.5", "key M", "wait 0.5");

    /// <summary>Key T, a click on the first building's side (its connection there), a click on the second's: a tunnel between them; a right click ends.</summary>
    public static void DrawTunnel(Vector3 fromSide, Vector3 toSide)
    {
        Type("key T", "wait 0.5");
        PointAt(fromSide, 0.5f);
        Type("wait 0.5", "key Mouse0", "wait 0.5");
        PointAt(toSide, 0.5f);
        Type("wait 0.5", "key Mouse0", "wait 1", "key Mouse1", "wait 0.5"); // a right click ends drawing tunnels
    }

    /// <summary>A tunnel drawn from a building's side to the facing side of another, each clicked on its top by the edge, over
    /// its connection nearest the line between them.</summary>
    public static void DrawTunnel(BuildingModule from, BuildingModule to)
    {
        var d = to.transform.position - from.transform.position;
        // The larger of the x and z distances picks the facing sides: a lab 48 m east of the hub
        // gives axis (1, 0, 0).
        var axis = Mathf.Abs(d.x) > Mathf.Abs(d.z) ? new Vector3(Mathf.Sign(d.x), 0, 0) : new Vector3(0, 0, Mathf.Sign(d.z));
        // across lies on the ground at right angles to axis: (0, 0, 1) for east, (1, 0, 0) for
        // north.
        var across = new Vector3(axis.z, 0, axis.x);
        Vector3 Side(BuildingModule b, float towards)
        {
            // The lane rounds the other building's offset along across to the nearest connection.
            // For example, half 16 and offset 0 give floor((0 + 16 - 4) / 8 + 0.5) * 8 - 12 = 4,
            // and the clamp keeps the result within ±12.
            float half = b.buildingFootprintCollider.sharedMesh.bounds.size.x / 2, lane = Mathf.Floor((towards * Vector3.Dot(d, across) + half - 4) / 8 + 0.5f) * 8 - half + 4; // connections lie 8 m apart, 4 m in from the corners
            // half - 0.5 puts the click just inside the top's edge, 5 m up.
            return b.transform.position + axis * towards * (half - 0.5f) + across * Mathf.Clamp(lane, 4 - half, half - 4) + Vector3.up * 5;
        }
        // towards is -1 for the second building, so both clicks land on the sides facing each
        // other.
        DrawTunnel(Side(from, 1), Side(to, -1));
    }

    /// <summary>From the main menu into a new game, run until the game loop is ready, and skip the intro.</summary>
    public static void NewGame() => Type("wait 3", "call PersistantController.NewGame", "wait 10", "key Space", "wait 1");
}
