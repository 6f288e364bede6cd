/*
 * Data holder for a grid's capacity, current supply and demand; it has no logic of its own.
 */
using UnityEngine;

public class PowerGridModule : MonoBehaviour
{
    public float gridMaxPower;
    public float gridCurrentPower;
    public float gridCurrentDemand;

    public float temporaryCurrentPower;
}
