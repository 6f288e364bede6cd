/*
 * Switches the scene between normal play and a photo mode, and lets the photo-mode menu adjust the
 * photo camera and depth of field. TogglePhotoMode sets the input action map, menus, HUD,
 * highlight and which camera object is active in one pass, based on whether the photo-mode menu is
 * currently shown. The setters write straight into the virtual camera, the free-camera component
 * and the global volume.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

using Cinemachine;

public class PhotoModeController2 : MonoBehaviour
{
    public PhotoModeFreeCamera photoModeFreeCamera;

    public GameObject gameCameraParent;
    public GameObject gameCamera;
    public GameObject photoModeCamera;

    public GameObject photomodeCameraParent;

    public AutoMoveAndRotate autoMoveAndRotate;

    public TerrainCameraCulling terrainCameraCulling;

    public Volume globalVolume;

    bool dofActive;

    public void TogglePhotoMode()
    {
        // The menu's active state decides the mode, so every step below follows it; calling this
        // twice returns to gameplay.
        bool shouldActivatePhotoMode = !SceneReferenceController.SR.menuController.menuControllerPhotoMode.photoModeMenu.activeSelf;

        if (shouldActivatePhotoMode)
        {
            SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.Photomode);
        }
        else
        {
            SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.PlayerControls);
        }

        SceneReferenceController.SR.menuController.menuControllerPhotoMode.photoModeMenu.SetActive(shouldActivatePhotoMode);

        SceneReferenceController.SR.visualEffectsController.SetHighlight(!shouldActivatePhotoMode);

        SceneReferenceController.SR.menuController.HUDCanvas.SetActive(!shouldActivatePhotoMode);
        SceneReferenceController.SR.menuController.HUDStatCanvas.SetActive(!shouldActivatePhotoMode);

        gameCamera.SetActive(!shouldActivatePhotoMode);
        photoModeCamera.SetActive(shouldActivatePhotoMode);

        SceneReferenceController.SR.menuController.menuControllerPhotoMode.ResetCamera();

        terrainCameraCulling.ToggleCamera();
    }

    public void ToggleDOF()
    {
        dofActive = !dofActive;

        // Components are matched by instance name, and each match is set to the toggled dofActive,
        // so the first call turns depth of field on.
        for (int i = 0; i < globalVolume.profile.components.Count; i++)
        {
            if(globalVolume.profile.components[i].name == "DepthOfField(Clone)")
            {
                DepthOfField dof = (DepthOfField)globalVolume.profile.components[i];
                dof.active = dofActive;
                dof.IsActive();
            }
        }
    }

    public void SetFOV(float fov)
    {
        photoModeCamera.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = fov;
    }

    public void SetOrbitSpeed(float orbitSpeed)
    {
        // This is written as the orbital transposer's input axis value, so a nonzero value keeps
        // the camera orbiting each frame until it is set back to zero.
        photoModeFreeCamera.vc1OrbitalTransposer.m_XAxis.m_InputAxisValue = orbitSpeed;
    }

    public void SetCameraSpeed(float cameraSpeed)
    {
        photoModeFreeCamera.moveSpeed = cameraSpeed;
    }
}
