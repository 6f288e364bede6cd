/*
 * Holds an array of sprites assigned in the Unity Inspector.
 */
using UnityEngine;

public class MenuControllerIcons : MonoBehaviour
{
    public Sprite[] spritesToUse;
}
