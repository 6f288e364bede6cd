/*
 * Component class with no fields or behaviour of its own.
 */
using UnityEngine;

public class PrisonModule : MonoBehaviour
{
}
