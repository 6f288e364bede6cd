/*
 * Links a pooled animal object to its AnimalInstance in both directions and places it in the
 * world. The pool controller calls the create hook for new objects, which also adds the object to
 * the wildlife pool manager's list, and the get hook for reused ones; both go through
 * InitialiseAnimal. The return hook undoes the links but first stores the object's position on the
 * animal, so the next object given to that animal appears where this one was left.
 */
using UnityEngine;

public class WildlifeObjectPoolFunctionality : MonoBehaviour, IObjectPoolFunctionality
{
    public WildlifeManager wildlifeManager;
    public void UniqueCreateObjectFunctionality(ObjectToPool currentObjectToPool, object currentObject)
    {
        wildlifeManager.wildlifeObjectPoolManager.allOjectsToPool.Add(currentObjectToPool);

        //Now do the normal animal stuff
        InitialiseAnimal(currentObjectToPool, currentObject);
    }

    public void UniqueGetObjectFunctionality(ObjectToPool currentObjectToPool, object currentObject)
    {
        InitialiseAnimal(currentObjectToPool, currentObject);
    }

    public void UniqueReturnObjectFunctionality(ObjectToPool currentObjectToPool)
    {
        // Saved before the links are cleared, so InitialiseAnimal later puts the animal back at
        // this spot instead of spawning it again. Nothing here resets hasLastViewedPosition.
        currentObjectToPool.animal.lastViewedPosition = currentObjectToPool.transform.position;
        currentObjectToPool.animal.animalObject = null;
        currentObjectToPool.animal.clickableObject = null;
        currentObjectToPool.animal = null;

        currentObjectToPool.animalClickableObject.animal = null;
        // The id is reset here and set to the animal's id again at the end of InitialiseAnimal.
        currentObjectToPool.animalClickableObject.animalInstanceID = -1;

        // The pool controller deactivates the pooled object itself right after this hook returns.
        currentObjectToPool.animalClickableObject.gameObject.SetActive(false);
    }


    /// <summary>
    /// Requires currentObject to be an AnimalInstance: another type makes the cast throw. A null
    /// leaves animal null, so the lines that follow throw.
    /// </summary>
    public void InitialiseAnimal(ObjectToPool currentObjectToPool, object currentObject)
    {
        //link the object to the animal
        currentObjectToPool.animal = (AnimalInstance)(currentObject);
        currentObjectToPool.animal.animalObject = currentObjectToPool;
        currentObjectToPool.animal.clickableObject = currentObjectToPool.animalClickableObject;
        currentObjectToPool.animal.AssignWildlifeController(wildlifeManager);
        currentObjectToPool.animalClickableObject.animal = currentObjectToPool.animal;
        currentObjectToPool.animalClickableObject.wildlifeManager = wildlifeManager;
        currentObjectToPool.animal.currentBiome.activeAnimalsInBiome.Add(currentObjectToPool.animal);

        currentObjectToPool.transform.parent = wildlifeManager.instantiatedAnimalsParent;

        // Only an animal that has never been placed spawns at a new point. One that was returned
        // earlier goes back to the position saved in the return hook.
        if (!currentObjectToPool.animal.hasLastViewedPosition)
        {
            // a new animal comes in from the dark around its biome, at its height above the sea floor
            Vector3 spawnPosition = wildlifeManager.GetUnlitAnimalTargetPositionInAnnulus(currentObjectToPool.animal);
            currentObjectToPool.animal.terrainHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(spawnPosition);
            // Example: terrain sampled at height 10 with heightAboveTerrain 2 puts the animal at y
            // 12. The spawn point's own y is not used.
            currentObjectToPool.animal.lastViewedPosition = new Vector3(spawnPosition.x, currentObjectToPool.animal.terrainHeight + currentObjectToPool.animal.heightAboveTerrain, spawnPosition.z);
            currentObjectToPool.animal.hasLastViewedPosition = true;
        }
        currentObjectToPool.transform.position = currentObjectToPool.animal.lastViewedPosition;

        // An animal with no state yet starts in the wildlife manager's enter state. One returned
        // partway through a state resumes that state.
        if (currentObjectToPool.animal.currentStateInterface == null)
        {
            currentObjectToPool.animal.currentStateInterface = wildlifeManager.animalEnterState;
        }

        // Activated and positioned before OnActiveObject is called, so the state sees the object
        // already active in place. The controller's later SetActive(true) then changes nothing.
        currentObjectToPool.gameObject.SetActive(true);

        currentObjectToPool.animal.currentStateInterface.OnActiveObject(wildlifeManager, currentObjectToPool.animal, currentObjectToPool);

        //and then the clickable object answers to the animal's id
        currentObjectToPool.animalClickableObject.animalInstanceID = currentObjectToPool.animal.animalInstanceID;
    }
}
