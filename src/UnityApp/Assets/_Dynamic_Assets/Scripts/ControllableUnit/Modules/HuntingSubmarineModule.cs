/*
 * Hunting module that locks a submarine onto an animal and releases it again. Locking takes the
 * animal's object from the wildlife pool, marks the animal as assigned and sends the unit toward
 * the animal's transform. Releasing undoes these steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class HuntingSubmarineModule : MonoBehaviour
{
    public ControllableUnit controllableUnit;

    [Header("Hunting")]
    [HideInInspector] public bool hunting = true;
    [HideInInspector] public AnimalInstance targetAnimal = null;
    [HideInInspector] public bool targetFishLockedIn = false;
    [HideInInspector] public bool fishCaptured = false;
    public bool catchingSpecificGenomeType = false;
    public float captureRadius = 200;
    public Transform capturedFishPositionTransform;
    [HideInInspector] public List<AnimalInstance> animalsTransportedToCloningLab = new List<AnimalInstance>();
    [HideInInspector] public bool capturingSpecificAnimal;
    public int percentageChanceOfCapture = 50;

    public void SetCaptureAnimalSharedFunctionality(AnimalInstance animalToCapture){
        targetAnimal = animalToCapture;
        targetAnimal.animalObject = controllableUnit.wildlifeManager.wildlifeObjectPoolManager.GetAnimalObject(targetAnimal);
        targetFishLockedIn = true;
        targetAnimal.AssignUnitForCapture();
        controllableUnit.SetDestinationTransform(targetAnimal.animalObject.transform);

    }

    /// <summary>
    /// Returns early when no animal or animal object is held. The animal goes back under the
    /// wildlife parent in its wander state with AI movement turned on, and targetAnimal itself
    /// stays set.
    /// </summary>
    public void ReleaseAnimal(){
        if (targetAnimal == null){
            return;
        }
        if (targetAnimal.animalObject == null){
            return;
        }
        targetAnimal.animalObject.transform.parent = controllableUnit.wildlifeManager.instantiatedAnimalsParent;
        targetAnimal.currentStateInterface =  controllableUnit.wildlifeManager.animalWanderState;
        targetAnimal.animalObject.animalClickableObject.aIPath.canMove = true;
        targetAnimal.DeassignUnitForCapture();
        targetFishLockedIn = false;
        fishCaptured = false;
       
    }

}
