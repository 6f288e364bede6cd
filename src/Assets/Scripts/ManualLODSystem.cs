/*
 * MonoBehaviour whose Start and Update callbacks are both empty.
 */
using UnityEngine;

public class ManualLODSystem : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
