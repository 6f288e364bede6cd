/*
 * Draws a pathfinding route that follows the cursor. Each frame a mouse ray is cast and its hit
 * point is flattened to height 50. A left click anchors the start marker and begins tracking, a
 * right click places the end marker, and holding Space stops tracking. While tracking, the end
 * marker follows the cursor. Once the cursor has moved more than 20 units since the last route, a
 * Seeker path is computed synchronously and its nodes are copied into the LineRenderer.
 */
using System;
using Pathfinding;
using SplineMeshAsset;
using UnityEngine;
using S = SplineMeshAsset;
using Random = UnityEngine.Random;

public class Astartwiring : MonoBehaviour
{
	public Mesh mesh;
	public MeshBender meshBender;
	public Spline spline;
	public SplineMeshTiling splineMeshTiling;

	public GameObject startPos, endPos, tempnode;
	public AIDestinationSetter aiDestinationSetter;
	public Seeker seeker;
	public Path currenPath;
	public LineRenderer line;
	public bool hasStartedLine = false;
	public Vector3 originalMousePosition = new Vector3();
	RaycastHit raycastHit;
	/// <summary>
	/// Reused buffer filled from index 0 on every route, with room for 1000 points.
	/// </summary>
	private Vector3[] nodePositions = new Vector3[1000];

	void Start()
	{
		line.startWidth = 4;
		line.endWidth = 4;
		
	}

	void Update()
	{
		Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit, 1000f);
		raycastHit.point = new Vector3(raycastHit.point.x, 50, raycastHit.point.z);

		if (Input.GetMouseButtonDown(0))
		{
			startPos.transform.position = raycastHit.point;
			originalMousePosition = raycastHit.point;
			hasStartedLine = true;
		}

		if (Input.GetMouseButtonDown(1))
		{
			endPos.transform.position = raycastHit.point;
		}
		
		if (Input.GetKey(KeyCode.Space))
		{
			hasStartedLine = false;
			CancelInvoke(nameof(CalculatePath));
		}

		if (hasStartedLine)
		{
			endPos.transform.position = new Vector3(raycastHit.point.x, 50, raycastHit.point.z);
			if (MousePositionDistance())
			{
				CalculatePath();
			}
		}

	}

	public void CalculatePath()
	{
		var path = seeker.StartPath(startPos.transform.position, endPos.transform.position);
		path.BlockUntilCalculated();
		CalculatedPathComplete(path);
	}

	public void CalculatedPathComplete(Path p)
	{
		
		p.BlockUntilCalculated();
		var i = 0;
		line.positionCount = p.path.Count;
		spline.nodes[0].Position = startPos.transform.localPosition;
		spline.nodes[1].Position = endPos.transform.localPosition;
		meshBender.Source = SourceMesh.Build(mesh);
		
		foreach (var node in p.path)
		{
			// Overwrites the graph node's own stored height, in the library's integer units,
			// before it is converted to a Vector3.
			node.position = new Int3(node.position.x, 25000, node.position.z);
			nodePositions[i] = (Vector3)node.position;
			i++;
		}

		line.SetPositions(nodePositions);
		
		Debug.Log(p.ToString());
 
	}

	/// <summary>
	/// Reports true, and moves the anchor to the cursor, only beyond 20 units: anchor (0,50,0) and
	/// cursor (15,50,15) are about 21.2 apart, so a new route is drawn.
	/// </summary>
	public bool MousePositionDistance()
	{
		var dist = Vector3.Distance(originalMousePosition, raycastHit.point);
		if (dist > 20)
		{
			originalMousePosition = raycastHit.point;
			return true;
		}
		return false;
	}

}
