/*
 * Holds an interior position and an availability flag on a GameObject.
 */
using UnityEngine;

public class BuildingInteriorPosition : MonoBehaviour
{
    public Vector3 interiorPosition;
    public bool isAvailable;
}
