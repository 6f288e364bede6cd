/*
 * Switches between the player camera and the photo mode camera on NumLock. Before each switch it
 * copies the player rig's four transforms onto the photo mode rig and zeroes the movement
 * component's velocities, so photo mode opens on the player's view. The photo mode camera's pose
 * at opening is kept, and OnClickReset restores it while clearing several of the movement
 * component's sliders and toggles. Right arrow advances listIndex while photo mode is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoModeController : MonoBehaviour
{
    public PhotoModeCameraMovement photoModeCameraMovement;

    public Vector3 startPosition;
    public Quaternion startRotation;


    [Header("Player Camera")]
    public GameObject playerCameraCameraParent;
    public GameObject playerCameraMainCamera;
    public GameObject playerCameraTargetPosition;
    public GameObject playerCameraOrbitPivot;


    [Header("Player Camera")]
    public GameObject photoModeCameraCameraParent;
    public GameObject photoModeCameraMainCamera;
    public GameObject photoModeCameraTargetPosition;
    public GameObject photoModeaOrbitPivot;

    [Header("UI")]
    public GameObject photomodeUICanvas;

    [Header("Cameras")]
    public GameObject playerCamera;
    public GameObject photomodeCamera;
    public GameObject photomodeMainCamera;

    [Header("Post Processing Elements")]
    public Text filterText;
    public int listIndex;

    // Start is called before the first frame update
    void Start()
    {
        // This is the fallback pose for OnClickReset until photo mode is first opened.
        startPosition = photomodeMainCamera.transform.position;
        startRotation = photomodeMainCamera.transform.rotation;
        listIndex = 0;

}

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (photomodeCamera.activeSelf == true)
            {

            listIndex += 1; 



            }
        }

        if (Input.GetKeyDown(KeyCode.Numlock))
        {
            // The copy happens on every NumLock press, both entering and leaving, and before the
            // active check.
            SetPhotoModePosition();
                     
            if(playerCamera.gameObject.activeSelf == true) {

                // The pose is captured after the copy, so reset returns to where the player view
                // was when photo mode opened.
                startPosition = photomodeMainCamera.transform.position;
                startRotation = photomodeMainCamera.transform.rotation;
                photomodeCamera.gameObject.SetActive(true);
                playerCamera.gameObject.SetActive(false);
            } else
            {
                playerCamera.gameObject.SetActive(true);
                photomodeCamera.gameObject.SetActive(false);
            }
        }

        

    }

    public void UpdatePhotoModeControls()
    {

    }

    public void OnClickClosePhotoModeUI()
    {
        photomodeUICanvas.SetActive(false);
    }

    public void OnClickReset()
    {
        photomodeMainCamera.transform.position = startPosition;
        photomodeMainCamera.transform.rotation = startRotation;
        photoModeCameraMovement.panForwardSpeedSlider.value = 0f;
        photoModeCameraMovement.panLeftSpeedSlider.value = 0f;
        photoModeCameraMovement.panUpwardsdSpeedSlider.value = 0f;
        photoModeCameraMovement.rotateHorizontallySlider.value = 0f;
        photoModeCameraMovement.rotateVerticallySlider.value = 0f;

        photoModeCameraMovement.panForwardToggle.isOn = false;
        photoModeCameraMovement.panLeftToggle.isOn = false;
        photoModeCameraMovement.panUpwardsToggle.isOn = false;
        photoModeCameraMovement.rotateHorizontallyToggle.isOn = false;
        photoModeCameraMovement.rotateVerticallyToggle.isOn = false;

    }

    public void SetPhotoModePosition()
    {
        // Clearing the velocities stops keyboard momentum from moving the rig away from the copied
        // pose.
        photoModeCameraMovement.ZeroAcceleration();

        photoModeCameraCameraParent.transform.position = playerCameraCameraParent.transform.position;
        photoModeCameraCameraParent.transform.rotation = playerCameraCameraParent.transform.rotation;
        photoModeCameraMainCamera.transform.position = playerCameraMainCamera.transform.position;
        photoModeCameraMainCamera.transform.rotation = playerCameraMainCamera.transform.rotation;
        // The target must be copied too: the movement component eases the parent toward the
        // target, and a stale target would drag the rig back.
        photoModeCameraTargetPosition.transform.position = playerCameraTargetPosition.transform.position;
        photoModeCameraTargetPosition.transform.rotation = playerCameraTargetPosition.transform.rotation;
        photoModeaOrbitPivot.transform.position = playerCameraOrbitPivot.transform.position;
        photoModeaOrbitPivot.transform.rotation = playerCameraOrbitPivot.transform.rotation;



            
    }
}
