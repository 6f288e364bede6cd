using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Kit;

// Tunnels as their prefabs hold them: the tunnel connection points of the buildings a tunnel joins, the connecting tunnel that
// snaps to them, the tunnel segments it lays (each a small building with its own connection points) and the spline between them.
public static partial class GameData
{
    static readonly BuildingTypesEnum[] TunnelledBuildings = { BuildingTypesEnum.CentralHub, BuildingTypesEnum.LivingQuarters, BuildingTypesEnum.OxygenGenerator, BuildingTypesEnum.FuelBurningGenerator, BuildingTypesEnum.MiniHub,
        BuildingTypesEnum.LowQualityFarm, BuildingTypesEnum.Hospital, BuildingTypesEnum.Brig, BuildingTypesEnum.BasicResearchLab, BuildingTypesEnum.CloningLab, BuildingTypesEnum.ObservationTower, BuildingTypesEnum.MarineStabiliser };

    /// <summary>The connection points as TunnelConnectionsBuilder lays them out: one per 8 m grid square along each side (dir 0
    /// left, 2 front, 4 right, 6 back), at the centre of the first 8 m tunnel segment outside it, facing out.</summary>
    static List<TunnelConnection> TunnelConnections(float size)
    {
        var list = new List<TunnelConnection>();
        int squares = Math.Max(1, (int)(size / 8));
        foreach (var (dir, facing) in new[] { (0, Vector3.left), (2, Vector3.back), (4, Vector3.right), (6, Vector3.forward) })
            for (int i = 0; i < squares; i++)
            {
                var along = new Vector3(Mathf.Abs(facing.z), 0, Mathf.Abs(facing.x)) * (-size / 2 + 4 + i * 8);
                list.Add(new TunnelConnection { indexInList = list.Count, dir = dir, dirVector = facing, offset = facing * 4, pos = facing * (size / 2 + 4) + along });
            }
        return list;
    }

    /// <summary>The footprint area a building shows while placed (ObjectPlacement hides it once built; a tunnel segment keeps its own).</summary>
    static void FootprintArea(BuildingModule b) => b.buildingFootprintAreaObj = b.buildingFootprintCollider.gameObject;

    static void TunnelPrefabs(List<BuildingPrefab> buildings)
    {
        foreach (var b in buildings.Select(p => p.buildingModule).Where(b => TunnelledBuildings.Contains(b.buildingType)))
        {
            b.tunnelConnections = TunnelConnections(b.buildingFootprintCollider.sharedMesh.bounds.size.x);
            FootprintArea(b);
        }
        var tunnel = buildings.Single(p => p.buildingModule.buildingType == BuildingTypesEnum.ConnectingTunnel).buildingModule;
        tunnel.snapToBuilding = true;
        tunnel.buildingVolumeCollider.gameObject.layer = LayerMask.NameToLayer("Tunnel"); // the tunnel's own volume: its path may start inside it
        TunnelSegmentPrefabs = TunnelSegments.Select(TunnelSegment).ToArray();
        TunnelSplinePrefab = Spline("TunnelSpline", SplineType.Tunnel);
        TunnelSplinePrefab.layer = LayerMask.NameToLayer("NavMeshTunnel"); // its mesh is the tunnel's floor crew walk on
        PowerSplinePrefab = Spline("PowerSpline", SplineType.Powerline);
        PowerSplinePrefab.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("HDRP/Lit")) { name = "Cable" }, new Material(Shader.Find("HDRP/Lit")) { name = "CableGlow" } }; // the cable's two materials, which the builder colours
    }

    /// <summary>The spline piece a tunnel's straight runs (or a power line's cable) are made of.</summary>
    static GameObject Spline(string name, SplineType type) => Engine.Asset(() =>
    {
        var go = Obj(name, null, typeof(Dreamteck.Splines.SplineComputer), typeof(Dreamteck.Splines.SplineMesh), typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(SavableEntity), typeof(TunnelSplineModule));
        go.GetComponent<TunnelSplineModule>().splineType = type;
        Scenes.FinishPrefab(go);
        return go;
    });

    /// <summary>A tunnel segment the tunnel builder lays at each node of its path (pooled by the name of its turn): a junction
    /// piece with its mesh and floor, itself a small building with connection points on its four sides.</summary>
    static GameObject TunnelSegment(string name) => Engine.Asset(() => BuildingObject(BuildingTypesEnum.ConnectingTunnel, BuildingCategoryEnum.Infrastructure, 8, b =>
    {
        b.gameObject.name = name;
        var segment = b.GetComponent<TunnelConnectionPrefab>();
        segment.tunnelConnectionBuildingModule = b;
        b.tunnelConnectionModule = segment;
        segment.tunnelConnectionMeshFilter = b.childBuildingPrefab.exteriorMeshes[0].GetComponent<MeshFilter>();
        segment.tunnelConnectionMeshFilter.sharedMesh = Square(8, 4);
        segment.TunnelConnectionMeshRenderer = (MeshRenderer)b.childBuildingPrefab.exteriorMeshes[0];
        segment.floorPrefab = Obj("Floor", b.transform);
        Obj("FloorMesh", segment.floorPrefab.transform, typeof(MeshFilter), typeof(MeshRenderer)).layer = LayerMask.NameToLayer("NavMeshTunnel");
        b.tunnelConnections = TunnelConnections(8);
        FootprintArea(b);
    }, new[] { typeof(TunnelConnectionPrefab) }));

    /// <summary>The elevator a tunnel being drawn ends in (key G): a shaft up to the floor above, 16 m higher, with connection points
    /// on its four sides on both floors (its own floor's first, where the tunnel meets it), tall enough to click either, and a
    /// floor crew walk from one to the other.</summary>
    static void Elevator(BuildingModule b)
    {
        b.ImmuneToHeatDamage = true; // as the heat's exclusion lists leave it out
        b.tunnelConnections = TunnelConnections(8).Concat(TunnelConnections(8).Select(c => { c.indexInList += 4; c.pos = (Vector3)c.pos + Vector3.up * 16; return c; })).ToList();
        var volume = (BoxCollider)b.buildingVolumeCollider; volume.center = new Vector3(0, 8, 0); volume.size = new Vector3(8, 26, 8);
        b.childBuildingPrefab.navMeshFilter.sharedMesh = Square(8, 16);
        FootprintArea(b);
    }

    /// <summary>What the scene's objects hold for tunnels: the kinds of connection point a tunnel and a building snap to, and
    /// the spline pieces of tunnels and power lines.</summary>
    public static void SetupTunnels(List<GameObject> roots)
    {
        T Find<T>() where T : Component => roots.Select(r => r.GetComponentInChildren<T>(true)).First(c => c != null);
        var place = Find<ObjectPlacement>();
        place.tunnelOctagonConnection = Find<LensController>().tunnelOctagonConnectionType = OctagonConnectionTypes.Tunnel;
        place.buildingModuleOctagonConnection = OctagonConnectionTypes.BuildingModule;
        Find<TunnelBuilder>().tunnelSplinePrefab = TunnelSplinePrefab;
        // A power line's spline piece; the line finds the buildings within its detection range on their volume's layer.
        var power = Find<PowerlineBuilder>();
        power.powerSplinePrefab = PowerSplinePrefab;
        power.powerLineDetectionRange = new Vector3(12, 10, 12);
        power.Set("powerLineBuildingModuleLayerMask", (LayerMask)LayerMask.GetMask("BuildingVolume"));
    }
}
