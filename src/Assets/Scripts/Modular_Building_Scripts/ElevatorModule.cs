/*
 * Runs an interactive placement mode for an elevator shaft. DelayedStart resets the offsets,
 * creates the section list and switches the mode on. From then on, Update rebuilds a column of
 * connection sections each frame from the building module that the click controller reports as
 * hovered. The number of sections follows that module's floor number, and each section sits 4
 * units below the one above it, starting from the module's Y. Holding the left mouse button ends
 * the mode through CompleteElevatorPlacement, which refreshes the nav mesh and probes for building
 * volumes above each section.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElevatorModule : MonoBehaviour
{
    [Header("Building Module")]
    public BuildingModule buildingModule;

    public Transform elevatorBottomTransform;
    public Transform elevatorTopTransform;
    [Header("Spline")]
    public GameObject currentTunnelSpline;
    public Dreamteck.Splines.SplineComputer currentTunnelSplineComputer;
    public Dreamteck.Splines.SplineMesh currentSplineMesh;


    private void Update()
    {
        if (isPlacementMode)
        {
            // The floor check below overwrites this value, so the outer test always passes.
            bool allowPlacement = true;

            if (allowPlacement)
            {
                Vector3 pos = DetectHoveredBuildingModulePosition();
                
                // yOffset is the hovered module's height above the spline start. It is copied to
                // previousYOffset only while a hovered floor is found. With nothing hovered, pos
                // is Vector3.zero and DetectStackFloor returns -1, so placement is refused.
                yOffset = pos.y - splineStartTransform.position.y;
                if (DetectStackFloor() != -1)
                {
                    allowPlacement = true;
                    previousYOffset = yOffset;
                }
                else
                {
                    allowPlacement = false;
                }

                //Check for clicking, if clicking, then stop the mouse
                if (Input.GetMouseButton(0))
                {
                    // Any frame with the button held counts, not just the press. Completing first
                    // and then clearing allowPlacement stops this same frame from rebuilding
                    // sections after the mode has ended.
                    CompleteElevatorPlacement();
                    allowPlacement = false;
                }

                if (allowPlacement)
                {
                    Vector3 newPos = new Vector3(splineStartTransform.position.x, pos.y, splineStartTransform.position.z);
                    int stackFloor = DetectStackFloor();

                    // The previous column is destroyed and the list cleared before rebuilding, so
                    // only one column of sections exists at any time.
                    for (int i = 0; i < connectionSections.Count; i++)
                    {
                        Destroy(connectionSections[i]);
                    }
                    connectionSections.Clear();

                    // Runs from 1 to stackFloor - 1, so a floor value of 1 or less builds nothing,
                    // and stackFloor 4 builds three sections (i = 1, 2, 3).
                    for (int i = 1; i < stackFloor; i++)
                    {
                        // offset counts down as i rises. With stackFloor 4, i = 1, 2, 3 give
                        // offsets 1, 0, -1, placing the sections 4 units below, level with, and 4
                        // units above the hovered module's Y.
                        int offset = stackFloor - 1 - i;
                        Vector3 pos2 = new Vector3(newPos.x, newPos.y - (4 * offset), newPos.z);
                        GameObject newConnectionSection;

                        if (i == 0)
                        {
                            newConnectionSection = Instantiate(connectionSection, this.transform.position, Quaternion.identity);
                        }
                        else if (i == stackFloor - 1)
                        {
                            // The last iteration uses the top prefab; earlier ones use the regular
                            // prefab. Both take the shared connectionSectionRotation.
                            newConnectionSection = Instantiate(topConnectionSection, this.transform.position, connectionSectionRotation);
                        }
                        else
                        {
                            newConnectionSection = Instantiate(connectionSection, this.transform.position, connectionSectionRotation);
                        }
                        
                        // Each instance is created at this object's position, then moved to its
                        // computed world position and parented under the building's assets.
                        // Setting the parent keeps the world position.
                        newConnectionSection.transform.position = pos2;
                        newConnectionSection.transform.parent = buildingModule.buildingAssets.transform;
                        newConnectionSection.name = "StaircaseModule";

                        connectionSections.Add(newConnectionSection);
                    }
                }
            }
        }
    }

    private bool isPlacementMode;
    private float yOffset, previousYOffset;
    private Vector3 mouseStartPos;
    public Transform splineStartTransform;

    public GameObject connectionSection;
    public GameObject topConnectionSection;

    public List<GameObject> connectionSections;

    public Quaternion connectionSectionRotation;

    /// <summary>
    /// Must run before placement begins, because Update only acts while isPlacementMode is set. It
    /// records the mouse position, starts a new section list and turns the child prefab to the
    /// section rotation.
    /// </summary>
    public void DelayedStart()
    {
        yOffset = 0;
        previousYOffset = 0;

        mouseStartPos = Input.mousePosition;

        connectionSections = new List<GameObject>();
        
        isPlacementMode = true;

        buildingModule.childBuildingPrefab.transform.rotation = connectionSectionRotation;
    }

    /// <summary>
    /// Returns the hovered module's floor number, or -1 with a warning when nothing is hovered;
    /// Update treats -1 as "do not place".
    /// </summary>
    public int DetectStackFloor()
    {
        if (buildingModule.objectPlacement.clickController.hoveredBuildingModule != null)
        {
            return buildingModule.objectPlacement.clickController.hoveredBuildingModule.currentBuildingFloor;
        }
        else
        {
            Debug.LogWarning("Not getting hover building module floor");
            return -1;
        }
    }

    /// <summary>
    /// Returns Vector3.zero when nothing is hovered, which looks the same as a module at the
    /// origin, so Update also checks DetectStackFloor.
    /// </summary>
    public Vector3 DetectHoveredBuildingModulePosition()
    {
        if (buildingModule.objectPlacement.clickController.hoveredBuildingModule != null)
        {
            return buildingModule.objectPlacement.clickController.hoveredBuildingModule.transform.position;
        }
        else
        {
            Debug.LogWarning("Not getting hover building module");
            return Vector3.zero;
        }
    }

    public LayerMask buildingVolumeLayerMask;

    /// <summary>
    /// Clearing the flag first stops Update from rebuilding the sections. The nav mesh is then
    /// updated from the surface's existing data before the probe.
    /// </summary>
    private void CompleteElevatorPlacement()
    {
        isPlacementMode = false;

        //Update the NavMesh
        buildingModule.objectPlacement.clickController.navMeshSurface.UpdateNavMesh(buildingModule.objectPlacement.clickController.navMeshSurface.navMeshData);

        //Look to see if a stack module is already placed where the end points are..
        for (int i = 0; i < connectionSections.Count; i++)
        {
            // OverlapBox takes half extents, so each probe is a box 5 wide, 0.2 tall and 5 deep,
            // centred 2 units above the section. It only reports colliders on
            // buildingVolumeLayerMask.
            Collider[] colliders = Physics.OverlapBox(new Vector3(connectionSections[i].transform.position.x, connectionSections[i].transform.position.y + 2, connectionSections[i].transform.position.z), new Vector3(2.5f, 0.1f, 2.5f), Quaternion.identity, buildingVolumeLayerMask);

            if (colliders.Length > 0)
            {
                // Only the first overlapping collider is used. Inside this block, the local
                // buildingModule hides the field of the same name.
                BuildingModule buildingModule = colliders[0].GetComponentInParent<BuildingModule>();
                Vector3 rot = connectionSections[i].transform.rotation.eulerAngles;
                
            }
        }
    }

}
