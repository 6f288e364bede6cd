/*
 * Flies a bomb from a launch point to a ground target and detonates it there. Launch activates the
 * object and starts a coroutine with two phases. First it flies along the initial direction for
 * launchTime seconds at the lower acceleration. Then it steers toward the target at the higher
 * acceleration until it drops to the terrain height there or comes within 12 units. Both phases
 * call UpdatePositionAndVelocity each frame, which reads the velocity, acceleration and
 * targetForward fields the coroutine sets. On arrival it swaps the bomb for the explosion, raises
 * OnDetonate and destroys itself 12 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HighlightPlus;
using UnityEngine;

public class DemolitionBeaconBomb : MonoBehaviour
{
    public LightPulseEffect pulseEffect;
    public GameObject bombObject;
    public Transform particles;
    public Transform particlePosition;
    public GameObject explosionObject;
    public Transform groundEffect;
    public AudioSource loopingSfx;

    private const float MaxSpeed = 18;
    private const float InitialAcceleration = 30;
    private const float MaxAcceleration = 45;
    private const float TurnSpeed = 120;

    private const float minHeightAboveGroundEffect = 5;

    private Vector3 targetPos;
    private Vector3 velocity;

    private float acceleration;

    private Vector3 targetForward;
    
    public void Launch(Vector3 targetPosition, Vector3 initialPosition, Vector3 initialForwards, float launchTime)
    {
        gameObject.SetActive(true);
        StartCoroutine(LaunchCo(targetPosition, initialPosition, initialForwards, launchTime));
    }

    private IEnumerator LaunchCo(Vector3 targetPosition, Vector3 initialPosition, Vector3 initialForwards, float launchTime)
    {
        float time = 0;
        targetPos = targetPosition;

        transform.position = initialPosition;
        // The initial forward vector becomes the starting velocity unchanged, so its length sets
        // the launch speed, up to the MaxSpeed clamp.
        velocity = initialForwards;
        acceleration = InitialAcceleration;

        loopingSfx.Play();

        targetForward = initialForwards;
        
        while (time < launchTime)
        {
            time += Time.deltaTime;

            UpdatePositionAndVelocity();
            
            yield return null;
        }

        acceleration = MaxAcceleration;
        
        float detonateHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(targetPosition);
        targetPosition = new Vector3(targetPosition.x, detonateHeight - 3, targetPosition.z);
        
        float distance = float.PositiveInfinity;
        // The loop ends on whichever comes first: falling to the sampled terrain height or getting
        // within 12 units of targetPos.
        while (transform.position.y > detonateHeight && distance > 12)
        {
            targetForward = (targetPos - transform.position).normalized;
            
            UpdatePositionAndVelocity();

            distance = Vector3.Distance(transform.position, targetPos);
            
            yield return null;
        }
        
        groundEffect.transform.position =
            new Vector3(targetPosition.x, detonateHeight - 3, targetPosition.z);
        
        bombObject.SetActive(false);
        explosionObject.SetActive(true);
        loopingSfx.Stop();

        OnDetonate?.Invoke();

        yield return explodeTime;
        
        Destroy(gameObject);
    }

    private void UpdatePositionAndVelocity()
    {
        // Thrust goes along the current facing, not toward targetForward; the RotateTowards below
        // is what bends the path.
        velocity += transform.forward * (acceleration * Time.deltaTime);

        // Turning is capped at TurnSpeed degrees per second, about 2 degrees per frame at 60
        // frames per second. The zero magnitude delta means the turn itself never changes the
        // speed.
        velocity = Vector3.RotateTowards(velocity, targetForward, TurnSpeed * Mathf.Deg2Rad * Time.deltaTime, 0);
        
        velocity = Vector3.ClampMagnitude(velocity, MaxSpeed);
        
        // Facing follows velocity, so the next frame's thrust points along the new heading.
        transform.forward = velocity;
        transform.position += velocity * Time.deltaTime;

        particles.position = particlePosition.position;
    }
    
    private WaitForSeconds explodeTime = new WaitForSeconds(12);

    private float sinkDistance = 8;
    private float sinkVariation = 0.4f;

    public Action OnDetonate;
}
