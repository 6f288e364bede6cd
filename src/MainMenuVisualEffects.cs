/*
 * Spawns a random submarine prefab at a random offset from this object every 8 to 30 seconds, and
 * destroys each submarine 140 seconds after it spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuVisualEffects : MonoBehaviour
{
    public List<GameObject> submarines;
    List<GameObject> previouslySpawnedSubmarines;

    WaitForSeconds destroySubmarineDelay = new WaitForSeconds(140f);

    void Start()
    {
        previouslySpawnedSubmarines = new List<GameObject>();
        StartCoroutine(SpawnSubmarine());
    }

    IEnumerator SpawnSubmarine()
    {
        while(true)
        {
            GameObject spawnedSubmarine = Instantiate(submarines[Random.Range(0, submarines.Count)], transform.position, transform.rotation);
            previouslySpawnedSubmarines.Add(spawnedSubmarine);
            // Translate uses local space by default, so the offset runs from -25 to 3 on x and 0
            // to 12 on y relative to this object's rotation.
            spawnedSubmarine.transform.Translate(Random.Range(-25f, 3f), Random.Range(0f, 12f), 0f);
            StartCoroutine(DestroySubmarine());
            
            yield return new WaitForSeconds(Random.Range(8f, 30f));
        }
    }

    IEnumerator DestroySubmarine()
    {
        yield return destroySubmarineDelay;

        // Every destroy coroutine waits the same delay and they start in spawn order, so index 0
        // is the submarine this coroutine was started for.
        Destroy(previouslySpawnedSubmarines[0]);

        previouslySpawnedSubmarines.RemoveAt(0);
    }
}
