using UnityEngine;

// How many crew the colony can house: each habitation building adds its residential roles.
public class PopulationController : MonoBehaviour
{
    public int maxPopulation;

    public void IncreaseMaxPopulation(int amount) => maxPopulation += amount;
}
