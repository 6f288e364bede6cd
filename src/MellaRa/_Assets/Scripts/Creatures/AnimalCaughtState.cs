/*
 * Terminal animal state: entering stops the animal's AI path movement, and the change check always
 * returns the caught state, so this class never moves the animal out of it.
 */
using UnityEngine;

public class AnimalCaughtState : IAnimalDoCurrentState
{
    public IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        return wildlifeManager.animalCaughtState;
    }

    public void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        currentAnimal.animalObject.animalClickableObject.aIPath.canMove = false;
    }

    public void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {

    }

    public void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject)
    {

    }

    public override string ToString()
    {
        return "Caught";
    }
}
