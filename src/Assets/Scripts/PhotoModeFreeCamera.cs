/*
 * Free-flying photo-mode camera. Each Update toggles a Cinemachine orbit on a right mouse press,
 * rotates the view from mouse input according to axes, and moves with the Horizontal and Vertical
 * axes. SetOrbit picks what to orbit from a raycast under the cursor and configures
 * virtualCamera1's orbital transposer. DeactivateOrbit clears the follow and look targets. Awake
 * must run before SetOrbit, because it fetches the transposer that SetOrbit writes.
 */
using Cinemachine;
using UnityEngine;

public class PhotoModeFreeCamera : MonoBehaviour
{
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }

    public bool isOrbiting;

    public float orbitSpeed;

    public GameObject orbitOriginalParent;

    public GameObject orbitTransform;

    public CinemachineVirtualCamera virtualCamera1;

    public CinemachineOrbitalTransposer vc1OrbitalTransposer;

    public float sensitivityX = 15f;

    public float sensitivityY = 15f;

    public float minimumX = -360f;

    public float maximumX = 360f;

    public float minimumY = -60f;

    public float maximumY = 60f;

    public float moveSpeed = 1f;

    public RotationAxes axes;

    public bool lockHeight;

    /// <summary>
    /// Accumulated pitch input, kept within minimumY..maximumY and applied negated as the X angle.
    /// </summary>
    private float rotationY;

    public void Awake()
    {
        vc1OrbitalTransposer = virtualCamera1.GetCinemachineComponent<CinemachineOrbitalTransposer>();
    }

    public void SetOrbit()
    {
        // Casts on all layers up to 1000 units. A miss cancels the toggle by clearing isOrbiting.
        if (!Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out var hitInfo, 1000f))
        {
            isOrbiting = false;
            return;
        }
        // Priority is animal, then building module, then controllable unit. Any other hit moves
        // orbitTransform to the hit point and follows that instead.
        if ((bool)hitInfo.collider.GetComponentInParent<AnimalClickableObject>())
        {
            virtualCamera1.Follow = hitInfo.collider.GetComponentInParent<AnimalClickableObject>().transform;
        }
        else if ((bool)hitInfo.collider.GetComponentInParent<BuildingModule>())
        {
            virtualCamera1.Follow = hitInfo.collider.GetComponentInParent<BuildingModule>().transform;
        }
        else if ((bool)hitInfo.collider.GetComponentInParent<ControllableUnit>())
        {
            virtualCamera1.Follow = hitInfo.collider.GetComponentInParent<ControllableUnit>().transform;
        }
        else
        {
            orbitTransform.transform.position = hitInfo.point;
            virtualCamera1.Follow = orbitTransform.transform;
        }
        // All three offset components equal FollowDistance, so the camera sits the same distance
        // out on each axis from the followed object.
        vc1OrbitalTransposer.m_FollowOffset = new Vector3(SceneReferenceController.SR.menuController.menuControllerPhotoMode.FollowDistance, SceneReferenceController.SR.menuController.menuControllerPhotoMode.FollowDistance, SceneReferenceController.SR.menuController.menuControllerPhotoMode.FollowDistance);
        vc1OrbitalTransposer.m_XAxis.m_MaxSpeed = 15f;
        virtualCamera1.LookAt = virtualCamera1.Follow;
    }

    public void DeactivateOrbit()
    {
        virtualCamera1.Follow = null;
        virtualCamera1.LookAt = null;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            isOrbiting = !isOrbiting;
            if (isOrbiting)
            {
                SetOrbit();
            }
            else
            {
                DeactivateOrbit();
            }
        }
        // MouseXAndY mode: holding the middle button adds mouse X to yaw and mouse Y to rotationY.
        // Otherwise, the photo mode controller's auto-rotate speeds are written into the angles.
        if (axes == RotationAxes.MouseXAndY)
        {
            float y = base.transform.localEulerAngles.y;
            if (Input.GetMouseButton(2))
            {
                y = base.transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
                rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
                rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            }
            else
            {
                base.transform.localEulerAngles = new Vector3(0f - base.transform.localEulerAngles.y + SceneReferenceController.SR.photoModeController.autoMoveAndRotate.rotateYSpeed, y + SceneReferenceController.SR.photoModeController.autoMoveAndRotate.rotateYSpeed, 0f + SceneReferenceController.SR.photoModeController.autoMoveAndRotate.rotateZSpeed);
            }
            // When not orbiting, the angles are rebuilt from rotationY and y, so pitch always
            // comes from the clamped accumulator.
            if (!isOrbiting)
            {
                base.transform.localEulerAngles = new Vector3(0f - rotationY, y, 0f);
            }
        }
        else if (axes == RotationAxes.MouseX)
        {
            base.transform.Rotate(0f, Input.GetAxis("Mouse X") * sensitivityX, 0f);
        }
        else
        {
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
            rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
            base.transform.localEulerAngles = new Vector3(0f - rotationY, base.transform.localEulerAngles.y, 0f);
        }
        // Movement is moveSpeed units per Update call on each axis.
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");
        // lockHeight converts the move to world space and drops its vertical part. Otherwise
        // Translate moves in local space, so a pitched camera climbs or dives.
        if (lockHeight)
        {
            Vector3 vector = base.transform.TransformDirection(new Vector3(x, 0f, z) * moveSpeed);
            vector.y = 0f;
            base.transform.position += vector;
        }
        else
        {
            base.transform.Translate(new Vector3(x, 0f, z) * moveSpeed);
        }
    }
}
