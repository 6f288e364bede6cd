using UnityEngine;

/// <summary>
/// First state for a spawned animal. It walks to a biome position, then switches to wandering once
/// there.
/// </summary>
public class AnimalEnterState : IAnimalDoCurrentState
{
    private Vector3 position;    

    public void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        
    }

    public void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
       //we should not be able to mark the animal for capture before its visible in scene.
        currentAnimal.markedForCapture = false;

        //So this should not happen at all!
        if(currentAnimal.animalObject == null)
        {
            return;
        }

       // This state instance is shared, so this field is overwritten for every animal that enters.
       position = wildlifeManager.GetUnlitAnimalTargetPositionInBiome(currentAnimal);

        currentAnimal.animalObject.animalClickableObject.SetDestinationPos(position);
    }

    public IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        //we don't want to continue with whatever this animal was doing if it is marked for capture
        if (currentAnimal.markedForCapture == true)
        {
            return wildlifeManager.animalEnterState;
        }

        //Something went wrong!
        if (currentAnimal.animalObject == null)
        {
            return wildlifeManager.animalEnterState;
        }
        
        //We have reached the wandering position
        if (currentAnimal.animalObject.animalClickableObject.movingObjectPathfinding.targetReached)
        {          
            return wildlifeManager.animalWanderState;
        }

        return wildlifeManager.animalEnterState;
    }

    public void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject)
    {
        //setting the animal destination to somewhere in the annulus, instead of somewhere in the world.
        currentAnimal.animalObject.animalClickableObject.SetDestinationPos(wildlifeManager.GetUnlitAnimalTargetPositionInAnnulus(currentAnimal));
    }

    public override string ToString()
    {
        return "Enter";
    }
}
