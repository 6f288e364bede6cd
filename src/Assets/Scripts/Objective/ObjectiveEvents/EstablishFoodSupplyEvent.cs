/*
 * Objective event subtype adding nothing beyond ObjectiveEventBase.
 */
using UnityEngine;

public class EstablishFoodSupplyEvent : ObjectiveEventBase
{

}
