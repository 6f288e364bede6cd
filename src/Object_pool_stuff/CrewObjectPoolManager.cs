using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

//-------------------
//Description: Manages Crew Object instances
//This script will spawn a pool of gameobjects to represent crew when the crew menu is active,
//  they will return to the Pooling Manager when the player moves away from the crew menu
//--------------------
public class CrewObjectPoolManager : MonoBehaviour
{
    [Header("General References")]
    public CameraController cameraController;
    public BuildingManager buildingManager;
    public ObjectPoolController objectPoolController;

    public CrewManager crewManager;
    public CrewStateManager crewStateManager;
    public CrewNavigationManager crewNavigationManager;
    public CrewManagerUtilities crewManagerUtilities;

    [Header("Options")]
    public bool isDistanceBased = false;

    public float poolingDistance;

    public int numberOfActiveObjects;
    public int maxNumberOfActiveObjects;


    [SerializeField]
    [Header("Object Pooling")]

    public Dictionary<Crew, ObjectToPool> allOjectsToPool = new Dictionary<Crew, ObjectToPool>();
    [SerializeField]
    public List<ObjectToPool> allCrewOjectPrefabs = new List<ObjectToPool>();

    private int frameCounter;
    public int frameBuffer = 30;

    public void Update()
    {
    }

    //Sets up the building by assigning crew instances to the crew objects
    public void SetUpBuilding(BuildingModule currentBuildingModule)
    {
        // Binds a pooled object to every workplace crew of this building.
        for (int i = 0; i < currentBuildingModule.allWorkplaceCrew.Count; i++)
        {
            //First we need to find which objects is active, or if there is a free object, and then assign them to the right instances
            ObjectToPool currentCrewObject = GetCrewObject(currentBuildingModule.allWorkplaceCrew[i]);

            //We need to send them to the front door
            if (currentCrewObject.crew.iCurrentState != crewStateManager.crewMovingToBuilding)
            {
                // Crew in the moving-to-building state are not warped, so their placement from
                // activation is kept.
                currentCrewObject.crewClickableObject.navMeshAgent.Warp(currentBuildingModule.allWorkplaceCrew[i].crewLastViewedPosition);
            }
        }
    }

    /// <summary>
    /// Returns the object already bound to this crew, or otherwise fetches one from the pool for
    /// its body type.
    /// </summary>
    public ObjectToPool GetCrewObject(Crew currentCrew)
    {
        //With the current logic of the algorithm, there will always be a spare object to be retrieved
        ObjectToPool currentCrewObject = RetrieveActiveObject(currentCrew);

        //Object might be active
        if (currentCrewObject != null)
        {
            //update that object incase the BuildingModule didnt correctly update
            currentCrew.crewLastViewedPosition = currentCrewObject.crewClickableObject.transform.position;
        }

        if (currentCrewObject == null)
        {
            // crewBodyTypeIndex must be a valid index into allCrewOjectPrefabs, or the indexer
            // throws.
            currentCrewObject = objectPoolController.GetObject(
                allCrewOjectPrefabs[currentCrew.crewBodyTypeIndex],
                objectPoolController.crewObjectPoolFunctionality,
                currentCrew
                );
        }

        return currentCrewObject;
    }

    public void ReturnCrewObject(ObjectToPool currentCrewObject, Crew currentCrew)
    {
        // The crew is rebound before returning so that the return callback clears crewObject on
        // this crew.
        currentCrewObject.crew = currentCrew;
        objectPoolController.ReturnObject(currentCrewObject, objectPoolController.crewObjectPoolFunctionality);
    }

    public ObjectToPool RetrieveActiveObject(Crew currentCrew)
    {
        ObjectToPool objectToPool = null;
        // Lookup only: a crew with no entry yields null and nothing is created here.
        if(allOjectsToPool.TryGetValue(currentCrew, out objectToPool))
        {
            return objectToPool;
        }

        return null;
    }
}
