/*
 * Leave state: the animal is sent to unlit points in the manager's annulus until it can be
 * returned to the object pool. That happens as soon as its biome differs from the manager's
 * current one, or when it arrives at a point that is not lit. Arriving at a lit point picks a new
 * destination and keeps the state.
 */
using UnityEngine;
public class AnimalLeaveState : IAnimalDoCurrentState
{
    /// <summary>
    /// This is the last destination given to the pathfinder. OnActiveObject sends it again.
    /// </summary>
    private Vector3 position;

    public void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        //Nothing needed here yet
    }

    public void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        position = wildlifeManager.GetUnlitAnimalTargetPositionInAnnulus(currentAnimal);
        currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);        
    }

    public IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        // The biome check comes first, so the animal is pooled even if it is still on its way to
        // its destination.
        if (currentAnimal.currentBiome != wildlifeManager.currentBiome)
        {
            wildlifeManager.wildlifeObjectPoolManager.ReturnAnimalObject(currentAnimal.animalObject, currentAnimal);
            return wildlifeManager.animalPooledState;
        }
        else if (currentAnimal.animalObject.animalClickableObject.movingObjectPathfinding.targetReached)
        {
            // Arriving at a lit spot does not count as having left.
            if (!wildlifeManager.areaLightManager.IsLitPosition(currentAnimal.clickableObject.transform.position, false))
            {
                wildlifeManager.wildlifeObjectPoolManager.ReturnAnimalObject(currentAnimal.animalObject, currentAnimal);
                return wildlifeManager.animalPooledState;
            }
            else
            {
                // It makes up to 10 tries for an unlit point. If all 10 are lit, the last point
                // picked is still used.
                for (int index = 0; index < 10; index++)
                {
                    position = wildlifeManager.GetUnlitAnimalTargetPositionInAnnulus(currentAnimal);
                    if (!wildlifeManager.areaLightManager.IsLitPosition(position, false))
                    {
                        break;
                    }
                }
                currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);
                return wildlifeManager.animalLeaveState;
            }
        }
        else
        {
            return wildlifeManager.animalLeaveState;
        }
    }

    public void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject)
    {
        currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);
    }

    public override string ToString()
    {
        return "Leave";
    }
}
