/*
 * Raises handler event 0 with the damage value, or raises event 1 and then destroys the target
 * object.
 */
using UnityEngine;

public class TentacleAnimationEvent : MonoBehaviour
{
	public TentacleEventHandler ParentEventHandler;
	public GameObject objectToDestroy;

	public void BuildingHit(int applyDamage)
	{
		ParentEventHandler.InvokeEvent(0, applyDamage);
	}

	public void DestroyObject()
	{
		ParentEventHandler.InvokeEvent(1);
		Destroy(objectToDestroy);
	}
}
