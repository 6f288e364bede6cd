/*
 * Component that stores an integer building ID on a GameObject.
 */
using UnityEngine;

public class BuildingDefinition : MonoBehaviour
{
	public int buildingID;
}
