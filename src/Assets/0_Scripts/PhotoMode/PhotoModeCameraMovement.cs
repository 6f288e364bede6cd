/*
 * Runs a photo mode camera rig in Unity: each LateUpdate it reads mouse and keyboard input, moves
 * a target transform, and eases a parent object toward that target while a child camera turns to
 * look at an orbit pivot. Three transforms share the state: cameraParentTargetPositionTransform
 * takes the input, cameraParent follows it by interpolation, and currentOrbitTransform is a
 * terrain point found by raycast that orbits turn around. Keyboard panning keeps per-axis
 * velocities that accelerate, cap at a height-based maximum and decay on release. UI toggles and
 * sliders add fixed per-frame pans, camera turns and light rotations, and Escape shows or hides
 * the photo mode canvas.
 */
using UnityEngine;
using UnityEngine.UI;


public class PhotoModeCameraMovement : MonoBehaviour
{
    /// <summary>
    /// When false, LateUpdate skips MouseInput and KeyboardInput, and with them the slider-driven
    /// controls that KeyboardInput calls; only the river distance is still refreshed.
    /// CancelNotificationMovement sets it back to true.
    /// </summary>
    public bool freeCameraMovement = true;

    /// <summary>
    /// Limits apply to the target's y: scroll zoom refuses to move past them, and MouseInput clamps
    /// the target into this range every frame.
    /// </summary>
    public float cameraMinHeight = 30f;
    public float cameraMaxHeight = 190f;

    [HideInInspector]
    public float estimatedRiverCenterZPoint = 2000f;

    [Header("Photo Mode Properties")]
    public GameObject photomodeUICanvas;

    [Header("Photo Mode")]
    public float photomodeSpeed;

    [Header("Pan Forwards / Backward")]
    public Toggle panForwardToggle;
    public Slider panForwardSpeedSlider;

    [Header("Pan Inwards / Outward")]
    public Toggle panInwardToggle;
    public Slider panInwardSpeedSlider;

    [Header("Pan Upwards")]
    public Toggle panUpwardsToggle;
    public Slider panUpwardsdSpeedSlider;
    [Header("Pan Left")]
    public Toggle panLeftToggle;
    public Slider panLeftSpeedSlider;

    [Header("Rotate Horizontally")]
    public Toggle rotateHorizontallyToggle;
    public Slider rotateHorizontallySlider;

    [Header("Rotate Vertically")]
    public Toggle rotateVerticallyToggle;
    public Slider rotateVerticallySlider;

    [Header("Orbit")]
    public Toggle orbitToggle;
    public Slider orbitSlider;

    [Header("Lighting")]
    public Light directionalLight;
    public Toggle timeOfDayToggle;
    public Slider timeOfDaySlider;

    public Toggle lightingAngleToggle;
    public Slider lightingAngleSlider;
    
    public Vector3 startPositionCameraParent;
    public Vector3 startPositionCameraParentTargetPositionTransform;

    public Quaternion startRotation;

    public Camera camera;


    public GameObject cameraParent;
    public Transform cameraParentTargetPositionTransform;
    public GameObject cameraChild;
    public Transform cameraOrbitPivotRaycast;
    /// <summary>
    /// Latch for picking the orbit pivot. While it is true, the next orbit action raycasts for a
    /// new pivot and sets it false once something is hit, so the pivot stays put during a drag.
    /// MouseInput sets it true on every frame the middle button is up, so Q/E orbiting picks a
    /// fresh pivot each frame.
    /// </summary>
    public bool firstClickMiddleMouseButton = true;

    public LayerMask terrainLayerMask;

    [Header("Camera Settings")]
    public float cameraSpeed;
    /// <summary>
    /// Unscaled frame time capped at one second, shared by all per-frame math so motion keeps
    /// running when Time.timeScale is zero.
    /// </summary>
    float time;

    /// <summary>
    /// Signed velocities in units per second along the parent's flattened forward and right axes;
    /// positive is the W or D direction.
    /// </summary>
    public float cameraAccelerateZ;
    public float cameraAccelerateX;
    public float cameraAccelerateEQ;
    /// <summary>
    /// Recomputed at the start of each KeyboardInput as 1.5 × the parent's height, so at y = 100
    /// the pan speed caps at 150 units/s.
    /// </summary>
    public float cameraMaxSpeed;

    /// <summary>
    /// Measures along z from this component's own transform, not from cameraParent.
    /// </summary>
    public float cameraDistanceFromRiverCenter;
    /// <summary>
    /// Orbit pivot: rotations turn around its position, and the child camera looks at it. Keyboard
    /// and UI pans move it along with the rig so its offset from the camera is kept.
    /// </summary>
    public Transform currentOrbitTransform;

    private bool isBuilding = true;

    public Texture2D noCursorTex;
    public Texture2D cursorTex;

    private float originalMouseX;

    private int currentCycleBuildingIndex;
    private int currentCycleVillagerIndex;

    /// <summary>
    /// Used by MoveTowardsPosition as a lerp factor of unscaledDeltaTime / 0.1, so at 60 fps each
    /// frame covers about a sixth of the remaining distance.
    /// </summary>
    public float timeToReachTarget = 0.1f;

    /// <summary>
    /// Mode flags read by MoveTowardsPosition: snapping ends itself within 55 units, while
    /// following only reacts to arrow keys.
    /// </summary>
    public bool snapToVector = false;
    public bool isFollowingVector = false;

    // Start is called before the first frame update
    void Start()
    {
        photomodeSpeed = 0.2f;

        startPositionCameraParent = cameraParent.transform.position;

        // Despite the name, this only places the orbit pivot by raycast. It needs cameraChild,
        // cameraParent and the pivot references to be assigned already.
        ResetCameraRotation();


    }

    private void LateUpdate()
    {
        time = Time.unscaledDeltaTime;

        // Keeps one long hitch, such as a 3 s load, from producing a huge translation or velocity
        // jump.
        if (time > 1f)
        {
            time = 1f;
        }

        if (freeCameraMovement == true)
        {
           
            // MouseInput runs first and does the smoothing of cameraParent toward the target.
            // Target changes made later in KeyboardInput are therefore picked up on the next
            // frame.
            MouseInput();
            KeyboardInput();
        }
        

        cameraDistanceFromRiverCenter = Mathf.Abs(estimatedRiverCenterZPoint - transform.position.z);
    }

    private void KeyboardInput()
    {
        // Acceleration is 370 units/s², with each frame's gain clamped to 50. That clamp only
        // matters above about 0.135 s per frame. At 60 fps the gain is about 6.2 per frame, so
        // reaching a 150 cap takes about 25 frames.
        float acceleration = 1.5f;
        float accelerateMax = 370f;
        float deaccelerateMax = 150f;
        cameraMaxSpeed = (cameraParent.transform.position.y * acceleration);

        Vector3 forward = cameraParent.transform.forward;
        Vector3 right = cameraParent.transform.right;
        // Zeroing y keeps W/S/A/D moving level with the ground. The vectors are not renormalized
        // afterwards.
        forward.y = 0f;
        right.y = 0f;

        if (Input.GetKey(KeyCode.W))
        {
            // With W and S both held, neither branch drives the camera; the release block below
            // then brakes the velocity.
            if (!Input.GetKey(KeyCode.S))
            {
                cameraAccelerateZ += Mathf.Clamp(accelerateMax * time, 0f, 50f);

                // While still moving backward, an extra 150/s of braking adds to the normal gain,
                // so reversing is quicker than starting from rest.
                if (cameraAccelerateZ < 0f)
                {
                    cameraAccelerateZ += deaccelerateMax * time;
                }

                if (cameraAccelerateZ > cameraMaxSpeed)
                {
                    cameraAccelerateZ = cameraMaxSpeed;
                }

                // Target, rig and pivot all move by the same amount so their offsets stay the
                // same. Moving only the target would leave the smoothing in MouseInput to drag the
                // rig after it a frame later.
                cameraParentTargetPositionTransform.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                cameraParent.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                currentOrbitTransform.Translate(forward * cameraAccelerateZ * time, Space.World);

            }
        }
        else if (Input.GetKey(KeyCode.S))
        {
            if (!Input.GetKey(KeyCode.W))
            {
                // Mirror of the W branch: the velocity goes negative, extra braking applies while
                // it is still positive, and it is capped at -cameraMaxSpeed.
                cameraAccelerateZ -= Mathf.Clamp(accelerateMax * time, 0f, 50f);

                if (cameraAccelerateZ > 0f)
                {
                    cameraAccelerateZ -= deaccelerateMax * time;
                }

                if (cameraAccelerateZ < -cameraMaxSpeed)
                {
                    cameraAccelerateZ = -cameraMaxSpeed;
                }


                cameraParentTargetPositionTransform.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                cameraParent.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                currentOrbitTransform.Translate(forward * cameraAccelerateZ * time, Space.World);
            }
        }

        // Same scheme as W/S, applied to the flattened right axis.
        if (Input.GetKey(KeyCode.D))
        {
            if (!Input.GetKey(KeyCode.A))
            {
                cameraAccelerateX += Mathf.Clamp(accelerateMax * time, 0f, 50f);

                if (cameraAccelerateX < 0f)
                {
                    cameraAccelerateX += deaccelerateMax * time;
                }

                if (cameraAccelerateX > cameraMaxSpeed)
                {
                    cameraAccelerateX = cameraMaxSpeed;
                }

                cameraParentTargetPositionTransform.transform.Translate(right * cameraAccelerateX * time, Space.World);
                cameraParent.transform.Translate(right * cameraAccelerateX * time, Space.World);
                currentOrbitTransform.Translate(right * cameraAccelerateX * time, Space.World);

            }
        }
        else if (Input.GetKey(KeyCode.A))
        {
            if (!Input.GetKey(KeyCode.D))
            {
                cameraAccelerateX -= Mathf.Clamp(accelerateMax * time, 0f, 50f);

                if (cameraAccelerateX > 0f)
                {
                    cameraAccelerateX -= deaccelerateMax * time;
                }

                if (cameraAccelerateX < -cameraMaxSpeed)
                {
                    cameraAccelerateX = -cameraMaxSpeed;
                }


                cameraParentTargetPositionTransform.transform.Translate(right * cameraAccelerateX * time, Space.World);
                cameraParent.transform.Translate(right * cameraAccelerateX * time, Space.World);
                currentOrbitTransform.Translate(right * cameraAccelerateX * time, Space.World);
            }
        }

        // Braking applies when neither key or both keys are held, at 3 × 150 = 450 units/s. From
        // 150 at 60 fps that is 7.5 per frame, so the camera stops in 20 frames. An overshoot past
        // zero is pinned to 0.
        if ((!Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.S)) || (Input.GetKey(KeyCode.W) == true && Input.GetKey(KeyCode.S) == true))
        {

            if (cameraAccelerateZ > 0f)
            {
                cameraAccelerateZ -= (deaccelerateMax * time) * 3f;

                if (cameraAccelerateZ < 0f)
                {
                    cameraAccelerateZ = 0f;
                    cameraAccelerateZ = Mathf.Lerp(cameraAccelerateZ, 0f, time);
                }
                cameraParentTargetPositionTransform.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                cameraParent.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                currentOrbitTransform.Translate(forward * cameraAccelerateZ * time, Space.World);

            }

            // Runs after the positive case, but once that case pins the value to 0 this condition
            // is false, so at most one of the two applies per frame.
            if (cameraAccelerateZ < 0f)
            {
                cameraAccelerateZ += (deaccelerateMax * time) * 3;

                if (cameraAccelerateZ > 0f)
                {
                    cameraAccelerateZ = 0f;
                    cameraAccelerateZ = Mathf.Lerp(cameraAccelerateZ, 0f, (time * 10));
                }
                cameraParentTargetPositionTransform.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                cameraParent.transform.Translate(forward * cameraAccelerateZ * time, Space.World);
                currentOrbitTransform.Translate(forward * cameraAccelerateZ * time, Space.World);
            }
        }

        if ((!Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D)) || (Input.GetKey(KeyCode.A) == true && Input.GetKey(KeyCode.D) == true))
        {

            if (cameraAccelerateX > 0f)
            {
                cameraAccelerateX -= (deaccelerateMax * time) * 3f;

                if (cameraAccelerateX < 0f)
                {
                    cameraAccelerateX = 0f;
                    cameraAccelerateX = Mathf.Lerp(cameraAccelerateX, 0f, (time * 10));
                }
                cameraParentTargetPositionTransform.transform.Translate(right * cameraAccelerateX * time, Space.World);
                cameraParent.transform.Translate(right * cameraAccelerateX * time, Space.World);
                currentOrbitTransform.Translate(right * cameraAccelerateX * time, Space.World);
            }

            if (cameraAccelerateX < 0f)
            {
                cameraAccelerateX += (deaccelerateMax * time) * 3;

                if (cameraAccelerateX > 0f)
                {
                    cameraAccelerateX = 0f;
                    cameraAccelerateX = Mathf.Lerp(cameraAccelerateX, 0f, (time * 10));
                }
                cameraParentTargetPositionTransform.transform.Translate(right * cameraAccelerateX * time, Space.World);
                cameraParent.transform.Translate(right * cameraAccelerateX * time, Space.World);
                currentOrbitTransform.Translate(right * cameraAccelerateX * time, Space.World);
            }
        }

        // Q and E orbit the target around the pivot by ±9/5 = 1.8° per frame, not scaled by time.
        // They are ignored while the middle button is held.
        if (Input.GetKey(KeyCode.Q))
        {

            if(Input.GetMouseButton(2)) { } else 
            {

            float cameraRotationAmount = 9f;

                if (firstClickMiddleMouseButton == true)
                {
                    RaycastHit ray;
                    // Pivot choice: a ray up to 1000 units along the view on the terrain layer. If
                    // the hit lies more than 400 units from the rig, for example when looking
                    // toward the horizon, a straight-down ray from cameraOrbitPivotRaycast is used
                    // instead. On a miss, the pivot and the latch are left unchanged.
                    if (Physics.Raycast(cameraChild.transform.position, cameraChild.transform.forward, out ray, 1000f, terrainLayerMask))
                    {
                        currentOrbitTransform.position = ray.point;

                        if (Vector3.Distance(cameraParent.transform.position, currentOrbitTransform.position) > 400f)
                        {
                            if (Physics.Raycast(cameraOrbitPivotRaycast.transform.position, -Vector3.up, out ray, 1000f, terrainLayerMask))
                            {
                                currentOrbitTransform.position = ray.point;
                            }
                        }

                        firstClickMiddleMouseButton = false;
                        Cursor.SetCursor(noCursorTex, new Vector2(0, 0), CursorMode.Auto);

                    }
                    
                }

                // Only the target turns; cameraParent catches up through the smoothing in
                // MouseInput.
                cameraParentTargetPositionTransform.transform.RotateAround(currentOrbitTransform.position, Vector3.up, cameraRotationAmount/5);
                // The pivot copies the parent's yaw so its right axis, used for vertical mouse
                // orbit, matches the camera's heading.
                currentOrbitTransform.transform.rotation = cameraParent.transform.rotation;

            }
        }
        else if (Input.GetKey(KeyCode.E))
        {
            if(Input.GetMouseButton(2)) { } else 
            {

                float cameraRotationAmount = -9f;

                if (firstClickMiddleMouseButton == true)
                {
                    RaycastHit ray;
                    if (Physics.Raycast(cameraChild.transform.position, cameraChild.transform.forward, out ray, 1000f, terrainLayerMask))
                    {
                        currentOrbitTransform.position = ray.point;

                        if (Vector3.Distance(cameraParent.transform.position, currentOrbitTransform.position) > 400f)
                        {
                            if (Physics.Raycast(cameraOrbitPivotRaycast.transform.position, -Vector3.up, out ray, 1000f, terrainLayerMask))
                            {
                                currentOrbitTransform.position = ray.point;
                            }
                        }

                        firstClickMiddleMouseButton = false;
                        Cursor.SetCursor(noCursorTex, new Vector2(0, 0), CursorMode.Auto);

                    }

                }

                cameraParentTargetPositionTransform.transform.RotateAround(currentOrbitTransform.position, Vector3.up, cameraRotationAmount/5);
                currentOrbitTransform.transform.rotation = cameraParent.transform.rotation;
            }

        }

        // Key-down fires once per press, so holding an arrow key does not repeat the cycle calls.
        if (Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetKeyDown(KeyCode.LeftArrow)) || (Input.GetKeyDown(KeyCode.UpArrow)) || (Input.GetKeyDown(KeyCode.DownArrow)))
        {
            CycleBuildings();
            CycleVillagers();

            CycleThrough();
        }


        // Called from inside KeyboardInput, so the UI controls are also gated by
        // freeCameraMovement.
        UpdatePhotoModeControls();
    }

    private void MouseInput()
    {
        Vector3 forward = cameraChild.transform.forward;
        float accelerateZoom = 600f;

        float scrollwheel = Input.GetAxis("Mouse ScrollWheel");
        if (scrollwheel != 0f)
        {
            // The scroll axis must reach ±0.1 to count. Each frame it moves the target along the
            // child's view by 600 × frame time, which is 10 units at 60 fps. Zooming in is refused
            // once the target is at or below the minimum height.
            if (scrollwheel >= 0.1f)
            {
                if (cameraParentTargetPositionTransform.transform.position.y <= cameraMinHeight)
                {

                }
                else
                {
                    cameraParentTargetPositionTransform.transform.Translate(cameraChild.transform.forward * time * accelerateZoom, Space.World);
                }
            }
            if (scrollwheel <= -0.1f)
            {
                // Zooming out is refused at or above the maximum height.
                if (cameraParentTargetPositionTransform.transform.position.y >= cameraMaxHeight)
                {

                }
                else
                {
                    cameraParentTargetPositionTransform.transform.Translate(-cameraChild.transform.forward * time * accelerateZoom, Space.World);

                }
            }
        }


        if (Input.GetMouseButton(2))
        {
            // Horizontal mouse movement becomes Mouse X × 20 / 10 = 2× degrees of yaw around world
            // up. Vertical movement becomes −Mouse Y degrees of tilt around the pivot's left axis.
            float rotateX = Input.GetAxis("Mouse X") * 20f;
            float rotateY = -Input.GetAxis("Mouse Y");
            if (firstClickMiddleMouseButton == true)
            {
                RaycastHit ray;
                if (Physics.Raycast(cameraChild.transform.position, cameraChild.transform.forward, out ray, 1000f, terrainLayerMask))
                {
                    currentOrbitTransform.position = ray.point;
                    float distance = Vector3.Distance(cameraParent.transform.position, currentOrbitTransform.position);
                    firstClickMiddleMouseButton = false;
                    Cursor.SetCursor(noCursorTex, new Vector2(0, 0), CursorMode.Auto);
                }

            }
            
            // Yaw comes first, then the pivot takes the parent's heading, and then pitch turns
            // about that heading's left axis. This order makes the tilt follow the direction the
            // camera faces.
            cameraParentTargetPositionTransform.transform.RotateAround(currentOrbitTransform.position, Vector3.up, rotateX / 10);
            currentOrbitTransform.transform.rotation = cameraParent.transform.rotation;
            cameraParentTargetPositionTransform.transform.RotateAround(currentOrbitTransform.position, -currentOrbitTransform.transform.right, rotateY);
        }
        else
        {
            if (firstClickMiddleMouseButton == true)
            {

            }
            else
            {
                // Releasing the button re-arms the latch so the next drag picks a new pivot.
                firstClickMiddleMouseButton = true;
            }
        }

        // Smoothing runs while parent and target differ, or at any time the orbit toggle is on.
        // The lerp factor time × 20 is about 0.33 at 60 fps. At 20 fps or slower it reaches 1, and
        // the parent snaps to the target.
        if (cameraParent.transform.position != cameraParentTargetPositionTransform.position || orbitToggle.isOn)
        {
            cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, cameraParentTargetPositionTransform.position, time * 20f);

            Vector3 relativePosition = currentOrbitTransform.position - cameraParent.transform.position;
            // Atan2(x, z) gives the heading to the pivot in the ground plane. For example, an
            // offset of (1, y, 1) gives 45° regardless of height.
            Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(relativePosition.x, relativePosition.z) * Mathf.Rad2Deg, Vector3.up);

            // A factor of time × 100 is at least 1 for any frame over 10 ms, so the yaw nearly
            // snaps. At 144 fps it is about 0.69.
            cameraParent.transform.rotation = Quaternion.Slerp(cameraParent.transform.rotation, rotation, time * 100f);

            // The child aims straight at the pivot, including pitch, so the camera keeps the pivot
            // centred while the parent moves.
            Quaternion lookRotation = Quaternion.LookRotation(currentOrbitTransform.position - cameraChild.transform.position);
            cameraChild.transform.rotation = Quaternion.Slerp(cameraChild.transform.rotation, lookRotation , time * 100f);
        }

        // The clamp runs after smoothing, so a target pushed out of range is corrected this frame
        // and the parent follows the clamped value on the next one.
        if (cameraParentTargetPositionTransform.transform.position.y > cameraMaxHeight)
        {
            cameraParentTargetPositionTransform.transform.position = new Vector3(cameraParentTargetPositionTransform.position.x, cameraMaxHeight, cameraParentTargetPositionTransform.position.z);
        }
        else if (cameraParentTargetPositionTransform.transform.position.y < cameraMinHeight)
        {
            cameraParentTargetPositionTransform.transform.position = new Vector3(cameraParentTargetPositionTransform.position.x, cameraMinHeight, cameraParentTargetPositionTransform.position.z);

        }
    }

    private void MoveTowardsPosition()
    {
        // Clearing the keyboard velocities keeps earlier momentum from carrying on once free
        // movement resumes.
        ZeroAcceleration();

        // The distance compares x and z only, so height differences are ignored.
        float distanceFromTargetPositionToCamera = Vector3.Distance(new Vector3(cameraParent.transform.position.x, 0f, cameraParent.transform.position.z), new Vector3(cameraParentTargetPositionTransform.transform.position.x, 0f, cameraParentTargetPositionTransform.transform.position.z));

        if (snapToVector == true)
        {

            // While more than 50 units away horizontally, the parent eases toward a point 50 above
            // the target and 50 further along +z. At 55 or less the snap mode ends, so the 50–55
            // band clears the flag without moving.
            if (distanceFromTargetPositionToCamera > 50)
            {
                cameraParent.transform.position = Vector3.Lerp(cameraParent.transform.position, new Vector3(cameraParentTargetPositionTransform.position.x, cameraParentTargetPositionTransform.position.y + 50, cameraParentTargetPositionTransform.position.z + 50), Time.unscaledDeltaTime / timeToReachTarget);
            }

            if (distanceFromTargetPositionToCamera <= 55)
            {

                snapToVector = false;
            }

        } else if (isFollowingVector == true)
        {

            Vector3 offset = new Vector3(0f, 50f, 50f);

            if (Input.anyKey)

            {

                if ((Input.GetKeyDown(KeyCode.RightArrow) || (Input.GetKeyDown(KeyCode.LeftArrow)) || (Input.GetKeyDown(KeyCode.UpArrow)) || (Input.GetKeyDown(KeyCode.DownArrow))))
                {
                    CycleVillagers();

                    CycleThrough();
                }
            }
        }

        // Parent yaw and child look both turn toward the target itself, not toward the pivot, more
        // slowly than in MouseInput (factors 8 and 5).
        Vector3 relativePosition = cameraParentTargetPositionTransform.position - cameraParent.transform.position;
        Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(relativePosition.x, relativePosition.z) * Mathf.Rad2Deg, Vector3.up);
        cameraParent.transform.rotation = Quaternion.Slerp(cameraParent.transform.rotation, rotation, time * 8f);

        Quaternion lookRotation = Quaternion.LookRotation(cameraParentTargetPositionTransform.position - cameraChild.transform.position);
        cameraChild.transform.rotation = Quaternion.Slerp(cameraChild.transform.rotation, lookRotation, time * 5f);

        // Any new key press hands control back to the user.
        if (Input.anyKeyDown)
        {
            CancelNotificationMovement();
        }
    }
    public void MoveToPosition(int p_NotificationIndex)
    {

    }

    void CancelNotificationMovement()
    {
        // Setting the target to the rig's current spot stops the MouseInput smoothing from pulling
        // the camera elsewhere.
        cameraParentTargetPositionTransform.transform.position = cameraParent.transform.position;
        freeCameraMovement = true;
        ResetCameraRotation();
    }

    public void ZeroAcceleration()
    {
        // PhotoModeController calls this before copying transforms, so keyboard momentum does not
        // carry into the new position.
        cameraAccelerateX = 0f;
        cameraAccelerateZ = 0f;
    }

    public void CycleBuildings()
    {

    }

    public void CycleVillagers()
    {

    }

    public void CycleThrough()
    {


    }

    /// <summary>
    /// The same pivot choice as the orbit latch code, but it leaves the latch and cursor alone. On
    /// a miss, the pivot stays where it was.
    /// </summary>
    void ResetCameraRotation()
    {
        RaycastHit ray;
        if (Physics.Raycast(cameraChild.transform.position, cameraChild.transform.forward, out ray, 1000f, terrainLayerMask))
        {
            currentOrbitTransform.position = ray.point;

            if (Vector3.Distance(cameraParent.transform.position, currentOrbitTransform.position) > 400f)
            {
                if (Physics.Raycast(cameraOrbitPivotRaycast.transform.position, -Vector3.up, out ray, 1000f, terrainLayerMask))
                {
                    currentOrbitTransform.position = ray.point;
                }
            }

        }
    }

    public void PhotoModeOrbit()
    {
        // Each call turns the target by orbitSlider.value degrees, unscaled by photomodeSpeed or
        // time. While orbitToggle is on, MouseInput keeps smoothing the rig toward the turned
        // target.
        cameraParentTargetPositionTransform.transform.RotateAround(currentOrbitTransform.position, Vector3.up, orbitSlider.value);
        currentOrbitTransform.transform.rotation = cameraParent.transform.rotation;
    }

    public void UpdatePhotoModeControls()
    {
        // Both branches read activeSelf before any change, so one Escape press flips the canvas
        // exactly once.
        if (!photomodeUICanvas.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        {
            photomodeUICanvas.SetActive(true);
        }
        else if (photomodeUICanvas.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        {
            photomodeUICanvas.SetActive(false);
        }

        if(panForwardToggle.isOn == true) 
        {
            // UI speeds are per frame, not per second: a slider at 5 pans 1 unit per frame, or 60
            // units/s at 60 fps.
            float moveVelocity = photomodeSpeed * panForwardSpeedSlider.value;

        Vector3 forward = cameraParent.transform.forward;
        forward.y = 0f;

        cameraParentTargetPositionTransform.transform.Translate(forward * moveVelocity, Space.World);
        cameraParent.transform.Translate(forward * moveVelocity, Space.World);
        currentOrbitTransform.transform.Translate(forward * moveVelocity, Space.World);

        }

        // Pan Inward
        if (panInwardToggle.isOn == true)
        {
            float moveVelocity = photomodeSpeed * panInwardSpeedSlider.value;

            // Inward pan leaves the pivot in place, so this changes the distance to it, much like
            // a zoom.
            cameraParentTargetPositionTransform.transform.Translate(cameraChild.transform.forward * moveVelocity, Space.World);
            cameraParent.transform.Translate(cameraChild.transform.forward * moveVelocity, Space.World);
        }

        //pan Up
        if (panUpwardsToggle.isOn == true)
        {
            float moveVelocity = photomodeSpeed * panUpwardsdSpeedSlider.value;

            // The pivot rises with the rig, so the view angle to it stays the same.
            cameraParentTargetPositionTransform.transform.Translate(Vector3.up * moveVelocity, Space.World);
            cameraParent.transform.Translate(Vector3.up * moveVelocity, Space.World);
            currentOrbitTransform.transform.Translate(Vector3.up* moveVelocity, Space.World);

        }

        // Pan left

        if (panLeftToggle.isOn == true)
        {
            float moveVelocity = photomodeSpeed * panLeftSpeedSlider.value;

            // This pans along world −x, regardless of which way the camera faces.
            cameraParentTargetPositionTransform.transform.Translate(-Vector3.right * moveVelocity, Space.World);
            cameraParent.transform.Translate(-Vector3.right * moveVelocity, Space.World);
            currentOrbitTransform.transform.Translate(-Vector3.right * moveVelocity, Space.World);

        }


        // Rotate Horizontal

        if (rotateHorizontallyToggle.isOn == true)
        {
            float moveVelocity = photomodeSpeed * rotateHorizontallySlider.value;

            // The child is turned directly. The look-at in MouseInput slerps it back toward the
            // pivot whenever smoothing runs, so this turn holds only while the parent rests at the
            // target and orbit is off.
            cameraChild.transform.Rotate(new Vector3(0f, 1 * moveVelocity, 0f), Space.World);

        }

        if (rotateVerticallyToggle.isOn == true)
        {
            float moveVelocity = photomodeSpeed * rotateVerticallySlider.value;

            cameraChild.transform.Rotate(new Vector3(1 * moveVelocity, 0f, 0f), Space.World);

        }

        // Time of day
        if (timeOfDayToggle.isOn == true)
        {

            float moveVelocity = photomodeSpeed * timeOfDaySlider.value;

            // Time of day pitches the light about world x at twice the slider rate. Lighting angle
            // below turns it about world y.
            directionalLight.transform.Rotate(new Vector3(2 * moveVelocity, 0f, 0f), Space.World);
        }

        if (lightingAngleToggle.isOn == true)
        {
            float moveVelocity = photomodeSpeed * lightingAngleSlider.value;

            directionalLight.transform.Rotate(new Vector3(0f, 2 * moveVelocity, 0f), Space.World);
        }



    }

    public void OnClickClosePhotoModeUI()
    {
        photomodeUICanvas.SetActive(false);
    }

    public void OnClickReset()
    {
        // Only the camera motion sliders and toggles are cleared; the light controls and the
        // camera pose are left unchanged.
        panForwardSpeedSlider.value = 0f;
        panInwardSpeedSlider.value = 0f;
        panLeftSpeedSlider.value = 0f;
        panUpwardsdSpeedSlider.value = 0f;
        rotateHorizontallySlider.value = 0f;
        rotateVerticallySlider.value = 0f;
        orbitSlider.value = 0f;

        panForwardToggle.isOn = false;
        panInwardToggle.isOn = false;
        panLeftToggle.isOn = false;
        panUpwardsToggle.isOn = false;
        rotateHorizontallyToggle.isOn = false;
        rotateVerticallyToggle.isOn = false;
        orbitToggle.isOn = false;
    }

}
