/*
 * Adds serialized maximum and current health to a clickable object.
 */
using System;
using UnityEngine;

[Serializable]
public class LivingObject : ClickableObject
{
    [HeaderAttribute("Health")]
    public float maxHealth;
    public float currentHealth;
}
