/*
 * Keeps the photo-mode camera settings that the menu edits and passes each one on to the scene's
 * photo mode controller. Each property setter first stores the value in its private field and then
 * writes it to the controller, the free camera's orbital transposer or the autoMoveAndRotate
 * component. Every setter reaches these through SceneReferenceController.SR, so that reference
 * must be ready before any property is assigned. ResetCamera uses the same setters to zero all
 * motion, and it moves the photo camera back onto the game camera's pose.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Cinemachine;
using UnityEngine.Rendering.HighDefinition;
using TMPro;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

using PrimeTween;
using ICSharpCode.SharpZipLib.Core;

using Drawing;
using UnityEngine.Playables;

public class MenuControllerPhotoMode : MonoBehaviour
{
    [SerializeField] private MenuController menuController;
    public GameObject photoModeMenu;
    #region Cinemachine
    [Header("Cinemachine")]
    public GameObject CinematicCanvas;
    public Animator fadeAnimator;
    public TextMeshProUGUI cinematicDiscoveryText;
    #endregion
    #region Photo Mode
    [Header("Camera Speed")]
    private float cameraSpeed = 0;
    [Header("Orbit Speed")]
    private float orbitSpeed = 0;
    [Header("Follow Distance")]
    private float followDistance = 0;
    [Header("FOV")]
    private string fov;
    [Header("Pan Speeds")]
    private float xPanSpeed = 0;
    private float yPanSpeed = 0;
    private float zPanSpeed = 0;
    [Header("Pan Speeds")]
    private float xRotateSpeed = 0;
    private float yRotateSpeed = 0;
    private float zRotateSpeed = 0;

    /// <summary>
    /// The getter returns the value cached here, not one read back from the controller, so a change
    /// made on the controller directly is not seen through this property.
    /// </summary>
    public float CameraSpeed
    {
        get
        {
            return cameraSpeed;
        }
        set
        {
            cameraSpeed = value;
            SceneReferenceController.SR.photoModeController.SetCameraSpeed(cameraSpeed);
        }
    }
    public float OrbitSpeed
    {
        get
        {
            return orbitSpeed;
        } 
        set
        {
            orbitSpeed = value;
            SceneReferenceController.SR.photoModeController.SetOrbitSpeed(orbitSpeed);
        }
    }

    public float FollowDistance
    {
        get
        {
            return followDistance;
        }
        set
        {
            followDistance = value;
            // One number fills all three axes: a distance of 10 gives an offset of (10,10,10),
            // which puts the camera on a diagonal about 17.3 units from its target.
            SceneReferenceController.SR.photoModeController.photoModeFreeCamera.vc1OrbitalTransposer.m_FollowOffset = new Vector3(followDistance, followDistance, followDistance);
        }
    }
    public string Fov
    {
        get
        {
            return fov;
        }
        set
        {
            fov = value;
            // The string is stored before float.Parse runs, so text that is not a number throws
            // FormatException but still stays in fov. Parsing uses the current culture, so the
            // decimal separator it accepts depends on the system settings.
            SceneReferenceController.SR.photoModeController.SetFOV(float.Parse(fov));
        }
    }

    /// <summary>
    /// The six pan and rotate properties follow one pattern, each setting a single axis field on
    /// autoMoveAndRotate.
    /// </summary>
    public float XPanSpeed
    {
        get
        {
            return xPanSpeed;
        }
        set
        {
            xPanSpeed = value;
            SceneReferenceController.SR.photoModeController.autoMoveAndRotate.panXSpeed = xPanSpeed;
        }
    }
    public float YPanSpeed
    {
        get
        {
            return yPanSpeed;
        }
        set
        {
            yPanSpeed = value;
            SceneReferenceController.SR.photoModeController.autoMoveAndRotate.panYSpeed = yPanSpeed;
        }
    }
    public float ZPanSpeed
    {
        get
        {
            return zPanSpeed;
        }
        set
        {
            zPanSpeed = value;
            SceneReferenceController.SR.photoModeController.autoMoveAndRotate.panZSpeed = zPanSpeed;
        }
    }


    public float XRotateSpeed
    {
        get
        {
            return xRotateSpeed;
        }
        set
        {
            xRotateSpeed = value;
            SceneReferenceController.SR.photoModeController.autoMoveAndRotate.rotateXSpeed = xRotateSpeed;
        }
    }
    public float YRotateSpeed
    {
        get
        {
            return yRotateSpeed;
        }
        set
        {
            yRotateSpeed = value;
            SceneReferenceController.SR.photoModeController.autoMoveAndRotate.rotateYSpeed = yRotateSpeed;
        }
    }
    public float ZRotateSpeed
    {
        get
        {
            return zRotateSpeed;
        }
        set
        {
            zRotateSpeed = value;
            SceneReferenceController.SR.photoModeController.autoMoveAndRotate.rotateZSpeed = zRotateSpeed;
        }
    }
    #endregion

    /// <summary>
    /// Resets the free cam to its default state and position, and rotation.
    /// </summary>
    public void ResetCamera()
    {
        // This is assigned through the property so that the orbital follow offset is rebuilt as
        // well, here to (10,10,10).
        FollowDistance = 10;
        SceneReferenceController.SR.photoModeController.photoModeFreeCamera.isOrbiting = false;
        SceneReferenceController.SR.photoModeController.photoModeFreeCamera.DeactivateOrbit();
        // The parent is moved before the child camera. Moving the parent carries the child along
        // with it, so the child's world pose is set afterwards to end up exactly on the game
        // camera.
        SceneReferenceController.SR.photoModeController.photomodeCameraParent.transform.position = SceneReferenceController.SR.photoModeController.gameCameraParent.transform.position;
        SceneReferenceController.SR.photoModeController.photomodeCameraParent.transform.rotation = SceneReferenceController.SR.photoModeController.gameCameraParent.transform.rotation;
        SceneReferenceController.SR.photoModeController.photoModeCamera.transform.position = SceneReferenceController.SR.photoModeController.gameCamera.transform.position;
        SceneReferenceController.SR.photoModeController.photoModeCamera.transform.rotation = SceneReferenceController.SR.photoModeController.gameCamera.transform.rotation;

        // These use the properties and not the fields so that each zero reaches the controller.
        // CameraSpeed is set back to 1, not 0.
        OrbitSpeed = 0;
        XPanSpeed = 0;
        YPanSpeed = 0;
        ZPanSpeed = 0;
        XRotateSpeed = 0;
        YRotateSpeed = 0;
        ZRotateSpeed = 0;
        CameraSpeed = 1;

        // The FOV is set on the controller directly, which skips the Fov property, so the stored
        // fov string keeps its earlier value.
        SceneReferenceController.SR.photoModeController.SetFOV(60);
    }


    public void ToggleGameUI()
    {
        SceneReferenceController.SR.photoModeController.ToggleDOF();
    }

    public void ToggleMusic()
    {

    }
}
