// Stand-in for the SplineMesh asset (Spline, SplineNode, MeshBender, SourceMesh, SplineMeshTiling); declared as namespace SplineMeshAsset, since a namespace "SplineMesh" would hide Dreamteck.Splines.SplineMesh in every file that names that class.
using System.Collections.Generic;
using UnityEngine;

namespace SplineMeshAsset
{
    public class SplineNode
    {
        public Vector3 Position { get; set; }
        public Vector3 Direction { get; set; }
        public SplineNode(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }
    }

    public class Spline : MonoBehaviour
    {
        public List<SplineNode> nodes = new List<SplineNode> { new SplineNode(new Vector3(5, 0, 0), new Vector3(5, 0, -3)), new SplineNode(new Vector3(10, 0, 0), new Vector3(10, 0, 3)) };
    }

    public struct SourceMesh
    {
        public Mesh Mesh { get; private set; }
        public static SourceMesh Build(Mesh mesh) => new SourceMesh { Mesh = mesh };
    }

    public class MeshBender : MonoBehaviour { public SourceMesh Source { get; set; } }

    public class SplineMeshTiling : MonoBehaviour { }
}
