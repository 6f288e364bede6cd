/*
 * Empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using Assets.SimpleLocalization;
public class LocalisationController : MonoBehaviour
{
}
