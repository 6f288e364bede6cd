/*
 * Clickable object with a weight in kilograms.
 */
using UnityEngine;

[System.Serializable]
public class NonLivingObject : ClickableObject
{
    public float weightInKG;
}
