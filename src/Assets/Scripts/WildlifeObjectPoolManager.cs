/*
 * Moves animal instances between pooled scene objects and plain data. GetAnimalObject first reuses
 * an active object whose clickable ID matches the animal, moving it to the last viewed position.
 * Otherwise it asks the pool controller for a new object from the prefab at the animal's
 * definition ID. With distance pooling on, Update fetches objects for animals within
 * poolingDistance of the camera and returns those beyond it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WildlifeObjectPoolManager : MonoBehaviour
{
    [Header("General References")]
    public CameraController cameraController;
    public WildlifeManager wildlifeManager;
    public ObjectPoolController objectPoolController;

    [Header("Object Pool Options")]
    // This list holds all the ACTUAL OBJECTS THAT ARE INSTANTIATED which the objectPoolController pools. DONT MESS WITH THIS AT RUNTIME!
    [SerializeField]
    public List<ObjectToPool> allOjectsToPool = new List<ObjectToPool>();
    // This list holds all prefabs for animals that are being pooled
    [SerializeField]
    public List<ObjectToPool> allPrefabs = new List<ObjectToPool>();
    /// <summary>
    /// When false, Update does nothing and objects come only from explicit GetAnimalObject calls.
    /// </summary>
    public bool isDistanceBasedPooling;
    public float poolingDistance;



    private void Update()
    {
        if (isDistanceBasedPooling)
        {
            for (int i = 0; i < wildlifeManager.allAnimals.Count; i++)
            {
                // Uses the animal's stored currentPosition, so it works for animals that have no
                // scene object.
                if (Vector3.Distance(cameraController.cameraChild.transform.position, wildlifeManager.allAnimals[i].currentPosition) < poolingDistance)
                {
                    if (wildlifeManager.allAnimals[i].animalObject == null)
                    {
                        GetAnimalObject(wildlifeManager.allAnimals[i]);
                    }
                }
                else
                {
                    if (wildlifeManager.allAnimals[i].animalObject != null)
                    {
                        // Looks up the animal's active object so it can be handed back to the
                        // pool.
                        ObjectToPool animalObject = GetAnimalObject(wildlifeManager.allAnimals[i]);
                        ReturnAnimalObject(animalObject, wildlifeManager.allAnimals[i]);
                    }
                }
            }

        }
    }

    public ObjectToPool GetAnimalObject(AnimalInstance currentAnimal)
    {
        ObjectToPool animalObject = RetrieveActiveObject(currentAnimal);


        // The animal is always taken off its biome's active list here, whether an object is reused
        // or newly pooled.
        if (currentAnimal.currentBiome.activeAnimalsInBiome.Contains(currentAnimal))
        {
            currentAnimal.currentBiome.activeAnimalsInBiome.Remove(currentAnimal);
        }

        if (animalObject == null)
        {
            // The definition ID is the prefab index; an ID past the end of allPrefabs gets no
            // object, and null is returned.
            if (currentAnimal.animalDefinition.animalID < allPrefabs.Count)
            {
                animalObject = objectPoolController.GetObject(allPrefabs[currentAnimal.animalDefinition.animalID], objectPoolController.wildlifeObjectPoolFunctionality, currentAnimal);
            }
        }
        else
        {
            animalObject.animalClickableObject.transform.position = currentAnimal.lastViewedPosition;
        }

        return animalObject;
    }

    public void ReturnAnimalObject(ObjectToPool currentAnimalObject, AnimalInstance currentAnimal)
    {
        // The back-reference is set before ReturnObject so the pool controller can see which
        // animal the object held.
        currentAnimalObject.animal = currentAnimal;
        objectPoolController.ReturnObject(currentAnimalObject, objectPoolController.wildlifeObjectPoolFunctionality);
        currentAnimal.currentBiome.activeAnimalsInBiome.Remove(currentAnimal);
    }

    public ObjectToPool RetrieveActiveObject(AnimalInstance currentAnimal)
    {
        // Linear scan over active objects; returns the first with a matching instance ID, or null.
        return allOjectsToPool.Where(x => x.gameObject.activeSelf).ToList().Where(x => x.animalClickableObject.animalInstanceID == currentAnimal.animalInstanceID).FirstOrDefault();
    }
}
