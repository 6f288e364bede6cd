/*
 * Runs the endgame camera sequence. TriggerCutscene freezes several gameplay systems, fades the
 * screen, teleports the main camera and then flies it toward a target transform. TriggerEnding
 * fades out, saves an end-game file and starts the ending cutscene. Coroutines drive the timing.
 * Update moves the camera only after FadeOutAndTeleport has set fadeInComplete, so TriggerCutscene
 * must run first to supply targetTransform and startPosition. The main camera's CameraController
 * is disabled in Start.
 */
using System.Collections;
using UnityEngine;

public class CutsceneController : MonoBehaviour
{
    public GameObject mainCamera;
    public Animator fadeAnimator;
    public float moveSpeed = 5f;
    public float rotationSpeed = 5f;
    public float teleportDistance = 10f;
    public float minDistance = 5f;
    public float fixedCameraYPositionStart = 300f;
    public float fixedCameraYPositionEnd = 200f;

    private bool isTeleporting = true;
    public bool EndgameMissionStarted { get; set; } = false;
    /// <summary>
    /// Hashed once, so the fade parameter is not looked up by string on each call.
    /// </summary>
    private static readonly int On = Animator.StringToHash("On");

    private Vector3 startPosition;
    private CameraController cameraController;
    private Transform targetTransform;

    private bool fadeInComplete;

    public void TriggerCutscene()
    {
        // The flight heads for the meat tree transform, and its progress is measured from the
        // anomalous biome's outpost position.
        targetTransform = SceneReferenceController.SR.objectPlacement.meatTreeTransform;
        Biome biome = SceneReferenceController.SR.biomeController.GetBiome(BiomeTypes.Anomalous);
        startPosition = SceneReferenceController.SR.terrainGenerator.AnomalousBiomeOutpostPosition(biome);
        SceneReferenceController.SR.timeController.SetTime(1);
        SceneReferenceController.SR.threatManager.StopCurrentThreatWave();
        SceneReferenceController.SR.cloningManager.PauseCloning = true;
        SceneReferenceController.SR.gameAudioController.UpdateTensionScoreLarge(this, true);
        StartCoroutine(FadeOutAndTeleport());
    }

    public void TriggerEnding()
    {
        StartCoroutine(FadeOutAndEndGame());
    }

    void Start()
    {
        if (mainCamera != null)
        {
            cameraController = mainCamera.GetComponent<CameraController>();
            if (cameraController != null)
            {
                cameraController.enabled = false;
            }
        }
    }

    void Update()
    {
        if (mainCamera != null && targetTransform != null && fadeInComplete)
        {
            // Approach phase: move straight in at moveSpeed units per second until within
            // minDistance. After that, the camera is held exactly minDistance away along its
            // current bearing.
            if (Vector3.Distance(mainCamera.transform.position, targetTransform.position) > minDistance)
            {
                mainCamera.transform.position = Vector3.MoveTowards(mainCamera.transform.position, targetTransform.position, moveSpeed * Time.deltaTime);
            }
            else
            {
                Vector3 directionAwayFromTarget = (mainCamera.transform.position - targetTransform.position).normalized;
                mainCamera.transform.position = targetTransform.position + directionAwayFromTarget * minDistance;
            }

            Vector3 cameraPosition = mainCamera.transform.position;
            float distanceToTarget = Vector3.Distance(cameraPosition, targetTransform.position);
            float totalDistanceToTravel = Vector3.Distance(startPosition, targetTransform.position);

            // Height follows progress rather than the straight-line path: t = 1 - clamp01(distance
            // / total). With total 400 and distance 100, t is 0.75, so y = 300 + (200 - 300) *
            // 0.75 = 225 with the default heights.
            cameraPosition.y = Mathf.Lerp(fixedCameraYPositionStart, fixedCameraYPositionEnd, 1 - Mathf.Clamp01(distanceToTarget / totalDistanceToTravel));
            mainCamera.transform.position = cameraPosition;

            Quaternion targetRotation = Quaternion.LookRotation(targetTransform.position - mainCamera.transform.position);
            // Slerping by rotationSpeed * deltaTime eases the view toward the target each frame.
            mainCamera.transform.rotation = Quaternion.Slerp(mainCamera.transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }
    }

    private IEnumerator FadeOutAndTeleport()
    {
        fadeAnimator.gameObject.SetActive(true);
        if (fadeAnimator != null)
        {
            fadeAnimator.SetBool(On, true);
        }
        // Scaled-time wait while the fade plays; the camera jump happens after it.
        yield return new WaitForSeconds(1f);
        DisableUIAndInputs();
        TeleportCameraNearTarget();
        if (fadeAnimator != null)
        {
            fadeAnimator.SetBool(On, false);
        }
        // Lets Update start the flight only after the teleport has placed the camera.
        fadeInComplete = true;
    }

    private IEnumerator FadeOutAndEndGame()
    {
        SceneReferenceController.SR.gameAudioController.UpdateTensionScoreLarge(this, false);
        SceneReferenceController.SR.gameAudioController.DropMusicAudio();
        fadeAnimator.gameObject.SetActive(true);
        if (fadeAnimator != null)
        {
            fadeAnimator.SetBool(On, true);
        }
        // Realtime waits are unaffected by Time.timeScale: 3 s of fade, then 9 s more before the
        // ending cutscene plays.
        yield return new WaitForSecondsRealtime(3f);
        SceneReferenceController.SR.gameAudioController.PlayMainThreatSound();
        SceneReferenceController.SR.gameAudioController.KillMusic();
        Achievements.AchievementManager.UnlockAchievement(Achievements.Achievement.Id27_CompleteTheGame);
        SceneReferenceController.SR.persistantController.saveGameController.CreateEndGameFile();
        yield return new WaitForSecondsRealtime(9f);
        SceneReferenceController.SR.menuController.menuControllerGameEnding.PlayEndingCutscene();
    }

    private void DisableUIAndInputs()
    {
        SceneReferenceController.SR.menuController.mainGameplayCanvas.SetActive(false);
        SceneReferenceController.SR.clickController.DeselectClickedObject();
        SceneReferenceController.SR.resourceController.DisableEmergencyFlags();
        // Switches input to the cinematic action map for the duration of the flight.
        SceneReferenceController.SR.inputController.SetCurrentActionMap(SceneReferenceController.SR.inputController.inputManager.CinematicCamera);
    }

    private void TeleportCameraNearTarget()
    {
        if (targetTransform != null)
        {
            // This vector points from the target to startPosition, so the camera lands 60 units
            // past the start on the side away from the target. With the target at the origin and
            // the start at (100, 0, 0), it lands at (160, 300, 0) with the default start height.
            Vector3 directionToTarget = (startPosition - targetTransform.position).normalized;
            Vector3 teleportPosition = startPosition + directionToTarget * 60f;
            teleportPosition.y = fixedCameraYPositionStart;

            mainCamera.transform.position = teleportPosition;
            mainCamera.transform.LookAt(targetTransform);
        }
    }
}
