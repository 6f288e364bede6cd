/*
 * Records where the camera rig sits so it can be saved and restored: the parent's position and
 * Euler rotation, and the positions of the orbit target and the orbit raycaster. One constructor
 * takes explicit vectors, while the parameterless one reads them from the live scene.
 */
using UnityEngine;

[System.Serializable]
public class CameraInfo
{
    public SerializableVector3 cameraPosition;
    public SerializableVector3 cameraRotation;

    public SerializableVector3 cameraOrbitPosition;
    public SerializableVector3 cameraOrbitRaycasterPosition;

    public CameraInfo(Vector3 pCameraPosition, Vector3 pCameraRotation, Vector3 pCamerOrbitPosition, Vector3 pCameraOrbitRaycaster)
    {
        cameraPosition = pCameraPosition;
        cameraRotation = pCameraRotation;
        cameraOrbitPosition = pCamerOrbitPosition;
        cameraOrbitRaycasterPosition = pCameraOrbitRaycaster;
    }

    /// <summary>
    /// Reads the current scene through SceneReferenceController.SR, so it only works while that
    /// controller and its camera objects exist.
    /// </summary>
    public CameraInfo()
    {
        cameraPosition = SceneReferenceController.SR.cameraController.cameraParent.transform.position;
        cameraRotation = SceneReferenceController.SR.cameraController.cameraParent.transform.rotation.eulerAngles;

        cameraOrbitPosition = SceneReferenceController.SR.cameraController.cameraOrbitTarget.transform.position;
        cameraOrbitRaycasterPosition = SceneReferenceController.SR.cameraController.cameraOrbitRaycaster.transform.position;
    }
}
