using Pathfinding;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Crew Navigation Features: Controls anything related to the Crew Members navigation within the environment.
/// </summary>
public class CrewNavigationManager : MonoBehaviour
{
    #region Navigation Mesh Configurations

    [Header("General References")]
    public TimeController timeController;
    public CrewManager crewManager;

    public CrewNavigationManager crewNavigationManager;

    [Header("Navigation Mesh Properties")]
    [SerializeField]
    public float wanderRadius;

    #endregion

    #region NavMesh Core
    /// <summary>
    /// Toggling the agent off and on resets it before it is warped or given a new destination.
    /// </summary>
    public void EnableNavMeshAgent(NavMeshAgent currentNavMeshAgent)
    {
        currentNavMeshAgent.enabled = false;
        currentNavMeshAgent.enabled = true;
    }

    public void WarpNavMeshAgent(CrewClickableObject currentClickableObject)
    {
        currentClickableObject.navMeshAgent.Warp(currentClickableObject.transform.position);
    }

    public NavMeshPathStatus CheckPathStatus(NavMeshAgent currentNavMeshAgent, Vector3 destPos)
    {
        // The destination is snapped to the NavMesh, within 10 units, before the path is
        // calculated.
        NavMeshPath path = new NavMeshPath();

        var newpos = GetNavMeshPosition(destPos);

        currentNavMeshAgent.CalculatePath(newpos, path);

        return path.status;
    }

    #endregion

    #region Navigation mesh Utilities

    public Vector3 GetNavMeshPosition(Vector3 position)
    {
        NavMeshHit hit;

        // The return value is ignored. CheckPath treats an x of infinity in the result as no
        // NavMesh found.
        NavMesh.SamplePosition(position, out hit, 10.0f, NavMesh.AllAreas);

        return hit.position;
    }

    #endregion

    #region Crew Navigation Methods NavMeshAgent

    /// <summary>
    /// Order matters: reset the agent, warp it onto the NavMesh, then set the destination.
    /// SetDestination needs the agent placed on the NavMesh.
    /// </summary>
    public void SetCrewDestination(Vector3 destPos, BuildingModule destinationBuildingModule, ObjectToPool currentObject)
    {
        // Move crew member to the destination provided.
        crewNavigationManager.EnableNavMeshAgent(currentObject.crewClickableObject.navMeshAgent);
        currentObject.crewClickableObject.navMeshAgent.Warp(GetNavMeshPosition(currentObject.transform.position));
        currentObject.crewClickableObject.navMeshAgent.SetDestination(destPos);

        // set current crews destination to the provided building.
        currentObject.crew.destinationBuildingModule = destinationBuildingModule;
    }

    public void WarpCrewToDestination(BuildingModule destinationBuildingModule, Crew crewMember)
    {
        WarpCrewToDestination(destinationBuildingModule, crewManager.crewObjectPoolManager.GetCrewObject(crewMember));
    }

    public void WarpCrewToDestination(BuildingModule destinationBuildingModule, ObjectToPool currentObject)
    {
        // Any exception, such as a missing pooled object or dock prefab, is swallowed. The crew
        // may be left warped but without the building or state change.
        try
        {
            currentObject.crewClickableObject.navMeshAgent.Warp(GetNavMeshPosition(destinationBuildingModule.childBuildingPrefab.navMeshFilter.transform.position));
            currentObject.crew.currentBuildingModule = destinationBuildingModule;
            // Wander state then picks a point inside the new building.
            crewManager.crewStateManager.SetSpecificCrewState(currentObject.crew, crewManager.crewStateManager.crewWanderState);

        }
        catch (Exception)
        {
        }
    }

    #endregion

    #region Path Checkers


    /// <summary>
    /// Crew will check if they can get from one destination to another without travelling through docks multiple times and returns the check results
    /// </summary>
    public CheckPathViaDockDetails CheckPathViaDocks(Crew currentCrew, BuildingModule destintaionBuildingModule, bool assignPathDetails = true)
    {
        /// So the crew should check the following:
        /// Current Path: Can they navigate navigate directly from the origin to the destination
        /// If not, see if the crew can get from origin -> origin dock ok
        /// and then from origin dock -> destination dock, etc. 
        /// This is O(n^2) sadly. Not that many iterations normally, but temper expectations wrt the number of docks the Player builds.

        if (destintaionBuildingModule == null)
        {
            // Null means no route: no destination, no transport submarine, or no reachable origin
            // and destination dock pair.
            return null;
        }

        // Crew must have access to a transportation submarine to use docks
        var submarineCount = SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation);

        if (submarineCount <= 0)
        {
            return null;
        }

        // Get the first origin dock that the crew is able to navigate to
        BuildingModule originDock = null;
        CheckPathDetails originDockPath = new CheckPathDetails();

        CheckPathDetails destinationDockPath = new CheckPathDetails();
        BuildingModule destinationDock = null;

        // Docks are tried in building list order. The first reachable one wins, not the nearest,
        // and both loops can pick the same dock.
        var docks = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.dockModule != null).ToList();

        for (int i = 0; i < docks.Count; i++)
        {
            // With assignPathDetails true, the successful CheckPath writes its path onto the crew.
            // The crew therefore ends up holding the path to the chosen origin dock.
            originDockPath = CheckPath(currentCrew, docks[i], assignPathDetails);

            if (originDockPath != null)
            {
                originDock = docks[i];
                break;
            }
        }

        if (originDock != null)
        {
            for (int i = 0; i < docks.Count; i++)
            {
                // The position overload never touches crew state. It only tests reachability from
                // dock to destination.
                if (CheckPath(docks[i].childBuildingPrefab.navMeshFilter.transform.position, destintaionBuildingModule.childBuildingPrefab.navMeshFilter.transform.position, assignPathDetails) != null)
                {
                    destinationDock = docks[i];
                    break;
                }
            }
        }

        if (originDock != null && destinationDock != null)
        {
            if (assignPathDetails)
            {
                var newTransportationRoute = new TransportationRoute()
                {
                    crew = currentCrew,
                    originDock = originDock.dockModule,
                    destinationDock = destinationDock.dockModule,
                    originBuilding = currentCrew.currentBuildingModule,
                    destinationBuildingModule = destintaionBuildingModule
                };

                return new CheckPathViaDockDetails()
                {
                    originDock = originDock,
                    originDockPath = originDockPath,
                    transportationRoute = newTransportationRoute,
                };
            }
            else
            {
                // Non-null but empty: it only signals that a route exists, without building one.
                return new CheckPathViaDockDetails()
                {
                    originDock = null,
                    originDockPath = null,
                    transportationRoute = null
                };
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true if a crew member is loaded a sprawned into the scene and is on a navmesh currently (useful to check if transporting crew members has left them in a bad place once they have finished their transport journey.)
    /// </summary>
    public bool IsCrewMemberOnNavMesh(Crew crewMember)
    {
        ObjectToPool objectToPool = crewManager.crewObjectPoolManager.GetCrewObject(crewMember);

        if (objectToPool == null)
        {
            return false;
        }

        // Counts as on the NavMesh only within 1 unit of the crew position.
        if (NavMesh.SamplePosition(objectToPool.transform.position, out NavMeshHit _, maxDistance: 1f, NavMesh.AllAreas))
        {
            return true;
        }
        else
        {
            return false;
            // Crew position invalid or not in loaded area, could relocate as a fall back?
        }
    }

    public CheckPathDetails CheckPath(Crew currentCrew, BuildingModule endDestintaionBuildingModule, bool assignPathDetails = true)
    {
        bool canFindPath = false;
        CrewClickableObject crewClickableObject = null;

        ObjectToPool objectToPool = crewManager.crewObjectPoolManager.GetCrewObject(currentCrew);

        if (objectToPool != null)
        {
            crewClickableObject = objectToPool.crewClickableObject;
        }

        try
        {
            // The destination is snapped within 10 units. Any exception inside the try is logged
            // and returns null.
            NavMesh.SamplePosition(endDestintaionBuildingModule.childBuildingPrefab.navMeshFilter.transform.position, out var hit2, 10.0f, NavMesh.AllAreas);

            Vector3 destination = hit2.position;

            NavMeshPath newNavMeshPath = new NavMeshPath();

            if (crewClickableObject == null)
            {
                return null;
            }

            // A crew more than 10 units from any NavMesh gets no path.
            if (GetNavMeshPosition(crewClickableObject.transform.position).x == Mathf.Infinity)
            {
                return null;
            }

            Vector3 startPoint = GetNavMeshPosition(crewClickableObject.transform.position);

            NavMesh.CalculatePath(GetNavMeshPosition(crewClickableObject.transform.position), destination, NavMesh.AllAreas, newNavMeshPath);

            if (newNavMeshPath.status == NavMeshPathStatus.PathComplete)
            {
                canFindPath = true;
            }

            if (canFindPath)
            {
                if (assignPathDetails)
                {
                    // Moves the crew onto the snapped start point so its position matches the
                    // start of the stored path.
                    crewClickableObject.transform.position = startPoint;

                    CheckPathDetails newPathDetails = new CheckPathDetails();

                    newPathDetails.destinationPosition = destination;
                    newPathDetails.endDestinationBuildingModule = endDestintaionBuildingModule;

                    currentCrew.navMeshPath = newNavMeshPath;
                    currentCrew.crewNavMeshPathDetails = newPathDetails;
                    // A new path restarts the crew's path timer.
                    currentCrew.pathTimeElapsed = 0.0f;

                    return newPathDetails;

                }
                else
                {
                    // Reachable, but nothing is written to the crew.
                    return new CheckPathDetails();
                }
            }
        }
        catch (Exception err)
        {
            Debug.LogError("failed to get new path within building : " + endDestintaionBuildingModule + "     " + err);
        }

        return null;
    }

    /// <summary>
    /// Creates and checks a path from origin to destination
    /// </summary>
    /// <param name="origin">Starting position of the crew member</param>
    /// <param name="destination">Destination of the crew member</param>
    /// <param name="assignPathDetails">if true we will assign the returned path detail to the crew member, otherwise return an empty crew path.</param>
    public CheckPathDetails CheckPath(Vector3 origin, Vector3 destination, bool assignPathDetails = true)
    {
        // Only the destination is snapped; origin must already be on the NavMesh. This overload
        // never modifies a crew. With assignPathDetails false the returned details keep a default
        // destinationPosition.
        CheckPathDetails newPathDetails = new CheckPathDetails();

        bool canFindPath = false;

        NavMesh.SamplePosition(destination, out NavMeshHit hit, 10.0f, NavMesh.AllAreas);

        NavMeshPath newPath = new NavMeshPath();
        NavMesh.CalculatePath(origin, hit.position, NavMesh.AllAreas, newPath);

        if (newPath.status == NavMeshPathStatus.PathComplete)
        {
            canFindPath = true;
        }

        if (canFindPath)
        {
            if (assignPathDetails)
            {
                newPathDetails.destinationPosition = hit.position;

                return newPathDetails;
            }
            else
            {
                return newPathDetails;
            }

        }
        else
        {
            return null;
        }

    }

    #endregion

    #region Crew Destinatino Getters (destin reached)
    public bool ReachedDestination(ObjectToPool objectToPool, Vector3 endDestination)
    {
        // Distance is measured on the XZ plane, ignoring height, and 3 units or less counts as
        // reached. On arrival, default materials are restored unless the global or this crew's
        // lens is active.
        Vector3 agentDestination = new Vector3(objectToPool.crewClickableObject.transform.position.x, 0, objectToPool.crewClickableObject.transform.position.z);

        if (Vector3.Distance(agentDestination, new Vector3(endDestination.x, 0, endDestination.z)) <= 3.0f)
        {
            if(!SceneReferenceController.SR.lensController.crewLensActive && !objectToPool.crewClickableObject.IsCrewLensActive)
            {
                // should only set to default mat if returning to an object that was previoulsy not have its lens activated, to keep all currently focused crew memebrs on their material.
                objectToPool.crewClickableObject.skinnedMeshRenderer.materials = crewManager.crewDefaultMaterials;
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion

    #region Crew Last View Setter

    public void UpdateCrewLastViewdPosition(Crew currentCrew, Vector3 lastViewedPosition)
    {
        currentCrew.crewLastViewedPosition = lastViewedPosition;
    }
    #endregion

    #region Transport Submarine Methods Embarking and disembarking
    /// <summary>
    /// Crew will travel in the transportation submarine
    /// </summary>
    public void EmbarkCrewFromDock(TransportationRoute transportationRoute)
    {
        // Hidden while riding, and shown again by DisembarkCrewToDock.
        transportationRoute.crew.crewObject.crewClickableObject.skinnedMeshRenderer.enabled = false;

        // turn the crew lens back off for the transportation so the UI is not displayed
        transportationRoute.crew.crewObject.crewClickableObject.SetCrewLensLockedOff(true);
        transportationRoute.crew.onTransportSubmarine = true;
    }

    public void DisembarkCrewToDock(TransportationRoute transportationRoute)
    {
        var currentObject = transportationRoute.crew.crewObject;
        currentObject.crewClickableObject.skinnedMeshRenderer.enabled = true;

        // re-open the crew lens
        transportationRoute.crew.crewObject.crewClickableObject.SetCrewLensLockedOff(false);
        transportationRoute.crew.onTransportSubmarine = false;

        // Three cases. With no destination dock, warp straight into the building. With a
        // destination building, walk or warp there from the dock. With neither, send the crew to
        // the central hub.
        if (transportationRoute.destinationDock == null)
        {
            // if the dock is null, just warp the crew into their destination building
            WarpCrewToDestination(transportationRoute.destinationBuildingModule, currentObject);
        }
        else if (transportationRoute.destinationBuildingModule != null)
        {
            // Warp to the dock but dont issue the crew any orders
            currentObject.transform.position = transportationRoute.destinationDock.buildingModule.childBuildingPrefab.navMeshFilter.transform.position;
            currentObject.crew.crewLastViewedPosition = currentObject.transform.position;
            // Sets the transform and warps the agent to the same dock position, and updates the
            // last viewed position to match.
            currentObject.crewClickableObject.navMeshAgent.Warp(transportationRoute.destinationDock.buildingModule.childBuildingPrefab.navMeshFilter.transform.position);

            // Check if there is a direct route from the docks to the destination
            var destinationPathDetails = SceneReferenceController.SR.crewManager.crewNavigationManager.CheckPath(currentObject.crew, transportationRoute.destinationBuildingModule);
            
            // CheckPath was called with assignment on, so when it succeeds the crew already holds
            // the path to the destination.
            if (destinationPathDetails != null)
            {
                // go straight to the destination and ignore the docks
                SceneReferenceController.SR.crewManager.crewNavigationManager.SetCrewDestination(destinationPathDetails.destinationPosition, transportationRoute.destinationBuildingModule, currentObject);
                currentObject.crew.currentBuildingModule = transportationRoute.destinationBuildingModule;

                if (currentObject.crew.destinationBuildingModule != transportationRoute.destinationBuildingModule)
                {
                    RerouteCrew(transportationRoute);
                }
                else
                {
                    SceneReferenceController.SR.crewManager.crewStateManager.SetSpecificCrewState(transportationRoute.crew, SceneReferenceController.SR.crewManager.crewStateManager.crewMovingToBuilding);
                }
            }
            else
            {
                // just plop the crew in the building ignoring paths
                if(currentObject.crew.destinationBuildingModule != transportationRoute.destinationBuildingModule)
                {
                    RerouteCrew(transportationRoute);
                }
                else
                {
                    // No path from the dock: warp into the building and wander there.
                    currentObject.crewClickableObject.navMeshAgent.Warp(transportationRoute.destinationBuildingModule.childBuildingPrefab.navMeshFilter.transform.position);
                    currentObject.crew.currentBuildingModule = transportationRoute.destinationBuildingModule;
                    SceneReferenceController.SR.crewManager.crewStateManager.SetSpecificCrewState(transportationRoute.crew, SceneReferenceController.SR.crewManager.crewStateManager.crewWanderState);
                }
            }
        }
        else
        {
            // send the crew to the kitchen (they will probably eat if they are hungry)
            SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToCentralHub(currentObject.crew);
        }
    }

    /// <summary>
    /// Crew with a workplace are warped to the route's destination building. Others go to the
    /// central hub.
    /// </summary>
    private void RerouteCrew(TransportationRoute transportationRoute)
    {
        var currentObject = transportationRoute.crew.crewObject;
        if (currentObject.crew.workplaceBuildingModule != null)
        {
            WarpCrewToDestination(transportationRoute.destinationBuildingModule, currentObject);
        }
        else
        {
            SceneReferenceController.SR.crewManager.crewAssignmentManager.AssignCrewToCentralHub(currentObject.crew);
        }
    }

    public void OnTransportDroneDestroyed()
    {

        // Compared with 1, not 0, because the drone being destroyed is still counted. With two or
        // more transports, pending routes are left alone.
        if (SceneReferenceController.SR.controllableUnitManager.GetSubmarineCount(SubmarineType.Transportation) <= 1) 
        {
            // As this drone is in the process of destruction, if this is the only transport drone - all crew in the docks (or en route to docks)
            // can no longer get to their requested docking module, so reroute to the kitchen.
            var docks = SceneReferenceController.SR.buildingManager.buildingModules.Where(x => x.dockModule != null).ToList();

            foreach(var dockModule in docks) 
            {
                dockModule.dockModule.ResolvePendingRoutes();
            }
        }
    }

    #endregion
}
