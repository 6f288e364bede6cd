/*
 * Adds serialized sex, age, height and weight to a living object, with sex chosen from Male or
 * Female.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerCharacter : LivingObject
{
    [HeaderAttribute("Character Details")]
    public Sexes currentSex;
    public int currentAge;
    public float currentHeight;
    public float currentWeight;

    public enum Sexes
    {
        Male,
        Female
    }
}
