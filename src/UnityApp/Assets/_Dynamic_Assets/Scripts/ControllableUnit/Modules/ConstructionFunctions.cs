/*
 * Shared construction behaviour for submarine modules. BeginConstruction and EndConstruction start
 * and stop the particle effect and the Constructing animation around the unit's
 * targetBuildingModule, and call the subclass hooks. StartRotation may occasionally send this
 * component's transform on a timed orbit around the target through the RotateSub coroutine, with
 * OnRotationStart and OnRotationEnd around it. isRotating is the shared flag: it blocks a second
 * orbit, and clearing it ends the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ConstructionFunctions : MonoBehaviour
{

    public ControllableUnit controllableUnit;
    public ParticleSystem miningparticleEffect;

    [HideInInspector]
    public BuildingModule constructionTarget = null;
    [HideInInspector]
    public BuildingModule repairTarget = null;

    private Vector3 axisOfRotation = Vector3.up;
    private float radius = 1500;
    public float rotationSpeed = 10f; // The speed of rotation in degrees per second
    readonly int constructingStateHash = Animator.StringToHash("Constructing");
    [Header("Rotation Effect")]
    private bool isRotating = false;
    private Transform pointToOrbit = null;
    private Vector3 desiredPosition;
    private float rotationDuration = 0;

    protected abstract void OnConstructionStart(BuildingModule bm);

    protected abstract void OnConstructionEnd(BuildingModule bm);
    protected abstract void OnRotationStart();
    protected abstract void OnRotationEnd();
    public void BeginConstruction()
    {
        // Requires targetBuildingModule to be set, and the effect is moved onto it before playing.
        miningparticleEffect.transform.position = controllableUnit.targetBuildingModule.transform.position;
        miningparticleEffect.Play();
        controllableUnit.SetAnimatorBool(constructingStateHash, true);
        OnConstructionStart(controllableUnit.targetBuildingModule);
    }

    public void EndConstruction()
    {
        miningparticleEffect.Stop();
        // Clearing isRotating ends RotateSub at its next loop check without calling OnRotationEnd,
        // and OnConstructionEnd runs instead.
        isRotating = false;


        controllableUnit.SetAnimatorBool(constructingStateHash, false);
        OnConstructionEnd(controllableUnit.targetBuildingModule);
    }

    public void StartRotation()
    {
        if (isRotating) return;

        if (controllableUnit.targetBuildingModule == null) return;
        // The integer Range excludes its upper bound, so this passes for 1 of 41 values, and most
        // calls do nothing.
        if (Random.Range(0, 41) == 10)
        {

            // Picks 0 or 1, an even choice of turning direction.
            if (Random.Range(0, 2) == 0)
            {
                axisOfRotation = Vector3.up;
            }
            else
            {
                axisOfRotation = Vector3.down;
            }

            OnRotationStart();

            rotationDuration = Random.Range(0.5f, 4f);

            BuildingModule mainModule = controllableUnit.targetBuildingModule;
            // When the target is an attachment connected to another module, the radius is sized
            // from that connected module, but the orbit centre stays the target itself.
            if (controllableUnit.targetBuildingModule.attachmentModuleBuilding != null && controllableUnit.targetBuildingModule.attachmentModuleBuilding.connectedToBuildingModule != null)
            {
                mainModule = controllableUnit.targetBuildingModule.attachmentModuleBuilding.connectedToBuildingModule;
            }

            // The radius is 80% of the first exterior mesh's width times the x scale, so a width
            // of 100 at scale 2 gives 160.
            radius = mainModule.childBuildingPrefab.exteriorMeshes[0].bounds.size.x * mainModule.transform.localScale.x * 0.8f;

            isRotating = true;
            StartCoroutine(RotateSub());
        }


    }

    /// <summary>
    /// Each frame it orbits the target at rotationSpeed degrees per second, pulls back toward the
    /// circle of the set radius at rotationSpeed units per second, and counts down
    /// rotationDuration. It stops and calls OnRotationEnd on timeout or when the target is gone.
    /// </summary>
    private IEnumerator RotateSub()
    {
        while (isRotating)
        {
            if (controllableUnit.targetBuildingModule != null)
            {
                pointToOrbit = controllableUnit.targetBuildingModule.transform;
                transform.RotateAround(pointToOrbit.position, axisOfRotation, rotationSpeed * Time.deltaTime);
                desiredPosition = (transform.position - pointToOrbit.position).normalized * radius + pointToOrbit.position;
                transform.position = Vector3.MoveTowards(transform.position, desiredPosition, rotationSpeed * Time.deltaTime);

                rotationDuration -= Time.deltaTime;
                if (rotationDuration <= 0)
                {
                    isRotating = false;
                    OnRotationEnd();

                }
            }
            else
            {
                isRotating = false;
                OnRotationEnd();
            }
            yield return null;
        }


    }


}
