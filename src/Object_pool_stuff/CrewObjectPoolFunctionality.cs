/*
 * Pool hooks that bind a pooled crew body to a Crew record. When the pool creates a body, the hook
 * records it in the pool manager's crew-to-object dictionary and then, as for a reused body, runs
 * InitialiseCrew. InitialiseCrew links the three objects, lets the crew's current state react,
 * re-enables navigation and places the body. Returning a body undoes the links, parks the
 * clickable object at the origin with navigation off and hides it.
 */
using UnityEngine;
using UnityEngine.AI;

public class CrewObjectPoolFunctionality : MonoBehaviour, IObjectPoolFunctionality
{
    public CrewManager crewManager;
    public void UniqueCreateObjectFunctionality(ObjectToPool currentObjectToPool, object currentObject)
    {
        // Dictionary.Add throws if this crew is already a key.
        crewManager.crewObjectPoolManager.allOjectsToPool.Add(currentObjectToPool.crew, currentObjectToPool);

        //Now do the normal crew stuff
        InitialiseCrew(currentObjectToPool, currentObject);
    }

    public void UniqueGetObjectFunctionality(ObjectToPool currentObjectToPool, object currentObject)
    {
        InitialiseCrew(currentObjectToPool, currentObject);
    }

    public void UniqueReturnObjectFunctionality(ObjectToPool currentObjectToPool)
    {
        // The crew side is cleared first because it is reached through currentObjectToPool.crew,
        // which the next line nulls.
        currentObjectToPool.crew.crewObject = null;
        currentObjectToPool.crew = null;

        currentObjectToPool.crewClickableObject.transform.position = Vector3.zero;

        currentObjectToPool.crewClickableObject.navMeshAgent.enabled = false;
        // -1 marks the clickable object as bound to no crew; InitialiseCrew writes the real id
        // back as its last step.
        currentObjectToPool.crewClickableObject.crewRefUID = "-1";

        currentObjectToPool.crewClickableObject.gameObject.SetActive(false);
    }


    /// <summary>
    /// currentObject must be a Crew, or the cast below throws.
    /// </summary>
    public void InitialiseCrew(ObjectToPool currentObjectToPool, object currentObject)
    {
        //link the object to the crew
        currentObjectToPool.crew = (Crew)(currentObject);
        currentObjectToPool.crew.crewObject = currentObjectToPool;
        currentObjectToPool.crewClickableObject.crew = currentObjectToPool.crew;

        // The state hook runs after all three links are set, so it can reach the body through
        // crew.crewObject.
        currentObjectToPool.crew.iCurrentState.OnActiveObject(crewManager, currentObjectToPool.crew, currentObjectToPool);

        // The return hook turns the agent off, so it is switched back on here before any Warp.
        crewManager.crewObjectPoolManager.crewNavigationManager
            .EnableNavMeshAgent(currentObjectToPool.crewClickableObject.navMeshAgent);

        if(currentObjectToPool.crew.hasLastViewPosition)
        {
            // A stored pose is restored exactly; Warp places the agent there instead of pathing to
            // it.
            currentObjectToPool.crewClickableObject.navMeshAgent.Warp(new Vector3(
                currentObjectToPool.crew.crewLastViewedPosition.x, 
                currentObjectToPool.crew.crewLastViewedPosition.y, 
                currentObjectToPool.crew.crewLastViewedPosition.z));

            currentObjectToPool.crewClickableObject.transform.rotation = currentObjectToPool.crew.crewLastViewedRotation;
        }
        else
        {
            // getting random point position on central hub Nav Mesh and warping AI agent there + offset
            Vector3 centralHubSpawnLocation =  BTBUtilities.RandomPointOnMesh(SceneReferenceController.SR.buildingManager.centralHubModule.childBuildingPrefab.navMeshFilter.mesh);
            // Mesh points are local to the hub, so the point is rotated by the hub assets'
            // rotation and then shifted by the hub's world position to become a world spawn point.
            centralHubSpawnLocation = BTBUtilities.RotateVector3(centralHubSpawnLocation,
                SceneReferenceController.SR.buildingManager.centralHubModule.buildingAssets.transform.rotation, new Vector3(0, 0, 0));
            centralHubSpawnLocation = centralHubSpawnLocation + SceneReferenceController.SR.buildingManager.centralHubModule.transform.position;
            currentObjectToPool.crewClickableObject.navMeshAgent.Warp(centralHubSpawnLocation);

            // From here on this crew takes the first branch and warps to whatever
            // crewLastViewedPosition then holds.
            currentObjectToPool.crew.hasLastViewPosition = true;
        }
        
        currentObjectToPool.gameObject.SetActive(true);

        //and then because its from the navmeshAgent it needs to be reinitialised, crewRefUID for the new crew ref
        currentObjectToPool.crewClickableObject.crewRefUID = currentObjectToPool.crew.crewRefUID;
    }
}
