/*
 * Dispatches by index: 0 calls OnBuildingHit with the payload converted to int, 1 calls
 * OnBuildingDestroy, and other indices do nothing. Any exception is caught and logged.
 */
using System;
using UnityEngine;

public class TentacleEventHandler : MonoBehaviour
{
	public Action<int> OnBuildingHit;
	public Action OnBuildingDestroy;
	
	public void InvokeEvent(int index)
	{
		InvokeEvent(index, 0);
	}

	public void InvokeEvent<T>(int index, T o)
	{
		try
		{
			switch (index)
			{
				case 0:
					OnBuildingHit?.Invoke(Convert.ToInt32(o));
					break;
				case 1:
					OnBuildingDestroy?.Invoke();
					break;
			} 
		}
		catch
		{
			Debug.LogError("Error with Tentacle event, maybe wrong type?");
		}
	}
}
