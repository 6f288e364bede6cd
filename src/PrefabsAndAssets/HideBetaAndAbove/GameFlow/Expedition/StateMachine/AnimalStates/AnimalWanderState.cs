/*
 * Wander state: the animal walks from one unlit point in the manager's annulus to the next, using
 * up wanderPositionsRemaining. It switches to the leave state once the count runs out or the
 * manager's biome no longer matches the animal's.
 */
using UnityEngine;

public class AnimalWanderState : IAnimalDoCurrentState
{
    private Vector3 position;

    public void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
    }

    public void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        // The count is zeroed on start. The check below leaves once it is zero or less, so any
        // wander steps must be set after this runs.
        currentAnimal.wanderPositionsRemaining = 0;
        if (currentAnimal.animalObject == null)
        {
            return;
        }
        position = wildlifeManager.GetUnlitAnimalTargetPositionInAnnulus(currentAnimal);
        currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);
    }

    public IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        // Without a spawned object there is no pathfinder to query, so the animal stays in wander.
        if (currentAnimal.animalObject == null)
        {
            return wildlifeManager.animalWanderState;
        }
        else if (currentAnimal.wanderPositionsRemaining <= 0 || wildlifeManager.currentBiome != currentAnimal.currentBiome)
        {
            return wildlifeManager.animalLeaveState;
        }
        else if (currentAnimal.animalObject.animalClickableObject.movingObjectPathfinding.targetReached)
        {
            position = wildlifeManager.GetUnlitAnimalTargetPositionInAnnulus(currentAnimal);
            currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);
            // Each reached target costs one step. For example, a count of 3 falls to 0 after three
            // arrivals, and the next check switches to leave.
            currentAnimal.wanderPositionsRemaining--;
            return wildlifeManager.animalWanderState;
        }
        else
        {
            return wildlifeManager.animalWanderState;
        }
    }

    public void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject)
    {
        currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);
    }

    public override string ToString()
    {
        return "Wander";
    }
}
