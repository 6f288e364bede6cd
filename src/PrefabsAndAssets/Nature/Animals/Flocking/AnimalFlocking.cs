/*
 * Moves a school of fish with the Unity job system. Each Update schedules a parallel job that
 * takes previous positions, velocities and rotations, per-fish offsets and noise, the target and a
 * list of avoid targets, followed by a job that writes the results into the fish transforms.
 * LateUpdate completes both jobs, swaps the input and output buffers, drops one expired avoid
 * target, moves clickableObject to the flock's average position and drives the tail animations.
 * Hovering adds short-lived avoid targets at the mouse, and Scatter adds one strong target.
 * SetFlockingEnabled switches between this simulation and the Animator, allocating or freeing the
 * native buffers.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine.Jobs;
using Unity.Mathematics;
using Random = UnityEngine.Random;
using Noise = Unity.Mathematics.noise;
public class AnimalFlocking : MonoBehaviour, IDisposable, IUnlitCullable
{
    [SerializeField] private Animator animator;
    [SerializeField] private Transform targetDestination;
    [SerializeField] private Transform clickableObject;
    [SerializeField] private MovingObjectPathfinding pathfinding;
    /// <summary>
    /// This starts true, which is why Start forces its first SetFlockingEnabled call; otherwise a
    /// true setting would be skipped and no buffers allocated.
    /// </summary>
    private bool isFlockingEnabled = true;

    [SerializeField] private GameObject schoolRoot;
    [SerializeField] private Renderer schoolRenderer;
    [SerializeField] private Transform[] flockingEntity;
    [SerializeField] private FishTailAnimator[] tailAnimations;
    [SerializeField] private float minSpeed;
    [SerializeField] private float maxSpeed;
    /// <summary>
    /// Built from flockingEntity in InitArrays. The transform job writes into these transforms.
    /// </summary>
    private TransformAccessArray _flockTransforms;

    private JobHandle _calculationHandle;
    private JobHandle _positionHandle;
    /// <summary>
    /// True from scheduling in Update until completion in LateUpdate. Dispose reads it to finish
    /// pending jobs before freeing buffers.
    /// </summary>
    private bool _jobScheduled;
    /// <summary>
    /// Index of the expired avoid target found in LateUpdate, or -1 when there is none.
    /// </summary>
    private int _toRemove = -1;
    /// <summary>
    /// False while culled or while the target is inactive. Update then schedules nothing and
    /// LateUpdate skips averaging and animation.
    /// </summary>
    private bool _isActive = true;

    /// <summary>
    /// Each In and Out pair is a double buffer that is swapped after the frame's jobs complete.
    /// </summary>
    private NativeArray<float3> _flockOffsets;
    private NativeArray<float3> _flockVelocityIn;
    private NativeArray<float3> _flockPositionsIn;
    private NativeArray<float3> _flockVelocityOut;
    private NativeArray<float3> _flockPositionsOut;
    private NativeArray<Quaternion> _flockRotationsIn;
    private NativeArray<Quaternion> _flockRotationsOut;
    private NativeArray<float> _noiseValue;
    /// <summary>
    /// Mouse and scatter entries. Each stays until LateUpdate finds TimeAdded plus Duration in the
    /// past.
    /// </summary>
    private NativeList<FlockAvoidTargets> _flockAvoidTargets;
    private float3 averagePosition;
    /// <summary>
    /// Set by InitArrays and cleared by Dispose. LateUpdate and Dispose check it so that freed
    /// buffers are not touched.
    /// </summary>
    private bool _needDispose;
    
    /// <summary>
    /// How long a scatter keeps its avoid target and blocks another scatter.
    /// </summary>
    private const float AvoidTime = 5f;

    /// <summary>
    /// The distance from the camera within which the tail animations run.
    /// </summary>
    private const float ShowAnimationDistance = 75f;

    /// <summary>
    /// If the average FlockPosition (highly likely the position of the clickableObject) is outside of that radius from the hover target,
    /// the positions are being reset directly to the hover target, to preven them from never coming back to that position (for example when stuck behind an island).
    /// </summary>
    private const float ResetPositionDistance = 50f;

    /// <summary>
    /// The avoid entry we add while the mouse is hovering, so we can update it
    /// </summary>
    private FlockAvoidTargets _lastMouseAvoidPosition;

    /// <summary>
    /// The Parent before we removed it
    /// </summary>
    private Transform originalParent;

    /// <summary>
    /// The original local position of all flocking children
    /// </summary>
    private Vector3[] originalPositions;

    /// <summary>
    /// The original local rotation of all flocking children
    /// </summary>
    private Quaternion[] originalRotations;

    /// <summary>
    /// Enable or disable the tail animations of the fishes.
    /// </summary>
    private bool EnableAnimations
    {
        get => _enableAnimations;
        set
        {
            // LateUpdate assigns this every frame, so unchanged values return before looping over
            // the tails.
            if (_enableAnimations == value)
            {
                return;
            }
            _enableAnimations = value;
            if (tailAnimations == null)
            {
                return;
            }
            foreach (FishTailAnimator tailAnimation in tailAnimations)
            {
                tailAnimation.enabled = _enableAnimations;
            }
        }
    }

    private bool _enableAnimations = false;
    private bool _isHover;
    /// <summary>
    /// Cached and reused by every ResetAvoid.
    /// </summary>
    private WaitForSeconds _avoidRestTime = new WaitForSeconds(AvoidTime);
    private bool _mouseMoving;
    /// <summary>
    /// Blocks further scatters and new mouse-avoid entries until ResetAvoid clears it AvoidTime
    /// seconds later.
    /// </summary>
    private bool _scatter;
    /// <summary>
    /// Written by SetEnabled and applied in the next Update by DisableIfCulled.
    /// </summary>
    private bool isEnabledByUnlitCulling = true;
    private const float CullDistance = 50f;
    

    public void SetFlockingEnabled(bool shouldBeEnabled, bool force = false)
    {
        // Repeated calls with the same value are ignored unless forced.
        if (!force && isFlockingEnabled == shouldBeEnabled)
        {
            return;
        }

        this.isFlockingEnabled = shouldBeEnabled;

        if (isFlockingEnabled)
        {
            // While flocking, the object has no parent, so moving the old parent no longer moves
            // the fish.
            this.transform.parent = null;
            InitArrays();
            SceneReferenceController.SR.unlitObjectCullingManager.RegisterCullable(this);
        }
        else
        {
            // Puts the object back under its original parent, zeroes the local transforms and
            // returns each fish to the local pose recorded in Start.
            this.transform.parent = originalParent;
            this.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            clickableObject.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            schoolRoot.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            for (int index = 0; index < flockingEntity.Length; index++)
            {
                flockingEntity[index].SetLocalPositionAndRotation(originalPositions[index], originalRotations[index]);
            }
            for (int index = 0; index < tailAnimations.Length; index++)
            {
                tailAnimations[index].ResetPositions();
            }
            // Dispose also completes any pending jobs before freeing the buffers.
            Dispose();
            SceneReferenceController.SR.unlitObjectCullingManager.DeregisterCullable(this);
        }
        // The Animator and this component never run together. Disabling this component stops its
        // Update and LateUpdate.
        animator.enabled = !isFlockingEnabled;
        this.enabled = isFlockingEnabled;
    }

    /// <summary>
    /// Original parent and child poses are recorded here, before SetFlockingEnabled unparents
    /// anything. InitArrays uses them as offsets, and disabling restores them.
    /// </summary>
    private void Start()
    {
        this.originalParent = this.transform.parent;
        this.originalPositions = new Vector3[flockingEntity.Length];
        this.originalRotations = new Quaternion[flockingEntity.Length];
        for (int index = 0; index < flockingEntity.Length; index++)
        {
            this.originalPositions[index] = flockingEntity[index].localPosition;
            this.originalRotations[index] = flockingEntity[index].localRotation;
        }
        for (int index = 0; index < tailAnimations.Length; index++)
        {
            tailAnimations[index].Init();
        }

        // Example: minSpeed 0 and maxSpeed 0.5 become 0.1 and 1.1, since maxSpeed is kept at least
        // 1 above minSpeed.
        if (minSpeed <= 0f)
        {
            minSpeed = 0.1f;
        }

        maxSpeed = Math.Max(this.maxSpeed, this.minSpeed + 1f);
        this.SetFlockingEnabled(SceneReferenceController.SR.persistantController.settingsManager.reactiveSchoolsEnabled, true);
    }

    /// <summary>
    /// Each axis is drawn uniformly from -radius to radius.
    /// </summary>
    private float3 GetRandomOffset(float radius)
    {
        return new float3(Random.Range(-radius, radius), Random.Range(-radius, radius),
            Random.Range(-radius, radius));
    }

    private void Update()
    {
        // Runs before the _isActive check so that a culled school can become active again.
        this.DisableIfCulled();
        if (!this._isActive)
        {
            return;
        }
        // A paused game schedules nothing, leaving LateUpdate nothing to complete or swap.
        if (Time.timeScale == 0)
        {
            return;
        }
        // averagePosition comes from the previous LateUpdate and starts at zero. On the first
        // frame, a target more than 50 units from the origin therefore also triggers a reset.
        if (Vector3.Distance(averagePosition, targetDestination.position) > ResetPositionDistance)
        {
            ResetPositions();
        }
        var t = Time.time;
 
        if (_isHover && !_scatter)
        {
            Vector3 direction = SceneReferenceController.SR.inputController.currentPrimaryRay.direction;
            // A point 2 units along the view ray beyond the mouse's world position.
            Vector3 position = SceneReferenceController.SR.clickController.WorldMousePosition + direction * 2;
            // A new entry is added only if the point moved more than 0.3 units or the last entry
            // is older than 0.1 s. A still cursor therefore adds about ten per second, each
            // lasting 0.3 s.
            if (Vector3.Distance(_lastMouseAvoidPosition.Position, position) > 0.3f || _lastMouseAvoidPosition.TimeAdded+0.1f <t)
            {
                float mouseSpeed = SceneReferenceController.SR.clickController.MouseSpeed;
                // Range is clamped to 1–6 and strength to 0–6. For example, mouse speed 10 gives 6
                // and 6, and speed 0.5 gives range 1 and strength 0.5.
                _lastMouseAvoidPosition = new FlockAvoidTargets()
                {
                    Position = position,
                    AvoidRange = Mathf.Clamp(mouseSpeed, 1, 6),
                    AvoidStrength = Mathf.Clamp(SceneReferenceController.SR.clickController.MouseSpeed, 0, 6),
                    Duration = 0.3f,
                    TimeAdded = Time.time
                };
                _flockAvoidTargets.Add(_lastMouseAvoidPosition);
            }
        }

        // Stays 0 if sampling throws.
        float terrainHeight = 0f;
        try
        {
            terrainHeight = SceneReferenceController.SR.terrainUtilities.SampleTerrainHeight(clickableObject.position);

        }
        catch (Exception)
        {

        }

        var calculationJob = new FlockUpdatePositionJob()
        {
            MinSpeed = minSpeed,
            MaxSpeed = maxSpeed,
            TerrainHeight = terrainHeight,
            TargetPosition = targetDestination.position,
            Time = t,
            DeltaTime = Time.deltaTime,

            PositionOffsets = _flockOffsets,
            FlockPositionInput = _flockPositionsIn,
            FlockVelocityInput = _flockVelocityIn,
            FlockRotationInput = _flockRotationsIn,
            FlockPositionOutput = _flockPositionsOut,
            FlockVelocityOutput = _flockVelocityOut,
            FlockRotationOutput = _flockRotationsOut,
            Noise = _noiseValue,
            AvoidTargets = _flockAvoidTargets,
        };

        // One index per fish, processed in batches of 8.
        _calculationHandle = calculationJob.Schedule(_flockPositionsIn.Length, 8);

        var positionJob = new FlockUpdateTransformJob()
        {
            FlockPositions = _flockPositionsOut,
            FlockRotations = _flockRotationsOut,
        };

        // Depends on the calculation handle, so transforms are written only after the outputs are
        // computed.
        _positionHandle = positionJob.Schedule(_flockTransforms, _calculationHandle);

        this._jobScheduled = true;
    }

    private void LateUpdate()
    {
        if (_jobScheduled)
        {
            // Both jobs are completed before the buffers are swapped, because the jobs still use
            // them. After the swap, next frame's inputs are this frame's results.
            _calculationHandle.Complete();
            _positionHandle.Complete();
            (_flockPositionsOut, _flockPositionsIn) = (_flockPositionsIn, _flockPositionsOut);
            (_flockVelocityIn, _flockVelocityOut) = (_flockVelocityOut, _flockVelocityIn);
            (_flockRotationsOut, _flockRotationsIn) = (_flockRotationsIn, _flockRotationsOut);
            this._jobScheduled = false;
        }

        // Buffers are not allocated while flocking is disabled.
        if (!_needDispose)
        {
            return;
        }
		// At most one expired entry is removed per frame. RemoveAtSwapBack moves the last entry
		// into the freed slot, so three expired entries take three frames to clear.
		this._toRemove = -1;
        try
        {
            for (int i = 0; i < _flockAvoidTargets.Length; i++)
            {
                if (_flockAvoidTargets[i].TimeAdded + _flockAvoidTargets[i].Duration < Time.time)
                {
                    this._toRemove = i;
                    break;
                }
            }
            if (this._toRemove >= 0)
            {
                _flockAvoidTargets.RemoveAtSwapBack(this._toRemove);
            }
        }
        catch (Exception)
        {
            // Any exception empties the whole list.
            _flockAvoidTargets.Clear();
        }
        
        if (!_isActive)
        {
            return;
        }

        averagePosition = float3.zero;
        for (int i = 0; i < _flockPositionsIn.Length; i++)
        {
            averagePosition += _flockPositionsIn[i];
        }

        averagePosition /= _flockPositionsIn.Length;
        // The centroid is also what Update compares against the target for ResetPositions.
        clickableObject.position = averagePosition;
        if (this.tailAnimations != null)
        {
            // Animate the tails only while avoiding something or when close to the camera.
            this.EnableAnimations = _flockAvoidTargets.Length > 0 || Vector3.Distance(averagePosition, SceneReferenceController.SR.cameraController.cameraParent.transform.position) < ShowAnimationDistance;

            if (this.EnableAnimations)
            {
              foreach (FishTailAnimator animation in tailAnimations)
              {
                  animation.UpdateAnimation();
              }  
            }
        }
        
    }

    /// <summary>
    /// Dispose is guarded, so a school already disabled is not freed twice.
    /// </summary>
    private void OnDestroy()
    {
        Dispose();
        SceneReferenceController.SR.unlitObjectCullingManager.DeregisterCullable(this);
    }

    private void DisableIfCulled()
    {
        // The school is active only when culling allows it and the target is active in the
        // hierarchy.
        bool isActive = this.isEnabledByUnlitCulling && targetDestination.gameObject.activeInHierarchy;
        // SetActive and the renderer are touched only when the state changes.
        if (this._isActive == isActive)
        {
            return;
        }

        this._isActive = isActive;
        schoolRoot.SetActive(this._isActive);
        schoolRenderer.enabled = this._isActive;
    }

    /// <summary>
    /// Zeroes every velocity and places each fish at the target plus its recorded local offset.
    /// </summary>
    private void ResetPositions()
    {
        schoolRoot.transform.position = targetDestination.position;
        for (int i = 0; i < _flockVelocityIn.Length; i++)
        {
            this._flockVelocityIn[i] = Vector3.zero;
        }
        for (int i = 0; i < _flockPositionsIn.Length; i++)
        {
            this._flockPositionsIn[i] = targetDestination.position + originalPositions[i];
        }
    }

    private void InitArrays()
    {
        // Every buffer has one slot per fish and uses Persistent allocation, because it lives
        // until Dispose.
        this._flockTransforms = new TransformAccessArray(flockingEntity);
        this._flockOffsets = new NativeArray<float3>(flockingEntity.Length, Allocator.Persistent);
        this._flockVelocityIn =
            new NativeArray<float3>(flockingEntity.Length, Allocator.Persistent);
        this._flockPositionsIn =
            new NativeArray<float3>(flockingEntity.Length, Allocator.Persistent);
        this._flockRotationsIn = new NativeArray<Quaternion>(flockingEntity.Length, Allocator.Persistent);

        this._flockVelocityOut = new NativeArray<float3>(flockingEntity.Length, Allocator.Persistent);
        this._flockPositionsOut =
            new NativeArray<float3>(flockingEntity.Length, Allocator.Persistent);
        this._flockRotationsOut =
            new NativeArray<Quaternion>(flockingEntity.Length, Allocator.Persistent);


        this._noiseValue = new NativeArray<float>(flockingEntity.Length, Allocator.Persistent);
        // Starts with room for 30 entries.
        this._flockAvoidTargets = new NativeList<FlockAvoidTargets>(30, Allocator.Persistent);

        for (int i = 0; i < this._flockTransforms.length; i++)
        {
            // Input and output positions both start at the current world positions, so either
            // buffer holds valid data after the first swap.
            this._flockOffsets[i] = this.originalPositions[i];
            this._flockPositionsIn[i] = flockingEntity[i].position;
            this._flockPositionsOut[i] = flockingEntity[i].position;
            // One simplex-noise value per fish, sampled at a random point within 5 units of the
            // origin on each axis.
            this._noiseValue[i] = noise.snoise(GetRandomOffset(5));
        }

        this._needDispose = true;
    }

    /// <summary>
    /// Called from both SetFlockingEnabled(false) and OnDestroy, and frees the buffers only once.
    /// </summary>
    public void Dispose()
    {
        if (!_needDispose)
        {
            return;
        }
        // Scheduled jobs are completed first, because their containers are still in use.
        if (this._jobScheduled)
        {
            if (!_calculationHandle.IsCompleted)
            {
                _calculationHandle.Complete();
            }
            if (!_positionHandle.IsCompleted)
            {
                _positionHandle.Complete();
            }
        }
        if( this._flockTransforms.isCreated ) this._flockTransforms.Dispose();
        this._flockOffsets.Dispose();
        this._flockVelocityIn.Dispose();
        this._flockPositionsIn.Dispose();
        this._flockRotationsIn.Dispose();
        this._flockVelocityOut.Dispose();
        this._flockPositionsOut.Dispose();
        this._flockRotationsOut.Dispose();
        this._noiseValue.Dispose();
        this._flockAvoidTargets.Dispose();
        this._needDispose = false;
    }

    /// <summary>
    /// Let Schools run away. They steer away just for 5 seconds and then resume their flocking
    /// </summary>
    public void Scatter()
    {
        if (!this.enabled)
        {
            return;
        }
        // Ignored while a scatter is still running.
        if (this._scatter)
        {
            return;
        }
        // A single entry at the flock's centre, with range and strength 25, lasting AvoidTime.
        this._flockAvoidTargets.Add(new FlockAvoidTargets()
        {
           Position = clickableObject.position,
           AvoidRange = 25,
           AvoidStrength = 25,
           Duration = AvoidTime,
           TimeAdded = Time.time
        });
        this._scatter = true;
        pathfinding.TeleportForwards(10f);
        // Clears _scatter after AvoidTime, the same span the avoid entry lasts.
        StartCoroutine(ResetAvoid());
    }

    public void HoverEnter()
    {
        if (!this.enabled)
        {
            return;
        }
        // Hover is recorded even during a scatter, so mouse avoidance starts as soon as _scatter
        // clears.
        _isHover = true;
        if(this._scatter)
        {
            return;
        }
        _mouseMoving = true;

    }

    public void HoverExit()
    {
        if (!this.enabled)
        {
            return;
        }
        _isHover = false;
    }

    IEnumerator ResetAvoid()
    {
        yield return _avoidRestTime;
        this._scatter = false;
    }

    /// <summary>
    /// Only records the flag. DisableIfCulled in the next Update applies it.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        this.isEnabledByUnlitCulling = enabled;
    }

    public bool GetEnabled()
    {
        return this.isEnabledByUnlitCulling;
    }

    /// <summary>
    /// Culling is measured from the target, within the CullDistance returned by GetRange.
    /// </summary>
    public Vector3 GetPosition()
    {
        return targetDestination.position;
    }

    public float GetRange()
    {
        return CullDistance;
    }
}
