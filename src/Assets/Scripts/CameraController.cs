/*
 * Moves the rig by easing, not by jumping. Input, following, focusing and cycling all move only
 * the target objects. At the end of each Update, cameraParent closes part of the gap to
 * cameraParentTarget. Awake fills in any parts left unset. Initialise then fetches the scene
 * references and sets `initialised`, and until it has run Update does nothing. Yaw and pitch come
 * from the vector between cameraParentTarget and cameraOrbitTarget, so whatever moves one target
 * must keep the other in step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The player's camera rig. cameraParent carries the camera's position and yaw, cameraChild (the camera) its pitch;
// movement (CameraMovmentTemp) and orbiting (CameraOrbitFunctionality) move cameraParentTarget, which cameraParent eases towards.
// cameraOrbitTarget is the point looked at, cameraOrbitRaycaster finds it on the terrain from above.
public class CameraController : MonoBehaviour, IInitialise
{
    [Header("Rig")]
    public GameObject cameraParent;
    public GameObject cameraChild;
    public GameObject cameraParentTarget;
    public GameObject cameraOrbitTarget;
    public GameObject cameraOrbitRaycaster;

    [Header("References")]
    public CameraMovmentTemp cameraMovmentTemp;
    public CameraOrbitFunctionality cameraOrbitFunctionality;
    public InputController inputController;
    public ObjectPlacement objectPlacement;
    public LayerMask terrainLayerMask;

    [Header("Settings")]
    public float qESensitivity = 90f;
    public float pitchSensitivity = 60f;
    public float minPitch = 10f, maxPitch = 85f;
    public float zoomStep = 20f, minZoomHeight = 15f, maxZoomHeight = 600f;
    public float moveSmoothing = 10f;
    public Vector3 defaultOffset = new Vector3(0f, 120f, -120f);

    [Header("State")]
    public float time;
    public RaycastHit orbitRaycastHit;
    public bool firstToggleOrbit;
    public float lockedCameraZoomDistance;
    public float lockedCameraZoomYPosition;
    public Quaternion lockedRotation = Quaternion.identity;

    /// <summary>
    /// While set, Update shifts the rig each frame by how far this transform is from the orbit
    /// target. Movement input or CameraFollowOff clears it.
    /// </summary>
    Transform followTarget;
    /// <summary>
    /// Starts at -1, so the first forward cycle lands on index 0, the central hub.
    /// </summary>
    int outpostIndex = -1;
    bool initialised;

    // Parts the scene leaves unset: the rig is this object, the camera its child camera, the targets free objects.
    void Awake()
    {
        if (cameraParent == null) cameraParent = gameObject;
        if (cameraChild == null) cameraChild = GetComponentInChildren<Camera>(true)?.gameObject;
        // Starts at the rig's own position, so the first eased frames do not pull the camera
        // towards the world origin.
        if (cameraParentTarget == null) { cameraParentTarget = new GameObject("CameraParentTarget"); cameraParentTarget.transform.position = cameraParent.transform.position; }
        if (cameraOrbitTarget == null) cameraOrbitTarget = new GameObject("CameraOrbitTarget");
        if (cameraOrbitRaycaster == null) cameraOrbitRaycaster = new GameObject("CameraOrbitRaycaster");
        if (cameraMovmentTemp == null) cameraMovmentTemp = GetComponent<CameraMovmentTemp>();
        if (cameraOrbitFunctionality == null) cameraOrbitFunctionality = GetComponent<CameraOrbitFunctionality>();
        // Links the movement and orbit components back to this controller when the scene has not
        // set them.
        if (cameraMovmentTemp != null && cameraMovmentTemp.cameraController == null) cameraMovmentTemp.cameraController = this;
        if (cameraOrbitFunctionality != null && cameraOrbitFunctionality.cameraController == null) cameraOrbitFunctionality.cameraController = this;
    }

    public void Initialise(bool isLoaded)
    {
        SceneReferenceController sr = SceneReferenceController.SR;
        if (inputController == null && sr != null) inputController = sr.inputController;
        if (objectPlacement == null && sr != null) objectPlacement = sr.objectPlacement;
        // Runs only for a new game (isLoaded false) that already has a central hub.
        if (!isLoaded && sr != null && sr.buildingManager != null && sr.buildingManager.centralHubModule != null)
        {
            FocusOn(sr.buildingManager.centralHubModule.transform.position, Vector3.zero);
            // Snaps the rig onto its target, so a new game opens on the hub instead of easing
            // there.
            cameraParent.transform.position = cameraParentTarget.transform.position;
        }
        initialised = true;
    }

    void Update()
    {
        if (!initialised) return;
        // Unscaled time keeps the camera responsive when the game's time scale is changed or zero.
        time = Time.unscaledDeltaTime;
        bool orbiting = false;
        if (inputController != null && !inputController.movementLocked)
        {
            // Any movement input ends following, so the player can pan away from a followed
            // object.
            if (followTarget != null && (inputController.movementVector2 != Vector2.zero || inputController.movementVector2NoAcceleration.sqrMagnitude > 0.01f)) CameraFollowOff();
            if (cameraMovmentTemp != null) cameraMovmentTemp.UpdateMovement();
            if (cameraOrbitFunctionality != null) cameraOrbitFunctionality.CameraOrbit();
            orbiting = inputController.orbitVector2.x != 0f || inputController.middleMouseInputValue > 0f;
            Zoom(inputController.cameraZoomVector2.y);
            Pitch(inputController.pitchVector2.y);
        }
        if (followTarget != null) MoveRig(followTarget.position - cameraOrbitTarget.transform.position);
        if (orbiting) FaceOrbitTarget();
        // Frame-rate independent easing. With moveSmoothing 10 and a 0.016 s frame, the factor is
        // 1 - e^-0.16 ≈ 0.148 of the remaining gap per frame.
        cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, cameraParentTarget.transform.position, 1f - Mathf.Exp(-moveSmoothing * time));
    }

    public void SendCameraToPosition(Transform target)
    {
        if (target == null) return;
        FocusOn(target.position, Vector3.zero);
        followTarget = target;
    }

    // direction: the side of the point the camera looks from (Vector3.zero keeps the current view).
    public void SendCameraToPosition(Vector3 position, Vector3 direction)
    {
        CameraFollowOff();
        FocusOn(position, direction);
    }

    public void CameraFollowOff() => followTarget = null;

    public void ReturnToHub()
    {
        BuildingManager buildingManager = SceneReferenceController.SR.buildingManager;
        if (buildingManager.centralHubModule != null) SendCameraToPosition(buildingManager.centralHubModule.transform);
    }

    // The central hub, then each outpost (mini hub), in turn.
    public void CycleThroughOutposts(bool forward)
    {
        BuildingManager buildingManager = SceneReferenceController.SR.buildingManager;
        List<BuildingModule> outposts = new List<BuildingModule>();
        if (buildingManager.centralHubModule != null) outposts.Add(buildingManager.centralHubModule);
        outposts.AddRange(buildingManager.buildingModules.Where(x => x != null && x.buildingType == BuildingTypesEnum.MiniHub));
        if (outposts.Count == 0) return;
        // Wraps modulo the current count. With 3 entries, going forward from -1 gives 0. Going
        // back from -1 or 0 gives (0 - 1 + 3) % 3 = 2, the last entry.
        outpostIndex = forward ? (outpostIndex + 1) % outposts.Count : (Mathf.Max(outpostIndex, 0) - 1 + outposts.Count) % outposts.Count;
        SendCameraToPosition(outposts[outpostIndex].transform);
    }

    public void SetFromCameraInfo(CameraInfo cameraInfo)
    {
        if (cameraInfo == null) return;
        CameraFollowOff();
        // Sets both the rig and its target, so the restored view appears at once without easing.
        cameraParent.transform.position = cameraParentTarget.transform.position = (Vector3)cameraInfo.cameraPosition;
        cameraParent.transform.rotation = Quaternion.Euler((Vector3)cameraInfo.cameraRotation);
        cameraOrbitTarget.transform.position = (Vector3)cameraInfo.cameraOrbitPosition;
        cameraOrbitRaycaster.transform.position = (Vector3)cameraInfo.cameraOrbitRaycasterPosition;
        FaceOrbitTarget();
    }

    /// <summary>
    /// Returns infinity for a null building, so it compares as the farthest away.
    /// </summary>
    public float GetDistanceToBuilding(BuildingModule buildingModule) =>
        buildingModule == null ? float.PositiveInfinity : Vector3.Distance(cameraChild.transform.position, buildingModule.transform.position);

    public float ClampPitchAngle(float angle)
    {
        // Maps the angle into the range -180 to 180 before clamping. For example, 350 becomes -10,
        // which is then clamped to minPitch, 10.
        angle %= 360f;
        if (angle > 180f) angle -= 360f;
        else if (angle < -180f) angle += 360f;
        return Mathf.Clamp(angle, minPitch, maxPitch);
    }

    // Look at point from the current offset (or from the given side), at the same height and distance.
    void FocusOn(Vector3 point, Vector3 direction)
    {
        Vector3 offset = cameraParentTarget.transform.position - cameraOrbitTarget.transform.position;
        // If the current height is outside the zoom range, falls back to defaultOffset, turned by
        // the rig's yaw. At yaw 0, the default puts the camera 120 above the point and 120 behind
        // it on -z.
        if (offset.y < minZoomHeight || offset.y > maxZoomHeight) offset = Quaternion.Euler(0f, cameraParent.transform.eulerAngles.y, 0f) * defaultOffset;
        if (direction != Vector3.zero)
        {
            Vector3 flat = new Vector3(direction.x, 0f, direction.z).normalized;
            // Keeps the horizontal distance and the height, but moves the camera to the side of
            // the point that `direction` points towards.
            offset = flat * new Vector2(offset.x, offset.z).magnitude + Vector3.up * offset.y;
        }
        cameraOrbitTarget.transform.position = point;
        // The raycaster follows the point only in x and z and keeps its own height, so it stays
        // above the terrain.
        cameraOrbitRaycaster.transform.position = new Vector3(point.x, cameraOrbitRaycaster.transform.position.y, point.z);
        cameraParentTarget.transform.position = point + offset;
        FaceOrbitTarget();
    }

    void MoveRig(Vector3 delta)
    {
        cameraParentTarget.transform.position += delta;
        cameraOrbitTarget.transform.position += delta;
        cameraOrbitRaycaster.transform.position += new Vector3(delta.x, 0f, delta.z);
    }

    void FaceOrbitTarget()
    {
        Vector3 look = cameraOrbitTarget.transform.position - cameraParentTarget.transform.position;
        // Skips the update when the two targets nearly coincide, because the angles would be
        // undefined.
        if (look.sqrMagnitude < 0.01f) return;
        cameraParent.transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(look.x, look.z) * Mathf.Rad2Deg, 0f);
        // Pitch is the downward angle of the look vector. A look of (0, -120, 120) gives
        // atan2(120, 120) = 45°, which is then clamped to minPitch..maxPitch.
        cameraChild.transform.localRotation = Quaternion.Euler(ClampPitchAngle(Mathf.Atan2(-look.y, new Vector2(look.x, look.z).magnitude) * Mathf.Rad2Deg), 0f, 0f);
    }

    void Zoom(float amount)
    {
        if (amount == 0f) return;
        Vector3 position = cameraParentTarget.transform.position + cameraChild.transform.forward * Mathf.Sign(amount) * zoomStep;
        float ground = objectPlacement != null && objectPlacement.terrainUtilities != null ? objectPlacement.terrainUtilities.SampleTerrainHeight(position) : 0f;
        // A step that would go below ground + minZoomHeight or above maxZoomHeight is dropped, not
        // clamped. Without terrain utilities, the ground counts as height 0.
        if (position.y < ground + minZoomHeight || position.y > maxZoomHeight) return;
        cameraParentTarget.transform.position = position;
    }

    void Pitch(float amount)
    {
        if (amount == 0f) return;
        // localEulerAngles.x is in 0..360. ClampPitchAngle maps it back to signed degrees before
        // the clamp is applied.
        float pitch = ClampPitchAngle(cameraChild.transform.localEulerAngles.x + pitchSensitivity * amount * time);
        cameraChild.transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
    }
}
