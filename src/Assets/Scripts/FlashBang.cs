/*
 * Throws a grenade along a direction tilted by up to 30 degrees at random. It slows with drag
 * until a random fuse of 0.6 to 1.2 seconds runs out. Then it hides the model, shows the effect
 * and destroys itself three seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlashBang : MonoBehaviour
{
    [SerializeField] private GameObject model;
    [SerializeField] private GameObject vfx;

    private const float RandomRotation = 30;
    private const float InitialSpeedMin = 60;
    private const float InitialSpeedMax = 75;
    private const float Drag = 0.3f;
    
    public void Launch(Vector3 direction)
    {
        StartCoroutine(LaunchCo(direction));
    }

    protected IEnumerator LaunchCo(Vector3 direction)
    {
        // Rotating from identity toward a random rotation by at most the random angle gives a tilt
        // of no more than RandomRotation degrees.
        var randomRotation = Quaternion.RotateTowards(Quaternion.identity, UnityEngine.Random.rotation,
            UnityEngine.Random.Range(0, RandomRotation));
        
        direction = randomRotation * direction;

        float speed = UnityEngine.Random.Range(InitialSpeedMin, InitialSpeedMax);
        
        float timeBeforeDetonate = UnityEngine.Random.Range(0.6f, 1.2f);
        float time = 0;
        while (time < timeBeforeDetonate)
        {
            time += Time.deltaTime;

            transform.position += direction * (speed * Time.deltaTime);
            // Speed loses 30 percent of itself per second, scaled by frame time. Example: 60 at a
            // 0.02 second frame becomes 60 - 60 * 0.3 * 0.02 = 59.64. It never goes below zero.
            speed = Mathf.Max(speed - speed * Drag * Time.deltaTime, 0);
            
            yield return null;
        }

        model.SetActive(false);
        vfx.SetActive(true);
        
        time = 0;
        float timeBeforeCleanup = 3f;
        
        while (time < timeBeforeCleanup)
        {
            time += Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
