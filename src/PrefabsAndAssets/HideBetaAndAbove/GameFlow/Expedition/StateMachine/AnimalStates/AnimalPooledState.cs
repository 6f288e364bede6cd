/// <summary>
/// Pooled state for animals whose object is back in the pool. Every method is a no-op and every
/// check returns the manager's pooled state, so nothing in this class moves the animal out of it.
/// </summary>
public class AnimalPooledState : IAnimalDoCurrentState
{
    public IAnimalDoCurrentState AnimalCheckChangeState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        return wildlifeManager.animalPooledState;
    }

    public void AnimalExitState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        //Nothing needed here yet
    }

    public void AnimalStartState(WildlifeManager wildlifeManager, AnimalInstance currentAnimal)
    {
        //Nothing needed here yet
    }

    public void OnActiveObject(WildlifeManager wildlifeManager, AnimalInstance currentAnimal, ObjectToPool currentObject)
    {
    }

    public override string ToString()
    {
        return "Pooled";
    }
}
