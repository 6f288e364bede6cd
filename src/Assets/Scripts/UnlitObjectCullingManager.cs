using Assets.Scripts.Unity_Utilities.MathsUtility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one culling pass per frame, switching each registered cullable on only when it is near
/// enough, in front of the camera and within its own range of a lit light.
/// </summary>
public class UnlitObjectCullingManager : MonoBehaviour
{
    public const int RegisterQueueCapacity = 100;
    public const int LightCapacity = 200;
    public const int ObjectCapacity = 200;

    /// <summary>
    /// Squared distance, so the cut-off is about 948.7 units (948.7² ≈ 900000) and no square root
    /// is needed per object.
    /// </summary>
    public const float SquareCameraDistance = 900000f;

    // The registry of active lights in the scene
    private HashSet<LightModule> activeLightsRegistry = new HashSet<LightModule>(ObjectCapacity);
    // The registry of the cullable objects. This is used to check if an object has been registered.
    private HashSet<IUnlitCullable> cullableObjectRegistry = new HashSet<IUnlitCullable>(ObjectCapacity);

    // Cullable object data sets are their own lists to split up data for jobs

    // Objects eligible to be culled
    private List<IUnlitCullable> cullableObjects = new List<IUnlitCullable>(ObjectCapacity);
    // The state that each object is in
    private List<bool> cullableObjectEnabled = new List<bool>(ObjectCapacity);
    // The distance each object can illuminate
    private List<float> cullableObjectRange = new List<float>(ObjectCapacity);

    // Queues for adding and removing lights, subject to change
    private HashSet<LightModule> lightsToAdd = new HashSet<LightModule>(RegisterQueueCapacity);
    private HashSet<LightModule> lightsToRemove = new HashSet<LightModule>(RegisterQueueCapacity);

    // Queues for adding and removing cullable objects, subject to change
    private HashSet<IUnlitCullable> cullableObjectToAdd = new HashSet<IUnlitCullable>(RegisterQueueCapacity);
    private HashSet<IUnlitCullable> cullableObjectToRemove = new HashSet<IUnlitCullable>(RegisterQueueCapacity);

    /// <summary>
    /// False while a pass iterates the lists, so GetPosition or SetEnabled callbacks that register
    /// or deregister are queued instead of changing the lists mid-loop. Also false until the first
    /// pass over a non-empty list finishes, so early registrations queue.
    /// </summary>
    bool safeToAccessLists = false;

    // Camera properties 
    private Vector3 cameraPosition;
    private Vector3 cameraDirection;

    // Culling coroutine and count
    private IEnumerator enumerator;
    private int count = 0;
    /// <summary>
    /// Nothing advances while SceneReferenceController.SR is null.
    /// </summary>
    private void Update()
    {
        //This is to see if we are running the unlit instance
        if (SceneReferenceController.SR == null)
            return;

        // Initialize coroutine if needed
        if (enumerator == null)
            enumerator = RunCulling();

        // Get some camera properties for all later use
        Transform cameraTransform = SceneReferenceController.SR.cameraController.cameraChild.transform;
        // Sampled before MoveNext so the pass uses this frame's camera.
        cameraPosition = cameraTransform.position;
        cameraDirection = cameraTransform.forward;

        // Advanced by hand here rather than through StartCoroutine. The loop has no yield inside
        // its for loop, so each call runs one full pass within this frame.
        enumerator.MoveNext();

    }

    private IEnumerator RunCulling()
    {
        while (true)
        {
            // Update the registry before running culling operations
            ProcessAddsAndRemoves();

            // With nothing registered the flag is left as it was.
            if (cullableObjects.Count < 1)
            {
                yield return null;
                continue;
            }

            safeToAccessLists = false;
            // Non-job based, traditional culling method
            for (int i = 0; i < cullableObjects.Count; i++)
            {
                // An exception from one object only ends that object's step; the rest of the pass
                // still runs.
                try
                {
                    // If the object has been defenestrated
                    if (cullableObjects[i] == null) continue;

                    Vector3 position = cullableObjects[i].GetPosition();

                    // Calculate relative position of the location to which we are trying to cull
                    Vector3 cameraRelativeObjectPosition = position - cameraPosition;

                    // Is the object within the bounds of the camera's active range
                    float magnitude = Vector3.SqrMagnitude(cameraRelativeObjectPosition);

                    // Determine if this cullable object is is in front of the camera
                    float dotProduct = Vector3.Dot(cameraDirection, cameraRelativeObjectPosition);
                    // A half-space test, not the view frustum. Objects off to the side but ahead
                    // still count, and one exactly beside the camera (dot 0) does not.
                    bool IsInCameraFront = dotProduct > 0f;

                    // Determines if the object is within the camera range && front
                    bool isLocationEligibleToReceiveLight = magnitude < SquareCameraDistance && IsInCameraFront;

                    // Only bother if within camera range because we don't want to perform this operation on things that are far away and/or not seen
                    if (isLocationEligibleToReceiveLight)
                    {
                        // Light search; find the closest light to the relative culling location
                        float closestPosition = Mathf.Infinity;
                        // Distance to the edge of each lit light, negative inside its radius. A
                        // light 10 units away with radius 4 gives 6. With no light on,
                        // closestPosition stays Infinity and the object is switched off.
                        foreach (LightModule iLightModule in activeLightsRegistry)
                        {
                            if (iLightModule.isLightOn)
                            {
                                float current = Vector3.Distance(iLightModule.cachedPosition, position) - iLightModule.radius;
                                if (current <= closestPosition)
                                    // New min radius
                                    closestPosition = current;
                            }

                        }
                        // The range was read once when the object was added. Later changes to
                        // GetRange are not seen.
                        isLocationEligibleToReceiveLight = closestPosition < cullableObjectRange[i];
                    }

                    // Only update if there is a state change so we don't resubmit values for objects that don't change
                    if (isLocationEligibleToReceiveLight != cullableObjectEnabled[i])
                    {
                        // Update culling state
                        cullableObjectEnabled[i] = isLocationEligibleToReceiveLight;
                        cullableObjects[i].SetEnabled(isLocationEligibleToReceiveLight);

                    }
                }
                catch (Exception)
                {
                }

            }
            safeToAccessLists = true;
            yield return null;
        }
    }

    /// <summary>
    /// No item is ever in both the add and the remove set, because each register or deregister call
    /// drops the opposite request. The order of these blocks therefore does not change the outcome.
    /// </summary>
    private void ProcessAddsAndRemoves()
    {
        foreach (LightModule lightModule in lightsToAdd)
        {
            AddLight(lightModule);
        }
        lightsToAdd.Clear();
        foreach (LightModule lightModule in lightsToRemove)
        {
            RemoveLight(lightModule);
        }
        lightsToRemove.Clear();

        foreach (IUnlitCullable cullableObject in cullableObjectToAdd)
        {
            AddObject(cullableObject);
        }
        cullableObjectToAdd.Clear();
        foreach (IUnlitCullable cullableObject in cullableObjectToRemove)
        {
            RemoveObject(cullableObject);
        }
        cullableObjectToRemove.Clear();
    }
    private void AddLight(LightModule light)
    {
        if (!activeLightsRegistry.Contains(light))
        {
            activeLightsRegistry.Add(light);
        }
    }

    private void RemoveLight(LightModule light)
    {
        if (activeLightsRegistry.Contains(light))
        {
            activeLightsRegistry.Remove(light);
        }
    }

    /// <summary>
    /// The three lists are parallel: index i in each describes the same object. Every add appends
    /// to all three, and every removal removes the same index from all three.
    /// </summary>
    private void AddObject(IUnlitCullable cullable)
    {
        if (!cullableObjectRegistry.Contains(cullable))
        {
            cullableObjectRegistry.Add(cullable);
            cullableObjects.Add(cullable);
            // Seeded from the object's own state, so the first pass calls SetEnabled only when
            // that state must change.
            cullableObjectEnabled.Add(cullable.GetEnabled());
            cullableObjectRange.Add(cullable.GetRange());
        }
    }

    private void RemoveObject(IUnlitCullable cullable)
    {
        if (cullableObjectRegistry.Contains(cullable))
        {
            cullableObjectRegistry.Remove(cullable);
            // Found because the registry and the list hold the same objects.
            int index = cullableObjects.IndexOf(cullable);
            cullableObjects.RemoveAt(index);
            cullableObjectEnabled.RemoveAt(index);
            cullableObjectRange.RemoveAt(index);
        }
    }

    // Interface
    public void RegisterLight(LightModule light)
    {
        if (safeToAccessLists)
            AddLight(light);
        else
            lightsToAdd.Add(light);
        // The latest call wins over a request still waiting in the queue.
        if (lightsToRemove.Contains(light))
        {
            lightsToRemove.Remove(light);
        }
    }

    // Interface
    public void DeregisterLight(LightModule light)
    {
        if (safeToAccessLists)
            RemoveLight(light);
        else
            lightsToRemove.Add(light);
        if (lightsToAdd.Contains(light))
        {
            lightsToAdd.Remove(light);
        }
    }

    // Interface
    public void RegisterCullable(IUnlitCullable cullableObject)
    {
        if (safeToAccessLists)
            AddObject(cullableObject);
        else
            cullableObjectToAdd.Add(cullableObject);
        if (cullableObjectToRemove.Contains(cullableObject))
        {
            cullableObjectToRemove.Remove(cullableObject);
        }
    }

    // Interface
    public void DeregisterCullable(IUnlitCullable cullableObject)
    {
        if (safeToAccessLists)
            RemoveObject(cullableObject);
        else
            cullableObjectToRemove.Add(cullableObject);

        if (cullableObjectToAdd.Contains(cullableObject))
        {
            cullableObjectToAdd.Remove(cullableObject);
        }
    }
}
