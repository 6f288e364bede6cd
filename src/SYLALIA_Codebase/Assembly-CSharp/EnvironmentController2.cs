/*
 * Spawns short-lived bubble effects on the scene's building modules and removes each one after a
 * fixed delay. Start creates both tracking lists and launches only the building coroutine. That
 * coroutine picks a random module and a random prefab from terrainBubblesObj every second, then
 * parents the instance under environmentalEffectsParentTransform. Each spawn starts its own
 * destroy coroutine, which waits 24 seconds and removes the first entry in the list, so the lists
 * behave as first-in first-out queues. The terrain and camera spawners follow the same pattern,
 * using a downward raycast or the camera spawn point instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentController2 : MonoBehaviour
{
	public BuildingManager buildingManager;

	public Transform cameraEffectsSpawnTransform;

	[Header("Camera Effects")]
	public GameObject cameraDistortionEffectObj;

	private List<GameObject> previouslySpawnedCameraDistortionEffects;

	/// <summary>
	/// The waits are created once per instance and reused on every loop iteration.
	/// </summary>
	private WaitForSeconds spawnCameraDistortionEffectDelay = new WaitForSeconds(3.6f);

	[Header("Terrain Effects")]
	public List<GameObject> terrainBubblesObj;

	public Transform terrainBubblesRaycastTransform;

	public Transform environmentalEffectsParentTransform;

	public LayerMask terrainLayerMask;

	private List<GameObject> previouslySpawnedBubbles;

	private WaitForSeconds spawnBubbleDelay = new WaitForSeconds(1f);

	/// <summary>
	/// Both destroy coroutines share this wait, so every bubble and camera effect lives for 24
	/// seconds.
	/// </summary>
	private WaitForSeconds destroyBubblesDelay = new WaitForSeconds(24f);

	private void Start()
	{
		// The lists are created before StartCoroutine, because the coroutine's first step runs
		// immediately and adds to the list.
		previouslySpawnedBubbles = new List<GameObject>();
		previouslySpawnedCameraDistortionEffects = new List<GameObject>();
		StartCoroutine(SpawnBubblesOnBuilding());
	}

	private IEnumerator SpawnBubblesOnTerrain()
	{
		while (true)
		{
			if (Physics.Raycast(terrainBubblesRaycastTransform.position, -Vector3.up, out var hitInfo, 1000f, terrainLayerMask))
			{
				Vector3 point = hitInfo.point;
				// Offsets the hit point on x and z by a whole number from -50 to 49, since integer
				// Random.Range excludes its maximum, and keeps the terrain height.
				Vector3 vector = new Vector3(point.x + UnityEngine.Random.Range(-50, 50), point.y, point.z + UnityEngine.Random.Range(-50, 50));
				GameObject item = UnityEngine.Object.Instantiate(terrainBubblesObj[UnityEngine.Random.Range(0, terrainBubblesObj.Count)], vector, Quaternion.identity, environmentalEffectsParentTransform);
				previouslySpawnedBubbles.Add(item);
				StartCoroutine(DestroyBubbles());
			}
			else
			{
				Debug.Log("Failed to Spawn Bubbles, did not hit terrain");
			}
			yield return spawnBubbleDelay;
		}
	}

	private IEnumerator SpawnBubblesOnBuilding()
	{
		while (true)
		{
			// With no modules it spawns nothing this round and waits another second.
			if (buildingManager.buildingModules.Count > 0)
			{
				Vector3 position = buildingManager.buildingModules[UnityEngine.Random.Range(0, buildingManager.buildingModules.Count)].transform.position;
				GameObject item = UnityEngine.Object.Instantiate(terrainBubblesObj[UnityEngine.Random.Range(0, terrainBubblesObj.Count)], position, Quaternion.identity, environmentalEffectsParentTransform);
				previouslySpawnedBubbles.Add(item);
				StartCoroutine(DestroyBubbles());
			}
			yield return spawnBubbleDelay;
		}
	}

	private IEnumerator SpawnWaterDistortionAtCamera()
	{
		while (true)
		{
			Vector3 position = cameraEffectsSpawnTransform.position;
			GameObject item = UnityEngine.Object.Instantiate(cameraDistortionEffectObj, position, Quaternion.identity, environmentalEffectsParentTransform);
			previouslySpawnedCameraDistortionEffects.Add(item);
			yield return spawnCameraDistortionEffectDelay;
			// The 24 second removal starts after the 3.6 second wait, so each effect is removed
			// about 27.6 seconds after it spawns.
			StartCoroutine(DestroyCameraDistortionEffects());
		}
	}

	private IEnumerator DestroyBubbles()
	{
		yield return destroyBubblesDelay;
		// Removes index 0 rather than a specific instance: every spawn schedules one removal with
		// the same delay, so the oldest entry is the one whose time is up.
		UnityEngine.Object.Destroy(previouslySpawnedBubbles[0]);
		previouslySpawnedBubbles.RemoveAt(0);
	}

	private IEnumerator DestroyCameraDistortionEffects()
	{
		yield return destroyBubblesDelay;
		UnityEngine.Object.Destroy(previouslySpawnedCameraDistortionEffects[0]);
		previouslySpawnedCameraDistortionEffects.RemoveAt(0);
	}
}
