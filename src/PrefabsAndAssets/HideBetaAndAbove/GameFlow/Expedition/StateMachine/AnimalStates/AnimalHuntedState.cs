/*
 * Hunted state of the animal state machine. Each check turns off movement and sets max speed to
 * zero on the animal's pathfinding agent, then returns the manager's hunted state, so nothing in
 * this class moves the animal out of it.
 */
using Pathfinding;
public class AnimalHuntedState : IAnimalDoCurrentState
{
    public void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        //Nothing needed here yet
    }

    public IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        ((AIBase)currentAnimal.animalObject.animalClickableObject.aIPath).canMove = false;
        ((AIBase)currentAnimal.animalObject.animalClickableObject.aIPath).maxSpeed = 0f;
        return wildlifeManager.animalHuntedState;              
    }

    public void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        //Nothing needed here yet
    }

    public void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject)
    {
        //nothing needed yet
    }

    public override string ToString()
    {
        return "Hunted";
    }
}
